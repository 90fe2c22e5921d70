/*
 * Provides tutorial UI elements that slide, scale or fade in and out over time. TutorialElement
 * keeps a four-way state of Hidden, SlideIn, Visible and SlideOut. setVisible only starts a
 * transition, and update then advances it frame by frame through the abstract slideIn and slideOut
 * with a progress t from 0 to 1. setVisibleNow jumps straight to the end pose. Subclasses decide
 * what t moves: an anchored x or y offset, an x scale, an alpha fade, a colour blend or a uniform
 * scale. TutorialRightElement adds a row of step indicators on top of the y slide.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public abstract class TutorialElement
{
    public readonly GameObject go;
    /// <summary>
    /// Read through getVisibleState, and changed by setVisible, setVisibleNow and update.
    /// </summary>
    protected TutorialElementState state;
    public readonly float slideTimeIn;
    public readonly float slideTimeOut;
    
    /// <summary>
    /// Holds the time of the latest update call. setVisible uses it as the start of a new
    /// transition, so a transition begins at the last frame's time rather than at the moment of the
    /// request.
    /// </summary>
    protected float lastTime;
    protected float startTime;
    protected GameObject showSfx;
    

    public TutorialElement(GameObject go, float slideTime): this(go, slideTime, slideTime )
    {
        
    }
    
    public TutorialElement(GameObject go, float slideTimeIn, float slideTimeOut)
    {
        // A null object is only logged. Construction goes on, and later calls that touch go will
        // fail.
        if (go == null)
        {
            Debug.LogError("Cannot have TutorialElements with empty GameObject.");
        }

        this.go = go;     
        this.slideTimeIn = slideTimeIn;
        this.slideTimeOut = slideTimeOut;
    }

    /// <summary>
    /// When set, update activates go at the start of a slide-in and deactivates it once a slide-out
    /// finishes.
    /// </summary>
    public bool deactivateWhenHidden
    {
        get;
        set;
    }

    /// <summary>
    /// While this is set, setVisible and setVisibleNow do nothing, but update still advances a
    /// transition that is already under way.
    /// </summary>
    public bool aborted
    {
        get;
        set;
    }

    public TutorialElement SetShowSound(GameObject showSfx)
    {
        this.showSfx = showSfx;
        return this;
    }

    /// <summary>
    /// Returns true when it applied a change. It returns false when aborted, or when the element is
    /// already at the target end state and forced is false; forced reapplies the end pose even
    /// then. setVisible runs first, so a show sound plays when it starts a slide-in. The end pose
    /// is then applied at once and the state is set directly, leaving update nothing to animate.
    /// </summary>
    public virtual bool setVisibleNow(bool vis, bool forced = false)
    {
        if (aborted)
        {
            return false;
        }
        
        if (vis)
        {
            if (state != TutorialElementState.Visible || forced)
            {
                setVisible(true);
                // A finished slide-out may have switched the object off; update would switch it
                // on only during a slide-in, which this skips.
                if (deactivateWhenHidden)
                {
                    go.SetActive(true);
                }
                slideIn(0.99f);
                slideIn(1.0f);
                state = TutorialElementState.Visible;
                return true;
            }

        }
        else 
        {
            if (state != TutorialElementState.Hidden || forced)
            {
                setVisible(false);
                slideOut(0.99f);
                slideOut(1.0f);
                state = TutorialElementState.Hidden;
                return true;
            }
        }

        return false;
    }
    
    protected abstract void slideIn(float t);
    protected abstract void slideOut(float t);

    /// <summary>
    /// Starts a transition only from the other side: showing is ignored while Visible or SlideIn,
    /// and hiding is ignored while Hidden or SlideOut. Reversing mid-slide restarts the timer from
    /// lastTime, so the new slide plays from t 0 and the pose can jump.
    /// </summary>
    public virtual void setVisible(bool vis)
    {
        if (aborted)
        {
            return;
        }
        
        if (vis)
        {
            if (state == TutorialElementState.Visible || state == TutorialElementState.SlideIn)
            {
                return;
            }

            state = TutorialElementState.SlideIn;
            startTime = lastTime;
    
            if (showSfx)
            {
                UnityEngine.Debug.Log(">>>>>>> PLAY FOR: " + go.name + " ");
                GameObject.Instantiate(showSfx);
            }
        }
        else
        {
            if (state == TutorialElementState.Hidden || state == TutorialElementState.SlideOut)
            {
                return;
            }
            state = TutorialElementState.SlideOut;
            startTime = lastTime;
        }
    }

    public TutorialElementState getVisibleState()
    {
        return state;
    }


    protected virtual void Animate(float time)
    {
        
    }

    /// <summary>
    /// Returns true when a slide finishes in either direction. The end
    /// state (Visible or Hidden) is set only once t reaches 1.
    /// </summary>
    public virtual bool update(float time)
    {
        bool slideFinished = false;
        if (state == TutorialElementState.SlideIn)
        {
            if (deactivateWhenHidden && !go.activeSelf)
            {
                go.SetActive(true);
            }

            // For example, with slideTimeIn 0.5, an update 0.25 seconds after startTime gives t
            // 0.5. The clamp holds t at 1 for every later frame, and that is when the state flips.
            var dt = time - startTime;
            var t = Mathf.Clamp01(dt / slideTimeIn);

            slideIn(t);

            if (t >= 1)
            {
                state = TutorialElementState.Visible;
                slideFinished = true;
            }
        }
        else if (state == TutorialElementState.SlideOut)
        {      
            var dt = time - startTime;
            var t = Mathf.Clamp01(dt / slideTimeOut);

            slideOut(t);
  
            if (t >= 1)
            {
                state = TutorialElementState.Hidden;
                slideFinished = true;
                if (deactivateWhenHidden)
                {
                    go.SetActive(false);
                }
            }
        }

        // Animate runs on every update after the slide step, whatever the state; the base version
        // does nothing.
        Animate(time);

        // This is stored after the slide step, so a setVisible call before the next update starts
        // its transition at this frame's time.
        this.lastTime = time;

        return slideFinished;
    }

    public GameObject getGameObject()
    {
        return this.go;
    }
}

/// <summary>
/// Slides a RectTransform horizontally. slideIn moves anchored x from offsetX to offsetX +
/// distance, and slideOut moves it back, keeping y. With distance 200 and offsetX 0, an eased value
/// of 0.5 puts x at 100 both on the way in and on the way out.
/// </summary>
class ElementXSlider :  TutorialElement
    {
        private float distance;
        private bool softSliding;
        private float offsetX;

        public ElementXSlider(GameObject go, float slideTime, float distance, float offsetX = 0) : base(go, slideTime)
        {
            this.distance = distance;
            this.offsetX = offsetX;
        }

        public ElementXSlider setSoftSliding(bool soft)
        {
            this.softSliding = soft;
            return this;
        }

        public float Distance
        {
            get { return distance; }
            set { this.distance = value; }
        }

        public bool isSoftSliding()
        {
            return softSliding;
        }


        protected void setOffsetX(float f)
        {
            offsetX = f;
        }

        protected override void slideIn(float t)
        {       
            // softSliding picks the sine ease; otherwise the elastic ease from Interpolate is
            // used. Both take t over a duration of 1.
            var tt = softSliding
                ? Interpolate.EaseInOutSine(0.0f, 1.0f, t, 1.0f)
                : Interpolate.ElasticEaseInOut(0, 1.0f, t, 1.0f);
            // The cast throws if go's transform is not a RectTransform.
            RectTransform rt = (RectTransform) go.transform;
            rt.anchoredPosition = new Vector2(tt * distance + offsetX, rt.anchoredPosition.y);
        }

        protected override void slideOut(float t)
        {
            var tt = softSliding
                ? Interpolate.EaseInOutSine(0.0f, 1.0f, t, 1.0f)
                : Interpolate.ElasticEaseInOut(0, 1.0f, t, 1.0f);
            RectTransform rt = (RectTransform) go.transform;

            rt.anchoredPosition = new Vector2(distance - tt * distance + offsetX, rt.anchoredPosition.y);
        }
    }
    
/// <summary>
/// Works like ElementXSlider on the y axis: anchored y goes from offsetY to offsetY + distance on
/// the way in and back on the way out, and x is kept.
/// </summary>
public class ElementYSlider :  TutorialElement
    {
        private float distance;
        private bool softSliding;
        private float offsetY;

        public ElementYSlider(GameObject go, float slideTime, float distance, float offsetY = 0) : base(go, slideTime)
        {
            this.distance = distance;
            this.offsetY = offsetY;
        }

        public ElementYSlider setSoftSliding(bool soft)
        {
            this.softSliding = soft;
            return this;
        }

        public float Distance
        {
            get { return distance; }
            set { this.distance = value; }
        }

        public bool isSoftSliding()
        {
            return softSliding;
        }
        
        protected override void slideIn(float t)
        {
            var tt = softSliding
                ? Interpolate.EaseInOutSine(0.0f, 1.0f, t, 1.0f)
                : Interpolate.ElasticEaseInOut(0, 1.0f, t, 1.0f);
            RectTransform rt = (RectTransform) go.transform;
            rt.anchoredPosition = new Vector2(rt.anchoredPosition.x, tt * distance + offsetY);
        }

        protected override void slideOut(float t)
        {
            var tt = softSliding
                ? Interpolate.EaseInOutSine(0.0f, 1.0f, t, 1.0f)
                : Interpolate.ElasticEaseInOut(0, 1.0f, t, 1.0f);
            RectTransform rt = (RectTransform) go.transform;

            rt.anchoredPosition = new Vector2(rt.anchoredPosition.x, distance - tt * distance + offsetY);
        }
    }

    /// <summary>
    /// Scales along x from 0 to 1 on the way in and from 1 to 0 on the way out, with the y scale
    /// fixed at 1. softSliding picks between the same two easings as the sliders.
    /// </summary>
    public class TutorialScaleX : TutorialElement
    {
        private bool softSliding;
        
        public TutorialScaleX(GameObject go, float slideTime) : base(go, slideTime)
        {         
        }

        public TutorialScaleX setSoftSliding(bool soft)
        {
            this.softSliding = soft;
            return this;
        }

        protected override void slideIn(float t)
        {
            var tt = softSliding
                ? Interpolate.EaseInOutSine(0.0f, 1.0f, t, 1.0f)
                : Interpolate.ElasticEaseInOut(0, 1.0f, t, 1.0f);
            RectTransform rt = (RectTransform) go.transform;

            rt.transform.SetScaleXY(tt, 1);
        }

        protected override void slideOut(float t)
        {
            var tt = softSliding
                ? Interpolate.EaseInOutSine(0.0f, 1.0f, t, 1.0f)
                : Interpolate.ElasticEaseInOut(0, 1.0f, t, 1.0f);
            RectTransform rt = (RectTransform) go.transform;

            rt.transform.SetScaleXY(1-tt, 1);
        }
    }

    /// <summary>
    /// Fades every SpriteRenderer, Text, Image and Outline under go, inactive ones included,
    /// between alpha 0 and a target while keeping their RGB. Sprites and texts use finalAlpha;
    /// images and outlines use imageAlpha.
    /// </summary>
    class TutorialFadeInElement : TutorialElement
    {
        private SpriteRenderer[] allRenderer;
        protected Text[] textRenderer;
        private Image[] imageRenderer;
        private Outline[] outlineRenderer;
        private float finalAlpha = 0.7f;
        private float imageAlpha = (1.0f * 0x74)/256f;

        /// <summary>
        /// One alpha serves both groups, and one duration serves both directions.
        /// </summary>
        public TutorialFadeInElement(GameObject go, float duration, float alpha) : this(go, duration, alpha, alpha)
        {
            
        }

        public TutorialFadeInElement(GameObject go, float duration, float alpha, float imageAlpha) : this(go, duration, duration, alpha, imageAlpha)
        {
            
        }

        public TutorialFadeInElement(GameObject go, float duration, float durationOut, float alpha, float imageAlpha) : base(go, duration, durationOut)
        {
            // The object starts inactive with every collected part at alpha 0. setVisible turns it
            // on when a fade-in starts, and slideOut turns it off when a fade-out ends.
            go.SetActive(false);

            allRenderer = go.GetComponentsInChildren<SpriteRenderer>(true);
            textRenderer = go.GetComponentsInChildren<Text>(true);
            imageRenderer = go.GetComponentsInChildren<Image>(true);
            outlineRenderer = go.GetComponentsInChildren<Outline>(true);

            foreach (var render in allRenderer)
            {
                render.color = new Color(render.color.r, render.color.g, render.color.b, 0.0f);
            }

            foreach (var txt in textRenderer)
            {
                txt.color = new Color(txt.color.r, txt.color.g, txt.color.b, 0.0f);
            }

            foreach (var img in imageRenderer)
            {
                img.color = new Color(img.color.r, img.color.g, img.color.b, 0.0f);
            }

            foreach (var outline in outlineRenderer)
            {
                outline.effectColor = new Color(outline.effectColor.r, outline.effectColor.g, outline.effectColor.b, 0.0f);
            }

            finalAlpha = alpha;

            // A negative imageAlpha keeps the field's initial value.
            if (imageAlpha >= 0)
            {
                this.imageAlpha = imageAlpha;
            }
            
        }

        /// <summary>
        /// The base activates go during update only when deactivateWhenHidden is set, so this
        /// override activates it as soon as a fade-in starts.
        /// </summary>
        public override void setVisible(bool vis)
        {
            base.setVisible(vis);
            if (aborted)
            {
                return;
            }

            if (state == TutorialElementState.SlideIn)
            {
                go.SetActive(true);
            }
        }

        protected override void slideIn(float t)
        {
            foreach (var render in allRenderer)
            {
                // With finalAlpha 0.7, t 0.5 gives alpha 0.35.
                render.color = new Color(render.color.r,render.color.g, render.color.b, t * finalAlpha);
            }

            foreach (var txt in textRenderer)
            {
                txt.color = new Color(txt.color.r,txt.color.g, txt.color.b, t  * finalAlpha);
            }

            foreach (var img in imageRenderer)
            {
                img.color = new Color(img.color.r, img.color.g, img.color.b, t * imageAlpha);
            }

            foreach (var outline in outlineRenderer)
            {
                outline.effectColor = new Color(outline.effectColor.r, outline.effectColor.g, outline.effectColor.b, t  * imageAlpha);
            }
        }

        protected override void slideOut(float t)
        {
            foreach (var render in allRenderer)
            {
                // Mirrors slideIn: the alpha is (1 - t) times the target and reaches 0 at t 1.
                render.color = new Color(render.color.r,render.color.g, render.color.b, 1 * finalAlpha - t * finalAlpha);
            }

            foreach (var txt in textRenderer)
            {
                txt.color = new Color(txt.color.r,txt.color.g, txt.color.b, 1  * finalAlpha - t  * finalAlpha);
            }
            
            foreach (var img in imageRenderer)
            {
                img.color = new Color(img.color.r, img.color.g, img.color.b, 1 * imageAlpha - t * imageAlpha);
            }

            foreach (var outline in outlineRenderer)
            {
                outline.effectColor = new Color(outline.effectColor.r, outline.effectColor.g, outline.effectColor.b, 1  * imageAlpha - t  * imageAlpha);
            }

            if (t >= 1)
            {
                go.SetActive(false);
            }
        }
    }
    
   /// <summary>
   /// Blends the full colour, RGB and alpha, of every SpriteRenderer, Text and Image under go from
   /// fadeFrom to fadeTo on the way in and back on the way out. The object starts inactive, showing
   /// fadeFrom.
   /// </summary>
   class TutorialFadeFromToElement : TutorialElement
    {
        private SpriteRenderer[] allRenderer;
        private Text[] textRenderer;
        private Image[] imageRenderer;

        private Color fadeFrom;
        private Color fadeTo;

        public TutorialFadeFromToElement(GameObject go, float duration, Color fadeFrom, Color fadeTo) : base(go, duration)
        {
            go.SetActive(false);

            allRenderer = go.GetComponentsInChildren<SpriteRenderer>(true);
            textRenderer = go.GetComponentsInChildren<Text>(true);
            imageRenderer = go.GetComponentsInChildren<Image>(true);

            this.fadeFrom = fadeFrom;
            this.fadeTo = fadeTo;

            setColor(ref fadeFrom);
        }

        void setColor(ref Color c)
        {
            foreach (var render in allRenderer)
            {
                render.color = c;
            }

            foreach (var txt in textRenderer)
            {
                txt.color = c;
            }

            foreach (var img in imageRenderer)
            {
                img.color = c;
            }
        }

        public override void setVisible(bool vis)
        {
            base.setVisible(vis);
            if (aborted)
            {
                return;
            }
            
            // Activates go as soon as a fade-in starts, because the base update does so only with
            // deactivateWhenHidden.
            if (state == TutorialElementState.SlideIn)
            {
                go.SetActive(true);
            }
        }

        protected override void slideIn(float t)
        {
            var c = Color.Lerp(fadeFrom, fadeTo, t);
            setColor(ref c);
        }

        protected override void slideOut(float t)
        {
            var c = Color.Lerp(fadeTo, fadeFrom, t);
            
            setColor(ref c);

            if (t >= 1)
            {
                go.SetActive(false);
            }
        }
    }

   class TutorialRightElement : ElementYSlider
    {
        private GameObject[] rightIndicator;

        private GameObject[] active;

        public TutorialRightElement(GameObject go, float slideTime, float distance, float offsetY = 0) : base(go, slideTime, distance, offsetY)
        {
            // Collects the direct children only, then orders them by x from left to right. The
            // comparer truncates each x to int before subtracting, so two children whose x values
            // truncate to the same integer compare equal.
            rightIndicator = new GameObject[go.transform.childCount];
            for (int i = 0; i < go.transform.childCount; i++)
            {
                rightIndicator[i] = go.transform.GetChild(i).gameObject;
            }

            Array.Sort(rightIndicator, (GameObject a, GameObject b) => (int) a.transform.GetX() - (int) b.transform.GetX());
        }

   

        /// <summary>
        /// Enables the rightmost numIndicators children, clamped to 0 through the child count,
        /// disables the rest and greys all of them. active lists the enabled ones from left to
        /// right. With five children and init(2), children 3 and 4 are enabled and become active[0]
        /// and active[1].
        /// </summary>
        public void init(int numIndicators)
        {
            numIndicators = Mathf.Clamp(numIndicators, 0, rightIndicator.Length);
            active = new GameObject[numIndicators];
            
            int j = 0;
            for (int i = 0; i < rightIndicator.Length; i++)
            {
                var enable = rightIndicator.Length - 1 - i < numIndicators;
                
                if (enable) active[j++] = rightIndicator[i];
                
                rightIndicator[i].SetActive(enable);
                
                rightIndicator[i].GetComponent<Image>().color = new Color(0.5f, 0.5f, 0.5f, 1);
            }
        }

        /// <summary>
        /// index is clamped into active, so init must have enabled at least one indicator first. A
        /// child with an Animator gets its done trigger; a child without one has its Image turned
        /// green.
        /// </summary>
        public void setDone(int index)
        {
            index = Mathf.Clamp(index, 0, active.Length - 1);
          
            if (active[index].GetComponent<Animator>() != null) 
            {
                active[index].GetComponent<Animator>().SetTrigger("done");
            }
            else
            {
                active[index].GetComponent<Image>().color = new Color(0, 1, 0, 1);
            }           
        }

        protected override void slideIn(float t)
        {
            base.slideIn(t);
        }

        protected override void slideOut(float t)
        {
            base.slideOut(t);
        }
    }
   
     /// <summary>
     /// Fades the sprites and texts under go from transparent white to opaque white. It tints the
     /// images black with an alpha scaled by t up to 116/255. The object starts inactive and
     /// transparent.
     /// </summary>
     class TutorialTextboxElement : TutorialElement
    {
        private SpriteRenderer[] allRenderer;
        private Text[] textRenderer;
        private Image[] imageRenderer;
        
        private Color fadeFrom;
        private Color fadeTo;

        public TutorialTextboxElement(GameObject go, float duration) : base(go, duration)
        {
            go.SetActive(false);

            allRenderer = go.GetComponentsInChildren<SpriteRenderer>(true);
            textRenderer = go.GetComponentsInChildren<Text>(true);
            imageRenderer = go.GetComponentsInChildren<Image>(true);


            fadeFrom = new Color(1, 1, 1, 0);
            fadeTo = new Color(1, 1, 1, 1);

            setColor(ref fadeFrom);
            setImageColor(0);
        }

        /// <summary>
        /// Writes only to a Text on go itself, not on its children, and does nothing if there is
        /// none.
        /// </summary>
        public void setText(string text)
        {
            var label = go.GetComponent<Text>();
            if (label)
            {
                label.text = text;
            }
        }

        void setColor(ref Color c)
        {
            foreach (var render in allRenderer)
            {
                render.color = c;
            }

            foreach (var txt in textRenderer)
            {
                txt.color = c;
            }
        }

        void setImageColor(float a)
        {
            foreach (var img in imageRenderer)
            {
                // a of 0 gives a transparent tint, and a of 1 gives alpha 116/255.
                img.color = new Color(0, 0, 0, a * (1.0f * 116 / 255.0f));
            }
        }
        
        public override void setVisible(bool vis)
        {
            base.setVisible(vis);
            if (aborted)
            {
                return;
            }

            // Activates go as soon as a fade-in starts, because the base update does so only with
            // deactivateWhenHidden.
            if (state == TutorialElementState.SlideIn)
            {
                go.SetActive(true);
            }
        }

        protected override void slideIn(float t)
        {
            var c = Color.Lerp(fadeFrom, fadeTo, t);
            setColor(ref c);
            setImageColor(t);
        }

        protected override void slideOut(float t)
        {
            var c = Color.Lerp(fadeTo, fadeFrom, t);
            
            setColor(ref c);
            setImageColor(1- t);


            if (t >= 1)
            {
                go.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Pops a label in and out by scaling x and y together with the elastic ease, and deactivates
    /// it once hidden.
    /// </summary>
    class TutorialAwesomeElement : TutorialElement
    {
        public TutorialAwesomeElement(GameObject go, float slideTime) : base(go, slideTime)
        {
            this.deactivateWhenHidden = true;
            
            // Unless the state already reads Hidden or SlideOut, this starts a slide-out at time
            // 0. update then finishes it and, with deactivateWhenHidden set, switches the object
            // off.
            setVisible(false);
        }
        
        /// <summary>
        /// Writes only to a Text on go itself, not on its children, and does nothing if there is
        /// none.
        /// </summary>
        public void setText(string text)
        {
            var label = go.GetComponent<Text>();
            if (label)
            {
                label.text = text;
            }
        }

        protected override void slideIn(float t)
        {
            var tt = Interpolate.ElasticEaseInOut(0, 1.0f, t, 1.0f);

            RectTransform rt = (RectTransform) go.transform;

            rt.transform.localScale = new Vector3(tt, tt, 1);
        }

        protected override void slideOut(float t)
        {
            var tt = 1 - Interpolate.ElasticEaseInOut(0, 1.0f, t, 1.0f);

            RectTransform rt = (RectTransform) go.transform;

            rt.transform.localScale = new Vector3(tt, tt, 1);
        }
    }
