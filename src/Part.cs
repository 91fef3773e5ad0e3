/*
 * Models one upgradable car part: its level sets its RPPS yield, what the next level costs and
 * which car model is shown. Buy checks and spends research points and raises the level through the
 * Level setter. That setter raises OnPartLevelChanged and asks CarModelController to change the
 * model, and Buy then asks MoneyController to recalculate RPPS. The static fields hold a speed
 * bonus pooled over all parts in StateController; RecalculateTotalSpeedBonus must run before
 * SpeedBonus gives a nonzero value.
 */
using GameAnalyticsSDK;
using System;
using System.Linq;

public class Part
{
  public static float totalWeight;
  public static float onePartMultiplier;
  public static float totalSpeedBonus;
  private int _level;
  private int _threshold2 = -1;
  private int _threshold3 = -1;
  private int _threshold4 = -1;
  private int _threshold5 = -1;
  private int _threshold6 = -1;

  public static event Part.OnPartLevelChangedEvent OnPartLevelChanged;

  public static void RecalculateTotalSpeedBonus()
  {
    float speedBonus = 1f;
    // Weight grows evenly with Type, so when the parts run evenly in Type from first to last
    // entry, the mean of the end weights times the count is the sum of all weights.
    // onePartMultiplier then makes the total tend toward 1 + 0.87572 as every level grows.
    Part.totalWeight = (StateController.Instance.AllCarParts[0].Weight + StateController.Instance.AllCarParts[StateController.Instance.AllCarParts.Length - 1].Weight) / 2f * StateController.Instance.AllCarParts.Length;
    Part.onePartMultiplier = 0.87572f / Part.totalWeight;
    foreach (Part part in StateController.Instance.AllCarParts)
      speedBonus += part.SpeedBonus;
    Part.totalSpeedBonus = speedBonus;
  }

  public Parts Type { get; set; }

  public double BaseCost { get; set; }

  public double BaseRPPS { get; set; }

  public string ResourcesName { get; set; }

  public object[] Thresholds
  {
    get
    {
      return new object[]
      {
        this._threshold2,
        this._threshold3,
        this._threshold4,
        this._threshold5,
        this._threshold6
      };
    }
  }

  /// <summary>
  /// Sums one rounded term per level owned, growing 2% a level: BaseRPPS 10 with Multiplier 1 at
  /// level 3 gives 10 + 10 + 10 = 30, since 10.2 and 10.404 round to 10.
  /// </summary>
  public double CurrentRPPS
  {
    get
    {
      double rpps = 0.0;
      for (int index = 0; index < this._level; ++index)
        rpps += Math.Round(this.BaseRPPS * Math.Pow(1.02f, index) * this.Multiplier);
      return rpps;
    }
  }

  /// <summary>
  /// Grows 25% a level: BaseCost 100 with year multiplier 1 at level 2 gives 156.25, rounded to
  /// 156.
  /// </summary>
  public double CurrentCost
  {
    get
    {
      return Math.Round(this.BaseCost * GameController.Instance.YearMultiplier * Math.Pow(1.25, this._level));
    }
  }

  /// <summary>
  /// The term the next level would add, at the current Multiplier.
  /// </summary>
  public double SingleRPPS
  {
    get
    {
      return Math.Round(this.BaseRPPS * Math.Pow(1.02f, this._level) * this.Multiplier);
    }
  }

  public double Multiplier
  {
    get
    {
      double multiplier = 1.0;
      // Bought people assigned to this part multiply in their bonus; the others give 1.
      foreach (Person person in StateController.Instance.AllPeople.Where(p => p.PartToUpgrade == this.Type))
        multiplier *= person.CurrentBonus;
      return multiplier * GameController.Instance.resetBonus * StateController.Instance.WindTunnel.multiplier * IAPController.Instance.EarningsBonus;
    }
  }

