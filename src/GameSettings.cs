/*
 * Process-wide settings store: a static string-keyed dictionary kept as JSON in a single
 * PlayerPrefs entry. LoadSettings replaces Data from that entry and SaveSettings writes it back,
 * so callers edit Data between the two.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class GameSettings
{
	private const string GameSettingKey = "GameSetting";
	public static Dictionary<string, object> Data = new Dictionary<string, object>();

	public static void SaveSettings()
	{
		string jsonString = MoPubInternal.ThirdParty.MiniJSON.Json.Serialize(Data);
		PlayerPrefs.SetString(GameSettingKey, jsonString);
	}
	
	public static void LoadSettings()
	{
		// Cleared first, so with no saved entry Data ends up empty rather than keeping earlier
		// values.
		Data.Clear();
		if (PlayerPrefs.HasKey(GameSettingKey))
		{
			string jsonString = PlayerPrefs.GetString(GameSettingKey);
			Data = MoPubInternal.ThirdParty.MiniJSON.Json.Deserialize(jsonString) as Dictionary<string, object>;
		}

		if (Data == null)
		{
			PhoenixDebug.LogError("[GameSetting::LoadSetting] Data is NULL !!!!", string.Empty);
		}
	}

	public static void ClearCacheGameSetting()
	{
		if (PlayerPrefs.HasKey(GameSettingKey))
		{
			PlayerPrefs.DeleteKey(GameSettingKey);
		}
	}
	
	public static void ClearAllPlayerPrefs()
	{
		PlayerPrefs.DeleteAll();
	}

	public static void ExportBuildVersion()
	{	
	}
}
