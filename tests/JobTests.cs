using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

public class JobTests
{
	/// <summary>
	/// A fixed seed makes the random track order and shop rolls the same on every run.
	/// </summary>
	const int Seed = 7;

	// Runs the game until the screen shows text (at most 30 s of play); returns that screen.
	static string Until(string text)
	{
		var screen = Player.Screen;
		for (int i = 0; i < 60 && !screen.Contains(text); i++)
			screen = Player.Do("wait 0.5", "show");
		Assert.Contains(text, screen);
		return screen;
	}

	// Quits and starts the program again with the saved prefs.
	static void Restart()
	{
		Host.Quit();
		Host.Reset(true);
		Program.Start();
	}

	// Starts afresh, then as a program started again on a saved level with saved coins.
	static void StartSaved(int level, int coins)
	{
		// The prefs are written after the first start, so the restart is what makes the game read
		// them.
		Player.Start(Seed);
		PlayerPrefs.SetInt("Current_Level", level);
		PlayerPrefs.SetInt("Currency", coins);
		Restart();
	}

	/// <summary>
	/// Counts only log lines that match exactly, so a longer line with the same start is not
	/// counted.
	/// </summary>
	static int Count(string line) => Host.Log.Count(l => l == line);
	/// <summary>
	/// Clip names carry the "Sounds/" folder prefix.
	/// </summary>
	static int Played(string clip) => Host.Sounds.Count(s => s.clip.name == "Sounds/" + clip);

