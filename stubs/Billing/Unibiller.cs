// Stand-in for the in-app billing plug-in's Unibiller: never initialised, sells nothing.
public static class Unibiller
{
	public static bool Initialised
	{
		get { return false; }
	}

	public static PurchasableItem[] AllPurchasableItems
	{
		get { return new PurchasableItem[0]; }
	}
}
