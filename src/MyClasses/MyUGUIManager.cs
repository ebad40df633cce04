using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace MyClasses
{
    /// <summary>
    /// Shows panels (one at a time, with a back stack), the scene's HUD panel, popups, a waiting
    /// popup and toast messages, on a main canvas and an on-top canvas. Panels and popups are
    /// found by ID among those created so far.
    /// </summary>
    public class MyUGUIManager : MonoBehaviour
    {
        //--------------------------------------------------------------------------------
        // Enums
        //--------------------------------------------------------------------------------
        public enum ESceneID
        {
        }
        public enum ESceneState
        {
            Idle
        }
        public enum EPanelID
        {
            MainMenuPanel
        }
        public enum EPopupID
        {
            CustomPopup
        }
        public enum EWaitingPopupID
        {
            Circle
        }
        public enum EToastDuration
        {
            Short
        }

        //--------------------------------------------------------------------------------
        // Variables
        //--------------------------------------------------------------------------------
        private static MyUGUIManager mInstance;
        private static List<MyUGUIBase> mListUGUI = new List<MyUGUIBase>();

        [SerializeField]
        private GameObject mCanvas;
        [SerializeField]
        private GameObject mCanvasOnTop;

        private List<MyUGUIPanel> mPanelStack = new List<MyUGUIPanel>();
        private MyUGUIPanel mCurrentPanel;
        private MyUGUIPanel mHUDPanel;
        private MyUGUIWaitingPopup mWaitingPopup;

        //--------------------------------------------------------------------------------
        // Interfaces
        //--------------------------------------------------------------------------------
        public static MyUGUIManager Instance
        {
            get
            {
                if (mInstance == null)
                    mInstance = FindObjectOfType<MyUGUIManager>();
                return mInstance;
            }
        }
        public GameObject Canvas
        {
            get { return mCanvas; }
        }
        public GameObject CanvasOnTop
        {
            get { return mCanvasOnTop; }
        }

        /// <summary>
        /// Called by every new panel or popup, so ShowPanel/ShowPopup can find it by ID.
        /// </summary>
        public static void Register(MyUGUIBase ugui)
        {
            mListUGUI.Add(ugui);
        }

        /// <summary>
        /// Puts an entered panel on top of the back stack. A panel already in the stack drops the
        /// panels above it, so going back to it pops them.
        /// </summary>
        public void RegisterPanel(MyUGUIPanel panel)
        {
            int index = mPanelStack.IndexOf(panel);
            if (index >= 0)
                mPanelStack.RemoveRange(index, mPanelStack.Count - index);
            mPanelStack.Add(panel);
        }

        /// <summary>
        /// The panel under the current one in the back stack, or null.
        /// </summary>
        public MyUGUIPanel GetPreviousPanel()
        {
            return mPanelStack.Count >= 2 ? mPanelStack[mPanelStack.Count - 2] : null;
        }

        /// <summary>
        /// Shows the panel with that ID: a HUD panel replaces the HUD, any other panel replaces the
        /// current panel. The panel is loaded on first show.
        /// </summary>
        public void ShowPanel(EPanelID panelID)
        {
            MyUGUIPanel panel = null;
            foreach (MyUGUIBase ugui in mListUGUI)
            {
                if (ugui is MyUGUIPanel && ((MyUGUIPanel)ugui).ID == panelID)
                    panel = (MyUGUIPanel)ugui;
            }
            if (panel == null)
            {
                Debug.LogError("[" + GetType().Name + "] ShowPanel() - no panel " + panelID);
                return;
            }
            MyUGUIPanel old = panel.IsHUD ? mHUDPanel : mCurrentPanel;
            if (old == panel)
                return;
            if (old != null)
            {
                old.OnUGUIExit();
                old.OnUGUIInvisible();
            }
            if (!panel.IsLoaded)
            {
                panel.OnUGUIInit();
                panel.IsLoaded = true;
            }
            if (panel.IsHUD)
                mHUDPanel = panel;
            else
                mCurrentPanel = panel;
            panel.OnUGUIEnter();
            panel.OnUGUIVisible();
        }

        /// <summary>
        /// Shows the popup with that ID over the panels, loading it on first show.
        /// </summary>
        public void ShowPopup(EPopupID popupID)
        {
            foreach (MyUGUIBase ugui in mListUGUI)
            {
                MyUGUIPopup popup = ugui as MyUGUIPopup;
                if (popup != null && popup.ID == popupID)
                {
                    if (!popup.IsLoaded)
                    {
                        popup.OnUGUIInit();
                        popup.IsLoaded = true;
                    }
                    popup.OnUGUIEnter();
                    popup.OnUGUIVisible();
                    return;
                }
            }
            Debug.LogError("[" + GetType().Name + "] ShowPopup() - no popup " + popupID);
        }

        public void ShowWaitingPopup(EWaitingPopupID popupID)
        {
            if (mWaitingPopup == null)
            {
                mWaitingPopup = new MyUGUIWaitingPopup();
                mWaitingPopup.Root = new GameObject("WaitingPopup");
                mWaitingPopup.Root.transform.SetParent(mCanvasOnTop.transform, false);
                mWaitingPopup.FakeStructure();
            }
            mWaitingPopup.Show(popupID);
        }
        public void HideWaitingPopup()
        {
            if (mWaitingPopup != null)
                mWaitingPopup.Hide();
        }

        /// <summary>
        /// A text on the on-top canvas that goes away by itself after 2 s (Short).
        /// </summary>
        public void ShowToastNotification(string content, EToastDuration duration)
        {
            GameObject toast = new GameObject("ToastNotification");
            toast.transform.SetParent(mCanvasOnTop.transform, false);
            toast.AddComponent<Text>().text = content;
            Destroy(toast, 2f);
        }

        //--------------------------------------------------------------------------------
        // MonoBehaviour
        //--------------------------------------------------------------------------------
        void Awake()
        {
            mInstance = this;
        }

        void Update()
        {
            float deltaTime = Time.deltaTime;
            if (mCurrentPanel != null)
                mCurrentPanel.OnUGUIUpdate(deltaTime);
            if (mHUDPanel != null)
                mHUDPanel.OnUGUIUpdate(deltaTime);
            foreach (MyUGUIBase ugui in mListUGUI.ToArray())
            {
                MyUGUIPopup popup = ugui as MyUGUIPopup;
                if (popup != null && popup.IsShowing)
                    popup.OnUGUIUpdate(deltaTime);
            }
        }
    }
}
