/// <summary>
/// Kinds of user input: a click, or the start and end of a hold, numbered from 1.
/// </summary>
public enum ActionType
{
	Click = 1,
	HoldStart,
	HoldFinish,
}
