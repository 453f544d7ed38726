/*
 * Holds one clip with its volume, pitch, loop and mute settings and routes playback to the shared
 * AudioManager. Music goes through PlayMusic with all of these; Sound goes through PlaySound with
 * volume only. Stop stops this clip's music, or all sounds.
 */
using UnityEngine;

public class AudioComponent : MonoBehaviour
{
	public enum AudioType { Music, Sound }

	public AudioType audioType;
	public AudioClip clip;
	[Range(0f, 1f)] public float volume = 1f;
	public float pitch = 1f;
	public bool loop;
	/// <summary>
	/// Music that follows the sound mute instead of the music mute.
	/// </summary>
	public bool mustBeMutedLikeSound;

	public void Execute()
	{
		switch (audioType)
		{
			case AudioType.Music:
				AudioManager.Instance.PlayMusic(clip, volume, loop, pitch, mustBeMutedLikeSound);
				break;
			case AudioType.Sound:
				AudioManager.Instance.PlaySound(clip, volume);
				break;
		}
	}

	public void Stop()
	{
		switch (audioType)
		{
			case AudioType.Music:
				AudioManager.Instance.StopMusic(new[] { clip });
				break;
			case AudioType.Sound:
				AudioManager.Instance.StopSounds();
				break;
		}
	}
}
