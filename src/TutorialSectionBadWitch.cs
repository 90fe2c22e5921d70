/*
 * Teaches the player to block the witch's fireballs with a drawn magic path. update runs an
 * internal state machine: 1 s after start the witch element is shown, 1 s later the witch is made
 * to shoot and the hand hint and three progress marks appear. Each shot then ends one of three
 * ways: a path blocks it (onMagicPathHitByProjectile counts it), it hits Valnerel (wrong marker, 1
 * s pause), or 3 s pass and another shot is fired. After three blocks the awesome panel shows for
 * 2 s and the section moves on through ButtonNextClicked. The events only act in certain internal
 * states, so their order matters.
 */
using UnityEngine;

internal class TutorialSectionBadWitch : TutorialSection
{
    /// <summary>
    /// Starts as Suspend, the enum's first value, so the 1 s opening wait runs first.
    /// </summary>
    private TutorialSectionBadWitch.InternState internState;

    /// <summary>
    /// Counts blocks made only while a fireball is in flight; it is never reset, so blocks don't
    /// have to be in a row.
    /// </summary>
    private int numSuccessProtections;

    private const int REQUIRED_STEPS = 3;

    /// <summary>
    /// Set on the third block; after that, hits and overtakes no longer show the wrong marker.
    /// </summary>
    private bool done;

    /// <summary>
    /// Marks that the wrong marker was shown by an overtake, so update can hide it 1 s after
    /// overtakeTime.
    /// </summary>
    private bool overtakeVisible;

    private float overtakeTime;

    /// <summary>
    /// Created on the first shot and reused for every later one; if it has been destroyed, Unity's
    /// bool check on it is false and a new one is made.
    /// </summary>
    private GameObject withFireballObject;

    public TutorialSectionBadWitch(TutorialControl context) : base(context) {
    }

    public override void start() {
        this.context.textTut.text = ValnerelI18N.instance.getTranslatedFormat("tutorial_shoot", new object[] {
            "\n"
        });
        this.context.tutorialText.setVisible(true);
        this.context.tutorialRight.init(TutorialSectionBadWitch.REQUIRED_STEPS);
    }

    public override void onTutorialElementStateChange(TutorialElement element) {
        // Overtaking is switched off on the witch as soon as her tutorial element is fully
        // Visible.
        if (element == this.context.tutorialWitch && element.getVisibleState() == TutorialElementState.Visible) {
            element.getGameObject().GetComponent<WitchAi>().disableOvertake = true;
        }
    }

    public override void onWitchFireballHitValnerel() {
        // Once the section is exiting or done, hits on Valnerel are ignored.
        if (this.state == TutorialSectionState.Exiting || this.done) {
            return;
        }
        // Only a fireball in flight counts; the 1 s pause in ValnerelHitSuspending stops the same shot
        // being punished twice.
        if (this.internState == TutorialSectionBadWitch.InternState.FireBallFlys) {
            this.internState = TutorialSectionBadWitch.InternState.ValnerelHitSuspending;
            this.startTime = this.context.time;
            this.context.wrong.SetActive(true);
            CSTransform.SetValues(this.context.wrong.transform, this.context.valnerel.gameObject.transform.position.x, this.context.valnerel.gameObject.transform.position.y);
            this.context.wand.clear();
            if (this.context.wrongSound) {
                Object.Instantiate<GameObject>(this.context.wrongSound);
            }
            // The witch is set back to flying; update waits 1 s in ValnerelHitSuspending before
            // calling letWitchShot again.
            this.context.witch.GetComponent<WitchAi>().setFly();
            this.overtakeVisible = false;
        }
    }

    public override void onTryOvertakeValnerel() {
        if (this.state == TutorialSectionState.Exiting || this.done) {
            // Valnerel is pushed 30 units ahead even when the section is done, so the witch ends up
            // behind her again.
            CSTransform.SetX(this.context.valnerel.gameObject.transform, CSTransform.GetX(this.context.valnerel.gameObject.transform) + 30f);
            return;
        }
        // Resets the shared startTime, so whatever state is running restarts its timer; in
        // FireBallFlys this pushes back the 3 s re-shot.
        this.startTime = this.context.time;
        this.context.wrong.SetActive(true);
        CSTransform.SetValues(this.context.wrong.transform, this.context.valnerel.gameObject.transform.position.x, this.context.valnerel.gameObject.transform.position.y);
        this.context.wand.clear();
        if (this.context.wrongSound) {
            Object.Instantiate<GameObject>(this.context.wrongSound);
        }
        CSTransform.SetX(this.context.valnerel.gameObject.transform, CSTransform.GetX(this.context.valnerel.gameObject.transform) + 30f);
        this.overtakeVisible = true;
        this.overtakeTime = this.context.time;
    }

