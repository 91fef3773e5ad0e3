/*
 * Serializable running statistics saved inside SaveClass: tap counts, research points and money
 * earned and spent by source, peaks, game starts and play time.
 */
using System;

[Serializable]
public class Stats
{
  public int taps;
  public int tapsOnCar;
  public double totalRPEarned;
  public double totalRPSpent;
  public double maxRPs;
  public double RPEarnedFromTapping;
  public double RPEarnedFromAds;
  public double RPEarnedFromDriving;
  public double totalMoneyEarned;
  public double totalMoneySpent;
  public double maxMoney;
  public double moneySpentOnDriving;
  public int noOfGameStarts;
  public float timeSpentInGame;
  /// <summary>
  /// Research points earned per part, one field per part, as with the part levels in SaveClass.
  /// </summary>
  public double FTiresTotalRP;
  public double FSuspensionTotalRPn;
  public double SteeringTotalRP;
  public double ExhaustTotalRP;
  public double RSuspensionTotalRP;
  public double ElectronicsTotalRP;
  public double RTiresTotalRP;
  public double CoolingTotalRP;
  public double ChasisTotalRP;
  public double FWingTotalRP;
  public double FluidsTotalRP;
  public double BrakesTotalRP;
  public double GearboxTotalRP;
  public double RWingTotalRP;
  public double ERSTotalRP;
  public double AerodynamicsTotalRP;
  public double EngineTotalRP;
  public double TurboTotalRP;
  public double DiffuserTotalRP;
  /// <summary>
  /// Money totals for S1 to S20, paired by number with the S levels in SaveClass.
  /// </summary>
  public double S1TotalMoney;
  public double S2TotalMoney;
  public double S3TotalMoney;
  public double S4TotalMoney;
  public double S5TotalMoney;
  public double S6TotalMoney;
  public double S7TotalMoney;
  public double S8TotalMoney;
  public double S9TotalMoney;
  public double S10TotalMoney;
  public double S11TotalMoney;
  public double S12TotalMoney;
  public double S13TotalMoney;
  public double S14TotalMoney;
  public double S15TotalMoney;
  public double S16TotalMoney;
  public double S17TotalMoney;
  public double S18TotalMoney;
  public double S19TotalMoney;
  public double S20TotalMoney;
}
