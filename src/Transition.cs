using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Scene change behind a fade: a full-screen image on its own canvas (kept across scenes) fades
/// to the colour while the music fades down, the scene is loaded, then both fade back up. The
/// image blocks touches while it is up.
/// </summary>
public static class Transition
{
    private static TransitionRunner runner;
    private static Image overlay;

    /// <summary>
    /// Fades out over duration seconds, loads the scene, fades in over duration seconds. A new
    /// call during a running transition replaces it, starting from the current fade.
    /// </summary>
    public static void LoadLevel(string name, float duration, Color color, AudioController audio)
    {
        if (runner == null)
        {
            GameObject root = new GameObject("Transition");
            root.AddComponent<Canvas>();
            GameObject fade = new GameObject("Fade");
            fade.transform.SetParent(root.transform, false);
            RectTransform rect = fade.AddComponent<RectTransform>();
            rect.anchorMin = Vector2.zero;
            rect.anchorMax = Vector2.one;
            rect.offsetMin = Vector2.zero;
            rect.offsetMax = Vector2.zero;
            overlay = fade.AddComponent<Image>();
            overlay.color = new Color(0f, 0f, 0f, 0f);
            fade.SetActive(false);
            runner = root.AddComponent<TransitionRunner>();
            Object.DontDestroyOnLoad(root);
        }
        runner.StopAllCoroutines();
        runner.StartCoroutine(Fade(name, duration, color, audio));
    }

    private static IEnumerator Fade(string name, float duration, Color color, AudioController audio)
    {
        overlay.gameObject.SetActive(true);
        overlay.raycastTarget = true;
        float from = overlay.color.a;
        if (audio != null)
        {
            audio.FadeDown(duration);
        }
        for (float time = 0f; time < duration; time += Time.deltaTime)
        {
            SetAlpha(color, from + (1f - from) * time / duration);
            yield return null;
        }
        SetAlpha(color, 1f);

        SceneManager.LoadScene(name);
        // The scene is swapped at the start of the next frame.
        yield return null;

        if (audio != null)
        {
            audio.FadeUp(duration);
        }
        for (float time = 0f; time < duration; time += Time.deltaTime)
        {
            SetAlpha(color, 1f - time / duration);
            yield return null;
        }
        SetAlpha(color, 0f);
        overlay.raycastTarget = false;
        overlay.gameObject.SetActive(false);
    }

    private static void SetAlpha(Color color, float alpha)
    {
        color.a = alpha;
        overlay.color = color;
    }

    /// <summary>
    /// Runs the fade coroutine on the transition's own object.
    /// </summary>
    private class TransitionRunner : MonoBehaviour
    {
    }
}
