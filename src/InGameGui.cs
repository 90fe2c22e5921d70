/*
 * Drives the in-game HUD through a small state machine. Start enters LevelIntro and spawns the
 * intro overlay. The intro and pause screens report back through OnScreenSoonFinished and
 * OnScreenFinished to slide the bars and pause button in and return to Game. Death, level finish
 * and pausing move the state out of Game and open their screen. Update polls the current session
 * and the main character every frame to refresh the bonus, magic, progress and power-up bars and
 * to time out the record and warning texts. All sliding elements live in one TutorialElementList,
 * whose clock also times those texts.
 */
using UnityEngine;
using UnityEngine.UI;

public class InGameGui : MonoBehaviour
{
  public InGameGuiScreenPause     pauseScreen;
  public InGameGuiScreenDied      diedScreen;
  public InGameGuiScreenFinished  finishedScreen;
  public InGameGuiScreenScreenshot screenshotScreen;
  public InGameGuiDebug           debugScreen;
  public GameObject               levelIntroPrefab;
  public GameObject               pauseButton;
  public GameObject               bonusPanel;
  public GameObject               progressPanel;
  public GameObject               recordText;
  public GameObject               warningText;
  public Text                     bonusText;
  public GameObject               activePowerUpBar;
  public GameObject               fairyMagicBar;
  public Text                     debugLabel;
  public GameObject               clickSound;
  public bool                     preventUISlideIn=false;
  int                             lastBonusCount;
  int                             lastProgressValue;
  GlobalGameOptions gameOptions;
  ValnerelController valnerelController;
  float lastValnerelPowerup                           = -1.0f;
  bool firstUpdate;
  LevelStats levelStats;
  LevelCore.GameRecordChangeState recentlyAchieved;
  float timeSinceDebugLabelUpdate                 = 4711.0f;
  float lastMagicValue                            = -1.0f;
  Slider fairyMagicBarSlider;

  PowerbarElement                 elementPowerBar;
  ElementXSlider                  elementPauseButton;
  BonusPowerbarElement            elementBonusBar;
  ProgressPowerbarElement         elementProgressBar;
  PowerbarElement                 elementFairyMagicBar;
  TutorialAwesomeElement          elementRecordText;
  TutorialAwesomeElement          elementWarningText;
  TutorialElementList             elements;

  public enum HudState
  {
    None, LevelIntro, Game, Pause, Dead, Finished
  }

  public HudState state;

  void Awake()
  {
    CSTransform.SetValues(transform, 0, 0);
    // The pause, died and finished screens get this object as their context so they can call back
    // into it.
    pauseScreen.context       = this;
    diedScreen.context        = this;
    finishedScreen.context    = this;
    GameObject canvas = UtilEngine.findChild(gameObject, typeof(Canvas).Name);
    canvas.GetComponent<Canvas>().worldCamera = Camera.main;
  }

  void Start()
  {
    // gameOptions must be set before createElements, which reads
    // gameOptions.options.ConsumesMagic.
    gameOptions = GlobalGameOptions.getGlobalGameOptions();
    createElements();
    valnerelController = gameOptions.MainCharacter.GetComponent<ValnerelController>();
    levelStats = gameOptions.GetComponent<LevelStats>();
    var session = gameOptions.levelCore.currentSession;
    // The short intro is used only when an active, continued session follows a previous session on
    // the same level.
    bool withLastSession = session.isActiveSession
                        && session.activeMetaData.lastLevelSession != null
                        && session.activeMetaData.lastLevelSession.activeMetaData.levelName == session.activeMetaData.levelName
                        && session.continued;
    state                 = HudState.LevelIntro;
    if (levelIntroPrefab != null)
    {
      GameObject instance = GameObject.Instantiate(levelIntroPrefab);
      LevelIntroOverlay overlay = instance.GetComponent<LevelIntroOverlay>();
      if (overlay != null)
      {
        overlay.context = this;
        if (withLastSession)
        {
          overlay.shortIntro = true;
        }
      }
      // The intro instance may carry either overlay component or both, and each one found gets
      // this HUD as its context.
      var introOverlay = instance.GetComponent<TutorialLevelIntroOverlay>();
      if (introOverlay != null)
      {
        introOverlay.context= this;
      }
    }
    // The best mark shows how far the farthest fatal attempt got, and it is set only while the
    // level has never been finished.
    if (!gameOptions.levelCore.levelSessionOverview.levelFinished
        && gameOptions.levelCore.levelSessionOverview.farestDieSession != null)
    {
      int levelFinishPercent = gameOptions.levelCore.levelSessionOverview.farestDieSession.getLevelFinishPercentAsInt();
      elementProgressBar.setBestmark(levelFinishPercent);
    }
    updateDebugLabel();
  }

