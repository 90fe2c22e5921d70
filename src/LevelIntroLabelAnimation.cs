/*
 * Builds a sprite-letter copy of a UI Text under the main camera and animates each letter in and
 * out on a staggered schedule. The constructor creates the letter container with a SpriteText and
 * remembers the source Text. The first slideIn call keeps retrying SpriteText.UpdateText until it
 * succeeds, then attaches a LevelIntroLabelLetterAnimation to every letter. From then on, slideIn
 * and slideOut turn the element's progress t into a per-letter progress window and pass it to
 * UpdateFlyIn or UpdateFlyOut. Each letter component blends between its original position and a
 * hidden position below it.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Animation that splits a label text into its letters and animates them
/// </summary>
internal class LevelIntroLabelAnimation : TutorialElement
{
    private GameObject letterContainer;

    private SpriteText spriteText;

    private Text sourceText;

    /// <summary>
    /// Set once the letters have been built; slideOut does nothing until then.
    /// </summary>
    private bool inited;

    private List<LevelIntroLabelLetterAnimation> letterAnimations = new List<LevelIntroLabelLetterAnimation>();

    /// <summary>
    /// Share of the 0..1 slide progress that one letter's own animation takes; the remainder
    /// staggers the letter start times.
    /// </summary>
    private float partPerLetterIn;
    private float partPerLetterOut;

    public LevelIntroLabelAnimation(GameObject go, float duration, float partPerLetterIn, float partPerLetterOut) : base(go, duration)
    {
        this.partPerLetterIn = partPerLetterIn;
        this.partPerLetterOut = partPerLetterOut;

        letterContainer = new GameObject("letterContainer");

        // With worldPositionStays false the container keeps its local values, so it sits at the
        // camera's local origin and follows the camera.
        letterContainer.transform.SetParent(Camera.main.transform, false);

        this.spriteText = letterContainer.AddComponent<SpriteText>();

        this.sourceText = go.GetComponent<Text>();
    }

    protected override void slideIn(float t)
    {
        if (!inited)
        {
            // If UpdateText reports it is not ready, inited stays false and the next slideIn call
            // tries again; until then no letter is animated.
            bool doneSetup = spriteText.UpdateText(sourceText);
            if (!doneSetup)
            {
                return;
            }

            InitLetterAnimation();

            inited = true;
        }

        if (inited)
        {
            int numLetters = letterAnimations.Count;
            float animationPartPerLetter = partPerLetterIn;
            float restTime = 1.0f - animationPartPerLetter; // the rest we distribute between the letters
            // With 5 letters and partPerLetterIn 0.4 the delay is 0.6/4 = 0.15, so the last letter
            // starts at 0.6 and ends exactly at t = 1.
            float restDelayLetter = restTime / Mathf.Max(1, numLetters - 1);

            int letterIndex = 0;
            foreach (LevelIntroLabelLetterAnimation letterAnimation in letterAnimations)
            {
                float flyInStart = restDelayLetter * letterIndex;
                // Clamping and then dividing gives 0 before the letter's start and 1 once
                // partPerLetterIn has elapsed. Example with partPerLetterIn 0.4 and a delay of
                // 0.15: letter 2 starts at 0.3, so t = 0.5 gives 0.2 / 0.4 = 0.5.
                float letterT = Mathf.Clamp(t - flyInStart, 0f, animationPartPerLetter) / animationPartPerLetter;
                letterAnimation.UpdateFlyIn(letterT);
                letterIndex++;
            }
        }
    }

    private void InitLetterAnimation()
    {
        // Scales the container by the inverse of the object named "Canvas"; for example, a canvas
        // scale of 0.5 gives a container scale of 2.
        float factorX = 1f / GameObject.Find("Canvas").transform.localScale.x;
        float factorY = 1f / GameObject.Find("Canvas").transform.localScale.y;
        CSTransform.SetScaleXY(letterContainer.transform, factorX, factorY);

        // AddComponent below attaches a new component on every call, so the list is cleared first
        // and only the new components are driven.
        letterAnimations.Clear();

        float startDelay = 0f;
        int i = 0;
        foreach (var letter in spriteText.letter)
        {
            LevelIntroLabelLetterAnimation letterAnim = letter.gameObject.AddComponent<LevelIntroLabelLetterAnimation>();

            letter.spriteRenderer.color = new Color(1f, 1f, 1f, 0f);

            letterAnim.index = i++;
            letterAnimations.Add(letterAnim);
            letterAnim.flyInDuration = Random.Range(0.6f, 0.7f);

            // The delay grows by 0.1 per letter, plus another 0.1 after the last letter of a line;
            // a three-letter line gives 0, 0.1, 0.2, and the next line starts at 0.4.
            letterAnim.waitDuration = startDelay;
            letterAnim.Init();

            startDelay += 0.1f;

            if (letter.lastInLine)
            {
                startDelay += 0.1f;
            }
        }
    }

    protected override void slideOut(float t)
    {
        if (inited)
        {
            int numLetters = letterAnimations.Count;
            float animationPartPerLetter = partPerLetterOut;
            float restTime = 1.0f - animationPartPerLetter; // the rest we distribute between the letters
            // Uses the same staggering as slideIn, with partPerLetterOut as the per-letter window.
            float restDelayLetter = restTime / Mathf.Max(1, numLetters - 1);

            int letterIndex = 0;
            foreach (LevelIntroLabelLetterAnimation letterAnimation in letterAnimations)
            {
                float flyInStart = restDelayLetter * letterIndex;
                float letterT = Mathf.Clamp(t - flyInStart, 0f, animationPartPerLetter) / animationPartPerLetter;
                letterAnimation.UpdateFlyOut(letterT);
                letterIndex++;
            }
        }
    }
}

/// <summary>
/// Per-letter component; Init must run before UpdateFlyIn or UpdateFlyOut, because the letter
/// reference stays null until then.
/// </summary>
public class LevelIntroLabelLetterAnimation : MonoBehaviour
{
    public int index;
    private SpriteLetter letter;
    private Vector2 hiddenPosition;

    public float waitDuration = 1;
    public float flyInDuration = 1;

    /// <summary>
    /// Returns the inverse of the parent's scale, so the -20 offset used in Init comes out as a
    /// fixed distance no matter how the container is scaled.
    /// </summary>
    private float positionFactorY()
    {
        return 1f / (transform.parent.localScale.y);
    }

    private float positionFactorX()
    {
        return 1f / (transform.parent.localScale.x);
    }

    public void Init()
    {
        this.letter = this.GetComponent<SpriteLetter>();

        this.letter.spriteRenderer.enabled = true;
        this.letter.spriteRenderer.color = new Color(1f, 1f, 1f, 0f);

        // Sets the letter to the "HUD" sorting layer, enabled and fully transparent.
        this.letter.spriteRenderer.sortingLayerName = "HUD";

        // original pos to spawn pos
        this.hiddenPosition = letter.originalPosition + new Vector2(0f, -20 * positionFactorY());
    }

    /// <summary>
    /// Opacity follows t linearly, while position follows a sine ease-out from hiddenPosition at t
    /// = 0 to originalPosition at t = 1.
    /// </summary>
    public void UpdateFlyIn(float t)
    {
        letter.spriteRenderer.color = new Color(1f, 1f, 1f, t);

        float easedT = Interpolate2.SineEaseOut(0f, 1f, t);
        Vector2 internOffset = new Vector2();

        Vector2 newPosition = hiddenPosition * (1 - easedT) + easedT * letter.originalPosition + internOffset;

        internOffset = InternOffset(t);
        transform.localPosition = newPosition + internOffset;
    }

    /// <summary>
    /// The reverse of fly-in, but linear: t = 0 is the original position at full opacity, and t = 1
    /// is the hidden position at zero opacity.
    /// </summary>
    public void UpdateFlyOut(float t)
    {
        letter.spriteRenderer.color = new Color(1f, 1f, 1f, 1.0f - t);

        Vector2 newPosition = hiddenPosition * t + (1 - t) * letter.originalPosition;

        transform.localPosition = newPosition;
    }

    private Vector2 InternOffset(float t)
    {
        return new Vector2();
    }
}
