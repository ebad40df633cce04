/*
 * Wraps an HTTP backend for a Unity game as a MonoBehaviour, covering sign-in through Facebook,
 * Google or Game Center, store receipt checks, player profile calls, two generations of cloud
 * save, and a remote config download. Awake builds the base URLs, and each request runs
 * asynchronously, through UniRx ObservableWWW or, for the config, a WWW coroutine. Network results
 * come back later through OnSucceed or OnFailed callbacks, not return values. Shared state
 * includes the bearer access token set by a successful sign-in, the game data id and user role
 * mirrored in PlayerPrefs, and the downloaded region list and title. The upload entry points need
 * a successful sign-in in the current run first, and the older cloud save path needs Setup to have
 * supplied the game info id.
 */
using UnityEngine;
using System.Collections;
using SimpleJSON;
using UniRx;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;


namespace CaldeZa
{
	/// <summary>
	/// Must live on an active GameObject, because URL and token setup happens in Awake and
	/// DownloadGameConfigFromServer needs StartCoroutine from this component.
	/// </summary>
	public class PhoenixSDK : MonoBehaviour
	{
		#region Public consts
		/// <summary>
		/// Path segments joined to a host in Awake. BASE_AUTH prefixes the sign-in, payment and
		/// price routes, BASE_CLOUD prefixes the cloud save, player and force-update routes, and
		/// BASE_CONFIG prefixes the remote config file.
		/// </summary>
		public const string BASE_AUTH = "gosso";
		public const string BASE_CLOUD = "api";
		public const string BASE_ONLINE = "ceto"; 
		public const string BASE_CONFIG = "PhoenixStandalone"; 
		/// <summary>
		/// Host names. Awake builds the base URLs only from BASE_SERVER_PROD and BASE_CONFIG_PROD.
		/// </summary>
		public const string BASE_SERVER_LOCAL = "localhost";
		public const string BASE_SERVER_DEV = "172.20.10.30";
		public const string BASE_SERVER_STAGING = "stg.server.example";
		public const string BASE_SERVER_PROD = "prd.server.example";
        public const string BASE_CONFIG_PROD = "config-prod.storage.example";
        public const string BASE_CONFIG_STAGING = "config-staging.storage.example";
        public const string BASE_CONFIG_DEV = "config-dev.storage.example";
		/// <summary>
		/// The numeric values go into the "platform" form fields of the newer calls and into the
		/// force-update path. The older ProcessUploadSave sends the member name instead, for
		/// example "Android" rather than 3.
		/// </summary>
		public enum PlatformOS
		{
			UNKNOWN = 0,
			PC = 1,
			iOS = 2,
			Android = 3,
		}
		#endregion

		#region Callbacks
		/// <summary>
		/// errorCode is either the server's code from the response, or one of the local codes when
		/// the request itself throws: 102 (ERR_EXCEPTION), 401 (ERR_UNAUTHORIZE) or 404
		/// (ERR_FILE_NOT_FOUND).
		/// </summary>
		public delegate void OnFailed (int errorCode,string message);
		/// <summary>
		/// Receives the parsed data field of a successful response. It is only invoked when the
		/// caller passed a non-null delegate.
		/// </summary>
		public delegate void OnSucceed<T> (T value);
		#endregion

		#region Public vars
		#endregion

		#region Private consts

		/// <summary>
		/// Each base URL ends with a slash, so request paths are appended without a leading one,
		/// for example BASE_CLOUD_URL + "createGameCell".
		/// </summary>
		private string BASE_AUTHEN_URL;
		private string BASE_CLOUD_URL;
		private string BASE_ONLINE_URL;
		private string BASE_CONFIG_URL;
		
        //ERROR CODE
		const int ERR_EXCEPTION = 102;
		/// <summary>
		/// The older cloud methods accept only this exact status, while _CheckResult also accepts
		/// 201 and 202.
		/// </summary>
		const int ERR_NONE = 200;

		const int ERR_FILE_NOT_FOUND = 404;

		/// <summary>
		/// PlayerPrefs keys. USER_ROLE backs the UserRole property, and GAME_DATA_STRING stores the
		/// game data id once the server creates or returns it.
		/// </summary>
		const string USER_ROLE = "phoenix_user_role";
		const string GAME_DATA_STRING = "phoenix_game_data_id";

		/// <summary>
		/// Written by SaveCloudSaveTimestamp and not read back anywhere in this class.
		/// </summary>
		const string CLOUD_SAVE_LAST_TIMESTAMP = "phoenix_cloud_save_last_timestamp";

		/// <summary>
		/// Month-first local-time format for the cloud save timestamp. Token expiry strings are
		/// parsed with a different, day-first pattern.
		/// </summary>
		const string DATE_TIME_FORMAT = "MM/dd/yyyy HH:mm:ss";

		const int CLOUD_SAVE_INTERVAL = 30;

		#endregion

		#region Private vars
		/// <summary>
		/// Filled from data.playerId by GetUserID_New and ClampUserRole, and handed to their
		/// succeed callbacks.
		/// </summary>
		string _playerID = string.Empty;

		/// <summary>
		/// Shared scratch value. Each sign-in response and each isAccessTokenExpired call
		/// overwrites it with the latest parsed expiry.
		/// </summary>
		DateTime _expireDate = DateTime.UtcNow;

		/// <summary>
		/// Empty after Awake. The stored GAME_DATA_STRING is not copied into this field here, so a
		/// run gets a value only from CreateGameDataID or GetGameData.
		/// </summary>
		string _gameDataID;

		/// <summary>
		/// Set only through Setup. CreateGameDataID and GetGameData send it as gameInfoId, so it
		/// must be set before the older cloud save and controller config calls.
		/// </summary>
		string gameInfoID;

		string HTTP = "http://";
		string HTTPS = "https://";

		#endregion

		#region Public functions

		#endregion

		#region Private functions
		/// <summary>
		/// The URLs are assigned before the certificate is loaded. If the "cert_development"
		/// resource is missing, the cast gives null and reading .text throws, which skips the token
		/// load below.
		/// </summary>
		void Awake ()
		{
			BASE_AUTHEN_URL = HTTPS + BASE_SERVER_PROD + "/" + BASE_AUTH + "/";
			BASE_CLOUD_URL = HTTPS + BASE_SERVER_PROD + "/" + BASE_CLOUD + "/";
			BASE_ONLINE_URL = HTTPS + BASE_SERVER_PROD + "/" + BASE_ONLINE + "/";
			BASE_CONFIG_URL = HTTPS + BASE_CONFIG_PROD + "/" + BASE_CONFIG + "/";
			TextAsset certAsset;
			certAsset = Resources.Load("cert_development") as TextAsset;
			AndroidHttpsHelper.AddCertificate(certAsset.text);
			// Restores the token from a previous run, but isAuthenticated stays false. The upload
			// methods still refuse until a sign-in succeeds again in this run.
			accessToken = PlayerPrefs.GetString(TOKEN_STRING, null);
			_gameDataID = string.Empty;
		}

		void Start ()
		{

		}

		/// <summary>
		/// Only logs. Each caller reports the failure to its own callback afterwards.
		/// </summary>
		void OnException (Exception ex)
		{
			Debug.LogException(ex);
		}

		/// <summary>
		/// Same result as string.IsNullOrEmpty: true for null and for "".
		/// </summary>
		bool IsStrEqualNull(string str)
		{
			return (str == null || str == string.Empty);
		}
        #endregion

        #region Phoenix functions V2

        #region Phoenix Util

        /// <summary>
        /// Country values from the remote config. It is cleared and refilled on each successful
        /// DownloadGameConfig.
        /// </summary>
        List<string> adBlockedRegions = new List<string>();
		/// <summary>
		/// Must be called before UploadSave, UploadControllerConfig or GetGameCellList can create
		/// or look up game data.
		/// </summary>
		public void Setup(string gameInfoID)
        {
            this.gameInfoID = gameInfoID;
        }

		/// <summary>
		/// Reads PlayerPrefs on every access, so it reflects the last stored id even when
		/// _gameDataID is still empty in this run.
		/// </summary>
		public string GameDataID
		{
			get
			{
				return PlayerPrefs.GetString(GAME_DATA_STRING, null);
			}
		}

       
		/// <summary>
		/// The setter saves immediately. Callers raise the value only through Math.Max, and
		/// ClearToken resets it to 0.
		/// </summary>
		public int UserRole 
		{ 
			get{ return PlayerPrefs.GetInt(USER_ROLE,0);}
			private set
			{
				PlayerPrefs.SetInt(USER_ROLE,value);
				PlayerPrefs.Save();
			}
		}

        /// <summary>
        /// Returns a fixed id rather than one read from the server or from PlayerPrefs.
        /// </summary>
        public string ControllerConfigID
        {
            get
            {
                return "580749a2c962bc060ad14853";
            }
        }

		#endregion

		#region Token region
		/// <summary>
		/// PlayerPrefs keys written together by a successful sign-in. ClearToken deletes only
		/// TOKEN_STRING.
		/// </summary>
		const string TOKEN_STRING = "phoenix_access_token";
		const string TOKEN_EXPIRE = "phoenix_token_expire";
		const string TOKEN_REFRESH = "phoenix_refresh_token";

		string accessToken = null;
		/// <summary>
		/// Set to true only inside a successful sign-in callback, and reset by ClearToken.
		/// UploadSave, UploadControllerConfig and UploadSave_New check it.
		/// </summary>
		bool isAuthenticated = false;

