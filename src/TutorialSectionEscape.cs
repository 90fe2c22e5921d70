/*
 * Shows the escape text, then follows the text element's own visibility changes. When it reports
 * Visible, a 3 s timer starts. update then hides the text, and when the text reports Hidden the
 * section tells the context it is done with onSectionDone. The timing comes from these callbacks,
 * not from startTime.
 */
using UnityEngine;

internal class TutorialSectionEscape : TutorialSection
{
    /// <summary>
    /// Starts as TextAppears, the enum's first value.
    /// </summary>
    private TutorialSectionEscape.InternState internState;

    private float stateTime;

    public TutorialSectionEscape(TutorialControl context) : base(context) {
    }

    public override void start() {
        this.context.textTut.text = ValnerelI18N.instance.getTranslatedFormat("tutorial_escape", new object[] {
            "\n"
        });
        this.context.tutorialText.setVisible(true);
    }

    public override void update(float time) {
        if (this.internState == TutorialSectionEscape.InternState.TextVisible && 
            time - this.stateTime > 3f) {
            this.context.tutorialText.setVisible(false);
            this.internState = TutorialSectionEscape.InternState.TextRemove;
        }
    }

    public override void onTutorialElementStateChange(TutorialElement element) {
        // Only changes of tutorialText count; other elements are ignored.
        if (this.internState == TutorialSectionEscape.InternState.TextAppears && 
            element == this.context.tutorialText && 
            element.getVisibleState() == TutorialElementState.Visible) {
            this.stateTime = this.context.time;
            this.internState = TutorialSectionEscape.InternState.TextVisible;
        }
        if (this.internState == TutorialSectionEscape.InternState.TextRemove && 
            element == this.context.tutorialText && 
            element.getVisibleState() == TutorialElementState.Hidden) {
            this.context.onSectionDone();
        }
    }

    private enum InternState
    {
        TextAppears,

        TextVisible,

        TextRemove
    }
}
