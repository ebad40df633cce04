/*
 * Plays the intro movie and then moves the splash scene on. PlayIntroVideo starts the full-screen
 * movie and arms a frame counter in Update, which calls GoToNextScene once. That call asks
 * SplashScene to check location permission.
 */
using UnityEngine;
using System.Collections;

public class Logo : MonoBehaviour
{
    public SplashScene SplashScene;
    int count = 0;
    bool finishplayvideo = false;
    void Start()
    {
    }

    public void GoToNextScene()
    {
        PhoenixDebug.LogError("PHX - INTRO VIDEO FINISHED");
        SplashScene.CheckForLocationPermission();
    }

    public void PlayIntroVideo()
    {
		Handheld.PlayFullScreenMovie("Dorbetor_720.mp4", Color.black, FullScreenMovieControlMode.CancelOnInput);
        count = 0;
        finishplayvideo = true;
    }


    void Update()
    {
        if(finishplayvideo)
        {
            // Post-increment lets counts 0 and 1 through, so the scene advances on the third
            // Update; clearing the flag stops it repeating.
            if(count++ >= 2)
            {
                finishplayvideo = false;
                GoToNextScene();
            }
        }
    }

    /// <summary>
    /// Coroutine form of the same step: it starts the movie, waits for two ends of frame and
    /// advances.
    /// </summary>
    IEnumerator StartVideo()
    {
		Handheld.PlayFullScreenMovie("Dorbetor_720.mp4", Color.black, FullScreenMovieControlMode.CancelOnInput);
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();
        GoToNextScene();
    }
}
