using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using CaldeZa;
using MyClasses;
using MiniJSON;
using OnePF;
using GooglePlayGames;
using Zenject;

/// <summary>
/// The player's account on the game server: sign-in, the role that decides the paid flags, age,
/// the save slots and their cloud copies, and the controller mapping. A single instance lives on
/// the GameCore prefab; Instance is set in Awake for the static callers.
/// </summary>
public class AccountManager : MonoBehaviour
{
	#region Types
	public class CachedSKUDetails
	{
		public string Price;
		public string ItemType;
		public string CurrencyCode;
	}

	public enum ESaveSyncingError
	{
		TIMEOUT,
		ERROR,
	}
	#endregion

	#region Consts
	// Role levels as the server sends them (PhoenixSDK only ever raises the stored role): premium is
	// this game's no-ads product, subscriber the all-games subscription above it. 0 is a free player.
	const int ROLE_PREMIUM = 1;
	const int ROLE_SUBSCRIBER = 2;

	// The save slot kept for a game saved without a connection, Save/-1.sav.
	const int RECONNECT_SLOT = -1;

	const string KEY_LOCAL_PAID_USER = "key_local_paid_user";
	const string KEY_CLOUD_SAVE = "key_cloud_save";
	const string KEY_LOCAL_SAVE_FOR_RECONNECT = "key_local_save_for_reconnect";
	const string KEY_LOCAL_AGE = "local_age";
	const string KEY_SHOW_CROSS_PROMOTION = "key_show_cross_promotion";
	const string KEY_EMAIL_FILLED = "key_email_filled";
	const string KEY_NEWS_SEEN = "key_news_seen";
	const string KEY_COUNTRY = "key_country";
	const string KEY_LANGUAGE = "key_language";
	const string KEY_PREVIOUSLY_CLAMPED_USER = "previously_clamped_user";
	const string KEY_CLOUD_CELL_OF_SLOT = "key_cloud_cell_of_slot_";
	#endregion

	#region Vars
	[Inject]
	protected PhoenixSDK _phoenixSDK;
	[Inject]
	protected GameManager _gameManager;
	[Inject]
	protected WebviewManager _webviewManager;

	private static AccountManager mInstance = null;

	// A purchase the player started before signing in; LoginGooglePlay carries it on.
	public bool buyAfterLogin;

	private string mCountry;
	private string mLanguage;
	private string mPremiumPrice = string.Empty;
	private bool mPremiumPriceRequested;
	private bool mIsNewNews;
	private string mLatestNews;

	private int mSyncCount;
	private Action mOnSyncSuccess;
	private Action<ESaveSyncingError> mOnSyncFail;
	private float mSyncDeadline;
	#endregion

	#region Properties
	public static AccountManager Instance
	{
		get { return mInstance; }
	}

	public GameSave GameSaveManager { get; private set; }

	public ControllerConfig ControllerConfigManager { get; private set; }

	public CachedSKUDetails removeAdsThisGameCachedDetails { get; private set; }

	// The player's cloud cells in server order; the save dialogs show cell i beside slot i.
	public List<GameCellDownloadDTO> ListCloudSaveInfo { get; private set; }

	public bool IsReadyToPromptForCloudSaveTransfer { get; set; }

	public bool IsSaveSyncing { get; set; }

	public bool IsAuthenticated
	{
		get { return _phoenixSDK.IsAuthenticated; }
	}

	public bool IsPremiumUser
	{
		get { return GetUserRole() == ROLE_PREMIUM; }
	}

	public bool IsSubscribeUser
	{
		get { return GetUserRole() >= ROLE_SUBSCRIBER; }
	}

	public bool IsPaidUser
	{
		get { return IsPremiumUser || IsSubscribeUser; }
	}

	public bool IsNoAdsVersion
	{
		get { return IsPaidUser; }
	}

	/// <summary>
	/// Kept on the device, so ads stay off for a paid player while offline; cleared on log out.
	/// </summary>
	public bool IsLocalPaidUser
	{
		get { return PlayerPrefs.GetInt(KEY_LOCAL_PAID_USER, 0) == 1; }
		set { PlayerPrefs.SetInt(KEY_LOCAL_PAID_USER, value ? 1 : 0); }
	}

