/// <summary>
/// Event type 61 whose payload is an int16-prefixed UTF-8 string, null when that length is zero or
/// less.
/// </summary>
public class LoadPurchasesResponseEvent : ClientGameEvent
{
    public string Purchases { get; private set; }

    public LoadPurchasesResponseEvent()
    {
        EventType = 61;
    }

    public override void Parse(BEBinaryParser dis)
    {
        Purchases = IOUtils.getStr(dis);
    }
}
