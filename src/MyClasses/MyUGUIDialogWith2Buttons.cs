/*
 * A popup dialog that shows a text message and two buttons, left and right, each with its own
 * label and callback. OnUGUIInit finds "Content", "ButtonLeft" and "ButtonRight" under Root, so it
 * must run before the setters. OnUGUIEnter wires both clicks and OnUGUIExit clears them. Either
 * button runs its own callback, if one is set, and then hides the dialog, so exactly one callback
 * runs per showing.
 */
using UnityEngine;
using UnityEngine.UI;
using MyClasses;

namespace MyClasses
{
    public class MyUGUIDialogWith2Buttons : MyUGUIPopup
    {
        //--------------------------------------------------------------------------------
        // Variables
        //--------------------------------------------------------------------------------
        private Text mContent;
        private Button mButtonLeft;
        private Button mButtonRight;
        /// <summary>
        /// The two callbacks are independent. Setting only one leaves the other button working as a
        /// plain close button.
        /// </summary>
        private System.Action mActionLeft;
        private System.Action mActionRight;

        //--------------------------------------------------------------------------------
        // Constructors
        //--------------------------------------------------------------------------------
        public MyUGUIDialogWith2Buttons(MyUGUIManager.EPopupID id, string prefabName) : base(id, prefabName)
        {
        }

        //--------------------------------------------------------------------------------
        // Init & exit
        //--------------------------------------------------------------------------------
        public override void OnUGUIInit()
        {
            base.OnUGUIInit();            
            mContent = MyUtilities.FindObject(Root, "Content").GetComponent<Text>();
            mButtonLeft = MyUtilities.FindObject(Root, "ButtonLeft").GetComponent<Button>();
            mButtonRight = MyUtilities.FindObject(Root, "ButtonRight").GetComponent<Button>();
        }
        public override void OnUGUIEnter()
        {
            base.OnUGUIEnter();
            // Both listeners are added on every enter and cleared on exit. Entering twice without
            // an exit would make each click run its handler twice.
            mButtonLeft.onClick.AddListener(delegate() { _OnClickLeft(); });
            mButtonRight.onClick.AddListener(delegate() { _OnClickRight(); });
        }
        public override void OnUGUIUpdate(float deltaTime)
        {
            base.OnUGUIUpdate(deltaTime);
        }
        public override void OnUGUIExit()
        {
            base.OnUGUIExit();
            // Clears every listener on both buttons, including any that other code added.
            mButtonLeft.onClick.RemoveAllListeners();
            mButtonRight.onClick.RemoveAllListeners();
        }
        public override bool OnUGUIInvisible()
        {
            return base.OnUGUIInvisible();
        }

        /// <summary>
        /// The callback runs before Hide. A callback that throws skips the Hide, and the dialog
        /// stays open.
        /// </summary>
        private void _OnClickLeft()
        {
            if (mActionLeft != null)
                mActionLeft();

            Hide();
        }
        private void _OnClickRight()
        {
            if (mActionRight != null)
                mActionRight();

            Hide();
        }

        //--------------------------------------------------------------------------------
        // Interfaces
        //--------------------------------------------------------------------------------
        public void SetContent(string content)
        {
            mContent.text = content;
        }
        public void SetButtonLeft(string button, System.Action callback)
        {
            // The label must be a Text on the button's first child, as in the one-button dialog. A
            // missing child throws.
            mButtonLeft.transform.GetChild(0).gameObject.GetComponent<Text>().text = button;
            mActionLeft = callback;
        }
        public void SetButtonRight(string button, System.Action callback)
        {
            // Works the same as SetButtonLeft. Calling either setter again replaces the earlier
            // label and callback.
            mButtonRight.transform.GetChild(0).gameObject.GetComponent<Text>().text = button;
            mActionRight = callback;
        }
    }
}
