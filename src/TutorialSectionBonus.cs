/*
 * After a 1 s wait, places four bonus pickups in a row ahead of the camera, shows the bonus panel
 * and plays its appear sound. The next update broadcasts OnGlobalBonusCountChange. It then waits
 * until the session's collected bonus count reaches the number of placed pickups and the panel has
 * been hidden again. Pickups left behind are moved forward so they stay reachable. The awesome
 * panel then shows for 2 s before ButtonNextClicked.
 */
using System.Collections.Generic;
using UnityEngine;

internal class TutorialSectionBonus : TutorialSection
{
    private int magicLineCount;

    private float internTime;

    private TutorialSectionBonus.InternState internState;

    /// <summary>
    /// Holds every placed pickup, even once collected; its Count is the target for collectedBonus.
    /// </summary>
    private List<GameObject> placedBonus = new List<GameObject>();

    private const int REQUIRED_STEPS = 3;

    /// <summary>
    /// Fetched in start, so update depends on start having run first.
    /// </summary>
    private GlobalGameOptions gameOptions;

    /// <summary>
    /// Set when the bonus panel reports Visible; the panel is hidden 1 s later.
    /// </summary>
    private float showBigUiTime;

    public TutorialSectionBonus(TutorialControl c) : base(c) {
    }

    public override void start() {
        this.context.textTut.text = ValnerelI18N.instance.getTranslatedFormat("tutorial_bonus", new object[] {
            "\n"
        });
        this.context.tutorialText.setVisible(true);
        this.gameOptions = GlobalGameOptions.getGlobalGameOptions();
    }

    public override void onTutorialElementStateChange(TutorialElement element) {
        if (element == this.context.tutorialBonusPanel && element.getVisibleState() == TutorialElementState.Visible) {
            this.showBigUiTime = this.context.time;
        }
    }

    public override void update(float time) {
        // With rowCount 1 the inner loop places four pickups 50 units apart at y 120. Example:
        // camera x 0 and half width 400 give dropX 650, so pickups sit at 650, 700, 750 and 800;
        // the extra 250 and 100 would only offset a second row.
        if (this.internState == TutorialSectionBonus.InternState.Suspend && time - this.startTime > 1f) {
            Camera main = Camera.main;
            float halfViewWidth = main.aspect * main.orthographicSize;
            float dropX = CSTransform.GetX(main.transform) + halfViewWidth + 250f;
            int rowCount = 1;
            float dropY = 120f;
            for (int i = 0; i < rowCount; i++) {
                for (int j = 0; j < 4; j++) {
                    this.placedBonus.Add(this.dropBonus(dropX, dropY));
                    dropX += 50f;
                }
                dropX += 250f;
                dropY += 100f;
            }
            this.context.tutorialBonusPanel.setVisible(true);
            if (this.context.sfxGuiElementAppear) {
                Object.Instantiate<GameObject>(this.context.sfxGuiElementAppear);
            }
            // The broadcast comes on the next update call, one frame after the pickups and panel
            // appear.
            this.internState = TutorialSectionBonus.InternState.SuspendWaitFrame;
        } else if (this.internState == TutorialSectionBonus.InternState.SuspendWaitFrame) {
            this.internState = TutorialSectionBonus.InternState.WaitForUserToCollect;
            UtilEngine.BroadcastAll("OnGlobalBonusCountChange", null);
        } else if (this.internState == TutorialSectionBonus.InternState.WaitForUserToCollect) {
            Camera main = Camera.main;
            float halfViewWidth = main.aspect * main.orthographicSize;
            float viewLeftX = CSTransform.GetX(main.transform) - halfViewWidth;
            foreach (GameObject bonus in this.placedBonus) {
                // Collected pickups may be destroyed; Unity's bool check skips them.
                if (!bonus) {
                    continue;
                }
                if (CSTransform.GetX(bonus.transform) + 100f < viewLeftX) {
                    // A pickup over 100 units behind the left edge jumps three half widths ahead.
                    // With half width 400 and left edge L, one at L−101 moves to L+1099, 299 units
                    // past the right edge at L+800.
                    CSTransform.SetX(bonus.transform, CSTransform.GetX(bonus.transform) + halfViewWidth * 3f);
                }
            }
            if (this.context.tutorialBonusPanel.getVisibleState() == TutorialElementState.Visible && this.context.time - this.showBigUiTime > 1f) {
                this.context.tutorialBonusPanel.setVisible(false);
            }
            // Both conditions are needed, so the success panel never overlaps the bonus panel.
            if (this.gameOptions.levelCore.currentSession.collectedBonus >= this.placedBonus.Count && this.context.tutorialBonusPanel.getVisibleState() == TutorialElementState.Hidden) {
                this.internState = TutorialSectionBonus.InternState.ShowAwesome;
                this.startTime = time;
                this.context.updateAwesomeText();
                this.context.tutorialAwesome.setVisible(true);
                this.context.tutorialText.setVisible(false);
                this.context.tutorialSkipButton.setVisible(false);
                this.context.playSound(this.context.successSound);
            }
        } else if (this.internState == TutorialSectionBonus.InternState.ShowAwesome && time - this.startTime > 2f) {
            this.context.tutorialAwesome.setVisible(false);
            this.context.ButtonNextClicked();
            this.internState = TutorialSectionBonus.InternState.Done;
        }
    }

    public GameObject dropBonus(float x, float y) {
        GameObject bonus = Object.Instantiate<GameObject>(this.context.bonusPrefab);
        CSTransform.SetValues(bonus.transform, x, y);
        return bonus;
    }

    private enum InternState
    {
        Suspend,

        SuspendWaitFrame,

        WaitForUserToCollect,

        ShowAwesome,

        Done
    }
}
