using UnityEngine;

public class Explosion
{
  public enum Type
  {
    Medium
  }

  /// <summary>
  /// An instance of the explosion prefab Explosions/type at position, moving at velocity.
  /// </summary>
  public static GameObject Create(Vector3 position, Vector3 velocity, Type type)
  {
    GameObject obj = (GameObject)Object.Instantiate(Resources.Load("Explosions/" + type));
    obj.transform.position = position;
    obj.AddComponent<ConstantMovement>().velocity = velocity;
    return obj;
  }
}
