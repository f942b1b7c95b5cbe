// Stand-in for the outside logger Sylania.FLog.Logger: writes to the engine's log.
namespace Sylania.FLog
{
	public static class Logger
	{
		public static void LogWarning(string message)
		{
			UnityEngine.Debug.LogWarning(message);
		}
	}
}
