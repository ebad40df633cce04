/*
 * Controls the waiting indicator, which is a root object with a "Dim" image and a "Types"
 * container holding one child per EWaitingPopupID name. Root must be assigned before any call does
 * anything; every method returns quietly while it is null. FakeStructure builds that hierarchy in
 * code. Show turns on the child that matches the requested ID and then activates the root, and
 * Hide deactivates the root.
 */
using UnityEngine;
using UnityEngine.UI;

namespace MyClasses
{
    public class MyUGUIWaitingPopup
    {
        //--------------------------------------------------------------------------------
        // Variables
        //--------------------------------------------------------------------------------
        private GameObject mRoot;

        //--------------------------------------------------------------------------------
        // Constructors
        //--------------------------------------------------------------------------------
        public MyUGUIWaitingPopup()
        {
        }

        //--------------------------------------------------------------------------------
        // Interfaces
        //--------------------------------------------------------------------------------
        public GameObject Root
        {
            get { return mRoot; }
            set { mRoot = value; }
        }
        /// <summary>
        /// Builds the layout Show expects. For an enum with members A and B, it creates Types/A and
        /// Types/B, both inactive, next to a Dim image. Calling it twice adds a second set.
        /// </summary>
        public void FakeStructure()
        {
            if (mRoot != null)
            {
                // Dim
                GameObject dim = new GameObject("Dim");
                dim.transform.SetParent(mRoot.transform, false);
                dim.AddComponent<Image>();
                // Types
                GameObject types = new GameObject("Types");
                types.transform.SetParent(mRoot.transform, false);
                // The count comes from GetNames and each child name from GetValues at the same
                // index, so every enum member gets one child.
                int count = System.Enum.GetNames(typeof(MyUGUIManager.EWaitingPopupID)).Length;
                for (int i = 0; i < count; ++i)
                {
                    GameObject gameObject = new GameObject(System.Enum.GetValues(typeof(MyUGUIManager.EWaitingPopupID)).GetValue(i).ToString());
                    gameObject.transform.SetParent(types.transform, false);
                    gameObject.SetActive(false);
                }
            }
        }
        public void Show(MyUGUIManager.EWaitingPopupID popupID)
        {
            if (mRoot != null)
            {
                // Only direct children of Root are searched. Without "Types", the root is still
                // shown with no variant selected.
                GameObject types = MyUtilities.FindChildObject(mRoot, "Types");
                if (types != null)
                {
                    int childCount = types.transform.childCount;
                    GameObject target = null;
                    for (int i = 0; i < childCount; ++i)
                    {
                        target = types.transform.GetChild(i).gameObject;
                        // Matching compares child names with the enum's ToString text exactly. For
                        // the ID Circle, only a child named "Circle" stays on and all others turn
                        // off; if none match, every variant is off.
                        target.SetActive(target.name.Equals(popupID.ToString()));
                    }
                }
                // The root is activated after the variant is chosen, so the previous variant never
                // shows when the popup reappears.
                mRoot.SetActive(true);
            }
        }
        /// <summary>
        /// Only the root is deactivated. The last chosen variant stays active until the next Show
        /// changes it.
        /// </summary>
        public void Hide()
        {
            if (mRoot != null)
            {
                mRoot.SetActive(false);
            }
        }
    }
}
