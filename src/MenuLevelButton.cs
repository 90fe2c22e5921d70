/*
 * Fills one level-select button from the world's overview entry at levelIndex. The "Short"
 * container shows the number, a lock, a percent or new label, or stars, and the level image. The
 * "Long" container shows statistics. Clicks on either container go to onClick, which tells the
 * level select and shakes the button if it is locked. setData must run first, since every level
 * property indexes worldInfo with the stored index.
 */
using UnityEngine;
using UnityEngine.UI;

public class MenuLevelButton : MonoBehaviour
{
	private string levelName;
	private WorldOverview worldInfo;
	private int levelIndex;
	private MenuLevelSelect levelSelect;

	[Tooltip("Overwrite text-size for specific language. Format: German = 23; English = 23")]
	public string fixSizeForLang = string.Empty;

    // Use this for initialization
    public void Start ()
	{
	}

	#region liste methoden

	/// <summary>
	/// The level select is told even for locked levels; the shake component is added on first need
	/// and reused after that.
	/// </summary>
	private void onClick () {
		if (levelSelect != null) {
			levelSelect.OnLevelButtonClicked(this);
		}

		if(!canPlay()) {
			var shaker = GetComponent<MenuLevelButtonShake>();
            
            if(shaker == null)
				shaker = gameObject.AddComponent<MenuLevelButtonShake>();
			
			shaker.Shake();
		}
	}
	
	#endregion

	public void setData (string levelName, WorldOverview worldInfo, int levelIndex, MenuLevelSelect levelSelect) {
		this.levelIndex = levelIndex;
		this.worldInfo = worldInfo;
		this.levelName = levelName;
		this.levelSelect = levelSelect;

		GameObject compactContainer = UtilEngine.searchChild(gameObject, "Short");
		compactContainer.GetComponent<Button>().onClick.AddListener(() => {
			onClick ();
		});
		Text numberText = UtilEngine.searchChild(compactContainer, "Number").GetComponent<Text>();
		// Shown numbers are one-based: index 0 displays "1".
		numberText.text = string.Empty + (levelIndex + 1);

		if (!canPlay()) {
			UtilEngine.searchChildSetActive(compactContainer, "Lock", true);
			numberText.color = new Color(0, 0, 0);
		} else {
			if (!level.levelFinished) {
				GameObject imgPercent = UtilEngine.searchChildSetActive(compactContainer, "Percent", true);

				// If played but not finished, the truncated percent is shown, e.g. 67.8 gives
				// "67%". Never played shows the translated new label, sized through
				// fixSizeForLang.
				if(level.numPlayed > 0) {
					imgPercent.GetComponent<Text>().text = string.Empty + (int)level.getFinishPercent() + "%";
				} else {
					imgPercent.GetComponent<Text>().text = ValnerelI18N.instance.getTranslated(ValnerelI18N.Keys.menu_new_level);
					InGameGuiText.FixTextSizeForLanguage(imgPercent.GetComponent<Text>(), fixSizeForLang);
				}
			} else {
				// With zero bonuses, a count of 0/0 gives NaN, which no comparison passes, so all
				// stars stay empty. A positive count over zero gives infinity, which is clamped to
				// 1, so all stars are full.
				double bonusShare = (double) level.maxCollectedBonus / level.bonusCount;
				if (bonusShare < 0 /* unknown */) bonusShare = 0;
				if (bonusShare > 1) bonusShare = 1;
				double sixth = 1d / 6d; // http://www.wolframalpha.com/input/?i=%2B0.0000%2B0.3333%2B0.6666%2B1.0000
				// Each star has a half and a full threshold on sixths. Example: a share of 0.6
				// gives star 1 full (≥ 0.333), star 2 half (≥ 0.5 and < 0.667), and star 3 empty
				// (< 0.833).
				double star1Fill = (bonusShare >= sixth * 2) ? 1 : (bonusShare >= sixth * 1) ? 0.5d : 0;
				double star2Fill = (bonusShare >= sixth * 4) ? 1 : (bonusShare >= sixth * 3) ? 0.5d : 0;
				double star3Fill = (bonusShare >= 1) ? 1 : (bonusShare >= sixth * 5 /* 1 - sixth */) ? 0.5d : 0;

				GameObject imgStar1 = UtilEngine.searchChildSetActive(compactContainer, "Star1", true);
				GameObject imgStar2 = UtilEngine.searchChildSetActive(compactContainer, "Star2", true);
				GameObject imgStar3 = UtilEngine.searchChildSetActive(compactContainer, "Star3", true);

				updateStarProgress(imgStar1, (float)star1Fill);
				updateStarProgress(imgStar2, (float)star2Fill);
				updateStarProgress(imgStar3, (float)star3Fill);
			}
		}

		MenuLevelSelectImages images = levelSelect.GetComponent<MenuLevelSelectImages>();
		Image imageLevel = UtilEngine.searchChild(compactContainer, "levelImage").GetComponent<Image>();
		// Without a MenuLevelSelectImages on the level select, the sprite is cleared to null.
		imageLevel.sprite = (images == null) ? null : images.GetSprite(levelIndex);
		UtilEngine.BroadcastAll("GlobalFixMySprite", imageLevel.gameObject);

		updateStatisticInfo();
	}

