// The host's part: builds in code what the game's scene (build index 1) and its level prefabs hold, as Unity would load them.
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Object = UnityEngine.Object;

public static class GameScene
{
	/// <summary>
	/// Build index under which Register hands Build to the host; Program.Start loads the scene by
	/// this same value, so the two always agree.
	/// </summary>
	public const int BuildIndex = 1;
	/// <summary>
	/// Screen y of the shop carousel. The canvas is centred at y 960, so the carousel's anchored y
	/// of 1160 - 960 = 200 puts it at 1160, where Program's drag and tap commands touch.
	/// </summary>
	public const float CarouselY = 1160f;

	/// <summary>
	/// Must run before SceneManager.LoadScene(BuildIndex), so that the host has a builder for that
	/// index.
	/// </summary>
	public static void Register() => Host.RegisterScene(BuildIndex, Build);

	/// <summary>
	/// The shared click sound. Press's listener reads this field when the button is pressed, not
	/// when it is built; Build sets it before it creates any button.
	/// </summary>
	static AudioComponent click;

	/// <summary>
	/// With worldPositionStays false, the new node keeps its identity local position and rotation
	/// under the parent.
	/// </summary>
	static GameObject Node(string name, Transform parent, params Type[] components)
	{
		var go = new GameObject(name, components);
		go.transform.SetParent(parent, false);
		return go;
	}

	/// <summary>
	/// A RectTransform node placed by anchored position, relative to its parent's anchor.
	/// </summary>
	static GameObject UI(string name, Transform parent, float x = 0f, float y = 0f)
	{
		var go = Node(name, parent, typeof(RectTransform));
		((RectTransform)go.transform).anchoredPosition = new Vector2(x, y);
		return go;
	}

	static Text Label(string name, Transform parent, string text, float y = 0f)
	{
		var label = UI(name, parent, 0f, y).AddComponent<Text>();
		label.text = text;
		return label;
	}

	/// <summary>
	/// Listeners run in the order they were added: the given action first, then the click sound.
	/// Callers that add more listeners later, such as the audio toggles, run after both.
	/// </summary>
	static Button Press(string name, Transform parent, UnityAction onClick, float y = 0f)
	{
		var go = UI(name, parent, 0f, y);
		go.AddComponent<Image>();
		var button = go.AddComponent<Button>();
		button.onClick.AddListener(onClick);
		button.onClick.AddListener(() => click.Execute());
		return button;
	}

	static CanvasGroup Group(GameObject go, float alpha = 1f)
	{
		var group = go.AddComponent<CanvasGroup>();
		group.alpha = alpha;
		return group;
	}

	/// <summary>
	/// Loads the clip from Resources/Sounds by name. likeSound sets mustBeMutedLikeSound, which the
	/// game uses for looping music that should follow the sound mute.
	/// </summary>
	static AudioComponent Audio(GameObject on, string clip, AudioComponent.AudioType type = AudioComponent.AudioType.Sound, bool loop = false, bool likeSound = false)
	{
		var audio = on.AddComponent<AudioComponent>();
		audio.audioType = type;
		audio.clip = Resources.Load<AudioClip>("Sounds/" + clip);
		audio.loop = loop;
		audio.mustBeMutedLikeSound = likeSound;
		return audio;
	}

	/// <summary>
	/// Popups start inactive with a fully opaque canvas group, and their own Hide is wired to Close
	/// buttons.
	/// </summary>
	static PopupAnimation Popup(string name, Transform parent)
	{
		var go = UI(name, parent);
		var popup = go.AddComponent<PopupAnimation>();
		popup.canvasGroup = Group(go);
		go.SetActive(false);
		return popup;
	}

	/// <summary>
	/// Every screen starts invisible (alpha 0), fades in and out over 0.3 s, and shares the one
	/// Fade group; music is optional.
	/// </summary>
	static T Screen<T>(string name, Transform canvas, CanvasGroup fade, AudioComponent music = null) where T : ScreenManager
	{
		var go = UI(name, canvas);
		var screen = go.AddComponent<T>();
		screen.screenCanvasGroup = Group(go, 0f);
		screen.showTime = 0.3f;
		screen.hideTime = 0.3f;
		screen.fadeOutAlphaGroup = fade;
		screen.screenMusic = music;
		return screen;
	}

