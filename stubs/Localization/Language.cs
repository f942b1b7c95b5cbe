// Stand-in for the localization plug-in's Language: Get(key) gives the entry of the current language's
// string table, a text resource Resources/Languages/<code>.txt of lines `key=value`; without such a
// table or entry it gives the key itself. The chosen language is kept in PlayerPrefs.
using System.Collections.Generic;
using UnityEngine;

public static class Language
{
	private const string LanguagePref = "Language";

	private static Dictionary<string, string> _table;
	private static LanguageCode _current;

	public static LanguageCode CurrentLanguage()
	{
		Load();
		return _current;
	}

	public static void SwitchLanguage(LanguageCode code)
	{
		PlayerPrefs.SetString(LanguagePref, code.ToString());
		_table = null;
	}

	public static string Get(string key)
	{
		Load();
		string value;
		return _table.TryGetValue(key, out value) ? value : key;
	}

	private static void Load()
	{
		if (_table != null)
		{
			return;
		}

		_current = LocalizationSettings.GetLanguageEnum(PlayerPrefs.GetString(LanguagePref, LanguageCode.EN.ToString()));
		_table = new Dictionary<string, string>();
		var asset = Resources.Load<TextAsset>("Languages/" + _current);
		if (asset == null || string.IsNullOrEmpty(asset.text))
		{
			return;
		}

		foreach (var line in asset.text.Split('\n'))
		{
			var separator = line.IndexOf('=');
			if (separator > 0)
			{
				_table[line.Substring(0, separator)] = line.Substring(separator + 1).TrimEnd('\r');
			}
		}
	}
}
