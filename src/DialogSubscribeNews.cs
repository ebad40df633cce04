/*
 * A newsletter sign-up dialog that fills its texts from localization keys each time it is enabled,
 * checks a typed email and passes it to onSubscribe. Ticking the privacy-policy box toggles a flag
 * and sets the OK button's interactable state to match. The "do not show again" choice is kept in
 * PlayerPrefs through the static HideSubscribeDialog property, so it can be read without an
 * instance. When no webview container is assigned, Start looks one up under the root Canvas.
 */
using System;
using MyClasses;
using UnityEngine;
using UnityEngine.UI;

public class DialogSubscribeNews : BaseGameDialog
{
    public InputField emailInputField;

    public GameObject doNotShowThisAgainCheck;

    public GameObject privacyPolicyAgreementCheck;

    public Text txtTitle;

    public Text txtContent;

    public Text txtPrivacyPolicy;

    public Text txtDisagree;

    public Text txtError;

    public Text txtEmailPlaceholder;

    public Button okButton;

    public Action<string> onSubscribe;

    public Action<string> closeAction;

    private string dataString;

    private bool isPrivacyPolicyChecked;

    public GameObject mWebviewDorbetor;

    private RectTransform mWebviewRectTrans;

    private GameObject mIconLoading;

    /// <summary>
    /// Stored as an int: any value above zero reads as true, and the setter writes 1 or 0.
    /// </summary>
    public static bool HideSubscribeDialog
    {
        get
        {
            return PlayerPrefs.GetInt("HideSubscribeDialog", 0) > 0;
        }
        set
        {
            PlayerPrefs.SetInt("HideSubscribeDialog", (!value) ? 0 : 1);
        }
    }

    private void OnEnable()
    {
        this.txtTitle.text = MyLocalizationManager.LoadKey("_SUBSCRIBE_NEWS_TITLE").ToUpper();
        this.txtContent.text = MyLocalizationManager.LoadKey("_SUBSCRIBE_NEWS_CONTENT");
        this.txtPrivacyPolicy.text = string.Format(MyLocalizationManager.LoadKey("_SUBSCRIBE_NEWS_PRIVACY_POLICY"), AccountManager.Instance.GameTitle);
        this.txtDisagree.text = MyLocalizationManager.LoadKey("_SUBSCRIBE_NEWS_DISAGREE");
        this.txtEmailPlaceholder.text = MyLocalizationManager.LoadKey("_SUBSCRIBE_NEWS_EMAIL_PLACEHOLDER");
    }

    private void Start()
    {
        // The tick mark mirrors the saved flag, so a reopened dialog shows the earlier choice.
        this.doNotShowThisAgainCheck.SetActive(DialogSubscribeNews.HideSubscribeDialog);
        // The lookups run only when no container was assigned in the inspector. Otherwise
        // mWebviewRectTrans and mIconLoading stay null, which OnEnableIconLoading allows for.
        if (this.mWebviewDorbetor == null)
        {
            this.mWebviewDorbetor = MyUtilities.FindChildObject(MyUtilities.FindRootObject("Canvas"), "WebviewDorbetor");
            this.mWebviewRectTrans = MyUtilities.FindChildObject(this.mWebviewDorbetor, "NewsWebview").GetComponent<RectTransform>();
            this.mIconLoading = MyUtilities.FindChildObject(this.mWebviewDorbetor, "IconLoading");
            if (this.mIconLoading != null)
            {
                this.mIconLoading.SetActive(false);
            }
        }
        // Asks for an ASCII-capable touch keyboard so the characters an email needs are offered.
        this.emailInputField.keyboardType = TouchScreenKeyboardType.ASCIICapable;
    }

    public void OnButtonOkClicked()
    {
        if (this.gameManager.SOUND_ENABLE)
        {
            this.AudioController.PlaySfx(SFX_ID.SELECT);
        }
        string text = this.emailInputField.text;
        // An invalid address shows the localized error and skips onSubscribe. A valid one clears
        // any earlier error before the callback runs.
        if (!this.IsValidEmail(text))
        {
            this.txtError.text = MyLocalizationManager.LoadKey("_SUBSCRIBE_NEWS_EMAIL_INVALID");
        }
        else
        {
            this.txtError.text = string.Empty;
            if (this.onSubscribe != null)
            {
                this.onSubscribe(text);
            }
        }
    }

    public void OnButtonShowPrivacyPolicyClicked()
    {
        string title = MyLocalizationManager.LoadKey("Privacy Policy");
        WebviewManager webviewManager = FindObjectOfType<WebviewManager>();
        PhoenixDebug.Log("REQUESTED LINK: " + webviewManager.LinkPrivacyPolicy);
        // The page shown is the link held by the WebviewManager found in the loaded scenes.
        PhoenixWebview.ShowWebPage(webviewManager.LinkPrivacyPolicy);
    }

    /// <summary>
    /// Hides the webview container and loading icon and plays the close sound. Both objects are
    /// null-checked because Start may not have found them.
    /// </summary>
    private void OnCloseWebview()
    {
        if (this.mWebviewDorbetor != null)
        {
            this.mWebviewDorbetor.SetActive(false);
        }
        this.OnEnableIconLoading(false);
        if (this.gameManager.SOUND_ENABLE)
        {
            this.AudioController.PlaySfx(SFX_ID.CLOSE);
        }
    }

    private void OnEnableIconLoading(bool status)
    {
        if (mIconLoading != null)
        {
            mIconLoading.SetActive(status);
        }
    }

    /// <summary>
    /// Closes every dialog in the current scene through the scene controller, then reports the
    /// close with dataString.
    /// </summary>
    public void OnCloseAllDialog()
    {
        sceneController.CurrentGameScene.CloseAllDialog(this);
        if (this.closeAction != null)
        {
            this.closeAction(this.dataString);
        }
    }

    public void OnDoNotShowThisAgainCheckBoxClicked()
    {
        // The saved flag flips at once, so the choice persists even if the dialog is closed
        // without pressing OK.
        DialogSubscribeNews.HideSubscribeDialog = !DialogSubscribeNews.HideSubscribeDialog;
        this.doNotShowThisAgainCheck.SetActive(DialogSubscribeNews.HideSubscribeDialog);
    }

    public void OnPrivacyPolicyAgreementCheckBoxClicked()
    {
        this.isPrivacyPolicyChecked = !this.isPrivacyPolicyChecked;
        this.okButton.interactable = this.isPrivacyPolicyChecked;
        this.privacyPolicyAgreementCheck.SetActive(this.isPrivacyPolicyChecked);
    }

    private bool IsValidEmail(string email)
    {
        if (string.IsNullOrEmpty(email))
        {
            return false;
        }
        int atIndex = email.IndexOf('@');
        if (atIndex <= 0)
        {
            return false;
        }
        return email.IndexOf('.', atIndex) >= 0;
    }
}
