/*
 * A building whose level raises a multiplier for part output. Buy pays in research points or money
 * as CostInRP says, raises the level, refreshes the parts UI and recalculates RPPS.
 */
using System;

public class WindTunnelBonusBuilding : Building
{
  public double multiplier
  {
    get
    {
      // Grows 2% a level: level 10 gives about 1.219.
      return Math.Pow(1.02f, this.Level);
    }
  }

  public override double CurrentCost
  {
    get
    {
      // Cost grows 20% a level.
      return this.BaseCost * GameController.Instance.YearMultiplier * Math.Pow(1.2f, this._level);
    }
  }

  public double NextMultiplier
  {
    get
    {
      // The step per level, about 0.02, the same at every level.
      return 1.02f - 1f;
    }
  }

  public override void Buy()
  {
    if (!this.CanBeBought)
      return;
    if (this.CostInRP)
      MoneyController.Instance.researchPoints -= this.CurrentCost;
    else
      MoneyController.Instance.money -= this.CurrentCost;
    ++this.Level;
    UIController.Instance.UpdateParts();
    MoneyController.Instance.RecalculateRPPS();
    if (this.Level != 1 && (this.Level % 10 != 0 || this.Level > 100))
      return;
    PluginsController.Instance.LogProgress("BOUGHT_WIND_TUNNEL_LEVEL_" + this.Level);
  }
}
