using UnityEngine;
using UnityEngine.UI;


public class InGameGuiText : MonoBehaviour
{
	public enum TextType {
		FinishPercent,
		NumAttemptsToFinish,
		PlayTime,
		LevelName,
		BonusPercent,
		ShareLabel,
		Record,
		AchievementOnGameService,
		TutorialSkip,
		StartAfterTutorial,
		LevelDone,
		CaughtInLevel,
		TutorialIntro,
		Pause,
		AchievementLabel,
		ScoreLabel,
		CatchcountLabel,
		BonusLevelUnlocked,
		MenuLegendGems,
		MenuLegendAttempts,
		MenuLegendScore,
		MenuLegendTime,
		credits_idea,
		credits_project,
		credits_music,
		credits_anim,
		credits_backend,
		cretids_special_thanks,
		credits_support,
		credits_also_thanks,
		credits_made_with,
		credits_contact,
		self_name
	};
	
	public TextType textType;
	
	private Text text;
	
	public string prefix = string.Empty;
	public string postfix = string.Empty;
	[Tooltip("Overwrite text-size for specific language. Format: German = 23; English = 23")]
	public string fixSizeForLang = string.Empty;



	void Start()
	{
		OnShowUpdate();
	}

	public void OnShowUpdate()
	{
		this.text = this.GetComponent<Text>();
		
		FixTextSizeForLanguage(this.text, fixSizeForLang);
		
		updateText();
	}
	
	public static void FixTextSizeForLanguage(Text text, string fixSizeForLang)
	{
		//specific text size per language
		//Format: German = 23; English = 23
		if (!string.IsNullOrEmpty(fixSizeForLang)) {
			string[] langSizeSplit = fixSizeForLang.Split(';');
			foreach (string langSize in langSizeSplit)
			{
				string[] langAndSize = langSize.Split('=');
				if (langAndSize.Length == 2)
				{
					if (ValnerelI18N.instance.getSelectedLanguage() == langAndSize[0].Trim())
					{
						int size = 0;
						if (int.TryParse(langAndSize[1], out size))
						{
							text.fontSize = size;
						}
					}
				}
			}
		}
	}

	GlobalGameOptions _gameOptions;
	GlobalGameOptions gameOptions {
		get {
			if (!_gameOptions)
			{
				_gameOptions = GlobalGameOptions.getGlobalGameOptions();
			}
			return _gameOptions;
		}
	}
	
