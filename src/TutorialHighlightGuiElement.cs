using UnityEngine;

/// <summary>
/// Highlights an in-game HUD panel for the tutorial: slide-in moves the panel from its HUD slot down
/// to the middle of its canvas, on its own side (left, center or right), and enlarges it by scale;
/// slide-out brings it back to the slot it was taken from.
/// </summary>
public class TutorialHighlightGuiElement : TutorialElement
{
    public enum CenterStuff
    {
        left,
        center,
        right
    }

    private CenterStuff center;
    private float scale;

    private Vector3 homePosition;
    private Vector3 homeScale;

    public TutorialHighlightGuiElement(GameObject go, CenterStuff center, float scale, float slideTime) : base(go, slideTime)
    {
        this.center = center;
        this.scale = scale;
        homePosition = go.transform.localPosition;
        homeScale = go.transform.localScale;
    }

    /// <summary>
    /// The HUD slides its panels in after the level intro, so the slot is taken when a highlight
    /// starts, not when the element is made.
    /// </summary>
    public override void setVisible(bool vis)
    {
        if (vis && !aborted && state == TutorialElementState.Hidden)
        {
            homePosition = go.transform.localPosition;
            homeScale = go.transform.localScale;
        }
        base.setVisible(vis);
    }

    /// <summary>
    /// Phase two of the tutorial hands the panel back to the HUD for the rest of the level.
    /// </summary>
    public void startPhaseTwo()
    {
        setVisible(false);
    }

    /// <summary>
    /// The highlighted spot in the parent's local space: the vertical middle, and a quarter of the
    /// width in from the left or right edge, or the centre.
    /// </summary>
    private Vector3 highlightPosition()
    {
        RectTransform parent = go.transform.parent as RectTransform;
        if (parent == null)
        {
            return homePosition;
        }

        Rect r = parent.rect;
        float x = r.x + r.width * 0.5f;
        if (center == CenterStuff.left)
        {
            x = r.x + r.width * 0.25f;
        }
        else if (center == CenterStuff.right)
        {
            x = r.x + r.width * 0.75f;
        }
        return new Vector3(x, r.y + r.height * 0.5f, homePosition.z);
    }

    private void place(float tt)
    {
        go.transform.localPosition = homePosition + (highlightPosition() - homePosition) * tt;
        go.transform.localScale = homeScale * (1 + tt * scale);
    }

    protected override void slideIn(float t)
    {
        place(Interpolate.EaseInOutSine(0.0f, 1.0f, t, 1.0f));
    }

    protected override void slideOut(float t)
    {
        place(1 - Interpolate.EaseInOutSine(0.0f, 1.0f, t, 1.0f));
    }
}
