// A plain stand-in of the app store: every purchase answers unpaid; only a test's own Grant makes a product owned.
using System;
using System.Collections.Generic;

namespace Services
{
	public static class AppStore
	{
		private static readonly HashSet<string> owned = new HashSet<string>();

		public static event Action<string> Purchased;

		public static bool IsInitialized { get; private set; }

		public static void Initialize()
		{
			IsInitialized = true;
		}

		public static bool Owns(string productId)
		{
			return productId != null && owned.Contains(productId);
		}

		public static void Purchase(string productId, Action<bool> onResult)
		{
			UnityEngine.Debug.Log("AppStore: purchase of " + productId + " not paid");
			onResult?.Invoke(false);
		}

		/// <summary>
		/// For tests only: confirms a purchase as the store would.
		/// </summary>
		public static void Grant(string productId)
		{
			owned.Add(productId);
			Purchased?.Invoke(productId);
		}

		public static void Reset()
		{
			owned.Clear();
			IsInitialized = false;
		}
	}
}
