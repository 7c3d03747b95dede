/*
 * The constructor slides in the statsPop view, and AddControls fills that view's labels from
 * PlayerPrefs, with 0 for a missing int key. Presses count only once the slide-in has ended and
 * pressTimer has run down. When the base has removed the view, game.mainScreen.ReturnToLastPopup
 * runs.
 */
using UnityEngine;
using Priralin;

/// <summary>
/// Shows the bests the game saves; back or Escape returns to the pop-up it was opened from.
/// </summary>
public class StatsPopup : SlideOn
{
  public bool displaying;

  private UIControl_Button buttonBack;
  public float pressTimer = 0.2f;

  public StatsPopup()
  {
    rootName = "statsPop";
    inTime = 0.4f;
    outTime = 0.4f;
    offDirection = onDirection;
    StartSlideIn();
  }

  public override void AddControls()
  {
    base.AddControls();
    buttonBack = game.The.ui.FindControl<UIControl_Button>("buttonBack", true);
    // Air and skid bests are kept in tenths of a second.
    SetStat("statAir", "Best Air: " + (PlayerPrefs.GetInt("Best_Air") / 10.0f) + "s");
    // Best_Skid is in the same tenths: a stored 37 prints as "Best Skid: 3.7s".
    SetStat("statSkid", "Best Skid: " + (PlayerPrefs.GetInt("Best_Skid") / 10.0f) + "s");
    // The trick name and score are joined with +, so with neither saved this reads "Best Trick:
    // +0".
    SetStat("statTrick", "Best Trick: " + PlayerPrefs.GetString("Best_Trick_Name") + "+" + PlayerPrefs.GetInt("Best_Trick_Score", 0));
    SetStat("statAttack", "Score Attack Best: " + PlayerPrefs.GetInt("BestAttackScore", 0));
    SetStat("statRace", "Challenge Best: " + PlayerPrefs.GetInt("BestRaceScore", 0));
    SetStat("statCheckpoints", "Challenge Checkpoints: " + PlayerPrefs.GetInt("BestRaceCheckPoints", 0));
    SetStat("statFreeride", "Freeride Score: " + PlayerPrefs.GetInt("Freeride_Score", 0));
  }

  void SetStat(string labelName, string text)
  {
    // Every label named in AddControls must exist in the view, since a null result would throw on
    // the next line.
    UIControl_Label label = game.The.ui.FindControl<UIControl_Label>(labelName, true);
    label.text = text;
  }

  public override void FinishedSlideIn()
  {
    base.FinishedSlideIn();
    displaying = true;
  }

  public override void FinishedSlideOut()
  {
    base.FinishedSlideOut();
    game.mainScreen.ReturnToLastPopup();
  }

  public void CheckButtonPresses()
  {
    if(buttonBack != null && buttonBack.ClickedOnce())
    {
      StartSlideOut();
    }
    if (Input.GetKeyDown(KeyCode.Escape))
    {
      StartSlideOut();
    }
  }

  public override void Update(float elapsed)
  {
    if(displaying)
    {
      // pressTimer is spent only once displaying is set, so its 0.2 seconds start after the
      // slide-in.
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
