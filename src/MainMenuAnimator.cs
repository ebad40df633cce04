/*
 * Offers parameterless methods that play one of its clips through the main menu scene or turn on
 * the slide show; each does nothing when its target reference is unset.
 */
using UnityEngine;

public class MainMenuAnimator : MonoBehaviour {
    public AudioClip flySfx;
    public AudioClip stMapSfx;
    public AudioClip hoodUpSfx;
    public AudioClip backgroundMusic;

    public MainMenuScene mainMenu;
    public SlideShowController slideShow;

    public void PlayFlySfx() {
        if (mainMenu != null) {
            mainMenu.PlaySfx(flySfx);
        }
    }
    public void PlayStMapSfx() {
        if (mainMenu != null) {
            mainMenu.PlaySfx(stMapSfx);
        }
    }
    public void PlayHoodUpSfx() {
        if (mainMenu != null) {
            mainMenu.PlaySfx(hoodUpSfx);
        }
    }

    public void PlayMusic() {
    }

    public void EnableSlideShow() {
        if (slideShow != null) {
            slideShow.Enable = true;
        }
    }
}
