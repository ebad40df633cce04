using UnityEngine;

/// <summary>
/// Scene controller.
/// </summary>
public interface ISceneController
{
    /// <summary>
    /// Gets the current game scend.
    /// </summary>
    /// <value>The current game scend.</value>
    BaseGameScene CurrentGameScene { get; }

    /// <summary>
    /// Gets a value indicating whether this instance is in game scene.
    /// </summary>
    /// <value><c>true</c> if this instance is in game; otherwise, <c>false</c>.</value>
    bool IsInGame { get; }

    /// <summary>
    /// Gets the last name of the scene.
    /// </summary>
    /// <returns>The last scene name.</returns>
    string GetLastSceneName();

    /// <summary>
    /// Destroies the Last scend.
    /// </summary>
    void DestroyLastScene();

    /// <summary>
    /// Pushs the scene.
    /// </summary>
    /// <param name="sceneName">Scene name.</param>
    /// <param name="data">Data.</param>
    /// <param name="duration">Duration.</param>
    /// <param name="color">Color.</param>
    void PushScene(
        string sceneName,
        string data,
        float duration,
        Color color
    );

    /// <summary>
    /// Pushs the scene.
    /// </summary>
    /// <param name="sceneName">Scene name.</param>
    void PushScene(string sceneName);

    /// <summary>
    /// Pushs the scene.
    /// </summary>
    /// <param name="sceneName">Scene name.</param>
    /// <param name="duration">Duration.</param>
    void PushScene(string sceneName, float duration);

    /// <summary>
    /// Pushs the scene.
    /// </summary>
    /// <param name="sceneName">Scene name.</param>
    /// <param name="data">Data.</param>
    void PushScene(string sceneName, string data);

    /// <summary>
    /// Changes the scene.
    /// </summary>
    /// <param name="sceneName">Scene name.</param>
    /// <param name="data">Data.</param>
    void ChangeScene(string sceneName, string data);

    /// <summary>
    /// Changes the scene.
    /// </summary>
    /// <param name="sceneName">Scene name.</param>
    void ChangeScene(string sceneName);

    /// <summary>
    /// Pops the scene.
    /// </summary>
    void PopScene();
}
