/// <summary>
/// Communicates a popups for the player. 
/// </summary>
public class PopupMessageEvent : ClientGameEvent
{
    /// <summary>
    /// Null until Parse runs, and it stays null when the type byte matches no member of
    /// PopupMessageType.
    /// </summary>
    public string Message { get; private set; }

    enum PopupMessageType
    {
        CUSTOM = 0,
        READ_ONLY = 1,
        REPORTED_ABUSE = 2,
        ABUSE_AND_REMOVED = 3,
        PLAYER_WILL_BE_BANNED = 4,
        ABUSE_TOO_OFTEN = 5,
        ABUSE_TEXT_IS_TOO_LONG = 6
    }


    public PopupMessageEvent()
    {
        EventType = 54;
    }

    public override void Parse(BEBinaryParser dis)
    {
        // Every field is read before the switch, whatever the type, so the stream stays aligned.
        var messageType = (PopupMessageType)dis.ReadByte();
        // The mute time arrives in milliseconds; e.g. 90,000 ms gives 90 s and then 1 minute, with
        // fractions truncated at each step.
        var muteTime = dis.ReadInt64() / 1000;
        long muteMinutes = muteTime / 60;

        short accusedNameLength = dis.ReadInt16();
        // Both strings carry an int16 length; a length of zero or less gives an empty string.
        string accusedName = IOUtils.getString(dis, accusedNameLength);
        short messageLength = dis.ReadInt16();
        var msg = IOUtils.getString(dis, messageLength);

        switch (messageType)
        {
            // Only the custom type shows the server's text; the other types use localized texts,
            // formatted with the accused name, the mute minutes or both.
            case PopupMessageType.CUSTOM:
                Message = msg;
                break;
            case PopupMessageType.READ_ONLY:
                Message = Assets.Scripts.Enums.LangResources.Messages.ReadOnly;
                break;
            case PopupMessageType.REPORTED_ABUSE:
                Message = string.Format(Language.Get("PopupMessageType.REPORTED_ABUSE"), accusedName);
                break;
            case PopupMessageType.ABUSE_AND_REMOVED:
                Message = string.Format(Language.Get("PopupMessageType.ABUSE_AND_REMOVED"), accusedName, muteMinutes);
                break;
            case PopupMessageType.PLAYER_WILL_BE_BANNED:
                Message = string.Format(Language.Get("PopupMessageType.PLAYER_WILL_BE_BANNED"), muteMinutes);
                break;
            case PopupMessageType.ABUSE_TOO_OFTEN:
                Message = Language.Get("PopupMessageType.ABUSE_TOO_OFTEN");
                break;
            case PopupMessageType.ABUSE_TEXT_IS_TOO_LONG:
                Message = Language.Get("PopupMessageType.ABUSE_TEXT_IS_TOO_LONG");
                break;
        }
    }
}