		/// <summary>
		/// Resets the role, the in-memory token and the authenticated flag, and removes the stored
		/// token. The stored refresh token and expiry stay in PlayerPrefs.
		/// </summary>
		public void ClearToken()
		{
			UserRole = 0;
			accessToken = null;
			isAuthenticated = false;
			PlayerPrefs.DeleteKey(TOKEN_STRING);
		}

		/// <summary>
		/// The &amp;&amp; short-circuits, so with no token the stored expiry is never parsed. With
		/// a token, the stored TOKEN_EXPIRE must be in the day-first pattern.
		/// </summary>
		public bool isAccessTokenValid()
		{
			bool isValid = !string.IsNullOrEmpty(accessToken) && !isAccessTokenExpired();
			PhoenixDebug.Log("ExpiredToken:: isAccessTokenValid = "+isValid);
			return isValid;
		}

		/// <summary>
		/// Success means HTTP-like 200, 201 or 202 in the body's status field. For example, 201
		/// passes here but fails the != ERR_NONE checks of the older cloud methods.
		/// </summary>
		private bool _CheckResult(int responseCode)
		{
			return ((responseCode == ERR_NONE)
				 || (responseCode == 201)
				 || (responseCode == 202));
		}

		private bool isAccessTokenExpired()
		{
			string tokenExpiredDateStr = string.Empty ;
			tokenExpiredDateStr = PlayerPrefs.GetString(TOKEN_EXPIRE,tokenExpiredDateStr);

			// The parsed value has no time zone. DateTime.Compare looks only at ticks, so the
			// stored wall-clock time is treated as UTC when compared with UtcNow.
			_expireDate = DateTime.ParseExact(tokenExpiredDateStr ,"dd/MM/yyyy HH:mm:ss",CultureInfo.InvariantCulture);
			PhoenixDebug.Log("ExpiredToken:"+_expireDate);
			// Expired means strictly earlier than now. An expiry equal to UtcNow still counts as
			// valid.
			if(DateTime.Compare(_expireDate,DateTime.UtcNow) < 0)
			{
				return true;
			}
			else
			{
				return false;
			}
		}

		public bool IsAuthenticated
		{
			get
			{
				return isAuthenticated;
			}
		}

		#endregion
		#region error code 
		/// <summary>
		/// Public codes passed to OnFailed. Network exceptions in the sign-in and payment calls are
		/// reported as ERR_UNAUTHORIZE.
		/// </summary>
		public const int ERR_UNAUTHORIZE = 401;
		public const int ERR_AUTH_FAILED = 140;
		public const int ERR_TOKEN_INVALID = 141;
		public const int ERR_TOKEN_EXPIRED = 142;
		#endregion

		#region Phoenix login

		/// <summary>
		/// Posts the Facebook token and user id to the auth route. On a valid, unexpired token
		/// result it stores the access token, refresh token and expiry, sets isAuthenticated, and
		/// then calls succeed.
		/// </summary>
		public void AuthenticateFB(string fbToken, string userId, OnSucceed<TokenResult> succeed = null, OnFailed failed=null, string businessToken = null)
        {
            WWWForm form = new WWWForm();
            form.AddField("facebookToken", fbToken);
			form.AddField("userId", userId);
			// A null businessToken is sent as an empty field rather than being left out.
			form.AddField("businessToken",businessToken == null ? string.Empty : businessToken);
			PhoenixDebug.Log(BASE_AUTHEN_URL + "api/auth/facebook");
			IObservable<string> observableWWW = ObservableWWW.Post(BASE_AUTHEN_URL + "api/auth/facebook",form);
            observableWWW.Subscribe(
                x =>
				{
					// Parses the whole body into the shared envelope. status decides success,
					// while code and message are passed through to failed.
					ResultMessage<TokenResult> result = ResultMessage<TokenResult>.CreateFromJSON(x);
					if (_CheckResult(result.status))
						{
							// The expiry string must match dd/MM/yyyy HH:mm:ss. For example,
							// "05/03/..." means 5 March, not May 3.
							_expireDate = DateTime.ParseExact(result.data.expireDate ,"dd/MM/yyyy HH:mm:ss",CultureInfo.InvariantCulture);
							PhoenixDebug.Log("expire date:" + _expireDate);
							// Only a strictly future expiry is stored. Otherwise _expireDate is
							// reset to now, nothing is written, and neither callback runs.
							if (DateTime.Compare(_expireDate, DateTime.UtcNow) > 0)
							{
								isAuthenticated = true;
								// The in-memory token is assigned after PlayerPrefs, so requests
								// made from the succeed callback already carry it.
								// PlayerPrefs.Save is not called here.
								PlayerPrefs.SetString(TOKEN_STRING,result.data.accessToken);
								PlayerPrefs.SetString(TOKEN_REFRESH,result.data.refreshToken);
								PlayerPrefs.SetString(TOKEN_EXPIRE, result.data.expireDate);
								accessToken = result.data.accessToken;
								if(succeed != null){
									succeed(result.data);
								}
							} else {
								_expireDate = DateTime.UtcNow;
							}
						}
						else
						{
							if(failed != null){
								failed(result.code,result.message);
							}
						}
				},
                ex =>
				{
					// The error text passed on is the full exception string, and the code is
					// always ERR_UNAUTHORIZE in this branch.
					OnException(ex);
					if(failed != null){
                        failed(ERR_UNAUTHORIZE, ex.ToString());
                    }
				}
            );
		}

		/// <summary>
		/// Same flow as AuthenticateFB, except it posts the game key and the Google auth code to
		/// the google route.
		/// </summary>
		public void AuthenticateGG(string authCode, OnSucceed<TokenResult> succeed = null, OnFailed failed = null, string businessToken = null)
		{
			WWWForm form = new WWWForm();
			// GameConfigs.gameKey identifies the game. The same value is sent as the X-Game header
			// in the other calls.
			form.AddField("gameKey", GameConfigs.gameKey);
			form.AddField("authCode", authCode);
			PhoenixDebug.Log(BASE_AUTHEN_URL + "api/auth/google");
			IObservable<string> observableWWW = ObservableWWW.Post(BASE_AUTHEN_URL + "api/auth/google", form);
			observableWWW.Subscribe(
                x =>
				{
					ResultMessage<TokenResult> result = ResultMessage<TokenResult>.CreateFromJSON(x);
					if (_CheckResult(result.status))
					{
						_expireDate = DateTime.ParseExact(result.data.expireDate, "dd/MM/yyyy HH:mm:ss", CultureInfo.InvariantCulture);
						PhoenixDebug.Log("expire date:" + _expireDate);
						if (DateTime.Compare(_expireDate, DateTime.UtcNow) > 0)
						{
							isAuthenticated = true;
							PlayerPrefs.SetString(TOKEN_STRING, result.data.accessToken);
							PlayerPrefs.SetString(TOKEN_REFRESH, result.data.refreshToken);
							PlayerPrefs.SetString(TOKEN_EXPIRE, result.data.expireDate);
							accessToken = result.data.accessToken;
							PhoenixDebug.Log("AuthenticateGG accessToken received");
							if(succeed != null){
                            	succeed(result.data);
							}
						}
						else
						{
							_expireDate = DateTime.UtcNow;
						}
					}
					else
					{
						if (failed != null)
						{
							failed(result.code, result.message);
						}
					}
				},
				ex =>
				{
					OnException(ex);
					if (failed != null)
					{
						failed(ERR_UNAUTHORIZE, ex.ToString());
					}
				}
				);
		}

		/// <summary>
		/// Forwards the Game Center identity verification fields unchanged to the apple route,
		/// together with the game key. Response handling matches the other sign-in methods.
		/// </summary>
		public void AuthenticateGameCenter(string publicKeyURL, string playerID, string bundleID, string timestamp, string salt, string signature, string playerName, OnSucceed<TokenResult> succeed = null, OnFailed failed = null, string businessToken = null)
		{
			WWWForm form = new WWWForm();
			form.AddField("publicKeyURL", publicKeyURL); 
			form.AddField("playerID", playerID);
			form.AddField("bundleID", bundleID);
			form.AddField("timestamp", timestamp);
			form.AddField("salt", salt);
			form.AddField("signature", signature);
			form.AddField("playerName", playerName);
			form.AddField("gameKey", GameConfigs.gameKey);
			PhoenixDebug.Log(BASE_AUTHEN_URL + "api/auth/apple");
			IObservable<string> observableWWW = ObservableWWW.Post(BASE_AUTHEN_URL + "api/auth/apple", form);
			observableWWW.Subscribe(
                x =>
				{
					PhoenixDebug.Log("AuthenticateGameCenter response received");
					ResultMessage<TokenResult> result = ResultMessage<TokenResult>.CreateFromJSON(x);

					if (_CheckResult(result.status))
					{
						_expireDate = DateTime.ParseExact(result.data.expireDate, "dd/MM/yyyy HH:mm:ss", CultureInfo.InvariantCulture);
						PhoenixDebug.Log("expire date:" + _expireDate + "now: " + DateTime.UtcNow);
						if (DateTime.Compare(_expireDate, DateTime.UtcNow) > 0)
						{
							isAuthenticated = true;
							PlayerPrefs.SetString(TOKEN_STRING, result.data.accessToken);
							PlayerPrefs.SetString(TOKEN_REFRESH, result.data.refreshToken);
							PlayerPrefs.SetString(TOKEN_EXPIRE, result.data.expireDate);
							accessToken = result.data.accessToken;
							PhoenixDebug.Log("AuthenticateGameCenter accessToken received");
							if (succeed != null)
							{
								succeed(result.data);
							}
						}
						else
						{
							_expireDate = DateTime.UtcNow;
						}
					}
					else
					{
						if (failed != null)
						{
							failed(result.code, result.message);
						}
					}
				},
				ex =>
				{
					// The message is logged here before OnException logs the full exception.
					PhoenixDebug.Log("AuthenticateGameCenter.Exception: " + ex.Message);
					OnException(ex);
					if (failed != null)
					{
						failed(ERR_UNAUTHORIZE, ex.ToString());
					}
				}
				);
		}
        #endregion

