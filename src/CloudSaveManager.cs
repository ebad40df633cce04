/*
 * Keeps up to three local save slots in step with cloud save cells through the injected SDK, and
 * uploads a single slot after a local save. SyncSaves fetches the cell list and pairs cell i with
 * slot i. For each slot it downloads, uploads or skips by comparing the cloud update date with the
 * date kept in PlayerPrefs. Each pending transfer clears that slot's flag in isDownloaded, and
 * WaitForDownload polls the flags until all are set or five seconds pass. SaveToCloud keeps the
 * slot and callback in fields, has SaveManager write the slot, and passes the save result through
 * saveStatus so Update can run the upload.
 */
using CaldeZa;
using Phoenix.Machine.Genesis;
using System;
using System.Collections;
using System.IO;
using System.Threading;
using UnityEngine;
using UnityEngine.Events;
using Zenject;

public class CloudSaveManager : MonoBehaviour
{

    /// <summary>
    /// Reasons passed to the failure callbacks of SyncSaves and SaveToCloud.
    /// </summary>
    public enum CloudSaveError
    {

        SDK_NOT_AUTHENTICATED,
        CANT_GET_CELL_LIST,
        NO_FREE_SAVE_SLOT,
        BUSY_SAVING_TO_CLOUD,
        DOWNLOAD_TIMEOUT

    }

    /// <summary>
    /// Zenject fills both injected fields before they are used here.
    /// </summary>
    [Inject]
    private PhoenixSDK Sdk;
    [Inject]
    private SaveManager saveManager;

    /// <summary>
    /// Matches SaveManager.MAX_SLOT, so slot i of its path array and cell i of the cloud list refer
    /// to the same save.
    /// </summary>
    public const int MAX_SLOT = 3;
    /// <summary>
    /// A value of -1 means no SaveToCloud upload is in progress. It is set when the cell list
    /// arrives and reset by ResetCarriedVariables.
    /// </summary>
    private int currentSlot = -1;
    /// <summary>
    /// One flag per slot, where true means nothing is pending for that slot. SyncSaves sets every
    /// flag true, then clears the flag of each slot whose transfer it starts.
    /// </summary>
    private bool[] isDownloaded;
    private PhoenixSDK.PlatformOS platform;

    public const String cloud_save_upload_date = "cloud_save_upload_date";
    /// <summary>
    /// Per slot, the cloud update date last synced, as "dd/MM/yyyy HH:mm:ss", or empty when the
    /// slot has never been synced. The whole array is kept in PlayerPrefs.
    /// </summary>
    private string[] slotToUpdateDate;

    //this one's corresponding with the slot file paths of the save manager
    private CaldeZa.CloudCellUploadResult[] slotToCellUploadResult;

    //time to wait the download thread to be completed
    private const int MAX_WAIT_SECOND = 5;

    /// <summary>
    /// Runs before any sync or save can use the arrays. slotToUpdateDate must exist before the
    /// load, because the empty-pref branch fills that array in place.
    /// </summary>
    void Start()
    {
        isDownloaded = new bool[MAX_SLOT];
        slotToUpdateDate = new string[MAX_SLOT];
        LoadUploadDateFromPlayerPref();

        slotToCellUploadResult = new CloudCellUploadResult[MAX_SLOT];

        //verify the platform
        switch (Application.platform)
        {
            // tvOS reports UNKNOWN, and every platform not listed, the editor included, reports
            // PC.
            case RuntimePlatform.Android:
                platform = PhoenixSDK.PlatformOS.Android;
                break;
            case RuntimePlatform.IPhonePlayer:
                platform = PhoenixSDK.PlatformOS.iOS;
                break;
            case RuntimePlatform.tvOS:
                platform = PhoenixSDK.PlatformOS.UNKNOWN;
                break;
            default:
                platform = PhoenixSDK.PlatformOS.PC;
                break;
        }
    }

    //save the latest date sync to the cloud, use to sync save properly
    private void SaveUploadDateToPlayerPref()
    {
        // Writes the whole array on every change, so one slot's date is never stored alone.
        PlayerPrefs.SetString(cloud_save_upload_date, SaveGameUtils.StringArraySerialize(slotToUpdateDate));
    }

