/*
 * Keeps the coin balance in PlayerPrefsUtility storage and a per-level tally in memory, and writes
 * both into their UI texts after every change. RegisterChange moves both by the same delta, while
 * ResetLevelCurrency zeroes only the tally. GetFreeMoney plays a rewarded video within the daily
 * limit. On a full watch it credits BalanceData's coin amount and refreshes the shop's coin
 * buttons, and in every case it then refreshes the free-money buttons.
 */
using UnityEngine;
using UnityEngine.UI;

public class MoneyManager : MonoBehaviour
{
	private static MoneyManager m_instance;
	public static MoneyManager Instance
	{
		get
		{
			if (m_instance == null)
				m_instance = FindObjectOfType<MoneyManager>();
			return m_instance;
		}
	}

	public Text[] currencyTexts;
	public Text[] levelCurrencyTexts;
	public GameObject[] freeMoneyButtons;

	private const string CURRENCY_KEY = "Currency";

	private int levelCurrency;

	public int Currency
	{
		// Read from storage on each access, with 0 when nothing is saved, so the balance has no
		// in-memory copy.
		get { return PlayerPrefsUtility.Get(CURRENCY_KEY, 0); }
		private set { PlayerPrefsUtility.Set(CURRENCY_KEY, value); }
	}

	void Start()
	{
		UpdateTexts();
	}

	public void RegisterChange(int delta)
	{
		Currency += delta;
		levelCurrency += delta;
		UpdateTexts();
	}

	public void ResetLevelCurrency()
	{
		levelCurrency = 0;
		UpdateTexts();
	}

	public void UpdateFreeMoneyButtons()
	{
		bool canShow = TimeInfo.CanShowAnotherRewardedVideo;
		foreach (var button in freeMoneyButtons)
			button.SetActive(canShow);
	}

	public void GetFreeMoney()
	{
		RewardedAds.Instance.DirectCall(RewardedAds.AdsCase.FreeMoney, UpdateFreeMoneyButtons,
			() => { RegisterChange(BalanceData.Instance.coinsForRewardedVideo); ShopManager.Instance.DefineCoinsButtons(); }, false);
	}

	void UpdateTexts()
	{
		SetTexts(currencyTexts, Currency);
		SetTexts(levelCurrencyTexts, levelCurrency);
	}

	static void SetTexts(Text[] texts, int value)
	{
		foreach (var text in texts)
			text.text = value.ToString();
	}
}