        #region Payment
		/// <summary>
		/// Posts an App Store receipt with the current bearer token. isSupscription picks the
		/// subscription or product route, and succeed receives the data field as a string.
		/// </summary>
		public void CheckPaymentApple(bool isSupscription, string receiptData, string currencyCode, OnSucceed<string> succeed = null, OnFailed failed = null, string businessToken = null)
		{
			WWWForm form = new WWWForm();
			form.AddField("receiptData", receiptData);
			form.AddField("currencyCode", currencyCode);
			Dictionary<string, string> headers = new Dictionary<string, string>();
			// Built from the token at call time. If no sign-in happened, the header becomes
			// "Bearer " with an empty token.
			headers.Add("X-Authorization", "Bearer " + this.accessToken);
			headers["X-Game"] = GameConfigs.gameKey;

			string url = BASE_AUTHEN_URL + "api/payments/apple/";

            // For example, isSupscription = true gives BASE_AUTHEN_URL +
            // "api/payments/apple/subscription".
            if (isSupscription)
            {
                url += "subscription";
            }
            else
            {
                url += "product";
            }

			PhoenixDebug.Log("CheckPaymentApple: " + url);
            IObservable<string> observableWWW = ObservableWWW.Post(url, form, headers);    
			observableWWW.Subscribe(
                x =>
				{
					ResultMessage<string> result = ResultMessage<string>.CreateFromJSON(x);
					if (_CheckResult(result.status))
					{
						if(succeed != null){
							succeed(result.data);
						}
					}
					else
					{
                        if (failed != null)
                        {
                            failed(result.code, result.message);
                        }
                    }
				},
				ex =>
				{
					
					OnException(ex);
					if(failed != null){
                        failed(ERR_UNAUTHORIZE, ex.ToString());
                    }
				}
            );
			// Runs as soon as the request is started, before any response arrives.
			PhoenixDebug.Log("CheckPaymentAppleProduct.EndFunction");

		}

		/// <summary>
		/// Posts the receipt to the restore route. On success it hands the parsed list of restored
		/// items to succeed.
		/// </summary>
		public void RestorePurchaseApple(string receiptData, string currencyCode, OnSucceed<List<IOSRestorePurchaseItemData>> succeed = null, OnFailed failed = null, string businessToken = null)
		{
			WWWForm form = new WWWForm();
			form.AddField("receiptData", receiptData);
			form.AddField("currencyCode", currencyCode);
			Dictionary<string, string> headers = new Dictionary<string, string>();
			headers.Add("X-Authorization", "Bearer " + this.accessToken);
			headers["X-Game"] = GameConfigs.gameKey;

			string url = BASE_AUTHEN_URL + "api/payments/apple/restore";

			PhoenixDebug.Log("RestorePurchaseApple: " + url);
			IObservable<string> observableWWW = ObservableWWW.Post(url, form, headers);    
			observableWWW.Subscribe(
				x =>
				{
					PhoenixDebug.Log("RestorePurchaseApple.JSON: " + x);
					ResultMessage<List<IOSRestorePurchaseItemData>> result = ResultMessage<List<IOSRestorePurchaseItemData>>.CreateFromJSON(x);
					if (_CheckResult(result.status))
					{
						PhoenixDebug.Log("RestorePurchaseApple.JSON.data: " + result.data);
						if(succeed != null){
							succeed(result.data);
						}
					}
					else
					{
						if (failed != null)
						{
							// Unlike the other methods, this reports result.status as the error
							// code and an empty message.
							failed(result.status, "");
						}
					}
				},
				ex =>
				{
					PhoenixDebug.Log("RestorePurchaseApple exception: " + ex.ToString());
					OnException(ex);
					if(failed != null){
						failed(ERR_UNAUTHORIZE, ex.ToString());
					}
				}
			);
			PhoenixDebug.Log("RestorePurchaseApple.EndFunction");

		}

		/// <summary>
		/// Posts a Google Play purchase for server-side checking. The route is chosen the same way
		/// as in CheckPaymentApple.
		/// </summary>
		public void CheckPaymentGG(bool isSupscription, string packageName, string sku, string purchaseToken, string orderId, string currencyCode, OnSucceed<string> succeed = null, OnFailed failed = null, string businessToken = null)
		{
			WWWForm form = new WWWForm();
			form.AddField("packageName", packageName);
			form.AddField("sku", sku);
			form.AddField("purchaseToken", purchaseToken);
			form.AddField("currencyCode", currencyCode);

			// An empty orderId is replaced with "TEST_" plus an 18-digit timestamp, so the field
			// is never blank. For example, the result is 23 characters long.
			if (string.IsNullOrEmpty(orderId))
			{
				string testString = "TEST_";
				testString += GetTimestamp(DateTime.UtcNow);
				form.AddField("orderId", testString);
			}
			else
			{
				form.AddField("orderId", orderId);
			}
			Dictionary<string, string> headers = new Dictionary<string, string>();
			headers.Add("X-Authorization", "Bearer " + this.accessToken);
			headers["X-Game"] = GameConfigs.gameKey;

			string url = BASE_AUTHEN_URL + "api/payments/google/";

			if (isSupscription)
			{
				url += "subscription";
			}
			else
			{
				url += "product";
			}

			PhoenixDebug.Log("CheckPaymentGG: " + url);
			IObservable<string> observableWWW = ObservableWWW.Post(url, form, headers);
			observableWWW.Subscribe(
				x =>
				{
					PhoenixDebug.Log("CheckPaymentGG.JSON: " + x);
					ResultMessage<string> result = ResultMessage<string>.CreateFromJSON(x);
					if (_CheckResult(result.status))
					{
						if (succeed != null)
						{
							succeed(result.data);
						}
					}
					else
					{
						if (failed != null)
						{
							failed(result.code, result.message);
						}
					}
				},
				ex =>
				{
					OnException(ex);
					if (failed != null)
					{
						failed(ERR_UNAUTHORIZE, ex.ToString());
					}
				}
			);
		}

		public void GetActivePaymentItems(OnSucceed<List<PaymentItemDTO>> succeed = null, OnFailed failed = null, string businessToken = null)
		{
			WWWForm form = new WWWForm();
			Dictionary<string, string> headers = new Dictionary<string, string>();
			headers.Add("X-Authorization", "Bearer " + this.accessToken);
			headers["X-Game"] = GameConfigs.gameKey;

			// GET despite the WWWForm above, which is never attached. Only the headers travel with
			// the request.
			string url = BASE_AUTHEN_URL + "api/payments/google/items";
			PhoenixDebug.Log(url);
			IObservable<string> observableWWW = ObservableWWW.Get(url, headers);
			observableWWW.Subscribe(
				x =>
				{
					PhoenixDebug.Log("GetActivePaymentItems.JSON: " + x.ToString());
					ResultMessage<List<PaymentItemDTO>> result = ResultMessage<List<PaymentItemDTO>>.CreateFromJSON(x);
					if (_CheckResult(result.status))
					{
						PhoenixDebug.Log("GetActivePaymentItems success");
						if (succeed != null)
						{
							succeed(result.data);
						}
					}
					else
					{
						if (failed != null)
						{
							failed(result.code, result.message);
						}
					}
				},
				ex =>
				{
					OnException(ex);
					if (failed != null)
					{
						failed(ERR_UNAUTHORIZE, ex.ToString());
					}
				}
			);
		}
        #endregion

        /// <summary>
        /// yyyyMMddHHmmssffff gives 4+2+2+2+2+2+4 = 18 digits, ending in ten-thousandths of a
        /// second, so two calls within the same 0.1 ms give the same string.
        /// </summary>
        string GetTimestamp(DateTime value)
		{
			return value.ToString("yyyyMMddHHmmssffff");
		}
        #endregion

        #region Phoenix Cloud Save

       /// <summary>
       /// Older delete. It posts the cell id to deleteGameCell and succeeds only when status is
       /// exactly 200.
       /// </summary>
       public void DeleteSave(string cellID, OnSucceed<CloudGameDataResult> succeed = null, OnFailed failed = null)
        {
			WWWForm form = new WWWForm();
			form.AddField("gameCellId", cellID);
			// Starts from form.headers so the form's own Content-Type travels with the raw
			// form.data bytes. The auth and game headers are then added to that copy.
			Dictionary<string, string> headers = form.headers;
			headers ["X-Authorization"] = "Bearer " + accessToken;
			headers["X-Game"] = GameConfigs.gameKey;
            IObservable<string> observableWWW = ObservableWWW.Post(BASE_CLOUD_URL + "deleteGameCell", form.data, headers);
            observableWWW.Subscribe(
                x =>
				{
					ResultMessage<CloudGameDataResult> result = ResultMessage<CloudGameDataResult>.CreateFromJSON(x);
					if(result.status != ERR_NONE){
						if (failed != null)
						{
							failed(result.code,result.message);
						}
					}
					else
					{
						if(succeed != null){
							succeed(result.data);
						}
					}
				},
                ex =>
				{
					if (failed != null)
					{
						failed(ERR_EXCEPTION,ex.ToString());
					}
				}
                );
        }

