using System;
using System.Collections.Generic;
using System.IO;

/// <summary>
/// The texts that ship with the game: one plain file per language in the Texts folder beside the
/// game ("English.txt", "German.txt"), one "key=text" a line. The file name is the language key;
/// the key "language_name" gives the name shown in the language list.
/// </summary>
public class I18N {
	
	static I18N _instance;
	
	public static I18N instance {
		get {
			if (_instance == null) {
				_instance = new I18N();
			}
			return _instance;
		}
	}
	
	string folder = Path.Combine(AppContext.BaseDirectory, "Texts");
	
	public List<string> GetSupportedLanguages () {
		List<string> languages = new List<string>();
		if (Directory.Exists(folder)) {
			foreach (string file in Directory.GetFiles(folder, "*.txt")) {
				languages.Add(Path.GetFileNameWithoutExtension(file));
			}
		}
		languages.Sort(StringComparer.Ordinal);
		return languages;
	}
	
	public string GetSupportedLanguageName (string languageKey) {
		string name;
		if (LoadLanguage(languageKey).TryGetValue("language_name", out name)) {
			return name;
		}
		return languageKey;
	}
	
	/// <summary>
	/// An unknown language gives no texts.
	/// </summary>
	public Dictionary<string, string> LoadLanguage (string languageKey) {
		Dictionary<string, string> texts = new Dictionary<string, string>();
		string path = Path.Combine(folder, languageKey + ".txt");
		if (!File.Exists(path)) {
			return texts;
		}
		foreach (string line in File.ReadAllLines(path)) {
			int split = line.IndexOf('=');
			if (split > 0) {
				texts[line.Substring(0, split).Trim()] = line.Substring(split + 1);
			}
		}
		return texts;
	}
}
