/*
 * Opens a named scene either by pushing it onto the injected scene controller's stack or by
 * replacing the current scene, depending on isPush.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using Zenject;

public class SceneOpener : MonoBehaviour
{
    [Inject]
    protected ISceneController sceneController;

    [Serializable]
    public class SceneOpenerDelegate : UnityEvent<SceneOpener>
    {
    }

    public bool isPush;

    private string targetScene;

    [SerializeField]
    private SceneOpenerDelegate m_OnClick = new SceneOpenerDelegate();

    public void OpenScene(string targetScene)
    {
        PhoenixDebug.Log("OpenScene " + targetScene);
        this.targetScene = targetScene;
        // When the serialized event has listeners set in the inspector, they receive this opener
        // and decide when to call OnOpenScene. Listeners added from code are not counted. With no
        // such listeners, the scene opens at once using isPush.
        if (m_OnClick.GetPersistentEventCount() > 0)
        {
            m_OnClick.Invoke(this);
        }
        else
        {
            this.OnOpenScene(this.isPush);
        }
    }

    /// <summary>
    /// Uses the targetScene stored by the last OpenScene call.
    /// </summary>
    public void OnOpenScene(bool isPush)
    {
        if (isPush)
        {
            this.sceneController.PushScene(this.targetScene);
        }
        else
        {
            this.sceneController.ChangeScene(this.targetScene);
        }
    }
}