		/// <summary>
		/// Older upload chain. It checks sign-in, then ensures a game data id (creating one if
		/// needed), then ensures a cell (creating one if cellID is empty), and finally hands off to
		/// ProcessUploadSave.
		/// </summary>
		public void UploadSave(string localFilePath, string cellID, int hoursPlayed, PlatformOS os, OnSucceed<CloudCellUploadResult> succeed = null, OnFailed failed =null)
         {
			if(!IsAuthenticated){
				if(failed != null){
					failed(ERR_UNAUTHORIZE, "Unauthorized");
				}
				return;
			}
			// The timestamp is written before any request, so it changes even when the upload
			// later fails.
			SaveCloudSaveTimestamp();
			// Because _gameDataID is empty after Awake, the first call in a run takes the
			// CreateGameDataID branch unless GetGameCellList already filled it.
			if (!IsStrEqualNull(_gameDataID))
            {
				if(IsStrEqualNull(cellID)){
					// The cell id comes from the server's create response, and the original empty
					// cellID is discarded.
					CreateGameCell (delegate(CloudCellDataResult gameCell) {
						ProcessUploadSave(localFilePath, gameCell._id, hoursPlayed, os, succeed, failed);
					}, failed);
				}
				else{
					ProcessUploadSave(localFilePath,cellID, hoursPlayed, os, succeed, failed);
				}
            }
            else
            {
				CreateGameDataID(gameInfoID, 
					(CloudGameDataResult result) => 
					{
						PhoenixDebug.Log("GameDataID: " + result._id);
						// The id is kept in memory and persisted, so later calls in this run skip
						// CreateGameDataID.
						_gameDataID = result._id;
						PlayerPrefs.SetString(GAME_DATA_STRING, _gameDataID);
						PlayerPrefs.Save();
						if(IsStrEqualNull(cellID)){
							CreateGameCell (delegate(CloudCellDataResult gameCell) {
								ProcessUploadSave(localFilePath, gameCell._id, hoursPlayed, os, succeed, failed);
							}, failed);
						}
						else{
							ProcessUploadSave(localFilePath,cellID, hoursPlayed, os, succeed, failed);
						}
					},
					(int errorCode,string msg) =>
					{
						PhoenixDebug.Log("ErrorCode: " + errorCode + " Msg: " + msg);
						if(failed != null){
							failed(errorCode,msg);
						}
					}
				);
            }
        }

		/// <summary>
		/// Unconditionally returns true, so ProcessUploadSaveData_New always goes on to the
		/// metadata request.
		/// </summary>
		public bool CheckCloudSaveInterval()
		{
			return true;
		}

		void SaveCloudSaveTimestamp()
		{
			// Uses local time (DateTime.Now), not UTC, in month-first format.
			string timeValue = System.DateTime.Now.ToString(DATE_TIME_FORMAT);
			PhoenixDebug.Log("Save cloud interval: " + timeValue);
			PlayerPrefs.SetString(CLOUD_SAVE_LAST_TIMESTAMP, timeValue);
		}

		void ProcessUploadSave(string localFilePath,string cellID, int hoursPlayed, PlatformOS os, OnSucceed<CloudCellUploadResult> succeed = null, OnFailed failed = null)
		{
			// Load the data
			IObservable<byte[]> observable = ObservableWWW.GetAndGetBytes("file:///" + localFilePath);
			// The upload is nested inside the file-read callback, so it starts only after the
			// whole file is in memory.
			observable.Subscribe(bytes =>
				{
					PhoenixDebug.Log("Loaded file successfully: " + bytes.Length);
					WWWForm form = new WWWForm();
					// The server always sees the file name "save" and type text/plain, whatever
					// the local file is called.
					form.AddBinaryData("file", bytes, "save", "text/plain");
					form.AddField("gameCellId", cellID);
					form.AddField("hoursNumber", hoursPlayed);

					// Sends the enum member's name. For example, PlatformOS.iOS becomes "iOS",
					// while the newer calls send (int)os, which is 2.
					form.AddField("platformOs", Enum.GetName(typeof(PlatformOS), os));
					Dictionary<string, string> headers = form.headers;
					headers ["X-Authorization"] = "Bearer " + accessToken;
					headers["X-Game"] = GameConfigs.gameKey;
					IObservable<string> observableWWW = ObservableWWW.Post(BASE_CLOUD_URL + "saveGameCell", form.data, headers);
					observableWWW.Subscribe(
						x =>
						{
							ResultMessage<CloudCellUploadResult> result = ResultMessage<CloudCellUploadResult>.CreateFromJSON(x);
							if (result.status != ERR_NONE)
							{
								if (failed != null)
								{
									failed(result.code,result.message);
								}
							}
							else
							{
								PhoenixDebug.Log("Uploaded to cloud");
								if (succeed != null)
								{

									succeed(result.data);
								}
							}
						},
						ex =>
						{
							OnException(ex);
							if (failed != null)
							{
								failed(ERR_EXCEPTION, ex.ToString());
							}
						}
					);
				},
				ex =>
				{
					// Any read failure, not only a missing file, is reported as ERR_FILE_NOT_FOUND
					// with a fixed message.
					Debug.LogException(ex);
					if (failed != null)
					{
						failed(ERR_FILE_NOT_FOUND, "File not found");
					}
				}
			);
		}

		/// <summary>
		/// Asks the server to create game data for gameInfoID. Callers store the returned _id as
		/// _gameDataID.
		/// </summary>
		void CreateGameDataID(string gameInfoID,OnSucceed<CloudGameDataResult> succeed = null, OnFailed failed=null)
        {
            WWWForm form = new WWWForm();
            form.AddField("gameInfoId", gameInfoID);
			Dictionary<string, string> headers = form.headers;
			headers["X-Authorization"] = "Bearer " + accessToken;
			headers["X-Game"] = GameConfigs.gameKey;
            IObservable<string> observableWWW = ObservableWWW.Post(BASE_CLOUD_URL + "createGameData", form.data, headers);
			observableWWW.Subscribe(
                x =>
				{
					ResultMessage<CloudGameDataResult> result = ResultMessage<CloudGameDataResult>.CreateFromJSON(x);
					if(result.status != ERR_NONE){
						if (failed != null)
						{
							failed(result.code,result.message);
						}
					}
					else
					{
						if(succeed != null){
							succeed(result.data);
						}
					}
				},
                ex =>
				{
					if (failed != null)
					{
						failed(ERR_EXCEPTION,ex.ToString());
					}
				}
                );
        }

		/// <summary>
		/// Creates a cell under the current _gameDataID, so callers make sure that field is set
		/// first.
		/// </summary>
		void CreateGameCell(OnSucceed<CloudCellDataResult> succeed = null, OnFailed failed=null)
        {
            WWWForm form = new WWWForm();
            form.AddField("gameDataId", _gameDataID);
			Dictionary<string, string> headers = form.headers;
			headers["X-Authorization"] = "Bearer " + accessToken;
			headers["X-Game"] = GameConfigs.gameKey;
            IObservable<string> observableWWW = ObservableWWW.Post(BASE_CLOUD_URL + "createGameCell", form.data, headers);
            observableWWW.Subscribe(
                x =>
				{
					ResultMessage<CloudCellDataResult> result = ResultMessage<CloudCellDataResult>.CreateFromJSON(x);
					if(result.status != ERR_NONE){
						if (failed != null)
						{
							failed(result.code,result.message);
						}
					}
					else
					{
						if(succeed != null){
							succeed(result.data);
						}
					}
				},
                ex =>
				{
					OnException(ex);
					if(failed != null){
						failed(ERR_EXCEPTION,ex.ToString());
					}
				}
                );
		}

		/// <summary>
		/// Fetches the cells of the current _gameDataID. The envelope is parsed once for status,
		/// then the datas array is cut out and parsed again with JsonUtility.
		/// </summary>
		void GetListGameCell(OnSucceed<IList<CloudCellDataResult>> succeed = null, OnFailed failed=null)
		{
			Dictionary<string, string> headers = new Dictionary<string, string>();
			headers.Add("X-Authorization", "Bearer " + accessToken);
			headers["X-Game"] = GameConfigs.gameKey;
			PhoenixDebug.Log("Call: " +BASE_CLOUD_URL + "getGameCellByGameData?gameDataId=" + _gameDataID);
			IObservable<string> observableWWW = ObservableWWW.Get(BASE_CLOUD_URL + "getGameCellByGameData?gameDataId=" + _gameDataID, headers);

			observableWWW.Subscribe(
				x =>
				{
					// Parsing with a string data type is only used here to read status, code and
					// message.
					ResultMessage<string> firstStageResult = ResultMessage<string>.CreateFromJSON(x);
					if (firstStageResult.status != ERR_NONE)
					{
						if (failed != null)
						{
							failed(firstStageResult.code, firstStageResult.message);
						}
					}
					else
					{
						// JsonUtility cannot read the envelope's array directly, so a new object
						// is built. start is the quote before "datas" and end is the last ']'. For
						// example, {"status":200,"datas":[{..}]} becomes {"datas":[{..}]}.
						string adjustJson = "{";
						int start = x.IndexOf("datas") - 1;
						int end = x.LastIndexOf("]");
						adjustJson += x.Substring(start, end - start + 1) + "}";
						CloudCellCollection result = JsonUtility.FromJson<CloudCellCollection>(adjustJson);
						if (succeed != null)
						{
							succeed(result.datas);
						}
					}
				},
				ex =>
				{
					OnException(ex);
					if (failed != null)
					{
						failed(ERR_EXCEPTION, ex.ToString());
					}
				}
				);
				}

