/*
 * Holds one scene's UI setup: its ID, scene name, current state, at most one HUD panel, and an
 * ordered list of the other panels. Panels are sorted by their IsHUD flag when added. State starts
 * as Idle and is read and written from outside through the State property.
 */
using UnityEngine;
using System.Collections.Generic;

namespace MyClasses
{
    public class MyUGUIScene
    {
        //--------------------------------------------------------------------------------
        // Variables
        //--------------------------------------------------------------------------------
        private MyUGUIManager.ESceneID mID;
        private MyUGUIManager.ESceneState mState;
        /// <summary>
        /// Stays null until a HUD panel is added. A scene with no HUD keeps it null, so readers of
        /// HUDPanel must allow for that.
        /// </summary>
        private MyUGUIPanel mHUDPanel;
        /// <summary>
        /// Non-HUD panels are kept in insertion order, and duplicates are not rejected.
        /// </summary>
        private List<MyUGUIPanel> mListPanel;
        private string mSceneName;

        //--------------------------------------------------------------------------------
        // Constructors
        //--------------------------------------------------------------------------------
        public MyUGUIScene(MyUGUIManager.ESceneID sceneID, string sceneName)
        {
            mID = sceneID;
            mState = MyUGUIManager.ESceneState.Idle;
            mSceneName = sceneName;
            mHUDPanel = null;
            mListPanel = new List<MyUGUIPanel>();
        }

        //--------------------------------------------------------------------------------
        // Interfaces
        //--------------------------------------------------------------------------------
        public MyUGUIManager.ESceneID ID
        {
            get { return mID; }
        }
        public MyUGUIManager.ESceneState State
        {
            get { return mState; }
            // The setter has no checks, so any state change is left to the caller.
            set { mState = value; }
        }
        public MyUGUIPanel HUDPanel
        {
            get { return mHUDPanel; }
        }
        public List<MyUGUIPanel> ListPanel
        {
            get { return mListPanel; }
        }
        public string SceneName
        {
            get { return mSceneName; }
        }
        /// <summary>
        /// A null panel is ignored without a message. A HUD panel fills the single HUD slot, and
        /// any other panel is appended to the list.
        /// </summary>
        public void AddPanel(MyUGUIPanel panel)
        {
            if (panel != null)
            {
                if (panel.IsHUD)
                {
                    // A second HUD panel is rejected with an error log, and the first one stays.
                    // For example, adding two HUD panels keeps the first and logs that the second
                    // failed.
                    if (mHUDPanel != null)
                    {
                        Debug.LogError("[" + GetType().Name + "] AddPanel() - failed to add " + panel.ID + " because each scene can only have 1 HUD panel");
                        return;
                    }
                    mHUDPanel = panel;
                }
                else
                {
                    // ListPanel returns this same list, so callers can also change it directly,
                    // bypassing these checks.
                    mListPanel.Add(panel);
                }
            }
        }
    }
}