    private void LoadUploadDateFromPlayerPref()
    {
        string saveString = PlayerPrefs.GetString(cloud_save_upload_date, string.Empty);

        // With no stored value, each date becomes an empty string, so the Equals(string.Empty)
        // checks in SyncSaves never meet null.
        if (saveString == string.Empty)
        {
            for (int i = 0; i < slotToUpdateDate.Length; i++)
            {
                slotToUpdateDate[i] = string.Empty;
            }
        }
        else
        {
            // Replaces the array with the stored one, whose length is whatever was serialized.
            slotToUpdateDate = SaveGameUtils.StringArrayDeserialize(saveString);
        }
    }

    /// <summary>
    /// Copies the id, date and URL so that a listed cell can be recorded in slotToCellUploadResult
    /// like an upload result.
    /// </summary>
    public CaldeZa.CloudCellUploadResult ConvertCellDataResultToUploadResult(CaldeZa.CloudCellDataResult data)
    {
        return new CloudCellUploadResult { id = data._id, datePlayUpdate = data.datePlayUpdate, fileUrl = data.fileUrl };
    }

    private void CompressThreadSpawn(string filepath)
    {
        // Starts compression on a worker thread and returns without waiting for it.
        ThreadStart starter = new Compressor { filePathToWork = filepath, }.DoCompress;
        Thread t = new Thread(starter);
        t.Start();
    }

    /// <summary>
    /// Returns the thread so the caller can poll IsAlive instead of blocking.
    /// </summary>
    private Thread DecompressThreadSpawn(string filepath)
    {
        ThreadStart starter = new Compressor { filePathToWork = filepath, }.DoDecompress;
        Thread t = new Thread(starter);
        t.Start();
        return t;
    }

    private IEnumerator DownloadFile(string path, CaldeZa.CloudCellDataResult cellData, int i)
    {
        PhoenixDebug.Log("[GameSave] URL: " + cellData.fileUrl, String.Empty);
        // Yielding the WWW suspends the coroutine until the request has finished.
        WWW www = new WWW(cellData.fileUrl);
        yield return www;
        // A failed download writes nothing and leaves the slot pending, so the sync reports it
        // (as a timeout) instead of success.
        if (!string.IsNullOrEmpty(www.error))
        {
            yield break;
        }
        // When compression is on, path ends in .gz. The packed bytes are then decompressed on a
        // worker thread, polled once per frame so the frame loop keeps running.
        File.WriteAllBytes(path, www.bytes);
        PhoenixDebug.Log("[GameSave] Download done", String.Empty);
        PhoenixDebug.Log("[GameSave] Downloaded Path : " + path, String.Empty);

        if (GameManager.usingCompression)
        {
            Thread decompressing = DecompressThreadSpawn(path);
            while (decompressing.IsAlive)
            {
                yield return null;
            }
        }
        // Set once the file is written and, with compression, decompressed.
        isDownloaded[i] = true;
        yield break;
    }

