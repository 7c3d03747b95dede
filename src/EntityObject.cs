using UnityEngine;

/// <summary>
/// An instance of a prefab in the world.
/// </summary>
public class EntityObject
{
  GameObject obj;

  public EntityObject(string prefabPath)
  {
    obj = (GameObject)Object.Instantiate(Resources.Load(prefabPath));
  }

  public Transform GetTransform()
  {
    return obj.transform;
  }

  public void Disable()
  {
    Object.Destroy(obj);
  }
}
