/*
 * Drives the single-mushroom step through a TutorialObstacleManager. update feeds the manager's
 * speed average every frame. 1 s after start it drops the mushroom and shows the hand and one
 * mark. While waiting it checks whether all mushrooms are passed (success, awesome for 2 s) or
 * Valnerel is slow (wrong marker for 1 s). After a failure the mushroom sinks and a new one is
 * dropped. abort and FinalCleanup sink what is left before reaching Done.
 */
using UnityEngine;

/// <summary>
/// Tutorial step where the player gets over one mushroom; if Valnerel slows down, the mushroom sinks
/// and a new one is dropped.
/// </summary>
internal class TutorialSectionDrawOvercome : TutorialSection
{
    private int magicLineCount;

    /// <summary>
    /// Times the Wrong pause, the 2 s awesome display and the start of a sink.
    /// </summary>
    private float internTime;

    private TutorialSectionDrawOvercome.InternState internState;

    /// <summary>
    /// Keeps the success branch from running a second time.
    /// </summary>
    private bool done;

    private readonly TutorialObstacleManager mushrooms;

    public TutorialSectionDrawOvercome(TutorialControl context) : base(context) {
        this.mushrooms = new TutorialObstacleManager(context);
    }

    public override void start() {
        this.context.textTut.text = ValnerelI18N.instance.getTranslatedFormat("tutorial_fairy2", new object[] {
            "\n"
        });
        this.context.tutorialText.setVisible(true);
    }

    /// <summary>
    /// Only starts a final sink if no final cleanup is running or finished; the hand and marks are
    /// hidden in every case.
    /// </summary>
    public override void abort() {
        if (this.internState != TutorialSectionDrawOvercome.InternState.FinalCleanup && this.internState != TutorialSectionDrawOvercome.InternState.Done) {
            this.internState = TutorialSectionDrawOvercome.InternState.FinalCleanup;
            this.prepareCleanup();
        }
        this.context.tutorialHandOvercome.setVisible(false);
        this.context.tutorialRight.setVisible(false);
    }

    public override void update(float time) {
        // Sampled before any state check, so speed is tracked in every state, pauses aside.
        this.mushrooms.update(time);
        if (this.internState == TutorialSectionDrawOvercome.InternState.Suspend && time - this.startTime > 1f) {
            this.context.tutorialHandOvercome.setVisible(true);
            this.internState = TutorialSectionDrawOvercome.InternState.WaitForUserToOvercome;
            this.mushrooms.dropObstacles();
            this.context.tutorialRight.setVisible(true);
            this.context.tutorialRight.init(1);
            return;
        }
        if (this.internState == TutorialSectionDrawOvercome.InternState.WaitForUserToOvercome) {
            // Also called for its side effect: it destroys mushrooms left far behind the camera.
            bool allPassed = this.mushrooms.onUpdateContinuesMushrooms();
            if (allPassed) {
                // Index 1 is clamped by setDone to the single mark that init(1) set up.
                this.context.tutorialRight.setDone(1);
            }
            if (allPassed && !this.done) {
                this.context.tutorialHandOvercome.setVisible(false);
                this.context.tutorialText.setVisible(false);
                this.context.tutorialRight.setVisible(false);
                this.context.tutorialAwesome.setVisible(true);
                if (this.context.successSound) {
                    Object.Instantiate<GameObject>(this.context.successSound);
                }
                this.done = true;
                this.internState = TutorialSectionDrawOvercome.InternState.ShowAwesome;
                this.startTime = time;
                // ShowAwesome measures its 2 s from internTime, not from startTime.
                this.internTime = this.context.time;
                return;
            }
            // Only reached when the mushrooms are not yet all passed.
            if (this.mushrooms.isValnerelSlow()) {
                this.internState = TutorialSectionDrawOvercome.InternState.Wrong;
                this.context.wrong.SetActive(true);
                CSTransform.SetValues(this.context.wrong.transform, this.context.valnerel.gameObject.transform.position.x, this.context.valnerel.gameObject.transform.position.y);
                this.internTime = time;
                this.context.wand.clear();
                if (this.context.wrongSound) {
                    Object.Instantiate<GameObject>(this.context.wrongSound);
                    return;
                }
            }
        } else if (this.internState == TutorialSectionDrawOvercome.InternState.Wrong) {
            if (time - this.internTime > 1f) {
                this.context.wrong.SetActive(false);
                // If the mushroom is already gone, it goes straight back to waiting and drops no
                // new one.
                if (this.mushrooms.numPlacedObstacles > 0) {
                    this.internState = TutorialSectionDrawOvercome.InternState.CleanupAfterWrong;
                    this.prepareCleanup();
                    return;
                }
                this.internState = TutorialSectionDrawOvercome.InternState.WaitForUserToOvercome;
                return;
            }
        } else {
            if (this.internState == TutorialSectionDrawOvercome.InternState.FinalCleanup) {
                // Done comes only after the manager reports every mushroom sunk and destroyed.
                if (this.mushrooms.onUpdateMushroomRemoval(time)) {
                    this.internState = TutorialSectionDrawOvercome.InternState.Done;
                }
                return;
            }
            if (this.internState == TutorialSectionDrawOvercome.InternState.CleanupAfterWrong) {
                // After the sink finishes, a fresh mushroom is dropped and waiting starts again.
                if (this.mushrooms.onUpdateMushroomRemoval(time)) {
                    this.internState = TutorialSectionDrawOvercome.InternState.WaitForUserToOvercome;
                    this.mushrooms.dropObstacles();
                    return;
                }
            }
            else {
                if (this.internState == TutorialSectionDrawOvercome.InternState.ShowAwesome) {
                    if (time - this.internTime > 2f) {
                        this.internState = TutorialSectionDrawOvercome.InternState.Done;
                        this.context.ButtonNextClicked();
                        this.context.tutorialAwesome.setVisible(false);
                        return;
                    }
                    return;
                } 
                // Done only sets the base state to Done.
                if (this.internState == TutorialSectionDrawOvercome.InternState.Done) {
                    this.state = TutorialSectionState.Done;
                }
            }
        }
    }

    /// <summary>
    /// internTime and the manager's staggered sink both start from context.time.
    /// </summary>
    private void prepareCleanup() {
        this.internTime = this.context.time;
        this.mushrooms.prepareCleanup();
    }

    private enum InternState
    {
        Suspend,

        WaitForUserToOvercome,

        Wrong,

        CleanupAfterWrong,

        ShowAwesome,

        FinalCleanup,

        Done
    }
}
