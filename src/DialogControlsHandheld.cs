/*
 * Handheld controls dialog that hides secondLine on each enable and closes through
 * OnCloseClicked("true") when Back is pressed.
 */
using UnityEngine;
using MyClasses;

public class DialogControlsHandheld : BaseGameDialog
{
    public GameObject secondLine;

    void OnEnable()
    {
        secondLine.SetActive(false);
    }

    public override void OnOpen(string data)
    {
        base.OnOpen(data);
    }

    public void OnBtnBackClicked()
    {
        OnCloseClicked("true");
    }

    void SetButtonLayout(int layout)
    {
        // Only the six-button layout shows the second row; every other value hides it.
        if (layout == PhoenixManager.Controller_ButtonLayout_6)
        {
            secondLine.SetActive(true);
        }
        else
        {
            secondLine.SetActive(false);
        }
    }
}
