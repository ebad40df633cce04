/*
 * Keeps a per-device button mapping for game controllers and tracks which device is current. Each
 * GameController maps six action buttons and Start to InControl control types, and converts to and
 * from a string-keyed dictionary for MiniJSON. SetController adds a mapping for an unseen device
 * name. That mapping comes from the Android section of the Configs/controller_mapping resource, a
 * fixed Unknown Device layout or a generic layout, and CurrentController calls SetController
 * lazily. The outer SaveJSON and LoadJSON round-trip the current name and the whole list, and
 * LoadJSON discards mappings added before it runs.
 */
using UnityEngine;
using MiniJSON;
using InControl;
using System.Collections.Generic;
using MyClasses;

public class ControllerConfig
{
    //////////////////////////////////////////////////////////////////////////
    // DECLARE.
    //////////////////////////////////////////////////////////////////////////
    #region DECLARE
    private static ControllerConfig mInstance = null;

    /// <summary>
    /// CurrentController compares this name with the cached mapping's Name to decide whether to
    /// refresh.
    /// </summary>
    private string mCurrentControllerName;
    /// <summary>
    /// One device's mapping. Neither constructor sets the buttons, so unset ones keep the enum's
    /// zero value.
    /// </summary>
    public class GameController
    {
        public GameController(string name) {
            Name = name;
        }

        public GameController (Dictionary<string, object> jsonData) {
            LoadJSON(jsonData);
        }

        public string Name { get; set;}
        public InControl.InputControlType A { get; set;}
        public InControl.InputControlType B { get; set;}
        public InControl.InputControlType C { get; set;}
        public InControl.InputControlType X { get; set;}
        public InControl.InputControlType Y { get; set;}
        public InControl.InputControlType Z { get; set;}
        public InControl.InputControlType Start { get; set;}
        public bool IsReverseY { get; set;}

        /// <summary>
        /// Name, the six buttons, Start and InvertY are written, each key as LoadJSON reads it.
        /// </summary>
        public Dictionary<string, object> SaveJSON() {
            // Enums are cast to int so the dictionary holds plain numbers, and a null Name is
            // written as an empty string so LoadJSON's ToString never meets null.
            Dictionary<string, object> result = new Dictionary<string, object>
            {
                {"Name", string.IsNullOrEmpty(Name) ? string.Empty : Name},
                {"A", (int)A},
                {"B", (int)B},
                {"C", (int)C},
                {"X", (int)X},
                {"Y", (int)Y},
                {"Z", (int)Z},
                {"Start", (int)Start},
                {"InvertY", IsReverseY}
            };

            return result;
        }

        /// <summary>
        /// A missing key leaves its button unchanged, but a missing InvertY resets IsReverseY to
        /// false. Values go through ToString and int.Parse, so any boxed number whose text is an
        /// integer works; for example, a stored 3 becomes the enum member with value 3. Text that
        /// is not an integer throws FormatException.
        /// </summary>
        public void LoadJSON(Dictionary<string, object> jsonData) {

            if (jsonData.ContainsKey("Name")) {
                Name = jsonData["Name"].ToString();
            }

            if (jsonData.ContainsKey("A")) {
                A = (InControl.InputControlType)int.Parse(jsonData["A"].ToString());
				Debug.LogError("#CT - A MAPPED TO " + jsonData["A"].ToString());
            }

            if (jsonData.ContainsKey("B")) {
                B = (InControl.InputControlType)int.Parse(jsonData["B"].ToString());
				Debug.LogError("#CT - B MAPPED TO " + jsonData["B"].ToString());
            }

            if (jsonData.ContainsKey("C")) {
                C = (InControl.InputControlType)int.Parse(jsonData["C"].ToString());
				Debug.LogError("#CT - C MAPPED TO " + jsonData["C"].ToString());
            }

            if (jsonData.ContainsKey("X")) {
                X = (InControl.InputControlType)int.Parse(jsonData["X"].ToString());
				Debug.LogError("#CT - X MAPPED TO " + jsonData["X"].ToString());
            }

            if (jsonData.ContainsKey("Y")) {
                Y = (InControl.InputControlType)int.Parse(jsonData["Y"].ToString());
				Debug.LogError("#CT - Y MAPPED TO " + jsonData["Y"].ToString());
            }

            if (jsonData.ContainsKey("Z")) {
                Z = (InControl.InputControlType)int.Parse(jsonData["Z"].ToString());
				Debug.LogError("#CT - Z MAPPED TO " + jsonData["Z"].ToString());
            }

            if (jsonData.ContainsKey("Start")) {
                Start = (InControl.InputControlType)int.Parse(jsonData["Start"].ToString());
            }

            if (jsonData.ContainsKey("InvertY")) {
                IsReverseY = bool.Parse(jsonData["InvertY"].ToString());
            }
            else {
                IsReverseY = false;
            }

            MyLogger.Log("Control", "LoadJSON() " +
                "Name=" + Name + 
                " - A=" + A + "(" + (int)A + ")" +
                " - B=" + B + "(" + (int)B + ")" +
                " - C=" + C + "(" + (int)C + ")" +
                " - Start=" + Start + "(" + (int)Start + ")" +
                " - ReserveY=" + IsReverseY);
        }
    }

