using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Priralin;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// A game in a fresh persistentDataPath, started and played through the example host.
/// </summary>
public class Play : IDisposable
{
  public Host host;
  public string dir = Directory.CreateTempSubdirectory().FullName;

  public Play()
  {
    Environment.SetEnvironmentVariable("PERSISTENT_DATA_PATH", dir);
  }

  /// <summary>
  /// A new world, as a new run of the program: saves in dir stay.
  /// </summary>
  public Play Start(params string[] switches)
  {
    GameObject.world.Clear();
    MonoBehaviour.live.Clear();
    UISystem.sprites.Clear();
    AudioSource.played.Clear();
    GameControlManager.carValues = new CarValues();
    GameControlManager.Reset = Application.quitting = false;
    game.LOCAL_DESTINATIONS = game.LOCAL_COLLECABLES = game.DEBUG_DESTINATIONS = false;
    host = new Host(switches);
    return this;
  }

  public MainScreen Mode(string button)
  {
    Run("wait 1", "click " + button, "wait 1");
    return game.mainScreen;
  }

  public string Run(params string[] commands)
  {
    return string.Concat(commands.Select(host.Command));
  }

  /// <summary>
  /// The messages slid in over that many seconds, in order.
  /// </summary>
  public List<string> Messages(float seconds)
  {
    List<string> seen = new List<string>();
    for (int i = 0; i < seconds * 30; i++)
    {
      host.Frame();
      string text = game.The.ui.FindControl<UIControl_Label>("slide_text")?.text;
      if (text != null && (seen.Count == 0 || seen[^1] != text))
        seen.Add(text);
    }
    return seen;
  }

  public static string At(Vector3 v)
  {
    return FormattableString.Invariant($"{v.x},{v.y},{v.z}");
  }

  public void Dispose()
  {
    Directory.Delete(dir, true);
  }
}
