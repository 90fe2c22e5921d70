/*
 * The three-mushroom version of the overcome step, using a TutorialMushroomManager. 1 s after
 * start it asks the manager for three mushrooms and shows the hand and three marks. Each newly
 * passed mushroom fills a mark. Three in one run start the awesome panel and sink the mushrooms at
 * once. Going slow shows the wrong marker and clears the count; after 1 s the mushrooms sink and
 * waiting starts again. ButtonNextClicked runs only once the sink is done and 2 s have passed.
 */
using UnityEngine;

internal class TutorialSectionDrawOvercome2 : TutorialSection
{
    private int magicLineCount;

    /// <summary>
    /// Times the Wrong pause, and through prepareCleanup the sink and the 2 s awesome display.
    /// </summary>
    private float internTime;

    private TutorialSectionDrawOvercome2.InternState internState;

    private bool done;

    private readonly TutorialMushroomManager mushrooms;

    private const int REQUIRED_STEPS = 3;

    public TutorialSectionDrawOvercome2(TutorialControl context) : base(context) {
        this.mushrooms = new TutorialMushroomManager(context);
    }

    public override void start() {
        this.context.textTut.text = ValnerelI18N.instance.getTranslatedFormat("tutorial_fairy2", new object[] {
            "\n"
        });
        this.context.tutorialText.setVisible(true);
    }

    /// <summary>
    /// Like the single-mushroom step: a final sink starts unless cleanup or Done is already
    /// reached.
    /// </summary>
    public override void abort() {
        if (this.internState != TutorialSectionDrawOvercome2.InternState.FinalCleanup && this.internState != TutorialSectionDrawOvercome2.InternState.Done) {
            this.internState = TutorialSectionDrawOvercome2.InternState.FinalCleanup;
            this.prepareCleanup();
        }
        this.context.tutorialHandOvercome.setVisible(false);
        this.context.tutorialRight.setVisible(false);
    }

    public override void update(float time) {
        this.mushrooms.update(time);
        if (this.internState == TutorialSectionDrawOvercome2.InternState.Suspend && time - this.startTime > 1f) {
            this.context.tutorialHandOvercome.setVisible(true);
            this.internState = TutorialSectionDrawOvercome2.InternState.WaitForUserToOvercome;
            this.mushrooms.dropSomeMushrooms(3, 300f);
            this.context.tutorialRight.setVisible(true);
            this.context.tutorialRight.init(TutorialSectionDrawOvercome2.REQUIRED_STEPS);
        } else if (this.internState == TutorialSectionDrawOvercome2.InternState.WaitForUserToOvercome) {
            // When a mushroom is newly passed, passedMushrooms − 1 is marked. Example: at 2
            // passed, index 1 is marked and the step sound plays with (2, 3); at 3 only the mark
            // is set.
            if (this.mushrooms.onUpdateContinuesMushrooms(3)) {
                this.context.tutorialRight.setDone(this.mushrooms.passedMushrooms - 1);
                if (this.mushrooms.passedMushrooms < TutorialSectionDrawOvercome2.REQUIRED_STEPS) {
                    this.context.playSound(this.context.successStepSound, this.mushrooms.passedMushrooms, TutorialSectionDrawOvercome2.REQUIRED_STEPS);
                }
            }
            // Checked every frame; done keeps the success branch to a single run.
            if (this.mushrooms.passedMushrooms >= TutorialSectionDrawOvercome2.REQUIRED_STEPS && !this.done) {
                this.context.tutorialHandOvercome.setVisible(false);
                this.context.tutorialText.setVisible(false);
                this.context.tutorialRight.setVisible(false);
                this.context.tutorialAwesome.setVisible(true);
                if (this.context.successSound) {
                    Object.Instantiate<GameObject>(this.context.successSound);
                }
                this.done = true;
                this.internState = TutorialSectionDrawOvercome2.InternState.ShowAwesome;
                this.startTime = time;
                // Sinking starts along with the awesome panel, and internTime restarts here for
                // the 2 s check.
                this.prepareCleanup();
            } else if (this.mushrooms.isValnerelSlow()) {
                this.internState = TutorialSectionDrawOvercome2.InternState.Wrong;
                this.context.wrong.SetActive(true);
                CSTransform.SetValues(this.context.wrong.transform, this.context.valnerel.gameObject.transform.position.x, this.context.valnerel.gameObject.transform.position.y);
                this.internTime = time;
                // A failure resets the count and the marks, so the three mushrooms have to be
                // passed in a single run.
                this.mushrooms.passedMushrooms = 0;
                this.context.tutorialRight.init(TutorialSectionDrawOvercome2.REQUIRED_STEPS);
                this.context.wand.clear();
                if (this.context.wrongSound) {
                    Object.Instantiate<GameObject>(this.context.wrongSound);
                }
            }
        } else if (this.internState == TutorialSectionDrawOvercome2.InternState.Wrong) {
            if (time - this.internTime > 1f) {
                this.context.wrong.SetActive(false);
                // With no mushrooms left, waiting starts again at once and no sink runs.
                if (this.mushrooms.numPlacedMushrooms > 0) {
                    this.internState = TutorialSectionDrawOvercome2.InternState.CleanupAfterWrong;
                    this.prepareCleanup();
                } else {
                    this.internState = TutorialSectionDrawOvercome2.InternState.WaitForUserToOvercome;
                }
            }
        } else if (this.internState == TutorialSectionDrawOvercome2.InternState.CleanupAfterWrong || this.internState == TutorialSectionDrawOvercome2.InternState.FinalCleanup) {
            if (this.mushrooms.onUpdateMushroomRemoval(time)) {
                // One branch serves both cleanups; only FinalCleanup leads to Done.
                this.internState = ((this.internState == TutorialSectionDrawOvercome2.InternState.FinalCleanup) ? TutorialSectionDrawOvercome2.InternState.Done : TutorialSectionDrawOvercome2.InternState.WaitForUserToOvercome);
            }
        } else if (this.internState == TutorialSectionDrawOvercome2.InternState.ShowAwesome) {
            bool mushroomsRemoved = this.mushrooms.onUpdateMushroomRemoval(time);
            // Both are required: the sink must be finished and 2 s must have passed since it
            // started.
            if (mushroomsRemoved && time - this.internTime > 2f) {
                this.internState = TutorialSectionDrawOvercome2.InternState.Done;
                this.context.ButtonNextClicked();
                this.context.tutorialAwesome.setVisible(false);
            }
        } else if (this.internState == TutorialSectionDrawOvercome2.InternState.Done) {
            // Only sets the base state to Done.
            this.state = TutorialSectionState.Done;
        }
    }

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
