/*
 * Drives a sign-in button: a click starts platform sign-in, or shows a retry dialog when offline,
 * and Update redraws the button on the frame after any state change.
 */
using UnityEngine;
using UnityEngine.UI;
using Zenject;

public class GoogleSignIn : MonoBehaviour {

    [Inject]
    protected GameManager gameManager;

    public GameObject signedObj;
    public Image image;
    public Text text;

    public BaseGameDialog dialogSettings;
    bool isUpdate = false;

    public Sprite[] colorStates;

    void OnEnable()
    {
        if (gameManager == null)
            gameManager = GameObject.FindObjectOfType<GameManager>();

        UpdateButtonName(ServicesManager.Instance.hasSignedInBefore && ServicesManager.Instance.isAccessTokenValid());
    }

    public void OnButtonClick(bool isConnected)
    {
        if (!NetworkManager.Instance.IsConnect)
        {
            NetworkManager.Instance.onRetryCallback = OnButtonClick;
            gameManager.CreateNoInternetSignInRequiredDialog(NetworkManager.Instance.OnConnectionRetry, null, null, true);
        }
        else
        {
            ServicesManager.Instance.PlatformSignin(UpdateButtonName);
        }
    }

    /// <summary>
    /// The argument is ignored. Update re-reads the sign-in state from ServicesManager, so this
    /// callback only raises the flag.
    /// </summary>
    public void UpdateButtonName(bool signed)
    {
         isUpdate = true;
    }

    public void Update()
    {
        if (isUpdate)
        {
            bool signed = ServicesManager.Instance.hasSignedInBefore && ServicesManager.Instance.isAccessTokenValid();

            signedObj.SetActive(signed);
            text.text = MyClasses.MyLocalizationManager.LoadKey(signed ? "_SIGN_IN_LOG_OUT" : "_SIGN_IN_GOOGLE");
            // colorStates needs at least two sprites: index 0 for signed out and index 1 for
            // signed in.
            image.sprite = signed ? colorStates[1] : colorStates[0];

            // Only a dialogSettings that is a DialogSettings is refreshed; other BaseGameDialog
            // types are skipped.
            if (dialogSettings != null)
            {
                DialogSettings dialog = dialogSettings as DialogSettings;
                if (dialog != null)
                {
                    dialog._Refresh();
                }
            }
            isUpdate = false;
        }
    }
}
