/*
 * Plays looping or one-shot audio through a lazily found or auto-created manager that reuses
 * pooled music sources and one shared sound source. Mute flags are read once from PlayerPrefs and
 * written back on change. A per-clip cache keeps each clip's requested volume, so unmuting can
 * restore it after muting set sources to zero.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class AudioManager : MonoBehaviour
{
	private static AudioManager instance;
	public static AudioManager Instance
	{
		get
		{
			if (instance == null)
			{
				// Falls back to creating a new object only when none exists in the loaded scenes.
				instance = FindObjectOfType<AudioManager>();
			}

			if (instance == null)
			{
				GameObject go = new GameObject("Auto_AudioManager");
				instance = go.AddComponent<AudioManager>();
			}

			return instance;
		}
	}

	private List<AudioSource> musicSources = new List<AudioSource>();
	private AudioSource soundsSource;
	/// <summary>
	/// Holds the last clamped volume asked for each clip, before muting, so the mute setters can
	/// restore it; an uncached clip restores to 0.
	/// </summary>
	private Dictionary<AudioClip, float> volumeCache = new Dictionary<AudioClip, float>();

	/// <summary>
	/// Null until first read; the getter then loads it, defaulting to false when the key was never
	/// saved.
	/// </summary>
	private bool? _muteSounds;

	public bool MuteSounds
	{
		get
		{
			if (!_muteSounds.HasValue)
				_muteSounds = PlayerPrefsUtility.Get<bool>("Mute_Sounds");

			return _muteSounds.Value;
		}
		set
		{
			if (value)
			{
				StopSounds();
				// Music sources flagged with bypassListenerEffects were started with
				// mustBeMutedLikeSound, so they follow the sound mute instead of the music mute.
				musicSources.Where(s => s.bypassListenerEffects).ToList().ForEach(s => s.volume = 0f);
			}
			else
			{
				musicSources.Where(s => s.bypassListenerEffects).ToList().ForEach(s => s.volume = volumeCache.ContainsKey(s.clip) ? volumeCache[s.clip] : 0f);
			}
			PlayerPrefsUtility.Set<bool>("Mute_Sounds", value);
			_muteSounds = value;
		}
	}

	private bool? _muteMusic;

	public bool MuteMusic
	{
		get
		{
			if (!_muteMusic.HasValue)
				_muteMusic = PlayerPrefsUtility.Get<bool>("Mute_Music");

			return _muteMusic.Value;
		}
		set
		{
			if (value)
			{
				// Only sources without the flag are ordinary music; flagged ones are left to
				// MuteSounds.
				musicSources.Where(s => !s.bypassListenerEffects).ToList().ForEach(s => s.volume = 0f);
			}
			else
			{
				musicSources.Where(s => !s.bypassListenerEffects).ToList().ForEach(s => s.volume = volumeCache.ContainsKey(s.clip) ? volumeCache[s.clip] : 0f);
			}
			PlayerPrefsUtility.Set<bool>("Mute_Music", value);
			_muteMusic = value;
		}
	}

	private void Awake()
	{
		gameObject.DontDestroyOnLoad(isMakeRootObject: true);
	}

	private AudioSource NewAudioSource(AudioComponent.AudioType type)
	{
		// Sources are parented under the manager so they persist with it across scene loads;
		// spatialBlend 0 makes them play fully 2D.
		AudioSource source = new GameObject("Auto_AudioSource").AddComponent<AudioSource>();

		source.spatialBlend = 0f;
		source.transform.SetParent(transform);

		switch (type)
		{
			case AudioComponent.AudioType.Music:
				{
					// Music sources join the pool and are never removed; a Sound source replaces
					// the single shared one.
					musicSources.Add(source);
					return source;
				}
			case AudioComponent.AudioType.Sound:
				{
					soundsSource = source;
					return source;
				}
		}

		return null;
	}

	private void AddToCache(AudioClip clip, float volume01)
	{
		if (volumeCache.ContainsKey(clip))
		{
			volumeCache[clip] = volume01;
			return;
		}

		volumeCache.Add(clip, volume01);
	}

	public void StopMusic(AudioClip[] clips)
	{
		foreach (AudioSource source in musicSources)
		{
			if (source.isPlaying && clips.Contains(source.clip))
			{
				source.Stop();
			}
		}
	}

	public void StopAllMusic(params AudioClip[] exceptClips)
	{
		foreach (AudioSource source in musicSources)
		{
			if (source.isPlaying == true && exceptClips.Contains(source.clip) == false)
			{
				source.Stop();
			}
		}
	}

	public void StopSounds()
	{
		if (soundsSource != null)
		{
			soundsSource.Stop();
		}
	}

	public void PlayMusic(AudioClip clip, float volume01, bool isLoop, float pitch, bool mustBeMutedLikeSound)
	{
		volume01 = Mathf.Clamp01(volume01);
		// The cache keeps the unmuted volume. For example, a request of 1.4 is clamped and cached
		// as 1, then plays at 0 while MuteMusic is on, and unmuting restores 1.
		AddToCache(clip, volume01);

		if ((!mustBeMutedLikeSound && MuteMusic) || (mustBeMutedLikeSound && MuteSounds))
			volume01 = 0f;

		// A source already holding this clip is reused, so calling again only updates its settings
		// and restarts it if stopped.
		AudioSource source = musicSources.FirstOrDefault(s => s.clip == clip);

		if (source != null)
		{
			source.volume = Mathf.Clamp01(volume01);
			source.bypassListenerEffects = mustBeMutedLikeSound;
			source.loop = isLoop;
			source.pitch = pitch;

			if (source.isPlaying == false)
			{
				source.Play();
			}
		}
		else
		{
			// Otherwise an idle source is recycled, and a new one is created only when every
			// pooled source is playing.
			AudioSource freeSource = musicSources.FirstOrDefault(s => s.isPlaying == false);
			if (freeSource == null)
			{
				freeSource = NewAudioSource(AudioComponent.AudioType.Music);
			}

			freeSource.clip = clip;
			freeSource.volume = Mathf.Clamp01(volume01);
			freeSource.bypassListenerEffects = mustBeMutedLikeSound;
			freeSource.loop = isLoop;
			freeSource.pitch = pitch;

			freeSource.Play();
		}
	}

	public void PlaySound(AudioClip clip, float volume01)
	{
		if (clip == null)
			return;

		if (MuteSounds)
			volume01 = 0f;

		var source = soundsSource;

		if (source == null)
		{
			source = NewAudioSource(AudioComponent.AudioType.Sound);
		}

		// PlayOneShot lets several sounds overlap on the one source, and StopSounds stops them all
		// at once.
		source.PlayOneShot(clip, Mathf.Clamp01(volume01));
	}
}
