/*
 * A person who, once bought with money, multiplies one part type's output by BonusToGet through
 * Part.Multiplier; buying raises OnPersonBought with that part type.
 */
using System.Linq;

public class Person
{
  public bool bought;
  public int LvlThreshold;

  public static event Person.OnPersonBoughtEvent OnPersonBought;

  public int ID { get; set; }

  public Parts PartToUpgrade { get; set; }

  public float BonusToGet { get; set; }

  public double BaseCost { get; set; }

  public double CurrentCost
  {
    get
    {
      return this.BaseCost * GameController.Instance.YearMultiplier;
    }
  }

  public float CurrentBonus
  {
    get
    {
      // An unbought person gives 1, leaving the product in Part.Multiplier unchanged.
      if (!this.bought)
        return 1f;
      return this.BonusToGet;
    }
  }

  public bool IsVisible
  {
    get
    {
      // Shown only after loading finishes, while unbought, and once the matching part reaches
      // LvlThreshold.
      if (SaveController.Instance.loadedEverything && !this.bought)
      {
        Part part = StateController.Instance.AllCarParts.Where(p => p.Type == this.PartToUpgrade).FirstOrDefault();
        if (part.Level >= this.LvlThreshold)
          return true;
      }
      return false;
    }
  }

  public bool CanBeBought
  {
    get
    {
      return this.CurrentCost <= MoneyController.Instance.money;
    }
  }

  public void Buy()
  {
    if (!this.CanBeBought)
      return;
    PluginsController.Instance.LogProgress("BOUGHT_PERSON_" + this.ID);
    MoneyController.Instance.money -= this.CurrentCost;
    this.bought = true;
    Person.OnPersonBought(this.PartToUpgrade);
  }

  public delegate void OnPersonBoughtEvent(Parts part);
}
