using System;
using UnityEngine;

using Services;

public class RewardedAds : MonoBehaviour
{
	private static RewardedAds m_instance;
	public static RewardedAds Instance
	{
		get
		{
			if (m_instance == null)
				m_instance = FindObjectOfType<RewardedAds>();
			return m_instance;
		}
	}

	public enum AdsCase { ExtraLife, FreeMoney }

	/// <summary>
	/// onReward only when the video was watched to the end, then onClose in any case. Unless
	/// ignoreDailyLimit, no video is shown past the daily limit and a watched one counts toward it.
	/// </summary>
	public void DirectCall(AdsCase adsCase, Action onClose, Action onReward, bool ignoreDailyLimit)
	{
		if (!ignoreDailyLimit && !TimeInfo.CanShowAnotherRewardedVideo)
		{
			onClose?.Invoke();
			return;
		}

		Debug.Log("RewardedAds: " + adsCase);
		AdNetwork.ShowRewardedVideo(watched =>
		{
			if (watched)
			{
				if (!ignoreDailyLimit)
					TimeInfo.RewardedVideoShown();
				onReward?.Invoke();
			}
			onClose?.Invoke();
		});
	}
}
