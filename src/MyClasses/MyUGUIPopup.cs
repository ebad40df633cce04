/*
 * Tracks whether a popup is up, so that MyUGUIManager.Update ticks it only while it shows.
 * OnUGUIEnter sets the flag and OnUGUIExit clears it, and Hide runs exit before the base hide.
 * Init builds Root once from the prefab, left inactive for the base enter to activate.
 */
using UnityEngine;

namespace MyClasses
{
    /// <summary>
    /// Base of popups: the prefab Resources/Prefabs/UGUI/Popups/PrefabName, loaded under the
    /// on-top canvas, shown by MyUGUIManager.ShowPopup(ID) and closed by Hide.
    /// </summary>
    public abstract class MyUGUIPopup : MyUGUIBase
    {
        //--------------------------------------------------------------------------------
        // Variables
        //--------------------------------------------------------------------------------
        private MyUGUIManager.EPopupID mID;
        private bool mIsShowing;

        //--------------------------------------------------------------------------------
        // Constructors
        //--------------------------------------------------------------------------------
        public MyUGUIPopup(MyUGUIManager.EPopupID id, string prefabName)
            : base(prefabName)
        {
            mID = id;
        }

        //--------------------------------------------------------------------------------
        // Interfaces
        //--------------------------------------------------------------------------------
        public MyUGUIManager.EPopupID ID
        {
            get { return mID; }
        }
        public bool IsShowing
        {
            get { return mIsShowing; }
        }

        public override void OnUGUIInit()
        {
            base.OnUGUIInit();
            GameObject root = Object.Instantiate(Resources.Load("Prefabs/UGUI/Popups/" + PrefabName)) as GameObject;
            root.name = PrefabName;
            // false keeps the prefab's local layout rather than its world position, so it fits the
            // on-top canvas.
            root.transform.SetParent(MyUGUIManager.Instance.CanvasOnTop.transform, false);
            // Starts inactive so nothing appears until ShowPopup runs OnUGUIEnter, which activates
            // Root.
            root.SetActive(false);
            Root = root;
        }
        public override void OnUGUIEnter()
        {
            base.OnUGUIEnter();
            mIsShowing = true;
        }
        /// <summary>
        /// Called each frame by MyUGUIManager.Update with Time.deltaTime, only while IsShowing is
        /// true; empty here for subclasses.
        /// </summary>
        public virtual void OnUGUIUpdate(float deltaTime)
        {
        }
        public override void OnUGUIExit()
        {
            base.OnUGUIExit();
            mIsShowing = false;
        }

        /// <summary>
        /// Closes the popup: exit, then hide.
        /// </summary>
        public void Hide()
        {
            // Exit first clears IsShowing, so the manager stops updating the popup before Root is
            // deactivated.
            OnUGUIExit();
            OnUGUIInvisible();
        }
    }
}
