// Stand-in of the Unity engine (plain, for running the game without Unity): audio sources, camera, render settings, animator, particles, renderers, curves, and a phone that answers the vibrator's calls.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1f;
		public float pitch = 1f;
		public float spatialBlend;
		public bool loop;
		public bool bypassListenerEffects;
		bool playing;
		float startedAt;

		public bool isPlaying => playing && (loop || (clip != null && Time.unscaledTime - startedAt < clip.length));
		public void Play()
		{
			playing = true;
			startedAt = Time.unscaledTime;
		}
		public void Stop() { playing = false; }
		public void PlayOneShot(AudioClip clip, float volumeScale = 1f) => Host.Sounds.Add((clip, volume * volumeScale));
	}

	public class Camera : Behaviour
	{
		public float farClipPlane = 1000f;
		public static Camera main => GameObject.FindGameObjectsWithTag("MainCamera").Select(g => g.GetComponent<Camera>()).FirstOrDefault(c => c != null);
	}

	public static class RenderSettings
	{
		public static Material skybox;
		public static Color fogColor;
		public static float fogStartDistance;
		public static float fogEndDistance;
	}

	public class Animator : Behaviour
	{
		public float speed = 1f;
		internal readonly Dictionary<string, float> floats = new Dictionary<string, float>();
		public void SetFloat(string name, float value) { floats[name] = value; }
		public float GetFloat(string name) => floats.TryGetValue(name, out var v) ? v : 0f;
	}

	public class ParticleSystem : Component
	{
		[SerializeField] MinMaxCurve m_Rate;
		[SerializeField] int m_MaxParticles = 1000;

		public struct MinMaxCurve
		{
			public float constant;
			public MinMaxCurve(float constant) { this.constant = constant; }
			public static implicit operator MinMaxCurve(float constant) => new MinMaxCurve(constant);
		}

		public struct EmissionModule
		{
			internal ParticleSystem system;
			public MinMaxCurve rateOverTime { get => system.m_Rate; set => system.m_Rate = value; }
		}

		public struct MainModule
		{
			internal ParticleSystem system;
			public int maxParticles { get => system.m_MaxParticles; set => system.m_MaxParticles = value; }
		}

		public EmissionModule emission => new EmissionModule { system = this };
		public MainModule main => new MainModule { system = this };
	}

	public class Renderer : Component
	{
		public bool enabled = true;
		public Material material;
	}

	public class MeshRenderer : Renderer { }

	[Serializable]
	public struct Keyframe
	{
		public float time, value, inTangent, outTangent;
		public Keyframe(float time, float value, float inTangent = 0f, float outTangent = 0f)
		{
			this.time = time;
			this.value = value;
			this.inTangent = inTangent;
			this.outTangent = outTangent;
		}
	}

	[Serializable]
	public class AnimationCurve
	{
		public Keyframe[] keys;
		public AnimationCurve(params Keyframe[] keys) { this.keys = keys; }

		public static AnimationCurve EaseInOut(float t0, float v0, float t1, float v1) => new AnimationCurve(new Keyframe(t0, v0), new Keyframe(t1, v1));

		// Hermite between the keys, as Unity evaluates a curve; clamped outside them.
		public float Evaluate(float time)
		{
			if (keys == null || keys.Length == 0) return 0f;
			if (time <= keys[0].time) return keys[0].value;
			for (int i = 1; i < keys.Length; i++)
			{
				if (time > keys[i].time) continue;
				Keyframe a = keys[i - 1], b = keys[i];
				float dt = b.time - a.time, s = (time - a.time) / dt, s2 = s * s, s3 = s2 * s;
				return (2f * s3 - 3f * s2 + 1f) * a.value + (s3 - 2f * s2 + s) * dt * a.outTangent + (-2f * s3 + 3f * s2) * b.value + (s3 - s2) * dt * b.inTangent;
			}
			return keys[keys.Length - 1].value;
		}
	}

	// A phone with a vibrator: the Android classes answer VibrationUtility's calls, logging each vibration.
	public class AndroidJavaObject
	{
		readonly string className;
		public AndroidJavaObject(string className, params object[] args) { this.className = className; }

		Exception Unknown(string member) => new InvalidOperationException($"java.lang.NoSuchMethodError: {className}.{member}");

		public T GetStatic<T>(string fieldName) =>
			className == "com.unity3d.player.UnityPlayer" && fieldName == "currentActivity" ? (T)(object)new AndroidJavaObject("android.app.Activity") : throw Unknown(fieldName);

		public T Call<T>(string methodName, params object[] args)
		{
			if (className == "android.app.Activity" && methodName == "getSystemService" && args.Length == 1 && (string)args[0] == "vibrator")
				return (T)(object)new AndroidJavaObject("android.os.Vibrator");
			if (className == "android.os.Vibrator" && methodName == "hasVibrator")
				return (T)(object)true;
			throw Unknown(methodName);
		}

		public void Call(string methodName, params object[] args)
		{
			if (className != "android.os.Vibrator") throw Unknown(methodName);
			if (methodName == "vibrate" && args.Length == 1 && args[0] is long ms) Debug.Log($"Phone: vibrate {ms} ms");
			else if (methodName == "vibrate" && args.Length == 2 && args[0] is long[] pattern) Debug.Log($"Phone: vibrate pattern {string.Join(",", pattern)} repeat {args[1]}");
			else if (methodName == "cancel") Debug.Log("Phone: vibration cancelled");
			else throw Unknown(methodName);
		}
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(className) { }
	}

	public static class Handheld
	{
		public static void Vibrate() => Debug.Log("Phone: vibrate");
	}
}
