using UnityEngine;

using Services;

public class InAppController : MonoBehaviour
{
	private static InAppController m_instance;
	public static InAppController Instance
	{
		get
		{
			if (m_instance == null)
				m_instance = FindObjectOfType<InAppController>();
			return m_instance;
		}
	}

	public string noAdsProductId = "no_ads";

	public bool IsInitialized { get { return AppStore.IsInitialized; } }
	/// <summary>
	/// Asked of the store every time; nothing is cached.
	/// </summary>
	public bool IsPurchasedNoAds { get { return AppStore.Owns(noAdsProductId); } }

	void Start()
	{
		AppStore.Purchased += OnStorePurchased;
		AppStore.Initialize();
	}

	void OnDestroy()
	{
		AppStore.Purchased -= OnStorePurchased;
	}

	public void BuyNoAds()
	{
		AppStore.Purchase(noAdsProductId, paid =>
		{
			if (paid)
				OnNoAdsPaid();
		});
	}

	/// <summary>
	/// The store's confirmation of a purchase, paid like a paid answer to BuyNoAds.
	/// </summary>
	void OnStorePurchased(string productId)
	{
		if (productId == noAdsProductId)
			OnNoAdsPaid();
	}

	void OnNoAdsPaid()
	{
		MoneyManager.Instance.RegisterChange(BalanceData.Instance.coinsForNoAdsExtra);
		InAppSceneAgent.Instance.UpdateElements();
	}
}
