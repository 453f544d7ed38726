// The host's part: starts the game's scene, runs the player loop and turns typed lines into a player's input.
using System;
using System.Globalization;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;

public static class Program
{
	public static void Main()
	{
		Start();
		Console.WriteLine("Commands: click NAME, touch X Y, release, drag X1 X2, tap X, back, wait SECONDS, show, quit");
		string line;
		// Reads commands until end of input or a line that is exactly "quit" after trimming.
		while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
			Console.Write(Run(line));
		Host.Quit();
	}

	/// <summary>Loads the game's scene and runs its first frame, as Unity does at start.</summary>
	public static void Start()
	{
		// Resets the count of sounds already reported, so the first show lists every sound since
		// start.
		heard = 0;
		GameScene.Register();
		SceneManager.LoadScene(GameScene.BuildIndex);
		Host.Frame();
	}

	/// <summary>
	/// Invariant culture, so "0.5" parses the same on any locale. Text that is not a number throws.
	/// </summary>
	static float F(string s) => float.Parse(s, CultureInfo.InvariantCulture);

	/// <summary>Runs one command and at least one frame; returns what it prints.</summary>
	public static string Run(string line)
	{
		// At most two parts: the command and the rest. The rest keeps its inner spaces, so "click
		// Free Coins" names a button with a space in it.
		var words = line.Trim().Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
		if (words.Length == 0) return "";
		var arg = words.Length > 1 ? words[1] : "";
		var args = arg.Split(' ', StringSplitOptions.RemoveEmptyEntries);
		string output = "";
		switch (words[0])
		{
			case "click":
				output = Host.Click(arg) ? "" : $"no button \"{arg}\" to press\n";
				Host.Frame();
				break;
			case "touch":
				Host.Touch(F(args[0]), F(args[1]));
				Host.Frame();
				break;
			case "release":
				Host.Release();
				Host.Frame();
				break;
			case "drag":
				// Touches at the start x, begins the drag, then moves in six equal steps with a
				// frame each. For "drag 300 900" the touches are at x 400, 500 and so on up to
				// 900. Then it ends the drag and releases.
				if (!Carousel(out var shop)) return "no carousel to drag\n";
				float from = F(args[0]), to = F(args[1]);
				var data = new BaseEventData();
				Host.Touch(from, GameScene.CarouselY);
				Host.Frame();
				shop.ResolveBeginDrag(data);
				for (int i = 1; i <= 6; i++)
				{
					Host.Touch(from + (to - from) * i / 6f, GameScene.CarouselY);
					Host.Frame();
					shop.ResolveDrag(data);
				}
				shop.ResolveEndDrag(data);
				Host.Release();
				Host.Frame();
				break;
			case "tap":
				if (!Carousel(out shop)) return "no carousel to tap\n";
				Host.Touch(F(args[0]), GameScene.CarouselY);
				Host.Frame();
				shop.ResolveClick(new BaseEventData());
				Host.Release();
				Host.Frame();
				break;
			case "back":
				Host.PressEscape();
				Host.Frame();
				break;
			case "wait":
				// Runs at least one 60th of a second, so "wait 0" still advances.
				Host.Run(Math.Max(F(arg), 1f / 60f));
				break;
			case "show":
				Host.Frame();
				output = Host.Screen() + Status() + World();
				break;
			default:
				return $"unknown command \"{words[0]}\"\n";
		}
		return output;
	}

	/// <summary>
	/// Counts only while the shop's CanvasGroup is interactable, that is, while the shop screen
	/// takes input.
	/// </summary>
	static bool Carousel(out ShopManager shop)
	{
		shop = ShopManager.Instance;
		return shop != null && shop.GetComponent<CanvasGroup>().interactable;
	}

	// What the player sees of the world: the car on the track.
	static string Status()
	{
		var body = GameObject.Find("Player Body Instance");
		if (body == null || !PlayerController.Instance.enabled) return "";
		var position = body.transform.position;
		int index = 0, nearest = 0;
		float best = float.MaxValue;
		// Only children with a Block are counted and indexed. ClosestPoint returns the position
		// itself inside the collider, so a car inside a block is at 0 m.
		foreach (Transform child in Track.Instance.transform)
		{
			var block = child.GetComponent<Block>();
			if (block == null) continue;
			float distance = Vector3.Distance(block.collider.ClosestPoint(position), position);
			if (distance < best) (best, nearest) = (distance, index);
			index++;
		}
		return $"car: block {nearest} of {index}, {best:0.0} m over it, speed {body.GetComponent<Rigidbody>().velocity.magnitude:0.0} m/s\n";
	}

	static int heard;

	// What the player sees of the camera and the sky, and hears: the music and loops playing, and the sounds played since the last show.
	static string World()
	{
		var camera = Camera.main.transform;
		var sb = new StringBuilder().AppendLine($"camera: at {camera.position}, yaw {camera.eulerAngles.y:0.0}");
		var planet = Sky.PlanetSetup.Current;
		if (planet != null)
		{
			// Takes the first active globe of the current planet.
			var globe = planet.globes.First(g => g.gameObject.activeSelf).transform;
			sb.Append($"sky: {RenderSettings.skybox.name}, fog {RenderSettings.fogColor} from {RenderSettings.fogStartDistance:0} to {RenderSettings.fogEndDistance:0} m, ")
				.AppendLine($"track {planet.trackTexture.material.mainTexture.name}, globe {globe.name}" + string.Concat(globe.Cast<Transform>().Select(t => $", {t.name} at x {t.localPosition.x:0.00}")));
		}
		var playing = UnityEngine.Object.FindObjectsOfType<AudioSource>().Where(s => s.isPlaying).Select(s => $"{s.clip.name} volume {s.volume:0.00} pitch {s.pitch:0.00}").ToList();
		// Sounds since the last show are grouped by clip and volume; three coin pickups at 1.00
		// print as "Coin volume 1.00 x3".
		var played = Host.Sounds.Skip(heard).GroupBy(s => (s.clip.name, s.volume)).Select(g => $"{g.Key.name} volume {g.Key.volume:0.00}" + (g.Count() > 1 ? $" x{g.Count()}" : "")).ToList();
		heard = Host.Sounds.Count;
		if (playing.Count > 0) sb.AppendLine("playing: " + string.Join(", ", playing));
		if (played.Count > 0) sb.AppendLine("played: " + string.Join(", ", played));
		return sb.ToString();
	}
}
