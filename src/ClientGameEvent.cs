/*
 * Base class for events exchanged with the server, holding the common header: type, signed error
 * code, player id, optional message and payload. Incoming events get their header from ReadHeader
 * and their payload from a subclass's Parse override, or from read when no subclass exists.
 * Outgoing events are serialised by Write. SetPlayer keeps PlayerId in step with the attached
 * player.
 */
using System.Text;
using System.Net.Sockets;
using System.Collections.Generic;

/// <summary>
/// Events that a client might what to communicate to the server, or recieve from the server.
/// </summary>
public class ClientGameEvent : GameEvent
{
    public const int EVENT_HEADER_SIZE = 8;

    /// <summary>
    /// Payload size in bytes from the header; EventParser uses it to bound Parse, and subclasses
    /// use it as a string or block length.
    /// </summary>
    public int ByteArrayLength { get; private set; }

    protected Socket Channel { get; set; }

    protected byte[] Data { get; set; }

    protected sbyte Error { get; set; }

    /// <summary>
    /// True for any non-zero code, including negative ones such as -1 and -2.
    /// </summary>
    public bool HasError
    {
        get { return Error != 0; }
    }

    protected int PlayerId { get; set; }

    protected HashSet<int> RecipientSet { get; set; }

    protected string message { get; set; }

    protected PlayerInfo player { get; set; }


    public ClientGameEvent()
    {

    }

    public ClientGameEvent(byte type)
    {
        EventType = type;
        Error = 0;
    }

    public ClientGameEvent(byte type, sbyte error)
        : this(type)
    {
        Error = error;
    }

    public ClientGameEvent(byte type, string message)
        : this(type)
    {
        this.message = message;
    }

    public ClientGameEvent(byte type, sbyte error, string message)
        : this(type, error)
    {
        this.message = message;
    }

    public virtual void Parse(BEBinaryParser dis)
    {

    }

    /// <summary>
    /// Sets the generic properties on this event, from a binary stream
    /// </summary>
    public void ReadHeader(BEBinaryReader channel)
    {
        // The byte is reinterpreted as signed, so 255 becomes -1 and 254 becomes -2.
        Error = (sbyte)channel.ReadByte();

        PlayerId = channel.ReadInt32();
        message = IOUtils.getStr(channel);
        // Only the length is read here; the payload bytes stay on the stream for the subclass's
        // Parse.
        ByteArrayLength = channel.ReadInt32();
    }

    public override string ToString()
    {
        var sb = new StringBuilder();
        sb.Append("Event[type:").Append(EventType).Append(", playerId:").Append(PlayerId).Append(", message:").Append(message)
            .Append(", error:").Append(Error).Append("]");
        return sb.ToString();
    }

    public Socket getChannel()
    {
        return Channel;
    }

    public byte[] getData()
    {
        return Data;
    }

    public override sbyte GetError()
    {
        return Error;
    }

    public string getMessage()
    {
        return message;
    }

    public override PlayerInfo GetPlayer()
    {
        return player;
    }

    public override int GetPlayerId()
    {
        return PlayerId;
    }

    public HashSet<int> getRecipientSet()
    {
        return RecipientSet;
    }

    /// <summary>
    /// Reads the event from a binary stream
    /// </summary>
    public void read(BEBinaryReader buff)
    {
        Error = (sbyte)buff.ReadByte();

        PlayerId = buff.ReadInt32();

        message = NIOUtils.getStr(buff);

        // Unlike ReadHeader, this consumes the length-prefixed payload and stores it in Data,
        // which is null for a length of zero or less.
        Data = NIOUtils.getByteArray(buff);

    }

    public void setChannel(Socket channel)
    {
        Channel = channel;
    }

    public void setData(byte[] data)
    {
        Data = data;
    }

    public override void SetError(sbyte error)
    {
        Error = error;
    }

    public void setMessage(string msg)
    {
        this.message = msg;
    }

    public override void SetPlayer(PlayerInfo player)
    {
        this.player = player;
        // A null player is stored as is and leaves PlayerId unchanged.
        if (player != null)
        {
            SetPlayerId(player.Id);
        }
    }
    public override void SetPlayerId(int id)
    {
        PlayerId = id;
    }

    public void SetRecipientSet(HashSet<int> recipients)
    {
        RecipientSet = recipients;
    }

    public override void SetType(byte type)
    {
        this.EventType = type;
    }

    /// <summary>
    /// Writes the event to a binary stream
    /// </summary>
    public int Write(BEBinaryWriter buff)
    {
        
        // The result is measured from stream positions, so it counts only the bytes this event
        // adds: type, error, player id, message and the int32-prefixed Data, with a zero length
        // for null Data.
        long start = buff.BaseStream.Position;
        {
            buff.Write(this.EventType);
            buff.Write(Error);

            buff.Write(PlayerId);

            BufferUtils.writeStr(buff, message, true);

            NIOUtils.putByteArray(buff, Data);
        }
        return (int)(buff.BaseStream.Position - start);
    }
}
