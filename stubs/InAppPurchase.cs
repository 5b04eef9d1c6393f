// Stand-in for the app store's in-app billing: logs the purchase screen the store would show and
// answers unpaid, 0 coins bought. Nothing here pays.
using System;
using UnityEngine;

public static class InAppPurchase
{
	// The store's answer, in coins bought.
	internal static Func<string, int> answer = product => 0;

	public static void showPurchase (string product, Action<int> onPurchased)
	{
		int bought = answer (product);
		Debug.Log ("InAppPurchase: the store shows its purchase screen for " + product + "; " + bought + " bought" + (bought == 0 ? " (unpaid)" : ""));
		onPurchased (bought);
	}
}
