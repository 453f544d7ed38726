/*
 * Lazily finds the scene's AdmobController and, on an ad event, shows an interstitial through the
 * ad network unless the no-ads product is owned.
 */
using UnityEngine;

using Services;

public class AdmobController : MonoBehaviour
{
	private static AdmobController m_instance;
	public static AdmobController Instance
	{
		get
		{
			if (m_instance == null)
				m_instance = FindObjectOfType<AdmobController>();
			return m_instance;
		}
	}

	public enum AdsEvent { Lose, Finish }

	public void ShowEvent(AdsEvent e)
	{
		if (!InAppController.Instance.IsPurchasedNoAds)
			AdNetwork.ShowInterstitial();
	}
}
