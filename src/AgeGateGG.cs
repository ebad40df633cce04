/*
 * Shows an age gate with a digit keypad and optional gender toggles. Start loads the age limits
 * from a JSON resource into AgeGatePolicy, finds the child buttons and toggles, and grays out Done
 * and Delete until a digit is typed. AddText and DeleteText edit a text of at most two digits.
 * OnButtonOKClicked parses that text and checks it against AgeGatePolicy. On success it stores the
 * age in PlayerPrefs and AccountManager, sends analytics, closes the dialog and updates ads,
 * notifications and the topic subscription; on refusal it clears the input and shows the allowed
 * range. The static FirstTimeLauchGame flag, kept in PlayerPrefs, hides the close button until the
 * gate has been passed once.
 */
using UnityEngine;
using UnityEngine.UI;
using MyClasses;
using Zenject;
using System.Collections.Generic;
using System;
using MiniJSON;

public class AgeGateGG : BaseGameDialog
{
    /// <summary>
    /// PlayerPrefs key used only by FirstTimeLauchGame, where 0 or a missing key means the gate has
    /// not been passed.
    /// </summary>
    private const string key_age_avaliable = "key_age_avaliable";

    /// <summary>
    /// Filled by Zenject injection. If it is still null, OnButtonOKClicked takes it from the
    /// "GameCore(Clone)" object.
    /// </summary>
    [Inject]
    AnalyticsManager mAnalyticsManager = null;

    public Text inputField;

    /// <summary>
    /// Written by isValidAge and read right after by OnButtonOKClicked, so the check must run
    /// before the age is used.
    /// </summary>
    int tempAge;

    public Animator mainAgeGateAnimator;

    private GameObject ageGatePanel;

    private Toggle mTgMale;
    private Toggle mTgFemale;

    private Button mBtnDelete;
    private Button mBtnDone;

    private Image mImgBtnDelete;
    private Image mImgBtnDone;

    private MainMenuScene m_MainMenuScene = null;

    /// <summary>
    /// The pref is AgeGate's: 1 once passed. A fresh install has none and counts as the first
    /// launch until an age is accepted or the first launch is done.
    /// </summary>
    public static bool FirstTimeLauchGame
    {
        get
        {
            return PlayerPrefs.GetInt(key_age_avaliable, 0) == 0;
        }
        set
        {
            // The stored value is the inverse of the flag. Setting the flag to false stores 1, and
            // the getter then returns false because 1 is not 0.
            PlayerPrefs.SetInt(key_age_avaliable, value == true ? 0 : 1);
        }
    }

    public override void OnOpen(string data)
    {
        base.OnOpen(data);
        // Turning off the physical back button means the gate cannot be dismissed that way.
        CanBeClosedByPhysicalBackBtn = false;
    }

    // Use this for initialization
    private void Start()
    {
        ageGatePanel = MyUtilities.FindObject(this.gameObject, "AgeGatePanel");
        // The config is read first so the AgeGatePolicy limits are in place before any age check.
        // If the resource is missing, the policy keeps whatever values it already had.
        ReadAgeGateConfig();

        GameObject btnClose = MyUtilities.FindObject(this.gameObject, "btnClose");
        // The close button shows only after an age has been accepted once, so on first launch a
        // valid age must be entered.
        btnClose.SetActive(!FirstTimeLauchGame);

        mTgMale = MyUtilities.FindObject(this.gameObject, "maleToggle").GetComponent<Toggle>();
        mTgFemale = MyUtilities.FindObject(this.gameObject, "femaleToggle").GetComponent<Toggle>();

        GameObject btnDelObj = MyUtilities.FindObject(this.gameObject, "btnx");
        GameObject btnEnterObj = MyUtilities.FindObject(this.gameObject, "btnEnter");

        mBtnDelete = btnDelObj.GetComponent<Button>();
        mBtnDone = btnEnterObj.GetComponent<Button>();

        mImgBtnDelete = btnDelObj.GetComponent<Image>();
        mImgBtnDone = btnEnterObj.GetComponent<Image>();

        mTgMale.isOn = false;
        mTgFemale.isOn = false;

        _RefreshButtonStatus();

        // m_MainMenuScene stays null when the parent has no MainMenuScene, and ShowNativeAds then
        // does nothing.
        m_MainMenuScene = this.transform.parent.gameObject.GetComponent<MainMenuScene>();
    }

