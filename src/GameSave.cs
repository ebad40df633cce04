/*
 * Keeps up to MAX_SLOT local saves as files named by slot index in a Save folder under persistent
 * storage. Per-slot data lives in PlayerPrefs: the modify time, the last cloud save time and the
 * playtime in minutes. Every file operation builds its path through GetSlotPath, which clamps the
 * index, so an out-of-range index lands on a border slot instead of failing. Writing a save is
 * handed to a PhoenixManager found in the scene on first use. The shared instance is taken from
 * AccountManager and cached.
 */
using UnityEngine;
using System;
using System.IO;
using MyClasses;
using Phoenix.Machine.Genesis;
using CaldeZa;
using Phoenix;
using Zenject;
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using GooglePlayGames.BasicApi.SavedGame;
using Phoenix.Machine;
using System.Globalization;

public class GameSave
{
	public const bool DEBUG_MODE = false;
	public const int MAX_SLOT = 3;
	/// <summary>
	/// The slot index is appended to this prefix, so slot 1 uses key_last_cloud_save_time_1.
	/// </summary>
	private const string key_last_cloud_save_time = "key_last_cloud_save_time_";
	private static GameSave mInstance = null;
	
	/// <summary>
	/// Null until the first Save call finds it.
	/// </summary>
	PhoenixManager mPhoenixManager;
	private string mRootPath;
	private string mCurFilePath;

	/// <summary>
	/// Raised by each SetSlotModifyTime call, including calls through the string overload.
	/// </summary>
	public Action OnSaveUpdateTimeChanged;
	
	public string RootPath
	{
		get{
			// Built once on first read, creating the folder if it is absent; later reads return
			// the cached path.
			if(mRootPath == null)
			{
				mRootPath = Application.persistentDataPath+"/Save/";
				if (!Directory.Exists(mRootPath))
				{
					Directory.CreateDirectory(mRootPath);
				}
			}
			return mRootPath;
		}
	}

	public string CurFilePath
	{
		get{ return mCurFilePath;}
		set{ mCurFilePath = value;}
	}
	
	public int CountSave
	{
		get
		{
			int countSave = 0;
			// Counts only slots 0 to MAX_SLOT-1; slot -1, which GetSlotPath can produce, is never
			// counted.
			for(int i = 0; i < MAX_SLOT; i++)
			{
				if(IsExist(i))
					countSave++;
			}
			return countSave;
		}
	}

	public static GameSave Instance
	{
		get
		{
			if(mInstance == null)
			{
				// Filled from AccountManager once and never refreshed afterwards.
				mInstance = AccountManager.Instance.GameSaveManager;
			}
			return mInstance;
		}
	}

	public bool IsExist(int slotIndex)
	{
		string savePath = GetSlotPath(slotIndex);
		// A zero-byte file counts as no save, so IsExist, CountSave and GetSlotChecksum all treat
		// it as missing.
		return File.Exists(savePath) && SaveGameUtils.GetFileSize(savePath) > 0;
	}
	
	public string GetSlotPath(int slotIndex)
	{
		// Clamped to the range -1..MAX_SLOT-1, so index 5 maps to 2.sav and index -4 maps to
		// -1.sav.
		slotIndex = Mathf.Clamp(slotIndex, -1, MAX_SLOT - 1);
		return RootPath + slotIndex.ToString() + ".sav";
	}
	
	public string GetSlotChecksum(int slotIndex)
	{
		// A missing or empty slot gives an empty string instead of a hash.
		if (IsExist(slotIndex))
		{
			// Hashes the contents of the file at GetSlotPath.
			return MyUtilities.HashMD5Hex(GetSlotPath(slotIndex));
		}
		else
			return string.Empty;
	}

	//when download cloud save / upgrade cloud save with last time, just reset last time as cloud save time
	public void SetLastCloudSaveTimeOfSlot(int slotIndex, long unixTime)
	{
		// Stored as text because PlayerPrefs has no setter for long values.
		PlayerPrefs.SetString(key_last_cloud_save_time + slotIndex, unixTime.ToString());
	}

