/// <summary>
/// What the game is doing; None is the resting state between drives and trips.
/// </summary>
public enum GameState
{
    None,
    Idle,
    DriveToRace,
    CountdownToRace,
    Race,
    DriveFromRace,
    DriveToPaint,
    DriveFromPaint,
    DriveToDyno,
    DriveFromDyno
}

/// <summary>
/// Car parts in the order they unlock; save fields, stats and the reset bonus follow this order.
/// </summary>
public enum Parts
{
    FrontTires,
    FrontSuspension,
    Steering,
    Exhaust,
    RearSuspension,
    Electronics,
    RearTires,
    Cooling,
    Chasis,
    FrontWing,
    Fluids,
    Brakes,
    Gearbox,
    RearWing,
    ERS,
    Aerodynamics,
    Engine,
    Turbo,
    Diffuser
}

public enum Buildings { Garage, Paint, Dyno, Aero, Office, Shop }

public enum ActivePath
{
    DriveToRacetrackPath,
    RacePath,
    DriveFromRacePath,
    DriveToPaintPath,
    DriveFromPaintPath,
    DriveToDynoPath,
    DriveFromDynoPath
}

/// <summary>
/// Tutorial steps in the order GoToNextStep walks them.
/// </summary>
public enum NewTutorialSteps
{
    Greetings,
    FollowFirstQuest,
    FirstQuestCompleted,
    LetsUpgradeFirstPart,
    FrontTiresUpgradedToLevel1,
    FrontTiresUpgradedToLevel10,
    UpgradedGarageToLevel20,
    UpgradedFirstSponsor,
    LetsDrive,
    PrepareToRace,
    UpgradeAero,
    BuildDyno,
    BuildPaintGarage,
    TutorialEnded
}

public enum QuestGoalType { TapCar, Part, Sponsor, Hire, VisitShop, Building, DriveCar, BeatRecord, WatchAd }

/// <summary>
/// Store products; BuyMoney, BuyTickets and BuyTimeTravel cast a button's number to this.
/// </summary>
public enum ProductID
{
    paint,
    dyno,
    paintAndDyno,
    drive,
    bonus,
    moneyAndBonus,
    ultimate,
    ultimateNEW,
    smallMoney,
    mediumMoney,
    bigMoney,
    veryBigMoney,
    extremeMoney,
    smallTickets,
    mediumTickets,
    bigTickets,
    timeTravel6h,
    timeTravel1d,
    timeTravel3d,
    timeTravel7d,
    timeTravel14d
}

public enum Money { small, medium, big, veryBig, extreme }

public enum Tickets { small, medium, big }

public enum TimeTravel { HOURS_6, DAYS_1, DAYS_3, DAYS_7, DAYS_14 }

public enum CartType { Shop, SlideOutOffer }

public enum HelpUIs
{
    RP,
    Money,
    Garage,
    WindTunnel,
    Office,
    Drive,
    FTires,
    FSus,
    Steering,
    Exhaust,
    RSus,
    Electronics,
    RTies,
    Cooling,
    Chassis,
    FWing,
    Fluids,
    Brakes,
    Gearbox,
    RWing,
    ERS,
    Aerodynamics,
    Engine,
    Turbo,
    Diffuser,
    Year
}

public enum AchievementType { Click, Score }
