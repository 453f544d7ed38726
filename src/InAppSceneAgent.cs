/*
 * Shows or hides every no-ads button: they appear only once InAppController is initialized and
 * no-ads is not yet bought, and each button shown is handed to ShowNoAdsButtonAction.
 */
using System;
using UnityEngine;

public class InAppSceneAgent : MonoBehaviour
{
	private static InAppSceneAgent m_instance;
	public static InAppSceneAgent Instance
	{
		get
		{
			if (m_instance == null)
				m_instance = FindObjectOfType<InAppSceneAgent>();
			return m_instance;
		}
	}

	public GameObject[] noAdsButtons;

	public Action<GameObject> ShowNoAdsButtonAction;

	public void UpdateElements()
	{
		bool show = InAppController.Instance.IsInitialized && !InAppController.Instance.IsPurchasedNoAds;
		foreach (var button in noAdsButtons)
		{
			button.SetActive(show);
			if (show)
				ShowNoAdsButtonAction?.Invoke(button);
		}
	}
}
