/*
 * A Unity scene base class keeps a stack of modal dialogs on its canvas, with a dimming overlay
 * just beneath the top dialog, and gates music and sound effects on the sound setting. AddDialog
 * queues dialogs until OnLoaded marks the scene loaded, then replays them. Each push sends the
 * previous top dialog, or the scene itself when the stack is empty, to the background.
 * CloseDialog, ClosePopDialog, CloseAllDialog and the Escape key in Update all pop dialogs, bring
 * the next top back or return the scene to the foreground, and destroy the closed dialog after 0.5
 * seconds. Two coroutines retry until they can show the forced-update prompt and the
 * location-permission prompt.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Zenject;

public abstract class BaseGameScene : MonoBehaviour {

	//variables
	protected bool isLoaded;
	/// <summary>
	/// True when no dialog covers the scene; OnBecomeForeground and OnBecomeBackground set it.
	/// </summary>
	protected bool isForeground;

	public Image background;
	public Canvas canvas;
	protected Image overlayImg;
	protected GameObject overlay;

	[Inject]
	protected GameManager gameManager;
	[Inject]
	protected ISceneController sceneController;
	[Inject]
	protected AudioController audioController;

	protected GameSceneComponent gameSceneComponent;

    protected DialogConfirmation dialogForceUpdateNewVersion;
    /// <summary>
    /// Set while the update prompt coroutine is running and cleared by either of its button
    /// callbacks.
    /// </summary>
    protected bool isCallingShowDialogUpdate = false;

    protected DialogConfirmation dialogLocationDeclaration;
    protected bool isCallingLocationDeclaration = false;

	// Properties

	public bool IsLoaded {
		get {
			return isLoaded;
		}
	}

	public bool IsForeground {
		get {
			return isForeground;
		}
	}

	public virtual bool IsGame{
		get{ 
			return false;
		}
	}

	public GameManager GameManager {
		get {
			return this.gameManager;
		}
		set {
			this.gameManager = value;
		}
	}

	public ISceneController SceneController {
		get {
			return sceneController;
		}
		set {
			this.sceneController = value;
		}
	}

	public AudioController AudioController {
		get {
			return audioController;
		}
		set {
			this.audioController = value;
		}
	}

	public GameSceneComponent GameSceneComponent {
		get {
			return gameSceneComponent;
		}
		set {
			this.gameSceneComponent = value;
		}
	}

	// End

	// MUSIC PLAYER

	public void PlayMusic(AudioClip clip)
	{
		// Music and effects are skipped when sound is disabled, but StopMusic and SetMusicVolume
		// always forward to the audio controller.
		if (!gameManager.SOUND_ENABLE)
		{
			return;
		}

		this.audioController.PlayMusic (clip);
	}

	public void StopMusic(){
		this.audioController.StopMusic ();
	}

	public void SetMusicVolume(float value){
		this.audioController.SetMusicValue (value);
	}

	public void PlaySfx(AudioClip clip){
		if (!gameManager.SOUND_ENABLE)
		{
			return;
		}
		this.audioController.PlaySfx (clip);

	}
	// END


	[System.Serializable]
	public class BaseGameSceneLoadEvent : UnityEvent<string> {
	}

	/// <summary>
	/// Invoked from OnLoaded with the load data, before any queued dialogs are replayed.
	/// </summary>
	[SerializeField]
	protected BaseGameSceneLoadEvent onLoadEvent = new BaseGameSceneLoadEvent();

	public interface IBaseGameSceneOnLoad {
		void OnSceneLoadFinished(string data);
	}

	/// <summary>
	/// The top entry is the foreground dialog; the entries below it have been sent to the
	/// background and usually hidden.
	/// </summary>
	protected Stack<BaseGameDialog> dStack = new Stack<BaseGameDialog>();

	protected struct DialogItem {
		public BaseGameDialog dialog;
		public string data;
	}

	/// <summary>
	/// Dialogs requested before the scene loaded, replayed by OnLoaded in request order.
	/// </summary>
	protected List<DialogItem> preservedDialogs = new List<DialogItem>();
	/// <summary>
	/// Scratch list used only inside CloseAllDialog and emptied before it returns.
	/// </summary>
	protected List<BaseGameDialog> restoredDialogs = new List<BaseGameDialog>();

	/// <summary>
	/// Near-black at 60% alpha; read only when the overlay texture is first built, so later changes
	/// don't affect an existing overlay.
	/// </summary>
	public static Color overlayColor = new Color (10f / 255f, 10f / 255f, 10f / 255f, 0.6f);


	/// <summary>
	/// If no canvas is assigned, falls back to a root object named "Canvas".
	/// </summary>
	public virtual void OnLoaded(string data) {

		if (canvas == null) {
			GameObject rootCanvas = MyClasses.MyUtilities.FindRootObject ("Canvas");
			if (rootCanvas != null)
				canvas = rootCanvas.GetComponent<Canvas> ();

			if (canvas == null)
				PhoenixDebug.LogError ("Canvas == null");
		}

		if (onLoadEvent != null)
			onLoadEvent.Invoke (data);

		// Must be set before the replay below; otherwise AddDialog would queue back into the list
		// being iterated.
		isLoaded = true;

		if (preservedDialogs.Count > 0) {
			foreach (var item in preservedDialogs) {
				AddDialog (item.dialog, item.data);
			}
			preservedDialogs.Clear ();
		}
	}

	public void AddDialog(BaseGameDialog dialog, string data) {

		// Before load the dialog is only recorded; OnLoaded adds it later.
		if (!IsLoaded) {
			DialogItem item = new DialogItem {
				dialog = dialog,
				data = data
			};

			preservedDialogs.Add (item);
		} else {

			// The canvas can still be missing if the lookup in OnLoaded failed, so it is searched
			// again here.
			if (canvas == null) {
				GameObject rootCanvas = MyClasses.MyUtilities.FindRootObject ("Canvas");
				if (rootCanvas != null)
					canvas = rootCanvas.GetComponent<Canvas> ();

				if (canvas == null)
					PhoenixDebug.LogError ("Canvas == null");
			}

			if (canvas != null) {
				if (dialog != null) {
					// The first dialog sends the scene to the background. Later dialogs send the
					// previous top to the background and hide it, unless data is exactly
					// "DoNotHideParent", which leaves it visible under the overlay.
					if (dStack.Count == 0) {
						OnBecomeBackground ();
					} else {
						dStack.Peek ().OnBecomeBackground ();
						if (data != "DoNotHideParent")
							dStack.Peek ().OnHide ();
					}

					dStack.Push (dialog);
					// worldPositionStays false keeps the dialog's local layout under the canvas;
					// after this call the dialog is the canvas's last child.
					dialog.transform.SetParent (canvas.transform, false);
					dialog.OnLoaded (data);
					dialog.OnBecomeForeground ();
					dialog.OnShow ();
				} else {
					PhoenixDebug.LogError ("Cannot find BaseGameDialog in game object " + dialog.name);
				}

				// Example: the canvas has 3 children and the dialog is added at index 3. The
				// overlay is appended at index 4, then moved to index 3, which pushes the dialog
				// to index 4. SetAsLastSibling keeps the dialog on top with the overlay directly
				// beneath it.
				UpdateOverlay (dialog.transform.GetSiblingIndex ());
				dialog.transform.SetAsLastSibling ();

			}

		}
	}


	/// <summary>
	/// Returns the canvas size in UI units, or zero when there is no canvas or an exception occurs,
	/// such as a missing CanvasScaler.
	/// </summary>
	public Vector2 GetUIScreenSize()
	{
		if (canvas == null)
			return Vector2.zero;

		Vector2 result;

		try
		{
			CanvasScaler scaler = canvas.GetComponent<CanvasScaler>();
			switch (scaler.uiScaleMode)
			{
			case CanvasScaler.ScaleMode.ConstantPixelSize:
				result = new Vector2(Screen.width, Screen.height)  / scaler.scaleFactor;
				break;
			case CanvasScaler.ScaleMode.ConstantPhysicalSize:
				result = new Vector2(Screen.width, Screen.height)  / scaler.scaleFactor;
				break;
			// Example with 1080x1920 reference, a 1080x2400 screen and match 0.5: ratio 0.45 gives
			// a width candidate of (1080, 2400) and a height candidate of (864, 1920), which lerp
			// to (972, 2160).
			default:
				float screenRatio = (Screen.width * 1.0f) / Screen.height;
				float logWidthOrHeightMatch = scaler.matchWidthOrHeight;

				Vector2 width = new Vector2(scaler.referenceResolution.x, scaler.referenceResolution.x / screenRatio);
				Vector2 height = new Vector2(scaler.referenceResolution.y * screenRatio, scaler.referenceResolution.y);

				result = Vector2.Lerp(width, height, logWidthOrHeightMatch);
				break;
			}
		}
		catch (System.Exception e)
		{
			Debug.LogException(e);
			result = Vector2.zero;
		}
		return result;
	}

	/// <summary>
	/// The overlay is built once from a 1x1 sprite and stretched to the canvas size. Each call with
	/// dialogs open restarts a 0.4 s fade-in. With an empty stack it fades out over 0.2 s and stops
	/// blocking clicks but stays in the hierarchy, and the index argument is ignored.
	/// </summary>
	public void UpdateOverlay(int index) {

		if (dStack.Count > 0) {

			if (overlay == null) {
				Texture2D texture = new Texture2D (1, 1);
				texture.SetPixel (0, 0, overlayColor);
				texture.Apply ();
				Rect rect = new Rect (0, 0, texture.width, texture.height);
				Sprite sprite = Sprite.Create (texture, rect, new Vector2 (0.5f, 0.5f), 1);

				overlay = new GameObject ("Overlay");
				overlayImg = overlay.AddComponent<Image> ();
				overlayImg.material.mainTexture = texture;
				overlayImg.sprite = sprite;
				var col = overlayImg.color;
				overlayImg.color = col;
			}

			overlayImg.canvasRenderer.SetAlpha (0f);
			overlayImg.CrossFadeAlpha (1f, 0.4f, false);
			// Blocking raycasts keeps clicks from reaching the scene or dialogs beneath the
			// overlay.
			overlayImg.raycastTarget = true;

			overlay.transform.localScale = Vector3.one;
			overlay.GetComponent<RectTransform> ().sizeDelta = canvas.GetComponent<RectTransform>().sizeDelta;
			overlay.transform.SetParent (canvas.transform,false);
			overlay.transform.SetSiblingIndex (index);
		} else {
			if (overlay != null) {
				overlayImg.CrossFadeAlpha (0f, 0.2f, false);
				overlayImg.raycastTarget = false;
			}
		}

	}

	// Dialog

	public void CloseDialog(BaseGameDialog dialog, string data) {

		// Does nothing unless the given dialog is the top of the stack.
		if (dStack.Count > 0 && dStack.Peek () == dialog && canvas != null) {
			dialog.OnClose (data);
			dStack.Pop ();
			if (dStack.Count > 0) {
				UpdateOverlay (dStack.Peek().transform.GetSiblingIndex());
				dStack.Peek ().transform.SetAsLastSibling();
				dStack.Peek ().OnBecomeForeground ();
				dStack.Peek ().OnShow ();
				// Keeps the closing dialog drawn above the restored top until it is destroyed 0.5
				// s later.
				dialog.transform.SetAsLastSibling ();
			} else {
				UpdateOverlay (-1);
				OnBecomeForeground ();
			}
			Destroy (dialog.gameObject,0.5f);
		}
	}

	/// <summary>
	/// Closes whatever dialog is on top, but only if it accepts the back button.
	/// </summary>
	public void ClosePopDialog(string data)
	{
		if (dStack.Count > 0 && canvas != null)
		{
			BaseGameDialog dialog = dStack.Peek ();

			if(dialog.CanBeClosedByPhysicalBackBtn)
			{
				if (dialog.onClosePopDialogAction != null)
				{
					dialog.onClosePopDialogAction.Invoke(this.gameObject);
				}

				dialog.OnClose(data);
				dStack.Pop();
				if (dStack.Count > 0)
				{
					UpdateOverlay(dStack.Peek().transform.GetSiblingIndex());
					dStack.Peek().transform.SetAsLastSibling();
					dStack.Peek().OnBecomeForeground();
					dStack.Peek().OnShow();
					dialog.transform.SetAsLastSibling();
				}
				else
				{
					UpdateOverlay(-1);
					OnBecomeForeground();
				}
				Destroy(dialog.gameObject, 0.5f);

				// Any pending loading dialog is finished and cleared after the pop.
				if (GameManager.mLoadingDialog != null)
				{
					GameManager.mLoadingDialog.FinishedLoading(string.Empty);
					GameManager.mLoadingDialog = null;
				}
			}
		}
	}

	/// <summary>
	/// Plays the close sound even when nothing is closed.
	/// </summary>
	public void CloseAllDialog(BaseGameDialog dialog, string data = null) {

		if(gameManager.SOUND_ENABLE)
			this.AudioController.PlaySfx (SFX_ID.CLOSE);

		if (dStack.Count > 0 && dStack.Peek () == dialog && canvas != null) {

			dialog.OnClose (data);
			// The top dialog is closed and popped here, so the loop below neither closes it a
			// second time nor pushes it back.
			Destroy (dialog.gameObject,0.5f);
			dStack.Pop ();

			// Dialogs that refuse indirect closing are collected in popped order, top first.
			// Example: the stack is A, B, C from bottom to top, and C is the given dialog. If A
			// and B both refuse, restoredDialogs becomes [B, A]. Pushing from the last index back
			// restores A under B.
			while (dStack.Count > 0) {
				dialog = dStack.Pop ();

				if (dialog.CanBeClosedIndirectly) {
					dialog.OnClose (data);
					Destroy (dialog.gameObject,0.5f);
				} else {
					restoredDialogs.Add (dialog);
				}
			}

			// Only the surviving top dialog is brought to the foreground and shown.
			if (restoredDialogs.Count > 0) {
				for (int i = restoredDialogs.Count - 1; i >= 0; i--) {
					dStack.Push (restoredDialogs [i]);
				}

				BaseGameDialog peek = dStack.Peek ();
				peek.OnBecomeForeground ();
				peek.OnShow ();
				UpdateOverlay (peek.transform.GetSiblingIndex ());
				peek.transform.SetAsLastSibling ();
				restoredDialogs.Clear ();
			} else {
				UpdateOverlay (-1);
				OnBecomeForeground ();
			}
		}
	}

	// End

	// States


	public virtual void OnBecomeForeground() {
		// Subclasses override these hooks and should call the base to keep isForeground in step.
		isForeground = true;
	}

	public virtual void OnBecomeBackground() {
		isForeground = false;
	}

	public virtual void OnHide() {
		// Deactivating the scene object also stops coroutines it runs, including CallActionDelay.
		if (gameObject.activeInHierarchy) {
			gameObject.SetActive (false);
		}
	}

	public virtual void OnShow() {
		if (!gameObject.activeInHierarchy) {
			gameObject.SetActive (true);
		}
	}

	// Update

	public virtual void OnUpdateDialog() {

	}

	// Speical

	void Update() {

		// Per-frame hook that subclasses override.
		OnUpdateDialog ();

		if (Input.GetKeyDown (KeyCode.Escape) && dStack.Count > 0) {

			BaseGameDialog top = dStack.Peek ();

			// A dialog that refuses the back button stays open.
			if (!top.CanBeClosedByPhysicalBackBtn)
				return;

			// Unlike ClosePopDialog, this path pops before OnClose, runs no onClosePopDialogAction
			// and leaves any loading dialog untouched.
			dStack.Pop ();

			// Closing a pause dialog also resumes the play scene before the dialog's own OnClose.
			if (top.GetComponent<DialogPause>() != null) {
				FindObjectOfType<PlayGameScene>().Resume(null);
			}

			top.OnClose (string.Empty);
			if (dStack.Count > 0) {
				UpdateOverlay (dStack.Peek ().transform.GetSiblingIndex ());
				dStack.Peek ().transform.SetAsLastSibling ();
				dStack.Peek ().OnBecomeForeground ();
				dStack.Peek ().OnShow ();
				top.transform.SetAsLastSibling ();
			} else {
				UpdateOverlay (-1);
				OnBecomeForeground ();
			}
			Destroy (top.gameObject, 0.5f);
		}

	}

	public void CallActionDelay(System.Action action, float delayInSeconds)
	{
		// The coroutine runs on this component, so the action is lost if the object is deactivated
		// or destroyed before the delay ends.
		StartCoroutine(coroutineCallAction(action, delayInSeconds));
	}

	private IEnumerator coroutineCallAction(System.Action action, float delayInSeconds)
	{
		yield return new WaitForSeconds(delayInSeconds);
		action.Invoke();
	}

	////
	//	UPDATER
	////
	public IEnumerator ShowDialogUpdateNewVersion()
	{
        isCallingShowDialogUpdate = true;
		PhoenixDebug.Log("ShowDialogUpdateNewVersion !!!");
		string title = MyClasses.MyLocalizationManager.LoadKey("_FORCED_UPDATE_HEADER");

        // The product name, on a new line, fills the first placeholder of the localized body.
        string content = string.Format(MyClasses.MyLocalizationManager.LoadKey("_FORCED_UPDATE_BODY"), "\n" + Application.productName);
		string btnText = MyClasses.MyLocalizationManager.LoadKey("_FORCED_UPDATE_BUTTON");
		dialogForceUpdateNewVersion = gameManager.CreateConfirmationDialog(string.Empty, title, content, null);
        while (gameManager.DIALOG_OPENER == null || dialogForceUpdateNewVersion == null)
		{
			yield return new WaitForSeconds(0.5f);
			dialogForceUpdateNewVersion = gameManager.CreateConfirmationDialog(string.Empty, title, content, null);
		}
		// Disabling the back button means neither Escape nor ClosePopDialog can dismiss this
		// dialog.
		dialogForceUpdateNewVersion.CanBeClosedByPhysicalBackBtn = false;
		dialogForceUpdateNewVersion.txtPositiveButton.text = btnText;
		dialogForceUpdateNewVersion.confirmAction = ForceUpdateNewVerion;
        dialogForceUpdateNewVersion.closeAction = CloseUpdateDialogCallBack;
	}

    /// <summary>
    /// Ignores its argument and opens the URL stored in PlayerPrefs, only if that value is not
    /// empty.
    /// </summary>
    private void ForceUpdateNewVerion(string url)
	{		

        isCallingShowDialogUpdate = false;
		string updateUrl = string.Empty;
		updateUrl = PlayerPrefs.GetString(GameConfigs.KEY_URL_NEW_VERSION, updateUrl);

		if (updateUrl != string.Empty)
		{
			Application.OpenURL(updateUrl);
		}
	}

    private void CloseUpdateDialogCallBack(string msg)
    {
        isCallingShowDialogUpdate = false;
    }
    public IEnumerator ShowDialogLocationAccessDeclaration()
    {
        isCallingLocationDeclaration = true;
        PhoenixDebug.Log("PHX - SHOW DIALOG REQUEST PERMISSION");
        string title = string.Empty;

        string content = string.Format(MyClasses.MyLocalizationManager.LoadKey("_LOCATION_DECLARATION"), Application.productName);
        string btnText = MyClasses.MyLocalizationManager.LoadKey("_DIALOG_BUTTON_OK");
        dialogLocationDeclaration = gameManager.CreateConfirmationDialog(string.Empty, content, false, ShowNativeRequestLocationDialog);
        // Same retry loop as the update prompt; the confirm callback starts the native permission
        // request.
        while (gameManager.DIALOG_OPENER == null || dialogLocationDeclaration == null)
        {
            yield return new WaitForSeconds(0.5f);
            dialogLocationDeclaration = gameManager.CreateConfirmationDialog(string.Empty, content, false, ShowNativeRequestLocationDialog);
        }
        dialogLocationDeclaration.CanBeClosedByPhysicalBackBtn = false;
        dialogLocationDeclaration.txtPositiveButton.text = btnText;
    }
    
    public void ShowNativeRequestLocationDialog(string data = "")
    {
        // Subscribes before requesting so the reply is caught; the handler unsubscribes itself on
        // the first reply.
        AndroidPermissionGranter.PermissionRequestCallback += OnPermissionResponded;
        AndroidPermissionGranter.GrantPermission(AndroidPermissionGranter.Permission.ACCESS_COARSE_LOCATION);
    }

    public void OnPermissionResponded(string message)
    {
        AndroidPermissionGranter.PermissionRequestCallback -= OnPermissionResponded;
        PhoenixDebug.Log("PHX - PERMISSION RESULT: " + message);
        // Granted or never-ask-again stores 0 and denied stores 1. Granted and denied continue to
        // the main menu, while never-ask-again shows settings instructions instead. Any other
        // message does nothing beyond logging.
        switch (message)
        {
            case "PERMISSION_GRANTED":
                PlayerPrefs.SetInt(GameConfigs.KEY_SHOULD_ASK_FOR_LOCATION_PERMISSION,0);
                
                gameManager.SplashScene.ContinueToMainMenu(string.Empty);
                break;
            case "PERMISSION_DENIED":
                PlayerPrefs.SetInt(GameConfigs.KEY_SHOULD_ASK_FOR_LOCATION_PERMISSION, 1);
                gameManager.SplashScene.ContinueToMainMenu(string.Empty);
                break;
            case "PERMISSION_DENIED_NEVER_ASK_AGAIN":
				PlayerPrefs.SetInt(GameConfigs.KEY_SHOULD_ASK_FOR_LOCATION_PERMISSION, 0);
				gameManager.SplashScene.ShowLocationSettingsInstruction();
                break;
        }
    }
}
