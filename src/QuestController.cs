/*
 * Keeps the one current quest in questSaveData, which SaveController saves and restores. Awake
 * hooks game events to handlers that, once IsOpen confirms the open quest has that goal type,
 * either add a step through ProgressQuest or set progress from a level through SetLevel. Both
 * paths end in CheckIfDone, which marks the quest done and raises OnQuestDone. ClaimReward pays a
 * done quest, advances the counter and calls GenerateNewQuest, which takes the tutorial entry at
 * that counter or builds a random quest. Awake needs the TouchControl, GameController and
 * AdController instances to exist.
 */
using UnityEngine;

/// <summary>
/// The current quest: the tutorial's list first, then quests made from the team's state. Progress
/// comes from the game's events.
/// </summary>
public class QuestController : MonoBehaviour
{
    private static QuestController _instance;
    public static QuestController Instance
    {
        get
        {
            if (!_instance)
                _instance = FindObjectOfType<QuestController>();
            return _instance;
        }
    }

    public delegate void OnQuestEvent();
    public event OnQuestEvent OnQuestSeen;
    public event OnQuestEvent OnQuestDone;
    public event OnQuestEvent OnQuestClaimed;

    /// <summary>
    /// SaveController.Apply may replace this object with the saved one, and SaveController.Save
    /// stores this same reference.
    /// </summary>
    public QuestData questSaveData = new QuestData();
    /// <summary>
    /// Set while a video that finishes the current quest plays.
    /// </summary>
    public bool waitingForAdToEnd;

    private Quest Current
    {
        get { return questSaveData.currentQuest; }
    }

    void Awake()
    {
        Person.OnPersonBought += OnPersonBought;
        Part.OnPartLevelChanged += OnPartLevelChanged;
        Sponsor.OnSponsorBought += OnSponsorBought;
        Building.OnBuildingLevelChanged += OnBuildingLevelChanged;
        ClickHandle.OnBuildingTapped += OnBuildingTapped;
        TouchControl.Instance.OnTouch += OnTouch;
        GameController.Instance.OnDriveEnded += OnDriveEnded;
        GameController.Instance.OnTrackRecordBeaten += OnTrackRecordBeaten;
        AdController.Instance.OnAdWatched += OnAdWatched;
    }

    /// <summary>
    /// True for an open quest of the type; levels set while the save loads are no progress.
    /// </summary>
    bool IsOpen(QuestGoalType type)
    {
        // loadedEverything turns true only near the end of SaveController.Load, after Apply has
        // put the saved levels back, so those level changes never count as progress.
        return SaveController.Instance.loadedEverything && Current != null && !Current.done && Current.goalType == type;
    }

    void OnPersonBought(Parts part)
    {
        // anyPerson accepts any hire; otherwise only a person for the quest's personPart counts.
        if (IsOpen(QuestGoalType.Hire) && (Current.anyPerson || Current.personPart == part))
            ProgressQuest();
    }

    void OnPartLevelChanged(Parts part)
    {
        // Progress is the part's level read after the change, less the level it had when the quest
        // began.
        if (IsOpen(QuestGoalType.Part) && Current.part == part)
            SetLevel(StateController.Instance.AllCarParts[(int)part].Level);
    }

    void OnSponsorBought(int id)
    {
        if (!IsOpen(QuestGoalType.Sponsor))
            return;
        if (Current.anySponsor)
            ProgressQuest();
        else if (Current.sponsorNumber == id)
            SetLevel(StateController.Instance.AllSponsors[id - 1].Level);
    }

    void OnBuildingLevelChanged(Buildings building)
    {
        if (IsOpen(QuestGoalType.Building) && Current.building == building)
            SetLevel(BuildingLevel(building));
    }

    void OnBuildingTapped(Buildings building)
    {
        if (IsOpen(QuestGoalType.VisitShop) && building == Buildings.Shop)
            ProgressQuest();
    }

    void OnTouch(GameObject g, Vector2 coordinates)
    {
        // Taps count only on the car's own object, and never during a race.
        if (IsOpen(QuestGoalType.TapCar) && g != null && g == CarMoveController.Instance.gameObject && GameController.Instance.gameState != GameState.Race)
            ProgressQuest();
    }

    void OnDriveEnded(bool success)
    {
        // Every ended drive counts, whether it succeeded or not.
        if (IsOpen(QuestGoalType.DriveCar))
            ProgressQuest();
    }

    void OnTrackRecordBeaten()
    {
        if (IsOpen(QuestGoalType.BeatRecord))
            ProgressQuest();
    }

    void OnAdWatched()
    {
        if (IsOpen(QuestGoalType.WatchAd))
            ProgressQuest();
    }

