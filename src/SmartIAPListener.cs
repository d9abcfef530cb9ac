/*
 * Keeps one persistent listener that subscribes to the SmartIAPAgent store events and forwards the
 * ones the game acts on. Awake lets only the first instance survive, destroying later copies and
 * calling SmartIAP.Instance once. OnEnable and OnDisable add and remove the same set of handlers,
 * so enable cycles leave no duplicate subscriptions. When item data is ready, ShowStore is set and
 * the purchase offers are built. A completed purchase is tracked and passed to PurchaseManager by
 * SKU; failed and cancelled purchases are only tracked. The other events are logged or ignored.
 */
using UnityEngine;

public class SmartIAPListener : MonoBehaviour
{	
	/// <summary>
	/// Static and never reset in this class, so once the first listener wakes, every later instance
	/// destroys itself in Awake.
	/// </summary>
	private static bool _instanceFound;
	private bool _debug = true;
	/// <summary>
	/// Becomes true only when item data arrives; nothing in this class sets it back.
	/// </summary>
	public static bool ShowStore = false;
	
	private void Awake() {
		if (_instanceFound) {
			Destroy(gameObject);
			return;
		}	
			
		_instanceFound = true;
		// Keeps the listener alive across scene loads, so store events that arrive after a scene
		// change still have handlers.
		DontDestroyOnLoad(this);
		
		SmartIAP.Instance();
	}
			
			
	private void OnEnable() {
		SmartIAPAgent.OnBillingSupported += OnBillingSupported;
		SmartIAPAgent.OnSubscriptionSupported += OnSubscriptionSupported;
		
		SmartIAPAgent.OnItemDataReady += OnItemDataReady;
		SmartIAPAgent.OnItemDataFailed += OnItemDataFailed;
		
		SmartIAPAgent.OnOwnedItemReported += OnOwnedItemReported;
		
		SmartIAPAgent.OnPurchaseCompleted += OnPurchaseCompleted;
		SmartIAPAgent.OnPurchaseFailed += OnPurchaseFailed;
		SmartIAPAgent.OnPurchaseCancelled += OnPurchaseCancelled;
		
		SmartIAPAgent.OnItemAlreadyOwned += OnItemAlreadyOwned;
		SmartIAPAgent.OnPurchaseCancelledByStore += OnPurchaseCancelledByStore;
		
		SmartIAPAgent.OnReceiptPosted += OnReceiptPosted;
		SmartIAPAgent.OnFailedToPostReceipt += OnFailedToPostReceipt;
		
		SmartIAPAgent.OnStoreDetected += OnStoreDetected;
		
		SmartIAPAgent.OnCompletedTransactionsRestored += OnCompletedTransactionsRestored;
		SmartIAPAgent.OnCompletedTransactionsFailedToRestore += OnCompletedTransactionsFailedToRestore;
	}
	
	
	private void OnDisable() {		
		SmartIAPAgent.OnBillingSupported -= OnBillingSupported;
		SmartIAPAgent.OnSubscriptionSupported -= OnSubscriptionSupported;
		
		SmartIAPAgent.OnItemDataReady -= OnItemDataReady;
		SmartIAPAgent.OnItemDataFailed -= OnItemDataFailed;
		
		SmartIAPAgent.OnOwnedItemReported -= OnOwnedItemReported;
		
		SmartIAPAgent.OnPurchaseCompleted -= OnPurchaseCompleted;
		SmartIAPAgent.OnPurchaseFailed -= OnPurchaseFailed;
		SmartIAPAgent.OnPurchaseCancelled -= OnPurchaseCancelled;
		
		SmartIAPAgent.OnItemAlreadyOwned -= OnItemAlreadyOwned;
		SmartIAPAgent.OnPurchaseCancelledByStore -= OnPurchaseCancelledByStore;
		
		SmartIAPAgent.OnReceiptPosted -= OnReceiptPosted;
		SmartIAPAgent.OnFailedToPostReceipt -= OnFailedToPostReceipt;
		
		SmartIAPAgent.OnStoreDetected -= OnStoreDetected;
		
		SmartIAPAgent.OnCompletedTransactionsRestored -= OnCompletedTransactionsRestored;
		SmartIAPAgent.OnCompletedTransactionsFailedToRestore -= OnCompletedTransactionsFailedToRestore;
	}
	
	
	private void OnBillingSupported(bool supported, string response) {
		if (_debug) {
			Debug.Log(this.GetType() + " - OnBillingSupported: supported -> " + supported + ", response -> " + response);
		}
	}
	
	
	private void OnSubscriptionSupported(bool supported, string response) {
		if (_debug) {
			Debug.Log(this.GetType() + " - OnSubscriptionSupported: supported -> " + supported + ", response -> " + response);	
		}
	}
	
	
	private void OnStoreDetected(SmartIAPStoreType store) {
	}
	
	private void OnItemDataReady()
	{
		// Store item data is now available, so the store is flagged as showable and the purchase
		// offers are built from that data.
		ShowStore = true;

		PurchaseManager.GetInstance().InitPurchaseOffers();
	}
	
	
	private void OnItemDataFailed(string err) {
		if (_debug) {
			Debug.Log(this.GetType() + " - OnItemDataFailed Fired. Err -> " + err);
		}
	}
	
	
	private void OnOwnedItemReported(string sku) {
	}
	
	
	private void OnPurchaseCompleted(SmartIAPReceipt receipt) {	

		// Each completed purchase sends two tracking events, one keyed by SKU under Purchase and
		// one carrying the developer payload under PurchaseComplete. The purchase is then finished
		// in PurchaseManager by SKU.
		TrackingManager.GetInstance().Track(TrackingManager.TrackingType.Purchase, "Completed", receipt.sku);
		TrackingManager.GetInstance().Track(TrackingManager.TrackingType.PurchaseComplete, receipt.developerPayload);
		PurchaseManager.GetInstance().CompletePurchaseOffer(receipt.sku);
	}
	
	
	private void OnPurchaseFailed(string sku, string err) {
		// Failures and cancellations are only tracked; no purchase state changes here.
		TrackingManager.GetInstance().Track(TrackingManager.TrackingType.Purchase, "Failed", sku, err);
	}
	
	
	private void OnPurchaseCancelled(string sku) {
		TrackingManager.GetInstance().Track(TrackingManager.TrackingType.Purchase, "Cancelled", sku);
	}
	
	
	private void OnItemAlreadyOwned(string sku) {
	}
	
	
	private void OnPurchaseCancelledByStore(string sku) {
	}
	
	
	private void OnReceiptPosted(string response) {
	}
	
	
	private void OnFailedToPostReceipt(string err) {
	}
	
	
	private void OnCompletedTransactionsRestored() {
	}
	
	
	/// <summary>
	/// A failed restore is only logged, and a successful restore does nothing in this listener.
	/// </summary>
	private void OnCompletedTransactionsFailedToRestore(string err) {
		if (_debug) {
			Debug.Log(this.GetType() + " - OnCompletedTransactionsFailedToRestore Fired. err -> " + err);
		}
	}
}
