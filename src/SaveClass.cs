/*
 * Flat, serializable snapshot of the saved game: currencies and per-second rates, drive and reset
 * counters, and year data. It also holds one level field per part and building, flags for two
 * people per part, levels for S1 to S20, settings, the camera pose, and nested Stats, QuestData
 * and TutorialData. Field initializers give a new save its starting values, such as tutorialStep
 * 37 and music and sounds at 1.
 */
using System;
using UnityEngine;

[Serializable]
public class SaveClass
{
  public double RP;
  public double Money;
  public double RPps;
  public double Moneyps;
  /// <summary>
  /// A new save starts with this high value.
  /// </summary>
  public float trackRecord = 9999.999f;
  public int noOfDrives;
  public int noOfSuccessfulDrives;
  public int noOfResets;
  public int noOfResetsInYear;
  public double resetBonus;
  public double yearMultiplier;
  public int year;
  public bool clickedYear;
  public string lastTimeAdShowed;
  public int tutorialStep = 37;
  /// <summary>
  /// Each level has its own named field rather than an array entry, so a new part needs a new field
  /// here.
  /// </summary>
  public int FTiresLvl;
  public int FSusLvl;
  public int SteeringLvl;
  public int ExhaustLvl;
  public int RSusLvl;
  public int ElectronicsLvl;
  public int RTiresLvl;
  public int CoolingLvl;
  public int ChasisLvl;
  public int FWingLvl;
  public int FluidsLvl;
  public int BrakesLvl;
  public int GearboxLvl;
  public int RWingLvl;
  public int ERSLvl;
  public int AerodynamicsLvl;
  public int EngineLvl;
  public int TurboLvl;
  public int DiffuserLvl;
  public int GarageLvl;
  public int PaintGarageLvl;
  public int DynoLvl;
  public int WindTunnelLvl;
  public int OfficeLvl;
  /// <summary>
  /// One flag per part for the first person and, from FTires2ManBought, one per part for the
  /// second.
  /// </summary>
  public bool FTires1ManBought;
  public bool FSus1ManBought;
  public bool Steering1ManBought;
  public bool Exhaust1ManBought;
  public bool RSus1ManBought;
  public bool Electronics1ManBought;
  public bool RTires1ManBought;
  public bool Cooling1ManBought;
  public bool Chasis1ManBought;
  public bool FWing1ManBought;
  public bool Fluids1ManBought;
  public bool Brakes1ManBought;
  public bool Gearbox1ManBought;
  public bool RWing1ManBought;
  public bool ERS1ManBought;
  public bool Aerodynamics1ManBought;
  public bool Engine1ManBought;
  public bool Turbo1ManBought;
  public bool FTires2ManBought;
  public bool FSus2ManBought;
  public bool Steering2ManBought;
  public bool Exhaust2ManBought;
  public bool RSus2ManBought;
  public bool Electronics2ManBought;
  public bool RTires2ManBought;
  public bool Cooling2ManBought;
  public bool Chasis2ManBought;
  public bool FWing2ManBought;
  public bool Fluids2ManBought;
  public bool Brakes2ManBought;
  public bool Gearbox2ManBought;
  public bool RWing2ManBought;
  public bool ERS2ManBought;
  public bool Aerodynamics2ManBought;
  public bool Engine2ManBought;
  public bool Turbo2ManBought;
  /// <summary>
  /// Levels for S1 to S20, paired by number with the S totals in Stats.
  /// </summary>
  public int S1Lvl;
  public int S2Lvl;
  public int S3Lvl;
  public int S4Lvl;
  public int S5Lvl;
  public int S6Lvl;
  public int S7Lvl;
  public int S8Lvl;
  public int S9Lvl;
  public int S10Lvl;
  public int S11Lvl;
  public int S12Lvl;
  public int S13Lvl;
  public int S14Lvl;
  public int S15Lvl;
  public int S16Lvl;
  public int S17Lvl;
  public int S18Lvl;
  public int S19Lvl;
  public int S20Lvl;
  public int PaintJobNumber;
  public bool FoundSteam;
  public float music = 1f;
  public float sounds = 1f;
  public bool fps30 = true;
  public bool snow = true;
  /// <summary>
  /// Kept as a string, like lastTimeAdShowed.
  /// </summary>
  public string DateString;
  public Stats Stats;
  public bool bp;
  public bool bd;
  public bool bdf;
  public bool bb;
  public bool bm;
  public bool bpd;
  public bool be;
  public bool bt;
  public bool btt;
  public bool shownFirstOffer;
  public int ticketsLeft;
  public int noOfDaysInARow;
  /// <summary>
  /// Camera position and rotation as Vector3 values.
  /// </summary>
  public Vector3 cameraPos;
  public Vector3 cameraRot;
  public bool ratedGame;
  public bool showTutorial;
  public bool tutorialUsedGarageReward;
  public bool tutorialUsedOfficeReward;
  public bool tutorialUsedTwoCarsReward;
  public bool shadows;
  public string currCulture;
  public bool StartedWithVer2811Up;
  public bool StartedWithVer2017011Up;
  public bool StartedWithVer2017083Up;
  public bool StartedWithVer20Up;
  public bool StartedWithVer235Up;
  public bool StartedWithVer236Up;
  public bool StartedWithVer25Up;
  /// <summary>
  /// Nested serializable objects saved along with the fields above.
  /// </summary>
  public QuestData questData;
  public TutorialData tutorialData;
}