    /// <summary>
    /// One more step of a counting quest.
    /// </summary>
    public void ProgressQuest()
    {
        // Callable from outside the event handlers, so it repeats the null and done checks that
        // IsOpen makes for them.
        if (Current == null || Current.done)
            return;
        Current.currentProgress++;
        CheckIfDone();
    }

    void SetLevel(int level)
    {
        // A level that falls below the start gives negative progress. For example, a quest that
        // started at level 5 with the part now at 8 has progress 3.
        Current.currentProgress = level - Current.progressAtStart;
        CheckIfDone();
    }

    void CheckIfDone()
    {
        // Compares against progressiveGoal, not goal. In this class done is set true only here,
        // and OnQuestDone is raised each time this check passes.
        if (Current.currentProgress < Current.progressiveGoal)
            return;
        Current.done = true;
        if (OnQuestDone != null)
            OnQuestDone();
    }

    /// <summary>
    /// The quest panel was opened on the current quest.
    /// </summary>
    public void MarkSeen()
    {
        // Expects a current quest to exist.
        Current.seen = true;
        if (OnQuestSeen != null)
            OnQuestSeen();
    }

    /// <summary>
    /// Pays a done quest's rewards and moves to the next quest.
    /// </summary>
    public void ClaimReward()
    {
        if (Current == null || !Current.done)
            return;
        // Rewards go both to the balances and to the lifetime totals in Stats. The counter rises
        // before GenerateNewQuest so that a tutorial pick reads the next entry.
        MoneyController.Instance.researchPoints += Current.rpReward;
        MoneyController.Instance.money += Current.moneyReward;
        StatsController.Instance.Stats.totalRPEarned += Current.rpReward;
        StatsController.Instance.Stats.totalMoneyEarned += Current.moneyReward;
        questSaveData.currentQuestCounter++;
        GenerateNewQuest();
        if (OnQuestClaimed != null)
            OnQuestClaimed();
    }

    /// <summary>
    /// The quest panel's skip button: a video finishes a skippable quest.
    /// </summary>
    public void SkipQuestWithAd()
    {
        if (Current == null || !Current.skippable || Current.done)
            return;
        // The flag stays set until GiveRewardFromAd clears it; this method only starts the video
        // and pays nothing itself.
        waitingForAdToEnd = true;
        AdController.Instance.ShowVideoAd();
    }

    /// <summary>
    /// The video that skips the quest has been watched: the quest is done and its reward paid.
    /// </summary>
    public void GiveRewardFromAd()
    {
        waitingForAdToEnd = false;
        if (Current == null)
            return;
        if (!Current.done)
        {
            // A quest not yet done is forced to its goal, so CheckIfDone raises OnQuestDone before
            // ClaimReward pays and replaces it.
            Current.currentProgress = Current.progressiveGoal;
            CheckIfDone();
        }
        ClaimReward();
    }

    /// <summary>
    /// While the tutorial is on, its quest at the counter; after it, a quest made from the team's state.
    /// </summary>
    public void GenerateNewQuest()
    {
        Quest quest;
        // The tutorial entry is copied through JSON, so the resets below change only the copy and
        // never the tutorial list. currentQuestCounter must be a valid index into that list.
        if (TutorialController.Instance.IsTutorialOn)
            quest = JsonUtility.FromJson<Quest>(JsonUtility.ToJson(TutorialController.Instance.tutorialData.quests[questSaveData.currentQuestCounter]));
        else
            quest = RandomQuest();

        // Whatever values the quest carried in, it starts unseen, not done and at zero progress.
        quest.seen = false;
        quest.done = false;
        quest.progressAtStart = 0;
        quest.currentProgress = 0;
        // For a level quest the current level becomes progressAtStart, and with hasProgressiveGoal
        // that level is added to goal: a goal of 3 at level 5 becomes 8.
        int level = QuestLevel(quest);
        if (level >= 0)
        {
            if (quest.hasProgressiveGoal)
                quest.goal += level;
            quest.progressAtStart = level;
        }
        quest.description = GetDescription(quest);
        questSaveData.currentQuest = quest;
        // A level quest whose progressiveGoal is already zero or less is done at once; counting
        // quests always start open.
        if (level >= 0 && quest.progressiveGoal <= 0)
            CheckIfDone();
    }

