/*
 * A sample HUD panel with five buttons that drive the UI manager: go back to the previous panel,
 * open a custom popup, show a waiting popup, show a toast, and open the main menu. OnUGUIInit
 * finds the buttons under Root, OnUGUIEnter wires their clicks, and OnUGUIExit clears them. The
 * waiting-popup button also starts a timer, which OnUGUIUpdate advances until it finishes and then
 * hides the waiting popup.
 */
using UnityEngine;
using UnityEngine.UI;
using MyClasses;

public class TestMainHUDPanel : MyUGUIPanel
{
    //--------------------------------------------------------------------------------
    // Variables
    //--------------------------------------------------------------------------------
    Button mBtnBack;
    Button mBtnPopup;
    Button mBtnWaitingPopup;
    Button mBtnToastNotification;
    Button mBtnMenu;
    /// <summary>
    /// Null unless a waiting popup started by this panel is pending. It is set on the waiting-popup
    /// click and cleared when the timer finishes.
    /// </summary>
    MyTimer mTimer;

    //--------------------------------------------------------------------------------
    // Constructors
    //--------------------------------------------------------------------------------
    public TestMainHUDPanel(MyUGUIManager.EPanelID id, string prefabName, bool isInitWhenLoadScene, bool isEnableTouchFX, bool isHUD) : base(id, prefabName, isInitWhenLoadScene, isEnableTouchFX, isHUD)
    {
    }

    //--------------------------------------------------------------------------------
    // Init & exit
    //--------------------------------------------------------------------------------
    public override void OnUGUIInit()
    {
        // The base init must run first because it sets Root, which the lookups below search.
        base.OnUGUIInit();
        mBtnBack = MyUtilities.FindObject(Root, "Back").GetComponent<Button>();
        mBtnPopup = MyUtilities.FindObject(Root, "Popup").GetComponent<Button>();
        mBtnWaitingPopup = MyUtilities.FindObject(Root, "WaitingPopup").GetComponent<Button>();
        mBtnToastNotification = MyUtilities.FindObject(Root, "ToastNotification").GetComponent<Button>();
        mBtnMenu = MyUtilities.FindObject(Root, "Menu").GetComponent<Button>();
    }
    public override void OnUGUIEnter()
    {
        base.OnUGUIEnter();
        // Listeners are added on each enter and cleared on exit, so a missing exit would double
        // every click.
        mBtnBack.onClick.AddListener(delegate() { OnClickBack(); });
        mBtnPopup.onClick.AddListener(delegate() { OnClickPopup(); });
        mBtnWaitingPopup.onClick.AddListener(delegate() { OnClickWaitingPopup(); });
        mBtnToastNotification.onClick.AddListener(delegate() { OnClickToastNotification(); });
        mBtnMenu.onClick.AddListener(delegate() { OnClickMenu(); });
    }
    public override void OnUGUIUpdate(float deltaTime)
    {
        base.OnUGUIUpdate(deltaTime);
        // Does nothing unless a waiting-popup timer is running, so updates are cheap while idle.
        if (mTimer != null)
        {
            mTimer.Update(deltaTime);
            if (mTimer.IsJustDone())
            {
                // The timer is cleared before hiding, so the popup is hidden once and later
                // updates skip this block.
                mTimer = null;
                MyUGUIManager.Instance.HideWaitingPopup();
            }
        }
    }
    public override void OnUGUIExit()
    {
        base.OnUGUIExit();
        mBtnBack.onClick.RemoveAllListeners();
        mBtnPopup.onClick.RemoveAllListeners();
        mBtnWaitingPopup.onClick.RemoveAllListeners();
        mBtnToastNotification.onClick.RemoveAllListeners();
        mBtnMenu.onClick.RemoveAllListeners();
    }

    void OnClickBack()
    {
        // Goes back by asking the manager for its previous panel and showing that panel's ID.
        MyUGUIManager.Instance.ShowPanel(MyUGUIManager.Instance.GetPreviousPanel().ID);
    }

    void OnClickPopup()
    {
        MyUGUIManager.Instance.ShowPopup(MyUGUIManager.EPopupID.CustomPopup);
    }

    void OnClickWaitingPopup()
    {
        MyUGUIManager.Instance.ShowWaitingPopup(MyUGUIManager.EWaitingPopupID.Circle);
        // A second click replaces the running timer, so the countdown restarts from 5.0 and the
        // popup stays up until the new timer finishes.
        mTimer = new MyTimer();
        mTimer.SetTime(5.0f);
    }

    void OnClickToastNotification()
    {
        MyUGUIManager.Instance.ShowToastNotification("toast", MyUGUIManager.EToastDuration.Short);
    }

    void OnClickMenu()
    {
        // Opens the main menu by ID through the manager, just as the back button does for the
        // previous panel.
        MyUGUIManager.Instance.ShowPanel(MyUGUIManager.EPanelID.MainMenuPanel);
    }
}
