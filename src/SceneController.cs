/*
 * Keeps a stack of scene names with their data strings so scenes can be pushed and popped, and
 * loads scenes through Transition.LoadLevel with a fade. PushScene records the active scene and
 * its data before switching, PopScene restores both, and ChangeScene replaces the scene without
 * touching the stack. After each load, OnNewSceneLoaded makes sure an EventSystem and input module
 * exist and blocks input for one second. It then finds the scene's BaseGameScene and hands it the
 * stored data string before turning input back on.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class SceneController : MonoBehaviour, ISceneController
{
    /// <summary>
    /// One stack entry: the scene to return to and the data it was opened with.
    /// </summary>
    protected struct SceneStackItem
    {
        public string sceneName;

        public string sceneData;

        public SceneStackItem(string sceneName, string data)
        {
            this.sceneName = sceneName;
            this.sceneData = data;
        }
    }

    protected BaseGameScene currentGameScene;

    protected string currentSceneData;

    protected Stack<SceneStackItem> sceneStack = new Stack<SceneStackItem>();

    public Animator animColoFade;

    public Animator animMenuAlpha;

    public AnimationClip fadeColorAnimationClip;

    public AnimationClip fadeAlphaAnimationClip;

    public AudioController audioController;

    public BaseGameScene CurrentGameScene
    {
        get
        {
            return this.currentGameScene;
        }
    }

    public bool IsInGame
    {
        get
        {
            return this.currentGameScene.IsGame;
        }
    }

    private void Start()
    {
        PhoenixDebug.Log("SceneController has started");
        // In build index 0 the load handler is called directly. From any other starting scene, it
        // loads the scene at loaded-scene slot 0 through ChangeScene instead.
        if (SceneManager.GetActiveScene().buildIndex == 0)
        {
            OnLevelWasLoaded(SceneManager.GetActiveScene().buildIndex);
        }
        else
        {
            this.ChangeScene(SceneManager.GetSceneAt(0).name);
        }
    }

    /// <summary>
    /// Unity sends this message by name after a level has loaded.
    /// </summary>
    private void OnLevelWasLoaded(int level)
    {
        try
        {
            PhoenixDebug.Log("OnLevelWasLoaded " + SceneManager.GetActiveScene().name);
            base.StartCoroutine(this.OnNewSceneLoaded(level));
        }
        catch (Exception ex)
        {
            PhoenixDebug.LogError(ex.ToString());
        }
    }

    private IEnumerator OnNewSceneLoaded(int level)
    {
        UnityEngine.EventSystems.EventSystem evt = FindObjectOfType<UnityEngine.EventSystems.EventSystem>();
        UnityEngine.EventSystems.StandaloneInputModule input = FindObjectOfType<UnityEngine.EventSystems.StandaloneInputModule>();
        GameObject obj = null;
        if (evt == null)
        {
            obj = new GameObject("EventSystem");
            evt = obj.AddComponent<UnityEngine.EventSystems.EventSystem>();
        }
        else
        {
            obj = evt.gameObject;
        }

        if (input == null)
        {
            input = obj.AddComponent<UnityEngine.EventSystems.StandaloneInputModule>();
            input.forceModuleActive = true;
        }
        
        // Input stays off during the one-second wait, so no UI events are handled while the new
        // scene sets up.
        input.enabled = false;
        yield return new WaitForSeconds(1f);
        GameObject[] rootObjArr = SceneManager.GetActiveScene().GetRootGameObjects();
        foreach (GameObject go in rootObjArr)
        {
            // Each root object tagged Canvas is activated, and the last one's BaseGameScene is
            // kept. FindObjectOfType is the fallback when that leaves none.
            if (go.CompareTag("Canvas"))
            {
                go.SetActive(true);
                this.currentGameScene = go.GetComponent<BaseGameScene>();
            }
        }
        if (currentGameScene == null)
        {
            currentGameScene = FindObjectOfType<BaseGameScene>();
        }
        // currentSceneData was set by a push, pop or change before the load began, so the scene
        // receives the data it was opened with.
        currentGameScene.OnLoaded(currentSceneData);
        currentGameScene.OnBecomeForeground();
        input.enabled = true;
    }

    /// <summary>
    /// Peek gives the scene PopScene would return to, or null when the stack is empty.
    /// </summary>
    public string GetLastSceneName()
    {
        if (this.sceneStack.Count == 0)
        {
            return null;
        }
        return this.sceneStack.Peek().sceneName;
    }

    /// <summary>
    /// Drops the top entry without loading anything, so the next pop skips that scene.
    /// </summary>
    public void DestroyLastScene()
    {
        if (this.sceneStack.Count > 0)
        {
            this.sceneStack.Pop();
        }
    }

    /// <summary>
    /// On an empty stack nothing happens. Otherwise the popped data becomes current before the
    /// load, so the returning scene gets back the data it was first opened with.
    /// </summary>
    public void PopScene()
    {
        if (this.sceneStack.Count > 0)
        {
            SceneController.SceneStackItem sceneStackItem = this.sceneStack.Pop();
            this.currentSceneData = sceneStackItem.sceneData;
            string sceneName = sceneStackItem.sceneName;
            Transition.LoadLevel(sceneName, 0.5f, Color.black, this.audioController);
        }
    }

    public void PushScene(string sceneName, string data, float duration, Color color)
    {
        string name = SceneManager.GetActiveScene().name;
        // Saves the active scene with its own data, not the new data, so a later pop reopens it as
        // it was first opened.
        SceneController.SceneStackItem item = new SceneController.SceneStackItem(name, this.currentSceneData);
        this.sceneStack.Push(item);
        this.currentSceneData = data;
        Transition.LoadLevel(sceneName, duration, color, this.audioController);
    }

    /// <summary>
    /// The shorter overloads default to no data, 0.5 seconds and black.
    /// </summary>
    public void PushScene(string sceneName)
    {
        this.PushScene(sceneName, null, 0.5f, Color.black);
    }

    public void PushScene(string sceneName, float duration)
    {
        this.PushScene(sceneName, null, duration, Color.black);
    }

    public void PushScene(string sceneName, string data)
    {
        this.PushScene(sceneName, data, 0.5f, Color.black);
    }

    /// <summary>
    /// Replaces the scene without adding a stack entry, so the previous scene's data is dropped.
    /// </summary>
    public void ChangeScene(string sceneName, string data)
    {
        this.currentSceneData = data;
        Transition.LoadLevel(sceneName, 0.5f, Color.black, this.audioController);
    }

    public void ChangeScene(string sceneName)
    {
        this.ChangeScene(sceneName, null);
    }
}
