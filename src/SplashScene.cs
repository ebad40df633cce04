/*
 * Registers itself with the game manager on enable and reads the saved location-prompt setting. On
 * Start it marks the game as loaded, checks coarse location permission, plays the intro video and
 * starts the ads manager. CheckForLocationPermission later either starts the location declaration
 * or opens the MainMenu scene.
 */
using Phoenix;
using UnityEngine;
using MyClasses;
using Zenject;

public class SplashScene : BaseGameScene
{
	private const string key_game_loaded = "key_game_loaded";

	public AudioClip clip;
	public Logo logo;
	public GameObject showLog;

	public override bool IsGame 
	{
		get { return false; }
	}

	/// <summary>
	/// Stored in PlayerPrefs as 1 or 0, so the value persists across launches.
	/// </summary>
	public bool IsGameLoaded
	{
		get
		{
			return PlayerPrefs.GetInt(key_game_loaded, 0) > 0;
		}
		set
		{
			PlayerPrefs.SetInt(key_game_loaded, value ? 1 : 0);
		}
	}

	[Inject] protected AdsManager _adManager;

	void OnEnable()
	{
		gameManager.SplashScene = this;

		// A missing key defaults to 1, so the player is asked unless a value other than 1 was
		// saved.
		shouldAskForLocationPermission = PlayerPrefs.GetInt(GameConfigs.KEY_SHOULD_ASK_FOR_LOCATION_PERMISSION, 1) == 1;		

		// Hide debug and show button temporarily
		showLog.SetActive(false);
	}

	void Start ()
	{
		IsGameLoaded = true;

		locationAccessGranted = AndroidPermissionGranter.IsPermissionGranted(AndroidPermissionGranter.Permission.ACCESS_COARSE_LOCATION);

        logo.PlayIntroVideo();

        InitialiseAds();
	}

	public void InitialiseAds()
	{
		// Initialization runs once per ads manager; later calls do nothing.
		if (!_adManager.isAdsManagerInited)
		{
			_adManager.InitAndPreload();
		}
	}

	private bool locationAccessGranted = false;
	private bool shouldAskForLocationPermission = true;

	public void CheckForLocationPermission()
	{
		PhoenixDebug.Log("PHX - LOCATION ACCESS GRANTED = " + locationAccessGranted);

		if (!locationAccessGranted && shouldAskForLocationPermission)
		{
			StartCoroutine(ShowDialogLocationAccessDeclaration());
		}
		else
		{
			ContinueToMainMenu();
		}
	}

	public void ShowLocationSettingsInstruction()
	{
		PhoenixDebug.Log("PHX - SHOW INSTRUCTION");
		string helpMessage = string.Format(MyLocalizationManager.LoadKey("_LOCATION_ENABLE_PERMISSIONS"), Application.productName);

		gameManager.CreateConfirmationDialog(string.Empty, helpMessage, false, ContinueToMainMenu);
	}

	public void StartScene(string data = "")
	{
	}

	public void ContinueToMainMenu(string data = "")
	{		
		FindObjectOfType<SceneOpener>().OpenScene("MainMenu");
	}
}
