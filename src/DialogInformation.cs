/*
 * Runs the information dialog, which opens web pages and the credits dialog. When the dialog
 * opens, it finds the web view manager, by injection or by a scene search, and finds the shared
 * web view container under the root "Canvas". It also points the manager's loading callback at
 * this dialog's loading icon. The FAQ, terms and privacy buttons open their links only while
 * NetworkManager reports a connection. Otherwise they show the no-internet dialog, whose retry
 * calls the same handler again through NetworkManager.onRetryCallback. Each click handler first
 * refreshes the FAQ button state and plays the open sound when sound is enabled.
 */
using UnityEngine;
using MyClasses;
using Zenject;

public class DialogInformation : BaseGameDialog
{
    [Inject]
    WebviewManager mWebviewManager;
    public DialogCredit mPrefabDialogCredit;
	public GameObject mWebviewDorbetor;
	private RectTransform mWebviewRectTrans;
	private GameObject mIconLoading;

	public MyUGUIButton mFAQ;
	public MyUGUIButton mCredits;

	//buttons of developer test
	public MyUGUIButton mFps;
	public MyUGUIButton mConsume;

	//*************************************************	
	//methods
	void Start()
	{
		// The two developer test buttons start hidden on every run.
		mFps.SetActive(false);
		mConsume.SetActive(false);
	}

	public override void OnOpen(string data)
	{
		base.OnOpen(data);

        // Injection may leave the field empty, so the dialog falls back to searching the scene for
        // the first active WebviewManager.
        if(mWebviewManager==null)
        {
            mWebviewManager = FindObjectOfType<WebviewManager>();
        }

		// The lookups run only while the container is unassigned, so later opens reuse the cached
		// objects. The loading icon starts hidden.
		if (mWebviewDorbetor == null)
		{
			mWebviewDorbetor = MyUtilities.FindChildObject(MyUtilities.FindRootObject("Canvas"), "WebviewDorbetor");
			mWebviewRectTrans = MyUtilities.FindChildObject(mWebviewDorbetor, "NewsWebview").GetComponent<RectTransform>();
			mIconLoading = MyUtilities.FindChildObject(mWebviewDorbetor, "IconLoading");
			if (mIconLoading != null)
			{
				mIconLoading.SetActive(false);
			}
		}

		if (mWebviewManager != null)
		{
            // The callback is assigned rather than added, so each open replaces whatever handler
            // the manager held before.
            mWebviewManager.onEnableIconLoading = OnEnableIconLoading;
		}

		_RefreshButtons();
	}

	private void _RefreshButtons()
	{
        // The FAQ button is grayed and disabled whenever its link is empty or there is no web view
        // manager. It is checked again on every click because the link may arrive after the dialog
        // opens.
        bool hasFAQLink = mWebviewManager != null && !string.IsNullOrEmpty(mWebviewManager.LinkFAQ);
		mFAQ.SetGray(!hasFAQLink);
		mFAQ.SetEnable(hasFAQLink);
	}

	public void OnButtonCloseClicked()
	{
        sceneController.CurrentGameScene.CloseAllDialog(this);
	}


	public void OnBtnCreditsClicked(bool isConnected)
	{

		_RefreshButtons();

        gameManager.DIALOG_OPENER.OpenDialog(mPrefabDialogCredit);

        if (gameManager.SOUND_ENABLE)
        {
            AudioController.PlaySfx(SFX_ID.OPEN);
        }
	}

	public void OnBtnFAQClicked(bool isConnected)
	{

		_RefreshButtons();

		// The handler passes itself as the retry callback, so a successful retry runs this same
		// click again. The open sound plays whether or not the page opens.
		if(!NetworkManager.Instance.IsConnect)
		{
			ShowConnectionError(OnBtnFAQClicked);
		}
        else if (mWebviewManager != null && !string.IsNullOrEmpty(mWebviewManager.LinkFAQ))
        {
            PhoenixWebview.ShowWebPage(mWebviewManager.LinkFAQ);
        }

        if (gameManager.SOUND_ENABLE)
        {
            AudioController.PlaySfx(SFX_ID.OPEN);
        }
	}

	public void OnBtnTermsOfServiceClicked(bool isConnected)
	{
		_RefreshButtons();

		if(!NetworkManager.Instance.IsConnect)
		{
			ShowConnectionError(OnBtnTermsOfServiceClicked);
		}
		else if (mWebviewManager != null)
		{
            PhoenixWebview.ShowWebPage(mWebviewManager.LinkTermsOfService);
		}

        if (gameManager.SOUND_ENABLE)
        {
            AudioController.PlaySfx(SFX_ID.OPEN);
        }
	}

	public void OnBtnPrivacyPolicyClicked(bool isConnected)
	{
		_RefreshButtons();

		if(!NetworkManager.Instance.IsConnect)
		{
			ShowConnectionError(OnBtnPrivacyPolicyClicked);
		}
		else if (mWebviewManager != null)
		{
            PhoenixWebview.ShowWebPage(mWebviewManager.LinkPrivacyPolicy);
		}

        if (gameManager.SOUND_ENABLE)
        {
            AudioController.PlaySfx(SFX_ID.OPEN);
        }
	}

	private void OnCloseWebview()
	{
		if (mWebviewDorbetor != null)
		{
			mWebviewDorbetor.SetActive(false);
		}
		OnEnableIconLoading(false);

        if (gameManager.SOUND_ENABLE)
        {
            AudioController.PlaySfx(SFX_ID.CLOSE);
        }
	}

	private void OnEnableIconLoading(bool status)
	{
		// The icon lookup in OnOpen may find nothing, so every toggle checks for null.
		if(mIconLoading != null)
		{
			mIconLoading.SetActive(status);
		}
	}

	private void ShowConnectionError(System.Action<bool> onRetryCallback)
	{
		// NetworkManager holds one retry callback at a time, so a later connection error replaces
		// the pending one. The dialog's retry button goes to NetworkManager.OnConnectionRetry.
		NetworkManager.Instance.onRetryCallback = onRetryCallback;
		gameManager.CreateNoInternetDialog("", NetworkManager.Instance.OnConnectionRetry);
	}
}