  void createElements()
  {
    // Every sliding element is registered in one list, so Update can advance them all with one
    // call and a death or finish can hide them all at once.
    elements = new TutorialElementList(gameObject); 
    // The bars start hidden and slide in when the intro or pause screen closes. The power-up and
    // magic bars are also deactivated while hidden.
    elementPowerBar = elements.add(new PowerbarElement(activePowerUpBar.gameObject, 1.0f, -140, 90));
    elementPowerBar.deactivateWhenHidden = true;
    elementPowerBar.setVisible(false);
    elementFairyMagicBar = elements.add(new PowerbarElement(fairyMagicBar, 0.6f, -90, 90));
    elementFairyMagicBar.deactivateWhenHidden = true;
    elementFairyMagicBar.setVisible(false);
    elementFairyMagicBar.setSoftSliding(true);
    if (gameOptions.options.ConsumesMagic)
    {
      // The slider is looked up only in levels that consume magic. In other levels it stays null,
      // and Update skips the magic bar.
      GameObject fill   = UtilEngine.searchChild(fairyMagicBar, "progress");
      fairyMagicBarSlider             = fill != null ? fill.GetComponent<Slider>() : null;
    }
    elementBonusBar = elements.add(new BonusPowerbarElement(bonusPanel.gameObject, 0.6f, -90, 90));
    elementBonusBar.setSoftSliding(true);
    elementProgressBar = elements.add(new ProgressPowerbarElement(progressPanel.gameObject, 0.6f, -90, 90));
    elementProgressBar.setSoftSliding(true);
    elementPauseButton = elements.add(new ElementXSlider(pauseButton.gameObject, 0.6f, -147, 0)).setSoftSliding(true);
    elementRecordText = elements.add(new TutorialAwesomeElement( recordText, 1.0f));
    elementWarningText = elements.add(new TutorialAwesomeElement( warningText, 1.0f));
    if (MainCamera.IsExtraWide)
    {
      float marginL = MainCamera.UIMarginLeft;
      float marginR = MainCamera.UIMarginRight;
      float marginT = MainCamera.UIMarginTop;
      float marginB = MainCamera.UIMarginBottom;
      CSTransform.MoveX(elementBonusBar.go, marginL);
      CSTransform.MoveX(elementFairyMagicBar.go, -marginR);
      elementBonusBar.Distance        -= marginT;
      elementFairyMagicBar.Distance   -= marginT;
      elementProgressBar.Distance     -= marginT;
      CSTransform.MoveY(elementPauseButton.go, marginB);
      elementPauseButton.Distance     -= marginR;
    }
  }

  public void HidePauseButton()
  {
    elementPauseButton.setVisible(false);
  }

  float recordTextTimeToHide;

  public void showRecordText(float duration, string text="")
  {
    // An empty text keeps the label's current text. The hide time uses the element list's clock:
    // shown at time 10 for 3, the text hides in the first Update after time 13.
    if (text != string.Empty)
    {
      recordText.GetComponent<Text>().text = text;
    }
    elementRecordText.setVisible(true);
    recordTextTimeToHide = elements.time + duration;
  }

  float warningTextTimeToHide;

  public void showWarningText(float duration, string text="")
  {
    // Works like showRecordText, with its own hide time.
    if (text != string.Empty)
    {
      warningText.GetComponent<Text>().text = text;
    }
    elementWarningText.setVisible(true);
    warningTextTimeToHide = elements.time + duration;
  }

  /// <summary>
  /// Slides the HUD in while the intro or pause screen is still closing, without changing state.
  /// OnScreenFinished repeats the same calls and then switches to Game. preventUISlideIn keeps the
  /// bars out, but the pause button always comes back.
  /// </summary>
  public void OnScreenSoonFinished(GameObject screen)
  {
    if (state == HudState.Pause || state == HudState.LevelIntro)
    {
      if (!preventUISlideIn)
      {
        elementBonusBar.setVisible(true);
        elementProgressBar.setVisible(true);
        if (gameOptions.options.ConsumesMagic)
        {
          elementFairyMagicBar.setVisible(true);
        }
      }
      elementPauseButton.setVisible(true);
    }
  }

