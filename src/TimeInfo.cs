/*
 * Limits rewarded videos to maxFreeMoneyOffersPerDay within a rolling 24 hours. Each show fills a
 * numbered slot whose UTC time is saved in PlayerPrefs as a French-culture string. The first
 * access to Instance loads slots younger than 24 hours, and each check prunes older slots before
 * counting.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
public class TimeInfo : MonoBehaviour
{
	private static TimeInfo m_instance;
	public int maxFreeMoneyOffersPerDay = 10;
	private string rewardedVideoPrefsKeyPrefix = "Reward_Time_";
	private DateTime startupTime;
	private CultureInfo provider = new CultureInfo("fr-FR");
	private Dictionary<int, DateTime> rewardedVideoTimes;
	private static TimeInfo Instance
	{
		get
		{
			if (m_instance == null)
			{
				m_instance = FindObjectOfType<TimeInfo>();
				m_instance.Init();
			}
			return m_instance;
		}
	}
	public static void RewardedVideoShown()
	{
		Instance.NoticeRewardedVideoShow();
	}
	public static bool CanShowAnotherRewardedVideo
	{
		get
		{
			Instance.UpdateRewardedVideoTimes();
			return Instance.rewardedVideoTimes.Count < Instance.maxFreeMoneyOffersPerDay;
		}
	}
	private void Init()
	{
		startupTime = DateTime.UtcNow;
		rewardedVideoTimes = new Dictionary<int, DateTime>(maxFreeMoneyOffersPerDay);
		for (int i = 0; i < maxFreeMoneyOffersPerDay; i++)
		{
			string key = rewardedVideoPrefsKeyPrefix + i;
			if (PlayerPrefs.HasKey(key))
			{
				DateTime showTime = DateTime.Parse(PlayerPrefs.GetString(key), provider);
				if ((startupTime - showTime).TotalHours < 24.0)
				{
					rewardedVideoTimes.Add(i, showTime);
				}
			}
		}
	}
	private void UpdateRewardedVideoTimes(DateTime? refNow = null)
	{
		DateTime now = refNow ?? DateTime.UtcNow;
		// Keys are copied first so entries can be removed while iterating.
		foreach (int slot in new List<int>(rewardedVideoTimes.Keys))
		{
			if ((now - rewardedVideoTimes[slot]).TotalHours > 24.0)
			{
				rewardedVideoTimes.Remove(slot);
			}
		}
		Debug.Log("TimeInfo: " + rewardedVideoTimes.Count + " free-money-videos shown in 24h");
	}
	private void NoticeRewardedVideoShow()
	{
		DateTime now = DateTime.UtcNow;
		UpdateRewardedVideoTimes(now);
		// The lowest free slot takes the new time, overwriting that slot's old saved value; when
		// every slot is taken, nothing is recorded.
		for (int i = 0; i < maxFreeMoneyOffersPerDay; i++)
		{
			if (!rewardedVideoTimes.ContainsKey(i))
			{
				rewardedVideoTimes.Add(i, now);
				PlayerPrefs.SetString(rewardedVideoPrefsKeyPrefix + i, now.ToString(provider));
				break;
			}
		}
	}
}
