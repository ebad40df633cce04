/*
 * Turns the active InControl device into per-frame button flags for an emulated pad and keeps a
 * player-editable map from controls to pad buttons. Each Update clears player 0's row of keys and
 * fills it from UpdateActionButtons and UpdateDPad. It then compares the row with pre_keys and
 * calls the registered callback when the row changed. The map, with display labels, is built with
 * defaults in Init, partly overridden from GameSettings, and written back by SaveInputSettings.
 * OnEnable must run before Update, because it allocates the arrays and the action set that both
 * update steps read.
 */
using System.Collections.Generic;
using System.Linq;
using MyClasses;
using UnityEngine;
using InControl;
using Phoenix.Machine.CPU.Bus;
using Zenject;

public class GameInputController : MonoBehaviour
{
	/// <summary>
	/// Parameterless callback that Update calls when player 0's flag row differs from the last
	/// reported one; it is registered through SetCBInputHasChange.
	/// </summary>
	public delegate void OnInputChange();
	
	/// <summary>
	/// Null until OnEnable creates the action set, and null again after OnDisable destroys it.
	/// </summary>
	public GenesisPlayerActions PlayerActions
    {
        get { return playerActions; }
    }
	
	/// <summary>
	/// Publishes this component as the static Instance and builds the mappings before OnEnable
	/// runs, so a later awakened instance overwrites Instance.
	/// </summary>
	void Awake()
	{
		Instance = this;
		Init();
	}

	/// <summary>
	/// Returns the live dictionary rather than a copy, so a caller's edits are what
	/// SaveInputSettings persists; Init replaces the instance, leaving older references stale.
	/// </summary>
	public Dictionary<InputControlType, IODevice.BUTTON> MapKey
	{
		get { return _mapAction; }
	}
	
	/// <summary>
	/// Only stores the callback, replacing any earlier one; passing null clears it.
	/// </summary>
	public void SetMappingMode(System.Action<int, InputDevice> action)
	{
		mActionMappingControllerInput = action;
	}

	/// <summary>
	/// Exchanges the pad buttons behind two controls. With the defaults, Action1→BUTTON_B and
	/// Action2→BUTTON_C become Action1→BUTTON_C and Action2→BUTTON_B. Does nothing before Init or
	/// when either control is unmapped. The change lasts across runs only after SaveInputSettings.
	/// </summary>
	public void SwapButton(InputControlType btnA, InputControlType btnB)
	{
		if (_mapAction == null)
		{
			return;
		}

		if (!_mapAction.ContainsKey(btnA) || !_mapAction.ContainsKey(btnB))
		{
			return;
		}

		var tmp = _mapAction[btnA];
		_mapAction[btnA] = _mapAction[btnB];
		_mapAction[btnB] = tmp;
	}
	
	/// <summary>
	/// Returns the label stored for the button, or an empty string when it has none; relies on Init
	/// having built _mapKeyName.
	/// </summary>
	public string GetNameBtn(IODevice.BUTTON btn)
	{
		var nameBtn = string.Empty;
		if (_mapKeyName.ContainsKey(btn))
		{
			nameBtn = _mapKeyName[btn];	
		}
		
		return nameBtn;
	}

    /// <summary>
    /// Two-step lookup: control to pad button through _mapAction, then button to label. With the
    /// defaults, Action3 resolves to BUTTON_A and so to "Skill"; an unmapped control gives an empty
    /// string.
    /// </summary>
    public string GetNameBtnByCtrlType(InputControlType type)
    {
        if (_mapAction.ContainsKey(type))
        {
            IODevice.BUTTON btn = _mapAction[type];
            return GetNameBtn(btn);
        }

        return string.Empty;
    }

