/*
 * Drives the game scene through its race, paint and dyno trips by stepping the engine frame by
 * frame, then asserts on game states, money, stats and track records. Play is the single step: it
 * presses the tutorial's Next when that panel is open, taps or steps one frame, and records flags
 * and each new game state into shared fields. PlayDrive clears those fields and later asserts read
 * them. PlayUntil repeats Play under a 60-second game-time limit. Restart rewrites the saved game
 * and restarts the scene, so a test can begin from a changed save.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class DriveTests : SceneTest
{
    /// <summary>
    /// These shortcuts read each Instance on every use rather than caching it, so they pick up
    /// whatever instance exists after a restart.
    /// </summary>
    static GameController G => GameController.Instance;
    static MoneyController M => MoneyController.Instance;
    static UIController UI => UIController.Instance;
    static Transform Car => CarMoveController.Instance.transform;
    /// <summary>
    /// Holds the distinct game states in the order they were seen; Play appends a state only when
    /// it differs from the last entry, so a drive yields one entry per phase.
    /// </summary>
    readonly List<GameState> states = new List<GameState>();
    /// <summary>
    /// Play latches these flags: sawLights once the race lights were ever active, sawHands once the
    /// driving hands showed between 5 and 6 seconds into a race.
    /// </summary>
    bool sawLights, sawHands;

    /// <summary>
    /// First throws if no clickable object has that building, which fails the test early.
    /// </summary>
    static GameObject Building(Buildings b) => UnityEngine.Object.FindObjectsOfType<ClickHandle>().First(c => c.building == b).gameObject;

    /// <summary>
    /// Plays until the car is home, pressing the tutorial's Next and tapping the screen in the race
    /// when asked; then waits out the drive's end, which pays the prize.
    /// </summary>
    void PlayDrive(bool tap)
    {
        // The list is cleared so the recorded states cover only this drive.
        states.Clear();
        // At least one step is taken before waiting, because PlayUntil(None) returns at once while
        // the state is still None.
        Play(tap);
        PlayUntil(GameState.None, tap);
        Run(10);
    }

    void PlayUntil(GameState state, bool tap = false)
    {
        // The limit is in game seconds; the assert below fails the test instead of looping forever
        // if the state never arrives.
        float end = Time.time + 60;
        while (G.gameState != state)
        {
            Assert.True(Time.time < end);
            Play(tap);
        }
    }

    void Play(bool tap)
    {
        // Each step first dismisses an open tutorial panel through Next before it advances.
        if (TutorialPanelController.Instance.tutorialPanel.activeSelf)
            TutorialPanelController.Instance.Next();
        // In a race with tap set, a tap at the origin is made in place of a plain frame step;
        // every other step advances one frame.
        if (tap && G.gameState == GameState.Race)
            Tap(Vector3.zero);
        else
            Engine.Step(Frame);
        sawLights |= G.raceLights.activeSelf;
        // The hands are sampled only in the 5 to 6 second window of a race, so the tapping run can
        // assert that they never showed there.
        if (G.gameState == GameState.Race && G.driveElapsed > 5 && G.driveElapsed < 6)
            sawHands |= UI.DrivingHands.activeSelf;
        if (states.Count == 0 || states.Last() != G.gameState)
            states.Add(G.gameState);
    }

    /// <summary>
    /// Restarts the scene from the new game's save with the given changes.
    /// </summary>
    void Restart(Action<SaveClass> change, int seed = 1)
    {
        // The current game is saved first, so the file exists and holds the current state; the
        // JSON is then read, changed and written back before the scene restarts and loads it.
        SaveController.Instance.Save(false, false);
        string path = SaveController.Instance.FilePath;
        SaveClass data = JsonUtility.FromJson<SaveClass>(File.ReadAllText(path));
        change(data);
        File.WriteAllText(path, JsonUtility.ToJson(data));
        Engine.Reset();
        // Seeding Unity's random generator makes random outcomes after the restart repeatable; the
        // paint job test relies on seed 11.
        UnityEngine.Random.InitState(seed);
        Start();
    }

    /// <summary>
    /// This save change reaches garage level 20, which gives the second car, with the paint shop
    /// and dyno at level 1 and plenty of money.
    /// </summary>
    static void TwoCars(SaveClass d)
    {
        d.GarageLvl = 20;
        d.PaintGarageLvl = 1;
        d.DynoLvl = 1;
        d.Money = 1e6;
    }

    [Fact]
    public void DriveOfferWaitsItsTimeAndTheCarAtHomeThenOpensItsPanel()
    {
        // Counts every time the drive offer is shown.
        int shown = 0;
        UI.OnDriveOfferShown += () => shown++;
        G.ShowDriveOffer(false);
        // After 59 seconds the offer is still hidden; after a further 62 it has been shown exactly
        // once.
        Run(59);
        Assert.False(UI.DriveOffer.activeSelf);
        Run(62);
        Assert.Equal(1, shown);
        UI.OpenDriveOfferPanel();
        Assert.True(UI.DriveOfferPanel.activeSelf);

        // While a drive is under way, ShowDriveOffer(true) shows nothing within 5 seconds; the
        // offer comes once the drive has ended.
        M.money = 800;
        G.Drive();
        G.ShowDriveOffer(true);
        Run(5);
        Assert.Equal(1, shown);
        PlayDrive(false);
        Assert.Equal(2, shown);

        // After the restart the handler is attached again and keeps adding to the same counter.
        Restart(TwoCars);
        UI.OnDriveOfferShown += () => shown++;
        StateController.Instance.Office.Buy();
        Run(31);
        Assert.Equal(3, shown);

        // The second office purchase is confirmed through ConfirmReset; buying dyno and paint
        // through the store, answered as paid, brings the offer again within 121 seconds.
        StateController.Instance.Office.Buy();
        ConfirmReset();
        AppStore.Store.AnswerPaidForTests(true);
        IAPController.Instance.BuyDynoAndPaint();
        Run(121);
        Assert.Equal(4, shown);
    }

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void DriveGoesThroughEveryStateAndPaysThePrizeOnlyWhenTapsPassTheGoal(bool tap)
    {
        // Stays null until OnDriveEnded fires, then holds the success flag passed to it.
        bool? ended = null;
        G.OnDriveEnded += s => ended = s;
        // Money equals the drive cost of 800, so starting the drive leaves 0 and records 800 as
        // spent.
        M.money = 800;
        M.rpps = 400;
        G.Drive();
        Assert.Equal(0, M.money);
        Assert.Equal(800, StatsController.Instance.Stats.moneySpentOnDriving);

        PlayDrive(tap);

        // The car passes through each phase once, in this order, whether or not taps are made.
        Assert.Equal(new[] { GameState.DriveToRace, GameState.CountdownToRace, GameState.Race, GameState.DriveFromRace, GameState.None }, states);
        Assert.True(sawLights);
        Assert.False(G.raceLights.activeSelf);
        Assert.Equal(!tap, sawHands);
        Assert.Equal(tap, ended);
        // With rpps at 400 the prize is 200,000 RP, paid only when the taps passed the goal; a
        // success also doubles the cost from 800 to 1600.
        Assert.Equal(tap ? 200e3 : 0, StatsController.Instance.Stats.RPEarnedFromDriving);
        Assert.Equal((1, tap ? 1 : 0), (G.noOfDrives, G.noOfSuccessfulDrives));
        Assert.Equal(tap ? 1600 : 800, G.DriveCost);
    }

    [Fact]
    public void DriveFromABuildingRaisesTheCameraFirst()
    {
        // Tapping a building lowers the camera onto it; a drive started then waits in None until
        // the camera is back up a second later.
        Tap(Building(Buildings.Garage));
        Run(2);
        Assert.True(CameraMoveController.Instance.IsCameraDown);
        M.money = 800;
        G.Drive();
        Assert.Equal(GameState.None, G.gameState);
        Run(1);
        Assert.True(CameraMoveController.Instance.IsCameraUp);
        Assert.Equal(GameState.DriveToRace, G.gameState);
    }

    [Fact]
    public void DriveWithoutMoneyOpensTheMoneyOffersUntilTheFreeDriveIsBought()
    {
        // Without money, Drive opens the money offers instead. The free drive starts only after
        // the store answers as paid, and it then costs nothing.
        UI.OpenDriveOfferPanel();
        G.Drive();
        Assert.True(UI.MoneyOfferPanel.activeSelf);
        IAPController.Instance.BuyDriveForFree();
        Assert.Equal(GameState.None, G.gameState);

        AppStore.Store.AnswerPaidForTests(true);
        IAPController.Instance.BuyDriveForFree();
        Assert.Equal(GameState.DriveToRace, G.gameState);
        Assert.Equal(0, StatsController.Instance.Stats.moneySpentOnDriving);
    }

    [Fact]
    public void EachSuccessDoublesTheCostAndGrowsPrizeAndGoal()
    {
        // Starting with 2400 money, the drives of 800 and then 1600 leave 0; PlayDriveFor checks
        // each charge.
        M.rpps = 4000;
        M.money = 2400;
        PlayDriveFor(800);
        Assert.Equal(200e3, StatsController.Instance.Stats.RPEarnedFromDriving);
        // After one success the goal is 15,000 × 1.88; the second prize is the first × 1.82, so
        // the total is 200,000 + 364,000.
        Assert.Equal(15e3 * 1.88f, G.DriveGoal, 6);
        PlayDriveFor(1600);
        Assert.Equal(200e3 + 200e3 * 1.82f, StatsController.Instance.Stats.RPEarnedFromDriving, 6);
        Assert.Equal(3200, G.DriveCost);
    }

    void PlayDriveFor(double cost)
    {
        // Checks that Drive takes exactly the given cost from money, then plays the drive without
        // taps.
        double money = M.money;
        G.Drive();
        Assert.Equal(money - cost, M.money);
        PlayDrive(false);
    }

    [Fact]
    public void OnlyAFasterLapBecomesTheRecordAndTheGhost()
    {
        int beaten = 0;
        G.OnTrackRecordBeaten += () => beaten++;
        M.money = 1e4;
        var ghosts = new List<Vector3>();
        // Over three drives, the first sets a record. The second, with nothing changed, leaves the
        // record, the count and the ghost as they were. The third, with the engine at level 40,
        // beats it.
        for (int drive = 0; drive < 3; drive++)
        {
            if (drive == 2)
            {
                StateController.Instance.Engine.Level = 40;
                Part.RecalculateTotalSpeedBonus();
            }
            float record = G.trackRecord;
            G.Drive();
            PlayDrive(false);
            Assert.Equal(drive < 2 ? 1 : 2, beaten);
            Assert.Equal(drive == 1, G.trackRecord == record);
            // This compares references: on a beating drive the ghost becomes the same dictionary
            // as the recorded positions.
            Assert.Equal(drive != 1, G.ghostCarPositions == G.recordedCarPositions);
            // The ghost's last time key must lie within 0.2 s of the record.
            Assert.Equal(G.trackRecord, G.ghostCarPositions.Keys.Max(), 0.2);
        }
        Transform path = G.racePath.transform;
        // The lap length sums the distances between consecutive children of the race path; the
        // recorded distance at the last time must match it within 0.01.
        float lap = Enumerable.Range(1, path.childCount - 1).Sum(i => Vector3.Distance(path.GetChild(i - 1).position, path.GetChild(i).position));
        Assert.Equal(lap, G.recordedCarPositions[G.recordedCarPositions.Keys.Max()], 0.01);
    }

    [Fact]
    public void GhostDrivesTheRecordedDistanceInterpolatedAtTheRaceTime()
    {
        // The ghost data maps race time to distance. At 1.05 it lies midway between (1, 10) and
        // (1.1, 14), giving 12, and past the last key of 30 the ghost hides.
        G.ghostCarPositions = new Dictionary<float, float> { { 0, 0 }, { 1, 10 }, { 1.1f, 14 }, { 30, 300 } };
        M.money = 800;
        G.Drive();
        PlayUntil(GameState.Race);
        Run(0.5f);
        Assert.True(G.ghostCar.activeSelf);

        // Elapsed time is set by hand with the time scale at 0, and the ghost is then expected at
        // the car's race position for distance 12.
        Time.timeScale = 0;
        G.driveElapsed = 1.05f;
        Engine.Step(Frame);
        Assert.True(Vector3.Distance(CarMoveController.Instance.GetRacePosition(12), G.ghostCar.transform.position) < 0.01f);
        G.driveElapsed = 31;
        Engine.Step(Frame);
        Assert.False(G.ghostCar.activeSelf);
    }

    [Fact]
    public void PaintTripDrivesInOnTheTurntableAndLeavingCancelsThePaintAndDrivesHome()
    {
        Restart(TwoCars);
        // Painting on arrival turns the car on the turntable by more than a degree within a
        // second.
        Tap(Building(Buildings.Paint));
        PlayUntil(GameState.Idle);
        Quaternion arrived = Car.rotation;
        StateController.Instance.Paint(1);
        Run(1);
        Assert.NotEqual(arrived.eulerAngles.y, Car.eulerAngles.y, 1);

        // A tap at (0, 0, -60) leaves the building. While driving home the car is back at its
        // arrival heading, and at the end the paint job is 0, money is still 1e6 and the car is at
        // the origin.
        Tap(new Vector3(0, 0, -60));
        PlayUntil(GameState.DriveFromPaint);
        Assert.True(CarMoveController.Instance.gettingBack);
        Assert.Equal(arrived.eulerAngles.y, Car.eulerAngles.y, 0);
        PlayUntil(GameState.None);
        Assert.False(CarMoveController.Instance.gettingBack);
        Assert.Equal(new[] { GameState.DriveToPaint, GameState.Idle, GameState.DriveFromPaint, GameState.None }, states);
        Assert.Equal(1e6, M.money);
        Assert.Equal(0, StateController.Instance.paintJobNumber);
        Assert.Equal(Vector3.zero, Car.position);
    }

    [Fact]
    public void DynoTripSpinsWheelsAndRollersAndDrivesHomeOnLeaving()
    {
        Restart(TwoCars);
        Tap(Building(Buildings.Dyno));
        PlayUntil(GameState.Idle);
        // The first roller and first wheel angles are stored so the assert below can show that
        // both turned in half a second.
        Vector3 roller = G.rollers[0].transform.eulerAngles, wheel = CarMoveController.Instance.wheels[0].localEulerAngles;
        Run(0.5f);
        Assert.NotEqual(roller, G.rollers[0].transform.eulerAngles);
        Assert.NotEqual(wheel, CarMoveController.Instance.wheels[0].localEulerAngles);

        Tap(new Vector3(0, 0, -60));
        PlayUntil(GameState.None);
        Assert.Equal(new[] { GameState.DriveToDyno, GameState.Idle, GameState.DriveFromDyno, GameState.None }, states);
        Assert.False(CarMoveController.Instance.gettingBack);
    }

    [Fact]
    public void PaintJobFourSometimesBreaksTheCar()
    {
        // Seed 11 fixes the random draw: no breakdown panel shows by 71 seconds, and it shows 2
        // seconds later.
        Restart(d => d.PaintJobNumber = 4, seed: 11);
        Run(71);
        Assert.False(ModalPanelController.Instance.modalPanelObject.activeSelf);
        Run(2);
        Assert.Equal(LanguageController.Instance.INGAME_YOUR_ONDA_BROKE_DOWN_AGAIN, ModalPanelController.Instance.bodyText.text);
    }
}