	// A product is on sale when the game config maps its store SKU (as IAPManager.Start does).
	public bool isProductionAllowed
	{
		get { return !string.IsNullOrEmpty(GameConfigs.Android_NoAdsItem); }
	}

	public bool isSubscriptionAllowed
	{
		get { return !string.IsNullOrEmpty(GameConfigs.Android_SubscriptionItem); }
	}

	/// <summary>
	/// The price the game server quotes for the no-ads product, asked once; empty until it answers.
	/// </summary>
	public string PremiumPrice
	{
		get
		{
			if (!mPremiumPriceRequested)
			{
				mPremiumPriceRequested = true;
				_phoenixSDK.GetPremiumPrice(GameConfigs.Android_NoAdsItem, PhoenixSDK.PlatformOS.Android,
					price => mPremiumPrice = price.price + " " + price.currencyCode,
					(code, message) => PhoenixDebug.Log("[AccountManager] GetPremiumPrice failed: " + code + " " + message));
			}
			return mPremiumPrice;
		}
	}

	/// <summary>
	/// -1 until the player gives an age.
	/// </summary>
	public int UserAge
	{
		get { return PlayerPrefs.GetInt(KEY_LOCAL_AGE, -1); }
		set { PlayerPrefs.SetInt(KEY_LOCAL_AGE, value); }
	}

	public bool IsUnderAge
	{
		get { return UserAge >= 0 && UserAge < AgeGatePolicy.RESTRICTED_AGE; }
	}

	public bool IsUnderAge_And_IsInAdBlockedRegion
	{
		get
		{
			if (!IsUnderAge)
			{
				return false;
			}
			string country = Country;
			return _phoenixSDK.GetUnderAgeAdBlockedRegions().Exists(region => string.Equals(region, country, StringComparison.OrdinalIgnoreCase));
		}
	}

	public bool ShowCrossPromotionOnStartUp
	{
		get { return PlayerPrefs.GetInt(KEY_SHOW_CROSS_PROMOTION, IsUnderAge ? 0 : 1) == 1; }
		set { PlayerPrefs.SetInt(KEY_SHOW_CROSS_PROMOTION, value ? 1 : 0); }
	}

	public string GameTitle
	{
		get
		{
			string title = _phoenixSDK.GetGameTitle();
			return string.IsNullOrEmpty(title) ? Application.productName : title;
		}
	}

	/// <summary>
	/// The device's country from the region collector, asked once; the last known one when it
	/// gives none.
	/// </summary>
	public string Country
	{
		get
		{
			if (mCountry == null)
			{
				mCountry = _ReadRegion(CountryDetectorAndroid.GetCountryCode(), KEY_COUNTRY);
			}
			return mCountry;
		}
	}

	public string Language
	{
		get
		{
			if (mLanguage == null)
			{
				mLanguage = _ReadRegion(CountryDetectorAndroid.GetLanguage(), KEY_LANGUAGE);
			}
			return mLanguage;
		}
	}

	public bool IsEmailFilled
	{
		get { return PlayerPrefs.GetInt(KEY_EMAIL_FILLED, 0) == 1; }
	}

	/// <summary>
	/// Set by LoadNewsUpdate; clearing it marks the latest news as seen.
	/// </summary>
	public bool IsNewNews
	{
		get { return mIsNewNews; }
		set
		{
			mIsNewNews = value;
			if (!value && mLatestNews != null)
			{
				PlayerPrefs.SetString(KEY_NEWS_SEEN, mLatestNews);
			}
		}
	}

	public bool IsCloudSave
	{
		get { return PlayerPrefs.GetInt(KEY_CLOUD_SAVE, GameManager.usingCloudSave ? 1 : 0) == 1; }
		set
		{
			PlayerPrefs.SetInt(KEY_CLOUD_SAVE, value ? 1 : 0);
			// Turning cloud save on brings the slots in step with the cloud at once.
			if (value && IsAuthenticated)
			{
				SyncSave();
			}
		}
	}

