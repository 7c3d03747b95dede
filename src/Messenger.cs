/// <summary>
/// Receives what pop-ups report: a choice made, or a message slid off.
/// </summary>
public class Messenger
{
  public virtual void ChoiceMade(int choice, int param)
  {
  }

  public virtual void SlideFinished()
  {
  }
}