    private void OnEnable()
    {
        // OnEnable runs before Start on the first activation, so the toggles are still null then
        // and the reset is skipped. Both toggles are assigned together in Start, so checking one
        // is enough, and every later reopen clears them.
        if (mTgFemale != null)
        {
            mTgMale.isOn = false;
            mTgFemale.isOn = false;
        }
    }

    private void CheckAgeGate()
    {

    }

    /// <summary>
    /// Done and Delete switch together: with no text both get the grayscale material and stop
    /// taking clicks, and with any text both are restored.
    /// </summary>
    private void _RefreshButtonStatus()
    {
        if (inputField.text != string.Empty)
        {
            mImgBtnDone.material = null;
            mBtnDone.interactable = true;

            mImgBtnDelete.material = null;
            mBtnDelete.interactable = true;
        }
        else
        {
            mImgBtnDone.material = MyAssetManager.Get2DGrayScale();
            mBtnDone.interactable = false;

            mImgBtnDelete.material = MyAssetManager.Get2DGrayScale();
            mBtnDelete.interactable = false;
        }
    }

    /// <summary>
    /// Handles a keypad digit. A zero typed into an empty field is ignored, so the text never
    /// starts with 0. Input stops at two digits: pressing 1, 2, 3 leaves "12", yet the third press
    /// still refreshes the buttons and plays the sound.
    /// </summary>
    public void AddText(int i)
    {
        if (i == 0 && inputField.text.Length == 0)
            return;

        if (inputField.text.Length < 2)
        {
            inputField.text += i;
        }

        _RefreshButtonStatus();
        if (gameManager.SOUND_ENABLE)
        {
            AudioController.PlaySfx(SFX_ID.POP);
        }
    }

    public void DeleteText()
    {
        if (inputField.text.Length > 0)
        {
            // Drops the last character, for example "12" to "1" and then to "", which grays both
            // buttons again.
            inputField.text = inputField.text.Remove(inputField.text.Length - 1, 1);
        }

        _RefreshButtonStatus();
    }

    /// <summary>
    /// Text longer than three characters is rejected at once. Empty or non-numeric text fails
    /// TryParse and is rejected. Any other text leaves the parsed value in tempAge, and
    /// AgeGatePolicy decides whether it passes.
    /// </summary>
    bool isValidAge()
    {
        if (inputField.text.Length > 3)
            return false;

        if (int.TryParse(inputField.text, out tempAge))
        {
            return AgeGatePolicy.IsValidAge(tempAge);
        }

        return false;
    }

    void SetActiveFalse()
    {
        gameObject.SetActive(false);
    }

