using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class MenuTests
{
	[Fact]
	public void MenuShowsTheLevelAndEnablesItsOptionsOneByOne()
	{
		Player.Start();
		Player.Do("wait 0.2");
		Assert.Contains("Level: \"1 LVL\"", Player.Screen);
		Assert.Contains("Shop: [button]", Player.Screen);
		// Restart starts disabled and becomes enabled within the next second.
		Assert.Contains("Restart: [button, off]", Player.Screen);
		Player.Do("wait 1");
		Assert.Contains("Restart: [button]", Player.Screen);
		Assert.Contains("No Ads: [button]", Player.Screen);
		// Each click logs one Application open line.
		Player.Do("click More Games", "click Rate Us");
		Assert.True(Player.Logged("Application: open https://example.com/more-games"));
		Assert.True(Player.Logged("Application: open https://play.google.com/store/apps/details?id=com.example.racing"));
	}
}
