/*
 * Frees memory, then loads the "Game" scene asynchronously, holding activation until loading
 * reaches 0.9 and then allowing the switch.
 */
using System.Collections;
using UnityEngine;

public class LoadingScene : MonoBehaviour {
    void Start() {
        System.GC.Collect();
        Resources.UnloadUnusedAssets();

        StartCoroutine(LoadLevelWithProgress());
    }
    
    IEnumerator LoadLevelWithProgress()
    {
        AsyncOperation operation = Application.LoadLevelAsync("Game");
        operation.allowSceneActivation = false;

        // With activation held, Unity stops progress at 0.9 once loading is done, so this loop
        // waits for that point.
        while (operation.progress < 0.9f) {
            Debug.Log("Progress: " + operation.progress);
            yield return null;
        }

        operation.allowSceneActivation = true;
    }    
}