	/// <summary>
	/// A game saved without a connection waits in slot -1 until it is resumed, dropped or uploaded.
	/// </summary>
	public bool HasLocalSaveForReconnect
	{
		get { return PlayerPrefs.GetInt(KEY_LOCAL_SAVE_FOR_RECONNECT, 0) == 1 && GameSaveManager.IsExist(RECONNECT_SLOT); }
		set { PlayerPrefs.SetInt(KEY_LOCAL_SAVE_FOR_RECONNECT, value ? 1 : 0); }
	}
	#endregion

	#region Mono
	void Awake()
	{
		mInstance = this;
		if (_phoenixSDK == null)
			_phoenixSDK = GetComponent<PhoenixSDK>();
		if (_gameManager == null)
			_gameManager = GetComponent<GameManager>();
		if (_webviewManager == null)
			_webviewManager = GetComponent<WebviewManager>();

		GameSaveManager = new GameSave();
		ListCloudSaveInfo = new List<GameCellDownloadDTO>();

		ControllerConfigManager = new ControllerConfig();
		if (File.Exists(ControllerConfigManager.FILE_PATH))
		{
			ControllerConfigManager.LoadJSON(Json.Deserialize(File.ReadAllText(ControllerConfigManager.FILE_PATH)) as Dictionary<string, object>);
		}
	}

	// Asks once at start whether this client version is still supported; the menus show the forced
	// update prompt while it is not.
	void Start()
	{
		_phoenixSDK.onCheckNewVersionAvaiable(GameConfigs.gameKey, GameConfigs.GameClientVersion, PhoenixSDK.PlatformOS.Android,
			result =>
			{
				PlayerPrefs.SetInt(GameConfigs.KEY_IS_NEW_VERSION_AVAILABLE, result.supported ? 0 : 1);
				PlayerPrefs.SetString(GameConfigs.KEY_URL_NEW_VERSION, result.downloadUrl);
			},
			(code, message) => PhoenixDebug.Log("[AccountManager] onCheckNewVersionAvaiable failed: " + code + " " + message));
	}

	void Update()
	{
		if (mSyncDeadline > 0f && Time.time > mSyncDeadline)
		{
			_CallSyncCallbacks(false, ESaveSyncingError.TIMEOUT);
		}
	}
	#endregion

	#region Sign in
	/// <summary>
	/// Signs in to the game server with a Play Games auth code, then does what follows a sign-in:
	/// the role is read, the loading dialog closed, the saves synced and a waiting purchase resumed.
	/// </summary>
	public void LoginGooglePlay(string authCode)
	{
		_phoenixSDK.AuthenticateGG(authCode,
			token =>
			{
				ServicesManager.Instance.SetSignInStatus(true);
				// The role decides the paid flags, so it is read before anything goes on.
				_phoenixSDK.GetUserID_New(playerId => _OnLoggedIn(), (code, message) => _OnLoggedIn());
			},
			(code, message) =>
			{
				PhoenixDebug.LogError("[AccountManager] LoginGooglePlay failed: " + code + " " + message);
				_CloseLoadingDialog();
				ServicesManager.Instance.isSigningServer = false;
				buyAfterLogin = false;
				_gameManager.CreateConfirmationDialog(string.Empty, MyLocalizationManager.LoadKey("_DIALOG_TITLE_SIGN_IN_ERROR"), MyLocalizationManager.LoadKey("_DIALOG_CONTENT_SIGN_IN_ERROR_GAME_SERVER"), null);
			});
	}

	void _OnLoggedIn()
	{
		ServicesManager services = ServicesManager.Instance;
		_CloseLoadingDialog();
		services.isSigningServer = false;
		if (services.updateButtonStatusAction != null)
		{
			services.updateButtonStatusAction(true);
		}
		IsReadyToPromptForCloudSaveTransfer = true;
		if (IsCloudSave)
		{
			SyncSave();
		}
		else
		{
			_LoadCloudSaveInfo(null);
		}
		_RefreshMainMenu();

		if (buyAfterLogin)
		{
			buyAfterLogin = false;
			DialogDorbetorForever offer = FindObjectOfType<DialogDorbetorForever>();
			if (offer != null)
			{
				offer.OnButtonBuyPremiumClicked(true);
			}
		}
	}

