/*
 * On each enable, fills the credits text by putting four localized names, each wrapped in a blue
 * colour tag, into the localized credits template.
 */
using UnityEngine;
using UnityEngine.UI;

public class DialogCredit : BaseGameDialog
{
    public Text contentText;

    void OnEnable()
    {
        string publisher = "<color=#3FA3F8>" + MyClasses.MyLocalizationManager.LoadKey("_CREDITS_PUBLISHER") + "</color>";
        string developer = "<color=#3FA3F8>" + MyClasses.MyLocalizationManager.LoadKey("_CREDITS_DEVELOPER") + "</color>";
        string caldezaTeam = "<color=#3FA3F8>" + MyClasses.MyLocalizationManager.LoadKey("_CREDITS_CALDEZA_TEAM") + "</color>";
		string SOE_QA = "<color=#3FA3F8>" + MyClasses.MyLocalizationManager.LoadKey("_CREDITS_SOE_QA") + "</color>";

        // The template takes its values in the order publisher, developer, team, QA as {0} to {3};
        // any index above 3 makes string.Format throw.
        contentText.text = string.Format(MyClasses.MyLocalizationManager.GetCredits(), publisher, developer, caldezaTeam,SOE_QA);
    }

	// Use this for initialization
	void Start () {
	
	}

    public void OnButtonCloseClicked()
    {
        sceneController.CurrentGameScene.CloseAllDialog(this, "");
    }
}
