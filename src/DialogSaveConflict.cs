/*
 * Dialog that shows save slots in two columns: cloud entries taken from AccountManager's cloud
 * save list, and local slot files from GameSave. The player may tick up to MAX_SLOT slots across
 * both columns. Awake builds the slot buttons once, and OnEnable fills them and wires each enabled
 * one to OnClickSlot. Every click recounts the ticks and enables OK only while something is
 * ticked. Both close paths remove the listeners that OnEnable added.
 */
using UnityEngine;
using System.Collections.Generic;
using MyClasses;
using System;
using CaldeZa;
using System.Globalization;

public class DialogSaveConflict : BaseGameDialog
{
	/// <summary>
	/// Cloned once for each slot button, and each clone's ButtonSaveSlot is read with no null
	/// check, so the prefab must carry one.
	/// </summary>
	public GameObject mPrefabButton;
	public Transform mGroupCloud;
	public Transform mGroupDevice;
	public MyUGUIButton mBtnOK;

	/// <summary>
	/// Index i in these lists is save slot i in OnEnable and in the click handlers.
	/// </summary>
	private List<ButtonSaveSlot> mListCloudSave;
	private List<ButtonSaveSlot> mListDeviceSave;
    
	//-------------------------------------------------- INIT --------------------------------------------------

	void Awake()
	{
		mListCloudSave = new List<ButtonSaveSlot>();
		// Tops the group up to MAX_SLOT children, and only the clones made here enter the list.
		while(mGroupCloud.childCount < GameSave.MAX_SLOT)
		{
			GameObject tmpClone = Instantiate(mPrefabButton);
			// With worldPositionStays false, the clone keeps the prefab's local layout under the
			// new parent.
			tmpClone.transform.SetParent(mGroupCloud, false);
			mListCloudSave.Add(tmpClone.GetComponent<ButtonSaveSlot>());
		}
		
		mListDeviceSave = new List<ButtonSaveSlot>();
		while(mGroupDevice.childCount < GameSave.MAX_SLOT)
		{
			GameObject tmpClone = Instantiate(mPrefabButton);
			tmpClone.transform.SetParent(mGroupDevice, false);
			mListDeviceSave.Add(tmpClone.GetComponent<ButtonSaveSlot>());
		}
	}
	
	//-------------------------------------------------- API --------------------------------------------------
	
	void OnEnable()
	{
		AccountManager accManager = AccountManager.Instance;
		GameSave gameSave = AccountManager.Instance.GameSaveManager;
		for (int i = 0; i < GameSave.MAX_SLOT; i++)
		{
			ButtonSaveSlot cloudSlot = mListCloudSave[i];
			// A cloud slot is shown only when the list has an entry at that index. For example,
			// with 2 entries, slots 0 and 1 show and slot 2 is disabled.
			if (i < accManager.ListCloudSaveInfo.Count)
			{
				DateTime UpdateDate;

				// The text must match this day-first, 24-hour pattern exactly, or ParseExact
				// throws and the rest of OnEnable does not run.
				UpdateDate = DateTime.ParseExact(accManager.ListCloudSaveInfo[i].dateUpdate,
				                                       "dd/MM/yyyy HH:mm:ss",
				                                       System.Globalization.CultureInfo.InvariantCulture);

				cloudSlot.SetData(i, MyTime.ConvertDateTimeToUnixTime(UpdateDate));
				cloudSlot.SetEnable(true);
				cloudSlot.SetCheck(false);
				// cloudSlot is declared inside the loop, so each lambda toggles its own slot.
				cloudSlot.Button.onClick.AddListener(()=>{OnClickSlot(cloudSlot);});
			}
			else
			{
				cloudSlot.SetEnable(false);
			}
			
			ButtonSaveSlot deviceSlot = mListDeviceSave[i];
			// Only a non-empty local file counts. Its time comes from PlayerPrefs, or from the
			// file's write time when none is stored.
			if (gameSave.IsExist(i))
			{
				deviceSlot.SetData(i, gameSave.GetSlotModifyTime(i));
				deviceSlot.SetEnable(true);
				deviceSlot.SetCheck(false);
				deviceSlot.Button.onClick.AddListener(()=>{OnClickSlot(deviceSlot);});
			}
			else
			{
				deviceSlot.SetEnable(false);
			}
		}
		
		// Every slot was just unticked, so OK starts disabled.
		_SetButtonOKEable(false);
	}
	
	//-------------------------------------------------- PRIVATE --------------------------------------------------
	private int _CountChoice()
	{
		int count = 0;
		for (int i = 0; i < GameSave.MAX_SLOT; i++)
		{
			if (mListCloudSave[i].IsCheck)
				count++;
			
			if (mListDeviceSave[i].IsCheck)
				count++;
		}
		
		return count;
	}
	
	private void _RefreshButtonOK()
	{
		for (int i = 0; i < GameSave.MAX_SLOT; i++)
		{
			if (mListCloudSave[i].IsCheck || mListDeviceSave[i].IsCheck)
			{
				_SetButtonOKEable(true);
				
				return;
			}
		}
		
		_SetButtonOKEable(false);
	}

	private void _SetButtonOKEable(bool isEnable)
	{
		mBtnOK.SetEnable(isEnable);
		mBtnOK.SetGray(!isEnable);
	}
	
	//-------------------------------------------------- CALLBACK --------------------------------------------------
	public void OnClickClose()
	{
		for (int i = 0; i < GameSave.MAX_SLOT; i++)
		{
			// Removes the listeners now, so the next OnEnable's AddListener calls do not stack on
			// old ones.
			mListCloudSave[i].Button.onClick.RemoveAllListeners();
			mListDeviceSave[i].Button.onClick.RemoveAllListeners();
		}

		OnCloseClicked(string.Empty);
	}
	
	public void OnClickOK()
	{
		bool[] cloudChoices = new bool[GameSave.MAX_SLOT];
		bool[] deviceChoices = new bool[GameSave.MAX_SLOT];
		for (int i = 0; i < GameSave.MAX_SLOT; ++i)
		{
			cloudChoices[i] = mListCloudSave[i].IsCheck;
			deviceChoices[i] = mListDeviceSave[i].IsCheck;
		}

		OnClickClose();
	}
	
	public void OnClickSlot(ButtonSaveSlot slot)
	{
		// Unticking always succeeds. Ticking is refused once MAX_SLOT ticks exist in total, so
		// with three ticked a fourth click changes nothing but still refreshes OK.
		if (slot.IsCheck)
			slot.SetCheck(false);
		else if (_CountChoice() < GameSave.MAX_SLOT)
			slot.SetCheck(true);
		_RefreshButtonOK();
	}
}
