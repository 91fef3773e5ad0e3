/*
 * Drives the running game scene through its quest system, tutorial, message box, help popups and
 * year sign, and asserts on panel texts, events and the saved quest state. The static shortcuts
 * look up singleton instances on every access, so they follow the scene after StartAgain or a
 * reset rebuilds it. Claim, Until and Drive are the shared player moves the tests build on. Until
 * loops taps, tutorial Next presses and an optional purchase until a condition holds, and fails
 * after sixty seconds of Time.time. Each test then checks the order of quests and tutorial steps
 * that this play produces.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

public class QuestTests : SceneTest
{
    /// <summary>
    /// Expression-bodied properties, so each use reads the current Instance instead of keeping one
    /// from a scene that has since been rebuilt.
    /// </summary>
    static QuestController QC => QuestController.Instance;
    /// <summary>
    /// The live quest object. Claiming, generating or resetting replaces it, so a Quest kept in a
    /// local can go stale, as the reset check with kept shows.
    /// </summary>
    static Quest Q => QC.questSaveData.currentQuest;
    static QuestModalPanelController Panel => QuestModalPanelController.Instance;
    static ModalPanelController Box => ModalPanelController.Instance;
    static MoneyController M => MoneyController.Instance;
    static StateController S => StateController.Instance;
    static NewTutorialSteps Step => TutorialController.Instance.tutorialSaveData.currentTutorialStep;
    static GameObject Car => CarMoveController.Instance.gameObject;
    static GameObject Text => TutorialPanelController.Instance.tutorialPanel;

    /// <summary>
    /// First throws when no ClickHandle carries that building, which fails the test.
    /// </summary>
    static GameObject Building(Buildings b) => UnityEngine.Object.FindObjectsOfType<ClickHandle>().First(c => c.building == b).gameObject;

    /// <summary>
    /// Takes the player's path: the notification opens the quest panel, Claim pays the finished
    /// quest and loads the next, and Close hides the panel. Callers use it once the current quest
    /// is done.
    /// </summary>
    static void Claim()
    {
        QuestUIController.Instance.OnNotificationTapped();
        Panel.Claim();
        Panel.Close();
    }

    /// <summary>
    /// Plays as a player would, within a minute: reads each tutorial text, buys what it can, and
    /// taps the car five times a second, until done.
    /// </summary>
    static void Until(Func<bool> done, Action buy = null)
    {
        // The deadline is measured on Time.time, so it counts the game time the loop steps
        // through.
        float end = Time.time + 60;
        while (!done())
        {
            // Fails here rather than looping forever when done never becomes true.
            Assert.True(Time.time < end);
            // An open tutorial text is advanced first in each round so it doesn't hold up the
            // tutorial.
            if (Text.activeSelf)
                TutorialPanelController.Instance.Next();
            buy?.Invoke();
            Tap(Car);
            Run(4 * Frame);
        }
    }

    static void Drive()
    {
        M.money += GameController.Instance.DriveCost;
        GameController.Instance.Drive();
        Until(() => GameController.Instance.gameState == GameState.DriveFromRace);
        Until(() => GameController.Instance.gameState == GameState.None);
    }

    [Fact]
    public void NotificationOpensTheQuestPanelWhichClaimsTheDoneQuestAndCloses()
    {
        // Event counters are checked together at the end to prove each event fired the expected
        // number of times.
        int seen = 0, done = 0, claimed = 0, closed = 0;
        QC.OnQuestSeen += () => seen++;
        QC.OnQuestDone += () => done++;
        QC.OnQuestClaimed += () => claimed++;
        Panel.OnPanelClosed += () => closed++;

        QuestUIController.Instance.OnNotificationTapped();
        Assert.True(Panel.panel.activeSelf);
        // A fresh game's first quest asks for 15 car taps and pays 50 RP and no money.
        Assert.Equal(new[] { "Quest", "Tap the car 15 times", "0%", "50 RP  0 Money" },
            new[] { Panel.titleText.text, Panel.descriptionText.text, Panel.progressText.text, Panel.rewardText.text });
        Assert.True(Q.seen);
        // The claim button stays hidden until progress reaches 100%.
        Assert.False(Panel.claimButton.activeSelf);

        // Exactly the goal of 15 taps. Run(1) then lets the panel refresh its progress text.
        for (int i = 0; i < 15; i++)
            Tap(Car);
        Run(1);
        Assert.Equal("100%", Panel.progressText.text);
        Assert.True(Panel.claimButton.activeSelf);
        double rp = M.researchPoints;
        Panel.Claim();
        Assert.Equal(rp + 50, M.researchPoints);
        // Claiming swaps in the next quest while the panel is still open, so the description
        // already shows it.
        Assert.Equal("Upgrade Front Tires to level 10", Panel.descriptionText.text);
        Panel.Close();
        Assert.False(Panel.panel.activeSelf);
        // seen is 2 because the newly loaded quest is marked seen in the open panel too. The other
        // events fire once each.
        Assert.Equal((2, 1, 1, 1), (seen, done, claimed, closed));
    }

    [Fact]
    public void NewGameWalksTheTutorialThroughTheFirstQuestsWithTapsAndPurchases()
    {
        Run(1);
        // Two Next presses clear the opening tutorial texts. The click hand then points at the
        // quest notification, and opening and closing the panel moves the tutorial on.
        TutorialPanelController.Instance.Next();
        TutorialPanelController.Instance.Next();
        Assert.True(TutorialController.Instance.ClickHand.activeSelf);
        QuestUIController.Instance.OnNotificationTapped();
        Panel.Close();
        Assert.Equal(NewTutorialSteps.FollowFirstQuest, Step);

        Until(() => Step == NewTutorialSteps.FirstQuestCompleted);
        Claim();
        Assert.Equal(NewTutorialSteps.LetsUpgradeFirstPart, Step);

        // Each round tries FTires.Buy, which goes through once tapping has earned enough, so the
        // level 1 and level 10 steps arrive as money comes in.
        Until(() => Step == NewTutorialSteps.FrontTiresUpgradedToLevel1, () => S.FTires.Buy());
        Until(() => Step == NewTutorialSteps.FrontTiresUpgradedToLevel10, () => S.FTires.Buy());
        Run(3);
        Claim();

        // Waits for the sum of Math.Round(10 × 1.25^l) for l from 0 to 19, the RP the test expects
        // the garage to need up to level 20. For example, l = 0 gives 10, l = 1 gives 12 (12.5
        // rounds to even) and l = 2 gives 16.
        Until(() => M.researchPoints >= Enumerable.Range(0, 20).Sum(l => Math.Round(10 * Math.Pow(1.25, l))));
        // Tapping the garage opens it before the buying loop raises it to 20.
        Tap(Building(Buildings.Garage));
        Run(1);
        while (S.Garage.Level < 20)
            S.Garage.Buy();
        Assert.Equal(NewTutorialSteps.UpgradedGarageToLevel20, Step);
        Run(3);
        Claim();

        // Unity's Vector3 == compares within a small tolerance, so this waits until the camera's
        // flight to the office has ended.
        Until(() => CameraMoveController.Instance.transform.position == CameraMoveController.Instance.officeCameraPosition);
        Tap(Building(Buildings.Office));
        Run(1);
        S.AllSponsors[0].Buy();
        Assert.Equal(NewTutorialSteps.UpgradedFirstSponsor, Step);
        Claim();
        Assert.Equal(NewTutorialSteps.LetsDrive, Step);

        Run(1);
        // The drive starts from the offer panel. The tutorial text then reports a failed drive
        // while the drive quest still counts as done.
        UIController.Instance.OpenDriveOfferPanel();
        GameController.Instance.Drive();
        Until(() => Step == NewTutorialSteps.PrepareToRace);
        Until(() => Q.done);
        Assert.Equal(LanguageController.Instance.TUTORIAL_DRIVE_ENDED_NO_SUCCESS, TutorialPanelController.Instance.tutorialText.text);
        Assert.True(Q.done);
        Claim();
        // Five claims in this walk: taps, front tires, garage, sponsor and drive.
        Assert.Equal(5, QC.questSaveData.currentQuestCounter);
    }

    [Fact]
    public void MessageBoxOkRunsNoDelegateTheOtherButtonYesDelegateAndEachHidesIt()
    {
        string ran = "";
        // Each call reopens the box with all three delegates, clicks one button and checks that
        // the box is hidden again.
        Action<Action> choose = click =>
        {
            Box.Choice("Title", "Text", close: () => ran += "c", yesDelegate: () => ran += "y", noDelegate: () => ran += "n", OKButtonText: "Go");
            Assert.True(Box.modalPanelObject.activeSelf);
            click();
            Assert.False(Box.modalPanelObject.activeSelf);
        };
        choose(Box.ClickOK);
        choose(Box.ClickOther);
        choose(Box.ClickClose);
        // OK appends n, Other appends y and Close appends c, so "nyc" shows that each button ran
        // exactly one delegate, in click order.
        Assert.Equal("nyc", ran);
        // The texts of the last Choice stay set after the box closes.
        Assert.Equal(new[] { "Title", "Text", "Go" }, new[] { Box.titleText.text, Box.bodyText.text, Box.okButtonText.text });
    }

    [Fact]
    public void EveryHelpTopicOpensTheMessageBoxWithItsTextAndTheYearSignOpensTheYear()
    {
        LanguageController lc = LanguageController.Instance;
        // Every help topic in the scene must open the box with a non-empty title and body. OK
        // closes it before the next topic.
        foreach (ShowHelpUI help in UnityEngine.Object.FindObjectsOfType<ShowHelpUI>())
        {
            help.ShowUI();
            Assert.True(Box.modalPanelObject.activeSelf);
            Assert.NotEqual("", Box.titleText.text);
            Assert.NotEqual("", Box.bodyText.text);
            Box.ClickOK();
        }
        UnityEngine.Object.FindObjectsOfType<ShowHelpUI>().First(h => h.helpUI == HelpUIs.FTires).ShowUI();
        // The FTires help formats HELPUI_PART with 10, 25, 50, 100 and 200.
        Assert.Equal(string.Format(lc.HELPUI_PART, 10, 25, 50, 100, 200), Box.bodyText.text);
        Box.ClickOK();

        // In a fresh game the year sign shows the "no" text, which the year theory below ties to a
        // gearbox level of zero.
        Tap(UnityEngine.Object.FindObjectOfType<ClickHelpUI>().gameObject);
        Assert.Equal(new[] { "2016", lc.HELPUI_YEAR2016NO }, new[] { Box.titleText.text, Box.bodyText.text });
    }

    [Theory]
    [InlineData(QuestGoalType.TapCar)]
    [InlineData(QuestGoalType.Part)]
    [InlineData(QuestGoalType.Sponsor)]
    [InlineData(QuestGoalType.Hire)]
    [InlineData(QuestGoalType.VisitShop)]
    [InlineData(QuestGoalType.Building)]
    [InlineData(QuestGoalType.DriveCar)]
    [InlineData(QuestGoalType.BeatRecord)]
    [InlineData(QuestGoalType.WatchAd)]
    public void EachQuestTypeIsDoneByItsOwnEventAndPays(QuestGoalType type)
    {
        int done = 0;
        QC.OnQuestDone += () => done++;
        // Plenty of RP and money, so every purchase below goes through.
        M.researchPoints = M.money = 1e6;
        // Goal 2, so one action gives 50% and a second one finishes the quest.
        QC.questSaveData.currentQuest = new Quest { goalType = type, goal = 2, part = Parts.FrontTires, anySponsor = true, anyPerson = true, building = Buildings.Office, rpReward = 7, moneyReward = 9 };
        // Each goal type gets the action that counts toward it. DriveCar and BeatRecord fall to
        // the default, a full paid drive.
        Action act = type switch
        {
            QuestGoalType.TapCar => () => Tap(Car),
            QuestGoalType.Part => S.FTires.Buy,
            QuestGoalType.Sponsor => S.AllSponsors[0].Buy,
            QuestGoalType.Hire => () => S.AllPeople.First(p => !p.bought).Buy(),
            QuestGoalType.VisitShop => () => { Tap(Building(Buildings.Shop)); Run(1); Tap(Car); Run(1); },
            QuestGoalType.Building => S.Office.Buy,
            QuestGoalType.WatchAd => AdController.Instance.ShowVideoAd,
            _ => Drive,
        };
        act();
        Assert.Equal((50.0, false), (Q.percentageProgress, Q.done));
        // For BeatRecord the test raises trackRecord by one before the second drive.
        if (type == QuestGoalType.BeatRecord)
            GameController.Instance.trackRecord += 1;
        act();
        Assert.Equal((100.0, true, 1), (Q.percentageProgress, Q.done, done));

        double rp = M.researchPoints, money = M.money;
        Claim();
        Assert.Equal((rp + 7, money + 9), (M.researchPoints, M.money));
        // The counter goes from 0 to 1 because the quest was set directly and then claimed once.
        Assert.Equal(1, QC.questSaveData.currentQuestCounter);
    }

    [Theory]
    [InlineData(5, NewTutorialSteps.UpgradeAero)]
    [InlineData(6, NewTutorialSteps.BuildDyno)]
    [InlineData(7, NewTutorialSteps.BuildPaintGarage)]
    public void ClosingATutorialBuildingQuestFliesToTheBuildingAndShowsItsStep(int counter, NewTutorialSteps step)
    {
        CameraMoveController cam = CameraMoveController.Instance;
        // The three places match counters 5, 6 and 7 through places[counter - 5]. For example,
        // counter 6 selects dynoCameraPosition.
        Vector3[] places = { cam.aeroCameraPosition, cam.dynoCameraPosition, cam.paintCameraPosition };
        QC.questSaveData.currentQuestCounter = counter;
        // Generating at that counter gives the tutorial's building quest for the step under test.
        QC.GenerateNewQuest();
        QuestUIController.Instance.OnNotificationTapped();
        Panel.Close();
        Assert.Equal(step, Step);
        Run(2);
        Assert.Equal(places[counter - 5], cam.transform.position);
        Assert.True(Text.activeSelf);

        // After restarting on the save, the same step and its text come back.
        StartAgain();
        Run(2);
        Assert.Equal(step, Step);
        Assert.True(Text.activeSelf);
    }

    [Fact]
    public void AfterTheTutorialListQuestsAreMadeFromTheStateAndAVideoFinishesASkippableOne()
    {
        // Counter 7 gives the paint garage quest. Setting its level to 1 finishes it, so this
        // claim ends the tutorial.
        QC.questSaveData.currentQuestCounter = 7;
        QC.GenerateNewQuest();
        S.PaintGarage.Level = 1;
        Claim();
        Assert.False(TutorialController.Instance.IsTutorialOn);
        // Regenerates until a skippable quest comes up.
        while (!Q.skippable)
            QC.GenerateNewQuest();
        double rp = M.researchPoints;
        // Skip plays a video. The counter goes from 8 to 9, at least 50 RP is paid and
        // waitingForAdToEnd is cleared.
        Panel.Skip();
        Assert.Equal(9, QC.questSaveData.currentQuestCounter);
        Assert.True(M.researchPoints >= rp + 50);
        Assert.False(QC.waitingForAdToEnd);

        // The first reset request is turned down with Other, which keeps the game. The
        // ConfirmReset that follows goes through and brings a new Quest object.
        GameController.Instance.ConfirmReset(false);
        Run(0.5f);
        Box.ClickOther();
        Run(2);
        Quest kept = Q;
        ConfirmReset();
        Assert.NotSame(kept, Q);
        Assert.Equal(1, GameController.Instance.noOfResets);

        // With the tutorial over, its text stays hidden after a restart.
        StartAgain();
        Run(2);
        Assert.False(Text.activeSelf);
    }

    [Theory]
    [InlineData(2016, 0)]
    [InlineData(2016, 1)]
    [InlineData(2017, 1)]
    public void YearPopupTextAndResetFollowYearAndGearbox(int year, int gearbox)
    {
        LanguageController lc = LanguageController.Instance;
        GameController.Instance.year = year;
        S.Gearbox.Level = gearbox;
        // A reset is offered only in year 2016 with a gearbox level above zero.
        bool offersReset = year == 2016 && gearbox > 0;
        UnityEngine.Object.FindObjectOfType<ClickHelpUI>().helpUI.ShowUI();
        Assert.Equal(year == 2017 ? lc.HELPUI_YEAR2017 : offersReset ? lc.HELPUI_YEAR2016YES : lc.HELPUI_YEAR2016NO, Box.bodyText.text);
        Box.ClickOK();
        // Half a second after OK, the confirmation box opens only when a reset is offered. Its OK
        // then moves the year on.
        Run(0.5f);
        Assert.Equal(offersReset, Box.modalPanelObject.activeSelf);
        if (offersReset)
        {
            Box.ClickOK();
            Run(3);
            Assert.Equal(2017, GameController.Instance.year);
        }
    }

    [Fact]
    public void YearPopupNeverOpensDuringARace()
    {
        // Money for the drive. Once the state is Race, the sign's ShowUI neither opens the box nor
        // sets ClickedYear.
        M.money = 800;
        GameController.Instance.Drive();
        Until(() => GameController.Instance.gameState == GameState.Race);
        UnityEngine.Object.FindObjectOfType<ClickHelpUI>().helpUI.ShowUI();
        Assert.False(Box.modalPanelObject.activeSelf);
        Assert.False(GameController.Instance.ClickedYear);
    }
}
