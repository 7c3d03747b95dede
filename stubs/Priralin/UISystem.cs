// Small working replacement for the Priralin UI library: builds control trees from the XML views in
// Resources/UI, keeps what is on the screen, takes the host's clicks and prints the screen.
using System.Collections.Generic;
using System.Text;
using System.Xml.Linq;
using UnityEngine;

namespace Priralin
{
  public class UISystem
  {
    /// <summary>
    /// The views on the screen, oldest first.
    /// </summary>
    public List<UIControl> controls = new List<UIControl>();
    public static List<UISprite> sprites = new List<UISprite>();

    /// <summary>
    /// A new control tree from the view Resources/UI/name: an element a control, Control, Container,
    /// Label or Button, with its name and text.
    /// </summary>
    public static T CreateControl<T>(string name) where T : UIControl
    {
      TextAsset view = (TextAsset)Resources.Load("UI/" + name);
      return (T)Build(XElement.Parse(view.text));
    }

    static UIControl Build(XElement element)
    {
      UIControl control;
      switch (element.Name.LocalName)
      {
        case "Label":
          control = new UIControl_Label { text = (string)element.Attribute("text") ?? "" };
          break;
        case "Button":
          control = new UIControl_Button();
          break;
        case "Container":
          control = new UIControl_Container();
          break;
        default:
          control = new UIControl();
          break;
      }
      control.name = (string)element.Attribute("name");
      foreach (XElement child in element.Elements())
        control.children.Add(Build(child));
      return control;
    }

    /// <summary>
    /// Puts the control on top of the screen; show and layer are taken in the callers' form only.
    /// </summary>
    public void Add<T>(T control, bool show, int layer) where T : UIControl
    {
      controls.Add(control);
    }

    public void Remove(UIControl control)
    {
      controls.Remove(control);
    }

    /// <summary>
    /// The control of that name and kind on the screen, newest view first, or null.
    /// </summary>
    public T FindControl<T>(string name, bool recursive = true) where T : UIControl
    {
      for (int i = controls.Count - 1; i >= 0; i--)
      {
        T found = controls[i].FindControl<T>(name, recursive);
        if (found != null)
          return found;
      }
      return null;
    }

    /// <summary>
    /// The host's touch on a button, named alone or as container/button: it reads as clicked in the
    /// next frame. False if no such button is shown.
    /// </summary>
    public bool Click(string name)
    {
      string[] path = name.Split('/');
      UIControl_Button button = path.Length == 1 ? FindControl<UIControl_Button>(name) : FindControl<UIControl>(path[0])?.FindControl<UIControl_Button>(path[1]);
      if (button == null)
        return false;
      button.clickFrame = Time.frameCount + 1;
      return true;
    }

    /// <summary>
    /// The renderer's part: each view with its labels' and buttons' texts, then each sprite with its alpha.
    /// </summary>
    public string Print()
    {
      StringBuilder screen = new StringBuilder();
      foreach (UIControl view in controls)
        view.Print(screen, "");
      foreach (UISprite sprite in sprites)
        screen.AppendLine("sprite " + sprite.texture?.name + " alpha " + (int.Parse(sprite.color.Split(',')[3]) / 255f).ToString("0.00", System.Globalization.CultureInfo.InvariantCulture));
      return screen.ToString();
    }
  }
}
