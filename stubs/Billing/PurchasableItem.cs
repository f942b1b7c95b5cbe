// Stand-in for the in-app billing plug-in's PurchasableItem: a store product as the store reports it.
public class PurchasableItem
{
	public string Id { get; private set; }
	public string isoCurrencySymbol { get; private set; }
	public decimal priceInLocalCurrency { get; private set; }
	public bool AvailableToPurchase { get; private set; }
}
