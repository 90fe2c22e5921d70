using UnityEngine;

/// <summary>
/// The skip-tutorial button: it waits off-screen to the right of its authored place and slides in
/// with a small overshoot; sliding out takes it back.
/// </summary>
public class TutorialSkipTutorialElement : TutorialElement
{
    private float visibleX;
    private float distance;

    public TutorialSkipTutorialElement(GameObject go, float slideTime) : base(go, slideTime)
    {
        RectTransform rt = (RectTransform) go.transform;
        visibleX = rt.anchoredPosition.x;
        distance = rt.sizeDelta.x * 2;

        slideOut(1);
    }

    protected override void slideIn(float t)
    {
        var tt = Interpolate2.BackEaseOut(0, 1, t);
        RectTransform rt = (RectTransform) go.transform;
        rt.anchoredPosition = new Vector2(visibleX + distance - tt * distance, rt.anchoredPosition.y);
    }

    protected override void slideOut(float t)
    {
        var tt = Interpolate.EaseInOutSine(0, 1, t, 1);
        RectTransform rt = (RectTransform) go.transform;
        rt.anchoredPosition = new Vector2(visibleX + tt * distance, rt.anchoredPosition.y);
    }
}
