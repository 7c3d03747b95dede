/*
 * A message pop-up. It starts at (1,0), and during AddControls it writes text into the label
 * slide_text. After the slide-in it counts down SHOW_TIME, then leaves towards (-1,0). When the
 * base has removed the view, messenger.SlideFinished runs, so messenger must not be null.
 */
using Priralin;

/// <summary>
/// One queued message: slides in, stays long enough to read, slides out, then tells its messenger.
/// </summary>
public class SlideText : SlideOn
{
  public const float SHOW_TIME = 1.5f;

  public Messenger messenger;
  public string text;
  /// <summary>
  /// Starting at -1 keeps the countdown idle until the slide-in has finished.
  /// </summary>
  float showTimer = -1;

  public SlideText(Messenger pass, string txt)
  {
    rootName = "slideText";
    inTime = 0.25f;
    outTime = 0.25f;
    onDirection = new UnityEngine.Vector2(1, 0);
    offDirection = new UnityEngine.Vector2(-1, 0);
    messenger = pass;
    // This is set before StartSlideIn because its AddControls reads text.
    text = txt;
    StartSlideIn();
  }

  public override void AddControls()
  {
    base.AddControls();
    root.FindControl<UIControl_Label>("slide_text", true).text = text;
  }

  public override void FinishedSlideIn()
  {
    base.FinishedSlideIn();
    showTimer = SHOW_TIME;
  }

  public override void FinishedSlideOut()
  {
    base.FinishedSlideOut();
    messenger.SlideFinished();
  }

  public override void Update(float elapsed)
  {
    if(showTimer > 0)
    {
      showTimer -= elapsed;
      if(showTimer <= 0)
        StartSlideOut();
    }
    base.Update(elapsed);
  }
}
