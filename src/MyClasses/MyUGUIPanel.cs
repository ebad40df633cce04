/*
 * The abstract base for full-screen UGUI panels. It records the panel's ID and flags, and on init
 * it places the panel's prefab instance under a shared "Panels" container. The container is
 * created on demand under the top canvas for HUD panels, or under the main canvas for all other
 * panels. The prefab is loaded from Resources only when no child with the prefab's name already
 * exists, so a second init reuses the same object. On enter, non-HUD panels register themselves
 * with the manager, while HUD panels stay outside that registration.
 */
using UnityEngine;

namespace MyClasses
{
    public abstract class MyUGUIPanel : MyUGUIBase
    {
        //--------------------------------------------------------------------------------
        // Variables
        //--------------------------------------------------------------------------------
        private MyUGUIManager.EPanelID mID;
        /// <summary>
        /// These flags are fixed at construction and exposed read-only. Only mIsHUD is read here,
        /// and it chooses both the parent canvas and whether the panel registers on enter.
        /// </summary>
        private bool mIsInitWhenLoadScene;
        private bool mIsEnableTouchFX;
        private bool mIsHUD;

        //--------------------------------------------------------------------------------
        // Constructors
        //--------------------------------------------------------------------------------
        public MyUGUIPanel(MyUGUIManager.EPanelID id, string prefabName, bool isInitWhenLoadScene, bool isEnableTouchFX, bool isHUD = false)
            : base(prefabName)
        {
            mID = id;
            mIsInitWhenLoadScene = isInitWhenLoadScene;
            mIsEnableTouchFX = isEnableTouchFX;
            mIsHUD = isHUD;
        }

        //--------------------------------------------------------------------------------
        // Interfaces
        //--------------------------------------------------------------------------------
        public MyUGUIManager.EPanelID ID
        {
            get { return mID; }
        }
        public bool IsInitWhenLoadScene
        {
            get { return mIsInitWhenLoadScene; }
        }
        public bool IsEnableTouchFX
        {
            get { return mIsEnableTouchFX; }
        }
        public bool IsHUD
        {
            get { return mIsHUD; }
        }

        public virtual void OnUGUIInit()
        {
            base.OnUGUIInit();
            // In order to adjust position and scale by pivot of RectTransform component, the "Panels" game object should be placed right under its parent
            GameObject parent = mIsHUD ? MyUGUIManager.Instance.CanvasOnTop : MyUGUIManager.Instance.Canvas;
            // Looks only at direct children of the canvas for the container, so all panels of one
            // canvas share a single "Panels" object.
            GameObject panelContainer = MyUtilities.FindChildObject(parent, "Panels");
            if (panelContainer == null)
            {
                panelContainer = new GameObject("Panels");
                RectTransform rectTransform = panelContainer.AddComponent<RectTransform>();
                rectTransform.offsetMin = Vector2.zero;
                rectTransform.offsetMax = Vector2.zero;
                rectTransform.anchorMin = Vector2.zero;
                // Anchors from zero to one with zero offsets stretch the container to fill its
                // parent, so panels anchor against the whole canvas.
                rectTransform.anchorMax = Vector2.one;
                rectTransform.pivot = Vector2.one * 0.5f;
                panelContainer.AddComponent<CanvasRenderer>();
                panelContainer.transform.SetParent(parent.transform, false);
                // UGUI draws siblings in hierarchy order, so putting the container first keeps
                // panels behind anything added later under the same canvas.
                panelContainer.transform.SetAsFirstSibling();
            }
            // Looking up the existing child first means a panel whose object survived an earlier
            // init is reused instead of instantiated again.
            Root = MyUtilities.FindChildObject(panelContainer, PrefabName);
            if (Root == null)
            {
                // The prefab path is "Prefabs/UGUI/Panels/" plus PrefabName. The `as` cast gives
                // null if the loaded asset is not a GameObject, and the next line would then
                // throw.
                GameObject panelRoot = (Object.Instantiate(Resources.Load("Prefabs/UGUI/Panels/" + PrefabName), Vector3.zero, Quaternion.identity) as GameObject);
                // Instantiate names the copy with a "(Clone)" suffix. Renaming it to PrefabName
                // lets the lookup on the next line, and on later inits, find it.
                panelRoot.name = PrefabName;
                panelRoot.transform.SetParent(panelContainer.transform, false);
                Root = MyUtilities.FindChildObject(panelContainer, PrefabName);
            }
            // Panels start hidden; showing them is left to later steps.
            Root.SetActive(false);
        }
        public virtual void OnUGUIEnter()
        {
            // Only non-HUD panels are handed to the manager's panel registration. HUD panels are
            // never registered.
            base.OnUGUIEnter();
            // To ensure only non-HUD panel can be managed to stacked
            if (!mIsHUD)
                MyUGUIManager.Instance.RegisterPanel(this);
        }
        public virtual bool OnUGUIVisible() 
        {
            return base.OnUGUIVisible();
        }
        /// <summary>
        /// Unlike the other hooks, this one does not call the base class, so subclasses calling
        /// base.OnUGUIUpdate get no base behaviour.
        /// </summary>
        public virtual void OnUGUIUpdate(float deltaTime) 
        {
        }
        public virtual void OnUGUIExit()
        {
            base.OnUGUIExit();
        }
        public virtual bool OnUGUIInvisible()
        {
            return base.OnUGUIInvisible();
        }
        public virtual void OnDestroy()
        {
            base.OnDestroy();
            // Clearing IsLoaded after the base destroy marks the panel as unloaded.
            IsLoaded = false;
        }
    }
}
