// A plain stand-in of the analytics service: each event is logged with its value.
namespace Services
{
	public static class Analytics
	{
		public static void LogEvent(string name, int value)
		{
			UnityEngine.Debug.Log("Analytics: " + name + " " + value);
		}
	}
}