	static T Prefab<T>(GameObject go) where T : Component
	{
		Host.MakePrefab(go);
		return go.GetComponent<T>();
	}

	/// <summary>
	/// The collider is 10 wide and 1 thick with its top at y 0, and reaches `behind` units before
	/// the origin. For the Start block (length 10, behind 4) the size is 14 with its centre at z 3,
	/// so it spans z -4 to 10. End sits at z = length, turned by yaw, which is where the next block
	/// continues.
	/// </summary>
	static Block MakeBlock(string name, Material material, float length, float yaw, float behind = 0f)
	{
		var go = new GameObject(name) { layer = Track.LAYER };
		var block = go.AddComponent<Block>();
		block.collider = go.AddComponent<BoxCollider>();
		block.collider.center = new Vector3(0f, -0.5f, (length - behind) / 2f);
		block.collider.size = new Vector3(10f, 1f, length + behind);
		go.AddComponent<MeshRenderer>().material = material;
		block.end = Node("End", go.transform).transform;
		block.end.localPosition = new Vector3(0f, 0f, length);
		block.end.localRotation = Quaternion.Euler(0f, yaw, 0f);
		return Prefab<Block>(go);
	}

	/// <summary>
	/// The tag is the name, so pickups are told apart by tag. The trigger sphere has radius 1.2.
	/// </summary>
	static GameObject Pickable(string tag)
	{
		var go = new GameObject(tag) { tag = tag };
		var trigger = go.AddComponent<SphereCollider>();
		trigger.isTrigger = true;
		trigger.radius = 1.2f;
		return Prefab<Transform>(go).gameObject;
	}

	/// <summary>
	/// A pivot on the player turned by yaw, holding an agent at the pivot origin and two poses: min
	/// is nearer and lower (3 up, 6 back, pitched 15°), max is farther and higher (5 up, 10 back,
	/// pitched 20°).
	/// </summary>
	static PlayerController.CameraRig Rig(string name, Transform player, float yaw)
	{
		var pivot = Node(name, player).transform;
		pivot.localRotation = Quaternion.Euler(0f, yaw, 0f);
		var rig = new PlayerController.CameraRig { agent = Node("Agent", pivot).transform, min = Node("Min", pivot).transform, max = Node("Max", pivot).transform };
		rig.min.localPosition = new Vector3(0f, 3f, -6f);
		rig.min.localRotation = Quaternion.Euler(15f, 0f, 0f);
		rig.max.localPosition = new Vector3(0f, 5f, -10f);
		rig.max.localRotation = Quaternion.Euler(20f, 0f, 0f);
		return rig;
	}