	[Fact]
	public void SettingsMuteTogglesAreKeptAcrossRunsAndRestoreProgressGoesBackToLevel1()
	{
		StartSaved(2, 0);
		Player.Do("wait 1.2", "click Settings", "wait 0.3", "click Music", "click Sound");
		var muted = Player.Screen;
		Assert.True(AudioManager.Instance.MuteMusic && AudioManager.Instance.MuteSounds);
		// Both toggles show OFF, which gives two matches.
		Assert.Equal(2, Regex.Matches(muted, "Off: \"OFF\"").Count);
		Assert.DoesNotContain("On: \"ON\"", muted);

		Restart();
		Player.Do("wait 1.2", "click Settings", "wait 0.3");
		Assert.True(AudioManager.Instance.MuteMusic && AudioManager.Instance.MuteSounds);
		Assert.Equal(2, Regex.Matches(Player.Screen, "Off: \"OFF\"").Count);
		Player.Do("click Music");
		Assert.False(AudioManager.Instance.MuteMusic);
		Assert.Contains("On: \"ON\"", Player.Screen);

		Assert.Contains("Level: \"2 LVL\"", Player.Screen);
		// The level label only drops to 1 once the popup has been closed.
		Player.Do("click Restore Progress", "click Close", "wait 0.3");
		Assert.Contains("Level: \"1 LVL\"", Player.Screen);
		Assert.Equal(1, PlayerPrefs.GetInt("Current_Level"));
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void NoAdsBuyIsUnpaidUntilTheStoreConfirmsThenBonusCoinsAndNoInterstitials()
	{
		Player.Start(Seed);
		// The store does not confirm here, so the buy leaves coins at 0 and the No Ads button in
		// place.
		Player.Do("wait 1.2", "click No Ads", "wait 0.3", "click Buy", "wait 0.3");
		var unpaid = Player.Screen;
		Assert.True(Player.Logged("AppStore: purchase of no_ads not paid"));
		Assert.Contains("No Ads Popup: alpha 1", unpaid);
		Assert.Contains("No Ads: [button]", unpaid);
		Assert.Contains("Coins: \"0\"", unpaid);

		Player.Do("click Close", "wait 0.3");
		// Confirming after the popup is closed still removes the button and pays the bonus coins.
		Services.AppStore.Grant("no_ads");
		var paid = Player.Screen;
		Assert.DoesNotContain("No Ads:", paid);
		Assert.Contains($"Coins: \"{BalanceData.Instance.coinsForNoAdsExtra}\"", paid);

		Player.Do("click Play");
		Until("Continue: [button]");
		// After no_ads is granted, finishing a race shows no interstitial.
		Assert.False(Player.Logged("AdNetwork: interstitial shown"));
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void FullRestartClearsPrefsAndReloadsTheSceneKeepingOneServicesObject()
	{
		StartSaved(2, 300);
		Player.Do("wait 1.2");
		var services = GameObject.Find("Services");
		var level = LevelController.Instance;
		Assert.Contains("Level: \"2 LVL\"", Player.Screen);
		Assert.Contains("Coins: \"300\"", Player.Screen);

		Player.Do("click Restart", "wait 0.5");
		var screen = Player.Screen;
		Assert.Contains("Level: \"1 LVL\"", screen);
		Assert.Contains("Coins: \"0\"", screen);
		Assert.False(PlayerPrefs.HasKey("Current_Level") || PlayerPrefs.HasKey("Currency"));
		// A Unity object tests false once it is destroyed, so the old controller went with the
		// reloaded scene.
		Assert.False(level);
		Assert.True(LevelController.Instance);
		// Services outlives the reload as the very same object, with no second copy.
		Assert.Single(GameObject.FindGameObjectsWithTag("Untagged"), g => g.name == "Services");
		Assert.Same(services, GameObject.Find("Services"));
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void RaceCountsDownThenDrivesBurnsFuelPicksCoinsAndFinishes()
	{
		Player.Start(Seed);
		Player.Do("wait 1.2", "click Play");
		float start = Time.unscaledTime;
		Player.Do("wait 3");
		var countdown = Player.Screen;
		// After 3 s of the countdown both beeps have played, Go has not, and the car stands still.
		Assert.Equal((2, 0), (Played("Beep"), Played("Go")));
		Assert.Contains("block 0 of 16, 0.5 m over it, speed 0.0 m/s", countdown);
		Assert.Contains("Finger Hint", countdown);
		Assert.DoesNotContain("Fuel: fill", countdown);

		Player.Do("wait 2");
		var racing = Player.Screen;
		Assert.Equal(1, Played("Go"));
		Assert.Matches(@"car: block [1-9]\d* of 16, 0\.5 m over it, speed [1-9]", racing);
		Assert.Matches(@"Fuel: fill 0\.\d\d", racing);
		Assert.Contains("Finger Hint", racing);
		// The first touch hides the finger hint.
		Player.Do("touch 540 1000", "release");
		Assert.DoesNotContain("Finger Hint", Player.Screen);

		Until("block 15 of 16");
		// Block 15 is reached 9 to 12 s after Play; this includes the countdown.
		Assert.InRange(Time.unscaledTime - start, 9f, 12f);
		var victory = Until("Complete: ");
		Assert.Contains("Complete: \"Level 1 Complete\"", victory);
		Assert.True(int.Parse(Regex.Match(victory, "Race Coins: \"(\\d+)\"").Groups[1].Value) > 0);
		Assert.True(Played("Coin") > 0);
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void LosingOffersALastChanceOnceSkipRetriesReviveDrivesOn()
	{
		Player.Start(Seed);
		// The finger drags far to the left and steers the car off the track.
		Player.Do("wait 1.2", "click Play", "wait 3.5", "touch 540 500", "touch 40 500");
		var lastChance = Until("Last Chance Popup");
		Assert.Matches("Seconds: \"[1-5]\"", lastChance);
		Assert.Contains("Skip: [button]", lastChance);
		Player.Do("release");
		// Each Skip drops the countdown, so at most 8 presses end the popup.
		for (int i = 0; i < 8 && Player.Screen.Contains("Last Chance Popup"); i++)
			Player.Do("click Skip", "wait 1");
		Assert.True(Player.Logged("AdNetwork: interstitial shown"));
		Assert.True(Player.Logged("Analytics: OutLevel 1"));
		// After the loss the level restarts with the car stopped on block 0.
		Assert.Contains("block 0 of 16, 0.5 m over it, speed 0.0 m/s", Player.Screen);

		Player.Do("wait 3.5", "touch 540 500", "touch 40 500");
		Until("Last Chance Popup");
		Player.Do("release", "click Revive", "wait 0.5");
		var revived = Player.Screen;
		Assert.True(Player.Logged("AdNetwork: rewarded video shown"));
		Assert.DoesNotContain("Last Chance Popup", revived);
		Assert.Matches(@"car: block \d+ of 16, 0\.5 m over it", revived);
		// Revive puts time back to normal speed.
		Assert.Equal(1f, Time.timeScale);

		// The last chance is offered only once per race. A second loss ends the race at once, with
		// a second interstitial.
		Player.Do("touch 540 500", "touch 40 500");
		for (int i = 0; i < 20 && Count("Analytics: OutLevel 1") < 2; i++)
			Assert.DoesNotContain("Last Chance Popup", Player.Do("wait 0.5", "show"));
		Assert.Equal(2, Count("Analytics: OutLevel 1"));
		Assert.Equal(2, Count("AdNetwork: interstitial shown"));
		Assert.Empty(Host.Errors);

		// Off the track with no screen to stop it, the car still explodes and loses only once.
		int losses = 0;
		// OnLose is replaced so that the test can count the losses.
		PlayerController.Instance.OnLose = () => losses++;
		Player.Do("wait 3.5", "touch 540 500", "touch 40 500", "wait 3", "release");
		Assert.Equal(1, losses);
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void PauseFreezesTimeResumeRestoresItHomeGoesToTheMenu()
	{
		Player.Start(Seed);
		Player.Do("wait 1.2", "click Play", "wait 5", "click Pause", "wait 0.3");
		var body = GameObject.Find("Player Body Instance").transform;
		var at = body.position;
		Player.Do("wait 1");
		// Pause stops time, so the car body does not move.
		Assert.Equal(0f, Time.timeScale);
		Assert.Equal(at, body.position);
		Assert.Contains("Pause Popup: alpha 1", Player.Screen);

		Player.Do("click Resume");
		// Resume gives time back only after the popup has faded out, about 0.3 s later.
		Assert.Equal(0f, Time.timeScale);
		Player.Do("wait 0.3");
		Assert.Equal(1f, Time.timeScale);
		Assert.DoesNotContain("Pause Popup", Player.Screen);

		Player.Do("click Pause", "wait 0.3", "click Home", "wait 1");
		Assert.Contains("Tap To Play", Player.Screen);
		Assert.Equal(1f, Time.timeScale);
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void VictorySavesTheLevelShowsCoinButtonsOffersNoAdsEveryThirdTimeAndContinues()
	{
		Player.Start(Seed);
		Player.Do("wait 1.2", "click Play");
		var first = Until("Continue: [button]");
		// Finishing level 1 saves level 2 as the current level.
		Assert.Equal(2, PlayerPrefs.GetInt("Current_Level"));
		Assert.True(Player.Logged("Analytics: FinishLevel 1"));
		Assert.Contains("Price: \"100\"", first);
		// The price is 100 and the player has 0 coins, so the note shows.
		Assert.Contains("Note: \"NOT ENOUGH COINS\"", first);
		Assert.DoesNotContain("Offer Popup", first);
		Player.Do("click Continue", "wait 1");
		Assert.Contains("Level: \"2 LVL\"", Player.Screen);

		Player.Do("wait 0.5", "click Play", "wait 1");
		Assert.Contains("car: block 0 of 18", Player.Screen);
		Assert.DoesNotContain("Offer Popup", Until("Continue: [button]"));
		Player.Do("click Continue", "wait 1.5", "click Play");
		// The third victory shows the Offer popup first. The Victory screen comes only after
		// Close.
		var third = Until("Offer Popup: alpha 1");
		Assert.DoesNotContain("Victory", third);
		Player.Do("wait 1");
		Assert.DoesNotContain("Victory", Player.Screen);
		Player.Do("click Close");
		Assert.Contains("Complete: \"Level 3 Complete\"", Until("Continue: [button]"));
		Assert.Empty(Host.Errors);
	}
}
