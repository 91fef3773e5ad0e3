/*
 * A sponsor the player levels with research points to earn MPS. Buy spends CurrentCost, raises the
 * level and asks MoneyController to recalculate MPS. Each write to Level raises OnSponsorBought
 * with the ID.
 */
using System;
using System.Linq;

public class Sponsor
{
  private int _level;

  public static event Sponsor.OnSponsorBoughtEvent OnSponsorBought;

  public int ID { get; set; }

  public double BaseCost { get; set; }

  public double BaseMPS { get; set; }

  public string Name { get; set; }

  public double CurrentMPS
  {
    get
    {
      double mps = 0.0;
      // One rounded term per level, growing 3% a level: BaseMPS 100 with Multiplier 1 at level 2
      // gives 100 + 103 = 203.
      for (int index = 0; index < this._level; ++index)
        mps += Math.Round(this.BaseMPS * Math.Pow(1.03f, index) * this.Multiplier);
      return mps;
    }
  }

  public double Multiplier
  {
    get
    {
      // Unlike Part, no people factor in, and the Dyno multiplier stands where Part uses the wind
      // tunnel's.
      return GameController.Instance.resetBonus * StateController.Instance.Dyno.Multiplier * IAPController.Instance.EarningsBonus;
    }
  }

  public double CurrentCost
  {
    get
    {
      // Same 25% per-level growth as Part: BaseCost 200 at level 1 with year multiplier 1 gives
      // 250.
      return Math.Round(this.BaseCost * GameController.Instance.YearMultiplier * Math.Pow(1.25, this._level));
    }
  }

  public double SingleMPS
  {
    get
    {
      return Math.Round(this.BaseMPS * Math.Pow(1.03f, this._level) * this.Multiplier);
    }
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
      // Any write raises the event, while Reset writes the field and raises nothing.
      if (Sponsor.OnSponsorBought == null)
        return;
      Sponsor.OnSponsorBought(this.ID);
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
      // Shown once every sponsor with a lower ID has a level above 0.
      Sponsor[] boughtEarlierSponsors = StateController.Instance.AllSponsors.Where(s => s.ID < this.ID).Where(s => s.Level > 0).ToArray();
      Sponsor[] earlierSponsors = StateController.Instance.AllSponsors.Where(s => s.ID < this.ID).ToArray();
      return boughtEarlierSponsors.Length == earlierSponsors.Length;
    }
  }

  public void Reset()
  {
    this._level = 0;
  }

  public void Buy()
  {
    if (!this.CanBeBought)
      return;
    MoneyController.Instance.researchPoints -= this.CurrentCost;
    ++this.Level;
    MoneyController.Instance.RecalculateMPS();
    // Logged at level 1 and at every tenth level up to 100.
    if (this.Level != 1 && (this.Level % 10 != 0 || this.Level > 100))
      return;
    PluginsController.Instance.LogProgress("BOUGHT_SPONSOR_" + this.Name + "_LEVEL_" + this.Level);
  }

  public delegate void OnSponsorBoughtEvent(int id);
}