		/// <summary>
		/// Looks up game data for gameInfoID. The response can hold a single object or an array,
		/// and both cases are returned to succeed as an array.
		/// </summary>
		void GetGameData(OnSucceed<CloudGameDataResult[]> succeed = null, OnFailed failed = null)
		{
            WWWForm form = new WWWForm();
            form.AddField("gameInfoId", gameInfoID);
            Dictionary<string,string> headers = form.headers;
			headers["X-Authorization"] = "Bearer " + accessToken;
			headers["X-Game"] = GameConfigs.gameKey;
			IObservable<string> observableWWW = ObservableWWW.Post(BASE_CLOUD_URL + "gameDataInfo", form.data, headers);
			observableWWW.Subscribe(
				x =>
				{
					// The absence of any ']' is taken to mean a single data object rather than a
					// list.
					int lastBracket = x.LastIndexOf("]");
					if (lastBracket < 0)
					{
						ResultMessage<CloudGameDataResult> result = ResultMessage<CloudGameDataResult>.CreateFromJSON(x);
						if (result.status != ERR_NONE)
						{
							if (failed != null)
							{
								failed(result.code, result.message);
							}
						}
						else
						{
							// Wraps the single result so callers always receive an array, here of
							// length 1.
							CloudGameDataResult[] datas = new CloudGameDataResult[1];
							datas[0] = result.data;
							if (succeed != null)
							{
								succeed(datas);
							}
						}
					}
					else
					{
						// The list response is parsed in two stages, as in GetListGameCell.
						ResultMessage<string> firstStageResult = ResultMessage<string>.CreateFromJSON(x);
						if (firstStageResult.status != ERR_NONE)
						{
							if (failed != null)
							{
								failed(firstStageResult.code, firstStageResult.message);
							}
						}
						else
						{
							// Same slicing as in GetListGameCell. It reuses lastBracket, so
							// everything from the quote before "datas" up to the final ']' is
							// kept.
							string adjustJson = "{";
							int start = x.IndexOf("datas") - 1;
							adjustJson += x.Substring(start, lastBracket - start + 1) + "}";
							CloudGameDataCollection result = JsonUtility.FromJson<CloudGameDataCollection>(adjustJson);
							if (succeed != null)
							{
								succeed(result.datas);
							}
						}
					}
				},
				ex =>
				{
					OnException(ex);
					if (failed != null)
					{
						failed(ERR_EXCEPTION, ex.ToString());
					}
				}
			);
		}

		/// <summary>
		/// Public entry for listing cells. It resolves the game data id from the server first when
		/// this run has none, persists it, and then lists that data's cells.
		/// </summary>
		public void GetGameCellList(OnSucceed<IList<CloudCellDataResult>> succeed = null, OnFailed failed=null)
        {
			if (IsStrEqualNull(_gameDataID))
            {
				GetGameData(
					(CloudGameDataResult[] gameDataResult) =>
				{
					// Only the first element is used when the server returns several game data
					// entries.
					if (gameDataResult != null && gameDataResult.Length > 0)
					{
						_gameDataID = gameDataResult[0]._id;
						PlayerPrefs.SetString(GAME_DATA_STRING, _gameDataID);
						PlayerPrefs.Save();
						GetListGameCell(succeed, failed);
					}
					else
					{
							// An empty or null array is reported with ERR_EXCEPTION and the fixed
							// text "Exception".
							if (failed != null)
							{
								failed(ERR_EXCEPTION, "Exception");
							}
						}
					},
					(errorCode, errMessage) => {
						if (failed != null)
						{
							failed(errorCode, errMessage);
						}
					}
				);
			}
			else
			{
				GetListGameCell(succeed, failed);
        }
        }

		/// <summary>
		/// Fetches one cell by id through a GET query string. The cellId is appended as given,
		/// without escaping.
		/// </summary>
		public void GetGameCellInfo(string cellId, OnSucceed<CloudCellDataResult> succeed = null, OnFailed failed = null)
		{
			Dictionary<string, string> headers = new Dictionary<string, string>();
			headers.Add("X-Authorization", "Bearer " + accessToken);
			headers["X-Game"] = GameConfigs.gameKey;
			IObservable<string> observableWWW = ObservableWWW.Get(BASE_CLOUD_URL + "getGameCell?gameCellId=" + cellId, headers);

			observableWWW.Subscribe(
				x =>
				{
					ResultMessage<CloudCellDataResult> result = ResultMessage<CloudCellDataResult>.CreateFromJSON(x);
						if (result.status != ERR_NONE)
						{
						if (failed != null)
						{
						failed(result.code, result.message);
						}
						}
						else
						{
					if (succeed != null)
					{
						succeed(result.data);
					}
						}
				},
				ex =>
				{
					OnException(ex);
				if (failed != null)
				{
					failed(ERR_EXCEPTION, ex.ToString());
				}
				}
			);
		}
        
		/// <summary>
		/// Fetches a controller config by id. Callers can pass ControllerConfigID.
		/// </summary>
		public void GetControllerCongifInfo(string controllerConfigID, OnSucceed<CloudControllerConfigResult> succeed = null, OnFailed failed = null)
		{

			Dictionary<string, string> headers = new Dictionary<string, string>();
			headers.Add("X-Authorization", "Bearer " + accessToken);
			headers["X-Game"] = GameConfigs.gameKey;
			IObservable<string> observableWWW = ObservableWWW.Get(BASE_CLOUD_URL + "getControllerConfig?controllerConfigId=" + controllerConfigID, headers);

			observableWWW.Subscribe(
				x =>
				{
					ResultMessage<CloudControllerConfigResult> result = ResultMessage<CloudControllerConfigResult>.CreateFromJSON(x);
					if (result.status != ERR_NONE)
					{
						if (failed != null)
						{
							failed(result.code, result.message);
						}
					}
					else
					{
						if (succeed != null)
						{
							succeed(result.data);
						}
					}
				},
				ex =>
				{
					OnException(ex);
					if (failed != null)
					{
						failed(ERR_EXCEPTION, ex.ToString());
					}
				}
			);

		}

		/// <summary>
		/// Same chain as UploadSave, but for a controller config: it ensures game data, creates a
		/// config when controllerConfigID is empty, then uploads the file. It does not record a
		/// cloud save timestamp.
		/// </summary>
		public void UploadControllerConfig(string localFilePath, string controllerConfigID, OnSucceed<CloudControllerConfigUploadResult> succeed = null, OnFailed failed = null)
        {
			if (!IsAuthenticated)
			{
				if (failed != null)
				{
					failed(ERR_UNAUTHORIZE, "Unauthorized");
				}
				return;
			}
			
			// The config belongs to _gameDataID, so an empty field first triggers
			// CreateGameDataID.
			if (!IsStrEqualNull(_gameDataID))
			{
				if (IsStrEqualNull(controllerConfigID))
				{
					CreateControllerCfg(delegate(CloudControllerConfigResult controllerCfg)
					{
						ProcessUploadControllerCfg(localFilePath, controllerCfg._id, succeed, failed);
					}, failed);
				}
				else
				{
					ProcessUploadControllerCfg(localFilePath, controllerConfigID, succeed, failed);
				}
			}
			else
			{
				CreateGameDataID(gameInfoID,
					(CloudGameDataResult result) =>
					{
						PhoenixDebug.Log("GameDataID: " + result._id);
						_gameDataID = result._id;
						PlayerPrefs.SetString(GAME_DATA_STRING, _gameDataID);
						PlayerPrefs.Save();
						if (IsStrEqualNull(controllerConfigID))
						{
							CreateControllerCfg(delegate(CloudControllerConfigResult controllerCfg)
							{
								ProcessUploadControllerCfg(localFilePath, controllerCfg._id, succeed, failed);
							}, failed);
						}
						else
						{
							ProcessUploadControllerCfg(localFilePath, controllerConfigID, succeed, failed);
						}
					},
					(int errorCode, string msg) =>
					{
						PhoenixDebug.Log("ErrorCode: " + errorCode + " Msg: " + msg);
						if (failed != null)
						{
							failed(errorCode, msg);
						}
					}
				);
			}
		}

