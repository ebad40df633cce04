/*
 * Tracks the file paths of three save slots, keeps them in PlayerPrefs as one serialized string,
 * and writes saves and screenshots through phoenixManager. Start loads the paths, and CheckSlots
 * clears any path whose file is gone. SaveSlot deletes the old save, builds the slot path, asks
 * phoenixManager to save, and persists the paths. CloudSaveManager reads and writes SlotFilePaths
 * directly.
 */
using System;
using System.Security;
using UnityEngine;
using UnityEngine.UI;
using System.IO;

using Phoenix.Machine.Genesis;

public class SaveManager : MonoBehaviour
{
    public PhoenixManager phoenixManager;

    public const string slots_key = "slots_key";
    public const int MAX_SLOT = 3;

    /// <summary>
    /// Screenshot size. tempData holds 320 × 240 × 4 = 307200 bytes, four per RGBA32 pixel.
    /// </summary>
    private const int WIDTH = 320;
    private const int HEIGHT = 240;

    private string loadFilePath;
    /// <summary>
    /// Stays 0 until SaveSlot first succeeds.
    /// </summary>
    public int LastSaveSlot { get { return lastSaveSlot; } }

    public String LoadFilePath
    {
        get { return loadFilePath; }
        set { loadFilePath = value; }
    }

    private int lastSaveSlot; //the last slot save relative with the id of slotFilePaths
    private string[] slotFilePaths;
    /// <summary>
    /// Returns the array itself, so writes by callers change the slots.
    /// </summary>
    public string[] SlotFilePaths { get { return slotFilePaths; } }

    private byte[] tempData = new byte[WIDTH * HEIGHT * 4];
    private Texture2D tempTexture;

    void Start()
   	{
        // Must match WIDTH, HEIGHT and RGBA32 for LoadRawTextureData to accept the raw image
        // bytes.
        tempTexture = new Texture2D(WIDTH, HEIGHT, TextureFormat.RGBA32, false);
        loadFilePath = string.Empty;
        LoadFilePathFromPref();
    }

    public void SaveFilePathToPref()
    {
        PlayerPrefs.SetString(slots_key, SaveGameUtils.StringArraySerialize(slotFilePaths));
    }

    /// <summary>
    /// Counts non-empty paths after clearing those whose files are missing.
    /// </summary>
    public int NumberOfSaves()
    {
        int count = 0;
        CheckSlots();

        for (int i = 0; i < slotFilePaths.Length; i++)
        {
            if (!slotFilePaths[i].Equals(string.Empty))
            {
                count++;
            }
        }

        return count;
    }

    public void LoadFilePathFromPref()
    {
        // Empty defaults stay in place if there is no stored string or if deserializing throws.
        slotFilePaths = new string[MAX_SLOT];

        for (int i = 0; i < slotFilePaths.Length; i++)
        {
            slotFilePaths[i] = string.Empty;
        }
        string data = PlayerPrefs.GetString(slots_key, string.Empty);
        try
        {

            if (data != string.Empty)
            {
                slotFilePaths = SaveGameUtils.StringArrayDeserialize(data);
            }

        }
        catch (Exception e)
        {
            PhoenixDebug.Log("[GameSave] Parse Error : " + e, String.Empty);
        }
    }
        
    public void CheckSlots()
    {
        PhoenixDebug.Log("[GameSave] Checking slot ", string.Empty);
        for (int i = 0; i < slotFilePaths.Length; i++)
        {
            // Empty paths are skipped, and a path whose file is missing is reset to empty.
            if (slotFilePaths[i] != string.Empty && !SaveGameUtils.IsFileExist(slotFilePaths[i]))
            {
                PhoenixDebug.Log("[GameSave] Slot" + slotFilePaths[i] + "is not exist", string.Empty);
                slotFilePaths[i] = string.Empty;
            }
        }
    }

    /// <summary>
    /// The screenshot path comes from replacing .sav with .png. A slot whose file is already
    /// missing counts as deleted and returns true.
    /// </summary>
    public bool DeleteSlot(int slot)
    {
        if(SaveGameUtils.IsFileExist(slotFilePaths[slot]))
        {
            //delete the screenshot
            string fileToDelete = slotFilePaths[slot].Replace(".sav", ".png");
            if(SaveGameUtils.IsFileExist(fileToDelete))
                SaveGameUtils.DeleteFile(fileToDelete);

            bool status = SaveGameUtils.DeleteFile(slotFilePaths[slot]);
            slotFilePaths[slot] = string.Empty;
            return status;
        }
        else
        {
            slotFilePaths[slot] = string.Empty;
            return true;
        }
    }

    public int FilepathToSlot(string filepath)
    {
        // Exact string match. Returns -1 when no slot holds the path.
        for(int i = 0; i < slotFilePaths.Length; i++)
        {
            if(slotFilePaths[i] == filepath)
            {
                return i;
            }
        }
        return -1;
    }

    public bool SaveScreenshot(string filepath)
    {
        // The screenshot sits beside the save, with .png in place of .sav.
        if (filepath.Contains(".sav"))
        {
            filepath = filepath.Replace(".sav", ".png");
        }
        try
        {
            //get the screenshot
            tempData = phoenixManager.GetRawImgData();
            //change the format of the screenshot to Texture2D
            tempTexture.LoadRawTextureData(tempData);
            //save the file
            System.IO.File.WriteAllBytes(filepath, tempTexture.EncodeToPNG());
        }
        catch (Exception e)
        {
            PhoenixDebug.Log("[GameSave] Save Screenshot Error" + e, String.Empty);
            // Any failure while capturing, converting or writing gives false.
            return false;
        }
        return true;
    }

    /// <summary>
    /// Returns true once the save is requested. The save's own outcome arrives later through
    /// onSaveCompletedCallback.
    /// </summary>
    public bool SaveSlot(int slot, SaveStateCompleted onSaveCompletedCallback)
    {
        if(!DeleteSlot(slot))
        {
            PhoenixDebug.Log("[GameSave] Delete slot failed", String.Empty);
            return false;
        }
        PhoenixDebug.Log("[GameSave] Delete slot successful", string.Empty);

        //set the path
        string fullFilePath = SaveGameUtils.GetFullFilePath(slot.ToString(), SaveGameUtils.RomIndex.Shinobi, slot);

        PhoenixDebug.Log("[GameSave] File path to Save: " + fullFilePath, string.Empty);
        //create save directory
        SaveGameUtils.CreateSlotDirectory(SaveGameUtils.RomIndex.Shinobi, slot);
        slotFilePaths[slot] = fullFilePath;
        //save the game
        phoenixManager.SaveGame(fullFilePath, onSaveCompletedCallback);

        // The new path is persisted before the save has completed.
        SaveFilePathToPref();

        lastSaveSlot = slot;
        return true;
    }
}