    #endregion

    //////////////////////////////////////////////////////////////////////////
    // CONSTRUCTOR.
    //////////////////////////////////////////////////////////////////////////
    #region CONSTRUCTOR
    public ControllerConfig()
    {
        // Starting at non-device means the first CurrentController read creates and selects a
        // mapping under that name.
        mCurrentControllerName = "non-device"; //default is non-device
        mListController = new List<GameController>();
    }

    #endregion

    //////////////////////////////////////////////////////////////////////////
    // PROPERTIES.
    //////////////////////////////////////////////////////////////////////////
    #region PROPERTIES
    // List controller installed + keyboard config.
    private List<GameController> mListController = new List<GameController>();
    /// <summary>
    /// Reused on each save, so every SaveJSON call returns the same dictionary and overwrites what
    /// an earlier call returned.
    /// </summary>
    private Dictionary<string, object> mRawData;
    /// <summary>
    /// Holds the Android section of the mapping resource and is loaded on first need. While it
    /// stays null, the resource load is retried for each new device.
    /// </summary>
    private Dictionary<string, object> mControllerData;
    
    public string FILE_PATH
    {
        get { return Application.persistentDataPath + "/controller.txt"; }
    }

    private GameController mCurrentController;
    /// <summary>
    /// Refreshes the cache when it is empty or when the name has changed since. SetController
    /// ensures an entry with that name exists, so the GetController that follows finds it.
    /// </summary>
    public GameController CurrentController
    {
        get {            
            if(mCurrentController==null || mCurrentController.Name!= mCurrentControllerName) {
                SetController(mCurrentControllerName);
                mCurrentController = GetController(mCurrentControllerName);
            }
                
            return mCurrentController;
        }
    }

    /// <summary>
    /// Lazily takes the instance held by AccountManager rather than constructing one.
    /// </summary>
    public static ControllerConfig Instance
    {
        get {
            if(mInstance==null)
                mInstance = AccountManager.Instance.ControllerConfigManager;
            return mInstance;
        }
    }
    
    #endregion
    
    //////////////////////////////////////////////////////////////////////////
    // PUBLIC FUNCTION.
    //////////////////////////////////////////////////////////////////////////
    #region PUBLIC FUNCTION

    public void SetController(string deviceName)
    {
        // An existing mapping is kept as is, and only an unknown name gets a default. The cached
        // mCurrentController is left alone; CurrentController notices the name change on its next
        // read.
        Debug.LogError("#CT - SetController() " + deviceName);
        
        // create if existing not found.
        if(GetController(deviceName)==null) {
            mListController.Add(_GetControllerDefaultSetting(deviceName));
        }

        mCurrentControllerName = deviceName;
    }

    public GameController GetController (string deviceName)
    {
        // Returns the first entry whose Name equals deviceName exactly, or null when none does.
        for (int i = 0, count = mListController.Count; i < count; i++)
        {
        	if(mListController[i].Name == deviceName) {
                return mListController[i];
            }
        }
        return null;        
    }

    #endregion

    //////////////////////////////////////////////////////////////////////////
    // PRIVATE FUNCTION.
    //////////////////////////////////////////////////////////////////////////
    #region PRIVATE FUNCTION

