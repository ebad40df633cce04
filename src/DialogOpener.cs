/*
 * Creates an instance of a dialog prefab, gives it the injected scene controller, game manager and
 * audio controller, and passes it a data string through OnOpen. The parameterless OpenDialog
 * returns null and creates nothing unless a current scene exists and is loaded.
 */
using UnityEngine;
using Zenject;
using DG.Tweening;

/// <summary>
/// Simple script that opens up a dialog from a prefab in the current scene
/// </summary>
public class DialogOpener : MonoBehaviour 
{
    [Inject]
    protected ISceneController sceneController;
    [Inject]
    protected GameManager gameManager;
    [Inject]
    protected AudioController audioController;
	public BaseGameDialog dialogPrefab;
    public string dialogData;

    public virtual BaseGameDialog OpenDialog()
    {
        if (this.sceneController == null)
        {
            return null;
        }
        if (this.sceneController.CurrentGameScene == null)
        {
            return null;
        }
        if (this.sceneController.CurrentGameScene.IsLoaded == false)
        {
            return null;
        }
        GameObject dialog = Instantiate(this.dialogPrefab.gameObject);
        dialog.SetActive(true);
        // The instance is still at zero scale when OnOpen runs.
        dialog.transform.localScale = Vector3.zero;
        BaseGameDialog gameDialog = dialog.GetComponent<BaseGameDialog>();
        gameDialog.SceneController = this.sceneController;
        gameDialog.GameManager = this.gameManager;
        gameDialog.AudioController = this.audioController;
        // The three dependencies are set first, so OnOpen can already use them.
        gameDialog.OnOpen(this.dialogData);
		return gameDialog;
    }

    public virtual BaseGameDialog OpenDialog(BaseGameDialog customPrefab, string customData = null)
    {
        // These fields stay overwritten, so later parameterless calls reuse this prefab, and the
        // data becomes null if none was given.
        this.dialogPrefab = customPrefab;
        this.dialogData = customData;
        return this.OpenDialog();
    }
}
