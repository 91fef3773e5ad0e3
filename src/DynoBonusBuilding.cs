using System;

public class DynoBonusBuilding : Building
{
  /// <summary>
  /// Sponsors' money multiplier; compounds 2% per level, as the wind tunnel does for parts.
  /// </summary>
  public double Multiplier
  {
    get
    {
      return Math.Pow(1.02f, this.Level);
    }
  }
}
