using UnityEngine;

/// <summary>
/// Pops in like TutorialAwesomeElement; each wobble() while visible restarts a short pulse of its
/// scale, as for every step of a countdown.
/// </summary>
class TutorialAwesomeWobbleElement : TutorialAwesomeElement
{
    const float wobbleTime = 0.5f;

    private float wobbleStart = float.MinValue;

    public TutorialAwesomeWobbleElement(GameObject go, float slideTime) : base(go, slideTime)
    {
    }

    public void wobble()
    {
        wobbleStart = lastTime;
    }

    /// <summary>
    /// The pulse grows the scale by up to a third and settles back to 1 over wobbleTime.
    /// </summary>
    protected override void Animate(float time)
    {
        if (state != TutorialElementState.Visible)
        {
            return;
        }

        var t = Mathf.Clamp01((time - wobbleStart) / wobbleTime);
        var s = 1 + Mathf.Sin(t * Mathf.PI) * (1 - t) * 0.33f;
        go.transform.localScale = new Vector3(s, s, 1);
    }
}