  public void OnScreenFinished(GameObject screen)
  {
    // Only the intro and pause states lead back to Game, and calls in any other state are ignored.
    if (state == HudState.LevelIntro)
    {
      state = HudState.Game;
      if (!preventUISlideIn)
      {
        elementBonusBar.setVisible(true);
        elementProgressBar.setVisible(true);
        if (gameOptions.options.ConsumesMagic)
        {
          elementFairyMagicBar.setVisible(true);
        }
      }
      elementPauseButton.setVisible(true);
    }
    else if (state == HudState.Pause)
    {
      state = HudState.Game;
      if (!preventUISlideIn)
      {
        elementBonusBar.setVisible(true);
        elementProgressBar.setVisible(true);
        if (gameOptions.options.ConsumesMagic)
        {
          elementFairyMagicBar.setVisible(true);
        }
      }
      elementPauseButton.setVisible(true);
    }
  }

  public void playClickSound()
  {
    if (clickSound != null)
    {
      Instantiate(clickSound);
    }
  }

  public void TrySendData()
  {
    PlayMatrix matrix           = UnityEngine.Object.FindObjectOfType<PlayMatrix>();
    if (matrix)
    {
      matrix.TrySend();
    }
  }

  /// <summary>
  /// Runs from the first Update so the bonus text is filled before any bonus change happens.
  /// </summary>
  void doFirstUpdate()
  {
    firstUpdate = true;
    updateBonus();
  }

  private void updatePowerupBar(float currentValnerelPowerup, BasePowerUp powerup)
  {
    // Power-up progress is inverted, so a progress of 0.3 fills the bar to 0.7. The icon is set
    // only at the moment the bar appears.
    elementPowerBar.sliderValue   = 1.0f - currentValnerelPowerup;
    var barValue = elementPowerBar.sliderValue;
    // The bar shows above 0.05 and hides at 0.05 or below, so a value near zero doesn't toggle
    // it on and off.
    if (barValue > 0.05f && elementPowerBar.getVisibleState() == TutorialElementState.Hidden)
    {
      elementPowerBar.setVisible(true);
      GameObject icon = UtilEngine.findChild(elementPowerBar.getGameObject(), "icon");
      if (icon != null && powerup.guiIcon != null)
      {
        Image image = icon.GetComponent<Image>();
        if (image != null)
        {
          image.overrideSprite = powerup.guiIcon;
        }
      }
    }
    if (barValue <= 0.05f && elementPowerBar.getVisibleState() == TutorialElementState.Visible)
    {
      elementPowerBar.setVisible(false);
    }
  }

  bool overrideProgress;
  float overrideProgressValue;

  public void OverwriteProgress(float value)
  {
    // Takes a fraction and stores it as a percent, so 0.42 becomes 42. Once set, Update uses it
    // instead of the character's position, because nothing here clears overrideProgress.
    overrideProgress        = true;
    overrideProgressValue   = value * 100f;
  }