    /// <summary>
    /// The level a level quest counts from, or -1 for a counting quest.
    /// </summary>
    int QuestLevel(Quest quest)
    {
        switch (quest.goalType)
        {
            case QuestGoalType.Part:
                return StateController.Instance.AllCarParts[(int)quest.part].Level;
            case QuestGoalType.Building:
                return BuildingLevel(quest.building);
            case QuestGoalType.Sponsor:
                // A sponsor quest for any sponsor counts purchases, so it returns -1 like the
                // counting types.
                return quest.anySponsor ? -1 : StateController.Instance.AllSponsors[quest.sponsorNumber - 1].Level;
        }
        return -1;
    }

    int BuildingLevel(Buildings building)
    {
        StateController sc = StateController.Instance;
        switch (building)
        {
            case Buildings.Garage: return sc.Garage.Level;
            case Buildings.Paint: return sc.PaintGarage.Level;
            case Buildings.Dyno: return sc.Dyno.Level;
            case Buildings.Aero: return sc.WindTunnel.Level;
            case Buildings.Office: return sc.Office.Level;
        }
        // Shop and any other value have no level here and give 0.
        return 0;
    }

    Quest RandomQuest()
    {
        StateController sc = StateController.Instance;
        Quest quest = new Quest { goal = 1, skippable = true };
        // Random.Range with ints excludes the upper bound, so this picks a goal type value from 0
        // to 8, and 3 to 7 times 10 gives a tap goal from 30 to 70.
        quest.goalType = (QuestGoalType)Random.Range(0, 9);
        switch (quest.goalType)
        {
            case QuestGoalType.TapCar:
                quest.goal = Random.Range(3, 8) * 10;
                break;
            case QuestGoalType.Part:
                // Part and sponsor quests target the last visible entry, asking for 3 to 10 more
                // part levels or 1 to 3 more sponsor levels.
                Part part = System.Array.FindLast(sc.AllCarParts, p => p.IsVisible);
                quest.part = part.Type;
                quest.goal = part.Level + Random.Range(3, 11);
                break;
            case QuestGoalType.Sponsor:
                Sponsor sponsor = System.Array.FindLast(sc.AllSponsors, s => s.IsVisible);
                quest.sponsorNumber = sponsor.ID;
                quest.goal = sponsor.Level + Random.Range(1, 4);
                break;
            case QuestGoalType.Hire:
                // Hire targets the first visible person.
                Person person = System.Array.Find(sc.AllPeople, p => p.IsVisible);
                if (person != null)
                    quest.personPart = person.PartToUpgrade;
                else
                {
                    // Nobody can be hired yet: tap the car instead.
                    quest.goalType = QuestGoalType.TapCar;
                    quest.goal = Random.Range(3, 8) * 10;
                }
                break;
            case QuestGoalType.Building:
                // Without two cars only the garage is chosen; otherwise it is one of the Buildings
                // values 0 to 4.
                quest.building = sc.HaveTwoCars ? (Buildings)Random.Range(0, 5) : Buildings.Garage;
                quest.goal = BuildingLevel(quest.building) + Random.Range(1, 4);
                break;
            case QuestGoalType.VisitShop:
                quest.skippable = false;
                break;
            case QuestGoalType.WatchAd:
                quest.skippable = false;
                break;
        }
        // About two minutes of income.
        quest.rpReward = System.Math.Max(50, System.Math.Round(MoneyController.Instance.rpps * 120));
        // Like rpReward, this is rounded with a floor of 50: an mps of 2.5 gives 300, while an mps
        // of 0.1 gives 12 and so becomes 50.
        quest.moneyReward = System.Math.Max(50, System.Math.Round(MoneyController.Instance.mps * 120));
        return quest;
    }

    public string GetDescription(Quest quest)
    {
        LanguageController lc = LanguageController.Instance;
        switch (quest.goalType)
        {
            case QuestGoalType.TapCar: return string.Format(lc.QUESTS_TAP_CAR, quest.goal);
            case QuestGoalType.Part: return string.Format(lc.QUESTS_PART, lc.GetPartString(quest.part), quest.goal);
            case QuestGoalType.Sponsor: return string.Format(lc.QUESTS_SPONSOR, lc.GetSponsorString(quest.sponsorNumber), quest.goal);
            case QuestGoalType.Hire: return string.Format(lc.QUESTS_HIRE, lc.GetPartString(quest.personPart));
            case QuestGoalType.VisitShop: return lc.QUESTS_SHOP;
            case QuestGoalType.Building: return string.Format(lc.QUESTS_BUILDING, lc.GetBuildingString(quest.building), quest.goal);
            case QuestGoalType.DriveCar: return string.Format(lc.QUESTS_DRIVE, quest.goal);
            case QuestGoalType.BeatRecord: return lc.QUESTS_RECORD;
            // The default branch serves WatchAd and any value not listed above.
            default: return string.Format(lc.QUESTS_AD, quest.goal);
        }
    }
}
