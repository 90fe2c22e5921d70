/*
 * Tutorial element for the witch object, built with 2f passed to the base. slideIn makes it
 * active, sets its fly position 70 units left of the camera's left edge and sends
 * OnGlobalLevelPhysicsStarts; slideOut does nothing.
 */
using UnityEngine;

internal class WitchControll : global::TutorialElement
{
    public readonly global::TutorialControl context;

    public GameObject witchParticles;

    private bool showStarted;

    public WitchControll(GameObject go, global::TutorialControl context) : base(go, 2f) {
        this.context = context;
    }

    protected override void slideIn(float t) {
        this.go.SetActive(true);
        float offScreenX = (Camera.main.transform.position.x - Camera.main.aspect * Camera.main.orthographicSize) - 70f;
        this.go.GetComponent<WitchAi>().setFlyPositionX(offScreenX);
        this.go.SendMessage("OnGlobalLevelPhysicsStarts");
    }

    protected override void slideOut(float t) {
    }
}
