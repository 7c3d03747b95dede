// Stand-in for the Unity engine's scene: objects, their transforms and behaviours, and the assets
// that Resources.Load reads from the Resources folder beside the program. The host runs the live
// behaviours and lists the live objects.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace UnityEngine
{
  public class Object
  {
    public string name;

    public static Object Instantiate(Object original)
    {
      GameObject source = (GameObject)original;
      GameObject copy = new GameObject(source.name);
      copy.transform.position = source.transform.position;
      copy.transform.localEulerAngles = source.transform.localEulerAngles;
      copy.transform.localScale = source.transform.localScale;
      return copy;
    }

    public static void Destroy(GameObject obj)
    {
      GameObject.world.Remove(obj);
    }
  }

  public class GameObject : Object
  {
    /// <summary>
    /// Every object in the world, oldest first; a prefab loaded as an asset is not in it.
    /// </summary>
    public static List<GameObject> world = new List<GameObject>();
    public Transform transform = new Transform();

    public GameObject(string name)
    {
      this.name = name;
      world.Add(this);
    }

    internal GameObject(string name, bool asset)
    {
      this.name = name;
    }

    public T AddComponent<T>() where T : Component, new()
    {
      T component = new T();
      component.gameObject = this;
      if (component is MonoBehaviour behaviour)
        MonoBehaviour.live.Add(behaviour);
      return component;
    }
  }

  public class Transform
  {
    public Vector3 position;
    public Vector3 localEulerAngles;
    public Vector3 localScale = new Vector3(1, 1, 1);

    public Vector3 localPosition
    {
      get { return position; }
      set { position = value; }
    }
  }

  public class Component : Object
  {
    public GameObject gameObject;
  }

  public class MonoBehaviour : Component
  {
    /// <summary>
    /// Every behaviour added so far; the host runs those whose object is still in the world.
    /// </summary>
    public static List<MonoBehaviour> live = new List<MonoBehaviour>();
    public bool started;

    /// <summary>
    /// Calls this behaviour's method of that name, private or public, if it has one.
    /// </summary>
    public void Call(string method)
    {
      MethodInfo m = GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes);
      if (m != null)
        m.Invoke(this, null);
    }
  }

  public class TextAsset : Object
  {
    public string text;
  }

  public class Texture : Object
  {
  }

  public class AudioClip : Object
  {
  }

  /// <summary>
  /// Plays nothing: each clip it is asked to play is noted in played, for the host to print.
  /// </summary>
  public class AudioSource : Component
  {
    public static List<string> played = new List<string>();
    public AudioClip clip;
    public float volume = 1;

    public void Play()
    {
      played.Add(clip.name + " at " + volume);
    }

    public void PlayOneShot(AudioClip oneShot, float scale)
    {
      played.Add(oneShot.name + " at " + scale);
    }
  }

  public static class Resources
  {
    static Dictionary<string, Object> loaded = new Dictionary<string, Object>();

    public static Object Load(string path)
    {
      if (loaded.TryGetValue(path, out Object asset))
        return asset;
      string file = Path.Combine(AppContext.BaseDirectory, "Resources", path);
      string[] found = Directory.Exists(Path.GetDirectoryName(file)) ? Directory.GetFiles(Path.GetDirectoryName(file), Path.GetFileName(file) + ".*") : new string[0];
      if (found.Length == 0)
        return null;
      string name = Path.GetFileName(path);
      switch (Path.GetExtension(found[0]))
      {
        case ".txt":
        case ".xml":
          asset = new TextAsset { name = name, text = File.ReadAllText(found[0]) };
          break;
        case ".png":
          asset = new Texture { name = name };
          break;
        case ".prefab":
          asset = new GameObject(name, true);
          break;
        case ".wav":
          asset = new AudioClip { name = name };
          break;
        default:
          return null;
      }
      loaded[path] = asset;
      return asset;
    }

    public static void UnloadUnusedAssets()
    {
      loaded.Clear();
    }
  }
}
