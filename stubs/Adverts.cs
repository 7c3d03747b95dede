// Plain stand-in for the ad service: no ad is shown.
using System;

public static class Adverts
{
  public static void ShowFullscreen(Action onClosed)
  {
  }
}
