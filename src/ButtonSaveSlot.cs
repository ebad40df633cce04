/*
 * Drives the look of one save-slot button, which shows one of three states: new, enabled or
 * disabled. A separate check mark can be shown on top. SetData fills in the slot label and save
 * time, while SetNew and SetEnable switch which state object is visible.
 */
using UnityEngine;
using UnityEngine.UI;
using MyClasses;

public class ButtonSaveSlot : MonoBehaviour
{
    public GameObject mObjNew;
    public GameObject mObjEnable;
    public GameObject mObjDisable;
    public GameObject mObjCheck;

    public Button mBtnButton;
    public Text mTxtGame;
    public Text mTxtDate;
    
    public Button Button
    {
        get
        {
            return mBtnButton;
        }
    }

    /// <summary>
    /// True only when the slot is in its enabled state and the check mark is shown; a checked slot
    /// that is disabled or new counts as unchecked.
    /// </summary>
    public bool IsCheck
    {
        get
        {
            return mObjEnable.activeSelf && mObjCheck.activeSelf; 
        }
    }

    public void SetData(int slotIndex, long saveTime)
    {
        // Slot indexes start at 0 but the label starts at 1, so slot 0 is shown as game "1".
        mTxtGame.text = string.Format(MyLocalizationManager.LoadKey("_SAVE_LOAD_GAME"), (slotIndex + 1).ToString());
        // The save time is converted from the epoch value, shifted to the device's local time and
        // shown as day/month/year with a 24-hour clock.
        mTxtDate.text = MyTime.GetTimeSinceUnixEpoch(saveTime).ToLocalTime().ToString("dd/MM/yyyy HH:mm:ss");
    }

    /// <summary>
    /// SetNew(true) leaves only the "new" object visible, and SetNew(false) shows the enabled
    /// state; neither case shows the disabled object.
    /// </summary>
    public void SetNew(bool isNew)
    {
        mObjNew.SetActive(isNew);
        mObjEnable.SetActive(!isNew);
        mObjDisable.SetActive(false);
    }

    public void SetEnable(bool isEnable)
    {
        mObjNew.SetActive(false);
        mObjEnable.SetActive(isEnable);
        mObjDisable.SetActive(!isEnable);
    }

    public void SetCheck(bool isCheck)
    {
        mObjCheck.SetActive(isCheck);
    }
}
