using System.IO;

/// <summary>
/// event meaning modified blocks event, from the world server
/// </summary>
public class ModifiedBlocksEvent : ClientGameEvent
{

    public ModifiedBlocksEvent()
    {
        this.EventType = 40;
    }

    public ModifiedBlockPack Blocks { get; private set; }

    public override void Parse(BEBinaryParser dis)
	{
        Blocks = ObjectCodec.DecodeBlocks(new BEBinaryReader(new MemoryStream(dis.ReadBytes(ByteArrayLength))));
    }
}
