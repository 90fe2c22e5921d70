/*
 * Animates one SpriteLetter in fixed steps. On the first step with a letter, it hides the sprite
 * on the HUD layer. After waitDuration it fades in while gliding up from 20 below its original
 * position along a small circle. It then bobs in place until Hide fades it out over 0.3. IsShowing
 * and IsHidden let other code poll the progress. Time here comes from Time.fixedDeltaTime and
 * starts counting only once the SpriteLetter is found.
 */
using UnityEngine;
using UnityEngine.UI;


public class LetterAnimation : MonoBehaviour 
{
    public int index = 0;

    public float waitDuration = 1;
    public float flyInDuration = 1;

    SpriteLetter letter;

    private enum InternState
    {
        None,
        Wait,
        FlyIn,
        Showing,
        Hiding,
        Hidden
    }

    private InternState state = InternState.None;
    private float stateTime = 0;
    private float time = 0;

    private Vector2 hiddenPosition;
    private Vector2 centerPosition;


    public bool IsShowing
    {
        get
        {
            return state == InternState.Showing;
        }
    }

    public bool IsHidden
    {
        get
        {
            return state == InternState.Hidden;
        }
    }

    // Update is called once per frame
    public void FixedUpdate()
    {
        

        if (letter == null)
        {
            // The lookup repeats each step until a SpriteLetter appears; until then neither state
            // nor time moves.
            letter = GetComponent<SpriteLetter>();
           
            if (letter == null)
            {
                return;
            }
            
        }


        updateState(Time.fixedDeltaTime);
    }

    public void Hide()
    {
        if(state == InternState.Showing)
        {
            setState(InternState.Hiding);
        }
    }

    // resolution independed fix

    float positionFactorY()
    {
        // Dividing by the parent's scale keeps the world-space distance the same at any scale.
        // Example: a parent y scale of 0.5 turns 20 into 40 local units. A parent is required.
        return 1.0f / transform.parent.localScale.y;
    }

    float positionFactorX()
    {
        return 1.0f / transform.parent.localScale.x;
    }



    void updateState(float deltaTime)
    {
        if (state == InternState.None)
        {
            setState(InternState.Wait);


            letter.spriteRenderer.enabled = false;
            letter.spriteRenderer.sortingLayerName = "HUD";


            // The hidden start point is 20 world units below the letter's original position.
            hiddenPosition = letter.originalPosition + new Vector2(0,-20 * positionFactorY());

        }
        else if (state == InternState.Wait)
        {

            if (time - stateTime > waitDuration)
            {

                // Entering FlyIn enables the renderer at alpha 0.
                setState(InternState.FlyIn);
            }
        }
        else if (state == InternState.FlyIn)
        {
            float factor = Mathf.Clamp01((time - stateTime) / flyInDuration);


            float opacityFactor = Mathf.Clamp01((time - stateTime) / flyInDuration);

            letter.spriteRenderer.color = new Color(1, 1, 1, opacityFactor);

            float easedFactor = Interpolate2.SineEaseOut(0, 1, factor);


            Vector2 offset = new Vector2();
            
            // The offset circles at 10 rad per second of fly-in time.
            offset.x = Mathf.Sin((time - stateTime) * 10) * 3.0f *positionFactorX();
            offset.y = Mathf.Cos((time - stateTime) * 10) * 3.0f *positionFactorY();


            
            // centerPosition keeps the value from the last FlyIn step, including the circle offset
            // at that moment, and Showing reuses it unchanged.
            centerPosition = hiddenPosition * (1 - easedFactor) + easedFactor * letter.originalPosition + offset;


            offset = InternOffset();
            

            letter.transform.localPosition = centerPosition + offset;
            

            if (factor >= 1)
            {
                setState(InternState.Showing);
            }
        }
        else if (state == InternState.Showing)
        {
            
                Vector2 offset = InternOffset();

                // Only the bob moves the letter while it shows.
                letter.transform.localPosition = centerPosition + offset;
          
            
        }
        else if (state == InternState.Hiding)
        {
            // Hiding only fades alpha; the position stays where Showing left it.
            float factor = Mathf.Clamp01((time - stateTime) / 0.3f);

            letter.spriteRenderer.color = new Color(1, 1, 1, 1.0f - factor);

            if (factor >= 1)
            {
                setState(InternState.Hidden);
            }
        }


        time += deltaTime;
    }

    Vector2 InternOffset()
    {
        Vector2 offset = new Vector2();
        // Each index shifts the bob phase by 0.4 rad, so neighbouring letters bob out of step.
        // This offset is not scaled by the parent factor.
        offset.y = Mathf.Cos(time + index * 0.4f) * 3.0f;
        return offset;
    }

    void setState(InternState s)
    {
        if(s == InternState.FlyIn)
        {
            letter.spriteRenderer.enabled = true;
            letter.spriteRenderer.color = new Color(1, 1, 1, 0);
        }

        state = s;
        stateTime = time;
    }



}