	public void SignOutGenesis()
	{
		// Drops the token and resets the stored role to free.
		_phoenixSDK.ClearToken();
		ListCloudSaveInfo.Clear();
		for (int i = 0; i < GameSave.MAX_SLOT; i++)
		{
			PlayerPrefs.DeleteKey(KEY_CLOUD_CELL_OF_SLOT + i);
		}
	}

	public void OnLogOut()
	{
		IsLocalPaidUser = false;
		IsSaveSyncing = false;
		IsReadyToPromptForCloudSaveTransfer = false;
		buyAfterLogin = false;
		_RefreshMainMenu();
	}
	#endregion

	#region Role and purchases
	public int GetUserRole()
	{
		return _phoenixSDK.UserRole;
	}

	/// <summary>
	/// Has the game server check a store purchase. Answers the payment id, or "ERROR:&lt;code&gt;".
	/// </summary>
	public void VerifyGooglePayment(Purchase purchase, string currencyCode, Action<string> callback, bool isSubscription)
	{
		_phoenixSDK.CheckPaymentGG(isSubscription, purchase.PackageName, purchase.Sku, purchase.Token, purchase.OrderId, currencyCode,
			paymentId => callback(paymentId),
			(code, message) =>
			{
				PhoenixDebug.Log("[AccountManager] CheckPaymentGG failed: " + code + " " + message);
				callback("ERROR:" + code);
			});
	}

	/// <summary>
	/// Raises the player's role for a verified payment. Answers the player id, or "ERROR:&lt;code&gt;"
	/// (120: the payment is already used).
	/// </summary>
	public void ClampUserRole(string paymentID, Action<string> callback)
	{
		_phoenixSDK.ClampUserRole(paymentID,
			playerId =>
			{
				// IAPManager consumes the store item once it is clamped to this player.
				PlayerPrefs.SetString(KEY_PREVIOUSLY_CLAMPED_USER, PlayGamesPlatform.Instance.localUser.id);
				callback(playerId);
			},
			(code, message) =>
			{
				PhoenixDebug.Log("[AccountManager] ClampUserRole failed: " + code + " " + message);
				callback("ERROR:" + code);
			});
	}

	/// <summary>
	/// Restores purchases: the store's purchases are verified and clamped to the account, then the
	/// role is read back from the server, which alone decides the result.
	/// </summary>
	public void CheckPurchase(Purchase removeAdsThisGame, Purchase removeAdsAllGames, Action<bool> callback)
	{
		_CloseLoadingDialog();
		GameManager.mLoadingDialog = _gameManager.CreateLoadingDialog(string.Empty, MyLocalizationManager.LoadKey("_DIALOG_PURCHASE_NO_ADS_PROCESSING"));
		GameManager.mLoadingDialog.SetActiveButton(false);

		_ClampPurchase(removeAdsThisGame, false, () => _ClampPurchase(removeAdsAllGames, true, () =>
			_phoenixSDK.GetUserID_New(playerId => _OnPurchaseChecked(callback), (code, message) => _OnPurchaseChecked(callback))));
	}

	void _ClampPurchase(Purchase purchase, bool isSubscription, Action onDone)
	{
		if (purchase == null)
		{
			onDone();
			return;
		}
		string currencyCode = removeAdsThisGameCachedDetails != null ? removeAdsThisGameCachedDetails.CurrencyCode : string.Empty;
		VerifyGooglePayment(purchase, currencyCode, paymentId =>
		{
			if (string.IsNullOrEmpty(paymentId) || paymentId.Contains("ERROR:"))
				onDone();
			else
				ClampUserRole(paymentId, result => onDone());
		}, isSubscription);
	}

