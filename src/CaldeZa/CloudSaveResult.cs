/*
 * Holds cloud-save replies as plain serializable classes whose public fields are filled by name
 * from JSON. Each collection class wraps its array in a named field, which is the shape
 * JsonUtility can read, since it cannot read a bare top-level array.
 */
using System;

namespace CaldeZa
{
    [System.Serializable]
    public class CloudCellCollection
    {
        public CloudCellDataResult[] datas;
    }

    [System.Serializable]
    public class CloudCellDataResult
    {
        public string _id;
        public string gameDataId;
        public string datePlayUpdate;
        public string fileUrl;
        public string checkSum;
        public int hoursNumber;
        public string platformOS;
        public string status;
        public bool flagSaveAmazonS3;
    }

    [System.Serializable]
    public class CloudGameDataCollection
    {
        public CloudGameDataResult[] datas;
    }

    [System.Serializable]
    public class CloudGameDataResult
    {
        public string _id;
        public string gameId;
        public string userId;
        public string status;
    }


    [System.Serializable]
    public class CloudCellUploadResult
    {
        public string datePlayUpdate;
        public string fileUrl;
        public string cellName;
        public string id;
    }

    [System.Serializable]
    public class GameCellDownloadDTOCollection
    {
        /// <summary>
        /// The field here is named data, not datas, so the JSON key it reads must be data too.
        /// </summary>
        public GameCellDownloadDTO[] data;
    }

}