    /// <summary>
    /// Rebuilds both dictionaries from scratch, so swaps not yet saved are lost, then reloads
    /// GameSettings and applies the stored values over the defaults.
    /// </summary>
    public void Init()
	{
		//reset action
		_mapAction = new Dictionary<InputControlType, IODevice.BUTTON>();
		
		// default value
	    _mapAction[InputControlType.Action1] = IODevice.BUTTON.BUTTON_B;
		_mapAction[InputControlType.Action2] = IODevice.BUTTON.BUTTON_C;
		_mapAction[InputControlType.Action3] = IODevice.BUTTON.BUTTON_A;
		_mapAction[InputControlType.LeftBumper] = IODevice.BUTTON.BUTTON_X;
		_mapAction[InputControlType.RightBumper] = IODevice.BUTTON.BUTTON_Y;
		_mapAction[InputControlType.LeftTrigger] = IODevice.BUTTON.BUTTON_Z;
		
		_mapKeyName = new Dictionary<IODevice.BUTTON, string>();
		_mapKeyName[IODevice.BUTTON.BUTTON_A] = "Skill";
		_mapKeyName[IODevice.BUTTON.BUTTON_B] = "Attack";
		_mapKeyName[IODevice.BUTTON.BUTTON_C] = "Jump";
		_mapKeyName[IODevice.BUTTON.BUTTON_X] = "Item 01";
		_mapKeyName[IODevice.BUTTON.BUTTON_Y] = "Item 02";
		_mapKeyName[IODevice.BUTTON.BUTTON_Z] = "Item 03";
		
		// read from setting
		GameSettings.LoadSettings();
		// LoadSettings either clears Data or replaces it with the parsed entry, and an entry that
		// does not cast to a dictionary leaves it null; in that case the defaults above stay in
		// force.
		if (GameSettings.Data != null)
		{
		    // Only these three controls are restored from settings; the bumper and trigger entries
		    // keep the defaults set above.
		    var listKey = new List<InputControlType>()
		    {
		        InputControlType.Action1,
		        InputControlType.Action2,
		        InputControlType.Action3,
		    };
		    
		    foreach (var key in listKey)
		    {
		        // Keys are enum names such as "Action1", which is the form SaveInputSettings
		        // writes.
		        if (GameSettings.Data.ContainsKey(key.ToString()))
		        {
                    // Convert.ToInt32 accepts whatever numeric type the JSON parser produced for
                    // the stored int. Any integer is cast to IODevice.BUTTON, including one
                    // outside the enum's named members.
                    int btnVal = System.Convert.ToInt32(GameSettings.Data[key.ToString()]);
		            IODevice.BUTTON btn = (IODevice.BUTTON) btnVal;
		            _mapAction[key] = btn;
                }
		    }
		}
	}

	/// <summary>
	/// Writes every mapping as enum name → integer into the shared GameSettings.Data, then persists
	/// the whole dictionary; requires Data to be non-null.
	/// </summary>
	public void SaveInputSettings()
	{
		foreach (var e in _mapAction)
		{
			GameSettings.Data[e.Key.ToString()] = (int) e.Value;
		}
		GameSettings.SaveSettings();
	}

	
	/// <summary>
	/// Public switch checked at the top of Update; OnEnable sets it back to true on each enable.
	/// </summary>
	public bool isEnableUpdate = true;

	/// <summary>
	/// The arrays are allocated only on the first enable, so the flag state survives a
	/// disable/enable cycle. keys gets two rows of 12 flags, and pre_keys matches row 0.
	/// </summary>
	private void OnEnable()
	{
		isEnableUpdate = true;
		
		if (keys[0] == null)
		{
			keys[0] = new byte[12];
			keys[1] = new byte[12];
			pre_keys = new byte[12];
		}

        // OnDisable destroys and nulls the action set, so a new one is created here on each
        // re-enable.
        if (playerActions == null)
        {
            playerActions = GenesisPlayerActions.CreateWithDefaultBindings();
        }

		// The scene reference is refreshed on each enable. It stays null when there is no "Canvas"
		// object or it lacks PlayGameScene, and a long Start hold then only logs.
		mPlayGameScene = null;
		var uiRoot = GameObject.Find("Canvas");
		if (uiRoot != null)
		{
			mPlayGameScene = uiRoot.GetComponent<PlayGameScene>();
		}
	}
	
	/// <summary>
	/// Returns the live jagged array, so readers see the flags from the most recent Update; Update
	/// writes only row 0.
	/// </summary>
	public byte[][] PlayerKeys
	{
		get { return keys; }
	}
	