	void _OnPurchaseChecked(Action<bool> callback)
	{
		_CloseLoadingDialog();
		if (IsPaidUser)
		{
			string content = MyLocalizationManager.LoadKey(IsPremiumUser ? "_DIALOG_CONTENT_REMOVE_ADS_THIS_GAME" : "_DIALOG_CONTENT_REMOVE_ADS_ALL_GAME");
			_gameManager.CreateConfirmationDialog(string.Empty, MyLocalizationManager.LoadKey("_REMOVE_ADS_TITLE"), content, null);
			_RefreshMainMenu();
		}
		else
		{
			_gameManager.CreateConfirmationDialog(string.Empty, MyLocalizationManager.LoadKey("_DIALOG_TITLE_RESTORE_PURCHASE_ERROR"), MyLocalizationManager.LoadKey("_DIALOG_CONTENT_RESTORE_PURCHASE_ERROR"), null);
		}
		if (callback != null)
		{
			callback(IsPaidUser);
		}
	}

	/// <summary>
	/// Called when the store inventory arrives: keeps the no-ads product's price details.
	/// </summary>
	public void SetSKUDetails()
	{
		Inventory inventory = IAPManager.getInventoryInstance();
		SkuDetails details = inventory != null ? inventory.GetSkuDetails(IAPManager.SKU_REMOVE_ADS_THIS_GAME) : null;
		if (details != null)
		{
			removeAdsThisGameCachedDetails = new CachedSKUDetails { Price = details.Price, ItemType = details.ItemType, CurrencyCode = details.CurrencyCode };
		}
	}
	#endregion

	#region Age and news
	public void UpdateUserAge(int age)
	{
		_phoenixSDK.UpdateUserAge(age,
			serverAge => PhoenixDebug.Log("[AccountManager] age on server: " + serverAge),
			(code, message) => PhoenixDebug.Log("[AccountManager] UpdateUserAge failed: " + code + " " + message));
	}

	public void LoadNewsUpdate()
	{
		StartCoroutine(_LoadNewsUpdate());
	}

	/// <summary>
	/// The check page answers a marker of the latest news; news is new while that marker differs
	/// from the last one the player opened.
	/// </summary>
	IEnumerator _LoadNewsUpdate()
	{
		WWW www = new WWW(_webviewManager.LinkCheckNews);
		yield return www;
		if (www.error == null && !string.IsNullOrEmpty(www.text))
		{
			mLatestNews = www.text;
			mIsNewNews = mLatestNews != PlayerPrefs.GetString(KEY_NEWS_SEEN, string.Empty);
		}
	}

	string _ReadRegion(string detected, string key)
	{
		if (string.IsNullOrEmpty(detected))
		{
			return PlayerPrefs.GetString(key, string.Empty);
		}
		PlayerPrefs.SetString(key, detected);
		return detected;
	}
	#endregion

	#region Saves
	/// <summary>
	/// Saves the running game to a slot, and to its cloud cell when cloud save is on. Without a
	/// connection the game goes to the reconnect slot instead, for the menu to offer later.
	/// </summary>
	public void SaveGame(int slotIndex, Action<bool> callback)
	{
		bool offline = !NetworkManager.Instance.IsConnect;
		int slot = offline ? RECONNECT_SLOT : slotIndex;
		GameSaveManager.Save(slot, status =>
		{
			if (status)
			{
				GameSaveManager.SetSlotModifyTime(slot, MyTime.ConvertDateLocalTimeToUnixTime(DateTime.UtcNow));
				if (offline)
				{
					HasLocalSaveForReconnect = true;
				}
			}
			// A failed upload is only logged: the game is saved on the device either way.
			if (status && !offline && IsAuthenticated && IsCloudSave)
				_UploadSlot(slot, uploaded => callback(true));
			else
				callback(status);
		});
	}

	/// <summary>
	/// Moves the reconnect save into a slot and uploads it to that slot's cloud cell.
	/// </summary>
	public void UploadLocalSave(int slotIndex, Action<bool> callback)
	{
		GameSave gameSave = GameSaveManager;
		if (!gameSave.IsExist(RECONNECT_SLOT))
		{
			callback(false);
			return;
		}
		long saveTime = gameSave.GetSlotModifyTime(RECONNECT_SLOT);
		gameSave.Move(RECONNECT_SLOT, slotIndex);
		gameSave.SetSlotModifyTime(slotIndex, saveTime);
		_UploadSlot(slotIndex, callback);
	}

