/*
 * Plays one clip at a time on its AudioSource and tracks its busy state by counting the clip
 * length down with frame time rather than asking the source; Play refuses while busy.
 */
using UnityEngine;

public class AudioElement : MonoBehaviour {

  public AudioSource audioSource;

  private bool isPlaying;
  private float timeRemain;

  public bool IsPlaying {
    get {
      return isPlaying;
    }
  }

  public bool Play(AudioClip clip) {
    if (IsPlaying)
      return false;

    isPlaying = true;
    audioSource.clip = clip;
    audioSource.Play();

    timeRemain = clip.length;

    return true;
  }

  private void Update() {

    if (isPlaying) {
      timeRemain -= Time.deltaTime;
      if (timeRemain <= 0) {
        isPlaying = false;
        timeRemain = 0;
      }
    }

  }

}
