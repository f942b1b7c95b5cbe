/*
 * Interprets the server's reply to a login. A non-zero header error selects the failure layout and
 * a localized message; otherwise the login id, player name and purchase-validation flag are read.
 */
using static Assets.Scripts.Enums.LangResources;

/// <summary>
/// use as a formal response to a login attempt
/// </summary>
public class LoginResponseEvent : ClientGameEvent
{
    public int LoginId { get; private set; }
    public string Message { get; private set; } 
    public string PlayerName { get; private set; }
    public bool ShouldValidatePurchases { get; private set; }

    public LoginResponseEvent()
    {
        EventType = 2;
    }

    private string GetReasonMessage(byte reason)
    {
        // Maps reason codes 1 to 4 to localized ban texts.
        switch (reason)
        {
            case 1:
                return BanMessages.BadWords;
            case 2:
                return BanMessages.InappropriateBehavior;
            case 3:
                return BanMessages.BadWordsInName;
            case 4:
                return BanMessages.AbuseReported;
            default:
                return string.Empty;
        }
    }

    public override void Parse(BEBinaryParser dis)
    {
        if (this.HasError)
        {
            // The ban duration arrives in milliseconds; e.g. 5,400,000 ms is 5,400 s, giving 1
            // hour and 30 minutes.
            var seconds = dis.ReadInt64() / 1000;
            Logger.Log(Logger.LogComponents.TcpConnectionListener, "Login Resp Has Error ");
            long minutes;
            var hours = seconds / 3600;
            minutes = (seconds % 3600) / 60;

            // All error fields are read before the switch, so the payload is consumed whatever the
            // error code.
            var reason = dis.ReadByte();
            short reasonMessageLength = dis.ReadInt16();
            var reasonMessage = IOUtils.getString(dis, reasonMessageLength);

            switch (GetError())
            {
                case (int)LoginServerResponse.BadWord:
                    Message = Errors.ErrorLoginBadWord;
                    break;
                case (int)LoginServerResponse.DeviceIdBlacklisted:
                    // A non-zero reason picks a localized ban text, with unknown reasons giving an
                    // empty string; a zero reason uses the server's own text.
                    Message = string.Format(Errors.ErrorLoginDeviceIdBlacklistedFormat, hours, minutes, reason != 0 ?GetReasonMessage(reason) : reasonMessage);
                    break;
                case (int)LoginServerResponse.IpBlacklisted:
                    Message = string.Format(Errors.ErrorLoginIpBlacklistedFormat, hours, minutes, reason != 0 ? GetReasonMessage(reason) : reasonMessage);
                    break;
                case (int)LoginServerResponse.NameForbidden:
                    Message = Errors.ErrorLoginNameForbidden;
                    break;
                case (int)LoginServerResponse.NameTooLong:
                    Message = Errors.ErrorLoginTooLong;
                    break;
                default:
                    Message = Errors.ErrorLoginUnknownError;
                    break;
            }
        }
        else
        {
            LoginId = dis.ReadInt32();
            PlayerName = BufferUtils.ReadStr(dis);
            // The flag is true only when the byte equals 1.
            ShouldValidatePurchases = dis.ReadByte() == 1;
        }
    }
}
