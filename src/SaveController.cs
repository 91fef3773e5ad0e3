/*
 * Persists the game as one SaveClass, serialized with JsonUtility to a file under
 * Application.persistentDataPath. Save copies every controller's state into the kept saveData and
 * writes it out. Load reads the file and Apply pushes the values back into the controllers. Load
 * then finishes start-up: graphics options, the start count, loadedEverything, income totals, a
 * quest if none was saved, the UI, drive offers, and income for the time away. Per-part,
 * per-person and per-sponsor values go through Set and Get, which reach SaveClass fields by names
 * built at run time.
 */
using System;
using System.IO;
using UnityEngine;

/// <summary>
/// Saves the game to a JSON file of SaveClass and loads it back at start.
/// </summary>
public class SaveController : MonoBehaviour
{
    private static SaveController _instance;
    public static SaveController Instance
    {
        get
        {
            if (!_instance)
                _instance = FindObjectOfType<SaveController>();
            return _instance;
        }
    }

    /// <summary>
    /// QuestController.IsOpen reads this flag, so it must turn true only after Apply has set the
    /// saved levels.
    /// </summary>
    public bool loadedEverything = false;
    public string fileName = "save.json";

    /// <summary>
    /// The last save read or written; fields the game no longer uses are kept as they were.
    /// </summary>
    private SaveClass saveData = new SaveClass();

    /// <summary>
    /// Save field prefixes of the parts in Parts order; the staff flags use the first 18.
    /// </summary>
    private static readonly string[] partFields =
    {
        "FTires", "FSus", "Steering", "Exhaust", "RSus", "Electronics", "RTires", "Cooling", "Chasis", "FWing",
        "Fluids", "Brakes", "Gearbox", "RWing", "ERS", "Aerodynamics", "Engine", "Turbo", "Diffuser"
    };

    public string FilePath
    {
        get { return Path.Combine(Application.persistentDataPath, fileName); }
    }

    /// <summary>
    /// Type.GetField returns null for a name SaveClass lacks, so a wrongly built name fails with a
    /// NullReferenceException; Get's cast must also match the field's type.
    /// </summary>
    static void Set(SaveClass data, string field, object value)
    {
        typeof(SaveClass).GetField(field).SetValue(data, value);
    }

    static T Get<T>(SaveClass data, string field)
    {
        return (T)typeof(SaveClass).GetField(field).GetValue(data);
    }

    /// <summary>
    /// Every call rewrites the whole file from the current state.
    /// </summary>
    public void Save(bool unused1, bool unused2)
    {
        GameController gc = GameController.Instance;
        MoneyController mc = MoneyController.Instance;
        StateController sc = StateController.Instance;
        IAPController iap = IAPController.Instance;
        SaveClass data = saveData;

        data.RP = mc.researchPoints;
        data.Money = mc.money;
        data.RPps = mc.rpps;
        data.Moneyps = mc.mps;
        data.trackRecord = gc.trackRecord;
        data.noOfDrives = gc.noOfDrives;
        data.noOfSuccessfulDrives = gc.noOfSuccessfulDrives;
        data.noOfResets = gc.noOfResets;
        data.noOfResetsInYear = gc.noOfResetsInYear;
        data.resetBonus = gc.resetBonus;
        data.yearMultiplier = gc.yearMultiplier;
        data.year = gc.year;
        data.clickedYear = gc.ClickedYear;
        data.noOfDaysInARow = gc.noOfDaysInARow;
        data.ratedGame = gc.ratedGame;
        // The "o" round-trip format pairs with the RoundtripKind parses in Apply and Load, so the
        // time's kind is kept.
        data.lastTimeAdShowed = AdController.Instance.lastTimeAdShown.ToString("o");

        // partFields index i matches AllCarParts[i]; for example, "FTires" yields the fields
        // FTiresLvl, FTires1ManBought and FTires2ManBought.
        for (int i = 0; i < partFields.Length; i++)
            Set(data, partFields[i] + "Lvl", sc.AllCarParts[i].Level);
        // AllPeople holds the first staff member for parts 0 to 17 at indexes 0 to 17 and the
        // second at 18 to 35, so AllPeople[20] is stored as Steering2ManBought.
        for (int i = 0; i < 18; i++)
        {
            Set(data, partFields[i] + "1ManBought", sc.AllPeople[i].bought);
            Set(data, partFields[i] + "2ManBought", sc.AllPeople[i + 18].bought);
        }
        // Sponsor field names are 1-based: AllSponsors[0] is stored as S1Lvl.
        for (int i = 0; i < sc.AllSponsors.Length; i++)
            Set(data, "S" + (i + 1) + "Lvl", sc.AllSponsors[i].Level);
        data.GarageLvl = sc.Garage.Level;
        data.PaintGarageLvl = sc.PaintGarage.Level;
        data.DynoLvl = sc.Dyno.Level;
        data.WindTunnelLvl = sc.WindTunnel.Level;
        data.OfficeLvl = sc.Office.Level;
        data.PaintJobNumber = sc.paintJobNumber;

        data.music = SoundsController.Instance.music.volume;
        data.sounds = SoundsController.Instance.buildingChangeSound.volume;
        data.fps30 = GraphicsController.Instance.fps30;
        data.snow = GraphicsController.Instance.showSnow;
        data.shadows = GraphicsController.Instance.showShadows;
        data.currCulture = LanguageController.Instance.currentPair.Key;

        data.bp = iap.BoughtPaint;
        data.bd = iap.BoughtDyno;
        data.bdf = iap.BoughtDriveForFree;
        data.bb = iap.BoughtEarningsBonus;
        data.bm = iap.BoughtMoneyEver;
        data.bpd = iap.BoughtPaintAndDyno;
        data.be = iap.BoughtEverythingFlag;
        data.bt = iap.BoughtTicketsEver;
        data.btt = iap.BoughtTimeTravelEver;
        data.shownFirstOffer = iap.shownFirstOffer;
        data.ticketsLeft = TicketsController.Instance.NumberOfTicketsLeft;

        data.Stats = StatsController.Instance.Stats;
        data.cameraPos = CameraMoveController.Instance.cameraPosition;
        data.cameraRot = CameraMoveController.Instance.cameraRotation;
        // questData is QuestController's own object, so the time string set next is also written
        // into the live quest data.
        data.questData = QuestController.Instance.questSaveData;
        data.questData.questCanceledTimeString = data.questData.questCanceledTime.ToString("o");
        data.tutorialData = TutorialController.Instance.tutorialSaveData;
        // Load later measures the time away and any missed days from this value.
        data.DateString = DateTime.Now.ToString("o");

        File.WriteAllText(FilePath, JsonUtility.ToJson(data, true));
    }

