/*
 * A popup dialog that shows a text message and a single button whose label and click action the
 * caller supplies. OnUGUIInit finds the "Content" text and the "Button" under Root, so it must run
 * before SetContent or SetButton. OnUGUIEnter attaches the click handler and OnUGUIExit removes
 * it. A click runs the stored action, if there is one, and then hides the popup.
 */
using UnityEngine;
using UnityEngine.UI;
using MyClasses;

namespace MyClasses
{
    public class MyUGUIDialogWith1Button : MyUGUIPopup
    {
        //--------------------------------------------------------------------------------
        // Variables
        //--------------------------------------------------------------------------------
        private Text mContent;
        private Button mButton;
        /// <summary>
        /// Set by SetButton and may be null, in which case a click only hides the dialog.
        /// </summary>
        private System.Action mAction;

        //--------------------------------------------------------------------------------
        // Constructors
        //--------------------------------------------------------------------------------
        public MyUGUIDialogWith1Button(MyUGUIManager.EPopupID id, string prefabName) : base(id, prefabName)
        {
        }

        //--------------------------------------------------------------------------------
        // Init & exit
        //--------------------------------------------------------------------------------
        public override void OnUGUIInit()
        {
            base.OnUGUIInit();            
            mContent = MyUtilities.FindObject(Root, "Content").GetComponent<Text>();
            mButton = MyUtilities.FindObject(Root, "Button").GetComponent<Button>();
        }
        public override void OnUGUIEnter()
        {
            base.OnUGUIEnter();
            // The listener is added on every enter and removed only on exit, so enter and exit
            // must alternate or one click would run the handler several times.
            mButton.onClick.AddListener(delegate() { _OnClickButton(); });
        }
        public override void OnUGUIUpdate(float deltaTime)
        {
            base.OnUGUIUpdate(deltaTime);
        }
        public override void OnUGUIExit()
        {
            base.OnUGUIExit();
            // RemoveAllListeners also drops any listener that other code attached to this button.
            mButton.onClick.RemoveAllListeners();
        }
        public override bool OnUGUIInvisible()
        {
            return base.OnUGUIInvisible();
        }

        /// <summary>
        /// The action runs before Hide, so it sees the dialog still shown. If the action opens
        /// another popup, that happens before this one hides.
        /// </summary>
        private void _OnClickButton()
        {
            if (mAction != null)
                mAction();

            Hide();
        }

        //--------------------------------------------------------------------------------
        // Interfaces
        //--------------------------------------------------------------------------------
        public void SetContent(string content)
        {
            mContent.text = content;
        }
        public void SetButton(string button, System.Action action)
        {
            // Expects the label Text on the button's first child. GetChild(0) throws if the button
            // has no children.
            mButton.transform.GetChild(0).gameObject.GetComponent<Text>().text = button;
            mAction = action;
        }
    }
}
