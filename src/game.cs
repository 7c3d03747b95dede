/*
 * Start sets the static The and then builds the UI system, music source, Destinations,
 * Collectables and MainScreen in that order, before initialising and activating the main screen.
 * Each Update advances those three with Time.deltaTime, and OnGUI hands drawing to the main
 * screen. Volumes are kept in PlayerPrefs on a 0 to MAX_VOLUME scale; the music volume is also
 * applied at once to the playing source.
 */
using System;
using System.Globalization;
using System.IO;
using UnityEngine;
using Priralin;

/// <summary>
/// The class Unity starts: creates the screens, checkpoints and barrels and runs them each frame.
/// </summary>
public class game : MonoBehaviour
{
  public static game The;
  public static MainScreen mainScreen;
  public static Destinations dest;
  public static Collectables collect;

  //  editor switches, all off for a player
  public static bool LOCAL_DESTINATIONS = false;
  public static bool LOCAL_COLLECABLES = false;
  public static bool DEBUG_DESTINATIONS = false;

  public const int MAX_VOLUME = 10;
  public const int NUM_BACKGROUNDS = 2;

  public UISystem ui;
  AudioSource music;
  int nextBackground = 0;

  public static int MusicVolume
  {
    get { return PlayerPrefs.GetInt("MusicVolume", MAX_VOLUME); }
    set
    {
      PlayerPrefs.SetInt("MusicVolume", Math.Clamp(value, 0, MAX_VOLUME));
      // The is null before Start, so the volume is then only saved. Setting 15 stores 10, which
      // gives a source volume of 1.0.
      if(The != null)
        The.music.volume = (float)MusicVolume / MAX_VOLUME;
    }
  }

  public static int EngineVolume
  {
    get { return PlayerPrefs.GetInt("EngineVolume", MAX_VOLUME); }
    set { PlayerPrefs.SetInt("EngineVolume", Math.Clamp(value, 0, MAX_VOLUME)); }
  }

  void Start()
  {
    The = this;
    ui = new UISystem();
    music = gameObject.AddComponent<AudioSource>();
    dest = new Destinations();
    collect = new Collectables();
    mainScreen = new MainScreen();
    mainScreen.Init();
    mainScreen.OnActivate();
  }

  void Update()
  {
    dest.Update(Time.deltaTime);
    collect.Update(Time.deltaTime);
    mainScreen.Update(Time.deltaTime);
  }

  void OnGUI()
  {
    mainScreen.OnGUI();
  }

  public void PlayNextBackground()
  {
    music.clip = (AudioClip)Resources.Load("Music/Background" + nextBackground);
    music.volume = (float)MusicVolume / MAX_VOLUME;
    music.Play();
    // This cycles Background0, Background1, then Background0 again.
    nextBackground = (nextBackground + 1) % NUM_BACKGROUNDS;
  }

  /// <summary>
  /// One vector a line, as "x,y,z" in the invariant culture.
  /// </summary>
  public static Vector3 ReadVector3(StreamReader file)
  {
    string[] parts = file.ReadLine().Split(',');
    // The line must hold at least three comma-separated numbers, or parsing throws; any extra
    // parts are ignored.
    return new Vector3(float.Parse(parts[0], CultureInfo.InvariantCulture),
                       float.Parse(parts[1], CultureInfo.InvariantCulture),
                       float.Parse(parts[2], CultureInfo.InvariantCulture));
  }

  public static void Write(StreamWriter file, Vector3 v)
  {
    file.WriteLine(string.Join(",", v.x.ToString(CultureInfo.InvariantCulture), v.y.ToString(CultureInfo.InvariantCulture), v.z.ToString(CultureInfo.InvariantCulture)));
  }

  /// <summary>
  /// Minutes and seconds, as m:ss; below zero shows 0:00.
  /// </summary>
  public static string FormatTime(int seconds)
  {
    seconds = Math.Max(seconds, 0);
    // Example: 125 gives 2:05.
    return (seconds / 60) + ":" + (seconds % 60).ToString("00");
  }
}
