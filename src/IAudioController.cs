using UnityEngine;

/// <summary>
/// I audio controller.
/// </summary>
public interface IAudioController
{
    /// <summary>
    /// Fades the up.
    /// </summary>
    /// <param name="fadeTime">Fade time.</param>
    void FadeUp(float fadeTime);

    /// <summary>
    /// Fades the down.
    /// </summary>
    /// <param name="fadeTime">Fade time.</param>
    void FadeDown(float fadeTime);

    /// <summary>
    /// Plaies the music.
    /// </summary>
    /// <param name="sound">Sound.</param>
    void PlayMusic(AudioClip sound);

    /// <summary>
    /// Plaies the sfx.
    /// </summary>
    /// <param name="clip">Clip.</param>
    void PlaySfx(AudioClip clip);

  // Sound music
  void StopMusic();

  // Control function that the A User can change
  void TurnOn();
  void TurnOff();
  bool IsTurnOn();
  void SetMusicValue(float value);
  float GetValue();
}
