/*
 * Wraps the OpenIAB billing plugin for the game's store. Start maps each configured purchase and
 * each real-currency upgrade level to one SKU on the iOS, Google and Amazon stores, then
 * initializes the plugin once per process. Plugin events drive the rest: billing support triggers
 * an inventory query, the stored inventory supplies prices and item data, and owned consumables
 * get consumed. A purchase or restore stores one callback target, shows a loader, and the matching
 * success or failure handler closes the loader, sends the message and clears the target.
 * Successful purchases are added to the user's purchase history and logged to analytics.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using OnePF;

public class IAPManager : MonoBehaviour {
	
	#region Inspector Attributes
	
	/// <summary>
	/// Each asset's identifier is used unchanged as the SKU on every store.
	/// </summary>
	[SerializeField]
	private Purchase[] _purchases;
	[SerializeField]
	private Upgrade[] _upgradePurchases;
	
	/// <summary>
	/// Built in Start from all purchases and real-currency upgrade levels, then queried when
	/// billing is reported supported.
	/// </summary>
	private string[] _skus;
	#endregion

	#region Member Attributes

	/// <summary>
	/// Callback target of the pending request; a later MakePurchase or RestorePurchases overwrites
	/// it, and every terminal handler clears it.
	/// </summary>
	private GameObject _callBackObject;
	private string _successCallbackMethod;
	private string _failureCallbackMethod;
	
	private Inventory _inventory;
	/// <summary>
	/// Set true on billing support or inventory success, false on either failure; while false,
	/// MakePurchase fails at once.
	/// </summary>
	private bool _billingSupported;
	/// <summary>
	/// Sent to the failure callback when billing is unsupported; replaced by the store's own error
	/// text when one arrives.
	/// </summary>
	private string _billingSupportedErrorString = "store is not available";
	
	/// <summary>
	/// Static, so a later IAPManager instance skips mapping and init.
	/// </summary>
	private static bool _iabInitialized = false;
	#endregion

	#region singleton
	private static IAPManager _instance;
	public static IAPManager Instance { get { return _instance; } }
	
	/// <summary>
	/// The most recently awoken instance becomes the singleton.
	/// </summary>
	void Awake()	{ _instance = this; }
	#endregion        
	
	#region Unity lifecycle
	/// <summary>
	/// Subscribing here and unsubscribing in OnDisable keeps the static plugin events from calling
	/// a disabled manager.
	/// </summary>
	void OnEnable() {
		// Listen to all billing events
		OpenIABEventManager.billingSupportedEvent += billingSupportedEvent;
		OpenIABEventManager.billingNotSupportedEvent += billingNotSupportedEvent;
		OpenIABEventManager.queryInventorySucceededEvent += queryInventorySucceededEvent;
		OpenIABEventManager.queryInventoryFailedEvent += queryInventoryFailedEvent;
		OpenIABEventManager.purchaseSucceededEvent += purchaseSucceededEvent;
		OpenIABEventManager.purchaseFailedEvent += purchaseFailedEvent;
		OpenIABEventManager.consumePurchaseSucceededEvent += consumePurchaseSucceededEvent;
		OpenIABEventManager.consumePurchaseFailedEvent += consumePurchaseFailedEvent;
		OpenIABEventManager.transactionRestoredEvent += transactionRestoredEvent;
		OpenIABEventManager.restoreFailedEvent += restoreFailedEvent;
		OpenIABEventManager.restoreSucceededEvent += restoreSucceededEvent;
	}
	
	void OnDisable() {
		// Remove all event handlers
		OpenIABEventManager.billingSupportedEvent -= billingSupportedEvent;
		OpenIABEventManager.billingNotSupportedEvent -= billingNotSupportedEvent;
		OpenIABEventManager.queryInventorySucceededEvent -= queryInventorySucceededEvent;
		OpenIABEventManager.queryInventoryFailedEvent -= queryInventoryFailedEvent;
		OpenIABEventManager.purchaseSucceededEvent -= purchaseSucceededEvent;
		OpenIABEventManager.purchaseFailedEvent -= purchaseFailedEvent;
		OpenIABEventManager.consumePurchaseSucceededEvent -= consumePurchaseSucceededEvent;
		OpenIABEventManager.consumePurchaseFailedEvent -= consumePurchaseFailedEvent;
		OpenIABEventManager.transactionRestoredEvent -= transactionRestoredEvent;
		OpenIABEventManager.restoreFailedEvent -= restoreFailedEvent;
		OpenIABEventManager.restoreSucceededEvent -= restoreSucceededEvent;
	}
	
	void Start () {
		List<string> skuList = new List<string>();
		if (!_iabInitialized){
			foreach(Purchase purchase in _purchases){
				OpenIAB.mapSku(purchase._identifier, OpenIAB_iOS.STORE, purchase._identifier);
				OpenIAB.mapSku(purchase._identifier, OpenIAB_Android.STORE_GOOGLE, purchase._identifier);
				OpenIAB.mapSku(purchase._identifier, OpenIAB_Android.STORE_AMAZON, purchase._identifier);
				skuList.Add(purchase._identifier);
			}
			
			foreach(Upgrade upgrade in _upgradePurchases){
				foreach(UpgradeVO levelVO in upgrade._upgradeLevels){
					// Levels bought with in-game currency are not store products, so they are
					// neither mapped nor queried.
					if(levelVO._realCurrency){
						OpenIAB.mapSku(levelVO._iapIdentifier, OpenIAB_iOS.STORE, levelVO._iapIdentifier);
						OpenIAB.mapSku(levelVO._iapIdentifier, OpenIAB_Android.STORE_GOOGLE, levelVO._iapIdentifier);
						OpenIAB.mapSku(levelVO._iapIdentifier, OpenIAB_Android.STORE_AMAZON, levelVO._iapIdentifier);
						skuList.Add(levelVO._iapIdentifier);
					}				
				}
			}
			
			_skus = skuList.ToArray();
			
			// The result of init comes back through billingSupportedEvent or
			// billingNotSupportedEvent.
			OpenIAB.init(new Options{
				verifyMode = OptionsVerifyMode.VERIFY_ONLY_KNOWN,
				storeKeys = new Dictionary<string, string> {
					{OpenIAB_Android.STORE_GOOGLE, "<GOOGLE_PLAY_PUBLIC_KEY>"}
				}
			});

			if(Debug.isDebugBuild){
	            OpenIAB.enableDebugLogging(true);
			}
			_iabInitialized = true;
		}
	}
	#endregion
	
	#region iap	
	/// <summary>
	/// The first Purchase whose identifier matches decides; upgrade-level SKUs and unknown SKUs
	/// count as non-consumable, e.g. an unknown "x" returns false.
	/// </summary>
	private bool IsConsumable(string purchaseIdentifier){
		foreach(Purchase purchase in _purchases){
			if(purchaseIdentifier == purchase._identifier){
				if(purchase._type == Purchase.PurchaseType.Consumable){
					return true;
				}
				return false;
				
			}
		}
		foreach(Upgrade upgrade in _upgradePurchases){
			foreach(UpgradeVO levelVO in upgrade._upgradeLevels){
				if(purchaseIdentifier == levelVO._iapIdentifier){
					return false;
				}				
			}
		}
		return false;
	}
	
	public bool HasInventory(){
		return _inventory != null;
	}
	
	/// <summary>
	/// Returns the store's price string, or null until the inventory holds details for that SKU.
	/// </summary>
	public string GetPriceString(string identifier){
		if(_inventory != null && _inventory.HasDetails(identifier)){
			SkuDetails skuDetails = _inventory.GetSkuDetails(identifier);
			return skuDetails.Price;
		}
		return null;
	}
	
	/// <summary>
	/// Returns null without inventory details; otherwise the title is cut at its first '(', so "100
	/// Credits (Game)" becomes "100 Credits " with the trailing space kept.
	/// </summary>
	public PurchaseItemData GetPurchaseItemData(Purchase purchase){
		PurchaseItemData purchaseItemData = null;
		if(_inventory != null && _inventory.HasDetails(purchase._identifier)){
			SkuDetails skuDetails = _inventory.GetSkuDetails(purchase._identifier);			
			purchaseItemData = new PurchaseItemData();
			string title = skuDetails.Title;
			int bracketIndex = title.IndexOf('(');
			if(bracketIndex >= 0){
				title = title.Substring(0, bracketIndex);
			}
			
			purchaseItemData._title = title;
			purchaseItemData._atlas = purchase._atlas;
			purchaseItemData._spriteName = purchase._spriteName;
			purchaseItemData._description = skuDetails.Description;
			purchaseItemData._price = skuDetails.Price;
			purchaseItemData._identifier = purchase._identifier;
			purchaseItemData._credits = purchase._credits;
			purchaseItemData._type = purchase._type;
		}
		return purchaseItemData;
	}
	
	public void MakePurchase(Purchase purchase, GameObject callBackObject, string onPurchaseMethod, string onCancelOrFailureMethod){
		
		MakePurchase(purchase._identifier, callBackObject, onPurchaseMethod, onCancelOrFailureMethod);
	}
	
	/// <summary>
	/// The outcome always reaches purchaseSucceededEvent or purchaseFailedEvent, either
	/// asynchronously from the store or synchronously below with error code -1.
	/// </summary>
	public void MakePurchase(string purchaseIdentifier, GameObject callBackObject, string onPurchaseMethod, string onCancelOrFailureMethod){
		
		DebugLog.Log("MakePurchse for identifier: " + purchaseIdentifier);
		MenuManager.Instance.ShowLoader("Contacting Store...");
		
		// Stored before the checks because the immediate failure path reads these fields.
		_callBackObject = callBackObject;
		_successCallbackMethod = onPurchaseMethod;
		_failureCallbackMethod = onCancelOrFailureMethod;
	
		if(!_billingSupported){
			purchaseFailedEvent(-1, _billingSupportedErrorString);
		} else if(_inventory == null || !_inventory.HasDetails(purchaseIdentifier)){
			purchaseFailedEvent(-1, "purchase not available.");
		} else {
	        OpenIAB.purchaseProduct(purchaseIdentifier, string.Empty);
		}		
	}
	
	/// <summary>
	/// Does not query the store: it replays non-consumable SKUs from the cached inventory, so the
	/// inventory must already be loaded (HasInventory true).
	/// </summary>
	public void RestorePurchases(GameObject callBackObject, string onPurchaseMethod, string onCancelOrFailureMethod){
		_callBackObject = callBackObject;
		_successCallbackMethod = onPurchaseMethod;
		_failureCallbackMethod = onCancelOrFailureMethod;
		
		MenuManager.Instance.ShowLoader("Contacting Store...");
		
		List<string> ownedSkus = _inventory.GetAllOwnedSkus();
		foreach(string sku in ownedSkus){
			bool isConsumable = IsConsumable(sku);
			if(!isConsumable){
				DebugLog.Log("restoring " + sku);
				transactionRestoredEvent(sku);
			}
		}
		// Closes the loader shown above and fires the success callback.
		restoreSucceededEvent(string.Empty);
	}
	#endregion	
	
	#region event handlers
   	/// <summary>
   	/// Queries details and ownership for every mapped SKU; the result lands in
   	/// queryInventorySucceededEvent or queryInventoryFailedEvent.
   	/// </summary>
   	void billingSupportedEvent() {
		_billingSupported = true;
        DebugLog.Log("billingSupportedEvent");
		string skus = "_skus: ";
		foreach(string sku in _skus){
			skus += sku + " ";
		}
		DebugLog.Log(skus);
		DebugLog.Log("calling OnePF.OpenIAB.QueryInventory(_skus);");
		OpenIAB.queryInventory(_skus);
    }
    void billingNotSupportedEvent(string error) {
		_billingSupported = false;
		_billingSupportedErrorString = error;
        DebugLog.Log("billingNotSupportedEvent: " + error);
    }
    /// <summary>
    /// Any consumable still owned is consumed here, and each consumption reaches
    /// consumePurchaseSucceededEvent, which logs it and fires any pending callback.
    /// </summary>
    void queryInventorySucceededEvent(Inventory inventory) {
		_billingSupported = true;
        DebugLog.Log("queryInventorySucceededEvent: " + inventory);
		_inventory = inventory;
		
		List<string> ownedSkus = inventory.GetAllOwnedSkus();
		foreach(string sku in ownedSkus){
			bool isConsumable = IsConsumable(sku);
			DebugLog.Log("Owned:" + sku + "isConsumable: " + isConsumable);
			if(isConsumable){
				DebugLog.Log("consuming " + sku);
				OpenIAB.consumeProduct(inventory.GetPurchase(sku));
			}
		}
    }
    void queryInventoryFailedEvent(string error) {
		_billingSupported = false;
		_billingSupportedErrorString = error;
        DebugLog.Log("queryInventoryFailedEvent: " + error);
    }
    /// <summary>
    /// Consumables report success only after consumption, from consumePurchaseSucceededEvent;
    /// non-consumables report success here directly.
    /// </summary>
    void purchaseSucceededEvent(OnePF.Purchase purchase) {
        DebugLog.Log("purchaseSucceededEvent: " + purchase);
		
		if(IsConsumable(purchase.Sku)){
			OpenIAB.consumeProduct(purchase);
		} else {
			MenuManager.Instance.CloseLoader();
			LogPurchase(purchase);
			SoundManager.Instance.PlayOneShot(SoundManager.SoundEffect.Purchase, 1f);
			if(_callBackObject != null && _successCallbackMethod != null){
				_callBackObject.SendMessage(_successCallbackMethod);
			}
			// Cleared so later plugin events cannot fire this request's callbacks again.
			_callBackObject = null;
			_successCallbackMethod = null;
			_failureCallbackMethod = null;
		}
    }
    /// <summary>
    /// Also called directly by MakePurchase with code -1; the error text is passed to the failure
    /// method.
    /// </summary>
    void purchaseFailedEvent(int errorcode, string error) {
        DebugLog.Log("purchaseFailedEvent: " + error);
		MenuManager.Instance.CloseLoader();
		if(_callBackObject != null && _failureCallbackMethod != null){
			_callBackObject.SendMessage(_failureCallbackMethod, error);
		}
		_callBackObject = null;
		_successCallbackMethod = null;
		_failureCallbackMethod = null;
    }
    void consumePurchaseSucceededEvent(OnePF.Purchase purchase) {
        DebugLog.Log("consumePurchaseSucceededEvent: " + purchase);
		
		MenuManager.Instance.CloseLoader();
		LogPurchase(purchase);
		
		SoundManager.Instance.PlayOneShot(SoundManager.SoundEffect.Purchase, 1f);
		if(_callBackObject != null && _successCallbackMethod != null){
			_callBackObject.SendMessage(_successCallbackMethod);
		}
		_callBackObject = null;
		_successCallbackMethod = null;
		_failureCallbackMethod = null;
    }
    void consumePurchaseFailedEvent(string error) {
        DebugLog.Log("consumePurchaseFailedEvent: " + error);
			
		MenuManager.Instance.CloseLoader();

		if(_callBackObject != null && _failureCallbackMethod != null){
			_callBackObject.SendMessage(_failureCallbackMethod, error);
		}
		_callBackObject = null;
		_successCallbackMethod = null;
		_failureCallbackMethod = null;
    }
	/// <summary>
	/// For an upgrade, the level index is the position in _upgradeLevels, not _level. If the SKU is
	/// the third level (index 2) and the max unlocked is 0, max and current both become 2; if the
	/// max is already 2, nothing changes.
	/// </summary>
	void transactionRestoredEvent(string sku) {
		DebugLog.Log("transactionRestoredEvent: " + sku + " restored");
		foreach(Purchase purchase in _purchases){
			if(purchase._identifier == sku && purchase._type == Purchase.PurchaseType.NonConsumable){
				DebugLog.Log("setting " + sku + " to purchased");
				UserManager.SetPurchased(purchase._identifier);
				break;
			}
		}
		foreach(Upgrade upgrade in _upgradePurchases){
			int index = 0;
			foreach(UpgradeVO levelVO in upgrade._upgradeLevels){
				if(levelVO._iapIdentifier == sku &&	UserManager.GetMaxUnlockedUpgradeLevel(upgrade._identifier) < index){
					DebugLog.Log("setting " + upgrade._identifier + " to level " + index.ToString());
					UserManager.SetMaxUnlockedUpgradeLevel(upgrade._identifier, index);
					UserManager.SetCurrentUpgradeLevel(upgrade._identifier, index);
					break;
				}
				index ++;
			}
			
		}
		
    }
	/// <summary>
	/// Restore success plays the LevelUp sound rather than the Purchase sound.
	/// </summary>
	void restoreSucceededEvent(string message) {
		DebugLog.Log("restoreSucceededEvent: " + message);
		MenuManager.Instance.CloseLoader();
		SoundManager.Instance.PlayOneShot(SoundManager.SoundEffect.LevelUp, 1f);
		if(_callBackObject != null && _successCallbackMethod != null){
			_callBackObject.SendMessage(_successCallbackMethod);
		}
		_callBackObject = null;
		_successCallbackMethod = null;
		_failureCallbackMethod = null;
	}
	
	void restoreFailedEvent(string error) {
		DebugLog.Log("restoreFailedEvent: " + error);
		MenuManager.Instance.CloseLoader();
		if(_callBackObject != null && _failureCallbackMethod != null){
			_callBackObject.SendMessage(_failureCallbackMethod, error);
		}
		_callBackObject = null;
		_successCallbackMethod = null;
		_failureCallbackMethod = null;
	}
	#endregion
	
	#region analytics
	/// <summary>
	/// History is read before IncreasePurchaseCounter, so for {a:2, b:1} the event reports "a:2 b:1
	/// " and 3 previous purchases, excluding this one.
	/// </summary>
	private void LogPurchase(OnePF.Purchase purchase){
		SerializableDictionary<string, int> purchaseHistory = UserManager.GetPurchaseHistory();
		string purchaseHistoryString = string.Empty;
		int numPurchases = 0;
		foreach(KeyValuePair<string, int> pair in purchaseHistory){
			purchaseHistoryString += pair.Key + ":" + pair.Value + " ";
			numPurchases += pair.Value;
		}
		UserManager.IncreasePurchaseCounter(purchase.Sku);

		Dictionary<string, string> parameters = new Dictionary<string, string>(){
			{"Sku", purchase.Sku},
			{"userID", UserManager.ParseUserID},
			{"totalInGamePlayTime", UserManager.PlayTimeTotal.ToString()},
			{"currentCredits", UserManager.Credits.ToString()},
			{"numPreviousPurchases", numPurchases.ToString()},
			{"purchaseHistory", purchaseHistoryString},
			{"appVersion", new TrackedBundleVersion().current.ToString()},
			{"isGenuine", Application.genuineCheckAvailable ? Application.genuine.ToString() : "unavailable"},
			
		};
		FlurryAnalytics.Instance().LogEvent(Analytics.PurchaseEvent, parameters, false);
	}
	#endregion
}