	/// <summary>
	/// Debug overlay shown only when logging is on and touch controls are off. It lists each
	/// control type of the active device that is held, then those not held but reported as pressed
	/// this frame, as name=number.
	/// </summary>
	void OnGUI()
	{
		if (MyClasses.MyLogger.ENABLE_LOG)
		{
			if (!TouchManager.ControlsEnabled)
			{
				var sTouch = string.Empty;
				var sDown = string.Empty;
				foreach (InputControlType type in System.Enum.GetValues(typeof(InputControlType)))
				{
					if (InputManager.ActiveDevice.GetControl(type).IsPressed)
					{
						sTouch += type + "=" + (int)type + " | ";
					}
					else if (InputManager.ActiveDevice.GetControl(type).WasPressed)
					{
						sDown += type + "=" + (int)type + " | ";
					}

				}
				GUI.Label(new Rect(0, 0, 2000, 200), InputManager.ActiveDevice.Name + "\n\n" + sTouch + "\n\n" + sDown);
			}
		}
	}

	/// <summary>
	/// Only one listener is kept: a later call replaces the earlier one, and null turns off the
	/// change check in Update.
	/// </summary>
	public void SetCBInputHasChange(OnInputChange cBInputHasChange)
	{
		onInputChange = cBInputHasChange;
	}

	void OnDisable()
	{
        if (playerActions != null)
        {
            playerActions.Destroy();
            playerActions = null;
        }
	}

	/// <summary>
	/// Returns the first entry that is not the touch device, or null for a null, empty or
	/// touch-only list.
	/// </summary>
	private InputDevice getFirstDevices(List<InputDevice> devices)
	{
		if (devices == null || devices.Count == 0)
		{
			return null;
		}
		
		for (int i = 0; i < devices.Count; i++)
		{
			if (devices[i] != TouchManager.Device)
			{
				return devices[i];
			}
		}

		return null;
	}

	/// <summary>
	/// Clearing the row before refilling it means every flag reflects only this frame; the two
	/// update steps only ever set flags, so their results combine.
	/// </summary>
	void Update()
	{
		if (!isEnableUpdate)
		{
			return;
		}
		var activeDevice = InputManager.ActiveDevice;
		// Any non-null, non-touch device taking over turns the touch controls off, which makes
		// UpdateActionButtons skip its touch branch. ControllerConfig is switched only when the
		// device name differs, so this happens once per change of device.
		if (activeDevice != InputDevice.Null && activeDevice != TouchManager.Device)
		{
			TouchManager.ControlsEnabled = false;
			if (InputManager.ActiveDevice.Name != ControllerConfig.Instance.CurrentController.Name)
			{
				MyLogger.Log("Control", "Change controller to " + InputManager.ActiveDevice.Name);
				ControllerConfig.Instance.SetController(InputManager.ActiveDevice.Name);
			}
		}
		
		// Reset every frame; each press or direction detected below sets it again.
		mIsPlayerAction = false;
        ClearInput(0);
        UpdateActionButtons(0, InputManager.ActiveDevice);
        UpdateDPad(0, InputManager.ActiveDevice);

	    // pre_keys holds the last row that was reported, so the callback fires once per change.
	    // Pressing A fires it on the first frame, not again while A is held, and once more on
	    // release.
	    if (onInputChange != null)
	    {
	        bool isInputChange = !keys[0].SequenceEqual(pre_keys);
            if (isInputChange)
            {
				// Element copy instead of sharing the reference, because keys[0] is cleared and
				// reused next frame.
				for (int i = 0; i < keys[0].Length; i++)
				{
				    pre_keys[i] = keys[0][i];
                }
				
				onInputChange();
            }
		}
	}

    /// <summary>
    /// Flag indices across this class: 0 A, 1 B, 2 C, 3 X, 4 Y, 5 Z, 6 Start, 8 up, 9 down, 10
    /// left, 11 right.
    /// </summary>
    private void ClearInput(int playerIndex)
    {
		System.Array.Clear(keys[playerIndex], 0, keys[playerIndex].Length);
    }