	private void updateText()
	{
		switch (textType)
		{
		default:
			string enumName = System.Enum.GetName(typeof(TextType), textType);
			this.text.text = ValnerelI18N.instance.getTranslated(enumName);
			break;

		case TextType.FinishPercent:
			if (gameOptions.levelCore.currentSession.endReason == "UNKNOWN") {
				int percent = (int)LevelSession.calculateLevelFinishPercent (
					CSTransform.GetX (gameOptions.MainCharacter.transform), 
					gameOptions.levelCore.currentSession.valnerelStartPositionX, 
					gameOptions.levelCore.currentSession.finishLinePosition
				);
				text.text = string.Empty + ((percent > 9) ? string.Empty : "0") + percent + "%";
			} else {
				int percent = (int)gameOptions.levelCore.currentSession.getLevelFinishPercent ();
				text.text = string.Empty + percent + "%";
			}
			break;
			
		case TextType.BonusPercent:
			this.text.text = string.Empty + gameOptions.levelCore.currentSession.collectedBonus + "/" + gameOptions.levelCore.currentSession.bonusCount;
			break;

		case TextType.PlayTime:
			System.TimeSpan playTime = gameOptions.levelCore.getPlayTime ();
			text.text = string.Empty 
				+ ((playTime.Minutes > 9) ? string.Empty : "0")
			        + playTime.Minutes 
				+ ":" 
					+ ((playTime.Seconds > 9) ? string.Empty : "0")
			        + playTime.Seconds;
			break;

		case TextType.NumAttemptsToFinish:
			text.text = string.Empty + gameOptions.levelCore.levelSessionOverview.numAttemptsToFinish;
			break;

		case TextType.ShareLabel:
			text.text = ValnerelI18N.instance.getTranslated (ValnerelI18N.Keys.ingame_share);
			break;

		case TextType.LevelDone:
			this.text.text = ValnerelI18N.instance.getTranslated (ValnerelI18N.Keys.level_done);
			break;

		case TextType.CaughtInLevel:
			this.text.text = ValnerelI18N.instance.getTranslated (ValnerelI18N.Keys.caught_in_level);
			break;

		case TextType.Record:
			this.text.text = ValnerelI18N.instance.getTranslated (ValnerelI18N.Keys.record);
			break;

		case TextType.TutorialSkip:
			this.text.text = ValnerelI18N.instance.getTranslated (ValnerelI18N.Keys.tutorial_skip);
			break;

		case TextType.Pause:
			this.text.text = ValnerelI18N.instance.getTranslated (ValnerelI18N.Keys.ingame_pause);
			break;
			
			
			
		case TextType.CatchcountLabel:
			this.text.text = ValnerelI18N.instance.getTranslated (ValnerelI18N.Keys.gs_catchcount);
			break;
			
		case TextType.ScoreLabel:
			this.text.text = ValnerelI18N.instance.getTranslated (ValnerelI18N.Keys.gs_highscore);
			break;
			
		case TextType.AchievementLabel:
			this.text.text = ValnerelI18N.instance.getTranslated (ValnerelI18N.Keys.gs_achievements);
			break;

		case TextType.MenuLegendAttempts:
			this.text.text = ValnerelI18N.instance.getTranslated (ValnerelI18N.Keys.legend_attempts);
			break;

		case TextType.MenuLegendGems:
			this.text.text = ValnerelI18N.instance.getTranslated (ValnerelI18N.Keys.legend_gems);
			break;

		case TextType.MenuLegendScore:
			this.text.text = ValnerelI18N.instance.getTranslated (ValnerelI18N.Keys.legend_score);
			break;

		case TextType.MenuLegendTime:
			this.text.text = ValnerelI18N.instance.getTranslated (ValnerelI18N.Keys.legend_time);
			break;

		case TextType.BonusLevelUnlocked:
			this.text.text = ValnerelI18N.instance.getTranslated (ValnerelI18N.Keys.bonus_level_unlocked);
			break;
			
		case TextType.TutorialIntro:
			this.text.text = ValnerelI18N.instance.getTranslatedFormat(ValnerelI18N.Keys.tutorial_intro, "\n");
			break;
			
			
		case TextType.AchievementOnGameService:
			string serviceName = "GameCenter";
			#if !UNITY_IPHONE && !UNITY_IOS
			serviceName = "PlayStore";
			#endif
			this.text.text = ValnerelI18N.instance.getTranslatedFormat(ValnerelI18N.Keys.achievement_on_gameservice, serviceName);
			break;
			
		case TextType.LevelName:
			if (gameOptions.levelCore.getCore() != null)
			{
				if (gameOptions.levelCore.getCore().lastPlayedLevelWasBonusLevel)
				{
					this.text.text = ValnerelI18N.instance.getTranslatedFormat(ValnerelI18N.Keys.ingame_bonusstage, gameOptions.levelCore.getCore().lastPlayedBonusLevel);
				}
				else if (gameOptions.levelCore.getCore().getLevelFromIndex(gameOptions.levelCore.getCore().lastPlayedLevel) >= 0)
				{
					this.text.text = ValnerelI18N.instance.getTranslatedFormat(ValnerelI18N.Keys.ingame_stage_nmb, gameOptions.levelCore.getCore().lastPlayedLevel);
				}
				else
				{
					this.text.text = Application.loadedLevelName;
				}
			}
			else
			{
				this.text.text = Application.loadedLevelName;
			}
			break;
		}
		this.text.text = prefix + this.text.text + postfix;
	}
}