  void Update()
  {
    // Advances all elements' slide animations before anything in this frame changes their
    // visibility.
    elements.update(1.0f);
    if (!firstUpdate)
    {
      doFirstUpdate();
    }
    if (gameOptions.levelCore.currentSession.collectedBonus != lastBonusCount)
    {
      updateBonus();
    }
    if (gameOptions.options.ConsumesMagic && fairyMagicBarSlider != null && lastMagicValue != valnerelController.magic)
    {
      fairyMagicBarSlider.value = valnerelController.magic / 100;
      lastMagicValue = valnerelController.magic;
      if (gameOptions.options.MagicMinMagic > 0)
      {
        Image image = UtilEngine.searchChild(fairyMagicBarSlider.gameObject, "Fill").GetComponent<Image>();
        if (valnerelController.magic < gameOptions.options.MagicMinMagic)
        {
          image.color             = new Color(1.0f, 0f, 0f, 1f);
        }
        else
        {
          image.color             = new Color(0f, 1f, 0f, 1f);
        }
      }
    }
    float levelFinishPercentValue = gameOptions.levelCore.currentSession.getLevelFinishPercent(valnerelController.transform.position.x);
    if (overrideProgress)
    {
      levelFinishPercentValue = overrideProgressValue;
    }
    // The text and slider change only when the whole percent changes. Progress of 41.2 and 41.9
    // both show 41%, and the slider keeps 0.412 until 42 is reached. Because lastProgressValue
    // starts at 0, nothing is set while progress stays below 1%.
    if ((int)levelFinishPercentValue != lastProgressValue)
    {
      lastProgressValue = (int)levelFinishPercentValue;
      elementProgressBar.textValue = lastProgressValue + "%";
      elementProgressBar.sliderValue = levelFinishPercentValue / 100;
    }

    float currentValnerelPowerup = valnerelController.getLowestPowerUpProgress();
    // lastValnerelPowerup starts at -1, so the first frame always updates the bar.
    if (lastValnerelPowerup != valnerelController.getLowestPowerUpProgress())
    {
      updatePowerupBar(currentValnerelPowerup, valnerelController.getActivePowerUp());
      lastValnerelPowerup = currentValnerelPowerup;
    }
    // The counter starts far above the 0.3 second interval, so the first Update refreshes the
    // label at once, and then roughly every 0.3 seconds.
    if (timeSinceDebugLabelUpdate > 0.3f)
    {
      updateDebugLabel();
      timeSinceDebugLabelUpdate = 0.0f;
    }
    else
    {
      timeSinceDebugLabelUpdate += Time.deltaTime;
    }
    // The record and warning texts hide on the first frame after their hide time.
    if (elementRecordText.getVisibleState() == TutorialElementState.Visible
     && elements.time > recordTextTimeToHide)
    {
      elementRecordText.setVisible(false);
    }
    if (elementWarningText.getVisibleState() == TutorialElementState.Visible
     && elements.time > warningTextTimeToHide)
    {
      elementWarningText.setVisible(false);
    }
    // Escape pauses only during play.
    if (Input.GetKeyDown(KeyCode.Escape) && state == HudState.Game)
    {
      pauseGame();
    }
  }

  public void OnGlobalBonusCountChange()
  {
    updateBonus();
  }

  public void OnMissingABonus()
  {
    elementBonusBar.setNoHopeToFindThemAll();
  }

  void updateBonus()
  {
    lastBonusCount = gameOptions.levelCore.currentSession.collectedBonus;
    // With 3 of 10 bonuses collected, the text reads 3/10 and the slider shows 0.3. lastBonusCount
    // lets Update detect the next change.
    elementBonusBar.textValue   = string.Empty + lastBonusCount
                      + "/" + gameOptions.levelCore.currentSession.bonusCount;
    // A level with zero bonuses shows an empty bar.
    elementBonusBar.sliderValue = gameOptions.levelCore.currentSession.bonusCount > 0 ? (float)lastBonusCount / gameOptions.levelCore.currentSession.bonusCount : 0;
  }

  public GameObject getGameObject()
  {
    return gameObject;
  }

  public void OnGlobalValnerelDied()
  {
    // Acts only in Game, so a repeated death message or a death after finishing is ignored.
    if (state == HudState.Game)
    {
      state = HudState.Dead;
      diedScreen.show();
      elements.setVisibleAll(false);
    }
  }

  public void OnGlobalValnerelFinishedLevel()
  {
    if (state == HudState.Game)
    {
      state = HudState.Finished;
      finishedScreen.show();
      elements.setVisibleAll(false);
    }
  }

  public void pauseGame()
  {
    pauseGame(false);
  }

  /// <summary>
  /// Does nothing outside Game or when the level core already reports a pause. jumpToCount opens
  /// the pause screen through showToPaused instead of show.
  /// </summary>
  public void pauseGame(bool jumpToCount)
  {
    if (state != HudState.Game)
    {
      return;
    }
    if (GlobalGameOptions.getGlobalGameOptions().levelCore.isPaused())
    {
      return;
    }
    GlobalGameOptions.getGlobalGameOptions().levelCore.pauseGame();
    elementPauseButton.setVisible(false);
    state                 = HudState.Pause;
    if (jumpToCount)
    {
      pauseScreen.showToPaused();
    }
    else
    {
      pauseScreen.show();
    }
  }

  public void OnApplicationPause(bool pauseStatus)
  {
    Debug.Log("OnApplicationPause() " + pauseStatus);
    // When the app is sent to the background during play, the game pauses and the pause screen
    // opens through showToPaused.
    if (state == HudState.Game && pauseStatus)
    {
      pauseGame(true);
    }
  }

  void updateDebugLabel()
  {
  }
}
