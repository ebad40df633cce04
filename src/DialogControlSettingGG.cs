/*
 * Remaps physical controller inputs for the account's controller config. While the dialog is
 * enabled, GameInputController runs in mapping mode with UpdateControl as its callback.
 * OnClickButton chooses which logical button to change, and the next valid press from any device
 * is assigned to it. Disabling the dialog leaves mapping mode and saves through AccountManager
 * only when something changed. Update arms mapping mode again once the account is authenticated.
 */
using UnityEngine;
using UnityEngine.UI;

public class DialogControlSettingGG : BaseGameDialog
{
    public GameInputController mInputController;
    public AccountManager mAccountManager;
	public DialogButtonCustomizeGG prefabCtlCustomizeGG;

    Text mMessage;

    /// <summary>
    /// Makes Update do its post-login setup only once per enable.
    /// </summary>
    private bool mIsCheckLogin = false;
    private bool mIsButtonChanged = false;
    /// <summary>
    /// Null means no button is selected, and UpdateControl then ignores every press.
    /// </summary>
    private string mCurrentButton = null;

    void Awake()
    {
		mMessage = MyClasses.MyUtilities.FindObject(gameObject, "Message_2").GetComponent<Text>();
        mAccountManager = AccountManager.Instance;
        mInputController = GameInputController.Instance;
		
    }

    /// <summary>
    /// Each enable clears the selection and the change flag, so a save on disable reflects only
    /// this session.
    /// </summary>
    void OnEnable()
    {
        mInputController.enabled = true;
        mInputController.SetMappingMode(UpdateControl);
        mMessage.text = "Tap button A/B/C to set input";
        mIsButtonChanged = false;
		
        mIsCheckLogin = false;
        mCurrentButton = null;
    }

    void OnDisable()
    {
        mInputController.enabled = false;
        mInputController.SetMappingMode(null);
        if (mIsButtonChanged)
        {
            mAccountManager.SaveControllerConfig();
        }
    }

    void Update()
    {
        if (!mIsCheckLogin && mAccountManager.IsAuthenticated)
        {
            mIsCheckLogin = true;
            mInputController.enabled = true;
            mInputController.SetMappingMode(UpdateControl);
            mMessage.text = "Tap button A/B/C to set input";
        }
    }

    /// <summary>
    /// Scans every InputControlType in enum order and acts on the controls with WasPressed set this
    /// frame.
    /// </summary>
    void UpdateControl(int playerIndex, InControl.InputDevice inputDevice)
    {
        if (mCurrentButton == null)
            return;

        foreach (InControl.InputControlType input in System.Enum.GetValues(typeof(InControl.InputControlType)))
        {
            if (inputDevice.GetControl(input).WasPressed)
            {
                // The config's current controller is switched to the pressing device by name when
                // the names differ.
                if (inputDevice.Name != ControllerConfig.Instance.CurrentController.Name)
                {
                    ControllerConfig.Instance.SetController(inputDevice.Name);
                }

                Debug.LogError("[Control] press " + input + "(" + (int) input + ")");
				// Controls whose names contain "Stick" or "DPad" are refused. The selection stays
				// and the scan goes on, so a valid control pressed in the same frame can still be
				// assigned.
				if(input.ToString().Contains("Stick") || input.ToString().Contains("DPad"))
				{
					mMessage.text = "<color=#00FF00FF>" + input + "</color> <color=#AA0000FF>is invalid input! Please choose another key!</color>";
				}
				else {
					// The message shows the old binding before the assignment replaces it, then
					// the new one.
					mMessage.text = "Change input from <color=#00FF00FF>";
					if (mCurrentButton == "A")
					{
						mMessage.text += mAccountManager.ControllerConfigManager.CurrentController.A;
						mAccountManager.ControllerConfigManager.CurrentController.A = input;
					}
					else if (mCurrentButton == "B")
					{
						mMessage.text += mAccountManager.ControllerConfigManager.CurrentController.B;
						mAccountManager.ControllerConfigManager.CurrentController.B = input;
					}
					else if (mCurrentButton == "C")
					{
						mMessage.text += mAccountManager.ControllerConfigManager.CurrentController.C;
						mAccountManager.ControllerConfigManager.CurrentController.C = input;
					}
					else if (mCurrentButton == "Start")
					{
						mMessage.text += mAccountManager.ControllerConfigManager.CurrentController.Start;
						mAccountManager.ControllerConfigManager.CurrentController.Start = input;
					}
					else if (mCurrentButton == "X")
					{
						mMessage.text += mAccountManager.ControllerConfigManager.CurrentController.X;
						mAccountManager.ControllerConfigManager.CurrentController.X = input;
					}
					else if (mCurrentButton == "Y")
					{
						mMessage.text += mAccountManager.ControllerConfigManager.CurrentController.Y;
						mAccountManager.ControllerConfigManager.CurrentController.Y = input;
					}
					else if (mCurrentButton == "Z")
					{
						mMessage.text += mAccountManager.ControllerConfigManager.CurrentController.Z;
						mAccountManager.ControllerConfigManager.CurrentController.Z = input;
					}

					mMessage.text += "</color> to <color=#00FF00FF>" + input + "</color>";
					mIsButtonChanged = true;
					// Clearing the selected button after one assignment stops later presses from
					// overwriting it; the scan ends here so they do not overwrite the message either.
					mCurrentButton = null;
					break;
				}
                
            }
        }
    }

    public void OnClickDPad()
    {
		gameManager.DIALOG_OPENER.OpenDialog (prefabCtlCustomizeGG);
    }

    /// <summary>
    /// Only "A", "B", "C" and "Start" are accepted, with case counting; any other string clears the
    /// selection and leaves the message as it was.
    /// </summary>
    public void OnClickButton(string button)
    {
        mCurrentButton = button;
        string newMessage = "You clicked on <color=#00FF00FF>" + button + "</color>. Current input is <color=#00FF00FF>";
        if (button == "A")
        {
            newMessage += mAccountManager.ControllerConfigManager.CurrentController.A;
        }
        else if (button == "B")
        {
            newMessage += mAccountManager.ControllerConfigManager.CurrentController.B;
        }
        else if (button == "C")
        {
            newMessage += mAccountManager.ControllerConfigManager.CurrentController.C;
        }
        else if (button == "Start")
        {
            newMessage += mAccountManager.ControllerConfigManager.CurrentController.Start;
        }
        else
        {
            mCurrentButton = null;
            return;
        }

        newMessage += "</color>.\nPress a key on your device to change input.";

        mMessage.text = newMessage;
    }
}
