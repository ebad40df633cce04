// Stand-in for the EasyMovieTexture video plugin's MediaPlayerCtrl component: no picture or sound. Load calls
// OnReady on the next frame; Play prints "[standin] video play <name>" and the movie ends (OnEnd) one second
// later, or starts over when m_bLoop is set. Not the plugin.
using System;
using UnityEngine;

public class MediaPlayerCtrl : MonoBehaviour
{
    public enum MEDIAPLAYER_ERROR { }

    public delegate void VideoReady();
    public delegate void VideoEnd();
    public delegate void VideoError(MEDIAPLAYER_ERROR errorCode, MEDIAPLAYER_ERROR errorCodeExtra);

    /// <summary>How long a movie lasts here.</summary>
    internal const float MovieSeconds = 1f;

    public VideoReady OnReady;
    public VideoEnd OnEnd;
    public VideoError OnVideoError;
    public bool m_bLoop;

    string movie;
    int readyAfterFrame = -1;
    bool playing;
    float endsAt;
    float volume = 1f;

    public void Load(string name)
    {
        movie = name;
        playing = false;
        readyAfterFrame = Time.frameCount;
    }

    public void Play()
    {
        Console.WriteLine("[standin] video play " + movie);
        playing = true;
        endsAt = Time.unscaledTime + MovieSeconds;
    }

    public void Stop()
    {
        playing = false;
        readyAfterFrame = -1;
    }

    public void SetVolume(float volume)
    {
        this.volume = volume;
    }

    void Update()
    {
        if (readyAfterFrame >= 0 && Time.frameCount > readyAfterFrame)
        {
            readyAfterFrame = -1;
            OnReady?.Invoke();
        }
        if (playing && Time.unscaledTime >= endsAt)
        {
            if (m_bLoop) { endsAt += MovieSeconds; return; }
            playing = false;
            OnEnd?.Invoke();
        }
    }
}
