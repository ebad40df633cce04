/*
 * A popup that shows only a text message and has no action buttons. It closes when the "Dim"
 * overlay, which must carry a Button component, is clicked. OnUGUIInit finds both objects under
 * Root, OnUGUIEnter wires the dim click, and OnUGUIExit clears it.
 */
using UnityEngine;
using UnityEngine.UI;
using MyClasses;

namespace MyClasses
{
    public class MyUGUIDialogWithoutButtons : MyUGUIPopup
    {
        //--------------------------------------------------------------------------------
        // Variables
        //--------------------------------------------------------------------------------
        private Text mContent;
        /// <summary>
        /// The dim overlay doubles as the only way to close the dialog, so the prefab needs a
        /// Button on "Dim". Without one, GetComponent returns null and OnUGUIEnter fails.
        /// </summary>
        private Button mDim;

        //--------------------------------------------------------------------------------
        // Constructors
        //--------------------------------------------------------------------------------
        public MyUGUIDialogWithoutButtons(MyUGUIManager.EPopupID id, string prefabName) : base(id, prefabName)
        {
        }

        //--------------------------------------------------------------------------------
        // Init & exit
        //--------------------------------------------------------------------------------
        public override void OnUGUIInit()
        {
            base.OnUGUIInit();
            mContent = MyUtilities.FindObject(Root, "Content").GetComponent<Text>();
            mDim = MyUtilities.FindObject(Root, "Dim").GetComponent<Button>();
        }
        public override void OnUGUIEnter()
        {
            base.OnUGUIEnter();
            // Added on each enter and removed on exit, so enter and exit must be paired.
            mDim.onClick.AddListener(delegate() { _OnClickDim(); });
        }
        public override void OnUGUIUpdate(float deltaTime)
        {
            base.OnUGUIUpdate(deltaTime);
        }
        public override void OnUGUIExit()
        {
            base.OnUGUIExit();
            // Removes every listener on the dim button, not just the one added above.
            mDim.onClick.RemoveAllListeners();
        }
        public override bool OnUGUIInvisible() 
        {
            return base.OnUGUIInvisible();
        }

        /// <summary>
        /// No callback is offered, so callers cannot tell whether the dialog closed this way.
        /// </summary>
        private void _OnClickDim()
        {
            Hide();
        }

        //--------------------------------------------------------------------------------
        // Interfaces
        //--------------------------------------------------------------------------------
        public void SetContent(string content)
        {
            mContent.text = content;
        }
    }
}
