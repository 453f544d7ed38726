/*
 * Opens and closes the no-ads offer through PopupAnimation. Buy hides it only if no-ads reads as
 * bought once BuyNoAds returns. IsActive stays true through a hide's fade, because deactivation
 * waits for the fade to end.
 */
using UnityEngine;

public class PopupOfferNoAds : MonoBehaviour
{
	private static PopupOfferNoAds m_instance;
	public static PopupOfferNoAds Instance
	{
		get
		{
			if (m_instance == null)
				m_instance = FindObjectOfType<PopupOfferNoAds>();
			return m_instance;
		}
	}

	public PopupAnimation popup;

	public bool IsActive { get { return popup.gameObject.activeSelf; } }

	public void Show()
	{
		popup.Show();
	}

	public void Buy()
	{
		InAppController.Instance.BuyNoAds();
		// An unpaid purchase leaves the offer open.
		if (InAppController.Instance.IsPurchasedNoAds)
			popup.Hide();
	}

	public void Close()
	{
		popup.Hide();
	}
}