    /// <summary>
    /// A shot is only accepted in WaitForShot; it switches to FireBallFlys and starts the 3 s
    /// timeout.
    /// </summary>
    public override void onFireballShot() {
        if (this.internState == TutorialSectionBadWitch.InternState.WaitForShot) {
            this.context.witch.GetComponent<WitchAi>().setFly();
            this.internState = TutorialSectionBadWitch.InternState.FireBallFlys;
            this.startTime = this.context.time;
        }
    }

    public override void onMagicPathHitByProjectile(GameObject projectile) {
        if (this.internState == TutorialSectionBadWitch.InternState.FireBallFlys) {
            this.numSuccessProtections++;
            // The first two blocks mark indices 0 and 1 and play the step sound with (1, 3) and
            // (2, 3); the third block takes the branch below and hides the marks.
            if (this.numSuccessProtections < TutorialSectionBadWitch.REQUIRED_STEPS) {
                this.context.tutorialRight.setDone(this.numSuccessProtections - 1);
                this.context.playSound(this.context.successStepSound, this.numSuccessProtections, TutorialSectionBadWitch.REQUIRED_STEPS);
            } else if (this.numSuccessProtections == TutorialSectionBadWitch.REQUIRED_STEPS && !this.done) {
                this.context.tutorialText.setVisible(false);
                if (this.context.successSound) {
                    Object.Instantiate<GameObject>(this.context.successSound);
                }
                this.context.tutorialHandProtect.setVisible(false);
                this.context.tutorialRight.setVisible(false);
                this.done = true;
                this.internState = TutorialSectionBadWitch.InternState.ShowAwesome;
                this.context.updateAwesomeText();
                this.context.tutorialAwesome.setVisible(true);
                this.startTime = this.context.time;
                this.context.playSound(this.context.successSound);
            }
        }
    }

    /// <summary>
    /// If the projectile has no WitchSwitchShot component, the witch is not told to fire.
    /// </summary>
    private void letWitchShot() {
        if (!this.withFireballObject) {
            this.withFireballObject = Object.Instantiate<GameObject>(this.context.witchFireballProjectile);
        }
        if (this.withFireballObject.GetComponent<WitchSwitchShot>()) {
            this.context.witch.GetComponent<WitchAi>().onSwitchFire(this.withFireballObject.GetComponent<WitchSwitchShot>());
        }
    }

    public override void update(float time) {
        // Hides the marker shown by onTryOvertakeValnerel once 1 s has passed, whatever the
        // internal state.
        if (this.overtakeVisible && time - this.overtakeTime > 1f) {
            this.overtakeVisible = false;
            this.context.wrong.SetActive(false);
        }
        if (this.internState == TutorialSectionBadWitch.InternState.Suspend) {
            if (time - this.startTime > 1f) {
                this.internState = TutorialSectionBadWitch.InternState.WaitForText1AndWitchAppear;
                this.context.tutorialWitch.setVisible(true);
                this.startTime = time;
            }
        } else if (this.internState == TutorialSectionBadWitch.InternState.WaitForText1AndWitchAppear) {
            if (time - this.startTime > 1f) {
                this.internState = TutorialSectionBadWitch.InternState.WaitForShot;
                this.startTime = time;
                this.letWitchShot();
                this.context.tutorialHandProtect.setVisible(true);
                this.context.tutorialRight.setVisible(true);
                // Damage is switched off and the witch's listener is set to the tutorial control's
                // object from the first shot on; the finishing section restores both.
                this.context.witch.GetComponent<WitchAi>().disableDamage = true;
                this.context.witch.GetComponent<WitchAi>().listener = this.context.gameObject;
            }
        } else if (this.internState == TutorialSectionBadWitch.InternState.ValnerelHitSuspending) {
            if (time - this.startTime > 1f) {
                this.internState = TutorialSectionBadWitch.InternState.WaitForShot;
                this.context.wrong.SetActive(false);
                this.letWitchShot();
            }
        } else if (this.internState == TutorialSectionBadWitch.InternState.FireBallFlys) {
            // If no hit or block arrives within 3 s of the shot, the witch is made to shoot again.
            if (time - this.startTime > 3f) {
                this.internState = TutorialSectionBadWitch.InternState.WaitForShot;
                this.letWitchShot();
            }
        } else if (this.internState == TutorialSectionBadWitch.InternState.ShowAwesome && 
                   time - this.startTime > 2f) {
            this.context.tutorialAwesome.setVisible(false);
            this.internState = TutorialSectionBadWitch.InternState.Done;
            this.context.ButtonNextClicked();
        }
        // The current state's name is sent to the debug text on every update.
        string text = global::System.Enum.GetName(typeof(TutorialSectionBadWitch.InternState), this.internState);
        this.context.setDebugText(text);
    }

    private enum InternState
    {
        Suspend,

        WaitForText1AndWitchAppear,

        WaitForShot,

        FireBallFlys,

        ValnerelHitSuspending,

        ShowAwesome,

        Done
    }
}
