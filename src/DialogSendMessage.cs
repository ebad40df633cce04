/*
 * Keeps the send button greyed and disabled until the email field holds an "@" and the message
 * field is non-empty; each field-change handler recomputes its flag and then calls RefreshStatus.
 * Send and Close both just close the dialog with "true".
 */
using UnityEngine;
using UnityEngine.UI;

public class DialogSendMessage : BaseGameDialog {
    public Toggle tgDORBETORUpdates;
    public Button btnSend;
    public InputField inputEmail;
    public InputField inputMessage;

    private Image btnSendImg;
    private bool isEmailValid = false;
    private bool isMessageValid = false;

    #region Mono methods
    public override void OnOpen(string data) {
        base.OnOpen(data);
    }
    // Use this for initialization
    void Start() {
        // RefreshStatus does nothing until btnSendImg is assigned here, so the button is first set
        // up at Start.
        btnSendImg = btnSend.GetComponent<Image>();
        isEmailValid = false;
        isMessageValid = false;
        RefreshStatus();
    }
    #endregion

    void RefreshStatus() {
        if (btnSendImg != null) {
            if (isEmailValid && isMessageValid) {
                // A null material restores the image's default rendering, and the grayscale
                // material marks the button disabled.
                btnSendImg.material = null;
                btnSend.interactable = true;
            } else {
                btnSendImg.material = MyClasses.MyAssetManager.Get2DGrayScale();
                btnSend.interactable = false;
            }
        }
    }

    public void OnBtnSendClicked() {
        OnCloseClicked("true");
    }

    public void OnBtnCloseClicked() {
        OnCloseClicked("true");
    }

    /// <summary>
    /// The check reads inputEmail.text rather than the value argument; any non-empty text with an
    /// "@" passes, e.g. "a@".
    /// </summary>
    public void OnEmailFieldChange(string value) {
        if (inputEmail != null) {
            if (inputEmail.text.Equals(string.Empty) || inputEmail.text.Equals(string.Empty) || !inputEmail.text.Contains("@")) {
                isEmailValid = false;
            } else {
                isEmailValid = true;
            }
            RefreshStatus();
        }
    }

    public void OnMessageFieldChange(string value) {
        if (inputMessage != null) {
            // Any non-empty text counts as valid, including text of only spaces.
            if (inputMessage.text.Equals(string.Empty) || inputMessage.text.Equals(string.Empty)) {
                isMessageValid = false;
            } else {
                isMessageValid = true;
            }
            RefreshStatus();
        }

    }
}
