/// <summary>
/// Communicates a changed Geometry at a certain position
/// on the World Map.
/// </summary>
public class SetBlockTypeEvent : ClientGameEvent
{

    public BlockInfo BlockInfo { get; private set; }

    /// <summary> 
    /// default constructor
    /// 
    /// </summary>
    public SetBlockTypeEvent()
	{
        EventType = 29;
        BlockInfo = new BlockInfo();
    }


    public override void Parse(BEBinaryParser dis)
    {
        BlockInfo = ObjectCodec.DecodeBlockInfo(dis);
    }
}
