// Stand-in for the localization plug-in's LanguageCode: the languages the menu's language list offers.
public enum LanguageCode
{
	EN,
	RU
}
