using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The game's texts in the chosen language. The player's choice is kept in PlayerPrefs
/// ("LANGUAGE"); without one, or when its file is missing, English is used. A key without a text
/// gives the key itself.
/// </summary>
public class ValnerelI18N {
	
	/// <summary>
	/// Keys the code names. The numeric values are kept in scenes (TextI18N.textKey): add new keys
	/// at the end only.
	/// </summary>
	public enum Keys {
		achievement_on_gameservice,
		bonus_level_need_all,
		bonus_level_unlocked,
		caught_in_level,
		fairy_exhausted,
		gs_achievements,
		gs_catchcount,
		gs_highscore,
		gs_use_at_all,
		gs_use_gamecenter,
		gs_use_googleplayapi,
		ingame_bonusstage,
		ingame_pause,
		ingame_share,
		ingame_stage_nmb,
		legend_attempts,
		legend_gems,
		legend_score,
		legend_time,
		level_done,
		menu_deletesavegame_no,
		menu_deletesavegame_question,
		menu_deletesavegame_yes,
		menu_new_level,
		record,
		tutorial_intro,
		tutorial_skip
	}
	
	const string PREF_LANGUAGE = "LANGUAGE";
	const string DEFAULT_LANGUAGE = "English";
	
	static ValnerelI18N _instance;
	
	public static ValnerelI18N instance {
		get {
			if (_instance == null) {
				_instance = new ValnerelI18N();
				_instance.load();
			}
			return _instance;
		}
	}
	
	/// <summary>
	/// Reads the texts again for the language now chosen.
	/// </summary>
	public static void Refresh () {
		instance.load();
	}
	
	string selectedLanguage;
	Dictionary<string, string> texts;
	
	void load () {
		selectedLanguage = PlayerPrefs.GetString(PREF_LANGUAGE, DEFAULT_LANGUAGE);
		if (!I18N.instance.GetSupportedLanguages().Contains(selectedLanguage)) {
			selectedLanguage = DEFAULT_LANGUAGE;
		}
		texts = I18N.instance.LoadLanguage(selectedLanguage);
	}
	
	public string getSelectedLanguage () {
		return selectedLanguage;
	}
	
	/// <summary>
	/// Takes effect with the next Refresh.
	/// </summary>
	public void setUserPreferedLanguage (string languageKey) {
		PlayerPrefs.SetString(PREF_LANGUAGE, languageKey);
		PlayerPrefs.Save();
	}
	
	public string getTranslated (string key) {
		string text;
		if (texts.TryGetValue(key, out text)) {
			return text;
		}
		Debug.LogWarning("No text for key: " + key);
		return key;
	}
	
	public string getTranslated (Keys key) {
		return getTranslated(key.ToString());
	}
	
	public string getTranslatedFormat (string key, params object[] args) {
		return string.Format(getTranslated(key), args);
	}
	
	public string getTranslatedFormat (Keys key, params object[] args) {
		return getTranslatedFormat(key.ToString(), args);
	}
}