		/// <summary>
		/// Reads the local file, then posts it with controllerConfigId to updateControllerConfig.
		/// The failure codes mirror ProcessUploadSave.
		/// </summary>
		void ProcessUploadControllerCfg(string localFilePath, string controllerConfigID, OnSucceed<CloudControllerConfigUploadResult> succeed, OnFailed failed)
		{
			// Load the data
			IObservable<byte[]> observable = ObservableWWW.GetAndGetBytes("file:///" + localFilePath);
			observable.Subscribe(bytes =>
			{
				PhoenixDebug.Log("Loaded file successfully: " + bytes.Length);
				WWWForm form = new WWWForm();
				// Uses the same file name "save" and text/plain type as the save upload.
				form.AddBinaryData("file", bytes, "save", "text/plain");
				form.AddField("controllerConfigId", controllerConfigID);

				Dictionary<string, string> headers = form.headers;
				headers["X-Authorization"] = "Bearer " + accessToken;
				headers["X-Game"] = GameConfigs.gameKey;
				IObservable<string> observableWWW = ObservableWWW.Post(BASE_CLOUD_URL + "updateControllerConfig", form.data, headers);
				observableWWW.Subscribe(
					x =>
					{
						ResultMessage<CloudControllerConfigUploadResult> result = ResultMessage<CloudControllerConfigUploadResult>.CreateFromJSON(x);
						if (result.status != ERR_NONE)
						{
							if (failed != null)
							{
								failed(result.code, result.message);
							}
						}
						else
						{
							PhoenixDebug.Log("Uploaded to cloud");
							if (succeed != null)
							{

								succeed(result.data);
							}
						}
					},
					ex =>
					{
						OnException(ex);
						if (failed != null)
						{
							failed(ERR_EXCEPTION, ex.ToString());
						}
					}
				);
			},
				ex =>
				{
					Debug.LogException(ex);
					if (failed != null)
					{
						failed(ERR_FILE_NOT_FOUND, "File not found");
					}
				}
			);
		}

		/// <summary>
		/// Creates a controller config under the current _gameDataID and passes the result, whose
		/// _id is used for the upload, to succeed.
		/// </summary>
		void CreateControllerCfg(OnSucceed<CloudControllerConfigResult> succeed = null, OnFailed failed = null)
		{
			WWWForm form = new WWWForm();
			form.AddField("gameDataId", _gameDataID);
			Dictionary<string, string> headers = form.headers;
			headers["X-Authorization"] = "Bearer " + accessToken;
			headers["X-Game"] = GameConfigs.gameKey;
			IObservable<string> observableWWW = ObservableWWW.Post(BASE_CLOUD_URL + "createControllerConfig", form.data, headers);
			observableWWW.Subscribe(
				x =>
				{
					ResultMessage<CloudControllerConfigResult> result = ResultMessage<CloudControllerConfigResult>.CreateFromJSON(x);
					if (result.status != ERR_NONE)
					{
						if (failed != null)
						{
							failed(result.code, result.message);
						}
					}
					else
					{
						if (succeed != null)
						{
							succeed(result.data);
						}
					}
				},
				ex =>
				{
					OnException(ex);
					if (failed != null)
					{
						failed(ERR_EXCEPTION, ex.ToString());
				}
				}
			);
		}

		/// <summary>
		/// Fetches the current player. It stores playerId in _playerID, raises UserRole to the
		/// server role if that is higher, and hands the player id to succeed.
		/// </summary>
		public void GetUserID_New(OnSucceed<string> succeed = null, OnFailed failed = null)
		{
			Dictionary<string, string> headers = new Dictionary<string, string>();
			headers.Add("X-Authorization", "Bearer " + accessToken);
			headers["X-Game"] = GameConfigs.gameKey;
			PhoenixDebug.Log("Call: " + BASE_CLOUD_URL + "games/players/me");
			IObservable<string> observableWWW = ObservableWWW.Get(BASE_CLOUD_URL + "games/players/me", headers);

			observableWWW.Subscribe(
				x =>
				{
					// This parse only checks status. The data field is an object here, so it is
					// read again below with MiniJSON.
					ResultMessage<string> result = ResultMessage<string>.CreateFromJSON(x);
					if (_CheckResult(result.status))
					{
						// The indexers throw if data, playerId or role is missing. That happens
						// inside the response callback, and failed is not called for it.
						var resultValue = MiniJSON.Json.Deserialize(x) as Dictionary<string, object>;
						var playerResult = resultValue["data"] as Dictionary<string, object>;
						this._playerID= playerResult["playerId"].ToString();
						// The role can only go up. For example, a stored 2 and a server role of 1
						// leave 2, while a server role of 3 stores 3.
						UserRole = Math.Max(UserRole, Int32.Parse(playerResult["role"].ToString()));
						if (succeed != null)
						{
							succeed(this._playerID);
						}
					}
					else
					{
						if (failed != null)
						{
							failed(result.code, result.message);
						}
					}
				},
				ex =>
				{
					PhoenixDebug.Log(ex.ToString());
					OnException(ex);
					if (failed != null)
					{
						failed(ERR_EXCEPTION, ex.ToString());
					}
				}
			);
		}

		/// <summary>
		/// Sends the payment id to the player payment route as a PUT through a POST override. The
		/// response is handled exactly like GetUserID_New.
		/// </summary>
		public void ClampUserRole(string paymentID, OnSucceed<string> succeed = null, OnFailed failed = null)
		{
			WWWForm form = new WWWForm();
			// A fixed placeholder value, so the request carries a non-empty form body.
			form.AddField("id", "nhet dai vo");
			Dictionary<string, string> headers = new Dictionary<string, string>();
			headers.Add("X-Authorization", "Bearer " + accessToken);
			headers["X-Game"] = GameConfigs.gameKey;
			PhoenixDebug.Log("GameConfigs.gameKey: "+GameConfigs.gameKey);
			// The request goes out as POST. This header asks the server to treat it as PUT.
			headers["X-HTTP-Method-Override"] = "PUT";

			// For example, paymentID "abc" gives BASE_CLOUD_URL +
			// "games/players/me/payment/google/abc". The platform segment is always google.
			string urlString = BASE_CLOUD_URL + "games/players/me/payment/";
			urlString = urlString+"google/";
			urlString = urlString + paymentID;
			PhoenixDebug.Log("Call: " + urlString);
			IObservable<string> observableWWW = ObservableWWW.Post(urlString, form, headers);

			observableWWW.Subscribe(
				x =>
				{
					PhoenixDebug.Log("ClampUserRole.JSON: " + x.ToString());
					ResultMessage<string> result = ResultMessage<string>.CreateFromJSON(x);
					if (_CheckResult(result.status))
					{
						var resultValue = MiniJSON.Json.Deserialize(x) as Dictionary<string, object>;
						var playerResult = resultValue["data"] as Dictionary<string, object>;
						this._playerID= playerResult["playerId"].ToString();
						UserRole = Math.Max(UserRole, Int32.Parse(playerResult["role"].ToString()));
						if (succeed != null)
						{
							succeed(this._playerID);
						}
					}
					else
					{
						if (failed != null)
						{
							failed(result.code, result.message);
						}
					}
				},
				ex =>
				{
					PhoenixDebug.Log(ex.ToString());
					OnException(ex);
					if (failed != null)
					{
						failed(ERR_EXCEPTION, ex.ToString());
					}
				}
			);
		}


		/// <summary>
		/// GETs the stored age. succeed receives the data field parsed as an int.
		/// </summary>
		public void GetUserAge(OnSucceed<int> succeed = null, OnFailed failed=null)
		{
			Dictionary<string, string> headers = new Dictionary<string, string>();
			headers.Add("X-Authorization", "Bearer " + accessToken);
			headers["X-Game"] = GameConfigs.gameKey;
			PhoenixDebug.Log("Call: " + BASE_CLOUD_URL + "games/players/me/age");
			IObservable<string> observableWWW = ObservableWWW.Get(BASE_CLOUD_URL + "games/players/me/age", headers);

			observableWWW.Subscribe(
				x =>
				{
					ResultMessage<int> result = ResultMessage<int>.CreateFromJSON(x);
					if (_CheckResult(result.status))
					{
						if (succeed != null)
						{
							succeed(result.data);
						}
					}
					else
					{
						if (failed != null)
						{
							failed(result.code, result.message);
						}
					}
				},
				ex =>
				{
					PhoenixDebug.Log(ex.ToString());
					OnException(ex);
					if (failed != null)
					{
						failed(ERR_EXCEPTION, ex.ToString());
					}
				}
			);
		}


		/// <summary>
		/// Sends the age as a PUT through the POST override. succeed receives the value the server
		/// echoes in data.
		/// </summary>
		public void UpdateUserAge(int userAge, OnSucceed<int> succeed = null, OnFailed failed = null)
		{
			WWWForm form = new WWWForm();
			form.AddField("age", userAge);
			Dictionary<string, string> headers = new Dictionary<string, string>();
			headers.Add("X-Authorization", "Bearer " + accessToken);
			headers["X-Game"] = GameConfigs.gameKey;
			headers["X-HTTP-Method-Override"] = "PUT";
			IObservable<string> observableWWW = ObservableWWW.Post(BASE_CLOUD_URL + "games/players/me/age", form, headers);

			observableWWW.Subscribe(
				x =>
				{
					ResultMessage<int> result = ResultMessage<int>.CreateFromJSON(x);
					if (_CheckResult(result.status))
					{
						if (succeed != null)
						{
							succeed(result.data);
						}
					}
					else
					{
						if (failed != null)
						{
							failed(result.code, result.message);
						}
					}
				},
				ex =>
				{
					PhoenixDebug.Log(ex.ToString());
					OnException(ex);
					if (failed != null)
					{
						failed(ERR_EXCEPTION, ex.ToString());
					}
				}
			);
		}

		/// <summary>
		/// Returns the current list at once. When it is empty, this only starts a download, so the
		/// first call usually returns an empty list and later calls see the filled one.
		/// </summary>
		public List<string> GetUnderAgeAdBlockedRegions()
		{
			// An empty list starts a new coroutine on every call until a download succeeds, and a
			// config with no regions keeps it empty.
			if (adBlockedRegions.Count == 0){
				DownloadGameConfigFromServer();
			}
			return adBlockedRegions;
		}

