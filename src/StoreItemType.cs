/// <summary>
/// Store item kinds with fixed codes 0-9, and None = 10.
/// </summary>
public enum StoreItemType
{
	Coins = 0,
	GetFreeCoins = 1,
	FreeCoinsItem = 2,
	Skin = 3,
	SkinPack = 4,
	Item = 5,
	Resources = 6,
	RemoveAds = 7,
	Compass = 8,
	Resurrections = 9,
	None = 10,
}
