// Stand-in for the outside logger Valdavio.Logger: writes to the engine's log.
namespace Valdavio
{
	public static class Logger
	{
		public enum LogComponents
		{
			SkinListWnd
		}

		public static void Log(LogComponents component, string message)
		{
			UnityEngine.Debug.Log(component + ": " + message);
		}
	}
}
