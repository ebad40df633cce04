/*
 * Shows web pages in a WebViewObject laid over the whole screen. An optional IMGUI top bar offers
 * back, forward and close buttons. URLs come from the Configs/url CSV resource: a row is chosen by
 * name and a column by LanguageIndex, which uses the system language and then the country code. At
 * start, once the network is up, a remote JSON list replaces the legal links. Show lays out the
 * bar and the webview margins, then a coroutine loads the page; local pages are first copied from
 * streaming assets to persistent storage. Hide runs the close callback, destroys the view,
 * re-enables UI raycasting and lets _Init create a fresh view for the next Show.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using MyClasses;
using Zenject;
using BestHTTP;
using MiniJSON;

public class WebviewManager : MonoBehaviour
{
	private const string USER = "<USER>";
	private const string PASS = "<PASSWORD>";
	
	[Inject] private AdsManager mAdsManager;
	
	/// <summary>
	/// These are read only when _Init first builds the top-bar style, so later changes have no
	/// effect.
	/// </summary>
	public Texture2D mTopBarNormalTexture, mTopBarFocusedTexture;
	public Font mTopBarFont;
	public Color mTopBarFontColor = Color.white;
	
	private WebViewObject mWebViewObject;
	private GraphicRaycaster mGraphicRaycaster;
	private GUIStyle mStyleTransparent;
	private GUIStyle mStyleTopBar;
	/// <summary>
	/// -1 means not resolved yet; LanguageIndex fills and caches it.
	/// </summary>
	private int mLastLanguageIndex = -1;
	private Rect mRectFullScreen;	//	Don't change value of this rect
	private Rect mRectWebview;		//	Change this to adjust visible area
	private Rect mRectTopBar;		//	Bounding rectangle of TopBar object (or just for place holder)
	private Rect mRectBack;			//	Bounding rectangle of Back button
	private Rect mRectForward;		//	Bounding rectangle of Forward button
	private Rect mRectClose;		//	Bounding rectangle of Close button
	/// <summary>
	/// Hide runs this once and then clears it.
	/// </summary>
	private System.Action mActionClose;
	
	/// <summary>
	/// Maps each CSV row name to that row's columns; loaded lazily by DictURL.
	/// </summary>
	private Dictionary<string, string[]> mDictURL;
	/// <summary>
	/// Set by _LoadWebView and cleared by Hide. It gates the OnGUI drawing and decides whether the
	/// load callbacks make the view visible.
	/// </summary>
	private bool mIsShow;
	private bool mIsShowTopBar;
	private bool willShowNativeBannerOnClose;
	
	/// <summary>
	/// Filled by _LoadLinks when a legal entry's title matches; null until then.
	/// </summary>
	private string mLinkFAQ;
	private string mLinkCredits;
	private string mLinkTermsOfService = "https://portal.example/legals/english-us-terms-of-use/";
	private string mLinkPrivacyPolicy = "https://portal.example/legals/english-us-privacy-policy/";

	public delegate void OnSetIconLoading(bool status);
	/// <summary>
	/// Both load callbacks call this without a null check, so it must be set before any page
	/// finishes loading or fails.
	/// </summary>
	public OnSetIconLoading onEnableIconLoading;
	
	public Dictionary<string, string[]> DictURL
	{
		get { 			
			if (mDictURL == null)
			{
				// If the resource is missing, mDictURL stays null and every access tries the load
				// again.
				TextAsset txtAsset = Resources.Load("Configs/url") as TextAsset;
				if (txtAsset != null)
				{
					mDictURL = MyCSV.DeserializeByRowAndRowName(txtAsset.text, false);
				} 
			}
			return mDictURL; 
		} 
	}

	public int LanguageIndex
	{
		get
		{

			if (mLastLanguageIndex == -1)
			{
				// Maps the system language to a column: English 0, Spanish 3, French 4, German 5,
				// Italian 6, Dutch 7, anything else 1.
				switch (Application.systemLanguage)
				{
				case SystemLanguage.English:
					mLastLanguageIndex = 0;
					break;
				case SystemLanguage.Spanish:
					mLastLanguageIndex = 3;
					break;
				case SystemLanguage.French:
					mLastLanguageIndex = 4;
					break;
				case SystemLanguage.German:
					mLastLanguageIndex = 5;
					break;
				case SystemLanguage.Italian:
					mLastLanguageIndex = 6;
					break;
				case SystemLanguage.Dutch:
					mLastLanguageIndex = 7;
					break;
				default:
					mLastLanguageIndex = 1;
					break;        
				}
			}

			// This refinement sits outside the cache check, so the country code is queried on
			// every read while the index is 0, 1, 2 or 8. For example, an unlisted language gives
			// 1, and a CA country code then turns it into 8. An unlisted code keeps the current
			// value.
			if (mLastLanguageIndex == 0 || mLastLanguageIndex == 1 || mLastLanguageIndex == 2 || mLastLanguageIndex == 8) {
				string countryCode = CountryDetectorAndroid.GetCountryCode();
				switch (countryCode) {
				case "GB":
					mLastLanguageIndex = 0;
					break;
				case "US":
					mLastLanguageIndex = 1;
					break;
				case "AU":
					mLastLanguageIndex = 2;
					break;
				case "CA":
					mLastLanguageIndex = 8;
					break;
				default:
					break;
				}
			}
		
			return mLastLanguageIndex;
		}
	}

	public string LinkCheckNews
	{
		// Throws KeyNotFoundException if the row is absent, and fails if the row has too few
		// columns for the index.
		get { return DictURL["New Articles Check"][LanguageIndex]; }
	}
	
	public string LinkNews
	{
		get { return DictURL["Social Feed"][LanguageIndex]; }
	}
	
	public string LinkContact
	{
		get {return GetContactFormURL();}
	}
	
	public string LinkFAQ
	{
		get { return GetFAQURL(); }
	}
	
	public string LinkCredits
	{
		get { return mLinkCredits; }
	}
	
	public string LinkTermsOfService
	{
		get { return mLinkTermsOfService; }
	}
	
	public string LinkPrivacyPolicy
	{
		get { return GetPrivacyPolicyURL(); }
	}
	
	// Use this for initialization
	void Start()
	{
		_Init();
		// _Init runs first so a webview and its styles exist before any Show; the legal links load
		// in the background.
		StartCoroutine(_LoadLinks());
	}
	
	//******************************************************** OGUI ********************************************************
	void OnGUI()
	{
		if (mIsShow)
		{
			if (mIsShowTopBar)
			{
				GUI.enabled = true;
				GUI.Label(mRectTopBar, String.Empty, mStyleTopBar);
				
				// GUI.enabled greys out Back when there is no history; the same is done for
				// Forward below.
				GUI.enabled = mWebViewObject.CanGoBack();
				if (GUI.Button(mRectBack, "<", mStyleTopBar))
					mWebViewObject.GoBack();

				GUI.enabled = mWebViewObject.CanGoForward();
				if (GUI.Button(mRectForward, ">", mStyleTopBar))
					mWebViewObject.GoForward();

				GUI.enabled = true;
				if (GUI.Button(mRectClose, "X", mStyleTopBar))
					Hide();
				
				GUI.enabled = true;
				// An invisible button over the whole bar. It is drawn after the real buttons,
				// which take clicks in their own rects first, and it soaks up clicks on the rest
				// of the bar without acting on them.
				GUI.Button(mRectTopBar, String.Empty, mStyleTransparent);
			}
		}
	}
	
	//******************************************************** API ********************************************************
	public void Show(string url, RectTransform rectTransform, bool isShowTopBar, bool hideNativeBannerOnOpen, bool showNativeBannerOnClose, System.Action actionClose = null, Camera customCamera = null)
	{
		// Makes sure a webview and the styles exist, even on the first call before Start.
		_Init();
		if (hideNativeBannerOnOpen)
		{
			var mainMenu = FindObjectOfType<MainMenuScene>();
			if (mainMenu != null)
				mainMenu.HideNativeBanner();
		}
		mIsShowTopBar = isShowTopBar;
		willShowNativeBannerOnClose = showNativeBannerOnClose;
		mActionClose = actionClose;

		GameObject tmpObj = null;
        if (rectTransform.anchorMin != Vector2.zero ||
            rectTransform.anchorMax != Vector2.one ||
            rectTransform.pivot != Vector2.one * 0.5f)
		{
			PhoenixDebug.Log ("[" + typeof(WebviewManager) + "] Show() - please use RectTransform with dual stretch for best performance!!!");
			tmpObj = new GameObject("tmpObj");
			tmpObj.transform.SetParent(rectTransform.transform, false);
			var tmpRectTransform = tmpObj.AddComponent<RectTransform>();
			tmpRectTransform.anchorMin = Vector2.zero;
			tmpRectTransform.anchorMax = Vector2.one;
			tmpRectTransform.pivot = Vector2.one * 0.5f;
			tmpRectTransform.offsetMin = Vector2.zero;
			tmpRectTransform.offsetMax = Vector2.zero;
			
			rectTransform = tmpRectTransform;
		}
		
		{
			mRectWebview = new Rect(0, 0, Screen.width, Screen.height);
			// The bar is 9% of the screen height, and each button is 1.25 bar heights wide, placed
			// Back, Forward, Close from the right edge. On a 1920x1080 screen, the bar is 97 high
			// and the buttons 121 wide. That puts Close at x 1799, Forward at 1678 and Back at
			// 1557, with a font size of 13+97/3 = 45.
			int barHeight = isShowTopBar ? (int)(Screen.height * 0.09F) : 0;
			mRectTopBar = new Rect(mRectWebview.xMin, mRectWebview.yMin, Screen.width, barHeight);
			int buttonWidth = (int)(barHeight * 1.25F);
			mRectClose = new Rect(mRectWebview.xMax - buttonWidth, mRectWebview.yMin, buttonWidth, barHeight);
			mRectForward = new Rect(mRectWebview.xMax - buttonWidth * 2, mRectWebview.yMin, buttonWidth, barHeight);
			mRectBack = new Rect(mRectWebview.xMax - buttonWidth * 3, mRectWebview.yMin, buttonWidth, barHeight);
			
			mStyleTopBar.fontSize = 13 + barHeight / 3;
						
			// The top margin equals the bar height so the page starts below the bar. With no bar,
			// every margin is 0.
			mWebViewObject.SetMargins((int)mRectWebview.xMin, (int)mRectWebview.yMin + barHeight, Screen.width - (int)mRectWebview.xMax, Screen.height - (int)mRectWebview.yMax);
		}
		mWebViewObject.useGUILayout = true;
		
		if (tmpObj != null)
			Destroy(tmpObj);
		
		
		// The coroutine marks the view as shown and disables UI raycasting before loading.
		StartCoroutine(_LoadWebView(url));
	}
	
	public void Hide()
	{
		
		// The callback is cleared after it runs, so a second Hide does not call it again.
		if (mActionClose != null)
		{
			mActionClose();
			mActionClose = null;
		}

		if (mWebViewObject != null)
		{
			mWebViewObject.SetVisibility(false);
			Destroy(mWebViewObject);
		}
		// Restores the raycaster that _LoadWebView disabled.
		if (mGraphicRaycaster != null)
			mGraphicRaycaster.enabled = true;

		mIsShow = false;
		mWebViewObject = null;
		// mWebViewObject was just set to null, so _Init adds a fresh hidden view for the next
		// Show.
		_Init();
	}
	
	//******************************************************** PRIVATE ********************************************************
	private void _Init()
	{
		if (mGraphicRaycaster == null)
			mGraphicRaycaster = FindObjectOfType<GraphicRaycaster>();
		
		// A yMax of 0 marks the rect as not yet set, so the full-screen size is captured only
		// once.
		if (mRectFullScreen.yMax == 0)
		{
			mRectFullScreen = new Rect(0, 0, Screen.width, Screen.height);
		}
		
		if (mStyleTransparent == null)
		{
			mStyleTransparent = new GUIStyle();
		}
		
		if (mStyleTopBar == null)
		{
			mStyleTopBar = new GUIStyle();
			mStyleTopBar.normal.background = mTopBarNormalTexture;
			mStyleTopBar.normal.textColor = mTopBarFontColor;
			mStyleTopBar.active.background = mTopBarFocusedTexture;
			mStyleTopBar.alignment = TextAnchor.MiddleCenter;
		}
		
		// Each part of _Init runs only when missing, so repeated calls are cheap.
		if (mWebViewObject == null)
		{
			mWebViewObject = gameObject.AddComponent<WebViewObject>();
			mWebViewObject.Init(
				(msg) => {
					PhoenixDebug.Log(String.Format("CallFromJS[{0}]", msg));
				},
				false,
				"Mozilla/5.0 (iPhone; CPU iPhone OS 7_1_2 like Mac OS X) AppleWebKit/537.51.2 (KHTML, like Gecko) Version/7.0 Mobile/11D257 Safari/9537.53",
				(msg) => {
					PhoenixDebug.Log(String.Format("CallOnError[{0}]", msg));
					// On both error and load, the spinner is turned off. The view is made visible
					// only if it is still meant to be shown and still exists, since Hide may have
					// run during the load.
					onEnableIconLoading(false);
					if(mIsShow)
					{
						if(mWebViewObject != null)
							mWebViewObject.SetVisibility(true);
					}
				},
				(msg) => {
					PhoenixDebug.Log(String.Format("CallOnLoaded[{0}]", msg));
					onEnableIconLoading(false);
					if(mIsShow)
					{
						if(mWebViewObject != null)
							mWebViewObject.SetVisibility(true);
					}
				},
				true
			);
		}
	}
	
	private IEnumerator _LoadLinks()
	{
		// Polls once per second until the network reports a connection.
		while (!NetworkManager.Instance.IsConnect)
		{
			yield return new WaitForSeconds(1.0f);
		}

		Uri uri = new Uri(DictURL["Legals"][LanguageIndex]);
		new HTTPRequest(uri, (req, resp) => {
			if (resp == null || !resp.IsSuccess)
			{
				// A request that got no answer (no connection, timeout) has no response.
				PhoenixDebug.LogError("[WebviewManager] _LoadLinks error: " + (resp == null ? "no response" : resp.DataAsText));
			}
			else
			{
				PhoenixDebug.LogError("[WebviewManager] _LoadLinks succeeded: " + resp.DataAsText);
				// The response must be a JSON array of objects that each have title and link;
				// anything else throws in the cast or the key lookups.
				var list = (List<object>)Json.Deserialize(resp.DataAsText);
				foreach (var obj in list)
				{
					var legalData = (Dictionary<string, object>)obj;
					string title = legalData["title"].ToString();
					// Titles are matched in the order Term, Privacy, FAQ, Credit, and only the
					// first match applies. A later entry that matches the same word overwrites the
					// earlier link.
					if (title.Contains("Term"))
					{
						mLinkTermsOfService = legalData["link"].ToString();
					}
					else if (title.Contains("Privacy"))
					{
						mLinkPrivacyPolicy = legalData["link"].ToString();
					}
					else if (title.Contains("FAQ"))
					{
						mLinkFAQ = legalData["link"].ToString();
					}
					else if (title.Contains("Credit"))
					{
						mLinkCredits = legalData["link"].ToString();
					}
				}
			}
		}).Send();
	}
	
	private IEnumerator _LoadWebView(string url)
	{
		// Set before loading so the load callbacks make the view visible.
		mIsShow = true;
		// Disabling the raycaster stops the uGUI canvas from reacting to taps while the page is
		// up.
		mGraphicRaycaster.enabled = false;

		// Remote URLs load directly, with spaces encoded as %20.
		if(url.StartsWith("http"))
		{
			mWebViewObject.LoadURL(url.Replace(" ","%20"));
		}
		else
		{
			string[] exts = new string[]{
				".jpg",
				".html"
			};
			// The .jpg that shares the page's base name is copied first, so it is in place when
			// the page, copied last, is loaded and the loop ends.
			foreach(var ext in exts)
			{
				// A relative path such as help/page.html yields help/page.jpg and then
				// help/page.html, so every local page needs a same-named .jpg beside it.
				string newUrl = url.Replace(".html", ext);
				string src = System.IO.Path.Combine(Application.streamingAssetsPath, newUrl);
				string dst = System.IO.Path.Combine(Application.persistentDataPath, newUrl);
				byte[] result = null;
				// On Android, streaming assets sit inside the package behind a URL scheme and must
				// be read through WWW; elsewhere they are read from disk.
				if (src.Contains("://")){
					using WWW www = new WWW(src);
					yield return www;
					result = www.bytes;
				}else{
					result = System.IO.File.ReadAllBytes(src);
				}
				// Overwrites any earlier copy, but the destination folder must already exist,
				// because WriteAllBytes does not create it.
				System.IO.File.WriteAllBytes(dst, result);
				if(ext == ".html")
				{
					mWebViewObject.LoadURL("file://" + dst.Replace(" ", "%20"));
					break;
				}
			}
		}

		yield break;
	}
	
	private string GetFAQURL()
	{
		return DictURL["FAQ"][LanguageIndex];
	}
	
	private string GetContactFormURL()
	{
		if(AccountManager.Instance.IsUnderAge)
		{
			// Under-age accounts read a separate row whose name includes
			// AgeGatePolicy.RESTRICTED_AGE.
			return DictURL["Contact Form (Under " + AgeGatePolicy.RESTRICTED_AGE + ")"][LanguageIndex];
		}
		else
		{
			return DictURL["Contact Form"][LanguageIndex];
		}
	}
	
	private string GetPrivacyPolicyURL()
	{
		return DictURL["Privacy Policy"][LanguageIndex];
	}
}
