/*
 * Goes back to the previous scene by popping the injected scene controller's stack when OnBack is
 * called.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Zenject;

public class SceneBacker : MonoBehaviour
{
    [Inject]
    protected ISceneController sceneController;

    public void OnBack()
    {
        this.sceneController.PopScene();
    }
}
