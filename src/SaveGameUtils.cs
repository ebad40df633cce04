/*
 * Builds and queries save-file paths of the form persistentDataPath/save/<game name>, with
 * optional numbered slot subfolders, and wraps basic file checks. Callers pass a RomIndex, which
 * is mapped to a folder name, then work with .sav files in that folder or in a slot folder.
 */
using UnityEngine;
using System.IO;
using System.Collections.Generic;

public class SaveGameUtils
{
    public enum RomIndex
    {
        Shinobi
    }

    /// <summary>
    /// This already ends in a slash, so GetRomPath appends the game name directly, giving
    /// …/save/shinobi.
    /// </summary>
    private static string SaveDir = Application.persistentDataPath + "/save/";

    public static void SaveGameAtIndex(RomIndex rom, string data)
    {
        
    }
    
    
    /// <summary>
    /// Joins the elements with "\n" and adds no trailing newline, so ["a","b","c"] becomes
    /// "a\nb\nc". An empty array throws, because array[array.Length - 1] reads index -1.
    /// </summary>
    public static string StringArraySerialize(string[] array)
    {
        System.Text.StringBuilder sb = new System.Text.StringBuilder();
        for (int i = 0; i < (array.Length) - 1; i++)
        {
            sb.Append(array[i]);
            sb.Append("\n");
        }
        sb.Append(array[array.Length - 1]);
        return sb.ToString();
    }


    /// <summary>
    /// Splitting on '\n' restores the array only when no element itself contains a newline.
    /// </summary>
    public static string[] StringArrayDeserialize(string serializedStringArray)
    {
        return serializedStringArray.Split('\n');
    }


    /// <summary>
    /// A RomIndex value without a case maps to an empty string, so its path is the save folder
    /// itself.
    /// </summary>
    private static string GetGameNameForRomIndex(RomIndex romIndex)
    {
        string ret = string.Empty;

        switch (romIndex)
        {
            case RomIndex.Shinobi:
                ret = "shinobi";
                break;
        }

        return ret;
    }

    public static string GetRomPath(RomIndex romIndex)
    {
        return SaveGameUtils.SaveDir + GetGameNameForRomIndex(romIndex);
    }

    /// <summary>
    /// Creates the folder first if it is missing, so the listing never fails on a fresh install.
    /// Directory.GetFiles lists only the top folder here, so .sav files inside slot subfolders are
    /// not returned.
    /// </summary>
    public static List<string> GetSaveFilesPath(RomIndex romIndex)
    {
        string path = GetRomPath(romIndex);

        if (!Directory.Exists(path))
        {
            PhoenixDebug.Log("Create directory");

            Directory.CreateDirectory(path);
        }

        List<string> fileArray = new List<string>(Directory.GetFiles(path, "*.sav"));

        PhoenixDebug.Log("Size = " + fileArray.Count);

        return fileArray;
    }

    public static void CreateSlotDirectory(RomIndex romIndex, int slot)
    {
        string path = GetRomPath(romIndex) + "/" + slot;

        if (!Directory.Exists(path))
        {
            PhoenixDebug.Log("create directory");

            Directory.CreateDirectory(path);
        }
    }

    public static bool IsFileExist(string filePath)
    {
        return File.Exists(filePath);
    }

    public static System.DateTime GetFileCreateDate(string filePath)
    {
        return File.GetCreationTime(filePath);
    }

    public static System.DateTime GetFileModifyDate(string filePath)
    {
        return File.GetLastWriteTime(filePath);
    }

    public static long GetFileSize(string filePath)
    {
        FileInfo fileInfo = new FileInfo(filePath);

        return fileInfo != null ? fileInfo.Length : 0;
    }

    public static string GetFullFilePath(string fileName, RomIndex index)
    {
        string path = string.Empty;
        string romPath = GetRomPath(index);

        path = romPath + "/" + fileName;

        // The check looks for ".sav" anywhere in the name, so "slot1" becomes …/shinobi/slot1.sav,
        // while "a.sav.bak" is left unchanged.
        if (!fileName.Contains(".sav"))
        {
            path += ".sav";
        }

        return path;
    }

    /// <summary>
    /// Same as the overload above, but with the slot number inserted as a folder, for example
    /// …/shinobi/2/slot1.sav. CreateSlotDirectory must have made that folder before anything is
    /// written there.
    /// </summary>
    public static string GetFullFilePath(string fileName, RomIndex index, int slot)
    {
        string path = string.Empty;
        string romPath = GetRomPath(index);

        path = romPath + "/" + slot + "/" + fileName;

        if (!fileName.Contains(".sav"))
        {
            path += ".sav";
        }

        return path;
    }

    public static string GetSlotDirectoryPath(RomIndex index, int slot)
    {
        string path = string.Empty;
        string romPath = GetRomPath(index);

        path = romPath + "/" + slot;

        return path;
    }

    
    /// <summary>
    /// Returns true only when the file existed before it was deleted, and false for a missing file.
    /// </summary>
    public static bool DeleteFile(string filePath)
    {
        bool ret = false;

        if (IsFileExist(filePath))
        {
            File.Delete(filePath);

            ret = true;
        }

        return ret;
    }
}
