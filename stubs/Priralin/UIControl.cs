// Small working replacement for the Priralin UI library's controls: a tree of named controls,
// labels with text and a shared or own info, and buttons that the host clicks.
using System.Collections.Generic;
using System.Text;
using UnityEngine;

namespace Priralin
{
  public class UIControl
  {
    public string name;
    public Vector2 position;
    public List<UIControl> children = new List<UIControl>();

    /// <summary>
    /// The control of that name and kind below this one, or null; only direct children unless recursive.
    /// </summary>
    public T FindControl<T>(string controlName, bool recursive = true) where T : UIControl
    {
      foreach (UIControl child in children)
      {
        if (child.name == controlName && child is T found)
          return found;
        T below = recursive ? child.FindControl<T>(controlName, true) : null;
        if (below != null)
          return below;
      }
      return null;
    }

    public virtual void Print(StringBuilder screen, string indent)
    {
      screen.AppendLine(indent + "[" + name + "]" + (position.x != 0 || position.y != 0 ? " sliding at " + position : ""));
      foreach (UIControl child in children)
        child.Print(screen, indent + "  ");
    }
  }

  public class UIControl_Container : UIControl
  {
  }

  public class UILabelInfo
  {
    public string color = "255,255,255,255";
  }

  public class UIControl_Label : UIControl
  {
    static UILabelInfo shared = new UILabelInfo();
    public string text = "";
    public UILabelInfo info = shared;

    public void MakeInfoUnique()
    {
      info = new UILabelInfo { color = info.color };
    }

    public override void Print(StringBuilder screen, string indent)
    {
      screen.AppendLine(indent + (name == null ? "" : name + ": ") + text + (info.color != shared.color ? " (color " + info.color + ")" : ""));
    }
  }

  public class UIControl_Button : UIControl
  {
    public int clickFrame = -1;
    int takenFrame = -1;

    public bool Clicked()
    {
      return clickFrame == Time.frameCount;
    }

    /// <summary>
    /// True once for each click.
    /// </summary>
    public bool ClickedOnce()
    {
      if (!Clicked() || takenFrame == clickFrame)
        return false;
      takenFrame = clickFrame;
      return true;
    }

    public void SetTextInChildLabels(string text)
    {
      foreach (UIControl child in children)
        if (child is UIControl_Label label)
          label.text = text;
    }

    public override void Print(StringBuilder screen, string indent)
    {
      StringBuilder caption = new StringBuilder();
      foreach (UIControl child in children)
        if (child is UIControl_Label label)
          caption.Append(label.text);
      screen.AppendLine(indent + "button " + name + ": " + caption);
    }
  }
}
