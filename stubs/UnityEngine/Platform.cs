// Stand-in for the Unity engine's platform services: saved preferences, input, frame time,
// random numbers, the screen and immediate-mode drawing. The host presses keys, sets axes and
// the frame time, and reads what was drawn.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
  public static class Application
  {
    /// <summary>
    /// Set by Quit; the host stops when it sees it.
    /// </summary>
    public static bool quitting;

    /// <summary>
    /// PERSISTENT_DATA_PATH if the environment names it, else a folder under local application data.
    /// </summary>
    public static string persistentDataPath
    {
      get
      {
        string path = Environment.GetEnvironmentVariable("PERSISTENT_DATA_PATH");
        if (string.IsNullOrEmpty(path))
          path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "game");
        Directory.CreateDirectory(path);
        return path;
      }
    }

    public static void Quit()
    {
      quitting = true;
    }
  }

  /// <summary>
  /// Kept in one file, PlayerPrefs.txt in persistentDataPath, a "key=i:value" or "key=s:value" line each.
  /// </summary>
  public static class PlayerPrefs
  {
    static Dictionary<string, string> values = new Dictionary<string, string>();
    static string loadedFrom;

    static Dictionary<string, string> Values()
    {
      string file = Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt");
      if (file != loadedFrom)
      {
        loadedFrom = file;
        values.Clear();
        if (File.Exists(file))
          foreach (string line in File.ReadAllLines(file))
            values[line.Substring(0, line.IndexOf('='))] = line.Substring(line.IndexOf('=') + 1);
      }
      return values;
    }

    static void Set(string key, string value)
    {
      Values()[key] = value;
      List<string> lines = new List<string>();
      foreach (KeyValuePair<string, string> pair in values)
        lines.Add(pair.Key + "=" + pair.Value);
      File.WriteAllLines(loadedFrom, lines);
    }

    public static int GetInt(string key, int defaultValue = 0)
    {
      return Values().TryGetValue(key, out string v) && v.StartsWith("i:") ? int.Parse(v.Substring(2)) : defaultValue;
    }

    public static void SetInt(string key, int value)
    {
      Set(key, "i:" + value);
    }

    public static string GetString(string key, string defaultValue = "")
    {
      return Values().TryGetValue(key, out string v) && v.StartsWith("s:") ? v.Substring(2) : defaultValue;
    }

    public static void SetString(string key, string value)
    {
      Set(key, "s:" + value);
    }
  }

  public enum KeyCode
  {
    B,
    D,
    Escape
  }

  public static class Input
  {
    static Dictionary<KeyCode, int> downInFrame = new Dictionary<KeyCode, int>();
    public static Dictionary<string, float> axes = new Dictionary<string, float>();

    /// <summary>
    /// The key is down in the next frame only.
    /// </summary>
    public static void Press(KeyCode key)
    {
      downInFrame[key] = Time.frameCount + 1;
    }

    public static bool GetKeyDown(KeyCode key)
    {
      return downInFrame.TryGetValue(key, out int frame) && frame == Time.frameCount;
    }

    public static float GetAxis(string axisName)
    {
      return axes.TryGetValue(axisName, out float value) ? value : 0;
    }
  }

  public static class Time
  {
    public static float deltaTime;
    public static int frameCount;
  }

  public static class Random
  {
    static System.Random generator = new System.Random();

    public static int Range(int min, int max)
    {
      return generator.Next(min, max);
    }
  }

  public static class Screen
  {
    public static int width = 800;
    public static int height = 480;
  }

  public static class GUI
  {
    public static Color color = new Color(1, 1, 1, 1);
    /// <summary>
    /// What was drawn in the current frame, a line each; the host clears it every frame.
    /// </summary>
    public static List<string> drawn = new List<string>();

    public static void DrawTexture(Rect position, Texture image)
    {
      drawn.Add(FormattableString.Invariant($"{image?.name} alpha {color.a:0.00} at {position.x},{position.y} {position.width}x{position.height}"));
    }
  }
}