	void updateStatisticInfo() {
		GameObject longContainer = UtilEngine.searchChild(gameObject, "Long");
		longContainer.GetComponent<Button>().onClick.AddListener(() => {
			onClick ();
		});
		Text numberText = UtilEngine.searchChild(longContainer, "Number").GetComponent<Text>();
		numberText.text = string.Empty + (levelIndex + 1);
		Text percent = UtilEngine.searchChild(UtilEngine.searchChild(longContainer, "percent"), "value").GetComponent<Text>();
		Text bonus = UtilEngine.searchChild(UtilEngine.searchChild(longContainer, "bonus"), "value").GetComponent<Text>();
		Text deaths = UtilEngine.searchChild(UtilEngine.searchChild(longContainer, "deaths"), "value").GetComponent<Text>();
		Text score = UtilEngine.searchChild(UtilEngine.searchChild(longContainer, "score"), "value").GetComponent<Text>();
		Text time =  UtilEngine.searchChild(UtilEngine.searchChild(longContainer, "time"), "value").GetComponent<Text>();

		percent.text = string.Empty + (int)level.getFinishPercent();
		// "-" when the level has no bonuses, otherwise collected over total, e.g. "3/5".
		bonus.text = level.bonusCount <= 0 ? "-" : string.Empty + level.maxCollectedBonus + "/" + level.bonusCount;
		deaths.text = string.Empty + level.numDeath;
		score.text = string.Empty + level.score;

		if (level.levelFinished) {
			// A finished level shows 100 whatever the computed percent.
			percent.text = "100";
		}

		if(!canPlay()) {
			numberText.color = new Color(0, 0, 0);
		}

		// A level never played hides all five stat rows.
		if(level.numPlayed == 0) {
			UtilEngine.searchChildSetActive(longContainer, "percent", false);
			UtilEngine.searchChildSetActive(longContainer, "bonus", false);
			UtilEngine.searchChildSetActive(longContainer, "deaths", false);
			UtilEngine.searchChildSetActive(longContainer, "score", false);
			UtilEngine.searchChildSetActive(longContainer, "time", false);
		}

		// Example: 125.7 s gives min 2 and secs 5.7, shown as "2:05". 42.3 s shows "42" with no
		// minutes, 7 s shows "07", and zero shows "-".
		double secs = level.playTime.TotalSeconds;
		if(secs > 0) {
			time.text = string.Empty;
			int min = Mathf.FloorToInt((float)(secs / 60));
			secs -= min * 60;
			if(min > 0) {
				time.text = string.Empty + min + ":";
			}
			time.text = time.text + string.Empty + (secs < 10 ? "0" : string.Empty) + (int)secs;
		} else {
			time.text = "-";
		}
	}

	void updateStarProgress(GameObject star, float progress) {
		Image image = star.GetComponent<Image>();
		// The star's first child is the progress overlay; the star's own image fills the rest.
		Image progressImage = star.transform.GetChild(0).GetComponent<Image>();

		// The base overlaps the overlay by 0.01 so no gap shows: progress 0.5 gives a base of 0.51
		// and an overlay of 0.5.
		image.fillAmount = 1 - (progress - 0.01f);
		progressImage.fillAmount = progress;

		UtilEngine.BroadcastAll("GlobalFixMySprite", image.gameObject);
		UtilEngine.BroadcastAll("GlobalFixMySprite", progressImage.gameObject);
	}

    public bool canPlay()
    {
        // Beyond the first level, finishing either of the two previous levels unlocks this one. So
        // index 2 opens if index 0 is finished, even when index 1 is not.
        if (levelIndex == 0)
        {
            return true;
        }
        return
            previousLevel.levelFinished ||
            (prePreviousLevel != null && prePreviousLevel.levelFinished);
    }

	public LevelOverview level { get { return worldInfo.levelOverviews[levelIndex]; } }
	public int LevelIndex  { get { return levelIndex; } }
	/// <summary>
	/// Null at index 0; prePreviousLevel is null at indices 0 and 1.
	/// </summary>
	public LevelOverview previousLevel { get { return levelIndex <= 0 ? null : worldInfo.levelOverviews[levelIndex - 1]; } }
	public LevelOverview prePreviousLevel { get { return levelIndex <= 1 ? null : worldInfo.levelOverviews[levelIndex - 2]; } }
	public string LevelName { get { return levelName; } }

	public void FixedUpdate() {
	}
}
