using UnityEngine;

/// <summary>
/// Saves what the screen shows to a PNG file (the picture of a saved world).
/// </summary>
public class ScreenShotMaker
{
	private static ScreenShotMaker _instance;

	public static ScreenShotMaker Instance
	{
		get { return _instance ?? (_instance = new ScreenShotMaker()); }
	}

	public void TakeScreenShot(string fileName)
	{
		Application.CaptureScreenshot(fileName);
	}
}