    /// <summary>
    /// True only when every slot flag is set. A zero-length array counts as all downloaded.
    /// </summary>
    private bool CheckAllDownloaded()
    {
        for (int i = 0; i < isDownloaded.Length; i++)
        {
            if (!isDownloaded[i])
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Polls once per frame against a wall-clock limit. For example, if one flag is still false 5.1
    /// seconds after start, onFail gets DOWNLOAD_TIMEOUT and polling stops. A transfer that
    /// finishes later still sets its flag, but neither callback runs again.
    /// </summary>
    private IEnumerator WaitForDownload(UnityAction onSuccess = null, UnityAction<CloudSaveError> onFail = null)
    {
        DateTime startTime = DateTime.Now;
        while (!CheckAllDownloaded())
        {
            PhoenixDebug.Log("[GameSave] Result:" + CheckAllDownloaded(), String.Empty);
            if ((DateTime.Now - startTime).TotalSeconds > MAX_WAIT_SECOND)
            {
                PhoenixDebug.Log("[GameSave] Download time out ", string.Empty);
                //wait too long!
                if (!CheckAllDownloaded())
                {
                    if (onFail != null)
                    {
                        onFail(CloudSaveError.DOWNLOAD_TIMEOUT);
                    }
                }
                yield break;
            }
            PhoenixDebug.Log("[GameSave] WaitForDownload", String.Empty);
            yield return null;
        }
        if (CheckAllDownloaded())
        {
            PhoenixDebug.Log("[GameSave] All Download/upload successfully! after " + (DateTime.Now - startTime).TotalSeconds + " seconds!", string.Empty);
            if (onSuccess != null)
            {
                onSuccess();
            }
        }

        yield break;
    }

    /// <summary>
    /// update/overwrite the local save first
    /// </summary>
    public int SyncSaves(UnityAction onSuccess = null, UnityAction<CloudSaveError> onFail = null)
    {
        // The result arrives through the callbacks. The return value is only -1 when not
        // authenticated and -2 once the cell-list request has been sent.
        PhoenixDebug.Log("[GameSave] <color=#00FF00FF>BEGIN SYNC SAVE</color>", string.Empty);
        // Paths whose files have vanished are cleared first, so such a slot takes the download
        // branch.
        saveManager.CheckSlots();

        //Step 0: check if authenticated
        if (Sdk.IsAuthenticated)
        {

            //Step 1: Check cell 
            Sdk.GetGameCellList(delegate (System.Collections.Generic.IList<CaldeZa.CloudCellDataResult> cellList)
            {

                PhoenixDebug.Log("[GameSave] Get cell list successfully !", string.Empty);
                PhoenixDebug.Log("[GameSave] Cell list count : " + cellList.Count, String.Empty);

                // All flags start as true, so slots that need no transfer never hold up
                // WaitForDownload.
                for (int i = 0; i < isDownloaded.Length; i++)
                {
                    isDownloaded[i] = true;
                }

                // When neither side has a save, success is reported at once and no wait is
                // started.
                if ( cellList.Count > 0 || saveManager.NumberOfSaves() > 0 )
                {
                    //if there's something to sync
                    for (int i = 0; i < MAX_SLOT; i++)
                    {
                        // A per-iteration copy for the upload callbacks. They capture it instead
                        // of the loop variable, which has already moved on by the time they run.
                        int slotIndex = i;
                        // Only the first cellList.Count slots have a cloud cell. Later slots can
                        // only upload.
                        if (i < cellList.Count)
                        {
                            PhoenixDebug.Log("[GameSave] Iterate cell [" + i + " ]", String.Empty);
                            CloudCellDataResult cellData = cellList[i];
                            slotToCellUploadResult[i] = ConvertCellDataResultToUploadResult(cellList[i]);

                            // No local file: the cloud save is taken as is, whatever its date.
                            if (saveManager.SlotFilePaths[i].Equals(string.Empty))
                            {
                                //no local save in this slot
                                //1.Download the cloud save
                                PhoenixDebug.Log("[GameSave] Download cloud save to local", string.Empty);
                                SaveGameUtils.CreateSlotDirectory(SaveGameUtils.RomIndex.Shinobi, i);
                                // Path built from the slot number, using the same scheme
                                // SaveManager.SaveSlot uses.
                                string fullFilePath = SaveGameUtils.GetFullFilePath(i.ToString(), SaveGameUtils.RomIndex.Shinobi, i);

                                saveManager.SlotFilePaths[i] = fullFilePath;
                                // The cloud date is recorded when the download starts, not when it
                                // finishes.
                                slotToUpdateDate[i] = cellData.datePlayUpdate;
                                SaveUploadDateToPlayerPref();

                                isDownloaded[i] = false;

                                if (GameManager.usingCompression)
                                {
                                    // The download target gains .gz, but the slot keeps the
                                    // unpacked path that decompression is expected to produce.
                                    fullFilePath += ".gz";
                                }

                                StartCoroutine(DownloadFile(fullFilePath, cellData, i));
                            }
                            else
                            {
                                //the local download history is exist
                                PhoenixDebug.Log("[GameSave] Cloud date: " + slotToCellUploadResult[i].datePlayUpdate, String.Empty);
                                //dd/MM/yyyy HH:mm:ss
                                DateTime cloudDate = DateTime.ParseExact(slotToCellUploadResult[i].datePlayUpdate, "dd/MM/yyyy HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture);
                                PhoenixDebug.Log("[GameSave] Parse Cloud Date Result: Date: " + cloudDate, String.Empty);

                                // ParseExact throws FormatException if either date string does not
                                // match the format exactly.
                                PhoenixDebug.Log("[GameSave] Slot to update " + slotToUpdateDate[i], String.Empty);
                                int status;
                                // Having a local file but no recorded date is treated as a newer
                                // cloud save, so status 1 forces a download.
                                if (slotToUpdateDate[i].Equals(string.Empty))
                                {
                                    //i dont have the data but the cloud has it : new cloud
                                    status = 1;
                                }
                                else
                                {
                                    DateTime gameDate = DateTime.ParseExact(slotToUpdateDate[i], "dd/MM/yyyy HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture); ;

                                    PhoenixDebug.Log("[GameSave] Parse Local Date Result: Date: " + gameDate, String.Empty);

                                    // Negative when the cloud is older. For example, cloud
                                    // 10:00:00 and local 12:00:00 on the same day give a negative
                                    // result, so the local save is uploaded.
                                    status = DateTime.Compare(cloudDate, gameDate);
                                }
                                PhoenixDebug.Log("[GameSave] Compare Result: " + status, String.Empty);

                                if (status < 0)
                                {
                                    //if the local save is newer
                                    //2.Upload and overwrite the cloud save
                                    PhoenixDebug.Log("[GameSave] Upload and overwrite cloud save", String.Empty);
                                    // Stays false until the upload's success callback sets it.
                                    isDownloaded[i] = false;


                                    string path = saveManager.SlotFilePaths[i];
                                    if (GameManager.usingCompression)
                                    {
                                        // Compress runs synchronously here, so the .gz file exists
                                        // before UploadSave reads it.
                                        Compressor.Compress(saveManager.SlotFilePaths[i]);
                                        path += ".gz";
                                    }
                                    // The slot's cell id is passed, so the upload overwrites that
                                    // cell; with no failed handler a failed upload leaves the flag
                                    // false until the wait times out.
                                    Sdk.UploadSave(path
                                                    , cellData._id
                                                    , 0
                                                    , platform
                                                    , succeed: delegate (CloudCellUploadResult cloudSaveUploadResult)
                                                    {
                                                        slotToCellUploadResult[slotIndex] = cloudSaveUploadResult;
                                                        isDownloaded[slotIndex] = true;
                                                        slotToUpdateDate[slotIndex] = cloudSaveUploadResult.datePlayUpdate;
                                                        SaveUploadDateToPlayerPref();
                                                    }
                                        );
                                }
                                else if (status > 0)
                                {
                                    //if cloud is changed
                                    //3.Just download the cloud save
                                    PhoenixDebug.Log("[GameSave] Overwrite local save", string.Empty);
                                    // Downloads over the existing local save, to the .gz path when
                                    // compression is on.
                                    isDownloaded[i] = false;
                                    if (GameManager.usingCompression)
                                    {
                                        StartCoroutine(DownloadFile(saveManager.SlotFilePaths[i] + ".gz", cellData, i));
                                    }
                                    else
                                    {
                                        StartCoroutine(DownloadFile(saveManager.SlotFilePaths[i], cellData, i));
                                    }
                                    // As in the first branch, the date is stored before the
                                    // download has finished.
                                    slotToUpdateDate[i] = cellData.datePlayUpdate;
                                    SaveUploadDateToPlayerPref();
                                }
                                else
                                {
                                    //4.do nothing
                                    PhoenixDebug.Log("[GameSave] Same time don't need to do anything", string.Empty);
                                }
                            }
                        }
                        else if (!saveManager.SlotFilePaths[i].Equals(string.Empty))
                        {
                            // A null cell id makes the upload create a new cell for this slot.
                            PhoenixDebug.Log("[GameSave] Upload unsynced save to cloud", string.Empty);
                            //no more cloud file, the cloud has the space and the local slot is not empty
                            SaveGameUtils.CreateSlotDirectory(SaveGameUtils.RomIndex.Shinobi, i);
                            // The standard path for this slot. It replaces the stored path only
                            // after the upload has been started from the old path.
                            string fullFilePath = SaveGameUtils.GetFullFilePath(i.ToString(), SaveGameUtils.RomIndex.Shinobi, i);

                            isDownloaded[i] = false;

                            // The save itself, or the packed copy Compress makes beside it, is
                            // uploaded; the slot keeps the unpacked path.
                            string path = saveManager.SlotFilePaths[i];
                            if (GameManager.usingCompression)
                            {
                                Compressor.Compress(saveManager.SlotFilePaths[i]);
                                path += ".gz";
                            }

                            Sdk.UploadSave(path
                                            , null
                                            , 0
                                             , platform
                                             , succeed: delegate (CloudCellUploadResult cloudSaveUploadResult)
                                             {
                                                slotToCellUploadResult[slotIndex] = cloudSaveUploadResult;
                                                isDownloaded[slotIndex] = true;
                                                slotToUpdateDate[slotIndex] = cloudSaveUploadResult.datePlayUpdate;
                                                SaveUploadDateToPlayerPref();
                                             }
                                    );

                            //update file path reference
                            saveManager.SlotFilePaths[i] = fullFilePath;
                        }
                    }
                    // Persists the slot paths assigned above, including those whose downloads are
                    // still running.
                    saveManager.SaveFilePathToPref();
                    // Started only after every transfer has been launched, so its first check sees
                    // every cleared flag.
                    StartCoroutine(WaitForDownload(onSuccess, onFail));
                }
                else
                {
                    if (onSuccess != null)
                    {
                        onSuccess();
                    }
                }

            },
            failed: delegate (int errorCode, string msg)
            {
                // Failure to list cells aborts the whole sync before any slot is touched.
                PhoenixDebug.Log("[GameSave] ErrorCode: " + errorCode.ToString() + " msg: " + msg, String.Empty);
                //"Cant get the cell list, there's something wrong with the internet"
                if (onFail != null)
                {
                    onFail(CloudSaveError.CANT_GET_CELL_LIST);
                }
            }
            );
        }
        else
        {
            PhoenixDebug.Log("[GameSave] SDK is not authenticated", string.Empty);
            //"Cloud Service Unavailable"
            if (onFail != null)
            {
                onFail(CloudSaveError.SDK_NOT_AUTHENTICATED);
            }
            return -1;
        }
        // Reached once the request is sent, whatever its later outcome.
        return -2;
    }

    /// <summary>
    /// Clears the state carried from SaveToCloud into the upload, so a later stray save status is
    /// caught by the slot guard.
    /// </summary>
    private void ResetCarriedVariables()
    {
        currentSlot = -1;
        currentOnSuccess = null;

    }

    /// <summary>
    /// Set by SaveToCloud and called once with the outcome of the local save or the upload.
    /// </summary>
    private Action<bool> currentOnSuccess;
    //LocalSaveCompleteCallBack
    private void OnLocalSaveCompleteCallBack(bool status)
    {
        // A failed local save reports false and skips the upload.
        if (!status)
        {
            if (currentOnSuccess != null)
            {
                currentOnSuccess(false);
            }
            ResetCarriedVariables();
            PhoenixDebug.Log("[GameSave] Save Error", string.Empty);
            return;
        }

        // -1 means no SaveToCloud is being carried. The method then returns without calling the
        // callback or resetting fields.
        if (currentSlot < 0 || currentSlot > MAX_SLOT)
        {
            PhoenixDebug.Log("[GameSave] Current Slot Corrupted! in asyn call of save", string.Empty);
            return;
        }

        String path = saveManager.SlotFilePaths[currentSlot];

        String id = string.Empty;
        PhoenixDebug.Log(path, string.Empty);
        PhoenixDebug.Log("[GameSave] Current slot " + currentSlot, string.Empty);
        PhoenixDebug.Log("[GameSave] slot to cell upload result " + slotToCellUploadResult, string.Empty);
        // Uses the cell id recorded for this slot, so the upload overwrites that cell; a slot with
        // none gets a new cell.
        id = slotToCellUploadResult[currentSlot] != null ? slotToCellUploadResult[currentSlot].id : null;
        PhoenixDebug.Log("[GameSave] Cell id" + id, string.Empty);

        // Uploads the packed copy made in the SaveSlot callback, which ran before this method.
        if (GameManager.usingCompression)
        {
            path += ".gz";
        }

        Sdk.UploadSave(path
                    , id
                    , 0
                    , platform
                    , succeed: delegate (CloudCellUploadResult data)
                    {
                        PhoenixDebug.Log("[GameSave] Upload successfully", string.Empty);

                        // update the load file paths
                        saveManager.SaveFilePathToPref();
                        // Reports true only after the cloud upload succeeds, not after the local
                        // save alone.
                        if (currentOnSuccess != null)
                        {
                            currentOnSuccess(true);
                        }
                        ResetCarriedVariables();
                    }
                    , failed: delegate (int errorCode, string msg)
                    {
                        PhoenixDebug.Log("[GameSave] ErrorCode: " + errorCode.ToString() + " msg: " + msg, string.Empty);
                        if (currentOnSuccess != null)
                        {
                            currentOnSuccess(false);
                        }
                        ResetCarriedVariables();
                    }
        );
    }

    /// <summary>
    /// Authentication failure is reported, and nothing is requested or saved.
    /// </summary>
    public void SaveToCloud(int slot, Action<bool> onSuccess = null, UnityAction<CloudSaveError> onErrorDisplayMessage = null)
    {
        //Step 0: check if authenticated
        if (!Sdk.IsAuthenticated)
        {
            //"Cloud service unavailable"
            if (onErrorDisplayMessage != null)
            {
                // Nothing is saved locally either when the SDK is not authenticated.
                onErrorDisplayMessage(CloudSaveError.SDK_NOT_AUTHENTICATED);
            }
            PhoenixDebug.Log("[GameSave] SDK not authenticated", string.Empty);
            return;
        }

        // The cell list is fetched first so the slot's cell id is known before uploading.
        Sdk.GetGameCellList(delegate (System.Collections.Generic.IList<CaldeZa.CloudCellDataResult> cellList)
        {
            //assign to the global
            currentSlot = slot;
            // Kept in a field because the upload happens later, from Update, outside this
            // callback.
            currentOnSuccess = onSuccess;
            // The slot's listed cell, so a save made before any sync still overwrites it.
            if (slot < cellList.Count)
                slotToCellUploadResult[slot] = ConvertCellDataResultToUploadResult(cellList[slot]);

            PhoenixDebug.Log("[GameSave] Get save list successfully", string.Empty);

            // The completion status is only stored here. Update then runs
            // OnLocalSaveCompleteCallBack on a later frame.
            saveManager.SaveSlot(slot, delegate (bool status)
            {
                // Only a successful save is compressed, so a failed save leaves no fresh .gz to
                // upload.
                if (status && GameManager.usingCompression)
                {
                    //compress if it's necessary
                    Compressor.Compress(saveManager.SlotFilePaths[slot]);
                }
                saveStatus = status;
            }
            );
        },
        failed: delegate (int errorCode, string msg)
        {
            PhoenixDebug.Log("[GameSave] ErrorCode: " + errorCode.ToString() + " msg: " + msg, String.Empty);

            if (onErrorDisplayMessage != null)
            {
                onErrorDisplayMessage(CloudSaveError.CANT_GET_CELL_LIST);
            }
        }
        );
    }

    // Null while no local save has completed; its status is then handed on from Update.
    private Boolean? saveStatus = null;

    /// <summary>
    /// Handles at most one stored status per frame. A second status arriving before the next Update
    /// replaces the first.
    /// </summary>
    void Update()
    {
        if (saveStatus.HasValue)
        {
            OnLocalSaveCompleteCallBack(saveStatus.Value);
            saveStatus = null;
        }
    }

}
