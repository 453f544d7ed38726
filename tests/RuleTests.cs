using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;

public class RuleTests
{
	// Starts the example's scene afresh, with prefs written and a test level forced before it loads.
	static void Begin(Action prefs = null, int forceLevel = 0)
	{
		Host.Reset();
		Services.AppStore.Reset();
		Random.InitState(1);
		// The prefs are written before the scene loads, so the game reads them at startup.
		prefs?.Invoke();
		GameScene.Register();
		SceneManager.LoadScene(GameScene.BuildIndex);
		LevelController.Instance.forceLevel = forceLevel;
		Host.Frame();
	}

	static CanvasGroup Group(string name) => GameObject.Find(name).GetComponent<CanvasGroup>();
	static string Centre => GameObject.Find("Slot 0").GetComponent<RawImage>().texture.name;
	static int Played(string clip) => Host.Sounds.Count(s => s.clip.name == clip);

	class Probe : ScreenManager
	{
		public static readonly List<string> Calls = new List<string>();
		public static CanvasGroup A, B;
		public void ShowNow() => Show(true);
		/// <summary>
		/// Records both groups' alphas and B's interactable state at each hook.
		/// </summary>
		void Note(string hook) => Calls.Add($"{name}.{hook} {A.alpha:0} {B.alpha:0} {B.interactable}");
		protected override void BeforeShow() => Note("BeforeShow");
		protected override void AfterShow() => Note("AfterShow");
		protected override void BeforeHide() => Note("BeforeHide");
		protected override void AfterHide() => Note("AfterHide");
	}

	static Probe MakeProbe(string name)
	{
		var go = new GameObject(name);
		// The object stays inactive while the group and times are set, so the screen's setup on
		// activation sees them.
		go.SetActive(false);
		var probe = go.AddComponent<Probe>();
		(probe.screenCanvasGroup, probe.showTime, probe.hideTime) = (go.AddComponent<CanvasGroup>(), 0.25f, 0.25f);
		go.SetActive(true);
		return probe;
	}

