/*
 * One packet of a room list, carrying its rooms, its packet index, the total packet count, the
 * sort type and the initial list size.
 */
using System.Collections.Generic;
using System.Text;

public class RoomsPacket
{
    public List<RoomPack> rooms;
    public int curPacket;
    public int packetCount;
    public byte sortType;
    public short initRoomlistSize;

    public RoomsPacket(List<RoomPack> rooms, int curPacket, int packetCount, byte sortType, short initRoomlistSize)
	{
        this.rooms = rooms;
        this.curPacket = curPacket;
        this.packetCount = packetCount;
        this.sortType = sortType;
        this.initRoomlistSize = initRoomlistSize;
    }

    /// <summary>
    /// Prints the room count rather than the rooms, for example "RoomsPacket( rooms: 3 curpack: 1
    /// packcount: 2 sorttype: 1 initsize: 40 )". rooms must not be null, since Count is read.
    /// </summary>
    public override string ToString()
    {
        return new StringBuilder("RoomsPacket(")
			.Append(" rooms: ").Append(rooms.Count)
			.Append(" curpack: ").Append(curPacket)
			.Append(" packcount: ").Append(packetCount)
			.Append(" sorttype: ").Append(sortType)
			.Append(" initsize: ").Append(initRoomlistSize)
            .Append(" )")
            .ToString();
    }
}
