/*
 * StartSlideIn builds the view through the overridable AddControls and places it at its start.
 * Each Update then moves it by the elapsed share of inTime or outTime, and at the end calls
 * FinishedSlideIn or FinishedSlideOut; the latter removes the view unless overridden. Subclasses
 * run their own timers in Update and then call the base.
 */
using UnityEngine;
using Priralin;

/// <summary>
/// Base of every pop-up: opens the view rootName and slides it in from onDirection, and later out
/// towards offDirection, a screen away at the start or end of each slide.
/// </summary>
public class SlideOn
{
  public const int SLIDE_NONE = 0;
  public const int SLIDE_IN = 1;
  public const int SLIDE_OUT = 2;

  public string rootName;
  public float inTime;
  public float outTime;
  public Vector2 onDirection = new Vector2(0, 1);
  public Vector2 offDirection = new Vector2(0, -1);
  public int choice = -1;

  public UIControl root;
  int sliding = SLIDE_NONE;
  float slideTimer;

  public void StartSlideIn()
  {
    AddControls();
    sliding = SLIDE_IN;
    slideTimer = 0;
    Place(onDirection, 1);
  }

  public void StartSlideOut()
  {
    sliding = SLIDE_OUT;
    slideTimer = 0;
  }

  public virtual void Update(float elapsed)
  {
    if(sliding == SLIDE_NONE)
      return;
    slideTimer += elapsed;
    float slideTime = sliding == SLIDE_IN ? inTime : outTime;
    // done is the fraction of the slide, capped at 1, and a zero or negative time ends the slide
    // at once. Example: inTime 0.4 and slideTimer 0.1 give done 0.25, so a slide-in sits at
    // onDirection times 0.75.
    float done = slideTime > 0 ? System.Math.Min(slideTimer / slideTime, 1) : 1;
    if(sliding == SLIDE_IN)
      Place(onDirection, 1 - done);
    else
      Place(offDirection, done);
    if(done < 1)
      return;
    // sliding is cleared before the callback, so a slide that the callback starts is kept.
    int finished = sliding;
    sliding = SLIDE_NONE;
    if(finished == SLIDE_IN)
      FinishedSlideIn();
    else
      FinishedSlideOut();
  }

  void Place(Vector2 direction, float away)
  {
    if(root != null)
      root.position = new Vector2(direction.x * away, direction.y * away);
  }

  public virtual void AddControls()
  {
    root = UISystem.CreateControl<UIControl>(rootName);
    game.The.ui.Add<UIControl>(root, true, -1);
  }

  public virtual void FinishedSlideIn()
  {
  }

  public virtual void FinishedSlideOut()
  {
    RemoveControls();
  }

  public virtual void RemoveControls()
  {
    if(root == null)
      return;
    game.The.ui.Remove(root);
    // Nulling root makes a later Cleanup remove nothing twice and stops Place moving a removed
    // view.
    root = null;
  }

  public virtual void Cleanup()
  {
    RemoveControls();
  }

  /// <summary>
  /// Opens options, help or stats when this pop-up's button for it was clicked.
  /// </summary>
  public bool CheckCommonButtons()
  {
    if(Pressed("buttonOptions"))
      game.mainScreen.SwitchToOptions();
    else if(Pressed("buttonHelp"))
      game.mainScreen.SwitchToHelp();
    else if(Pressed("buttonStats"))
      game.mainScreen.SwitchToStats();
    else
      return false;
    return true;
  }

  bool Pressed(string buttonName)
  {
    UIControl_Button button = root == null ? null : root.FindControl<UIControl_Button>(buttonName, true);
    return button != null && button.ClickedOnce();
  }
}
