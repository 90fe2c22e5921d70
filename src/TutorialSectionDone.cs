/*
 * Final tutorial step: on start it hides the skip button, switches the progress, bonus and fairy
 * panels to phase two and places the finish line on the ground just past the camera's right edge.
 * After 1 s it calls ButtonNextClicked and gives the witch back her listener, damage and
 * overtaking, which the witch section had changed.
 */
using UnityEngine;

internal class TutorialSectionDone : TutorialSection
{
    private TutorialSectionDone.InternState internState;

    public TutorialSectionDone(TutorialControl c) : base(c) {
    }

    public override void start() {
        this.context.tutorialSkipButton.setVisible(false);
        this.context.tutorialProgressPanel.startPhaseTwo();
        this.context.tutorialBonusPanel.startPhaseTwo();
        this.context.tutorialFairyPanel.startPhaseTwo();
        this.dropFinishline();
    }

    public override void update(float time) {
        if (this.internState == TutorialSectionDone.InternState.Suspend && time - this.startTime > 1f) {
            this.context.ButtonNextClicked();
            this.internState = TutorialSectionDone.InternState.Done;
            this.context.witch.GetComponent<WitchAi>().listener = null;
            this.context.witch.GetComponent<WitchAi>().disableDamage = false;
            this.context.witch.GetComponent<WitchAi>().disableOvertake = false;
        }
    }

    public void dropFinishline() {
        Camera main = Camera.main;
        float halfViewWidth = main.aspect * main.orthographicSize;
        float finishX = CSTransform.GetX(main.transform) + halfViewWidth + 50f;
        // The ray starts at y 1300 and looks 2000 units down for ground; the finish line is set 25
        // units above the hit point, 50 units past the right view edge.
        RaycastHit2D hit = Physics2D.Raycast(new Vector2(finishX, 1300f), new Vector2(0f, -1f), 2000f, (int)context.groundMask);
        Vector2 point = hit.point;
        CSTransform.SetValues(this.context.finishLine.transform, point.x, point.y + 25f);
    }

    private enum InternState
    {
        Suspend,

        Done
    }
}
