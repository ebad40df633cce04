/*
 * Plays background music and one-shot sound effects. Music volume is stored in PlayerPrefs and
 * applied to audioSource. Music changes cross-fade through two mixer snapshots in a coroutine.
 * Effects play on a growing pool of AudioElement instances, and an instance is reused once it
 * reports it is no longer playing.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;

public class AudioController : MonoBehaviour, IAudioController {  

  public static string MUS_KEY = "music_on";  

  // Effect.
  public AudioElement prefab;
  protected List<AudioElement> elements = new List<AudioElement>();

  // Audio source, control background sound.
  public AudioSource audioSource;
  public AudioMixerSnapshot volumeDown;
  public AudioMixerSnapshot volumeUp;  

  // Clip
  public AudioClip[] sfxClip;

  // Props
  private bool isTransition;
  public float fadeTime = 0.3f;

  public void SetMusicValue(float value) {    
    PlayerPrefs.SetFloat(MUS_KEY, value);
    this.audioSource.volume = value;
  }

  public void TurnOn() {    
    PlayerPrefs.SetFloat(MUS_KEY, 1);
    this.audioSource.volume = 1;
  }  

  public void TurnOff() {    
    PlayerPrefs.SetFloat(MUS_KEY, 0);    
    this.audioSource.volume = 0;
  }

  /// <summary>
  /// Any stored value above 0 counts as on, so a value of 0.2 set by SetMusicValue returns true; a
  /// missing key reads as 1.
  /// </summary>
  public bool IsTurnOn() {    
    return PlayerPrefs.GetFloat(MUS_KEY, 1) > 0;
  }

  public float GetValue() {    
    return PlayerPrefs.GetFloat(MUS_KEY, 1);
  }

  public void FadeUp(float fadeTime) {
    this.volumeUp.TransitionTo(fadeTime);
  }

  public void FadeDown(float fadeTime) {
    this.volumeDown.TransitionTo(fadeTime);
  }
  
  #region MUSIC

  public void PlayMusic(AudioClip sound) {

    // The coroutine is started by name so that a transition still running can be stopped by name
    // before the new one starts.
    if (isTransition) {
      StopCoroutine("Coroutine_PlaySoundBackground");
    }    
    StartCoroutine("Coroutine_PlaySoundBackground", sound);

  }

  public void StopMusic() {    
    if (this.audioSource != null && this.audioSource.clip != null) {
      this.audioSource.Stop();
    }
  }

  /// <summary>
  /// With fadeTime 0.3 the mixer fades down for 0.3 s, the clip is swapped, and it fades up for
  /// another 0.3 s, so a change takes about 0.6 s.
  /// </summary>
  protected IEnumerator Coroutine_PlaySoundBackground(AudioClip sound) {

    isTransition = true;


    FadeDown(fadeTime);

    yield return new WaitForSeconds(fadeTime);

    audioSource.Stop();    
    audioSource.clip = sound;    
    audioSource.Play();

    FadeUp(fadeTime);

    yield return new WaitForSeconds(fadeTime);

    isTransition = false;

  }

  #endregion

  #region SFX

  public void PlaySfx(AudioClip clip) {    
    AudioElement element = FindFreeElement();
    element.Play(clip);
  }

  public void PlaySfx(SFX_ID id) {
    AudioElement element = FindFreeElement();
    // An id past the end of sfxClip, or one pointing at an empty slot, plays nothing.
    if ((int)id >= sfxClip.Length) {
      return;
    }
    if (sfxClip[(int)id] == null) {
      return;
    }
    element.Play(sfxClip[(int)id]);
  }

  /// <summary>
  /// Returns the last free element the scan finds. When all are busy, a new one is created from
  /// prefab under this object and added to the pool, which never shrinks.
  /// </summary>
  protected AudioElement FindFreeElement() {
    AudioElement audioElement = null;
    for (int i = 0; i < elements.Count; i++) {
      if (!elements[i].IsPlaying) {
        audioElement = elements[i];
      }
    }

    //nếu ko có cái nào free thì tạo mới 1 cái efx
    if (audioElement == null) {
      audioElement = Instantiate(prefab);
      audioElement.gameObject.transform.SetParent(gameObject.transform);
      elements.Add(audioElement);
    }

    return audioElement;
  }

  #endregion
}
