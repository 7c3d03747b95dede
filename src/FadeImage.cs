/*
 * Draws a sprite whose alpha moves toward targetAlpha at fadePerSec per second and is written into
 * the color string on each Update. Each step is clamped to elapsed * fadePerSec: at 2 per second
 * and 0.1 seconds elapsed, alpha moves at most 0.2, so a full fade takes 0.5 seconds.
 */
using System;
using UnityEngine;
using Priralin;

public class FadeImage : UISpriteHelper
{
  //Needed for fading effect
  public float timer;
  public Vector2 velocity = new Vector2(0,-0.1f);
  public float fadePerSec = 2f;
  public float currentAlpha = 1f;
  public float targetAlpha = 1f;
  public String path = String.Empty;
  
  public FadeImage()
  {
    width = "10%sw";
    height = "10%sw";
  }

  public void AddControl()
  {
    if(spriteDraw != null)
      return;
    RemoveSprite();
    color = "255,255,255," + (int)(255 * currentAlpha);
    AddSprite(path,"main",zOffset);
  }
  
  public void Update(float elapsed)
  {
    float delta = targetAlpha - currentAlpha;
    float mod = elapsed * fadePerSec;
    if (delta> mod)
      delta = mod;
    if (delta < -mod)
      delta = -mod;
    currentAlpha += delta;
    
    color = "255,255,255," + (int) (255f * currentAlpha);

    UpdateSprite(elapsed);
  }
}