    /// <summary>
    /// Two mutually exclusive paths. The touch device uses its own controls plus playerActions; any
    /// other device uses the controls named by the current ControllerConfig entry. Each path
    /// returns early unless TouchManager.ControlsEnabled matches it.
    /// </summary>
    private void UpdateActionButtons(int playerIndex, InputDevice inputDevice)
    {
        if (inputDevice == null)
        {
            return;
        }

		if (inputDevice == TouchManager.Device)
		{
			if (!TouchManager.ControlsEnabled)
			{
				return;
			}
			// map input by settings
		    playerActions.Device = inputDevice;
		    // A, B and C use IsPressed and stay set while held. Start (Menu) uses WasPressed, so
		    // it is set for a single frame per press.
		    if (inputDevice.Action1.IsPressed || playerActions.Skill.IsPressed)          // A button
		    {
		        mIsPlayerAction = true;
		        keys[playerIndex][0x00] = 1;
                PhoenixDebug.LogFormat("Control A tapped: inputDevice.Action1.IsPressed = {0} | playerActions.Skill.IsPressed = {1}", new object[] { inputDevice.Action1.IsPressed, playerActions.Skill.IsPressed });
            }
			if (inputDevice.Action2.IsPressed || playerActions.Hit.IsPressed)            // B button
			{
				mIsPlayerAction = true;
				keys[playerIndex][0x01] = 1;
				PhoenixDebug.Log("Control B tapped");
			}
			if (inputDevice.Action3.IsPressed || playerActions.Jump.IsPressed)           // C button
			{
				mIsPlayerAction = true;
				keys[playerIndex][0x02] = 1;
				PhoenixDebug.Log("Control C tapped");
			}
		    if (inputDevice.Action4.WasPressed || playerActions.Menu.WasPressed)         // Start button
		    {
                mIsPlayerAction = true;
		        keys[playerIndex][0x06] = 1;
                PhoenixDebug.Log("Control Start tapped");
            }
			// For X, Y and Z the touch controls count while held, but the bound actions count only
			// on the frame they are first pressed.
			if (inputDevice.LeftBumper.IsPressed || playerActions.X.WasPressed)          // X button
			{
				mIsPlayerAction = true;
				keys[playerIndex][0x03] = 1;
				PhoenixDebug.LogFormat("Control X tapped: inputDevice.LeftBumper.IsPressed = {0} | playerActions.X.IsPressed = {1}", new object[] {inputDevice.LeftBumper.IsPressed, playerActions.X.IsPressed});
            }
			if (inputDevice.RightBumper.IsPressed || playerActions.Y.WasPressed)          // Y button
			{
				mIsPlayerAction = true;
				keys[playerIndex][0x04] = 1;
                PhoenixDebug.Log("Control Y tapped");
            }
			if (inputDevice.LeftTrigger.IsPressed || playerActions.Z.WasPressed)          // Z button
			{
				mIsPlayerAction = true;
				keys[playerIndex][0x05] = 1;
				PhoenixDebug.Log("Control Z tapped");
			}
		}
		else
		{
			// Physical-device path, skipped while touch controls are on; Update turns them off
			// whenever a non-touch device is active.
			if (TouchManager.ControlsEnabled)
			{
				return;
			}
			
			
			// Which control counts as each button comes from ControllerConfig's current
			// controller, so changing that entry changes these checks.
			if (inputDevice.GetControl(ControllerConfig.Instance.CurrentController.A).IsPressed)
			{
				mIsPlayerAction = true;
				keys[playerIndex][0x00] = 1;
				PhoenixDebug.Log("#CT - Control A pressed - " + ControllerConfig.Instance.CurrentController.A + "=" + (int)ControllerConfig.Instance.CurrentController.A);
			}
			if (inputDevice.GetControl(ControllerConfig.Instance.CurrentController.B).IsPressed)
			{
				mIsPlayerAction = true;
				keys[playerIndex][0x01] = 1;
				PhoenixDebug.Log("#CT - Control B pressed - " + ControllerConfig.Instance.CurrentController.B + "=" + (int)ControllerConfig.Instance.CurrentController.B);
            }
			if (inputDevice.GetControl(ControllerConfig.Instance.CurrentController.C).IsPressed)
			{
				mIsPlayerAction = true;
				keys[playerIndex][0x02] = 1;
				PhoenixDebug.Log("#CT - Control C pressed - " + ControllerConfig.Instance.CurrentController.C + "=" + (int)ControllerConfig.Instance.CurrentController.C);
			}
		    // Command sets Start for one frame per press, and only while enableStartButton is true
		    // (see UpdateStartButton).
		    if (enableStartButton && inputDevice.GetControl(InputControlType.Command).WasPressed)
		    {
		        mIsPlayerAction = true;
		        keys[playerIndex][0x06] = 1;
		        PhoenixDebug.Log("#CT - Control Command pressed - " + InputControlType.Command + "=" + (int)InputControlType.Command);
		    }
			if (inputDevice.GetControl(ControllerConfig.Instance.CurrentController.X).IsPressed)
			{
				mIsPlayerAction = true;
				keys[playerIndex][0x03] = 1;
				PhoenixDebug.Log("#CT - Control X pressed - " + ControllerConfig.Instance.CurrentController.X + "=" + (int)ControllerConfig.Instance.CurrentController.X);
			}
			if (inputDevice.GetControl(ControllerConfig.Instance.CurrentController.Y).IsPressed)
			{
				mIsPlayerAction = true;
				keys[playerIndex][0x04] = 1;
				PhoenixDebug.Log("#CT - Control Y pressed - " + ControllerConfig.Instance.CurrentController.Y + "=" + (int)ControllerConfig.Instance.CurrentController.Y);
			}
			if (inputDevice.GetControl(ControllerConfig.Instance.CurrentController.Z).IsPressed)
			{
				mIsPlayerAction = true;
				keys[playerIndex][0x05] = 1;
				PhoenixDebug.Log("#CT - Control Z pressed - " + ControllerConfig.Instance.CurrentController.Z + "=" + (int)ControllerConfig.Instance.CurrentController.Z);
			}
		    
		    // Start tells a hold from a tap with a per-player timer. Holding for
		    // BACK_MENU_PRESS_THRESHOLD (0.66 s) opens settings and sets no flag. Releasing
		    // earlier sets Start on the release frame; for example, held 0.3 s then released sets
		    // flag 6 once and resets the timer.
		    if (inputDevice.GetControl(ControllerConfig.Instance.CurrentController.Start).IsPressed)
		    {
				// Once the timer reaches the threshold it stops growing, so settings open only
				// once per hold.
				if (mMenuPressTimes[playerIndex] < BACK_MENU_PRESS_THRESHOLD)
		        {
			        MyLogger.Log("Control", "Start hold " + ControllerConfig.Instance.CurrentController.Start + "=" + (int)ControllerConfig.Instance.CurrentController.Start);
			        mMenuPressTimes[playerIndex] += Time.deltaTime;
			        if (mMenuPressTimes[playerIndex] >= BACK_MENU_PRESS_THRESHOLD)
			        {
				        mIsPlayerAction = true;
				        if(mPlayGameScene != null)
				        {
					        mPlayGameScene.OnSettingButtonClick();
                        }
				        MyLogger.Log("Control", "Start exited with long time");
			        }
		        }
		    }
		    else
		    {
			    // After a long hold the timer is at or above the threshold, so release only resets
			    // it and sets no Start flag.
			    if (mMenuPressTimes[playerIndex] > 0 && mMenuPressTimes[playerIndex] < BACK_MENU_PRESS_THRESHOLD)
			    {
				    mIsPlayerAction = true;
				    keys[playerIndex][6] = 1;
				    MyLogger.Log("Control", "Start with short time");
			    }
			    mMenuPressTimes[playerIndex] = 0;
		    }
		}
    }

