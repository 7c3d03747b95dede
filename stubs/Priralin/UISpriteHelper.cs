// Small working replacement for the Priralin UI library's sprite helper: one sprite on the screen
// with its texture, color and position.
using UnityEngine;

namespace Priralin
{
  public class UISprite
  {
    public string name;
    public Texture texture;
    public float z;
    public string color;
    public Vector2 position;
  }

  public class UISpriteHelper
  {
    public string width;
    public string height;
    public string color = "255,255,255,255";
    public Vector2 position;
    public float zOffset;
    public UISprite spriteDraw;

    public void AddSprite(string path, string spriteName, float z)
    {
      spriteDraw = new UISprite { name = spriteName, texture = (Texture)Resources.Load(path), z = z, color = color, position = position };
      UISystem.sprites.Add(spriteDraw);
    }

    public void RemoveSprite()
    {
      if (spriteDraw == null)
        return;
      UISystem.sprites.Remove(spriteDraw);
      spriteDraw = null;
    }

    /// <summary>
    /// Applies color and position to the sprite.
    /// </summary>
    public void UpdateSprite(float elapsed)
    {
      if (spriteDraw == null)
        return;
      spriteDraw.color = color;
      spriteDraw.position = position;
    }
  }
}