  public float Weight
  {
    get
    {
      // Type 0 weighs 0.5 and each later Type adds 0.1.
      return (float) (1.0 + 0.2f * (double) this.Type) / 2f;
    }
  }

  public float SpeedBonus
  {
    get
    {
      // Level 1 gives 0 and level 4 gives 0.75 of the part's share; level 0 returns early.
      if (this.Level == 0)
        return 0.0f;
      return (1f - 1f / this.Level) * Part.onePartMultiplier * this.Weight;
    }
  }

  public int MaxThreshold
  {
    get
    {
      return Math.Max(this._threshold2, Math.Max(this._threshold3, Math.Max(this._threshold4, Math.Max(this._threshold5, this._threshold6))));
    }
  }

  /// <summary>
  /// Fills thresholds from the second model upward; at least one value is needed, and any not given
  /// keep -1.
  /// </summary>
  public void SetThresholds(params int[] t)
  {
    this._threshold2 = t[0];
    if (t.Length > 1)
      this._threshold3 = t[1];
    if (t.Length > 2)
      this._threshold4 = t[2];
    if (t.Length > 3)
      this._threshold5 = t[3];
    if (t.Length <= 4)
      return;
    this._threshold6 = t[4];
  }

  /// <summary>
  /// A lvl of 0 or less means the current level. Thresholds of 0 or less are skipped: with 10 and
  /// 25 set, level 30 gives 3 and level 5 gives 1.
  /// </summary>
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

  /// <summary>
  /// True at level 0 or exactly on a set threshold.
  /// </summary>
  public bool IsThreshold(int lvl = -1)
  {
    int level = this.Level;
    if (lvl > 0)
      level = lvl;
    if (level != 0 && level != this._threshold2 && (level != this._threshold3 && level != this._threshold4) && (level != this._threshold5 && level != this._threshold6))
      return false;
    return true;
  }

  public int Level
  {
    get
    {
      return this._level;
    }
    set
    {
      this._level = value;
      if (Part.OnPartLevelChanged != null)
        Part.OnPartLevelChanged(this.Type);
      CarModelController.Instance.ChangeModel(this, !SaveController.Instance.loadedEverything);
    }
  }

  public bool CanBeBought
  {
    get
    {
      return MoneyController.Instance.researchPoints >= this.CurrentCost;
    }
  }

  public bool IsVisible
  {
    get
    {
      // A part is shown once every part of lower Type has a level above 0; with none lower it is
      // always shown.
      Part[] boughtEarlierParts = StateController.Instance.AllCarParts.Where(cp => cp.Type < this.Type).Where(cp => cp.Level > 0).ToArray();
      Part[] earlierParts = StateController.Instance.AllCarParts.Where(cp => cp.Type < this.Type).ToArray();
      return boughtEarlierParts.Length == earlierParts.Length;
    }
  }

  /// <summary>
  /// Writes the field, not Level, so no event is raised and no model change is asked for.
  /// </summary>
  public void Reset()
  {
    this._level = 0;
  }

  public void Buy()
  {
    if (!this.CanBeBought)
      return;
    double cost = this.CurrentCost;
    // Clamped because the analytics call takes a float and costs can exceed its range.
    float analyticsCost = cost > float.MaxValue ? float.MaxValue : (float) cost;
    PluginsController.Instance.RegisterCurrencyEvent(GAResourceFlowType.Sink, "RP", analyticsCost, "ingame", this.Type.ToString());
    // CurrentCost is read again after the check, before the level changes, so it matches cost.
    MoneyController.Instance.researchPoints -= this.CurrentCost;
    ++this.Level;
    MoneyController.Instance.RecalculateRPPS();
    // Progress is logged at level 1 and at every tenth level up to 100.
    if (this.Level != 1 && (this.Level % 10 != 0 || this.Level > 100))
      return;
    PluginsController.Instance.LogProgress("PART_" + this.Type + "_BOUGHT_LEVEL_" + this.Level);
  }

  public delegate void OnPartLevelChangedEvent(Parts part);
}