    /// <summary>
    /// Picks one direction source by priority: a pressed touch stick, then the device's Direction,
    /// then the playerActions Move axis. With none active it returns before the raw-handle pass for
    /// other unknown devices. Unknown devices flagged IsIos10 are scanned by raw handle first,
    /// whatever the source.
    /// </summary>
    private void UpdateDPad(int playerIndex, InputDevice inputDevice)
    {
        if (inputDevice == null)
        {
            return;
        }
        
        // HACK Ios 10
        if (inputDevice.IsUnknown && inputDevice.IsIos10)
        {
            var controls = inputDevice.Controls;
            foreach (var input in controls)
            {
                if (input == null || Utility.TargetIsAlias(input.Target))
                {
                    continue;
                }

                switch (input.Handle)
                {
                    case "Analog 0":
                        if (input.State) //input.State is true when the fire button is depressed
                        {
                            MyLogger.Log("Control", "Analog 0 " + input.Value);
                            if (input.Value < -0.2f)
                            {
                                keys[playerIndex][10] = 1;
                                mIsPlayerAction = true;
                            }
                            else if (input.Value > 0.2f)
                            {
                                keys[playerIndex][11] = 1;
                                mIsPlayerAction = true;
                            }
                        }
                        break;
                    case "Analog 1":
                        if (input.State) //input.State is true when the fire button is depressed
                        {
                            MyLogger.Log("Control", "Analog 1 " + input.Value);
                            if (input.Value < -0.33f)
                            {
                                keys[playerIndex][8] = 1;
                                mIsPlayerAction = true;
                            }
                            else if (input.Value > 0.33f)
                            {
                                keys[playerIndex][9] = 1;
                                mIsPlayerAction = true;
                            }
                        }
                        break;
                    case "Analog 4":
                        if (input.State) //input.State is true when the fire button is depressed
                        {
                            MyLogger.Log("Control", "Analog 4 " + input.Value);
                            if (input.Value > 0)
                            {
                                keys[playerIndex][8] = 1;
                                mIsPlayerAction = true;
                            }
                        }
                        break;
                    case "Analog 6":
                        if (input.State) //input.State is true when the fire button is depressed
                        {
                            MyLogger.Log("Control", "Analog 6 " + input.Value);
                            if (input.Value > 0)
                            {
                                keys[playerIndex][9] = 1;
                                mIsPlayerAction = true;
                            }
                        }
                        break;
                    case "Analog 5":
                        if (input.State) //input.State is true when the fire button is depressed
                        {
                            MyLogger.Log("Control", "Analog 5 " + input.Value);
                            if (input.Value > 0)
                            {
                                keys[playerIndex][11] = 1;
                                mIsPlayerAction = true;
                            }
                        }
                        break;
                    case "Analog 7":
                        if (input.State) //input.State is true when the fire button is depressed
                        {
                            MyLogger.Log("Control", "Analog 7 " + input.Value);
                            if (input.Value > 0)
                            {
                                keys[playerIndex][10] = 1;
                                mIsPlayerAction = true;
                            }
                        }
                        break;
                }

            }
        }

        float dpadX = 0, dpadY = 0;
        // Also assigned here because UpdateActionButtons assigns it only for the touch device, and
        // Move below reads through it.
        playerActions.Device = inputDevice;
        if (TouchManager.StickControl != null && TouchManager.StickControl.IsPressed)
        {
            MyLogger.Log("Control", "Dpad - touch");
            dpadX = TouchManager.StickControl.Direction.x;
            dpadY = TouchManager.StickControl.Direction.y;
        }
        else if (inputDevice.Direction.X != 0 || inputDevice.Direction.Y != 0)
        {
            MyLogger.Log("Control", "Dpad - device");
            dpadX = inputDevice.Direction.X;
            dpadY = inputDevice.Direction.Y;
            // The Y inversion applies only to device input, not to the touch stick or Move.
            if (ControllerConfig.Instance.CurrentController.IsReverseY)
            {
                dpadY *= -1;
            }
        }
        else if (playerActions.Move.X != 0 || playerActions.Move.Y != 0)
        {
            MyLogger.Log("Control", "Dpad - keyboard");
            dpadX = playerActions.Move.X;
            dpadY = playerActions.Move.Y;
        }
        else
        {
            return;
        }

        // The horizontal dead zone widens from 0.15 to 0.3 once |dpadY| exceeds 0.2, so a diagonal
        // must lean further sideways to count. (0.25, 0.5) gives up only, while (0.25, 0.1) gives
        // right and no vertical.
        float dpadThreshold = 0.15f;
        float upDownThreshold = 0.2f;
        if (Mathf.Abs(dpadY) > 0.2f)
        {
            dpadThreshold = 0.3f;
        }

        if (dpadX < -dpadThreshold)
        {
            mIsPlayerAction = true;
            keys[playerIndex][10] = 1;
            MyLogger.Log("Control", "Left pressed");
        }
        else if (dpadX > dpadThreshold)
        {
            mIsPlayerAction = true;
            keys[playerIndex][11] = 1;
            MyLogger.Log("Control", "Right pressed");
        }

        // Vertical uses a fixed 0.2 threshold, with positive meaning up (flag 8).
        if (dpadY > upDownThreshold)
        {
            mIsPlayerAction = true;
            keys[playerIndex][8] = 1;
            MyLogger.Log("Control", "Up pressed ");
        }
        else if (dpadY < -upDownThreshold)
        {
            mIsPlayerAction = true;
            keys[playerIndex][9] = 1;
            MyLogger.Log("Control", "Down pressed");
        }


        // HACK OUYA and PS4
        if (inputDevice.IsUnknown && !inputDevice.IsIos10)
        {
            var controls = inputDevice.Controls;
            foreach (var input in controls)
            {
                if (input == null || Utility.TargetIsAlias(input.Target))
                {
                    continue;
                }

                switch(input.Handle)
                {
                    case "Analog 0":
                        if (input.State) //input.State is true when the fire button is depressed
                        {
                            MyLogger.Log("Control", "Analog 0 " + input.Value);
                            if (input.Value < -0.2f)
                            {
                                keys[playerIndex][10] = 1;
                                mIsPlayerAction = true;
                            }
                            else if (input.Value > 0.2f)
                            {
                                keys[playerIndex][11] = 1;
                                mIsPlayerAction = true;
                            }
                        }
                        break;
                    case "Analog 1":
                        if (input.State) //input.State is true when the fire button is depressed
                        {
                            MyLogger.Log("Control", "Analog 1 " + input.Value);
                            if (input.Value < -0.33f)
                            {
                                keys[playerIndex][9] = 1;
                                mIsPlayerAction = true;
                            }
                            else if (input.Value > 0.33f)
                            {
                                keys[playerIndex][8] = 1;
                                mIsPlayerAction = true;
                            }
                        }
                        break;
                }
                
            }
        }

    }
    
    

