// Plays Unity's part and no more: runs the game component frame by frame, takes typed commands for
// touches, keys, axes and the car's physics (which Unity would run), and prints the screen.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text;
using UnityEngine;

public class Host
{
  public const float FRAME_TIME = 1f / 30;

  /// <summary>
  /// Starts the game as Unity would, with the named static switches of game (such as
  /// LOCAL_DESTINATIONS) turned on first.
  /// </summary>
  public Host(params string[] switches)
  {
    foreach (string name in switches)
      typeof(game).GetField(name).SetValue(null, true);
    new GameObject("game").AddComponent<game>();
    Frame();
  }

  /// <summary>
  /// One frame: Start once for new behaviours, then Update and OnGUI for every live one.
  /// </summary>
  public void Frame()
  {
    Time.frameCount++;
    Time.deltaTime = FRAME_TIME;
    foreach (MonoBehaviour behaviour in Live())
    {
      if (!behaviour.started)
      {
        behaviour.started = true;
        behaviour.Call("Start");
      }
    }
    foreach (MonoBehaviour behaviour in Live())
      behaviour.Call("Update");
    GUI.drawn.Clear();
    foreach (MonoBehaviour behaviour in Live())
      behaviour.Call("OnGUI");
  }

  static List<MonoBehaviour> Live()
  {
    return MonoBehaviour.live.FindAll(behaviour => GameObject.world.Contains(behaviour.gameObject));
  }

  public void Wait(float seconds)
  {
    for (int i = 0; i < Math.Round(seconds / FRAME_TIME) && !Application.quitting; i++)
      Frame();
  }

  /// <summary>
  /// Carries out one typed command and returns what it prints.
  /// </summary>
  public string Command(string line)
  {
    string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
    switch (words.Length == 0 ? "" : words[0])
    {
      case "":
        return "";
      case "wait":
        Wait(float.Parse(words[1], CultureInfo.InvariantCulture));
        return Application.quitting ? "the game quit\n" : "";
      case "click":
        return game.The.ui.Click(words[1]) ? "" : "no button " + words[1] + " on the screen\n";
      case "key":
        Input.Press(Enum.Parse<KeyCode>(words[1], true));
        return "";
      case "axis":
        Input.axes[words[1]] = float.Parse(words[2], CultureInfo.InvariantCulture);
        return "";
      case "car":
        FieldInfo field = typeof(CarValues).GetField(words[1]);
        field.SetValue(GameControlManager.carValues, field.FieldType == typeof(Vector3) ? game.ReadVector3(new StreamReader(new MemoryStream(Encoding.UTF8.GetBytes(words[2])))) : Convert.ChangeType(words[2], field.FieldType, CultureInfo.InvariantCulture));
        return "";
      case "show":
        return Show();
      default:
        return "unknown command " + words[0] + "; use wait, click, key, axis, car or show\n";
    }
  }

  /// <summary>
  /// The views and sprites on the screen, what the last frame drew, the objects in the world, the
  /// sounds played since the last show and the car.
  /// </summary>
  public string Show()
  {
    StringBuilder screen = new StringBuilder(game.The.ui.Print());
    foreach (string drawn in GUI.drawn)
      screen.AppendLine("drawn " + drawn);
    foreach (GameObject obj in GameObject.world)
      screen.AppendLine("object " + obj.name + " at " + obj.transform.position);
    foreach (string sound in AudioSource.played)
      screen.AppendLine("sound " + sound);
    AudioSource.played.Clear();
    screen.AppendLine("car at " + GameControlManager.carValues.position + " facing " + GameControlManager.carValues.eulerRotation);
    return screen.ToString();
  }

  public static void Main(string[] args)
  {
    Host host = new Host(args);
    Console.WriteLine("Commands: wait SECONDS, click NAME, key NAME, axis NAME VALUE, car FIELD VALUE, show");
    string line;
    while (!Application.quitting && (line = Console.ReadLine()) != null)
    {
      try
      {
        Console.Write(host.Command(line));
      }
      catch (Exception e)
      {
        Console.WriteLine("cannot do '" + line + "': " + e.Message);
      }
    }
  }
}
