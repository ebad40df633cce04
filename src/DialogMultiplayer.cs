/*
 * Multiplayer menu dialog that hides the quick-join button each time it is enabled. Its close
 * button closes all dialogs through the current scene.
 */
using UnityEngine;

public class DialogMultiplayer : BaseGameDialog
{

	private GameObject mCanvas;

    public BaseGameDialog prefabDialogCreateJoin;
	public GameObject QuickButton;
	public GameObject CreateButton;
	public GameObject JoinButton;
	private string filePath;
	DialogLoading dialogSyncing;

    private void OnEnable(){
		QuickButton.active = false;
	}
	
	void Start()
	{
	}
	
	private void onButtonDoneClicked(GameObject sender)
	{
	}
	
	public void OnQuickJoinClicked()
	{
        // Any click while the main menu lock is set is ignored; otherwise the click sets the lock.
        if (gameManager.MainMenuScene.lockAllButtons)
        {
            return;
        }
        gameManager.MainMenuScene.lockAllButtons = true;

	}

	public void OnCreateHostClicked()
	{
	}
	
	private void OnCancelCreateHost(string data = null)
	{
	}
	
	public void OnJoinHostClicked(string data = null)
	{

	}
	
	public void OnCloseButtonClicked()
	{
		sceneController.CurrentGameScene.CloseAllDialog(this, string.Empty);
	}
}
