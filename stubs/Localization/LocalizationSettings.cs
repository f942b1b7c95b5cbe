// Stand-in for the localization plug-in's LocalizationSettings: maps a language list entry to its code.
using System;

public static class LocalizationSettings
{
	public static LanguageCode GetLanguageEnum(string language)
	{
		LanguageCode code;
		return Enum.TryParse(language, true, out code) ? code : LanguageCode.EN;
	}
}