    /// <summary>
    /// Puts the saved game back, or starts a new one with the scene's values when there is no save.
    /// </summary>
    public void Load()
    {
        StatsController stats = StatsController.Instance;
        // Without a file, Apply is skipped and the controllers keep the scene's values.
        if (File.Exists(FilePath))
        {
            saveData = JsonUtility.FromJson<SaveClass>(File.ReadAllText(FilePath));
            Apply(saveData);
        }
        // The graphics options come from the save, or from a new game's SaveClass.
        GraphicsController.Instance.Switch30fps(saveData.fps30);
        // 30 fps turns the snow off and holds its switch for 0.1 s; the saved choice comes after.
        GraphicsController.Instance.changingSnow = false;
        GraphicsController.Instance.ShowSnow(saveData.snow);
        GraphicsController.Instance.ShowShadows(saveData.shadows);
        // Counted after Apply, which may have swapped in the saved Stats.
        stats.Stats.noOfGameStarts++;
        // Set after the saved levels are in place and before the quest and income steps below.
        loadedEverything = true;

        MoneyController.Instance.RecalculateEverything();
        // A new quest is made only when the save held none.
        if (QuestController.Instance.questSaveData.currentQuest == null)
            QuestController.Instance.GenerateNewQuest();
        UIController.Instance.UpdateEverything();
        // Nothing else starts the drive offers of a team that has driven before.
        if (GameController.Instance.noOfDrives > 0)
            GameController.Instance.StartNewDriveWait();

        DateTime saved;
        // A new game has no DateString, so it gets no income for time away and no daily reward.
        if (saveData.DateString != null && DateTime.TryParse(saveData.DateString, null, System.Globalization.DateTimeStyles.RoundtripKind, out saved))
        {
            CreditTimeAway(saved);
            // A save from yesterday keeps the streak and sets the daily reward. One from two or
            // more days ago first resets noOfDaysInARow to 0, and one from today does neither.
            if (saved.Date < DateTime.Now.Date)
            {
                // A missed day starts the count again.
                if (saved.Date < DateTime.Now.Date.AddDays(-1))
                    GameController.Instance.noOfDaysInARow = 0;
                GameController.Instance.SetEveryDayReward();
            }
        }
    }

