using UnityEngine;

namespace MyClasses
{
    /// <summary>
    /// Base of panels and popups: a prefab name, its loaded root object and the steps the manager
    /// runs on it (init, enter, visible, exit, invisible, destroy). Each new one registers itself
    /// with MyUGUIManager so it can be shown by ID.
    /// </summary>
    public abstract class MyUGUIBase
    {
        //--------------------------------------------------------------------------------
        // Variables
        //--------------------------------------------------------------------------------
        private string mPrefabName;
        private GameObject mRoot;
        private bool mIsLoaded;

        //--------------------------------------------------------------------------------
        // Constructors
        //--------------------------------------------------------------------------------
        public MyUGUIBase(string prefabName)
        {
            mPrefabName = prefabName;
            MyUGUIManager.Register(this);
        }

        //--------------------------------------------------------------------------------
        // Interfaces
        //--------------------------------------------------------------------------------
        public string PrefabName
        {
            get { return mPrefabName; }
        }
        public GameObject Root
        {
            get { return mRoot; }
            set { mRoot = value; }
        }
        public bool IsLoaded
        {
            get { return mIsLoaded; }
            set { mIsLoaded = value; }
        }

        /// <summary>
        /// Builds Root; subclasses load their prefab here.
        /// </summary>
        public virtual void OnUGUIInit()
        {
        }
        /// <summary>
        /// Shows Root.
        /// </summary>
        public virtual void OnUGUIEnter()
        {
            if (mRoot != null)
                mRoot.SetActive(true);
        }
        /// <summary>
        /// True once the object is fully shown; with no show animation, at once.
        /// </summary>
        public virtual bool OnUGUIVisible()
        {
            return true;
        }
        public virtual void OnUGUIExit()
        {
        }
        /// <summary>
        /// Hides Root; true once the object is fully hidden.
        /// </summary>
        public virtual bool OnUGUIInvisible()
        {
            if (mRoot != null)
                mRoot.SetActive(false);
            return true;
        }
        /// <summary>
        /// Destroys Root.
        /// </summary>
        public virtual void OnDestroy()
        {
            if (mRoot != null)
                Object.Destroy(mRoot);
            mRoot = null;
        }
    }
}