    /// <summary>
    /// Writes flags directly instead of only setting them, and rotates the stick: right→up (8),
    /// left→down (9), up→left (10), down→right (11), each past 0.5. Action2 tells a hold from a tap
    /// with HIT_PRESS_THRESHOLD (0.33 s): a hold that long sets A and Z once, an earlier release
    /// sets B and Y for that frame.
    /// </summary>
    private void UpdateAppleTVRemote(int playerIndex, InputDevice inputDevice)
    {
        if (inputDevice.GetControl(InputControlType.LeftStickRight).Value > 0.5f)
        {
            mIsPlayerAction = true;
            keys[playerIndex][0x08] = 1;
            MyLogger.Log("Control", "Up pressed");
        }
        else
        {
            keys[playerIndex][0x08] = 0;
        }

        if (inputDevice.GetControl(InputControlType.LeftStickLeft).Value > 0.5f)
        {
            mIsPlayerAction = true;
            keys[playerIndex][0x09] = 1;
            MyLogger.Log("Control", "Down pressed");
        }
        else
        {
            keys[playerIndex][0x09] = 0;
        }

        if (inputDevice.GetControl(InputControlType.LeftStickUp).Value > 0.5f)
        {
            mIsPlayerAction = true;
            keys[playerIndex][0x0A] = 1;
            MyLogger.Log("Control", "Left pressed");
        }
        else
        {
            keys[playerIndex][0x0A] = 0;
        }

        if (inputDevice.GetControl(InputControlType.LeftStickDown).Value > 0.5f)
        {
            mIsPlayerAction = true;
            keys[playerIndex][0x0B] = 1;
            MyLogger.Log("Control", "Right pressed");
        }
        else
        {
            keys[playerIndex][0x0B] = 0;
        }

        // A, B, C, Y and Z are zeroed here so the hold/tap logic below decides them fresh each
        // call; X is left as it was.
        keys[playerIndex][0x00] = 0; // A
        keys[playerIndex][0x01] = 0; // B
        keys[playerIndex][0x02] = 0; // C
        keys[playerIndex][0x04] = 0; // Y
        keys[playerIndex][0x05] = 0; // Z
        // Hit
        if (inputDevice.GetControl(InputControlType.Action2).IsPressed)
        {
            if (mHitPressTimeTV < HIT_PRESS_THRESHOLD)
            {
                mHitPressTimeTV += Time.deltaTime;
                if (mHitPressTimeTV >= HIT_PRESS_THRESHOLD)
                {
                    mIsPlayerAction = true;
                    keys[playerIndex][0x00] = 1;
                    keys[playerIndex][0x05] = 1;
                    MyLogger.Log("Control", "A pressed");
                }
            }
       }
       else
       {
            if (mHitPressTimeTV > 0 && mHitPressTimeTV < HIT_PRESS_THRESHOLD)
            {
                mIsPlayerAction = true;
                keys[playerIndex][0x01] = 1;
                keys[playerIndex][0x04] = 1;
                MyLogger.Log("Control", "B pressed");
            }
            mHitPressTimeTV = 0;
       }
        
        //JUMP
        if (inputDevice.GetControl(InputControlType.Action3).IsPressed)
        {
   	        mIsPlayerAction = true;
            keys[playerIndex][0x02] = 1;
            MyLogger.Log("Control", "C pressed");
        }
          
        // start
        if (inputDevice.GetControl(InputControlType.Command).IsPressed)
        {
            if (mMenuPressTimeTV < BACK_MENU_PRESS_THRESHOLD)
            {
                mMenuPressTimeTV += Time.deltaTime;
                if (mMenuPressTimeTV >= BACK_MENU_PRESS_THRESHOLD)
                {
                    mIsPlayerAction = true;
                    if(mPlayGameScene != null)
                    {
                        mPlayGameScene.OnSettingButtonClick();
                    }
                    MyLogger.Log("Control", "MainMenu pressed");
                }
            }
        }
        else
        {
            if (mMenuPressTimeTV > 0 && mMenuPressTimeTV < BACK_MENU_PRESS_THRESHOLD)
            {
                mIsPlayerAction = true;
                keys[playerIndex][0x06] = 1;
                MyLogger.Log("Control", "Start pressed");
            }
            mMenuPressTimeTV = 0;
        }
		
        // Public one-shot flag: when true it sets Start for this call and resets itself; otherwise
        // flag 6 is written 0.
        if (isMenuWasPressed)
        {
            isMenuWasPressed = false;
	        mIsPlayerAction = true;
	        keys[playerIndex][0x06] = 1;
	        MyLogger.Log("Control", "Start pressed");
        }
	    else
	    {
		    keys[playerIndex][0x06] = 0;
	    }
    }

