/*
 * Facebook sign-in button that shows signedObj and a localized log-out or sign-in label according
 * to FacebookManager's login state.
 */
using UnityEngine;
using MyClasses;
using UnityEngine.UI;
using Zenject;

public class FacebookSignIn : MonoBehaviour 
{
    public GameObject signedObj;
    public Text text;

    [Inject] private FacebookManager mFacebookManager;
    
    private void OnEnable()
    {
        if (mFacebookManager == null)
        {
            // When injection left the field empty, the manager is taken from the object named
            // GameCore(Clone).
            mFacebookManager = GameObject.Find("GameCore(Clone)").GetComponent<FacebookManager>();
        }
        UpdateButtonName();
    }

    public void OnButtonClick()
    {
        // The callback is set before the click so that the label refreshes once the login or
        // logout actually completes.
        mFacebookManager.mAccountStatusCallback = UpdateButtonName;
        mFacebookManager.OnClickFB();
    }

    public void UpdateButtonName()
    {
        signedObj.SetActive(mFacebookManager.IsLoggedIn);
        text.text = mFacebookManager.IsLoggedIn ? MyLocalizationManager.LoadKey("_SIGN_IN_LOG_OUT")
                                                : MyLocalizationManager.LoadKey("_SIGN_IN_FACEBOOK");
    }
}
