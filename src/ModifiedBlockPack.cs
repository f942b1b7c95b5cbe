/*
 * One packet of changed blocks, with its index and the total number of packets. The properties are
 * set only by the constructor.
 */
using System.Collections.Generic;

public class ModifiedBlockPack
{
    public ModifiedBlockPack(List<BlockInfo> blocks, int curPacket, int packetCount)
	{
        Blocks = blocks;
        CurPacket = curPacket;
        PacketCount = packetCount;
	}
	
	public List<BlockInfo> Blocks { get; private set; }
    public int CurPacket { get; private set; }
    public int PacketCount { get; private set; }
}
