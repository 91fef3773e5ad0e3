using System;

public class OfficeBonusBuilding : Building
{
  /// <summary>
  /// Share of the income earned while the game is closed: 10% at level 0 and one point more per
  /// level, up to all of it at level 90.
  /// </summary>
  public float CurrentBonus
  {
    get
    {
      return Math.Min(1f, 0.1f + 0.01f * this.Level);
    }
  }
}
