/*
 * Drives a sign-in/sign-out button for ServicesManager. Enabling the object and finishing a
 * sign-in attempt both only raise a flag. The next Update then reads the sign-in state and sets
 * the indicator, label, sprite and settings dialog on the main thread.
 */
using UnityEngine;
using UnityEngine.UI;
using MyClasses;
using Zenject;

public class GameCenterSignIn : MonoBehaviour
{
	[Inject]
	protected GameManager gameManager;

	public GameObject signedObj;
	public Image image;
	public BaseGameDialog dialogSettings;
	public Text text;
	public Sprite[] colorStates;

	/// <summary>
	/// Raised by UpdateButtonName and cleared by Update once the UI has been refreshed.
	/// </summary>
	bool isUpdate = false;

	void OnEnable ()
	{
		if (gameManager == null) {
			gameManager = FindObjectOfType<GameManager> ();
		}

		UpdateButtonName (ServicesManager.Instance.hasSignedInBefore && ServicesManager.Instance.isAccessTokenValid());
	}

	public void OnButtonClick (bool isConnected)
	{
		if (!NetworkManager.Instance.IsConnect) {
			// With no connection this handler becomes the retry callback, so a successful retry
			// repeats the click.
			NetworkManager.Instance.onRetryCallback = OnButtonClick;
			gameManager.CreateNoInternetSignInRequiredDialog (NetworkManager.Instance.OnConnectionRetry);
		} else {
			ServicesManager.Instance.PlatformSignin (UpdateButtonName);
		}
	}

	/// <summary>
	/// The argument is ignored; Update re-reads the state itself.
	/// </summary>
	private void UpdateButtonName (bool signed)
	{
		isUpdate = true;
	}

	void Update ()
	{
		//Unity doesnt allow changing ui  from threads, so just call from update
		if (isUpdate) {
			bool signed = ServicesManager.Instance.hasSignedInBefore && ServicesManager.Instance.isAccessTokenValid();
			signedObj.SetActive (signed);
			text.text = MyLocalizationManager.LoadKey ((!signed) ? "_SIGN_IN_APPLE_ID" : "_SIGN_IN_LOG_OUT");
			// colorStates needs at least two sprites: index 0 for signed out and index 1 for
			// signed in.
			image.sprite = (!signed) ? colorStates [0] : colorStates [1];
			if (dialogSettings != null) {
				var settingsDialog = dialogSettings as DialogSettings;
				if (settingsDialog != null)
					settingsDialog._Refresh ();
			}
			isUpdate = false;
		}
	}
}
