/// <summary>
/// Sharing actions: taking a screenshot, or starting and stopping a recording.
/// </summary>
public enum MediaShareAction
{
	TakeScreenshot,
	StartRecording,
	StopRecording,
}
