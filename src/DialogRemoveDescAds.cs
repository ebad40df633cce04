/*
 * Dialog whose close button closes either every dialog or just this one, as chosen by SetCloseAll.
 * Its back button always closes only this one.
 */
using UnityEngine;

public class DialogRemoveDescAds : BaseGameDialog
{
	/// <summary>
	/// Defaults to closing every dialog until SetCloseAll(false) is called.
	/// </summary>
	private bool isCloseAll = true;

	public void OnButtonCloseClicked()
	{
		if(isCloseAll){
			sceneController.CurrentGameScene.CloseAllDialog(this, string.Empty);
		}else{
			OnCloseClicked ("true");
		}
	}

	public void OnButtonBackClicked()
	{
		OnCloseClicked ("true");
	}

	public void SetCloseAll(bool closeAll){
		isCloseAll = closeAll;
	}
}
