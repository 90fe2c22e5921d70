using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The label beside the skip-tutorial button: its texts fade in and out, and it is switched off
/// while hidden.
/// </summary>
public class TutorialSkipTutorialLabelElement : TutorialElement
{
    private Text[] textRenderer;

    public TutorialSkipTutorialLabelElement(GameObject go, float slideTime) : base(go, slideTime)
    {
        textRenderer = go.GetComponentsInChildren<Text>(true);
        deactivateWhenHidden = true;
    }

    private void setAlpha(float a)
    {
        foreach (var txt in textRenderer)
        {
            txt.color = new Color(txt.color.r, txt.color.g, txt.color.b, a);
        }
    }

    protected override void slideIn(float t)
    {
        setAlpha(t);
    }

    protected override void slideOut(float t)
    {
        setAlpha(1 - t);
    }
}
