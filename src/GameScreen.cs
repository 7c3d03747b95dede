/*
 * Base for game screens that draws a full-screen black fade over them. FadeOut and FadeIn set the
 * timing, Update turns elapsed time into fadeAlpha, and OnGUI draws the black texture at that
 * alpha, which Init must load first. A fade-out calls OnFadedOut once, after its time is up and
 * OnGUI has drawn a fully opaque frame.
 */
using Priralin;
using UnityEngine;

public abstract class GameScreen : Messenger
{
  public const int MINIGAMES_POGO = 0;
  public const int MINIGAMES_MEMORY = 1;
  public const int MINIGAMES_SKATE = 2;
  public const int MINIGAMES_SING = 3;
  public const int NUM_MINIGAMES = 4;

  Texture fadeImage;
  public float fadeOutTime;
  float fadeInTime;
  float currentFadeTime;
  int fadeOutOption;
  float fadeAlpha;
  float overFade;
  bool hadBlackRender;
  bool calledCallback;
  public bool isZoo;
  
	public GameScreen()
	{
    fadeOutTime = -1;
    fadeInTime = -1;
    currentFadeTime = 0;
    fadeOutOption = -1;
    fadeAlpha = -1f;
    overFade = 0f;
    hadBlackRender = false;
  }

  public virtual void Init()
  {
    fadeImage = (Texture)Resources.Load("Graphics/BlankBlack");
  }

  public void FadeOut(float time,int opt = -1)
  {
    fadeOutTime = time;
    fadeInTime = -1;
    currentFadeTime = 0;
    fadeOutOption = opt;
    fadeAlpha = 0f;
    hadBlackRender = false;
    calledCallback = false;
  }
  public virtual void ForceMove(Vector2 pos)
  {}
  public virtual void StatsChanged()
  {}
  public void FadeIn(float time, int opt = -1)
  {
    fadeOutTime = -1f;
    fadeInTime = time;
    currentFadeTime = 0;
    fadeOutOption = opt;
    fadeAlpha = 1f;
  }
  public virtual void LoadRelativityContent()
  {}

  public virtual void OnGUI()
  {
    if(fadeAlpha <= 0f)
      return;

    float alpha = fadeAlpha;

    if(alpha >= 1f)
    {
      // Records that a fully black frame was drawn; Update waits for this before firing
      // OnFadedOut.
      hadBlackRender = true;
      alpha = 1f;
    }
    else
    {
      hadBlackRender = false;
    }
    
    GUI.color = new Color(1f, 1f, 1f, alpha);
    GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), fadeImage);
    GUI.color = new Color(1f, 1f, 1f, 1f);
  }

  public virtual void OnApplicationFocus(bool gain)
  {}
  public virtual void OnApplicationPause(bool start)
  {}
  public virtual void OnScreenResChanged()
  {}
  public virtual bool OnFadedOut(int option)
  {return false;}
  public virtual bool Update(float elapsed)
  {
    if(fadeOutTime > 0)
    {
      // Alpha is elapsed time over total time: with fadeOutTime 2 and 0.5 seconds gone, it is
      // 0.25. It is computed before currentFadeTime advances, so it runs one call behind.
      float used = fadeOutTime - currentFadeTime;
      float timeScale = used / fadeOutTime;
      fadeAlpha = 1 - timeScale;
      fadeAlpha *= 1f + overFade;
      currentFadeTime += elapsed;
      if(currentFadeTime > fadeOutTime && hadBlackRender)
      {
        if(!calledCallback)
        {
          OnFadedOut(fadeOutOption);
          calledCallback = true;
        }
        // Holding currentFadeTime at the end keeps alpha at 1 while overFade is 0, so the screen
        // stays black after the callback until FadeIn is called.
        currentFadeTime = fadeOutTime;
      }
    }
    else if(fadeInTime > 0)
    {
      float used = currentFadeTime - fadeInTime;
      // Runs from 1 down to 0: with fadeInTime 1 and 0.25 seconds gone, alpha is 0.75.
      float timeScale = used / -fadeInTime;
      fadeAlpha = timeScale;
      currentFadeTime += elapsed;
      if(currentFadeTime > fadeInTime)
      {
        fadeInTime = -1;
        currentFadeTime = 0f;
      }
    }
    else
    {
      // A value of -1 makes OnGUI draw nothing.
      fadeAlpha = -1f;
    }
    return false;
  }

  public virtual void OnActivate()
  {
  }

  public virtual void OnDeactivate()
  {
  }
}
