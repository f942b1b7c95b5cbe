/// <summary>
/// Banner ad formats by size, with None = -1 meaning no banner.
/// </summary>
public enum AdBannerType {
    None = -1
    , UniversalSmartBanner
    , UniversalBanner320X50
    , TabletsIABMRect300x250
    , TabletsIABBanner468x60
    , TabletsIABLeaderBoard728x90
    , TabletsIABSkyScraper120x600
}
