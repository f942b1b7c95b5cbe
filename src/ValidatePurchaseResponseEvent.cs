/// <summary>
/// Event type 63 whose payload is an int32 status followed by an int16-prefixed receipt string.
/// </summary>
public class ValidatePurchaseResponseEvent : ClientGameEvent {
     
    public int Status;     
    public string Receipt;

    public ValidatePurchaseResponseEvent() {
        EventType = 63;
    }
 
    public override void Parse(BEBinaryParser dis) {
        Status = dis.ReadInt32();
        Receipt = IOUtils.getStr(dis);
    }
}
