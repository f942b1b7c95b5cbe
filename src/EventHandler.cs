/// <summary>
/// Callback contract where handleEvent receives a single ClientGameEvent.
/// </summary>
public interface EventHandler
{
	void handleEvent(ClientGameEvent @event);
}
