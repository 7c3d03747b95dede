// Stand-in for the Unity engine's math types: only the members the game calls, doing the real
// arithmetic (rotations are handed on to System.Numerics).
using System;

namespace UnityEngine
{
  public struct Vector3
  {
    public float x, y, z;

    public Vector3(float x, float y, float z)
    {
      this.x = x;
      this.y = y;
      this.z = z;
    }

    public static Vector3 zero { get { return new Vector3(0, 0, 0); } }
    public float sqrMagnitude { get { return x * x + y * y + z * z; } }
    public float magnitude { get { return (float)Math.Sqrt(sqrMagnitude); } }

    public void Normalize()
    {
      float m = magnitude;
      this = m > 1e-5f ? this * (1f / m) : zero;
    }

    public static float Dot(Vector3 a, Vector3 b)
    {
      return a.x * b.x + a.y * b.y + a.z * b.z;
    }

    public static Vector3 Cross(Vector3 a, Vector3 b)
    {
      return new Vector3(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x);
    }

    public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
    public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }
    public static Vector3 operator -(Vector3 a) { return new Vector3(-a.x, -a.y, -a.z); }
    public static Vector3 operator *(Vector3 a, float d) { return new Vector3(a.x * d, a.y * d, a.z * d); }

    public override string ToString()
    {
      // Prints up to two decimals and drops trailing zeros, unlike Unity, which pads to a fixed
      // number of decimals.
      return FormattableString.Invariant($"({x:0.##}, {y:0.##}, {z:0.##})");
    }
  }

  public struct Vector2
  {
    public float x, y;

    public Vector2(float x, float y)
    {
      this.x = x;
      this.y = y;
    }

    public override string ToString()
    {
      return FormattableString.Invariant($"({x:0.##}, {y:0.##})");
    }
  }

  public struct Quaternion
  {
    System.Numerics.Quaternion q;

    const float DEG = (float)(Math.PI / 180);

    /// <summary>
    /// Rotates about z, then x, then y, as Unity does.
    /// </summary>
    public static Quaternion Euler(Vector3 euler)
    {
      return new Quaternion { q = System.Numerics.Quaternion.CreateFromYawPitchRoll(euler.y * DEG, euler.x * DEG, euler.z * DEG) };
    }

    public static Quaternion FromToRotation(Vector3 from, Vector3 to)
    {
      from.Normalize();
      to.Normalize();
      Vector3 axis = Vector3.Cross(from, to);
      float w = 1 + Vector3.Dot(from, to);
      // Opposite directions: half a turn about the axis at right angles to from nearest to up.
      if (w < 1e-6f)
      {
        axis = new Vector3(0, 1, 0) - from * from.y;
        if (axis.sqrMagnitude < 1e-6f)
          axis = new Vector3(1, 0, 0);
        w = 0;
      }
      return new Quaternion { q = System.Numerics.Quaternion.Normalize(new System.Numerics.Quaternion(axis.x, axis.y, axis.z, w)) };
    }

    /// <summary>
    /// Angles in degrees, each in 0..360, read back in the order Euler applies them.
    /// </summary>
    public Vector3 eulerAngles
    {
      get
      {
        float sinX = Math.Clamp(2 * (q.W * q.X - q.Y * q.Z), -1f, 1f);
        float ax = (float)Math.Asin(sinX);
        float ay = (float)Math.Atan2(2 * (q.W * q.Y + q.X * q.Z), 1 - 2 * (q.X * q.X + q.Y * q.Y));
        float az = (float)Math.Atan2(2 * (q.W * q.Z + q.X * q.Y), 1 - 2 * (q.X * q.X + q.Z * q.Z));
        return new Vector3(Degrees(ax), Degrees(ay), Degrees(az));
      }
    }

    static float Degrees(float radians)
    {
      // Rounds to four decimals before wrapping into 0..360, which Unity does not do, so tiny
      // float errors read back here as whole angles.
      return ((float)Math.Round(radians / DEG, 4) % 360 + 360) % 360;
    }

    public static Vector3 operator *(Quaternion rotation, Vector3 v)
    {
      System.Numerics.Vector3 r = System.Numerics.Vector3.Transform(new System.Numerics.Vector3(v.x, v.y, v.z), rotation.q);
      return new Vector3(r.X, r.Y, r.Z);
    }
  }

  public struct Color
  {
    public float r, g, b, a;

    public Color(float r, float g, float b, float a)
    {
      this.r = r;
      this.g = g;
      this.b = b;
      this.a = a;
    }
  }

  public struct Rect
  {
    public float x, y, width, height;

    public Rect(float x, float y, float width, float height)
    {
      this.x = x;
      this.y = y;
      this.width = width;
      this.height = height;
    }
  }
}
