/*
 * Runs in-app billing through OpenIAB for two products, a one-game ad removal and an all-games
 * subscription, mapped to Google Play ids from GameConfigs. Start maps the ids and initializes the
 * library, then a coroutine waits for billingSupportedEvent before querying the inventory. The
 * query result is stored both per instance and in a static field that the price properties read.
 * Purchase calls store success and failure callbacks, which the OpenIAB event handlers invoke
 * later; those handlers are attached in OnEnable and removed in OnDisable.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using OnePF;
using GooglePlayGames;
using UnityEngine.SocialPlatforms;

public class IAPManager : MonoBehaviour {
	public delegate void PurchaseFailed(int error, string message);
	public delegate void PurchaseSuccessed(Purchase purchaseInfo);
	public delegate void TransactionRestoreFailed(string purchaseInfo);
	public delegate void TransactionRestoreSucceed();
	
	public const string SKU_REMOVE_ADS_THIS_GAME = "RemoveAdsThisGame";
	public const string SKU_REMOVE_ADS_ALL_GAMES = "RemoveAdsAllGames";

	private bool _isInitialized;
	private Inventory _inventory;

	private PurchaseSuccessed purchaseSuccessedCallback;
	private PurchaseFailed purchaseFailedCallback;
	
	private TransactionRestoreFailed restoreTransactionFailedCallback;
	private TransactionRestoreSucceed restoreTransactionSucceedCallback;

	public SkuDetails selectedSku;
	
	public void purchaseProduct(string productID, PurchaseSuccessed successedCB, PurchaseFailed failedCB)
	{
		// Callbacks are overwritten on each call, so only the latest purchase request receives
		// store results.
		purchaseSuccessedCallback = successedCB;
		purchaseFailedCallback = failedCB;
		selectedSku = GetCurrentPurchasingSkuDetails(productID);
		
		// The inventory must already be loaded and hold this SKU, because selectedSku is
		// dereferenced here.
		PhoenixDebug.Log("curency Code: "+selectedSku.CurrencyCode);
		
		//Already Purchased
		Purchase originalProduct = GetPurchase(productID);
		// An item already in the inventory counts as bought: the success callback runs at once and
		// the store is not contacted.
		if (originalProduct != null)
		{
			PhoenixDebug.Log("Already bought " + productID);
			
			purchaseSuccessedCallback(originalProduct);
		}
		else
		{
			//Buy product
			OpenIAB.purchaseProduct(productID);
		}
	}
	
	public void purchaseSubscription(string productID, PurchaseSuccessed successedCB, PurchaseFailed failedCB)
	{
		// Unlike purchaseProduct, there is no owned-item check; the request always goes to the
		// store.
		purchaseSuccessedCallback = successedCB;
		purchaseFailedCallback = failedCB;
		selectedSku = GetCurrentPurchasingSkuDetails(productID);

		PhoenixDebug.Log("curency Code: "+selectedSku.CurrencyCode);
		
		//Buy product
		OpenIAB.purchaseProduct(productID);
	}

	public Purchase GetPurchase(string sku)
	{
		// Before the inventory query succeeds, this returns null rather than asking the store.
		if (_inventory != null)
		{
			return _inventory.GetPurchase(sku);
		}
		
		return null;
	}

	public SkuDetails GetCurrentPurchasingSkuDetails(string sku)
	{
		if (_inventory != null)
		{
			return _inventory.GetSkuDetails(sku);
		}

		return null;
	}

	public string GetPriceFromSKUDetails(string sku)
	{
		// Returns the text InvalidValue until the inventory is loaded.
		if (_inventory != null)
		{
			return _inventory.GetSkuDetails (sku).Price;
		}
		else
		{
			return "InvalidValue";
		}
	}

	#region Init  

	void OnEnable()
	{
		OpenIABEventManager.billingSupportedEvent += billingSupportedEvent;
		OpenIABEventManager.billingNotSupportedEvent += billingNotSupportedEvent;
		OpenIABEventManager.queryInventorySucceededEvent += queryInventorySucceededEvent;
		OpenIABEventManager.queryInventoryFailedEvent += queryInventoryFailedEvent;
		OpenIABEventManager.purchaseSucceededEvent += purchaseSucceededEvent;
		OpenIABEventManager.purchaseFailedEvent += purchaseFailedEvent;
		OpenIABEventManager.consumePurchaseSucceededEvent += consumePurchaseSucceededEvent;
		OpenIABEventManager.consumePurchaseFailedEvent += consumePurchaseFailedEvent;
	}
    
	void OnDisable()
	{
		// Remove all event handlers
		OpenIABEventManager.billingSupportedEvent -= billingSupportedEvent;
		OpenIABEventManager.billingNotSupportedEvent -= billingNotSupportedEvent;
		OpenIABEventManager.queryInventorySucceededEvent -= queryInventorySucceededEvent;
		OpenIABEventManager.queryInventoryFailedEvent -= queryInventoryFailedEvent;
		OpenIABEventManager.purchaseSucceededEvent -= purchaseSucceededEvent;
		OpenIABEventManager.purchaseFailedEvent -= purchaseFailedEvent;
		OpenIABEventManager.consumePurchaseSucceededEvent -= consumePurchaseSucceededEvent;
		OpenIABEventManager.consumePurchaseFailedEvent -= consumePurchaseFailedEvent;
	}
	
	private void billingSupportedEvent()
	{
		_isInitialized = true;
		PhoenixDebug.Log("billingSupportedEvent");
	}
	
	private void billingNotSupportedEvent( string error )
	{
		PhoenixDebug.Log("billingNotSupportedEvent: " + error);
	}
	
	private void queryInventorySucceededEvent(Inventory inventory)
	{
		PhoenixDebug.Log ("Dorbetor4EverDebug - queryInventorySucceededEvent: " + inventory);
		if (inventory != null)
		{
			_inventory = inventory;
			inventoryInstance = inventory;
			// AccountManager is told about SKU details only after both inventory references are
			// set.
			AccountManager.Instance.SetSKUDetails();
			
			//Change to another account
			Purchase item = GetPurchase (SKU_REMOVE_ADS_THIS_GAME);
			if (item != null)
			{
				// The item is consumed only when the stored previously_clamped_user string equals
				// the current Play Games user id; otherwise it stays owned.
				if (PlayerPrefs.GetString("previously_clamped_user").Equals (PlayGamesPlatform.Instance.localUser.id))
				{
					PhoenixDebug.Log("IAP - Different user logged in, comsuming old item RemoveAdsThisGame");
					
					OpenIAB.consumeProduct(item);
				}
			}
			else
			{
				PhoenixDebug.Log("IAP - SKU_REMOVE_ADS_THIS_GAME not found");
			}
		}
		else
		{
			PhoenixDebug.Log("Inventory is null");
		}
	}
	
	private void queryInventoryFailedEvent( string error)
	{
		PhoenixDebug.Log("queryInventoryFailedEvent: " + error);
	}
	
	private void purchaseSucceededEvent(Purchase purchase)
	{
		// The stored callback runs before logging; it comes from the last purchaseProduct or
		// purchaseSubscription call.
		purchaseSuccessedCallback(purchase);
		PhoenixDebug.Log("purchaseSucceededEvent: " + purchase);
	}
	
	private void purchaseFailedEvent(int errorCode, string errorMessage)
	{
		purchaseFailedCallback(errorCode, errorMessage);
		PhoenixDebug.Log("purchaseFailedEvent: " + errorMessage);
	}
	
	private void consumePurchaseSucceededEvent(Purchase purchase)
	{
		PhoenixDebug.Log("consumePurchaseSucceededEvent: " + purchase);
	}
	
	private void consumePurchaseFailedEvent(string error)
	{
		PhoenixDebug.Log("consumePurchaseFailedEvent: " + error);
	}

	void Start()
	{
		//Subscriptions don't have to be explicitly mapped:
		//if you don't map them and purchase, IAB plugin will think they are simple products
		if (!string.IsNullOrEmpty(GameConfigs.Android_NoAdsItem))
		{
			// Mapping is skipped when the config id is empty, which leaves that SKU unmapped.
			OpenIAB.mapSku(SKU_REMOVE_ADS_THIS_GAME, OpenIAB_Android.STORE_GOOGLE, GameConfigs.Android_NoAdsItem);
		}

		if (!string.IsNullOrEmpty(GameConfigs.Android_SubscriptionItem))
		{
			OpenIAB.mapSku(SKU_REMOVE_ADS_ALL_GAMES, OpenIAB_Android.STORE_GOOGLE, GameConfigs.Android_SubscriptionItem);
		}
		
		init ();
	}

	private void init()
	{
		Options options = new Options();
		// Timeouts are in milliseconds: 20 seconds for inventory checks and 10 seconds for store
		// discovery. Only the Google store is allowed, and it is verified with the configured
		// public key.
		options.checkInventoryTimeoutMs = 20000;
		options.discoveryTimeoutMs = 10000;
		// No inventory check happens at init; getProductList queries the inventory explicitly.
		options.checkInventory = false;
		options.verifyMode = OptionsVerifyMode.VERIFY_EVERYTHING;
		options.prefferedStoreNames = new string[] { OpenIAB_Android.STORE_GOOGLE };
		options.availableStoreNames = new string[] { OpenIAB_Android.STORE_GOOGLE };
		options.storeKeys = new Dictionary<string, string> {
			{ OpenIAB_Android.STORE_GOOGLE, GameConfigs.googlePublicKey }
		};
		options.storeSearchStrategy = SearchStrategy.INSTALLER_THEN_BEST_FIT;

		OpenIAB.init (options);
		StartCoroutine (getProductList ());
	}
	
	IEnumerator getProductList()
	{
		// Polls every half second; only billingSupportedEvent sets the flag, so the query waits
		// until billing is confirmed.
		while (!_isInitialized)
		{
			yield return new WaitForSeconds(.5f);
		}
		string[] skus = { SKU_REMOVE_ADS_THIS_GAME, SKU_REMOVE_ADS_ALL_GAMES };
		OpenIAB.queryInventory(skus);
	}
	
	/// <summary>
	/// The field is static, so it is shared by all instances and outlives the component that set
	/// it.
	/// </summary>
	public static Inventory inventoryInstance = null;
	public static Inventory getInventoryInstance()
	{
		return inventoryInstance;
	}

	public static string removeAdsPrice
	{
		get
		{
			// Both price properties return the text InvalidValue until an inventory query has
			// succeeded.
			if (inventoryInstance != null)
			{
				return inventoryInstance.GetSkuDetails (SKU_REMOVE_ADS_THIS_GAME).Price;
			}
			else
			{
				return "InvalidValue";
			}
		}
	}

	public static string subcriptionPrice
	{
		get
		{
			if (inventoryInstance != null)
			{
				return inventoryInstance.GetSkuDetails (SKU_REMOVE_ADS_ALL_GAMES).Price;
			}
			else
			{
				return "InvalidValue";
			}
		}
	}

	#endregion
}
