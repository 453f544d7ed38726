using System;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using DTools;
using UnityEngine;
using UnityEngine.Events;
using Xunit;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;

public class MoreJobTests
{
	// A fresh game begun with these prefs saved, as a returning player's.
	static void Begin(int seed, params (string key, int value)[] prefs)
	{
		// The prefs are written before Random is seeded and the program starts, so the game reads
		// them at startup.
		Host.Reset();
		Services.AppStore.Reset();
		foreach (var (key, value) in prefs) PlayerPrefs.SetInt(key, value);
		Random.InitState(seed);
		Program.Start();
	}

	// The centred vehicle, e.g. "Vehicle3 (dark)" while locked.
	static string Centre => Regex.Match(Player.Screen, @"Slot 0: [^\n]*Textures/(\w+( \(dark\))?)").Groups[1].Value;

	/// <summary>
	/// Each child of AudioManager holds one AudioSource.
	/// </summary>
	static AudioSource[] Sources => AudioManager.Instance.transform.Cast<Transform>().Select(t => t.GetComponent<AudioSource>()).ToArray();

	static void Near(Vector3 expected, Vector3 actual) => Assert.True(Vector3.Distance(expected, actual) < 1e-3f, $"{expected} != {actual}");

	[Fact]
	public void ShopCarouselRollsForALockedVehicleAndPlayAppliesTheChoice()
	{
		// 250 coins cover the first roll price of 100 but not the next one of 200.
		Begin(2, ("Currency", 250));
		Player.Do("wait 1.5", "click Shop", "wait 1");
		Assert.Equal("Vehicle1", Centre);
		Assert.Contains("Price: \"100\"", Player.Screen);
		Assert.DoesNotContain("NOT ENOUGH COINS", Player.Screen);
		// The drag moves on one slot. Its momentum then carries the carousel one more slot within
		// the next second.
		Player.Do("drag 540 300");
		Assert.Equal("Vehicle2 (dark)", Centre);
		Player.Do("wait 1");
		Assert.Equal("Vehicle3 (dark)", Centre);
		// A locked vehicle in the centre disables Play.
		Assert.Contains("Play: [button, off]", Player.Screen);
		// A tap on the right half moves to the next vehicle, and a tap on the left half moves
		// back.
		Player.Do("tap 900", "wait 1");
		Assert.Equal("Vehicle4 (dark)", Centre);
		Player.Do("tap 180", "wait 1");
		Assert.Equal("Vehicle3 (dark)", Centre);

		Player.Do("click Roll", "wait 7");
		Assert.Contains("NEW VEHICLE!", Player.Screen);
		// The roll costs 100: 250 leaves 150.
		Assert.Contains("Coins: \"150\"", Player.Screen);
		var bought = Centre;
		Assert.Matches("^Vehicle[2-5]$", bought);
		// A Shop_Item_ value of 0 marks the vehicle as owned.
		Assert.Equal(0, PlayerPrefs.GetInt("Shop_Item_" + bought));
		Player.Do("click Continue", "wait 1");
		var screen = Player.Screen;
		Assert.DoesNotContain("NEW VEHICLE!", screen);
		Assert.Contains("Price: \"200\"", screen);
		Assert.Contains("NOT ENOUGH COINS", screen);
		Assert.Equal(bought, Centre);

		// 150 is below the new price of 200. The roll then lands on an owned vehicle, takes no
		// coins and plays Cant Buy.
		Player.Do("click Roll", "wait 7");
		var owned = Centre;
		Assert.Contains(owned, new[] { "Vehicle1", bought });
		Assert.Contains("Coins: \"150\"", Player.Screen);
		Assert.Contains(Host.Sounds, s => s.clip.name == "Sounds/Cant Buy");
		Player.Do("click Play", "wait 1");
		// The index comes from the last digit, e.g. "Vehicle3" gives index 2.
		int index = owned[^1] - '1';
		Assert.Equal(index, ShopManager.Instance.LastAppliedItemIndex);
		Assert.Equal(index, PlayerPrefs.GetInt("Last_Applied_Item_Index"));
		// Only the chosen body variant stays active.
		Assert.Equal(new[] { owned }, PlayerController.Instance.playerBodyVariants.Cast<Transform>().Where(t => t.gameObject.activeSelf).Select(t => t.name));
		Assert.Empty(Host.Errors);

		// Range(2, 4) gives Vehicle2 to Vehicle5, so every vehicle is owned.
		Begin(1, Enumerable.Range(2, 4).Select(i => ("Shop_Item_Vehicle" + i, 0)).ToArray());
		Player.Do("wait 1.5", "click Shop", "wait 1");
		Assert.Contains("ALL UNLOCKED", Player.Screen);
		Assert.DoesNotContain("Roll", Player.Screen);
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void LevelsPastTheLastPrefabWrapInARandomOrderAndAForcedLevelIsNeverSaved()
	{
		// Level 3 is past the prefabs, so it wraps round to prefab 0.
		Begin(1, ("Current_Level", 3));
		var segments = LevelController.Instance.levelPrefabs[0].GetComponent<TrackBuilder>().segments;
		var built = Track.Instance.transform.Cast<Transform>().Select(t => t.name.Replace("(Clone)", "")).ToArray();
		// Seeding again with the same value and picking afresh gives the same order the level
		// build used.
		Random.InitState(1);
		var picker = new PseudoRandom<Block[], Block>(segments);
		Assert.Equal(segments.Select(_ => picker.NextElement.name).Prepend("Start").Append("Finish"), built);
		// The shuffled order differs from the designed one.
		Assert.NotEqual(segments.Select(s => s.name), built.Skip(1).Take(segments.Length));
		Assert.Contains("Level: \"3 LVL\"", Player.Do("wait 0.1", "show"));
		Assert.Empty(Host.Errors);

		Begin(1, ("Current_Level", 2));
		// This is set after the start, so level 2 stays built and shown. Even so, neither Restore
		// Progress nor the victory writes Current_Level.
		LevelController.Instance.forceLevel = 5;
		Player.Do("wait 1.5", "click Settings", "wait 0.5", "click Restore Progress", "click Close", "wait 0.5");
		Assert.Equal(2, PlayerPrefs.GetInt("Current_Level"));
		Player.Do("click Play", "wait 15");
		Assert.Contains("Complete: \"Level 2 Complete\"", Player.Screen);
		Assert.Equal(2, PlayerPrefs.GetInt("Current_Level"));
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void EachLevelBuildAppliesAPlanetWhoseGlobeFollowsTheCamera()
	{
		var planets = Enumerable.Range(0, 2).Select(_ => (Sky.PlanetSetup)null).ToArray();
		Sky.PlanetSetup Applied()
		{
			// Exactly one planet's skybox is the one that is in use.
			var planet = Sky.Instance.planets.Single(p => p.skyboxMaterial == RenderSettings.skybox);
			Assert.Equal(planet.fogColor, RenderSettings.fogColor);
			Assert.Contains(planet.trackTexture.material.mainTexture, planet.trackTexture.textures);
			// Only one globe among all the planets is active, and it belongs to the applied
			// planet.
			Assert.Contains(Assert.Single(Sky.Instance.planets.SelectMany(p => p.globes), g => g.gameObject.activeSelf), planet.globes);
			return planet;
		}
		Begin(1, ("Current_Level", 2));
		planets[0] = Applied();
		// Rebuilding the level through Restore Progress applies a different planet.
		Player.Do("wait 1", "click Settings", "wait 0.5", "click Restore Progress", "click Close", "wait 0.5");
		planets[1] = Applied();
		Assert.NotSame(planets[0], planets[1]);

		var globe = planets[1].globes.Single(g => g.gameObject.activeSelf).transform;
		var parts = globe.Cast<Transform>().Select(t => (t, t.GetComponent<ParallaxPart>(), x: t.localPosition.x)).ToArray();
		Player.Do("click Play", "wait 6");
		var camera = Camera.main.transform;
		Near(camera.position, globe.position);
		Assert.Equal(camera.eulerAngles.y, globe.eulerAngles.y, 3);
		// Yaw is first mapped to the range -180..180, then scaled by -0.01. For example, yaw 350
		// becomes -10, which gives a shift of 0.1.
		float yaw = camera.eulerAngles.y, shift = -(yaw > 180f ? yaw - 360f : yaw) * 0.01f;
		Assert.NotEqual(0f, shift);
		// Each part moves from its starting x by the shift times its own speedMod.
		foreach (var (t, part, x) in parts) Assert.Equal(x + shift * part.speedMod, t.localPosition.x, 3);
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void FreeCoinsPayForEachVideoUpToTenADay()
	{
		Player.Start();
		// 14 s is enough to finish level 1 and reach the victory screen.
		Player.Do("wait 1", "click Play", "wait 14");
		int coins = MoneyManager.Instance.Currency;
		for (int i = 1; i <= 10; i++)
		{
			Player.Do("click Free Coins");
			// Each video pays 50 coins.
			Assert.Equal(coins + 50 * i, MoneyManager.Instance.Currency);
		}
		var screen = Player.Screen;
		Assert.DoesNotContain("Free Coins", screen);
		Assert.Contains($"Coins: \"{coins + 500}\"", screen);
		Assert.Contains("Price: \"100\"", screen);
		Assert.DoesNotContain("NOT ENOUGH COINS", screen);
		Assert.Equal(10, Host.Log.Count(l => l == "AdNetwork: rewarded video shown"));
		// Each video shown stamps its own Reward_Time_ slot.
		var times = Enumerable.Range(0, 10).Select(i => PlayerPrefs.GetString("Reward_Time_" + i, null)).ToArray();
		Assert.DoesNotContain(times, t => t == null);
		Assert.Empty(Host.Errors);

		Host.Reset();
		// The stamps outlive a restart, so the button stays hidden from the start.
		for (int i = 0; i < 10; i++) PlayerPrefs.SetString("Reward_Time_" + i, times[i]);
		Random.InitState(1);
		Program.Start();
		Assert.False(MoneyManager.Instance.freeMoneyButtons[0].activeSelf);
	}

	[Fact]
	public void BackButtonCyclesTheRaceCameraRigs()
	{
		Player.Start();
		Player.Do("wait 1", "click Play", "wait 5");
		var pc = PlayerController.Instance;
		var camera = Camera.main.transform;
		foreach (var rig in new[] { pc.altCameraRigs[0], pc.cameraRig })
		{
			// Back moves on to alternate rig 0, and the next press returns to the main rig.
			Player.Do("back");
			Near(rig.agent.position, camera.position);
			Assert.Equal(rig.agent.eulerAngles.y, camera.eulerAngles.y, 3);
		}
		// With zero decimals, this checks that the two rigs really differ in yaw.
		Assert.NotEqual(pc.altCameraRigs[0].agent.eulerAngles.y, camera.eulerAngles.y, 0);
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void MusicSoundsAndEngineFollowTheMuteSettings()
	{
		Player.Start();
		Player.Do("wait 1.5");
		var music = Sources.Single(s => s.isPlaying);
		Assert.Equal("Sounds/Menu Music", music.clip.name);
		Assert.Equal(1f, music.volume);
		Player.Do("click Settings", "wait 0.5");
		Assert.Equal(("Sounds/Click", 1f), (Host.Sounds[^1].clip.name, Host.Sounds[^1].volume));
		Player.Do("click Music");
		// Muting music sets the volume to 0; the music keeps playing.
		Assert.Equal(0f, music.volume);
		Player.Do("click Music");
		Assert.Equal(1f, music.volume);
		Player.Do("click Sound", "click Close", "wait 0.5");
		// With sounds muted, clicks still play, at volume 0.
		Assert.Equal(("Sounds/Click", 0f), (Host.Sounds[^1].clip.name, Host.Sounds[^1].volume));
		Player.Do("click Play", "wait 4");
		var engine = Sources.Single(s => s.clip?.name == "Sounds/Engine1");
		// Once the car drives, the engine pitch is above the minimum. Its volume still follows the
		// sound mute.
		Assert.True(engine.isPlaying && engine.pitch > PlayerController.Instance.minEnginePitch, $"pitch {engine.pitch}");
		Assert.Equal(0f, engine.volume);
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void VibrationReachesThePhoneOnlyWhileEnabled()
	{
		Host.Reset();
		VibrationUtility.Enabled = true;
		void All()
		{
			VibrationUtility.Vibrate(100);
			VibrationUtility.Vibrate(new long[] { 0, 50, 100 }, -1);
			VibrationUtility.Vibrate();
		}
		All();
		Assert.Equal(new[] { "Phone: vibrate 100 ms", "Phone: vibrate pattern 0,50,100 repeat -1", "Phone: vibrate" }, Host.Log);
		Assert.True(VibrationUtility.HasVibrator());
		VibrationUtility.Enabled = false;
		All();
		// While vibration is disabled, no calls reach the phone.
		Assert.Equal(3, Host.Log.Count);
		// The off setting is saved as 0 under Vibration_Enabled.
		Assert.Equal(0, PlayerPrefs.GetInt("Vibration_Enabled", 1));
		// Enabled is static and saved, so it is switched back on for the tests that follow.
		VibrationUtility.Enabled = true;
	}

	[Fact]
	public void SharedPartsShowErrorsToastsAndKeepObjects()
	{
		Player.Start();
		ErrorView.Instance.TryCatch(() => throw new InvalidOperationException("boom"));
		CustomToast toast = Object.FindObjectOfType<CustomToast>();
		toast.Show("Saved");
		Player.Do("wait 0.6");
		var screen = Player.Screen;
		Assert.Matches("Type: \"System.InvalidOperationException\"(.|\n)*Message: \"boom\"", screen);
		Assert.Matches("Toast: alpha 1\n +Message: \"Saved\"", screen);
		Player.Do("wait 0.8");
		Assert.DoesNotContain("Saved", Player.Screen);

		int destroyed = 0;
		var go = new GameObject("Keeper");
		go.AddComponent<OnDestroyTrigger>().Action = new UnityEvent();
		go.GetComponent<OnDestroyTrigger>().Action.AddListener(() => destroyed++);
		var twin = new GameObject("Keeper");
		// A second object with the same name that asks to be kept is destroyed within a frame,
		// while the first survives the scene load.
		go.DontDestroyOnLoad(true);
		twin.DontDestroyOnLoad(true);
		Player.Do("wait 0.1");
		Assert.True(twin == null);
		UnityEngine.SceneManagement.SceneManager.LoadScene(GameScene.BuildIndex);
		Player.Do("wait 0.1");
		Assert.True(go != null);
		Object.Destroy(go);
		Player.Do("wait 0.1");
		// The destroy trigger fires only once.
		Assert.Equal(1, destroyed);

		GameStaticData.Set("Shared_Key", 5);
		// The value was stored as an int, so asking with a string default gives that default back.
		Assert.Equal("none", GameStaticData.Get("Shared_Key", "none"));
		Assert.Equal(7, GameStaticData.Get("Missing_Key", 7));
		var culture = CultureInfo.CurrentUICulture;
		string Text(string language, string key)
		{
			CultureInfo.CurrentUICulture = new CultureInfo(language);
			try { return DLocalizationManager.Instance.GetLocalText(key); }
			finally { CultureInfo.CurrentUICulture = culture; }
		}
		Assert.Equal("Level", Text("de-DE", "Level"));
		Assert.Equal("Уровень", Text("ru-RU", "Level"));
		// A key with no text comes back as itself.
		Assert.Equal("Unknown_Key", Text("ru-RU", "Unknown_Key"));

		using var done = new CountdownEvent(2);
		int ran = 0;
		// Success runs the first callback and an exception runs the second. The countdown waits
		// for both.
		AsyncUtility.Run(() => ran++, AsyncUtility.AbortionCase.Never, () => done.Signal(), null);
		AsyncUtility.Run(() => throw new Exception(), AsyncUtility.AbortionCase.Never, null, () => done.Signal());
		Assert.True(done.Wait(5000));
		Assert.Equal(1, ran);
		Assert.Empty(Host.Errors);
	}
}
