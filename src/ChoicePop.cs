/*
 * Shows a message with two buttons, waits for one click and reports it through the Messenger
 * passed in. The constructor starts the slide-in, AddControls fills the label and buttons, and
 * FinishedSlideIn enables input. Update then turns the first click into choice 1 or 2 and starts
 * the slide-out. FinishedSlideOut calls ChoiceMade with that choice and the caller's passParam.
 */
using System;
using Priralin;

public class ChoicePop : SlideOn
{
  public Messenger callback;
  public bool displaying;

  private UIControl_Label textLabel;
  private UIControl_Button button1;
  private UIControl_Button button2;
  private int passParam;

  public String text = String.Empty;
	public String buttonText1 = String.Empty;
  public String buttonText2 = String.Empty;
  /// <summary>
  /// Stays -1 unless Update saw a click, so ChoiceMade receives -1 for any slide-out that Update
  /// did not start.
  /// </summary>
  private int choicePopChoice = -1;
  public float pressTimer = 0.7f;

  public ChoicePop(Messenger pass, String txt, String but1, String but2, int passPar = 0)
  {
    rootName = "choicePop";
    inTime = 0.4f;
    outTime = 0.4f;
    passParam = passPar;
    offDirection = onDirection;
    callback = pass;
    text = txt;
    buttonText1 = but1;
    buttonText2 = but2;
		StartSlideIn();
  }

  public override void AddControls()
  {
    base.AddControls();
    textLabel = game.The.ui.FindControl<UIControl_Label>("message_text");
    textLabel.text = text;
    button1 = game.The.ui.FindControl<UIControl_Button>("button1");
    button1.SetTextInChildLabels(buttonText1);
    button2 = game.The.ui.FindControl<UIControl_Button>("button2");
    button2.SetTextInChildLabels(buttonText2);
	}

  public override void FinishedSlideIn()
  {
    base.FinishedSlideIn();
    displaying = true;
  }

  public override void FinishedSlideOut()
  {
    base.FinishedSlideOut();
    callback.ChoiceMade(choicePopChoice, passParam);
  }

  public override void Update(float elapsed)
  {
    if(displaying)
    {
      // Clicks count only after pressTimer has run down, which is 0.7 seconds of display by
      // default.
      if(pressTimer > 0)
      {
        pressTimer -= elapsed;
      }
      else
      { 
        if(button1 != null && button1.ClickedOnce())
        {
          choicePopChoice = 1;
          displaying = false;
          StartSlideOut();
        }
        else if(button2 != null && button2.ClickedOnce())
        {
          choicePopChoice = 2;
          displaying = false;
          StartSlideOut();
        }
      }
    }
    base.Update(elapsed);
  }
}
