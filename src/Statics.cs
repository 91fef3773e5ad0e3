using UnityEngine;

public class Statics
{
  public static Vector3 Ease_In_Quintic(float t, float b, Vector3 c, Vector3 d)
  {
    Vector3 v = d;
    // t becomes the normalised time; the result is d*t^5 + c.
    float num = t / b;
    t = num;
    return v * num * t * t * t * t + c;
  }
}
