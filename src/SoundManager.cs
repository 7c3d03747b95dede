using UnityEngine;

/// <summary>
/// Plays the sound effects Sounds/SFX0, Sounds/SFX1 and so on by their index.
/// </summary>
public class SoundManager
{
  static SoundManager the;
  AudioSource source;

  public static SoundManager The()
  {
    if(the == null)
    {
      the = new SoundManager();
      the.source = new GameObject("SoundManager").AddComponent<AudioSource>();
    }
    return the;
  }

  public void PlaySFX(int index, float volume, bool oneShot)
  {
    AudioClip clip = (AudioClip)Resources.Load("Sounds/SFX" + index);
    if(oneShot)
    {
      source.PlayOneShot(clip, volume);
    }
    else
    {
      source.clip = clip;
      source.volume = volume;
      source.Play();
    }
  }
}