	public long GetLastCloudSaveTimeOfslot(int slotIndex)
	{
		string lastCloudSaveTimeOfSlot = PlayerPrefs.GetString(key_last_cloud_save_time + slotIndex, "0");
		// The default "0" also marks an unset value, so a stored 0 also falls back to the file's
		// write time, converted to UTC first.
		if(lastCloudSaveTimeOfSlot == "0")
		{
			PhoenixDebug.Log("PHX - COULD NOT GET LAST CLOUD SAVE TIME, GET DEFAULT");
			return MyTime.ConvertDateLocalTimeToUnixTime(File.GetLastWriteTime(GetSlotPath(slotIndex)).ToUniversalTime());
		}
		else
		{
			// Throws if the stored text is not a whole number.
			return long.Parse(lastCloudSaveTimeOfSlot);
		}
	}
	
	public void SetSlotModifyTime(int slotIndex, string dateTime)
	{
		DateTime updateTime = DateTime.ParseExact(dateTime,
	                     "dd/MM/yyyy HH:mm:ss",
	                      System.Globalization.CultureInfo.InvariantCulture);
		// Parsing happens before any write, so a badly formatted string throws and stores nothing.
		SetSlotModifyTime(slotIndex, MyTime.ConvertDateTimeToUnixTime(updateTime));
	}

	public void SetSlotModifyTime(int slotIndex, long unixTime)
	{
		// Uses a different key prefix from the cloud save time, so the two times of a slot are
		// kept apart.
		PlayerPrefs.SetString("Save_Savetime_" + slotIndex, unixTime.ToString());
		if(OnSaveUpdateTimeChanged != null)
			OnSaveUpdateTimeChanged();
	}

	public long GetSlotModifyTime(int slotIndex)
	{
		string updateTime = PlayerPrefs.GetString("Save_Savetime_" + slotIndex, "0");
		// Uses the same unset marker and file-time fallback as GetLastCloudSaveTimeOfslot.
		if(updateTime == "0")
		{
			return MyTime.ConvertDateLocalTimeToUnixTime(File.GetLastWriteTime(GetSlotPath(slotIndex)).ToUniversalTime());
		}
		else
		{
			return long.Parse(updateTime);
		}
	}

	public void SetSlotPlaytime(int slotIndex, int minute)
	{
		PlayerPrefs.SetInt("Save_Playtime_" + slotIndex, minute);
	}

	public int GetSlotPlaytime(int slotIndex)
	{
		return PlayerPrefs.GetInt("Save_Playtime_" + slotIndex, 0);
	}

	public bool Save(int slotIndex, SaveStateCompleted onSaveCompletedCallback)
	{
		slotIndex = Mathf.Clamp(slotIndex, -1, MAX_SLOT - 1);
		string slotPath = GetSlotPath(slotIndex);
		if(mPhoenixManager == null)
			mPhoenixManager = UnityEngine.Object.FindObjectOfType<PhoenixManager>();
		mPhoenixManager.SaveGame(slotPath, onSaveCompletedCallback);
		// Always returns true, so the callback is the only way to learn how the save went.
		return true;
	}

	public void Delete(int slotIndex)
	{
		string savePath = GetSlotPath(slotIndex);
		// Deleting a missing slot does nothing. The slot's PlayerPrefs entries are left untouched.
		if (File.Exists(savePath))
			File.Delete(savePath);
	}

	public void Move(int fromIndex, int toIndex)
	{
		string fromPath = GetSlotPath(fromIndex);
		string toPath = GetSlotPath(toIndex);
		// An existing target is deleted first, since File.Move and File.Copy here do not
		// overwrite. It is kept when the source is missing; the move then throws.
		if (File.Exists(fromPath) && File.Exists(toPath))
			File.Delete(toPath);
		// Only the file moves; the PlayerPrefs entries stay under their old indexes.
		File.Move(fromPath, toPath);
	}

	public void Copy(int fromIndex, int toIndex)
	{
		string fromPath = GetSlotPath(fromIndex);
		string toPath = GetSlotPath(toIndex);
		if (File.Exists(fromPath) && File.Exists(toPath))
			File.Delete(toPath);
		// Follows the same delete-first rule as Move, because File.Copy without its overwrite flag
		// throws when the target exists. PlayerPrefs data is not copied.
		File.Copy(fromPath, toPath);
	}
}
