/*
 * Front menu with three game-mode buttons. It slides in, waits briefly, sets
 * game.mainScreen.gameType from the clicked button and slides out. When the slide-out ends with
 * CHOICE_GAME, the main screen restarts in that mode. The race and free-ride buttons respond only
 * when MainScreen reports them unlocked; otherwise their labels show the unlock requirement.
 */
using UnityEngine;
using Priralin;

public class FrontMenuPop : SlideOn
{
  public const int CHOICE_GAME = 4;
  public bool displaying;

  private UIControl_Button buttonAttack;
  private UIControl_Button buttonRace;
  private UIControl_Button buttonFree;
  public float pressTimer = 0.2f;

  public FrontMenuPop()
  {
    rootName = "frontMenuPop";
    inTime = 0.4f;
    outTime = 0.4f;
    offDirection = onDirection;
    StartSlideIn();
  }

  public override void AddControls()
  {
    base.AddControls();
    buttonAttack = game.The.ui.FindControl<UIControl_Button>("buttonAttack");
    buttonRace = game.The.ui.FindControl<UIControl_Button>("buttonRace");
    buttonFree = game.The.ui.FindControl<UIControl_Button>("buttonFree");
    if(!game.mainScreen.IsChallengeUnlocked())
      buttonRace.SetTextInChildLabels("Locked (" + MainScreen.UNLOCK_CHALLENGE_POINTS + " points)");
    if(!game.mainScreen.IsFreerideUnlocked())
      buttonFree.SetTextInChildLabels("Locked (" + MainScreen.UNLOCK_FREERIDE_CHECKPOINTS + " checkpoints)");
  }

  public override void FinishedSlideIn()
  {
    base.FinishedSlideIn();
    // An advert is requested every time the slide-in ends, before button input is enabled.
    Adverts.ShowFullscreen(null);
    displaying = true;
  }

  public override void FinishedSlideOut()
  {
    base.FinishedSlideOut();
    if(choice == CHOICE_GAME)
    {
      game.mainScreen.Restart();
    }
  }

  public void CheckButtonPresses()
  {
    // A true result from CheckCommonButtons skips the mode buttons and Escape for this call.
    if(CheckCommonButtons())
      return;
    if(buttonAttack != null && buttonAttack.ClickedOnce())
    {
      game.mainScreen.gameType = MainScreen.GAMETYPE_SCOREATTACK;
      choice = CHOICE_GAME;
      StartSlideOut();
    }
    else if(buttonRace != null && buttonRace.ClickedOnce() && game.mainScreen.IsChallengeUnlocked())
    {
      game.mainScreen.gameType = MainScreen.GAMETYPE_RACE;
      choice = CHOICE_GAME;
      StartSlideOut();
    }
    else if(buttonFree != null && buttonFree.ClickedOnce() && game.mainScreen.IsFreerideUnlocked())
    {
      game.mainScreen.gameType = MainScreen.GAMETYPE_FREERIDE;
      choice = CHOICE_GAME;
      StartSlideOut();
    }
    //  back
    if (Input.GetKeyDown(KeyCode.Escape))
    {
      // Escape is checked even when a mode button was clicked in the same call, and it quits the
      // application.
      Application.Quit();
    }
  }

  public override void Update(float elapsed)
  {
    if(displaying)
    {
      // Buttons are read only after 0.2 seconds of display.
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
