/*
 * Checks the save file round trip and the rewards that depend on the time since the last save:
 * time-away income, the daily bonus and time travel. Saved forces a save by pausing the app and
 * then parses the file. Restart writes a chosen date into that file and rebuilds the scene on it,
 * so the game sees the gap it should reward. SetIncome sets a fixed income so rewards can be
 * checked against rpps and mps.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

public class SaveTests : SceneTest
{
    static SaveClass Saved()
    {
        // Pausing the app makes the game write its save file.
        Engine.SendApplicationPause(true);
        return JsonUtility.FromJson<SaveClass>(File.ReadAllText(SaveController.Instance.FilePath));
    }

    /// <summary>
    /// Saves as the app leaves, dates the save and starts the game again on it; returns what was saved.
    /// </summary>
    static SaveClass Restart(DateTime saved)
    {
        // Only the written file gets the chosen date. The returned copy gets its own date back so
        // it can be compared with a later Saved().
        SaveClass data = Saved();
        string date = data.DateString;
        data.DateString = saved.ToString("o");
        File.WriteAllText(SaveController.Instance.FilePath, JsonUtility.ToJson(data));
        data.DateString = date;
        // Exceptions logged so far are checked before Engine.Reset.
        Assert.Empty(Engine.Exceptions);
        Engine.Reset();
        Scene.Build();
        Engine.StartScene();
        // A zero step runs the new scene's start-up.
        Engine.Step(0);
        return data;
    }

    static void SetIncome()
    {
        StateController sc = StateController.Instance;
        // Tires, a sponsor and Office level 30 give a nonzero rpps and mps.
        sc.FTires.Level = 10;
        sc.AllSponsors[0].Level = 10;
        sc.Office.Level = 30;
        MoneyController.Instance.RecalculateEverything();
    }

    static void Drive()
    {
        GameController gc = GameController.Instance;
        gc.Drive();
        // Up to sixty one-second rounds until the first drive has counted and the state is None
        // again. Ten more seconds follow.
        for (int i = 0; i < 60 && (gc.noOfDrives == 0 || gc.gameState != GameState.None); i++)
        {
            TutorialPanelController.Instance.Next();
            Run(1);
        }
        Run(10);
        Assert.Equal(1, gc.noOfDrives);
    }

    [Fact]
    public void GameSavedAfterPurchasesADriveAndAResetLoadsBackEveryField()
    {
        GameController gc = GameController.Instance;
        StateController sc = StateController.Instance;
        SaveClass newGame = Saved();
        MoneyController.Instance.money = 1e4;
        Drive();
        AdController.Instance.ShowVideoAd();
        AppStore.Store.AnswerPaidForTests(true);
        IAPController.Instance.BuyEverything();
        IAPController.Instance.BuyTickets((int)ProductID.smallTickets);
        IAPController.Instance.BuyTimeTravel((int)ProductID.timeTravel6h);
        IAPController.Instance.ShowBuyOffer();
        ModalPanelController.Instance.ClickOther();
        sc.FWing.Level = 1;
        ConfirmReset();
        Assert.Equal(1, gc.noOfResets);

        // Distinct levels for 19 parts, 36 people and 20 sponsors, so each saved list differs from
        // a new game's.
        for (int i = 0; i < 19; i++)
            sc.AllCarParts[i].Level = i + 1;
        for (int i = 0; i < 36; i++)
            sc.AllPeople[i].bought = true;
        for (int i = 0; i < 20; i++)
            sc.AllSponsors[i].Level = 20 - i;
        sc.WindTunnel.Level = 7;
        sc.paintJobNumber = 2;
        MoneyController.Instance.RecalculateEverything();
        gc.year = 2017;
        gc.yearMultiplier = 1.5;
        gc.ClickedYear = true;
        gc.noOfDaysInARow = 3;
        gc.noOfSuccessfulDrives = 2;
        LanguageController.Instance.ChangeLanguage(true);
        UIController.Instance.RateGame(true);
        SoundsController.Instance.music.volume = 0.5f;
        SoundsController.Instance.buildingChangeSound.volume = 0.25f;
        GraphicsController.Instance.Toggle60fps();
        Run(1);
        GraphicsController.Instance.ShowSnow(false);
        GraphicsController.Instance.ShowShadows(true);
        CameraMoveController.Instance.transform.position = new Vector3(10, 60, -50);
        CameraMoveController.Instance.transform.eulerAngles = new Vector3(30, 0, 0);
        QuestController.Instance.questSaveData.currentQuestCounter = 2;
        Run(2);

        SaveClass first = Restart(DateTime.Now.AddHours(1));
        // Every SaveClass field except the listed tutorial-related ones must differ from the new
        // game after the reload. Values are compared as JSON, which also covers nested classes.
        foreach (FieldInfo f in typeof(SaveClass).GetFields())
            if (!f.Name.StartsWith("StartedWith") && !f.Name.StartsWith("tutorialUsed") && !new[] { "tutorialStep", "FoundSteam", "showTutorial" }.Contains(f.Name))
                Assert.False(JsonUtility.ToJson(f.GetValue(newGame)) == JsonUtility.ToJson(f.GetValue(first)), f.Name + " is not saved");
        SaveClass second = Saved();
        // The reload counted a second game start. The postfix -- asserts 2 and then lowers it, so
        // the full comparison below holds.
        Assert.Equal(2, second.Stats.noOfGameStarts--);
        second.DateString = first.DateString;
        Assert.Equal(JsonUtility.ToJson(first), JsonUtility.ToJson(second));

        // After 31 seconds the drive offer shows.
        Run(31);
        Assert.True(UIController.Instance.DriveOffer.activeSelf);
    }

    [Theory]
    [InlineData(30, false)]
    [InlineData(7200, false)]
    [InlineData(30, true)]
    [InlineData(7200, true)]
    public void TimeAwayEarnsIncomeAtTheOfficesShareOnStartAndOnResume(int seconds, bool resume)
    {
        SetIncome();
        MoneyController mc = MoneyController.Instance;
        double rp = mc.researchPoints, money = mc.money, earned = StatsController.Instance.Stats.totalRPEarned;
        if (resume)
        {
            Engine.SendApplicationPause(true);
            // prevDate is private, so it is set through reflection while the game is paused.
            // Resuming then sees a gap of the given seconds.
            typeof(GameController).GetField("prevDate", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(GameController.Instance, DateTime.Now.AddSeconds(-seconds));
            Engine.SendApplicationPause(false);
        }
        else
            Restart(DateTime.Now.AddSeconds(-seconds));

        GameController gc = GameController.Instance;
        mc = MoneyController.Instance;
        float share = StateController.Instance.Office.CurrentBonus;
        // Office level 30 pays 0.4 of income for the time away. For example, 7200 s × rpps × 0.4,
        // with one more second allowed for timing.
        Assert.Equal(0.4f, share, 5);
        Assert.InRange(gc.StartRPReward, mc.rpps * seconds * share, mc.rpps * (seconds + 1) * share);
        Assert.InRange(gc.StartMoneyReward, mc.mps * seconds * share, mc.mps * (seconds + 1) * share);
        // Under 60 seconds the reward is paid straight away. From 60 seconds the panel opens and
        // nothing is paid until a button is pressed.
        bool panel = seconds >= 60;
        Assert.Equal(panel, UIController.Instance.EarnedPointsPanel.activeSelf);
        Assert.Equal(panel ? rp : rp + gc.StartRPReward, mc.researchPoints);
        Assert.Equal(panel ? money : money + gc.StartMoneyReward, mc.money);
        // Total RP earned grows by the reward, within 0.1%.
        Assert.InRange(StatsController.Instance.Stats.totalRPEarned - earned, gc.StartRPReward, gc.StartRPReward * 1.001);
    }

    [Theory]
    [InlineData(0, true, 2)]
    [InlineData(1, true, 2)]
    [InlineData(0, false, 1)]
    public void TimeAwayPanelButtonsPayTheRewardOnceDoubledAfterAVideoOrTicket(int tickets, bool ad, int times)
    {
        SetIncome();
        Restart(DateTime.Now.AddHours(-2));
        GameController gc = GameController.Instance;
        MoneyController mc = MoneyController.Instance;
        // Income is zeroed after the restart, so in Run(1) only the reward changes the balances.
        mc.rpps = mc.mps = 0;
        TicketsController.Instance.NumberOfTicketsLeft = tickets;
        double rp = mc.researchPoints, money = mc.money;

        // A video, or a ticket when one is left, doubles the reward. Cancelling pays it once. In
        // every case the ticket count ends at 0 and both panels close.
        if (ad)
            gc.GetStartAdReward();
        else
            gc.CancelAdReward();
        Run(1);

        Assert.Equal(rp + gc.StartRPReward * times, mc.researchPoints);
        Assert.Equal(money + gc.StartMoneyReward * times, mc.money);
        Assert.False(gc.AdFromStart);
        Assert.Equal(0, TicketsController.Instance.NumberOfTicketsLeft);
        Assert.False(UIController.Instance.EarnedPointsPanel.activeSelf);
        Assert.False(UIController.Instance.LoadingAdPanel.activeSelf);
    }

    [Fact]
    public void StartRewardStillWaitingForItsVideoIsPaidWhenTheGameSaves()
    {
        SetIncome();
        // The video fails to load, so the start reward stays waiting on the loading panel.
        AppodealAds.Unity.Api.Appodeal.failLoading = true;
        Restart(DateTime.Now.AddHours(-2));
        GameController gc = GameController.Instance;
        MoneyController mc = MoneyController.Instance;
        mc.rpps = mc.mps = 0;
        double rp = mc.researchPoints;

        gc.GetStartAdReward();
        Assert.True(UIController.Instance.LoadingAdPanel.activeSelf);
        // Pausing the app pays the waiting reward and saves the new RP.
        Engine.SendApplicationPause(true);

        Assert.Equal(rp + gc.StartRPReward, mc.researchPoints);
        Assert.Equal(mc.researchPoints, JsonUtility.FromJson<SaveClass>(File.ReadAllText(SaveController.Instance.FilePath)).RP);
    }

    [Theory]
    [InlineData(1, 3)]
    [InlineData(2, 1)]
    public void DailyRewardOnANewDayCountsDaysInARowAndAMissedDayStartsAgain(int daysAgo, int daysInARow)
    {
        // A gap of one day continues the streak (2 → 3). A gap of two days starts it again at 1.
        // The reward is 1e6 either way.
        GameController.Instance.noOfDaysInARow = 2;
        Restart(DateTime.Now.AddDays(-daysAgo));
        GameController gc = GameController.Instance;
        MoneyController mc = MoneyController.Instance;
        Assert.Equal(daysInARow, gc.noOfDaysInARow);
        Assert.True(gc.everyDayBonus.activeSelf);
        Assert.Equal(1e6, gc.everyDayBonusReward);

        double rp = mc.researchPoints;
        UIController.Instance.GetEveryDayReward();
        Assert.Equal(rp + 1e6, mc.researchPoints);
        Assert.False(gc.everyDayBonus.activeSelf);
    }

    [Fact]
    public void TimeTravelTwirlsThenCreditsThatManySecondsOfIncome()
    {
        SetIncome();
        MoneyController mc = MoneyController.Instance;
        double rp = mc.researchPoints;
        float start = Time.time;
        AppStore.Store.AnswerPaidForTests(true);

        // One day of time travel. The camera twirls first, and the income isn't credited yet.
        IAPController.Instance.BuyTimeTravel((int)ProductID.timeTravel1d);
        Run(0.1f);
        Assert.True(CameraMoveController.Instance.twirlComponent.angle > 0);
        Assert.True(mc.researchPoints < rp + mc.rpps);
        Run(1);

        // After a second, 86400 seconds of rpps plus the income of the elapsed time have been
        // added, within a relative 1e-6.
        double expected = rp + mc.rpps * (86400 + Time.time - start);
        Assert.InRange(mc.researchPoints, expected * 0.999999, expected * 1.000001);
    }
}
