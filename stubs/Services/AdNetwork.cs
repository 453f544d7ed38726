// A plain stand-in of the ad network: nothing is shown, each ad is logged and a rewarded video is always watched to the end.
using System;

namespace Services
{
	public static class AdNetwork
	{
		public static void ShowInterstitial()
		{
			UnityEngine.Debug.Log("AdNetwork: interstitial shown");
		}

		public static void ShowRewardedVideo(Action<bool> onClosed)
		{
			UnityEngine.Debug.Log("AdNetwork: rewarded video shown");
			onClosed?.Invoke(true);
		}
	}
}
