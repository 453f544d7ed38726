using System.Linq;
using UnityEngine;

// Starts the example's scene afresh and plays it by the example's commands, as a player would.
static class Player
{
	public static void Start(int seed = 1)
	{
		Host.Reset();
		Services.AppStore.Reset();
		Random.InitState(seed);
		Program.Start();
	}

	public static string Do(params string[] commands) => string.Concat(commands.Select(Program.Run));

	public static string Screen => Program.Run("show");

	public static bool Logged(string line) => Host.Log.Contains(line);
}