	static void Build()
	{
		// The MainCamera tag lets Camera.main find it, which Program.World relies on.
		var camera = new GameObject("Main Camera") { tag = "MainCamera" };
		camera.AddComponent<Camera>();

		// The canvas first: managers refer to its texts and buttons.
		var canvasGo = new GameObject("Canvas", typeof(RectTransform));
		canvasGo.AddComponent<Canvas>();
		// The reference resolution and the size are both 1080×1920. With the position at 540,960
		// the canvas covers screen coordinates 0..1080 by 0..1920, the space that the touch
		// commands use.
		canvasGo.AddComponent<CanvasScaler>().referenceResolution = new Vector2(1080f, 1920f);
		var canvasRt = (RectTransform)canvasGo.transform;
		canvasRt.sizeDelta = new Vector2(1080f, 1920f);
		canvasRt.position = new Vector3(540f, 960f, 0f);
		var canvas = canvasRt.transform;
		// Set before the first Press call, so every button's click listener has a sound to play.
		click = Audio(canvasGo, "Click");

		var levelController = new GameObject("LevelController").AddComponent<LevelController>();
		var money = new GameObject("MoneyManager").AddComponent<MoneyManager>();
		new GameObject("TimeInfo").AddComponent<TimeInfo>();
		new GameObject("TouchInput").AddComponent<TouchInput>();
		var playerGo = new GameObject("Player");
		var player = playerGo.AddComponent<PlayerController>();

		// These service components share one object, which is kept across scene loads.
		var services = new GameObject("Services");
		services.AddComponent<UniqueDontDestroyGameObject>();
		services.AddComponent<InAppController>();
		services.AddComponent<AdmobController>();
		services.AddComponent<RewardedAds>();
		services.AddComponent<AnalyticsManager>();

		// The fade starts transparent and neither takes input nor blocks raycasts, so it cannot
		// swallow clicks while idle.
		var fade = Group(UI("Fade", canvas), 0f);
		fade.interactable = fade.blocksRaycasts = false;

		// Main menu
		var menu = Screen<MainMenuScreen>("Main Menu", canvas, fade, Audio(canvasGo, "Menu Music", AudioComponent.AudioType.Music, true));
		var menuT = menu.transform;
		menu.blur = Group(UI("Blur", menuT));
		// Left empty here; LevelController and MoneyManager receive these texts further down and
		// fill them.
		var menuLevel = Label("Level", menuT, "", 700f);
		var menuCoins = Label("Coins", menuT, "", 800f);
		menu.tapText = Label("Tap To Play", menuT, "TAP TO PLAY", -300f);
		menu.moreGamesUrl = "https://example.com/more-games";
		menu.showOptionSound = Audio(menu.gameObject, "Option");
		menu.settingsPopup = Popup("Settings Popup", menuT);
		menu.noAdsPopup = Popup("No Ads Popup", menuT);
		// Still null when the lambdas below capture them. The lambdas read the locals only when
		// pressed, and by then both are assigned further down.
		ShopScreen shop = null;
		GameScreen game = null;
		Press("Play", menuT, () => game.Transfer(), -200f);
		menu.optionsButtons = new[]
		{
			Press("Shop", menuT, () => shop.Transfer(), -400f),
			Press("Settings", menuT, menu.OpenSettings, -500f),
			Press("More Games", menuT, menu.MoreGames, -600f),
			Press("Rate Us", menuT, menu.RateUs, -700f),
			Press("Restart", menuT, menu.TmpFullRestart, -800f),
		};
		// Starts disabled. It is handed to InAppSceneAgent as its no-ads button further down.
		var noAds = Press("No Ads", menuT, menu.OpenNoADS, -900f);
		noAds.interactable = false;

		var settings = menu.settingsPopup.transform;
		// One toggle for Music (y 200) and one for Sound (y 100). Press gets an empty action, and
		// the toggle's OnClick is added third, after the click sound.
		foreach (var type in new[] { AudioComponent.AudioType.Music, AudioComponent.AudioType.Sound })
		{
			var button = Press(type.ToString(), settings, () => { }, type == AudioComponent.AudioType.Music ? 200f : 100f);
			var toggle = button.gameObject.AddComponent<AudioSettingsButton>();
			toggle.audioType = type;
			toggle.targetImage = button.GetComponent<Image>();
			toggle.colorOff = Color.black;
			toggle.labelOn = Label("On", button.transform, "ON").gameObject;
			toggle.labelOff = Label("Off", button.transform, "OFF").gameObject;
			button.onClick.AddListener(toggle.OnClick);
		}
		Press("Restore Progress", settings, levelController.RestoreProgress);
		Press("Close", settings, menu.settingsPopup.Hide, -100f);
		Press("Buy", menu.noAdsPopup.transform, () => InAppController.Instance.BuyNoAds());
		Press("Close", menu.noAdsPopup.transform, menu.noAdsPopup.Hide, -100f);

		// Game
		game = Screen<GameScreen>("Game", canvas, fade);
		var gameT = game.transform;
		game.blur = Group(UI("Blur", gameT));
		var gameLevel = Label("Level", gameT, "", 850f);
		var raceCoins = Label("Race Coins", gameT, "", 750f);
		game.fuelImage = UI("Fuel", gameT, 0f, 650f).AddComponent<Image>();
		game.fingerHintAnimation = UI("Finger Hint", gameT, 0f, -500f).AddComponent<Animator>();
		game.countdownAnimation = UI("Countdown", gameT).AddComponent<Animator>();
		// The countdown runs 4 s. The beep thresholds and the go threshold are handed to
		// GameScreen as they are.
		game.countdownTimeTotal = 4f;
		game.countdownBeepSound = Audio(game.gameObject, "Beep");
		game.countdownBeepThresholds = new[] { 0.75f, 0.5f };
		game.countdownGoSound = Audio(game.gameObject, "Go");
		game.countdownGoThreshold = 0.25f;
		game.finishAnimation = UI("Finish", gameT).AddComponent<Animator>();
		game.finishTimeTotal = 2f;
		// A looping music track that follows the sound mute, like the engine.
		game.lastChanceSound = Audio(game.gameObject, "Last Chance", AudioComponent.AudioType.Music, true, true);
		game.missedChanceSound = Audio(game.gameObject, "Missed Chance");
		game.newLifeSound = Audio(game.gameObject, "New Life");
		Press("Pause", gameT, game.OpenPause, 900f);
		game.pausePopup = Popup("Pause Popup", gameT);
		Press("Resume", game.pausePopup.transform, () => game.HidePause(true));
		// Closes the pause popup with false, then goes to the menu.
		Press("Home", game.pausePopup.transform, () => { game.HidePause(false); menu.Transfer(); }, -100f);
		game.lastChancePopup = Popup("Last Chance Popup", gameT);
		var lastChance = game.lastChancePopup.transform;
		game.heartRect = (RectTransform)UI("Heart", lastChance, 0f, 200f).transform;
		game.heartRect.sizeDelta = new Vector2(200f, 200f);
		game.lastChanceCountdown = Label("Seconds", lastChance, "", 100f);
		Press("Revive", lastChance, game.AcceptLastChance);
		Press("Skip", lastChance, game.SkipLastChance, -100f);

		// Victory
		var victory = Screen<VictoryScreen>("Victory", canvas, fade, menu.screenMusic);
		var victoryT = victory.transform;
		victory.blur = Group(UI("Blur", victoryT));
		victory.winnerSound = Audio(victory.gameObject, "Winner");
		var complete = Label("Complete", victoryT, "", 700f);
		var victoryCoins = Label("Coins", victoryT, "", 800f);
		var victoryRaceCoins = Label("Race Coins", victoryT, "", 600f);
		// The event is created here, so finishing a race moves to the victory screen.
		game.OnFinish = new UnityEvent();
		game.OnFinish.AddListener(victory.Transfer);
		Press("Continue", victoryT, menu.Transfer, -200f);
		// Kept so that MoneyManager can receive it as its only free-money button.
		var freeCoins = Press("Free Coins", victoryT, money.GetFreeMoney, -500f);

		// Shop
		shop = Screen<ShopScreen>("Shop", canvas, fade, menu.screenMusic);
		var shopT = shop.transform;
		var shopCoins = Label("Coins", shopT, "", 800f);
		var manager = shop.gameObject.AddComponent<ShopManager>();
		// Anchored at CarouselY - 960 = 200 within the shop screen.
		var carousel = UI("Carousel", shopT, 0f, CarouselY - 960f).transform;
		manager.rouletteCenter = (RectTransform)UI("Roulette", carousel).transform;
		manager.touchRef = (RectTransform)UI("Touch Ref", carousel).transform;
		// Five slots under the roulette centre at x -600, -300, 0, 300 and 600, named Slot -2 to
		// Slot 2. The spacing equals xInterval below.
		var slots = new ShopManager.BufferElement[5];
		for (int i = 0; i < 5; i++)
		{
			var slot = UI("Slot " + (i - 2), manager.rouletteCenter, (i - 2) * 300f);
			slots[i] = new ShopManager.BufferElement { alphaGroup = Group(slot), rt = (RectTransform)slot.transform, rawImage = slot.AddComponent<RawImage>() };
		}
		(manager.eMinus2, manager.eMinus1, manager.eZero, manager.ePlus1, manager.ePlus2) = (slots[0], slots[1], slots[2], slots[3], slots[4]);
		var controls = UI("Controls", shopT);
		manager.playButton = Press("Play", controls.transform, () => { manager.ApplySelected(); game.Transfer(); }, -400f);
		Press("Back", controls.transform, menu.Transfer, -700f);
		// The coin buttons: a price to roll for, a price not reached yet, or nothing left to unlock.
		GameObject CoinButton(Transform parent, string note)
		{
			var go = parent == victoryT ? UI("Roll Price", parent, 0f, -300f) : Press("Roll", parent, manager.DoFreeRoll, -550f).gameObject;
			Label("Price", go.transform, "");
			if (note != null) Label("Note", go.transform, note);
			return go;
		}
		manager.enoughCoinsShopButtons = new[] { CoinButton(controls.transform, null), CoinButton(victoryT, null) };
		manager.notEnoughCoinsShopButtons = new[] { CoinButton(controls.transform, "NOT ENOUGH COINS"), CoinButton(victoryT, "NOT ENOUGH COINS") };
		manager.emptyCoinsShopButtons = new[] { Label("All Unlocked", controls.transform, "ALL UNLOCKED", -550f).gameObject };
		// Takes the Price text (child 0) of each coin element, in the order: enough in shop,
		// enough on victory, not enough in shop, not enough on victory.
		manager.coinsShopTexts = manager.enoughCoinsShopButtons.Concat(manager.notEnoughCoinsShopButtons).Select(b => b.transform.GetChild(0).GetComponent<Text>()).ToArray();
		// Runs the automatic free-roll check before the shop screen shows.
		Press("Shop", victoryT, () => { manager.TestAutoFreeRoll(); shop.Transfer(); }, -400f);
		var newItem = UI("New Item", shopT);
		Label("New Vehicle", newItem.transform, "NEW VEHICLE!", 500f);
		Press("Continue", newItem.transform, manager.ToNormalState, -400f);
		// The Normal state owns the controls' canvas group; the NewItem state owns the New Item
		// object.
		manager.stateExclusives = new System.Collections.Generic.List<ShopScreen.StateExclusiveSetup>
		{
			new ShopScreen.StateExclusiveSetup { state = ShopScreen.ScreenState.Normal, gameObjects = new GameObject[0], canvasGroups = new[] { Group(controls) } },
			new ShopScreen.StateExclusiveSetup { state = ShopScreen.ScreenState.NewItem, gameObjects = new[] { newItem }, canvasGroups = new CanvasGroup[0] },
		};
		manager.manualSwipeSound = Audio(shop.gameObject, "Swipe");
		manager.freeRollSound = Audio(shop.gameObject, "Free Roll");
		manager.cantBuySound = Audio(shop.gameObject, "Cant Buy");
		manager.successBuySound = Audio(shop.gameObject, "Success Buy");
		(manager.scaleDefault, manager.scaleSelected, manager.yDefault, manager.ySelected) = (1f, 1.4f, 0f, 40f);
		(manager.xInterval, manager.xClickRange) = (300f, 150f);
		(manager.inertiaBufferSize, manager.normalInertiaDecaySpeed, manager.minInertia) = (5, 120f, 2f);
		(manager.releaseFocusTime, manager.releaseFocusEase) = (0.3f, AnimationCurve.EaseInOut(0f, 0f, 1f, 1f));
		(manager.speedingTime, manager.maxSpeed, manager.freeRollingTime, manager.slowingTime, manager.lowSpeed, manager.inertiaTime) = (0.5f, 3000f, 1f, 1f, 600f, 0.3f);
		(manager.scaleEnhanced, manager.yEnhanced, manager.enhanceTime, manager.enhanceEase) = (1.8f, 100f, 0.5f, AnimationCurve.EaseInOut(0f, 0f, 1f, 1f));

		// Over the screens: the no-ads offer, the in-app agent, the error view and the toast.
		var offer = UI("Offer No Ads", canvas).AddComponent<PopupOfferNoAds>();
		offer.popup = Popup("Offer Popup", offer.transform);
		Press("Buy", offer.popup.transform, offer.Buy);
		Press("Close", offer.popup.transform, offer.Close, -100f);
		UI("In App Agent", canvas).AddComponent<InAppSceneAgent>().noAdsButtons = new[] { noAds.gameObject };
		// The error panel holds four labels for type, source, message and stack trace, and starts
		// hidden.
		var error = UI("Error View", canvas).AddComponent<ErrorView>();
		error.viewParent = UI("Error Panel", error.transform);
		error.errorType = Label("Type", error.viewParent.transform, "");
		error.errorSource = Label("Source", error.viewParent.transform, "");
		error.errorMessage = Label("Message", error.viewParent.transform, "");
		error.errorStackTrace = Label("Stack Trace", error.viewParent.transform, "");
		error.viewParent.SetActive(false);
		var toast = UI("Toast", canvas).AddComponent<CustomToast>();
		toast.canvasGroup = Group(toast.gameObject);
		toast.text = Label("Message", toast.transform, "");
		fade.transform.SetParent(canvas, false);

		// Coin totals appear on the menu, victory and shop screens; race coins appear on the game
		// and victory screens.
		money.currencyTexts = new[] { menuCoins, victoryCoins, shopCoins };
		money.levelCurrencyTexts = new[] { raceCoins, victoryRaceCoins };
		money.freeMoneyButtons = new[] { freeCoins.gameObject };

		// Sky: two planets, each with one globe of two parallax parts.
		var trackMaterial = Resources.Load<Material>("Materials/Track");
		var sky = new GameObject("Sky").AddComponent<Sky>();
		// Two planets, each a name and a fog colour. For "Red" the code makes a "Red Globe" with
		// Near (speed 2) and Far (speed 1) parallax parts that range over x -10 to 10, and loads
		// "Materials/Sky Red" and "Textures/Track Red 1" and "2". Each globe starts inactive.
		sky.planets = new[] { ("Red", new Color(0.6f, 0.2f, 0.1f)), ("Blue", new Color(0.1f, 0.2f, 0.6f)) }.Select(p =>
		{
			var globe = Node(p.Item1 + " Globe", sky.transform).AddComponent<SkyGlobe>();
			globe.skyCameraTr = camera.transform;
			foreach (var (part, speed) in new[] { ("Near", 2f), ("Far", 1f) })
			{
				var parallax = Node(part, globe.transform).AddComponent<ParallaxPart>();
				(parallax.speedMod, parallax.xMin, parallax.xMax) = (speed, -10f, 10f);
			}
			globe.gameObject.SetActive(false);
			return new Sky.PlanetSetup
			{
				skyboxMaterial = Resources.Load<Material>("Materials/Sky " + p.Item1),
				trackTexture = new Track.TextureSetup { material = trackMaterial, textures = new[] { Resources.Load<Texture>($"Textures/Track {p.Item1} 1"), Resources.Load<Texture>($"Textures/Track {p.Item1} 2") } },
				fogColor = p.Item2,
				globes = new[] { globe },
			};
		}).ToArray();

		// Levels: blocks on the track layer laid end to end, coins and fuel over them.
		var straight = MakeBlock("Straight", trackMaterial, 5f, 0f);
		var left = MakeBlock("Left Turn", trackMaterial, 5f, -10f);
		var right = MakeBlock("Right Turn", trackMaterial, 5f, 10f);
		var start = MakeBlock("Start", trackMaterial, 10f, 0f, 4f);
		var finish = MakeBlock("Finish", trackMaterial, 25f, 0f);
		var coin = Pickable("Coin");
		var fuel = Pickable("Fuel");
		// Each level prefab pairs a Track, which holds the coin and fuel prefabs, with a
		// TrackBuilder, which gets the start block, the given segments in order, and the finish
		// block.
		GameObject Level(string name, params Block[] segments)
		{
			var go = new GameObject(name);
			var track = go.AddComponent<Track>();
			(track.coinPrefab, track.fuelPrefab) = (coin, fuel);
			var builder = go.AddComponent<TrackBuilder>();
			(builder.startBlock, builder.segments, builder.finishBlock) = (start, segments, finish);
			return Prefab<Transform>(go).gameObject;
		}
		// Level 1 has 14 segments with three left and three right turns. Level 2 has 16 segments:
		// right turns +20°, left turns -40°, right turns +20°. In both levels the turn yaws sum to
		// 0°.
		levelController.levelPrefabs = new[]
		{
			Level("Level 1", straight, straight, straight, left, left, left, straight, straight, right, right, right, straight, straight, straight),
			Level("Level 2", straight, straight, right, right, straight, straight, left, left, left, left, straight, straight, right, right, straight, straight),
		};
		levelController.currentLevelTexts = new[] { menuLevel, gameLevel };
		levelController.levelCompleteText = complete;

		// Player: body variants, camera rigs, the body prefab and the explosion.
		var variants = Node("Body Variants", playerGo.transform).transform;
		// One empty child per unit in ItemsData, named after the unit.
		foreach (var unit in ItemsData.Instance.units) Node(unit.name, variants);
		player.playerBodyVariants = variants;
		player.playerBottomRefPoint = Node("Bottom", playerGo.transform).transform;
		player.playerBottomRefPoint.localPosition = new Vector3(0f, -0.5f, 0f);
		// The main rig faces straight on; the single alternative rig is turned 60°.
		player.cameraRig = Rig("Camera Pivot", playerGo.transform, 0f);
		player.altCameraRigs = new[] { Rig("Side Camera Pivot", playerGo.transform, 60f) };
		var body = new GameObject("Player Body");
		body.AddComponent<Rigidbody>();
		body.AddComponent<SphereCollider>();
		Node("Model", body.transform).AddComponent<Animator>();
		Node("Smoke", body.transform).tag = "Drift_Smoke";
		// Child 1 is Smoke, because Model was added first; the particle system depends on that
		// order.
		body.transform.GetChild(1).gameObject.AddComponent<ParticleSystem>();
		for (int i = 0; i < 4; i++)
		{
			var part = Node("Part " + (i + 1), body.transform);
			part.tag = "Body_Part";
			// x = i % 2 - 0.5 and z = i / 2 - 0.5 (integer division), so the four parts sit at the
			// corners (±0.5, 0.2, ±0.5). Their renderers and colliders start disabled.
			part.transform.localPosition = new Vector3(i % 2 - 0.5f, 0.2f, i / 2 - 0.5f);
			part.AddComponent<MeshRenderer>().enabled = false;
			var box = part.AddComponent<BoxCollider>();
			(box.enabled, box.size) = (false, Vector3.one * 0.3f);
		}
		// Deactivated before it becomes a prefab, so it starts inactive.
		body.SetActive(false);
		player.playerBodySetup = Prefab<Transform>(body).gameObject;
		var explosion = new GameObject("Explosion");
		explosion.AddComponent<ParticleSystem>();
		explosion.SetActive(false);
		player.explosion = Prefab<Transform>(explosion).gameObject;
		(player.animationDamping, player.finishInertia) = (5f, 0.95f);
		(player.noBrakesDrag, player.maxBrakesDrag, player.fullGripRadius, player.limitGripRadius) = (2f, 6f, 0.7f, 2f);
		(player.cameraRigDamping, player.rotationDamping) = (2f, 3f);
		// The engine loops as music but follows the sound mute.
		player.engineSound = Audio(playerGo, "Engine", AudioComponent.AudioType.Music, true, true);
		(player.minEnginePitch, player.maxEnginePitch, player.upEngineDamping, player.downEngineDamping) = (0.8f, 1.6f, 2f, 4f);
		player.coinPicked = Audio(playerGo, "Coin");
		player.fuelPicked = Audio(playerGo, "Fuel");
		player.explosionSound = Audio(playerGo, "Explosion");
	}
}
