/*
 * Fades a GameObject's sprite renderers and UI Texts together from transparent up to a chosen
 * final alpha and back down. The constructor deactivates the object and zeroes every alpha.
 * setVisible reactivates the object when a slide-in begins, and slideOut deactivates it again when
 * the fade ends.
 */
using UnityEngine;
using UnityEngine.UI;

internal class TutorialTextFadeInElement : TutorialElement
{
    private SpriteRenderer[] allRenderer;

    private Text[] textRenderer;

    /// <summary>
    /// The constructor always overwrites this with its alpha argument, which defaults to 1.
    /// </summary>
    private float finalAlpha = 0.7f;

    public TutorialTextFadeInElement(GameObject go, float durationIn, float durationOut, float alpha = 1f) : base(go, durationIn, durationOut)
    {
        go.SetActive(false); // disable text childs

        // Passing true includes inactive children, which matters because go was deactivated on the
        // line above.
        allRenderer = go.GetComponentsInChildren<SpriteRenderer>(true);
        textRenderer = go.GetComponentsInChildren<Text>(true);

        foreach (SpriteRenderer renderer in this.allRenderer)
        {
            renderer.color = new Color(1, 1, 1, 0f);
        }

        foreach (Text text in this.textRenderer)
        {
            text.color = new Color(1f, 1f, 1f, 0f);
        }

        this.finalAlpha = alpha;
    }

    public override void setVisible(bool vis)
    {
        base.setVisible(vis);

        // Runs after the base call; an aborted element is never reactivated.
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
        foreach (SpriteRenderer renderer in this.allRenderer)
        {
            renderer.color = new Color(1f, 1f, 1f, t * finalAlpha);
        }

        foreach (Text text in this.textRenderer)
        {
            text.color = new Color(1f, 1f, 1f, t * finalAlpha);
        }
    }

    protected override void slideOut(float t)
    {
        foreach (SpriteRenderer renderer in allRenderer)
        {
            // Alpha is finalAlpha * (1 - t); for example, finalAlpha 0.7 at t = 0.5 gives 0.35.
            renderer.color = new Color(1f, 1f, 1f, 1.0f * finalAlpha - t * finalAlpha);
        }

        foreach (Text text in textRenderer)
        {
            text.color = new Color(1f, 1f, 1f, 1.0f * finalAlpha - t * finalAlpha);
        }

        if (t >= 1f)
        {
            go.SetActive(false);
        }
    }
}
