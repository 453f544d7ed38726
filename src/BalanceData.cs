/*
 * Holds balance numbers, such as coin rewards and shop prices, in an asset loaded once from
 * Resources and cached statically.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "BalanceData.asset", menuName = "Scriptables/BalanceData")]
public class BalanceData : ScriptableObject
{
	private static BalanceData m_instance;
	public static BalanceData Instance
	{
		get
		{
			if (m_instance == null)
			{
				// Stays null if no asset exists at this Resources path.
				m_instance = Resources.Load<BalanceData>("Data/BalanceData");
			}

			return m_instance;
		}
	}

	[Header("Basic Coin Values")]
	public int coinsForRewardedVideo;
	public int coinsForNoAdsExtra;

	[Header("Shop Prices")]
	public int[] shopPrices;
	public int shopPriceLimit;
}