	/// <summary>
	/// Cell i of the cloud list is slot i's, as the save dialogs pair them: a slot uploads to the
	/// cell it recorded, else to its listed cell (so a second device updates the same cell), else
	/// to a new cell, which the list puts last; a failed upload forgets the recorded cell.
	/// </summary>
	void _UploadSlot(int slotIndex, Action<bool> callback)
	{
		GameSave gameSave = GameSaveManager;
		string cellKey = KEY_CLOUD_CELL_OF_SLOT + slotIndex;
		int listed = ListCloudSaveInfo.Count;
		string cellID = PlayerPrefs.GetString(cellKey, slotIndex < listed ? ListCloudSaveInfo[slotIndex].gameCellId : null);
		if (string.IsNullOrEmpty(cellID) && listed < slotIndex)
		{
			// The slots before this one get their cells first: an empty file (no save, as
			// GameSave counts it) where a slot has none.
			if (!File.Exists(gameSave.GetSlotPath(listed)))
				File.WriteAllBytes(gameSave.GetSlotPath(listed), new byte[0]);
			_UploadSlot(listed, uploaded =>
			{
				if (uploaded && ListCloudSaveInfo.Count > listed)
					_UploadSlot(slotIndex, callback);
				else
					callback(false);
			});
			return;
		}
		long updateTime = gameSave.GetSlotModifyTime(slotIndex);
		_phoenixSDK.UploadSave_New(gameSave.GetSlotPath(slotIndex), cellID, gameSave.GetSlotChecksum(slotIndex), gameSave.GetSlotPlaytime(slotIndex) / 60, updateTime, PhoenixSDK.PlatformOS.Android,
			cell =>
			{
				PlayerPrefs.SetString(cellKey, cell.gameCellId);
				gameSave.SetLastCloudSaveTimeOfSlot(slotIndex, updateTime);
				_LoadCloudSaveInfo(() => callback(true));
			},
			(code, message) =>
			{
				PhoenixDebug.Log("[AccountManager] upload of slot " + slotIndex + " failed: " + code + " " + message);
				PlayerPrefs.DeleteKey(cellKey);
				callback(false);
			});
	}

	void _LoadCloudSaveInfo(Action onDone)
	{
		_phoenixSDK.GetGameCellList_New(
			cells =>
			{
				ListCloudSaveInfo = cells != null ? new List<GameCellDownloadDTO>(cells) : new List<GameCellDownloadDTO>();
				if (onDone != null)
					onDone();
			},
			(code, message) =>
			{
				PhoenixDebug.Log("[AccountManager] cloud save list failed: " + code + " " + message);
				if (onDone != null)
					onDone();
			});
	}

	/// <summary>
	/// Starts a cloud sync unless one is running: the player's cloud cells are listed and each
	/// brought into its slot. IsSaveSyncing stays true until it ends, which may be at once (when
	/// not signed in).
	/// </summary>
	public void SyncSave()
	{
		if (IsSaveSyncing)
		{
			return;
		}
		IsSaveSyncing = true;
		// A sync that the player stopped waiting for may still answer; only the latest one counts.
		int syncID = ++mSyncCount;
		if (!IsAuthenticated)
		{
			_OnSyncEnded(syncID, false, ESaveSyncingError.ERROR);
			return;
		}
		_phoenixSDK.GetGameCellList_New(
			cells =>
			{
				ListCloudSaveInfo = cells != null ? new List<GameCellDownloadDTO>(cells) : new List<GameCellDownloadDTO>();
				StartCoroutine(_DownloadCells(syncID));
			},
			(code, message) =>
			{
				PhoenixDebug.Log("[AccountManager] cloud save list failed: " + code + " " + message);
				_OnSyncEnded(syncID, false, ESaveSyncingError.ERROR);
			});
	}

