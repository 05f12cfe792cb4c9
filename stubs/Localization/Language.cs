// Stand-in for the M2H-style localisation (Language.Get): texts come by sheet and key from the
// data file Resources/Language (Assets/Resources/Language.json); a key not found there is
// returned as it is. The current language is a setting.
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

public enum LanguageCode
{
	English,
	ChineseSimplified
}

public static class Language
{
	/// <summary>The player's language, set by the host or a test.</summary>
	public static LanguageCode Current = LanguageCode.English;

	static Dictionary<string, Dictionary<string, string>> sheets;
	static string loadedFrom;

	public static LanguageCode CurrentLanguage()
	{
		return Current;
	}

	/// <summary>The text of key in the sheet, or key itself.</summary>
	public static string Get(string key, string sheet)
	{
		if (sheets == null || loadedFrom != Application.dataPath)
		{
			loadedFrom = Application.dataPath;
			TextAsset file = Resources.Load<TextAsset>("Language");
			sheets = file != null
				? JsonConvert.DeserializeObject<Dictionary<string, Dictionary<string, string>>>(file.text)
				: new Dictionary<string, Dictionary<string, string>>();
		}
		Dictionary<string, string> texts;
		string text;
		return sheets.TryGetValue(sheet, out texts) && texts.TryGetValue(key, out text) ? text : key;
	}
}
