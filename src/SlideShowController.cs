/*
 * Rotates menu background images with a crossfade, plays a video after every few slides, and shows
 * a looping highlight video while a hard press is held. Update counts time only while the
 * slideshow is enabled and no video is playing, and starts ShowNextSlide when a page cycle ends.
 * After MAX_SLIDESHOW_COUNT slides, ShowNextSlide plays the movie instead of a slide.
 * SlideShowItem reports pressure through onDeepTouch, which records the touch id. updateDeepTouch
 * then reads that touch every frame and switches the VideoController into highlight mode until the
 * press ends. When the movie ends, it is stopped and played again, and the slideshow is
 * re-enabled.
 */
using MyClasses;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class SlideShowController : MonoBehaviour
{
    public Image foregroundImage;
    public Image backgroundImage;

    public Sprite[ ] allSprites;

    public Image blurImage;

    public float timePerPage = 5;
    public float fadeTime = 0.5f;

    private float currentTime = 0;

    /// <summary>
    /// -1 means no press is being followed; onDeepTouch sets the id and release clears it again.
    /// </summary>
    private int currentTouchID = -1;
    /// <summary>
    /// Counts slides shown since the last movie: with MAX_SLIDESHOW_COUNT at 2, two slides fade in
    /// and the third tick plays the movie.
    /// </summary>
    private int slideShowCount = 0;
    private const int MAX_SLIDESHOW_COUNT = 2;

    public VideoController videoController;

    private List<Sprite> remainSprites;

    public SlideShowItem[ ] slideShowItems;

    public bool Enable
    {
        get
        {
            return this.isEnable;
        }
        set
        {
            if (value)
            {
                this.isEnable = true;
                // Enabling resets the timer, so a full page time passes before the next slide.
                this.currentTime = 0;
                this.mainMenu_fadeInAnimator.StopPlayback();
            }
            else
            {
                this.isEnable = false;
            }
        }
    }

    private bool isEnable = false;

    public Animator mainMenu_fadeInAnimator = null;

    /// <summary>
    /// Use this for initialization
    /// </summary>
    private void Start()
    {
        if (this.videoController != null)
        {
            // Both handlers are added before the slideshow movie is started.
            this.videoController.onMoviePlay += this.onMoviePlay;
            this.videoController.onMoviePlayEnd += this.onMoviePlayEnd;
            this.videoController.PlayMovie(VideoController.VideoMode.SlideShow);
        }

        foreach (SlideShowItem item in this.slideShowItems)
        {
            // Every item sends to the same handler, so only one press is followed, and the most
            // recent one wins.
            item.onDeepTouch += this.onDeepTouch;
        }
    }

    /// <summary>
    /// The video controller's handlers added in Start are let go when this object is destroyed.
    /// </summary>
    private void OnDestroy()
    {
        if (this.videoController != null)
        {
            this.videoController.onMoviePlay -= this.onMoviePlay;
            this.videoController.onMoviePlayEnd -= this.onMoviePlayEnd;
        }
    }

    private void Update()
    {
        // The hard press is followed first: it also runs while the slideshow is disabled or a
        // video plays, as during the highlight.
        updateDeepTouch(Time.deltaTime);

        if (!this.isEnable)
        {
            return;
        }

        if (this.videoController != null)
        {
            if (this.videoController.IsPlaying)
            {
                return;
            }
        }

        currentTime += Time.deltaTime;


        // One page cycle lasts timePerPage plus fadeTime, so with the defaults the timer wraps
        // after 5 + 0.5 = 5.5 seconds and the next slide starts.
        if (this.currentTime >= this.timePerPage + this.fadeTime)
        {
            this.currentTime = 0;
            StartCoroutine(ShowNextSlide());
        }

    }

    private void updateBlurEffect(float size, float vibrancy)
    {
    }

    private void updateDeepTouch(float deltaTime)
    {
        // A followed press is checked only on devices with pressure support. Example: pressure 4
        // of a possible 6 gives a ratio of about 0.67, which is above 0.6 and triggers the
        // highlight.
        if (this.currentTouchID >= 0 && TouchPressureHelper.Instance.touchPressureSupported)
        {
            if (TouchPressureHelper.Instance.isPressed(this.currentTouchID))
            {
                float ratio = TouchPressureHelper.Instance.getPressure(this.currentTouchID) /
                    TouchPressureHelper.Instance.getMaximumPossiblePressure(this.currentTouchID);

                if (ratio > 0.6f)
                {
                    if (!this.videoController.IsPlaying)
                    {
                        this.videoController.PlayMovie();
                    }

                    // The mode switch happens once per press, and it stops the slideshow timer.
                    // The vibration and full volume repeat every frame while the press stays hard.
                    if (this.videoController.Mode != VideoController.VideoMode.Highlight)
                    {
                        this.isEnable = false;

                        this.videoController.Loop = true;
                        this.videoController.ChangeMode(VideoController.VideoMode.Highlight);
                    }


                    // At full pressure the ratio is 1, so the size is 2.
                    float size = (ratio * 2.0f);
                    updateBlurEffect(size, 0);


                    TouchPressureHelper.touch3DVibrate();

                    this.videoController.mediaPlayer.SetVolume(1.0f);
                }
            }
            else
            {
                // On release the slideshow resumes, and the video returns to non-looping slideshow
                // mode, which mutes it and restores the scene music. This also happens for a press
                // that never passed 0.6.
                this.isEnable = true;

                this.videoController.Loop = false;
                this.videoController.ChangeMode(VideoController.VideoMode.SlideShow);
                this.currentTouchID = -1;

                updateBlurEffect(0, 0);
            }
        }
    }

    private void onDeepTouch(SlideShowItem sender, int pointerID, float ratio)
    {
        // Presses that start while the slideshow is disabled are not followed.
        if (!this.Enable)
            return;

        this.currentTouchID = pointerID;
    }

    private void onDeepTouchReleased(SlideShowItem sender, int pointerID)
    {
    }

    private void onMoviePlay()
    {
    }

    private void onMoviePlayEnd()
    {
        // The finished movie is stopped and played again in slideshow mode, and the slide timer
        // runs again only while that new playback is not under way.
        this.videoController.StopMovie();
        this.isEnable = true;
        this.videoController.PlayMovie();
    }

    private IEnumerator ShowNextSlide()
    {
        // Once the count reaches the limit, the movie plays and the count resets, with no
        // crossfade on this tick.
        if (this.slideShowCount >= MAX_SLIDESHOW_COUNT)
        {
            this.videoController.PlayMovie();
            this.slideShowCount = 0;
        }
        else
        {
            this.slideShowCount++;

            if (this.remainSprites == null || this.remainSprites.Count == 0)
            {
                // An empty pool is refilled with all sprites except the one on screen, so a refill
                // never repeats the current image right away.
                this.remainSprites = new List<Sprite>(this.allSprites);
                this.remainSprites.Remove(this.foregroundImage.sprite);
            }

            int nextIndex = UnityEngine.Random.Range(0, this.remainSprites.Count);

            this.backgroundImage.sprite = this.remainSprites[nextIndex];

            this.backgroundImage.CrossFadeAlpha(1.0f, fadeTime, true);
            this.foregroundImage.CrossFadeAlpha(0.0f, fadeTime, true);

            // The chosen sprite leaves the pool, so each sprite appears once before the next
            // refill.
            this.remainSprites.Remove(this.backgroundImage.sprite);

            // The wait is slightly longer than the fade. The two images then swap roles, so the
            // image just shown becomes the foreground that fades out next time.
            yield return new WaitForSeconds(fadeTime + 0.01f);

            var tmp = this.backgroundImage;

            this.backgroundImage = this.foregroundImage;
            this.foregroundImage = tmp;
        }
    }
}