    /// <summary>
    /// Records whether Command may produce Start in the physical-device path. The on-screen start
    /// button is shown or hidden only when the d-pad stick is active and enabled and both
    /// references are assigned.
    /// </summary>
    public void UpdateStartButton(bool show)
    {
        enableStartButton = show;
        if (dpadButton != null && dpadButton.isActiveAndEnabled && startButton != null)
        {
            startButton.gameObject.SetActive(show);
        }
    }

    public static bool isMultiplayer = true;

    public bool isMenuWasPressed;
	public bool isMenuWasDoubleClicked;
	private float lastMenuPressedTime;
	private float currentInputUpdateTime;
    public TouchStickControl dpadButton;
    public TouchButtonControl startButton;
    public const float BACK_MENU_DOUBLE_CLICK_THRESHOLD = 0.33f;
	/// <summary>
	/// Both menu thresholds are in seconds and are compared against running sums of Time.deltaTime.
	/// </summary>
	public const float BACK_MENU_PRESS_THRESHOLD          = 0.66f;
	private float mMenuPressTimeTV;
	private float mMenuDoubleClickTimeTV;
	
	/// <summary>
	/// Seconds Action2 must be held in UpdateAppleTVRemote to count as a hold rather than a tap.
	/// </summary>
	public const float HIT_PRESS_THRESHOLD = 0.33f;
	private float mHitPressTimeTV;
	