    void Apply(SaveClass data)
    {
        GameController gc = GameController.Instance;
        MoneyController mc = MoneyController.Instance;
        StateController sc = StateController.Instance;
        IAPController iap = IAPController.Instance;

        gc.trackRecord = data.trackRecord;
        gc.noOfDrives = data.noOfDrives;
        gc.noOfSuccessfulDrives = data.noOfSuccessfulDrives;
        gc.noOfResets = data.noOfResets;
        gc.noOfResetsInYear = data.noOfResetsInYear;
        gc.resetBonus = data.resetBonus;
        gc.yearMultiplier = data.yearMultiplier;
        gc.year = data.year;
        gc.noOfDaysInARow = data.noOfDaysInARow;
        gc.ratedGame = data.ratedGame;
        // The parse writes straight into lastTimeAdShown; an unreadable string leaves it at
        // DateTime.MinValue.
        DateTime.TryParse(data.lastTimeAdShowed, null, System.Globalization.DateTimeStyles.RoundtripKind, out AdController.Instance.lastTimeAdShown);

        for (int i = 0; i < partFields.Length; i++)
            sc.AllCarParts[i].Level = Get<int>(data, partFields[i] + "Lvl");
        for (int i = 0; i < 18; i++)
        {
            sc.AllPeople[i].bought = Get<bool>(data, partFields[i] + "1ManBought");
            sc.AllPeople[i + 18].bought = Get<bool>(data, partFields[i] + "2ManBought");
        }
        for (int i = 0; i < sc.AllSponsors.Length; i++)
            sc.AllSponsors[i].Level = Get<int>(data, "S" + (i + 1) + "Lvl");
        sc.Garage.Level = data.GarageLvl;
        sc.PaintGarage.Level = data.PaintGarageLvl;
        sc.Dyno.Level = data.DynoLvl;
        sc.WindTunnel.Level = data.WindTunnelLvl;
        sc.Office.Level = data.OfficeLvl;
        sc.paintJobNumber = data.PaintJobNumber;

        SoundsController.Instance.music.volume = data.music;
        SoundsController.Instance.buildingChangeSound.volume = data.sounds;
        LanguageController.Instance.SetLanguage(data.currCulture);

        // The purchase setters grant their products again, after the saved levels.
        iap.BoughtPaint = data.bp;
        iap.BoughtDyno = data.bd;
        iap.BoughtDriveForFree = data.bdf;
        iap.BoughtEarningsBonus = data.bb;
        iap.BoughtMoneyEver = data.bm;
        iap.BoughtPaintAndDyno = data.bpd;
        iap.BoughtEverythingFlag = data.be;
        iap.BoughtTicketsEver = data.bt;
        iap.BoughtTimeTravelEver = data.btt;
        iap.shownFirstOffer = data.shownFirstOffer;
        TicketsController.Instance.NumberOfTicketsLeft = data.ticketsLeft;

        if (data.Stats != null)
            StatsController.Instance.Stats = data.Stats;
        if (data.questData != null)
            QuestController.Instance.questSaveData = data.questData;
        if (data.tutorialData != null)
            TutorialController.Instance.tutorialSaveData = data.tutorialData;
        gc.ClickedYear = data.clickedYear;

        // A zero camera position counts as no saved camera, so the scene's camera stays where it
        // is; SavePosition runs only after the transform is set.
        if (data.cameraPos != Vector3.zero)
        {
            Transform camera = CameraMoveController.Instance.transform;
            camera.position = data.cameraPos;
            camera.eulerAngles = data.cameraRot;
            CameraMoveController.Instance.SavePosition();
        }

        // Money and RP last, after the purchases that add to them were granted again.
        mc.researchPoints = data.RP;
        mc.money = data.Money;
        mc.rpps = data.RPps;
        mc.mps = data.Moneyps;
    }

    /// <summary>
    /// Income for the time the game was closed, as GameController does on resume.
    /// </summary>
    void CreditTimeAway(DateTime since)
    {
        GameController gc = GameController.Instance;
        MoneyController mc = MoneyController.Instance;
        // Income uses the rpps and mps that Apply restored, together with the office's current
        // bonus.
        float bonus = StateController.Instance.Office.CurrentBonus;
        gc.StartRPReward = mc.CalculateIncome(since, mc.rpps, bonus);
        gc.StartMoneyReward = mc.CalculateIncome(since, mc.mps, bonus);
        // Under a minute away, the income is added here without showing anything; a minute or more
        // goes to ShowEarnedPoints with the two amounts instead.
        if ((DateTime.Now - since).TotalMinutes >= 1)
            UIController.Instance.ShowEarnedPoints(gc.StartRPReward, gc.StartMoneyReward, false, true);
        else
        {
            mc.researchPoints += gc.StartRPReward;
            mc.money += gc.StartMoneyReward;
        }
        StatsController.Instance.AddIncomeWhileGone(since);
    }
}
