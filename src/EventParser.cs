/*
 * Turns raw server bytes into typed events. Parse reads a type byte, CreateEvent maps it to a
 * subclass, the common header is read, and then the subclass parses its payload through a
 * BEBinaryParser bounded by the header's length. When the subclass reads too little, the rest of
 * the payload is skipped so that the next event begins at the right offset. Unknown type bytes
 * fall back to a plain ClientGameEvent, which reads the header and payload generically.
 */
using System;

/// <summary>
/// Responsible for parsing events from byte streams into typed,
/// structured events
/// </summary>
public class EventParser
{
    /// <summary>
    /// default constructor
    /// </summary>
    public EventParser()
	{
	}
    /// <summary>
    /// Returns a fresh, unparsed event for each known type byte and null for any other, which Parse
    /// treats as unknown.
    /// </summary>
    private static ClientGameEvent CreateEvent(byte eventType)
    {
        switch (eventType)
        {
            case 32:
                return new PlayerMoveEvent();

            case 36:
                return new PlayerActionEvent();

            case 29:
                return new SetBlockTypeEvent();

            case 31:
                return new MoveResponseEvent();

            case 46:
                return new PlayerJoinedRoomEvent();

            case 33:
                return new PlayerDisconnectedEvent();

            case 48:
                return new PingResponseEvent();
            case 22:
                return new CheckVersionResponseEvent();
            case 19:
                return new JoinRoomResponseEvent();
            case 25:
                return new RoomlistEvent();
            case 40:
                return new ModifiedBlocksEvent();
            case 45:
                return new PlayersInfoEvent();
            case 38:
                return new GraphicsInitedResponseEvent();
            case 28:
                return new BlockTypeResponseEvent();
            case 35:
                return new ActionResponseEvent();
            case 54:
                return new PopupMessageEvent();
            case 61:
                return new LoadPurchasesResponseEvent();
            case 59:
                return new SavePurchasedItemResponseEvent();
            case 56:
                return new UpdateProfileResponseEvent();
			case 57:
                return new UpdatePlayerInfoResponse();
            case 63:
                return new ValidatePurchaseResponseEvent();
        }

        // Types 11, 2 and 15 are matched in the same way as in the first switch; no type appears
        // in both.
        switch (eventType)
        {
            case 11:
                return new ChatEvent();
            case 2:
                return new LoginResponseEvent();
            case 15:
                return new CreateRoomResponseEvent();
        }

        return null;
    }


    /// <summary>
    /// create a local, parsed representation of an event.
    /// </summary>
    public static ClientGameEvent Parse(BEBinaryReader channel)
    {
        byte eventType = 0;

        eventType = channel.ReadByte();
        ClientGameEvent gameEvent = CreateEvent(eventType);

        if (gameEvent != null)
        {
            gameEvent.ReadHeader(channel);
            // The parser wraps the reader's underlying stream, so payload reads consume the same
            // bytes; CurrentIndex restarts at zero for each event.
            var dataInput = new BEBinaryParser(channel.BaseStream);
            dataInput.PackageLength = gameEvent.ByteArrayLength;
            dataInput.CurrentIndex = 0;

            gameEvent.Parse(dataInput);

            if (!dataInput.Check())
            {
                //Double safety
                try
                {
                    //We trust PackageLength more:
                    if (dataInput.CurrentIndex < dataInput.PackageLength)
                    {
                        // Discards the unread tail of the payload; e.g. with PackageLength 20 and
                        // CurrentIndex 12, eight bytes are read and dropped.
                        dataInput.ReadBytes(dataInput.PackageLength - dataInput.CurrentIndex);
                    }
                }
                catch (System.ArgumentOutOfRangeException e)
                {
                    Logger.Log(Logger.LogComponents.TcpConnectionListener, e.Message);
                }

                // A mismatch that remains, for example when Parse read past PackageLength, is only
                // logged, and the event is still returned.
                if (dataInput.PackageLength != dataInput.CurrentIndex)
                {
                    Logger.LogError(string.Format("Don't pass binary parser Check! Event ID={0}. {1}!={2}", gameEvent.EventType, dataInput.PackageLength, dataInput.CurrentIndex));
                }
            }
        }
        else
        {
            Logger.LogWarning("UNPARSED EVENT: ", eventType.ToString());
            gameEvent = new ClientGameEvent();
            // read consumes the error, player id, message and length-prefixed payload, keeping the
            // stream aligned for the next event.
            gameEvent.read(channel);
        }
        return gameEvent;
    }
}