	private bool mIsPlayerAction;
	
	private System.Action<int, InputDevice> mActionMappingControllerInput;
	
	public static bool isAlteredBeast;
	/// <summary>
	/// Set in Awake; the most recently awakened controller wins.
	/// </summary>
	public static GameInputController Instance;
	
	[Inject]
	AnalyticsManager mAnalyticsManager;
	
	private OnInputChange onInputChange;
	
    /// <summary>
    /// Copy of row 0 as last reported to onInputChange; compared and refreshed in Update.
    /// </summary>
    private byte[] pre_keys;
    /// <summary>
    /// One row per player, each allocated as 12 bytes in OnEnable; a byte is 1 when its button or
    /// direction is active this frame.
    /// </summary>
    private byte[][] keys = new byte[2][];
    private GenesisPlayerActions playerActions;

	private bool autoConnectNewDevice = true;
	/// <summary>
	/// Starts true, so Command can produce Start until UpdateStartButton(false) is called.
	/// </summary>
	private bool enableStartButton = true;

	/// <summary>
	/// Per-player Start hold time in seconds, indexed like keys and reset to 0 on release.
	/// </summary>
	private readonly float[] mMenuPressTimes = new float[2];

	private PlayGameScene mPlayGameScene;

	private Dictionary<InputControlType, IODevice.BUTTON> _mapAction;
	private Dictionary<IODevice.BUTTON, string> _mapKeyName;

	private InputDevice player1;
	private InputDevice player2;

}
