/*
 * Drives a toggle button for the music or sound mute setting. OnClick flips the AudioManager flag
 * and then redraws, and OnEnable redraws so the view matches changes made elsewhere while it was
 * hidden.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Button))]
public class AudioSettingsButton : MonoBehaviour
{
	public Color colorOff = Color.white;
	public Color colorOn = Color.white;
	public AudioComponent.AudioType audioType;
	public Image targetImage;
	public Sprite spriteOff;
	public Sprite spriteOn;
	public GameObject labelOff;
	public GameObject labelOn;

	private bool _status;
	/// <summary>
	/// True means audio is on, that is not muted; setting it swaps color, sprite and labels
	/// together.
	/// </summary>
	private bool Status
	{
		get { return _status; }
		set
		{
			targetImage.color = value ? colorOn : colorOff;

			// The sprite is swapped only when both sprites are assigned, so a single sprite set in
			// the inspector stays untouched.
			if (spriteOn && spriteOff)
			{
				targetImage.sprite = value ? spriteOn : spriteOff;
			}

			if (labelOn)
				labelOn.SetActive(value);

			if (labelOff)
				labelOff.SetActive(!value);

			_status = value;
		}
	}

	private void SyncView()
	{
		switch (audioType)
		{
			case AudioComponent.AudioType.Music:
				Status = !AudioManager.Instance.MuteMusic;
				break;
			case AudioComponent.AudioType.Sound:
				Status = !AudioManager.Instance.MuteSounds;
				break;
		}
	}

	private void OnEnable()
	{
		SyncView();
	}

	public void OnClick()
	{
		switch (audioType)
		{
			case AudioComponent.AudioType.Music:
				AudioManager.Instance.MuteMusic = !AudioManager.Instance.MuteMusic;
				break;
			case AudioComponent.AudioType.Sound:
				AudioManager.Instance.MuteSounds = !AudioManager.Instance.MuteSounds;
				break;
		}

		// Redraws from the manager's stored value rather than the local flag, so the view reflects
		// what was actually saved.
		SyncView();
	}
}
