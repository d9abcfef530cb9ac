// Stands in for the SmartIAP billing plugin (SmartIAP, SmartIAPAgent events, SmartIAPItem, SmartIAPReceipt,
// SmartIAPStoreType). Item data is ready on the frame after Instance() first runs; the four coin packs have
// items. Every purchase answers "not paid" (OnPurchaseFailed) unless a test called PayNextPurchase() before.
using System;
using UnityEngine;

public enum SmartIAPStoreType { Unknown }

public class SmartIAPItem { public string formattedPrice, title, description; }

public class SmartIAPReceipt { public string sku, developerPayload; }

public class SmartIAP
{
	const string COINPACK = "swipeycircle.coinpack";   // + "a".."d"

	static SmartIAP s_instance;
	static bool s_payNext;

	static SmartIAP() { Host.OnReset += Reset; }

	public static SmartIAP Instance()
	{
		if (s_instance == null)
		{
			s_instance = new SmartIAP();
			Host.Post(SmartIAPAgent.ItemDataReady);
		}
		return s_instance;
	}

	// Tests only: the next Purchase completes.
	public static void PayNextPurchase()
	{
		s_payNext = true;
	}

	// Host.Reset (through Host.OnReset): as a fresh run (Instance() starts billing again, next purchase unpaid).
	internal static void Reset()
	{
		s_instance = null;
		s_payNext = false;
	}

	// "swipeycircle.coinpackb" -> "Coin Pack B (Swipey Circle)", "$1.99".
	public SmartIAPItem GetItemInfo(string sku)
	{
		if (sku == null || sku.Length != COINPACK.Length + 1 || !sku.StartsWith(COINPACK)) return null;
		char letter = sku[COINPACK.Length];
		if (letter < 'a' || letter > 'd') return null;
		SmartIAPItem item = new SmartIAPItem();
		item.title = "Coin Pack " + char.ToUpper(letter) + " (Swipey Circle)";
		item.description = "A pack of coins";
		item.formattedPrice = "$" + (letter - 'a') + ".99";
		return item;
	}

	public void Purchase(string sku, string payload)
	{
		if (s_payNext)
		{
			s_payNext = false;
			SmartIAPReceipt receipt = new SmartIAPReceipt();
			receipt.sku = sku;
			receipt.developerPayload = payload;
			Host.Print("purchase " + sku + ": paid");
			Host.Post(() => SmartIAPAgent.PurchaseCompleted(receipt));
		}
		else
		{
			Host.Print("purchase " + sku + ": not paid");
			Host.Post(() => SmartIAPAgent.PurchaseFailed(sku, "not paid"));
		}
	}
}

#pragma warning disable 0067 // events the stand-in never raises
public class SmartIAPAgent
{
	public static event Action<bool, string> OnBillingSupported, OnSubscriptionSupported;
	public static event Action OnItemDataReady, OnCompletedTransactionsRestored;
	public static event Action<string> OnItemDataFailed, OnOwnedItemReported, OnPurchaseCancelled, OnItemAlreadyOwned,
		OnPurchaseCancelledByStore, OnReceiptPosted, OnFailedToPostReceipt, OnCompletedTransactionsFailedToRestore;
	public static event Action<string, string> OnPurchaseFailed;
	public static event Action<SmartIAPReceipt> OnPurchaseCompleted;
	public static event Action<SmartIAPStoreType> OnStoreDetected;

	internal static void ItemDataReady()
	{
		if (OnItemDataReady != null) OnItemDataReady();
	}

	internal static void PurchaseFailed(string sku, string error)
	{
		if (OnPurchaseFailed != null) OnPurchaseFailed(sku, error);
	}

	internal static void PurchaseCompleted(SmartIAPReceipt receipt)
	{
		if (OnPurchaseCompleted != null) OnPurchaseCompleted(receipt);
	}
}
