/*
 * Wraps a MediaPlayerCtrl to play one named movie in two display modes, each with its own root
 * object. PlayMovie sets the mode and starts a coroutine. That coroutine marks IsPlaying, hides
 * the movie texture, loads the file a frame later and hooks the ready, end and error callbacks.
 * OnVideoReady starts playback, fades the texture in, raises onMoviePlay and sets the volume.
 * OnVideoEnd raises onMoviePlayEnd and unhooks the callbacks. ChangeMode moves the texture between
 * the roots and swaps volume between the video and the scene music, and StopMovie cancels loading
 * and hides both roots.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using MyClasses;

public class VideoController : MonoBehaviour
{
    public delegate void OnMoviePlay();
    public delegate void OnMoviePlayEnd();

    public enum VideoMode
    {
        SlideShow,
        Highlight,
    }

    public MediaPlayerCtrl mediaPlayer;

    public VideoMode Mode
    {
        get;
        // Changed only by ChangeMode.
        internal set;
    }

    public bool IsPlaying
    {
        get;
        // Set when a load starts, and cleared only by StopMovie or a video error, not by the end
        // of the video.
        internal set;
    }

    public bool Loop
    {
        get
        {
            // Reads and writes the player's loop flag directly. Each load sets that flag to true,
            // which replaces any value set through Loop before PlayMovie.
            return this.mediaPlayer.m_bLoop;
        }
        set
        {
            this.mediaPlayer.m_bLoop = value;
        }
    }

    public event OnMoviePlay onMoviePlay;
    public event OnMoviePlayEnd onMoviePlayEnd;

    public string movieName;
    public RawImage movieTexture;
    public GameObject slideShowMovieRoot;
    public GameObject hilightMovieRoot;

    public BaseGameScene scene;

    /// <summary>
    /// Called when video is ready to be played
    /// </summary>
    void OnVideoReady()
    {
        PhoenixDebug.Log("OnVideoReady");

        // Volume is set below, after onMoviePlay. In slideshow mode it follows the sound setting,
        // and in highlight mode it is full, as ChangeMode set it while the scene music is muted.
        this.mediaPlayer.Play();


        if (this.slideShowMovieRoot != null)
        {
            this.slideShowMovieRoot.SetActive(true);
        }

        // Fades from the zero alpha set in the coroutine to full over one second.
        this.movieTexture.CrossFadeAlpha(1.0f, 1, true);

        if (this.onMoviePlay != null)
        {
            this.onMoviePlay();
        }

        // Assumes a GameManager exists in the scene.
        GameManager gm = FindObjectOfType<GameManager>();
        if(this.Mode == VideoMode.SlideShow)
        {
            if (gm.SOUND_ENABLE)
            {
                this.mediaPlayer.SetVolume(1.0f);
            }
            else
            {
                this.mediaPlayer.SetVolume(0.0f);
            }
        }
        else
        {
            this.mediaPlayer.SetVolume(1.0f);
        }
    }

    /// <summary>
    /// Called when video reaches the end
    /// </summary>
    void OnVideoEnd()
    {
        PhoenixDebug.Log("OnVideoEnd");

        if (this.onMoviePlayEnd != null)
        {
            this.onMoviePlayEnd();
        }

        // The callbacks are cleared after the end, and the next PlayMovie hooks them again.
        this.mediaPlayer.OnReady = null;
        this.mediaPlayer.OnEnd = null;
        this.mediaPlayer.OnVideoError = null;

    }

    /// <summary>
    /// Called when an error is produced
    /// </summary>
    void OnVideoError(MediaPlayerCtrl.MEDIAPLAYER_ERROR errorCode, MediaPlayerCtrl.MEDIAPLAYER_ERROR errorCodeExtra)
    {
        // Clearing IsPlaying lets the slideshow timer run again; the callbacks stay hooked.
        this.IsPlaying = false;
        PhoenixDebug.Log("OnVideoError");
    }

    void Awake()
    {
        this.IsPlaying = false;
    }

    // Use this for initialization
    void Start()
    {
        // Both roots stay hidden until a mode is chosen or a movie is ready.
        if (this.slideShowMovieRoot != null) this.slideShowMovieRoot.SetActive(false);
        if (this.hilightMovieRoot != null) this.hilightMovieRoot.SetActive(false);
    }


    public void ChangeMode(VideoMode mode)
    {
        switch (mode)
        {
            case VideoMode.SlideShow:
                {
                    this.slideShowMovieRoot.SetActive(true);
                    this.hilightMovieRoot.SetActive(false);

                    this.movieTexture.transform.SetParent(this.slideShowMovieRoot.transform);

                    // In slideshow mode the video is muted and the scene music plays at full;
                    // highlight mode does the reverse. OnVideoReady sets the final volume later.
                    this.mediaPlayer.SetVolume(0.0f);
                    this.scene.SetMusicVolume(1.0f);

                }
                break;

            case VideoMode.Highlight:
                {
                    this.slideShowMovieRoot.SetActive(false);
                    this.hilightMovieRoot.SetActive(true);
                    this.movieTexture.transform.SetParent(hilightMovieRoot.transform);

                    this.mediaPlayer.SetVolume(1.0f);
                    this.scene.SetMusicVolume(0.0f);

                }
                break;
        }

        this.Mode = mode;
    }

    public void PlayMovie(VideoMode mode = VideoMode.SlideShow)
    {
        // An empty movie name does nothing: the mode is not changed and IsPlaying stays as it was.
        if (!string.IsNullOrEmpty(movieName))
        {
            ChangeMode(mode);

            StartCoroutine(routine_movie_play(movieName));
        }

    }

    public void StopMovie()
    {
        // This also cancels a load still waiting in the coroutine.
        StopAllCoroutines();

        this.mediaPlayer.Stop();
        this.IsPlaying = false;

        slideShowMovieRoot.SetActive(false);
        hilightMovieRoot.SetActive(false);

    }

    IEnumerator routine_movie_play(string in_filename)
    {
        IsPlaying = true;
        if (this.slideShowMovieRoot != null)
        {
            this.slideShowMovieRoot.SetActive(false);
        }

        this.movieTexture.CrossFadeAlpha(0.0f, 0.1f, true);

        // Waits one frame after starting the fade-out before loading, and the callbacks are hooked
        // right after Load is called.
        yield return null;

        this.mediaPlayer.Load(in_filename);
        this.mediaPlayer.OnReady = OnVideoReady;
        this.mediaPlayer.OnEnd = OnVideoEnd;
        this.mediaPlayer.OnVideoError = OnVideoError;
        this.mediaPlayer.m_bLoop = true;

        yield return null;

    }
}