	[Fact]
	public void TransferHidesTheCurrentScreenBeforeTheNextShowsAndAnImmediateShowEndsOnALaterFrame()
	{
		Host.Reset();
		Probe.Calls.Clear();
		var (a, b) = (MakeProbe("A"), MakeProbe("B"));
		(Probe.A, Probe.B) = (a.screenCanvasGroup, b.screenCanvasGroup);
		a.ShowNow();
		// Show runs BeforeShow at once, while the alpha is still 0.
		Assert.Equal(new[] { "A.BeforeShow 0 0 False" }, Probe.Calls);
		Host.Frame();
		// Even an immediate show finishes only on a later frame.
		Assert.DoesNotContain(Probe.Calls, c => c.StartsWith("A.AfterShow"));
		Host.Run(0.05f);
		Assert.True(Probe.A.interactable);
		Probe.Calls.Clear();
		b.Transfer();
		// Transfer makes the current screen non-interactable at once.
		Assert.False(Probe.A.interactable);
		int frames = 0;
		for (; frames < 60 && Probe.Calls.Count < 4; frames++)
		{
			Host.Frame();
			// B is never interactable before it is fully shown.
			Assert.True(Probe.B.alpha >= 1f || !Probe.B.interactable);
		}
		// A 0.25 s hide plus a 0.25 s show is 0.5 s, about 30 frames at 60 fps.
		Assert.InRange(frames, 30, 34);
		Assert.Equal(new[] { "A.BeforeHide 1 0 False", "A.AfterHide 0 0 False", "B.BeforeShow 0 0 False", "B.AfterShow 0 1 True" }, Probe.Calls);
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void ShopRollWithoutEnoughCoinsLandsOnAnOwnedVehicle()
	{
		// Vehicle3 is owned, which raises the price to 200, above the 150 coins held.
		Begin(() => { PlayerPrefs.SetInt("Shop_Item_Vehicle3", 0); PlayerPrefs.SetInt("Currency", 150); });
		var shop = Player.Do("wait 0.2", "click Shop", "wait 1", "show");
		Assert.Contains("Price: \"200\"", shop);
		Assert.Contains("NOT ENOUGH COINS", shop);
		Player.Do("click Roll", "wait 5");
		Assert.Contains(Centre, new[] { "Textures/Vehicle1", "Textures/Vehicle3" });
		Assert.Equal(150, MoneyManager.Instance.Currency);
		Assert.Equal(1, Played("Sounds/Cant Buy"));
		Assert.Contains("Roll: [button]", Player.Screen);
	}

	[Fact]
	public void ShopRollWithEnoughCoinsBuysALockedVehicleUpToThePriceLimit()
	{
		// Three vehicles bought make the price 400. Paying it, 1000 leaves 600 and buys the last
		// locked vehicle, Vehicle5.
		Begin(() => { foreach (var n in new[] { 2, 3, 4 }) PlayerPrefs.SetInt("Shop_Item_Vehicle" + n, 0); PlayerPrefs.SetInt("Currency", 1000); });
		Assert.Contains("Price: \"400\"", Player.Do("wait 0.2", "click Shop", "wait 1", "show"));
		var rolled = Player.Do("click Roll", "wait 5", "show");
		Assert.Contains("Slot 0: alpha 1 image Textures/Vehicle5\n", rolled);
		Assert.Contains("NEW VEHICLE!", rolled);
		Assert.Equal(600, MoneyManager.Instance.Currency);
		var after = Player.Do("click Continue", "wait 0.5", "show");
		Assert.Contains("ALL UNLOCKED", after);
		Assert.DoesNotContain("Roll", after);
		Assert.DoesNotContain("Price", after);
	}

	[Fact]
	public void ShopCarouselWrapsAroundTheItemList()
	{
		Begin();
		var shop = Player.Do("wait 0.2", "click Shop", "wait 1", "show");
		// Slot i shows Vehicle (i + 5) % 5 + 1: slot -2 shows Vehicle4, slot 0 Vehicle1, slot 2
		// Vehicle3.
		var slots = Enumerable.Range(-2, 5).Select(i => shop.IndexOf($"Slot {i}: alpha 1 image Textures/Vehicle{(i + 5) % 5 + 1}")).ToList();
		Assert.DoesNotContain(-1, slots);
		// A rightward drag brings in the previous item, wrapping from Vehicle1 to Vehicle5.
		Player.Do("drag 540 660", "wait 1");
		Assert.Equal("Textures/Vehicle5", Centre);
		Player.Do("drag 540 420", "wait 1");
		Assert.Equal("Textures/Vehicle1", Centre);
		// Vehicle2 is locked, so Play is disabled.
		Assert.Contains("Play: [button, off]", Player.Do("tap 840", "wait 1", "show"));
		Assert.Equal("Textures/Vehicle2", Centre);
	}

	[Fact]
	public void LevelsPastThePrefabCountWrapAndAreShuffled()
	{
		Begin(() => PlayerPrefs.SetInt("Current_Level", 4));
		// Level 4 wraps round to prefab 1 of the two: (4 - 1) % 2 = 1.
		Assert.Equal("Level 2(Clone)", Track.Instance.name);
		var designed = LevelController.Instance.levelPrefabs[1].GetComponent<TrackBuilder>().segments.Select(s => s.name).ToList();
		var built = Track.Instance.transform.Cast<Transform>().Select(t => t.name.Replace("(Clone)", "")).ToList();
		// The two extra blocks are the start and the finish.
		Assert.Equal(designed.Count + 2, built.Count);
		Assert.NotEqual(designed, built.Skip(1).Take(designed.Count));
		Assert.Contains("car: block 0 of 18", Player.Do("wait 0.2", "click Play", "wait 1", "show"));
		Assert.Contains("Level: \"4 LVL\"", Player.Screen);
	}

	[Fact]
	public void AForcedLevelIsPlayedButNeverSavedNorAdvanced()
	{
		Begin(forceLevel: 2);
		Assert.Contains("Level: \"2 LVL\"", Player.Do("wait 0.2", "show"));
		Assert.Equal("Level 2(Clone)", Track.Instance.name);
		Assert.Contains("Complete: \"Level 2 Complete\"", Player.Do("click Play", "wait 16", "show"));
		Assert.Contains("Level: \"2 LVL\"", Player.Do("click Continue", "wait 1", "show"));
		// A forced level writes no progress and sends no FinishLevel analytics.
		Assert.False(PlayerPrefs.HasKey("Current_Level"));
		Assert.DoesNotContain(Host.Log, l => l.StartsWith("Analytics: FinishLevel"));
	}

	[Fact]
	public void RewardedVideoShowsAreCountedOverTwentyFourHoursInTheFirstFreeSlots()
	{
		var recent = DateTime.UtcNow.AddHours(-1).ToString(new CultureInfo("fr-FR"));
		Begin(() =>
		{
			for (int i = 0; i < 10; i++)
				if (i != 7) PlayerPrefs.SetString("Reward_Time_" + i, i == 3 ? DateTime.UtcNow.AddHours(-25).ToString(new CultureInfo("fr-FR")) : recent);
		});
		Assert.True(Player.Logged("TimeInfo: 8 free-money-videos shown in 24h"));
		Player.Do("wait 0.2", "click Play", "wait 15");
		Assert.Contains("Free Coins: [button]", Player.Do("click Free Coins", "show"));
		// The new stamp goes into slot 3, whose time has expired, before the empty slot 7.
		Assert.True((DateTime.UtcNow - DateTime.Parse(PlayerPrefs.GetString("Reward_Time_3"), new CultureInfo("fr-FR"))).TotalMinutes < 1);
		Assert.False(PlayerPrefs.HasKey("Reward_Time_7"));
		Assert.True(TimeInfo.CanShowAnotherRewardedVideo);
		// The tenth video fills slot 7 and hides the button.
		Assert.DoesNotContain("Free Coins", Player.Do("click Free Coins", "show"));
		Assert.True(PlayerPrefs.HasKey("Reward_Time_7"));
		Assert.False(TimeInfo.CanShowAnotherRewardedVideo);
	}

	[Fact]
	public void CountdownThresholdsAreFractionsOfItsTotal()
	{
		Begin();
		Player.Do("wait 0.2", "click Play");
		while (!Group("Game").interactable) Host.Frame();
		float start = Time.time;
		// The first beep falls between 0.9 and 1.2 s, the second by 2.1 s, and Go between 2.95 and
		// 3.05 s. Only after Go can the car move.
		foreach (var (t, beeps, go) in new[] { (0.9f, 0, 0), (1.2f, 1, 0), (2.1f, 2, 0), (2.95f, 2, 0), (3.05f, 2, 1), (4.5f, 2, 1) })
		{
			Host.Run(t - (Time.time - start));
			Assert.Equal((beeps, go, go == 1), (Played("Sounds/Beep"), Played("Sounds/Go"), PlayerController.Instance.CanGo()));
		}
	}

	[Fact]
	public void LastChanceCountsDownFromItsSecondsAndSkipDropsOneWholeSecond()
	{
		Begin();
		Player.Do("wait 0.2", "click Play", "wait 4.5", "touch 540 900", "touch 1080 900");
		var game = Object.FindObjectOfType<GameScreen>();
		var (popup, seconds) = (game.lastChancePopup.gameObject, game.lastChanceCountdown);
		for (int i = 0; i < 600 && !popup.activeSelf; i++) Host.Frame();
		int fives = 0;
		for (; seconds.text == "5"; fives++) Host.Frame();
		// The "5" stays on screen for about one second at 60 fps.
		Assert.InRange(fives, 57, 60);
		Host.Run(0.3f);
		Host.Click("Skip");
		// After two skips in the same frame the label reads 4, and 3 after the next frame. Each
		// skip drops a whole second.
		Host.Click("Skip");
		Assert.Equal("4", seconds.text);
		Host.Frame();
		Assert.Equal("3", seconds.text);
		Host.Run(4.3f);
		// When the popup expires, the race counts as lost and the car waits on block 0 for a new
		// countdown.
		Assert.False(popup.activeSelf);
		Assert.True(Player.Logged("Analytics: OutLevel 1"));
		Assert.Equal(1, Played("Sounds/Missed Chance"));
		Assert.Contains("car: block 0 of 16, 0.5 m over it", Player.Do("wait 0.7", "show"));
		Assert.False(PlayerController.Instance.CanGo());
	}

	[Fact]
	public void PrefsUtilityRoundTripsFourTypesAndRejectsOthers()
	{
		Host.Reset();
		PlayerPrefsUtility.Set("b", true);
		PlayerPrefsUtility.Set("i", 7);
		PlayerPrefsUtility.Set("f", 0.5f);
		PlayerPrefsUtility.Set("s", "x");
		Assert.Equal((true, 7, 0.5f, "x"), (PlayerPrefsUtility.Get("b", false), PlayerPrefsUtility.Get("i", 0), PlayerPrefsUtility.Get("f", 0f), PlayerPrefsUtility.Get<string>("s")));
		// A stored int other than 1 reads back as false.
		PlayerPrefs.SetInt("b", 2);
		Assert.False(PlayerPrefsUtility.Get("b", true));
		// With object as the type, the stored int comes back boxed as an int.
		Assert.Equal(7, Assert.IsType<int>(PlayerPrefsUtility.Get<object>("i", 1)));
		// double is not supported for either reading or writing.
		Assert.Throws<Exception>(() => PlayerPrefsUtility.Get("d", 1.5));
		Assert.Throws<Exception>(() => PlayerPrefsUtility.Set("d", 1.5));
		// Writing null throws and keeps the value that was stored before.
		Assert.Throws<NullReferenceException>(() => PlayerPrefsUtility.Set<string>("s", null));
		Assert.Equal("x", PlayerPrefs.GetString("s"));
	}

	[Fact]
	public void PseudoRandomNeverRepeatsAPick()
	{
		Random.InitState(5);
		var four = new PseudoRandom<int[], int>(new[] { 1, 2, 3, 4 });
		var picks = Enumerable.Range(0, 400).Select(_ => four.NextIndex).ToList();
		// The same index never comes twice in a row, yet all four still appear.
		Assert.All(picks.Zip(picks.Skip(1)), p => Assert.NotEqual(p.First, p.Second));
		Assert.Equal(4, picks.Distinct().Count());
		var one = new PseudoRandom<int[], int>(new[] { 9 });
		Assert.All(Enumerable.Range(0, 20), _ => Assert.Equal(9, one.NextElement));
		// An empty source throws, while a single element is repeated.
		Assert.ThrowsAny<Exception>(() => new PseudoRandom<int[], int>(new int[0]));
	}

	[Fact]
	public void PseudoRandomFollowsASourceThatGrowsOrShrinks()
	{
		Random.InitState(5);
		int third = 0;
		for (int n = 0; n < 200; n++)
		{
			var grown = new List<int> { 1, 2 };
			var picker = new PseudoRandom<List<int>, int>(grown);
			Assert.InRange(picker.NextIndex, 0, 1);
			// An element added after the picker was built can be picked.
			grown.Add(3);
			third += picker.NextIndex == 2 ? 1 : 0;
		}
		Assert.InRange(third, 10, 50);
		var shrunk = new List<int> { 1, 2, 3, 4 };
		var shrinking = new PseudoRandom<List<int>, int>(shrunk);
		Assert.All(Enumerable.Range(0, 9).Select(_ => shrinking.NextIndex).ToList(), i => Assert.InRange(i, 0, 3));
		shrunk.RemoveRange(2, 2);
		// After the source shrinks, only indices that still exist are picked.
		Assert.All(Enumerable.Range(0, 50).Select(_ => shrinking.NextIndex).ToList(), i => Assert.InRange(i, 0, 1));
	}

	[Fact]
	public void FollowersRunInOrderKeepIgnoredAxesAndSkipKilledOnes()
	{
		Host.Reset();
		var target = new GameObject("Target").transform;
		// As in a new program: the first follower to ask has never been given an order.
		foreach (var name in new[] { "followersWithOrder", "orderedFollowers", "requests" })
			typeof(Follower).GetField(name, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, null);
		var unordered = new GameObject("U").AddComponent<Follower>();
		unordered.SetTarget(target, Follower.Ignore.None);
		target.position = Vector3.one;
		Host.Frame();
		// A follower with no order still follows its target within one frame.
		Assert.Equal(Vector3.one, unordered.transform.position);
		Assert.Empty(Host.Errors);
		var (second, first, flat) = (new GameObject("2").AddComponent<Follower>(), new GameObject("1").AddComponent<Follower>(), new GameObject("F").AddComponent<Follower>());
		second.SetTarget(first.transform, Follower.Ignore.None);
		// second follows first and is ordered after it, so the chain settles in a single frame.
		second.SetOrder(1);
		first.SetTarget(target, Follower.Ignore.None);
		first.SetOrder(0);
		// flat keeps its own Y position and X rotation: it moves to (1, 5, 3) with angles (20, 40,
		// 30).
		flat.SetTarget(target, Follower.Ignore.Position_Y | Follower.Ignore.Rotation_X);
		flat.SetOrder(0);
		(flat.transform.position, flat.transform.eulerAngles) = (new Vector3(0f, 5f, 0f), new Vector3(20f, 0f, 0f));
		(target.position, target.eulerAngles) = (new Vector3(1f, 2f, 3f), new Vector3(10f, 40f, 30f));
		Host.Frame();
		Assert.True(Vector3.Distance(new Vector3(1f, 2f, 3f), second.transform.position) < 1e-4f);
		Assert.True(Vector3.Distance(new Vector3(1f, 5f, 3f), flat.transform.position) < 1e-4f);
		Assert.True(Vector3.Distance(new Vector3(20f, 40f, 30f), flat.transform.eulerAngles) < 1e-2f);
		// After Kill, second stays where it was.
		second.Kill();
		target.position = new Vector3(4f, 4f, 4f);
		Host.Frame();
		Assert.True(Vector3.Distance(new Vector3(1f, 2f, 3f), second.transform.position) < 1e-4f);
		Assert.True(Vector3.Distance(new Vector3(4f, 5f, 4f), flat.transform.position) < 1e-4f);
		// A disabled or destroyed follower with its target still set holds up no one.
		flat.enabled = false;
		Host.Frame();
		target.position = new Vector3(5f, 5f, 5f);
		Host.Frame();
		Assert.Equal(new Vector3(5f, 5f, 5f), first.transform.position);
		flat.enabled = true;
		Host.Frame();
		Object.Destroy(flat.gameObject);
		Host.Frame();
		target.position = new Vector3(6f, 6f, 6f);
		Host.Frame();
		Assert.Equal(new Vector3(6f, 6f, 6f), first.transform.position);
	}
}
