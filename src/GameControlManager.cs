using UnityEngine;

/// <summary>
/// The car's state as its physics leaves it each frame.
/// </summary>
public class CarValues
{
  public Vector3 position;
  public Vector3 eulerRotation;
  public bool offGround;
  public bool skidding;
  public bool isChallenge;
  public float totalSpeed;
  public float forwardsSpeed;
  /// <summary>
  /// 1 upright, below 0 upside down.
  /// </summary>
  public float uprightLevel = 1;
  public int wheelsOnGround = 4;
}

/// <summary>
/// The car's shared state, and the flags that ask its physics to pause, reset to carValues, restart
/// or take an explosion's push.
/// </summary>
public class GameControlManager
{
  public static CarValues carValues = new CarValues();
  public static bool Paused;
  public static bool Reset;
  public static bool Restart;
  public static int Explode;
}