	/// <summary>
	/// Cell i is downloaded into slot i when that slot has no save or an older one; the cell and
	/// its time are then recorded as an upload records them.
	/// </summary>
	IEnumerator _DownloadCells(int syncID)
	{
		GameSave gameSave = GameSaveManager;
		for (int i = 0; i < GameSave.MAX_SLOT && i < ListCloudSaveInfo.Count; i++)
		{
			GameCellDownloadDTO cell = ListCloudSaveInfo[i];
			long cloudTime = MyTime.ConvertDateTimeToUnixTime(DateTime.ParseExact(cell.dateUpdate, "dd/MM/yyyy HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture));
			if (string.IsNullOrEmpty(cell.url) || (gameSave.IsExist(i) && gameSave.GetSlotModifyTime(i) >= cloudTime))
			{
				continue;
			}
			WWW www = new WWW(cell.url);
			yield return www;
			if (www.error != null)
			{
				PhoenixDebug.Log("[AccountManager] download of cell " + cell.gameCellId + " failed: " + www.error);
				_OnSyncEnded(syncID, false, ESaveSyncingError.ERROR);
				yield break;
			}
			File.WriteAllBytes(gameSave.GetSlotPath(i), www.bytes);
			PlayerPrefs.SetString(KEY_CLOUD_CELL_OF_SLOT + i, cell.gameCellId);
			gameSave.SetSlotModifyTime(i, cloudTime);
			gameSave.SetLastCloudSaveTimeOfSlot(i, cloudTime);
		}
		_OnSyncEnded(syncID, true, ESaveSyncingError.ERROR);
	}

	void _OnSyncEnded(int syncID, bool succeeded, ESaveSyncingError error)
	{
		if (syncID != mSyncCount)
		{
			return;
		}
		IsSaveSyncing = false;
		_CallSyncCallbacks(succeeded, error);
	}

	/// <summary>
	/// One waiting caller at a time is told how the running sync ends; with a timeout it is told
	/// TIMEOUT after that many seconds, while the sync itself goes on.
	/// </summary>
	public void RegisterSaveSyncingCallback(Action onSuccess, Action<ESaveSyncingError> onFail, float timeoutSeconds = 0f)
	{
		mOnSyncSuccess = onSuccess;
		mOnSyncFail = onFail;
		mSyncDeadline = timeoutSeconds > 0f ? Time.time + timeoutSeconds : 0f;
	}

	void _CallSyncCallbacks(bool succeeded, ESaveSyncingError error)
	{
		Action onSuccess = mOnSyncSuccess;
		Action<ESaveSyncingError> onFail = mOnSyncFail;
		mOnSyncSuccess = null;
		mOnSyncFail = null;
		mSyncDeadline = 0f;
		if (succeeded)
		{
			if (onSuccess != null)
				onSuccess();
		}
		else if (onFail != null)
		{
			onFail(error);
		}
	}
	#endregion

	#region Controller config
	/// <summary>
	/// Writes the mapping to the device, and to the player's cloud copy when signed in.
	/// </summary>
	public void SaveControllerConfig()
	{
		string path = ControllerConfigManager.FILE_PATH;
		File.WriteAllText(path, Json.Serialize(ControllerConfigManager.SaveJSON()));
		if (IsAuthenticated)
		{
			_phoenixSDK.UploadControllerConfig(path, _phoenixSDK.ControllerConfigID,
				result => PhoenixDebug.Log("[AccountManager] controller config uploaded"),
				(code, message) => PhoenixDebug.Log("[AccountManager] UploadControllerConfig failed: " + code + " " + message));
		}
	}
	#endregion

	#region Helpers
	void _CloseLoadingDialog()
	{
		if (GameManager.mLoadingDialog != null)
		{
			GameManager.mLoadingDialog.FinishedLoading(string.Empty);
			GameManager.mLoadingDialog = null;
		}
	}

	// The role may have changed: the menu's ads, No-Ads button and alert dots follow it.
	void _RefreshMainMenu()
	{
		MainMenuScene menu = _gameManager.MainMenuScene;
		if (menu != null && menu.GameSceneComponent != null)
		{
			menu.GameSceneComponent.UpdateAds(false);
			menu.GameSceneComponent.UpdateNoAdsButton();
			menu.RefreshAlert();
		}
	}
	#endregion
}
