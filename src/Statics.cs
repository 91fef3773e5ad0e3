/*
 * Quintic ease-in: t/b is the elapsed fraction, so t 1 of b 2 gives c + d × 0.03125.
 */
using UnityEngine;

public class Statics
{
  public static Vector3 Ease_In_Quintic(float t, float b, Vector3 c, Vector3 d)
  {
    t /= b;
    return d * t * t * t * t * t + c;
  }
}
