using System;

/// <summary>
/// A team building whose level is bought with research points or money; at threshold levels its
/// model changes.
/// </summary>
public class Building
{
  protected int _level;
  private int _threshold2 = -1;
  private int _threshold3 = -1;
  private int _threshold4 = -1;
  private int _threshold5 = -1;
  private int _threshold6 = -1;

  public static event Building.OnBuildingLevelChangedEvent OnBuildingLevelChanged;

  public Buildings Type { get; set; }

  public double BaseCost { get; set; }

  /// <summary>
  /// Paid in research points when true, in money otherwise.
  /// </summary>
  public bool CostInRP { get; set; }

  public virtual double CurrentCost
  {
    get
    {
      // Same 25% per-level growth as parts and sponsors.
      return Math.Round(this.BaseCost * GameController.Instance.YearMultiplier * Math.Pow(1.25, this._level));
    }
  }

  public int Level
  {
    get
    {
      return this._level;
    }
    // Like Part.Level: fires the change event and swaps the model, at once while the save loads.
    set
    {
      this._level = value;
      if (Building.OnBuildingLevelChanged != null)
        Building.OnBuildingLevelChanged(this.Type);
      BuildingModelController.Instance.ChangeModel(this, !SaveController.Instance.loadedEverything);
    }
  }

  public bool CanBeBought
  {
    get
    {
      if (this.CostInRP)
        return MoneyController.Instance.researchPoints >= this.CurrentCost;
      return MoneyController.Instance.money >= this.CurrentCost;
    }
  }

  public void SetThresholds(params int[] t)
  {
    this._threshold2 = t[0];
    if (t.Length > 1)
      this._threshold3 = t[1];
    if (t.Length > 2)
      this._threshold4 = t[2];
    if (t.Length > 3)
      this._threshold5 = t[3];
    if (t.Length > 4)
      this._threshold6 = t[4];
  }

  public int GetModelNumber(int lvl = -1)
  {
    int level = this.Level;
    if (lvl > 0)
      level = lvl;
    if (level >= this._threshold6 && this._threshold6 > 0)
      return 6;
    if (level >= this._threshold5 && this._threshold5 > 0)
      return 5;
    if (level >= this._threshold4 && this._threshold4 > 0)
      return 4;
    if (level >= this._threshold3 && this._threshold3 > 0)
      return 3;
    if (level >= this._threshold2 && this._threshold2 > 0)
      return 2;
    return 1;
  }

  public bool IsThreshold(int lvl = -1)
  {
    int level = this.Level;
    if (lvl > 0)
      level = lvl;
    // Level 0 counts as a threshold, as for parts.
    return level == 0 || level == this._threshold2 || level == this._threshold3 || level == this._threshold4 || level == this._threshold5 || level == this._threshold6;
  }

  /// <summary>
  /// Clears the level without firing the event or changing the model.
  /// </summary>
  public void Reset()
  {
    this._level = 0;
  }

  public virtual void Buy()
  {
    if (!this.CanBeBought)
      return;
    if (this.CostInRP)
      MoneyController.Instance.researchPoints -= this.CurrentCost;
    else
      MoneyController.Instance.money -= this.CurrentCost;
    ++this.Level;
    MoneyController.Instance.RecalculateEverything();
    UIController.Instance.UpdatePartBuildingSponsor();
    if (this.Level != 1 && (this.Level % 10 != 0 || this.Level > 100))
      return;
    PluginsController.Instance.LogProgress("BOUGHT_" + this.Type.ToString().ToUpper() + "_LEVEL_" + this.Level);
  }

  public delegate void OnBuildingLevelChangedEvent(Buildings building);
}
