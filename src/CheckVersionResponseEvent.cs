/*
 * Holds the server's reply to a client version check: the payload is read as text, then replaced
 * with a localized update notice when the header error code calls for one.
 */
using static Assets.Scripts.Enums.LangResources;

/// <summary>
/// event meaning a response to a version check from the client
/// </summary>
public class CheckVersionResponseEvent : ClientGameEvent
{
    private string _errorMessage;
    public CheckVersionResponseEvent()
    {
        this.EventType = 22;
    }

    public string getClientMessage()
	{
		return _errorMessage;
	}

    public override void Parse(BEBinaryParser dis)
    {
        _errorMessage = IOUtils.getString(dis, ByteArrayLength);
        // Error is the header's signed byte, so 0xFE arrives as -2; any other code keeps the
        // server text.
        switch (Error)
        {
            case -2:
                _errorMessage = Messages.CriticalUpdateAvailable;
                break;
            case -1:
                _errorMessage = Messages.UpdateAvailable;
                break;
        }
    }
}
