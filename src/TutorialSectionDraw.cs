/*
 * Teaches drawing a magic line. 1 s after start the hand hint and three progress marks appear.
 * Each finished line longer than 30 units, drawn while waiting, fills one mark. The third shows
 * the awesome panel for 2 s, then ButtonNextClicked is called.
 */
using UnityEngine;

internal class TutorialSectionDraw : TutorialSection
{
    private int magicLineCount;

    private float internTime;

    private TutorialSectionDraw.InternState internState;

    private const int REQUIRED_STEPS = 3;

    public TutorialSectionDraw(TutorialControl context) : base(context) {
    }

    public override void start() {
        this.context.textTut.text = ValnerelI18N.instance.getTranslatedFormat("tutorial_fairy", new object[] {
            "\n"
        });
        this.context.tutorialText.setVisible(true);
        this.context.tutorialRight.init(TutorialSectionDraw.REQUIRED_STEPS);
    }

    public override void update(float time) {
        if (this.internState == TutorialSectionDraw.InternState.Suspend && time - this.startTime > 1f) {
            this.context.tutorialHandDraw.setVisible(true);
            this.context.tutorialRight.setVisible(true);
            this.internState = TutorialSectionDraw.InternState.WaitForUserToDraw;
        }
        if (this.internState == TutorialSectionDraw.InternState.ShowAwesome && time - this.startTime > 2f) {
            this.context.tutorialAwesome.setVisible(false);
            this.context.ButtonNextClicked();
            this.internState = TutorialSectionDraw.InternState.Done;
        }
    }

    public override void onMagicEnd(MagicLine line) {
        // Lines of 30 units or less, or lines ended outside WaitForUserToDraw, count for nothing.
        if (line.getLength() > 30f && this.internState == TutorialSectionDraw.InternState.WaitForUserToDraw) {
            // The mark is set before the increment, so the three lines fill indices 0, 1 and 2.
            this.context.tutorialRight.setDone(this.magicLineCount);
            this.magicLineCount++;
            // Only the first two lines play the step sound; the third gets successSound below.
            if (this.magicLineCount < TutorialSectionDraw.REQUIRED_STEPS)
                this.context.playSound(this.context.successStepSound, this.magicLineCount, TutorialSectionDraw.REQUIRED_STEPS);

        }
        // Checked in the same call, so the third line starts ShowAwesome at once.
        if (this.internState == TutorialSectionDraw.InternState.WaitForUserToDraw && this.magicLineCount >= TutorialSectionDraw.REQUIRED_STEPS) {
            this.internState = TutorialSectionDraw.InternState.ShowAwesome;
            this.context.tutorialText.setVisible(false);
            this.context.tutorialHandDraw.setVisible(false);
            this.context.tutorialRight.setVisible(false);
            this.context.updateAwesomeText();
            this.context.tutorialAwesome.setVisible(true);
            this.context.playSound(this.context.successSound);
            // The 2 s ShowAwesome timer in update starts here.
            this.startTime = this.context.time;
        }
    }

    private enum InternState
    {
        Suspend,

        WaitForUserToDraw,

        ShowAwesome,

        Done
    }
}