    private GameController _GetControllerDefaultSetting(string deviceName)
    {
        // Tries a matching entry in the resource mapping first, then the fixed Unknown Device
        // layout, then the generic Action1 to Action4 layout.
        GameController _controller = new GameController(deviceName);

        // load controller's data from Resource folder (lazy).
        if (mControllerData == null)
        {
            // The resource must be a JSON object with an Android key whose value is an object;
            // otherwise the lookup below throws KeyNotFoundException or the cast fails.
            TextAsset _tA = Resources.Load("Configs/controller_mapping") as TextAsset;
            if (_tA != null)
                mControllerData = (Dictionary<string, object>)Json.Deserialize(_tA.text);

            if(mControllerData!=null) {
                mControllerData = (Dictionary<string, object>) mControllerData["Android"];
            }
        }

        // check controller device identification.
        if (mControllerData != null && mControllerData.ContainsKey(deviceName))
        {
            Debug.LogError("#CT - CONTROLLER FOUND: " + deviceName);
            Dictionary<string, object> _controllerData = (Dictionary<string, object>)mControllerData[deviceName];
            _controller.LoadJSON(_controllerData);
        }
        else if(deviceName.Equals("Unknown Device")) {
            Debug.LogError("#CT - CONTROLLER FOUND: 'UNKNOWN DEVICE'");
            _controller.A = InControl.InputControlType.Button13;
            _controller.B = InControl.InputControlType.Button1;
            _controller.C = InControl.InputControlType.Button0;
            _controller.Start = InControl.InputControlType.Button2;
            _controller.X = InControl.InputControlType.LeftBumper;
            _controller.Y = InControl.InputControlType.RightBumper;
            _controller.Z = InControl.InputControlType.LeftTrigger;
        }               
        else {
            Debug.LogError("#CT - CONTROLLER FOUND: DEFAULT");
            _controller.A = InControl.InputControlType.Action1;
            _controller.B = InControl.InputControlType.Action2;
            _controller.C = InControl.InputControlType.Action3;
            _controller.Start = InControl.InputControlType.Action4;
            _controller.X = InControl.InputControlType.LeftBumper;
            _controller.Y = InControl.InputControlType.RightBumper;
            _controller.Z = InControl.InputControlType.LeftTrigger;
        }
        
        return _controller;
    }
    
    public Dictionary<string, object> SaveJSON()
    {
        if(mRawData==null)
            mRawData = new Dictionary<string, object>();
        
        mRawData.Clear();
        
        mRawData["CurrentControllerName"] = mCurrentControllerName;

        // Each mapping becomes its own dictionary in a list, the shape LoadJSON casts back.
        var _listControllerData = new List<object>();
        for (int i = 0, count = mListController.Count; i < count; i++)
        {
            _listControllerData.Add(mListController[i].SaveJSON());
        }
        mRawData["ListController"] = _listControllerData;

        return mRawData;
    }
    
    /// <summary>
    /// A null argument is ignored. When ListController is present, the list is cleared and rebuilt,
    /// and each element must be a dictionary or the cast throws.
    /// </summary>
    public void LoadJSON(Dictionary<string, object> data)
    {
        if(data==null) {
            return;
        }
        
        if(data.ContainsKey("CurrentControllerName")) {
            mCurrentControllerName = data["CurrentControllerName"].ToString();
        }
        
        // load all controller currently available.
        if(data.ContainsKey("ListController")) {
            List<object> _listControllerData = (List<object>) data["ListController"];

            int _count = _listControllerData.Count;
            // The last "non-device" entry wins. If none exists, this stays at -1 and no entry is
            // removed.
            int _indexOfDefaultController = -1;
            mListController.Clear();
            for (int i = 0; i < _count; i++)
            {
                mListController.Add(new GameController((Dictionary<string, object>) _listControllerData[i] ));   
                        
                // check controller 'non-device'
                if(mListController[i].Name == "non-device") {
                    _indexOfDefaultController = i;
                }
            }
            
            // just keep the latest
            if (_count >= 2 && _indexOfDefaultController >= 0) {
                mListController.RemoveAt(_indexOfDefaultController);
            }
        }

    }
    #endregion

}