		/// <summary>
		/// Filled by DownloadGameConfig. GetGameTitle returns it immediately and starts a download
		/// while it is still empty.
		/// </summary>
		public string gameTitle = string.Empty;
		public string GetGameTitle()
		{
			if (gameTitle == string.Empty)
			{
				DownloadGameConfigFromServer();
			}
			return gameTitle;
		}

		public void DownloadGameConfigFromServer()
		{
			// Fire-and-forget. Callers cannot tell when the download finishes except by polling
			// the fields.
			StartCoroutine(DownloadGameConfig());
        }

		/// <summary>
		/// Downloads config.txt without auth headers. On success it replaces the region list and
		/// sets gameTitle, and on error it only logs and leaves both unchanged.
		/// </summary>
		IEnumerator DownloadGameConfig()
		{
			string url = BASE_CONFIG_URL + "config.txt";

			PhoenixDebug.LogError("Requesting: " + url);
			WWW www = new WWW(url);
			// Yielding the WWW suspends the coroutine until the request is done, so text and error
			// are valid on the next line.
			yield return www;
			if(www.error != null){
				PhoenixDebug.Log("Error:" + www.error);
			}
			else {
				// The text must be JSON with a RESPONSE array and a configuration object. Field
				// names must match the classes below exactly, because JsonUtility matches by name.
				RegionList list = JsonUtility.FromJson<RegionList>(www.text);
				// Clearing before the refill keeps repeated downloads from duplicating countries.
				adBlockedRegions.Clear();

				for (int i = 0; i < list.RESPONSE.Count; i++)
				{
					adBlockedRegions.Add(list.RESPONSE[i].country);
				}

				// Only the exact string "1" selects the built-in product name. Any other value,
				// including a missing one, uses configuration.name.
				if (list.configuration.uselocalname == "1")
				{
					gameTitle = Application.productName;
				} else {
					gameTitle = list.configuration.name;
				}
			}
		}
        #endregion

		#region Phoenix cloud save V2 
		#region Utilities

		/// <summary>
		/// Shape of config.txt for JsonUtility. Only country and configuration are read by
		/// DownloadGameConfig.
		/// </summary>
		[Serializable]
        public class RegionList
        {
            public List<Region> RESPONSE;
			public Config configuration;
        }

        [Serializable]
        public class Region
        {
            public string country;
            public string age;
            public string upper;
            public string lower;
        }

		[Serializable]
        public class Config
        {
			public string uselocalname;
			public string name;
			public string enableadvancedcontrolsetting;
        }

		/// <summary>
		/// Newer cell listing without any game data id. It cuts the data array out of the envelope
		/// and parses it with JsonUtility.
		/// </summary>
		public void GetGameCellList_New(OnSucceed<IList<GameCellDownloadDTO>> succeed = null, OnFailed failed = null){
			Dictionary<string, string> headers = new Dictionary<string, string>();
			headers.Add("X-Authorization", "Bearer " + accessToken);
			headers["X-Game"] = GameConfigs.gameKey;

			// Logs only whether a token is present, not its value.
			PhoenixDebug.Log("TOKEN: " + (string.IsNullOrEmpty(accessToken) ? "none" : "set"));
			PhoenixDebug.Log("GAMEKEY: " + GameConfigs.gameKey);

			PhoenixDebug.Log("Call: " + BASE_CLOUD_URL + "games/cloud/download/cells/data");
			IObservable<string> observableWWW = ObservableWWW.Get(BASE_CLOUD_URL + "games/cloud/download/cells/data", headers);
			observableWWW.Subscribe(
				x =>
				{
					ResultMessage<string> result = ResultMessage<string>.CreateFromJSON(x);
					if (_CheckResult(result.status))
					{
						string adjustJson = "{";
						// Finds the first occurrence of the text data. If an earlier key or value
						// contains it, the slice starts there instead of at the data key.
						int start = x.IndexOf("data") - 1;
						int end = x.LastIndexOf("]");
						// For example, {"status":200,"data":[{..}]} becomes {"data":[{..}]}, which
						// matches GameCellDownloadDTOCollection.
						adjustJson += x.Substring(start, end - start + 1) + "}";
						GameCellDownloadDTOCollection cellCollection = JsonUtility.FromJson<GameCellDownloadDTOCollection>(adjustJson);

						if (succeed != null)
						{
							succeed(cellCollection.data);
						}
					}
					else
					{
						if (failed != null)
						{
							failed(result.code, result.message);
						}
					}
				},
				ex =>
				{
					PhoenixDebug.Log(ex.ToString());
					OnException(ex);
					if (failed != null)
					{
						failed(ERR_EXCEPTION, ex.ToString());
					}
				}
			);
		}

		/// <summary>
		/// Newer upload in three steps. It first gets upload form fields and an actionUrl for the
		/// cell, then posts the file to actionUrl, then PUTs checksum, hours, date and platform to
		/// the cell. An empty cellID first creates a cell.
		/// </summary>
		public void UploadSave_New(string localFilePath, string cellID, string checksum, int hoursNumber, long dateUpdate, PlatformOS os, OnSucceed<GameCellDTO> succeed = null, OnFailed failed = null)
		{
			if (!IsAuthenticated)
			{
				if (failed != null)
				{
					failed(ERR_UNAUTHORIZE, "Unauthorized");
				}
				return;
			}

			// ProcessCreateGameCell_New calls back into this method with the new id, so the second
			// pass takes the else branch.
			if (string.IsNullOrEmpty(cellID))
			{
				ProcessCreateGameCell_New(localFilePath, cellID, checksum, hoursNumber, dateUpdate, os, succeed, failed);
			}
			else
			{
				Dictionary<string, string> headers = new Dictionary<string, string>();
				headers.Add("X-Authorization", "Bearer " + accessToken);
				headers["X-Game"] = GameConfigs.gameKey;
				PhoenixDebug.Log("Call: " + BASE_CLOUD_URL + "games/cloud/upload/header/cells/" + cellID);
				// The response data is expected to be an object holding actionUrl plus the fields
				// the upload target requires.
				IObservable<string> observableWWW = ObservableWWW.Get(BASE_CLOUD_URL + "games/cloud/upload/header/cells/" + cellID, headers);
				observableWWW.Subscribe(
					x =>
					{
						ResultMessage<string> result = ResultMessage<string>.CreateFromJSON(x);
						if (_CheckResult(result.status))
						{
							string url = string.Empty;
							var resultValue = MiniJSON.Json.Deserialize(x) as Dictionary<string, object>;
							var data = resultValue["data"] as Dictionary<string, object>;
							// actionUrl is removed so that only the remaining entries become form
							// fields. If it is missing, url stays empty and the file post is sent
							// to an empty address.
							if (data.ContainsKey("actionUrl"))
							{
								url = data["actionUrl"] as string;
								data.Remove("actionUrl");
							}
							ProcessUploadSave_New(localFilePath, url, data, cellID, checksum, hoursNumber, dateUpdate, os, succeed, failed);
						}
						else
						{
							if (failed != null)
							{
								failed(result.code, result.message);
							}
						}
					},
					ex =>
					{
						PhoenixDebug.Log("UploadSave_New error=" + ex.ToString());
						OnException(ex);
						if (failed != null)
						{
							failed(ERR_EXCEPTION, ex.ToString());
						}
					}
				);
			}
		}

		/// <summary>
		/// Creates a cell for the platform, then restarts UploadSave_New with the returned
		/// gameCellId. The original cellID argument is not used.
		/// </summary>
		void ProcessCreateGameCell_New(string localFilePath, string cellID, string checksum, int hoursNumber, long dateUpdate, PlatformOS os, OnSucceed<GameCellDTO> succeed = null, OnFailed failed = null)
		{
			WWWForm form = new WWWForm();

			// Sends the numeric enum value. For example, PlatformOS.Android is sent as 3.
			form.AddField("platform", (int)os);
			Dictionary<string, string> headers = form.headers;
			headers["X-Authorization"] = "Bearer " + accessToken;
			headers["X-Game"] = GameConfigs.gameKey;
			PhoenixDebug.Log("Call: " + BASE_CLOUD_URL + "games/cloud/cells");
			IObservable<string> observableWWW = ObservableWWW.Post(BASE_CLOUD_URL + "games/cloud/cells", form, headers);
			observableWWW.Subscribe(
				x =>
				{
					ResultMessage<string> result = ResultMessage<string>.CreateFromJSON(x);
					if (_CheckResult(result.status))
					{
						var resultValue = MiniJSON.Json.Deserialize(x) as Dictionary<string, object>;
						var data = resultValue["data"] as Dictionary<string, object>;
						// Re-serialising the MiniJSON dictionary lets JsonUtility fill the typed
						// DTO from the data object alone.
						GameCellDTO cellDTO = JsonUtility.FromJson<GameCellDTO>(MiniJSON.Json.Serialize(data));
						UploadSave_New(localFilePath, cellDTO.gameCellId, checksum, hoursNumber, dateUpdate, os, succeed, failed);
					}
					else
					{
						if (failed != null)
						{
							failed(result.code, result.message);
						}
					}
				},
				ex =>
				{
					PhoenixDebug.Log("ProcessCreateGameCell_New error=" + ex.ToString());
					if (failed != null)
					{
						failed(ERR_EXCEPTION, ex.ToString());
					}
				}
			);

		}

