/*
 * Drives the Facebook SDK for login, logout, app invites and screenshot sharing. Awake initializes
 * the SDK and OnClickFB toggles the login state. OnInvite logs in first when needed, leaving
 * DoRequireInvite set so that AuthReadCallback runs the invite once login succeeds.
 * mAccountStatusCallback is one-shot: it fires and is cleared after a successful login or once
 * logout has finished. Sharing fills CurScreenshot from tempData, flips it, and shows a native
 * Android share dialog with the result.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Facebook.Unity;
using Zenject;

public class FacebookManager : MonoBehaviour {
	public bool IsInitialized;

	[Inject]
	public GameManager mGamemanager;

    public bool IsLoggedIn
    {
        get
        {
            // Checking FB.IsInitialized first makes the property read false, rather than query the
            // SDK, before initialization finishes.
            return FB.IsInitialized ? FB.IsLoggedIn : false;
        }
    }

    string AppLinkURL
	{
		get
		{
			return GameConfigs.facebookAppLinkURL;
		}
	}
	
	string AppImageURL
	{
		get
		{
			return GameConfigs.facebookAppImageURL;
		}
	}

	Texture2D CurScreenshot;

	/// <summary>
	/// 307200 bytes equals 320 x 240 pixels x 4 bytes of RGBA32, matching the texture Start
	/// creates, so LoadRawTextureData can copy it in whole.
	/// </summary>
	public byte[] tempData = new byte[307200];
	
	/// <summary>
	/// These flags remember what to do after an asynchronous login; ResetVariables clears both.
	/// </summary>
	bool DoRequireShare;
	bool DoRequireInvite;

	Dictionary<string, object> FBInviteConfigDic;

	private void Awake()
	{
		InitFB();

		PhoenixDebug.Log("Is facebook logged in: " + IsLoggedIn);
	}

	private IEnumerator Start()
	{
        // OnShare depends on this texture, so sharing must not happen before Start has run.
        CurScreenshot = new Texture2D(320, 240, TextureFormat.RGBA32, false);
		yield return null;
		
	}

	private void InitFB()
	{
        if (!FB.IsInitialized)
        {
            // Initialize the Facebook SDK
            FB.Init(InitCallback, OnHideUnity);

        }
        else
        {
            // Already initialized, signal an app activation App Event
            FB.ActivateApp();
			// The init callback does not run on this path, so the flag is set here directly.
			IsInitialized=true;
        }
    }

	void CreateScreenShot()
	{
		CurScreenshot.LoadRawTextureData(tempData);
		// A horizontal flip followed by a flip of both axes nets a vertical flip. The textures it
		// replaces are destroyed.
		Texture2D raw = CurScreenshot;
		Texture2D flipped = FlipScreenshot(raw);
		CurScreenshot = UpSideDownScreenshot(flipped);
		Destroy(raw);
		Destroy(flipped);
	}

	public System.Action mAccountStatusCallback;

	void ProcessPostScreenshot()
	{
        UploadScreenshot();
    }

	void UploadScreenshot()
	{
		byte[] bytes = CurScreenshot.EncodeToPNG();
		// The PNG overwrites the same file each time.
		string path = Application.persistentDataPath + "/Screenshot.png";
		File.WriteAllBytes(path, bytes);

		AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject> ("currentActivity");
		
		AndroidJavaClass BitmapFactory = new AndroidJavaClass("android.graphics.BitmapFactory");
		// The Android Bitmap is decoded from the in-memory PNG bytes, not from the file just
		// written.
		AndroidJavaObject bitmap = BitmapFactory.CallStatic<AndroidJavaObject>("decodeByteArray", bytes,0,bytes.Length);

		AndroidJavaObject SharePhotoBuilder = new AndroidJavaObject("com.facebook.share.model.SharePhoto$Builder");
		SharePhotoBuilder.Call<AndroidJavaObject>("setBitmap", bitmap);
		AndroidJavaObject SharePhoto = SharePhotoBuilder.Call<AndroidJavaObject>("build");

		AndroidJavaObject SharePhotoContentBuilder = new AndroidJavaObject("com.facebook.share.model.SharePhotoContent$Builder");
		SharePhotoContentBuilder.Call<AndroidJavaObject>("addPhoto", SharePhoto);

		AndroidJavaObject SharePhotoContent = SharePhotoContentBuilder.Call<AndroidJavaObject>("build");

		// The share dialog is built on the current Unity activity and shows the single-photo
		// content.
		AndroidJavaObject ShareDialog = new AndroidJavaObject("com.facebook.share.widget.ShareDialog", jo);
		ShareDialog.Call("show", SharePhotoContent);
	}

	void ShareScreenshotToFB(string imageUrl)
	{
		string name = Application.productName;
		// Uses the app's product name as the link title and its bundle identifier as the
		// description, with no separate photo address.
		FB.ShareLink(new System.Uri(imageUrl), name, Application.bundleIdentifier, null, CallBackShareLink);
	}

#region FlipScreenshotBecauseUnity

	Texture2D FlipScreenshot(Texture2D screenshot)
	{

        Texture2D flipScreenshot = new Texture2D(screenshot.width, screenshot.height, TextureFormat.RGBA32, false);
		int screenshotWidth = flipScreenshot.width;
		int screenshotHeight = flipScreenshot.height;

		for(int i = 0; i < screenshotWidth; i++)
		{
			for(int j = 0; j < screenshotHeight; j++)
			{
				// Mirrors horizontally: with a width of 320, column 0 lands in column 319 while
				// rows stay put.
				flipScreenshot.SetPixel(screenshotWidth - i - 1, j, screenshot.GetPixel(i , j));
			}
		}
		
		flipScreenshot.Apply();
		return flipScreenshot;
	}

	Texture2D UpSideDownScreenshot(Texture2D screenshot)
	{
		Texture2D upsideDownScreenshot = new Texture2D(screenshot.width, screenshot.height, TextureFormat.RGBA32, false);
		int screenshotWidth = upsideDownScreenshot.width;
		int screenshotHeight = upsideDownScreenshot.height;
		for(int i = 0; i < screenshotWidth; i++)
		{
			for(int j = 0; j < screenshotHeight; j++)
			{
				// Both coordinates are mirrored, a 180-degree turn: pixel (0,0) of a 320x240 image
				// goes to (319,239).
				upsideDownScreenshot.SetPixel(screenshotWidth - i - 1, screenshotHeight - j - 1, screenshot.GetPixel(i , j));
			}
		}
		
		upsideDownScreenshot.Apply();
		return upsideDownScreenshot;
	}
#endregion

	void ResetVariables()
	{
		DoRequireShare = false;
		DoRequireInvite = false;
	}

	public void OnClickFB()
	{
		// When the SDK is not initialized, the click only clears any pending share or invite
		// request.
		if (FB.IsInitialized)
		{
			if (!FB.IsLoggedIn)
			{
				OnLogin();
			}
			else
			{
				OnLogout();
			}
		}
		else ResetVariables ();
	}

	void OnLogin()
	{
		FB.LogInWithReadPermissions(new List<string>() { "public_profile", "email", "user_friends" }, AuthReadCallback);
	}

	void OnLogout()
	{
        FB.LogOut();
        // FB.LogOut returns before the login state clears, so a coroutine watches IsLoggedIn and
        // fires the status callback afterwards.
        StartCoroutine(WaitForLogoutCallback());
    }

    /// <summary>
    /// While still logged in, it yields one frame and hands over to a new copy, so the callback
    /// fires once, after logout completes.
    /// </summary>
    IEnumerator WaitForLogoutCallback()
    {
        if (FB.IsLoggedIn)
        {
            yield return null;
            StartCoroutine(WaitForLogoutCallback());
            yield break;
        }

        //wait for logout complete, then call another update
        if (mAccountStatusCallback != null)
        {
            mAccountStatusCallback();
            // Clearing makes the callback one-shot; a caller that wants the next update must
            // assign it again, as the sign-in button does on each click.
            mAccountStatusCallback = null;
        }
        
    }

	public void OnShare()
	{
		CreateScreenShot();
		ProcessPostScreenshot();
	}

	public void OnInvite()
	{
		if (FB.IsInitialized)
		{
			if (FB.IsLoggedIn)
			{
				CallAppInvite();
			}
			else
			{
				// The flag survives the asynchronous login and is consumed by AuthReadCallback.
				DoRequireInvite = true;
				OnLogin();
			}
		}
		else  ResetVariables ();
	}

	void CallAppInvite()
	{
		FB.Mobile.AppInvite(new System.Uri(AppLinkURL), new System.Uri(AppImageURL), InviteCallBack);
	}

	#region FacebookCallBack 

	private void InitCallback()
	{
		if (FB.IsInitialized)
		{
			// Signal an app activation App Event
			IsInitialized=true;
			FB.ActivateApp();
		}
		else
		{
			IsInitialized=false;
            PhoenixDebug.LogError("[INIT CALL BACK] - Failed to Initialize the Facebook SDK");
		}
	}
	
	private void OnHideUnity(bool isGameShown)
	{
		// Setting timeScale to 0 freezes time-based game updates while the Facebook UI covers the
		// game; 1 restores normal speed.
		if (!isGameShown)
		{
			// Pause the game - we will need to hide
			Time.timeScale = 0;
		}
		else
		{
			// Resume the game - we're getting focus again
			Time.timeScale = 1;
		}
	}

	private void AuthReadCallback(ILoginResult result) {
        if (result.Cancelled)
        {
            PhoenixDebug.LogError("[LOGIN CALL BACK] - User cancelled");
            // Cancelled or failed logins return early without firing mAccountStatusCallback, which
            // stays set until a later successful login or logout.
            ResetVariables ();
            return;
        }
        
		if (!string.IsNullOrEmpty(result.Error))
		{
			PhoenixDebug.LogError("[LOGIN CALL BACK] - Error: " + result.Error);
			ResetVariables ();
            return;
		}
		
		if (FB.IsLoggedIn)
		{
            // Login and Share
            AccessToken currentTocken = AccessToken.CurrentAccessToken;

            PhoenixDebug.Log("FB UID:" + currentTocken.UserId);
            PhoenixDebug.Log("Return JSON: ");
            if (mAccountStatusCallback != null)
            {
                mAccountStatusCallback();
                mAccountStatusCallback = null;
            }

            // If both flags were set, sharing wins and the invite is dropped, because
            // ResetVariables clears both below.
            if (DoRequireShare)
            {
                CreateScreenShot();
                ProcessPostScreenshot();
            }
            else if (DoRequireInvite)
            {
                CallAppInvite();
            }

        }
        else
		{
            PhoenixDebug.Log("User cancelled login");
        }

		ResetVariables ();
	}
	
	void AuthPublishCallback(ILoginResult result)
	{
		// Any of the three failure cases closes the shared loading dialog and clears GameManager's
		// reference before the reason is logged.
		if (result.Cancelled || !string.IsNullOrEmpty(result.Error) || !FB.IsLoggedIn)
		{
			GameManager.mLoadingDialog.FinishedLoading(string.Empty);
			GameManager.mLoadingDialog = null;
		}
		if (result.Cancelled)
		{
			PhoenixDebug.Log("[SHARE SCREENSHOT] USER CANCELLED");
		}
		else if (!string.IsNullOrEmpty(result.Error))
		{
			PhoenixDebug.Log("[SHARE SCREENSHOT] ERROR: " + result.Error);
		}
		else if (!FB.IsLoggedIn)
		{
			PhoenixDebug.Log("[SHARE SCREENSHOT] USER DID NOT LOGIN YET");
		}
		else
		{
			PhoenixDebug.Log("[SHARE SCREENSHOT] PUBLISH PERMISSION GRANTED");
			UploadScreenshot();
		}
	}

	void CallBackFBApi(IGraphResult result)
	{
		if (!string.IsNullOrEmpty(result.Error))
		{
			PhoenixDebug.Log("[SHARE SCREENSHOT] ERROR: " + result.Error);

			if (GameManager.mLoadingDialog != null)
			{
				GameManager.mLoadingDialog.FinishedLoading(string.Empty);
				GameManager.mLoadingDialog = null;
			}
			return;
		}

		// Only a result carrying an id leads to a link share; in either case the loading dialog is
		// then closed.
		if (result.ResultDictionary != null && result.ResultDictionary.ContainsKey("id"))
		{
			string imageURL = "https://www.facebook.com/photo.php?fbid=" + result.ResultDictionary["id"].ToString();
			ShareScreenshotToFB(imageURL);
		}


		GameManager.mLoadingDialog.FinishedLoading(string.Empty);
		GameManager.mLoadingDialog = null;
	}

	void CallBackShareLink(IShareResult result)
	{
		if (result.Cancelled)
		{
			PhoenixDebug.LogError("[SHARE SCREENSHOT] USER CANCELLED");
		}
		else if (!string.IsNullOrEmpty(result.Error))
		{
			PhoenixDebug.LogError("[SHARE SCREENSHOT] ERROR: " + result.Error);
		}
		else
		{
			PhoenixDebug.LogError("[SHARE SCREENSHOT] SHARE SUCCEED");
		}
		
	}

	void InviteCallBack(IResult result)
	{
		if (result.Cancelled)
		{
			PhoenixDebug.Log("[INVITE FRIEND] - User cancelled" );
		}
		else if (!string.IsNullOrEmpty(result.Error))
		{
			PhoenixDebug.LogError("[INVITE FRIEND] - Error : " + result.Error);
		}
		else if (!string.IsNullOrEmpty(result.RawResult))
		{
			PhoenixDebug.LogError("[INVITE FRIEND] - Succeeded");
		}
	}
	#endregion
}
