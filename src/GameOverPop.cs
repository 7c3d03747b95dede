/*
 * End-of-game prompt that shows two text lines with retry and exit buttons. After the slide-in it
 * enables input. Once 0.7 seconds of display have passed, a click records CHOICE_RESTART or
 * CHOICE_EXIT and starts the slide-out. When the slide-out ends, the main screen restarts or
 * unpauses.
 */
using System;
using UnityEngine;
using Priralin;

public class GameOverPop : SlideOn
{
  public const int CHOICE_RESTART = 4;
  public const int CHOICE_EXIT = 5;
  public bool displaying;

  private UIControl_Button buttonRetry;
  private UIControl_Button buttonExit;
  private String line1 = String.Empty;
  private String line2 = String.Empty;
  public float pressTimer = 0.7f;

  public GameOverPop(String l1, String l2)
  {
    rootName = "gameOverPop";
    inTime = 0.4f;
    outTime = 0.4f;
    line1 = l1;
    line2 = l2;
    offDirection = onDirection;
		StartSlideIn();
  }

  public override void AddControls()
  {
    base.AddControls();
    buttonRetry = game.The.ui.FindControl<UIControl_Button>("buttonRetry");
    buttonExit = game.The.ui.FindControl<UIControl_Button>("buttonExit");
    UIControl_Label label1 = game.The.ui.FindControl<UIControl_Label>("overLine1");
    label1.MakeInfoUnique();
    label1.text = line1;
    UIControl_Label label2 = game.The.ui.FindControl<UIControl_Label>("overLine2");
    label2.MakeInfoUnique();
    label2.text = line2;
    
  }

  public override void FinishedSlideIn()
  {
    base.FinishedSlideIn();
    displaying = true;

    //Unload to free space before ADS
    Resources.UnloadUnusedAssets();
    System.GC.Collect();
    Adverts.ShowFullscreen(null);
  }

  public override void FinishedSlideOut()
  {
    base.FinishedSlideOut();
    // Any other choice value leaves the main screen untouched after the slide-out.
    if(choice == CHOICE_RESTART)
    {
      game.mainScreen.Restart();
    }else if (choice == CHOICE_EXIT)
    {
      game.mainScreen.UnPause();
    }
  }

  /// <summary>
  /// Escape is read after the buttons, so if it is pressed in the same call as Retry it replaces
  /// the choice with CHOICE_EXIT.
  /// </summary>
  public void CheckButtonPresses()
  {
    if(CheckCommonButtons())
      return;
    if(buttonRetry != null && buttonRetry.ClickedOnce())
		{
      choice = CHOICE_RESTART;
			StartSlideOut();
    }
    else if(buttonExit != null && buttonExit.ClickedOnce())
		{
      // Exit and Escape set the main-menu game type right away; FinishedSlideOut then only calls
      // UnPause.
      game.mainScreen.gameType = MainScreen.GAMETYPE_MAINMENU;
      //UI SlideOut
      choice = CHOICE_EXIT;
			StartSlideOut();
    }
    //  back
    if (Input.GetKeyDown(KeyCode.Escape))
		{
      game.mainScreen.gameType = MainScreen.GAMETYPE_MAINMENU;
      //UI SlideOut
      choice = CHOICE_EXIT;
			StartSlideOut();
    }
  }

  public override void Update(float elapsed)
  {
    if(displaying)
    {
      // Input waits for 0.7 seconds of display.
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
