/*
 * Pause pop-up over SlideOn: the constructor slides the pausePop view in at once, and Update reads
 * presses only after FinishedSlideIn has set displaying and pressTimer has then run down. Resume,
 * exit or Escape start the slide-out. The base's finished slide-out removes the view before
 * game.mainScreen.UnPause runs, so UnPause sees gameType already changed when exit was pressed.
 */
using UnityEngine;
using Priralin;

/// <summary>
/// Pause pop-up; resume or Escape unpauses, exit unpauses with gameType set to -1 so the front menu
/// opens.
/// </summary>
public class PausePop : SlideOn
{
  public bool displaying;

  private UIControl_Button buttonResume;
  private UIControl_Button buttonExit;
  public float pressTimer = 0.2f;

  public PausePop()
  {
    rootName = "pausePop";
    inTime = 0.4f;
    outTime = 0.4f;
    // The pop-up leaves the way it came: with the default onDirection (0,1), the view goes from
    // (0,0) back to (0,1).
    offDirection = onDirection;
    StartSlideIn();
  }

  public override void AddControls()
  {
    base.AddControls();
    buttonResume = game.The.ui.FindControl<UIControl_Button>("buttonResume");
    buttonExit = game.The.ui.FindControl<UIControl_Button>("buttonExit");
  }

  public override void FinishedSlideIn()
  {
    base.FinishedSlideIn();
    displaying = true;
  }

  public override void FinishedSlideOut()
  {
    base.FinishedSlideOut();
    game.mainScreen.UnPause();
  }

  public void CheckButtonPresses()
  {
    if(CheckCommonButtons())
      return;
    if(buttonResume != null && buttonResume.ClickedOnce())
    {
      StartSlideOut();
    }
    else if(buttonExit != null && buttonExit.ClickedOnce())
    {
      game.mainScreen.gameType = MainScreen.GAMETYPE_MAINMENU;
      StartSlideOut();
    }
    //  back
    if (Input.GetKeyDown(KeyCode.Escape))
    {
      StartSlideOut();
    }
  }

  public override void Update(float elapsed)
  {
    if(displaying)
    {
      if(pressTimer > 0)
      {
        pressTimer -= elapsed;
      }
      else
      {
        CheckButtonPresses();
      }
    }
    base.Update(elapsed);
  }
}