    public void OnButtonOKClicked()
    {
        if (isValidAge())
        {
            // The gate is marked as passed before any of the follow-up work below.
            FirstTimeLauchGame = false;

            // call analytics event

            if (mAnalyticsManager == null)
                mAnalyticsManager = GameObject.Find("GameCore(Clone)").GetComponent<AnalyticsManager>();

            // Gender goes to analytics as two flags, and both are false when neither toggle is on.
            mAnalyticsManager.AgeGateComplete(tempAge,
                (mTgMale.isOn == true),
                (mTgFemale.isOn == true));

            PlayerPrefs.SetInt("local_age", tempAge);
            AccountManager.Instance.UserAge = tempAge;
            // Cross promotion on startup is turned off for a user whom AccountManager now counts
            // as underage.
            AccountManager.Instance.ShowCrossPromotionOnStartUp = !AccountManager.Instance.IsUnderAge;

            // The dialog closes first, and then ads, notification permission and the age topic are
            // updated for the new age.
            OnCloseClicked();

            ShowNativeAds();

            TogglePushNotificationStatus();

            FirebaseSubscribeTopic.SubscribeAge(tempAge);

            // The menu buttons and ads are refreshed only when a main menu scene is present.
            if (this.GameManager.MainMenuScene != null)
            {
                gameManager.MainMenuScene.UpdateMoreGamesButton();
                gameManager.MainMenuScene.GameSceneComponent.UpdateAds();
                gameManager.MainMenuScene.GameSceneComponent.UpdateNoAdsButton();
            }

            // The age goes to the server only for a signed-in user; otherwise it is kept locally
            // in PlayerPrefs and AccountManager.
            if (AccountManager.Instance.IsAuthenticated)
            {
                Debug.Log("AGEGATE - UPLOADING AGE TO SERVER | AGE = " + tempAge);
                AccountManager.Instance.UpdateUserAge(tempAge);
            }
        }
        else
        {
            inputField.text = string.Empty;
            if (gameManager == null)
            {
                gameManager = FindObjectOfType<GameManager>();
            }

            string title = MyLocalizationManager.LoadKey("_DIALOG_TITLE_AGE_GATE_AGE_LIMIT");
            // REQUIRED_AGE and MAX_AGE fill the first and second placeholders of the localized
            // message.
            string msg = string.Format(MyLocalizationManager.LoadKey("_DIALOG_CONTENT_AGE_GATE_AGE_LIMIT"), AgeGatePolicy.REQUIRED_AGE, AgeGatePolicy.MAX_AGE);
            gameManager.CreateConfirmationDialog(string.Empty, title, msg);

        }

        // This runs on both paths; after a refusal the text is empty, so both buttons turn gray
        // again.
        _RefreshButtonStatus();

    }

    public void ShowNativeAds()
    {
        if (m_MainMenuScene)
        {
            m_MainMenuScene.ShowNativeBanner();
        }
    }

    public void OnButtonMaleClicked()
    {
        // Each toggle clears the other when both end up on, so at most one gender is chosen, and
        // both may stay off.
        if (mTgMale.isOn && mTgFemale.isOn)
        {
            mTgFemale.isOn = false;
        }

        _RefreshButtonStatus();
        if (gameManager.SOUND_ENABLE)
        {
            AudioController.PlaySfx(SFX_ID.POP);

        }
    }

    public void OnButtonFemaleClicked()
    {
        if (mTgFemale.isOn && mTgMale.isOn)
        {
            mTgMale.isOn = false;
        }

        _RefreshButtonStatus();
        if (gameManager.SOUND_ENABLE)
        {
            AudioController.PlaySfx(SFX_ID.POP);
        }
    }

    /// <summary>
    /// The config is a JSON object with five integer keys. A missing key or a non-integer value
    /// throws, and the exception is caught and logged. Limits parsed before the failing key stay
    /// set: if "AdsAge" is missing, the first four values are still applied.
    /// </summary>
    void ReadAgeGateConfig()
    {
        string ageGateFilePath = "Configs/AgeGateConfig";
        TextAsset configAsset = Resources.Load(ageGateFilePath) as TextAsset;
        if (configAsset == null)
            return;
        Dictionary<string, object> objects = (Dictionary<string, object>)Json.Deserialize(configAsset.text);

        if (objects != null)
        {
            try
            {
                AgeGatePolicy.REQUIRED_AGE = int.Parse(objects["MinAge"].ToString());
                AgeGatePolicy.MAX_AGE = int.Parse(objects["MaxAge"].ToString());
                AgeGatePolicy.PUSHNOTIFICATIONS_AGE = int.Parse(objects["PushNotificationAge"].ToString());
                AgeGatePolicy.SOCIALNETWORKS_AGE = int.Parse(objects["SocialNetworksAge"].ToString());
                AgeGatePolicy.ADS_AGE = int.Parse(objects["AdsAge"].ToString());
            }
            catch (System.Exception e)
            {
                PhoenixDebug.LogError("[AgeGateGG] Age Gate config error: " + e.ToString());
            }
        }
    }

    void TogglePushNotificationStatus()
    {
        // The notification permission follows AgeGatePolicy's age-based flag, and the same value
        // is passed on to Firebase.
        NofiticationPermission.AllowNotification = AgeGatePolicy.IsPushNotificationsAvailable;
        FirebaseNotifications.TogglePushNotificationStatus(NofiticationPermission.AllowNotification);
    }
}
