using UnityEngine;

/// <summary>
/// Bool values in PlayerPrefs, stored as int 1 or 0. A missing key gives the default.
/// </summary>
public static class PlayerPrefsConstants {
	
	public static bool getBool (string key, bool defaultValue) {
		return PlayerPrefs.GetInt(key, defaultValue ? 1 : 0) != 0;
	}
	
	public static void setBool (string key, bool value) {
		PlayerPrefs.SetInt(key, value ? 1 : 0);
		PlayerPrefs.Save();
	}
}