		/// <summary>
		/// Reads the local file and posts it, together with the fields from amazonData, straight to
		/// actionUrl, with no bearer or game headers. Any successful response moves on to
		/// ProcessUploadSaveData_New.
		/// </summary>
		void ProcessUploadSave_New(string localFilePath, string actionUrl, Dictionary<string, object> amazonData, string cellID, string checksum, int hoursNumber, long dateUpdate, PlatformOS os, OnSucceed<GameCellDTO> succeed = null, OnFailed failed = null)
		{
			// Load the data
			IObservable<byte[]> observable = ObservableWWW.GetAndGetBytes("file:///" + localFilePath);
			observable.Subscribe(bytes =>
			{
				WWWForm form = new WWWForm();
				// Each value is sent as its ToString text. For example, a number 5 becomes "5".
				foreach (KeyValuePair<string, object> pair in amazonData)
				{
					form.AddField(pair.Key, pair.Value.ToString());
				}

				// Sent as an ordinary form field, not as a request header.
				form.AddField("Content-Type", "text/plain");

				// The file is added after all the text fields and is named after the cell id.
				form.AddBinaryData("file", bytes, cellID);
				IObservable<string> observableWWW = ObservableWWW.Post(actionUrl, form.data, form.headers);
				observableWWW.Subscribe(
					x =>
					{
						// The response body is ignored. Reaching onNext is enough to continue with
						// the metadata update.
						ProcessUploadSaveData_New(cellID, checksum, hoursNumber, dateUpdate, os, succeed, failed);
					},
					ex =>
					{
						OnException(ex);
						if (failed != null)
						{
							failed(ERR_EXCEPTION, ex.ToString());
						}
					}
				);
			},
				ex =>
				{
					PhoenixDebug.Log("ProcessUploadSave_New error=" + ex.ToString());
					if (failed != null)
					{
						failed(ERR_FILE_NOT_FOUND, "File not found");
					}
				}
			);
		}

		/// <summary>
		/// Final step of the newer upload. It PUTs the cell's checksum, hours, update date and
		/// numeric platform, and on success records the cloud save timestamp and returns the
		/// updated cell.
		/// </summary>
		void ProcessUploadSaveData_New(string cellID, string checksum, int hoursNumber, long dateUpdate, PlatformOS os, OnSucceed<GameCellDTO> succeed = null, OnFailed failed = null)
		{
			// If the interval check failed, this closes any loading dialog and reports a cell with
			// status NOT_UPLOADED.
			if (!CheckCloudSaveInterval())
			{
				if(GameManager.mLoadingDialog != null)
				{
					GameManager.mLoadingDialog.FinishedLoading("");
					GameManager.mLoadingDialog = null;
				}
				if(succeed != null)
				{
					GameCellDTO cellDTO = new GameCellDTO();
					cellDTO.status = NOT_UPLOADED;
					succeed(cellDTO);
					return;
				}
			}

			WWWForm form = new WWWForm();
			form.AddField("id", cellID);
			form.AddField("checksum", checksum);
			form.AddField("hoursNumber", hoursNumber);
			// The long is sent as its decimal text, with no date formatting.
			form.AddField("updateDate", dateUpdate.ToString());

			form.AddField("platform", (int)os);
			Dictionary<string, string> headers = new Dictionary<string, string>();
			headers.Add("X-Authorization", "Bearer " + accessToken);
			headers["X-Game"] = GameConfigs.gameKey;
			headers["X-HTTP-Method-Override"] = "PUT";
			PhoenixDebug.Log("Call: " + BASE_CLOUD_URL + "games/cloud/cells/" + cellID);
			IObservable<string> observableWWW = ObservableWWW.Post(BASE_CLOUD_URL + "games/cloud/cells/" + cellID, form, headers);
			observableWWW.Subscribe(
				x =>
				{
					ResultMessage<string> result = ResultMessage<string>.CreateFromJSON(x);
					if (_CheckResult(result.status))
					{
						var resultValue = MiniJSON.Json.Deserialize(x) as Dictionary<string, object>;
						var data = resultValue["data"] as Dictionary<string, object>;

						GameCellDTO cellDTO = JsonUtility.FromJson<GameCellDTO>(MiniJSON.Json.Serialize(data));
						if (succeed != null)
						{
							// The timestamp is written only when a succeed callback exists.
							SaveCloudSaveTimestamp();

							succeed(cellDTO);
						}
					}
					else
					{
						if (failed != null)
						{
							failed(result.code, result.message);
						}
					}
				},
				ex =>
				{
					PhoenixDebug.Log("ProcessUploadSaveData_New error=" + ex.ToString());
					OnException(ex);
					if (failed != null)
					{
						failed(ERR_EXCEPTION, ex.ToString());
					}
				}
			);
		}

		/// <summary>
		/// Deletes a cell through a POST with a DELETE method override. succeed receives the cell
		/// DTO built from the data object.
		/// </summary>
		public void DeleteSave_New(string cellID, OnSucceed<GameCellDTO> succeed = null, OnFailed failed = null)
		{
			WWWForm form = new WWWForm();
			form.AddField("gameCellId", cellID);
			Dictionary<string, string> headers = form.headers;
			headers["X-Authorization"] = "Bearer " + accessToken;
			headers["X-Game"] = GameConfigs.gameKey;
			// Combined with form.headers, the form's Content-Type, the auth headers and the
			// override all travel together.
			headers["X-HTTP-Method-Override"] = "DELETE";
			PhoenixDebug.Log("Call: " + BASE_CLOUD_URL + "games/cloud/cells/" + cellID);
			IObservable<string> observableWWW = ObservableWWW.Post(BASE_CLOUD_URL + "games/cloud/cells/" + cellID, form.data, headers);
			observableWWW.Subscribe(
				x =>
				{
					ResultMessage<string> result = ResultMessage<string>.CreateFromJSON(x);
					if (_CheckResult(result.status))
					{
						var resultValue = MiniJSON.Json.Deserialize(x) as Dictionary<string, object>;
						var data = resultValue["data"] as Dictionary<string, object>;

						GameCellDTO cellDTO = JsonUtility.FromJson<GameCellDTO>(MiniJSON.Json.Serialize(data));
						if (succeed != null)
						{
							succeed(cellDTO);
						}
					}
					else
					{
						if (failed != null)
						{
							failed(result.code, result.message);
						}
					}
				},
				ex =>
				{
					if (failed != null)
					{
						failed(ERR_EXCEPTION, ex.ToString());
					}
				}
				);
		}


        #endregion

        #region Payment
        /// <summary>
        /// Requests the price for an item and platform without auth or game headers. succeed
        /// receives the parsed PremiumPrice.
        /// </summary>
        public void GetPremiumPrice(string itemSku, PlatformOS os, OnSucceed<PremiumPrice> succeed = null, OnFailed failed = null)
        {
            WWWForm form = new WWWForm();
            form.AddField("itemSku", itemSku);
            form.AddField("platform", (int)os);

            PhoenixDebug.Log(BASE_AUTHEN_URL + "payment/price");
            // Passes form.data without form.headers, so the form's Content-Type is not added
            // explicitly.
            IObservable<string> observableWWW = ObservableWWW.Post(BASE_AUTHEN_URL + "payment/price", form.data);
            observableWWW.Subscribe(
                x =>
                {
					ResultMessage<PremiumPrice> result = ResultMessage<PremiumPrice>.CreateFromJSON(x);
					if (_CheckResult(result.status))
					{
						if (succeed != null)
						{
							succeed(result.data);
						}
					}
					else
					{
						if (failed != null)
						{
							failed(result.code, result.message);
						}
					}
                },
                ex =>
                {
                    PhoenixDebug.Log(ex.ToString());
                    if (failed != null)
                    {
                        failed(ERR_EXCEPTION, ex.ToString());
                    }
                }
                );
        }
        #endregion


        #region Force Update

        /// <summary>
        /// Asks whether the given build version must update. The route carries the numeric platform
        /// and version, and only the X-Game header is sent.
        /// </summary>
        public void onCheckNewVersionAvaiable(string gameKey, int version, PlatformOS os, OnSucceed<ForceUpdateResponse> succeed = null, OnFailed failed = null)
        {
            Dictionary<string, string> headers = new Dictionary<string, string>();
            headers["X-Game"] = GameConfigs.gameKey;


            int type = 1;

            // The initial 1 is always replaced. For example, PlatformOS.iOS with version 12
            // requests BASE_CLOUD_URL + "common/update/force/2/12".
            type = (int)os;
			Debug.Log("Call: " + BASE_CLOUD_URL + "common/update/force/" + type + "/" + version);
			IObservable<string> observableWWW = ObservableWWW.Get(BASE_CLOUD_URL + "common/update/force/" + type + "/" + version, headers);
            observableWWW.Subscribe(
                x =>
                {
                    ResultMessage<ForceUpdateResponse> result = ResultMessage<ForceUpdateResponse>.CreateFromJSON(x);
					if (_CheckResult(result.status))
                    {
                        if (succeed != null)
                        {
                            succeed(result.data);
                        }
                    }
                    else
                    {
                        if (failed != null)
                        {
                            failed(result.code, result.message);
                        }
                    }
                },
                ex =>
                {
					Debug.Log(ex.ToString());
                    if (failed != null)
                    {
                        failed(ERR_EXCEPTION, ex.ToString());
                    }
                }
                );
        }

        #endregion

        /// <summary>
        /// Status placed on the GameCellDTO that ProcessUploadSaveData_New returns when the
        /// interval check stops an upload.
        /// </summary>
        public static string NOT_UPLOADED = "NOT_UPLOADED";
        #endregion
    }
}
