using UnityEngine;

/// <summary>
/// Blurs the main camera's picture behind a screen while visible. The blur is a drawing effect of
/// the camera and no script of the game holds it, so the element only keeps the screen's timing.
/// </summary>
public class MainCameraBlurElement : TutorialElement
{
    public MainCameraBlurElement(GameObject cameraObject, float slideTime) : base(cameraObject, slideTime)
    {
    }

    protected override void slideIn(float t)
    {
    }

    protected override void slideOut(float t)
    {
    }
}
