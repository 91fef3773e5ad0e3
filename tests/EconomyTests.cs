/*
 * Checks the economy in the running scene: taps, purchases of parts, staff, sponsors and
 * buildings, idle income, costs, visibility and model swaps. Each test sets levels or balances on
 * the singletons directly, calls Buy or a recalculation, then steps the engine so the UI texts
 * refresh before they are read. The shortcuts read each Instance on every use. Shown reports
 * whether a named child model of the car is active.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class EconomyTests : SceneTest
{
    static MoneyController M { get { return MoneyController.Instance; } }
    static StateController S { get { return StateController.Instance; } }
    static UIController UI { get { return UIController.Instance; } }
    static Stats St { get { return StatsController.Instance.Stats; } }
    static GameObject Car { get { return CarMoveController.Instance.gameObject; } }

    /// <summary>
    /// Unity's Find returns null for a missing child, so an unknown model name ends in a
    /// NullReferenceException.
    /// </summary>
    static bool Shown(string carModel) { return Car.transform.Find(carModel).gameObject.activeSelf; }

    [Fact]
    public void TappingTheCarFloatsALabelThatAddsRpptWhenItLands()
    {
        // One tap counts on both tap stats and takes a label from the UI pool, leaving 19 in it;
        // once the label lands and deactivates it is back, making 20.
        Tap(Car);
        Assert.Equal((1, 1, 19), (St.taps, St.tapsOnCar, UI.uiPool.Pool.Count));
        PlusTextScript label = Object.FindObjectsOfType<PlusTextScript>().Single();
        // The start position is found by undoing one frame of the quintic ease-in; after 11 more
        // frames the label has risen 300/32, about 9.38 units.
        Vector3 start = label.transform.position - Statics.Ease_In_Quintic(Frame, label.duration, Vector3.zero, label.rise);
        for (int i = 0; i < 11; i++)
            Engine.Step(Frame);
        Assert.Equal(start.y + 300 / 32f, label.transform.position.y, 2);
        // rppt is changed after the tap, yet landing adds 7, so the amount is read when the label
        // lands.
        M.rppt = 7;
        Run(0.5f);
        Assert.Equal((7.0, 7.0, 20), (M.researchPoints, St.RPEarnedFromTapping, UI.uiPool.Pool.Count));
        Assert.False(label.gameObject.activeSelf);
        Assert.Equal("7", UI.ResearchPointsText.text);
    }

    [Fact]
    public void BuyingAPartPaysItsCostRaisesResearchAndSwapsItsModelAtAThreshold()
    {
        // Ten tire purchases from 1000 RP cost 334 in total and give 10 rpps and rppt 1. Level 10
        // is a threshold, so FrontTires1 swaps for FrontTires2 after about a second, and the
        // camera stays locked until then.
        M.researchPoints = 1000;
        for (int i = 0; i < 10; i++)
            S.FTires.Buy();
        Assert.Equal((666.0, 10, 10.0, 1.0), (M.researchPoints, S.FTires.Level, M.rpps, M.rppt));
        Assert.False(CameraMoveController.Instance.canBeMoved);
        Assert.True(Shown("FrontTires1"));
        Run(1.1f);
        Assert.True(CameraMoveController.Instance.canBeMoved);
        Assert.False(Shown("FrontTires1"));
        Assert.True(Shown("FrontTires2"));
        Assert.Equal("10/s", UI.ResearchPointsPerSecondText.text);
        Assert.Equal("Front Tires Lvl 10  Cost 93 RP  +1/s", UI.PartTexts[0].text);

        // 92 RP is one short of the shown cost of 93, so this purchase changes nothing.
        M.researchPoints = 92;
        S.FTires.Buy();
        Assert.Equal((92.0, 10, 10.0), (M.researchPoints, S.FTires.Level, M.rpps));
    }

    [Fact]
    public void HiringStaffPaysMoneyAndMultipliesItsPart()
    {
        // With tires at level 10 and 1500 money, one frame shows staff 0 with a cost of 1k.
        S.FTires.Level = 10;
        M.money = 1500;
        Engine.Step(Frame);
        Assert.True(UI.PeopleTexts[0].gameObject.activeSelf);
        Assert.Contains("Cost 1k", UI.PeopleTexts[0].text);

        // Only staff 0 ends up bought, taking 1000; the tires' multiplier becomes 1.5 and their
        // rpps 20, which is also the total.
        S.AllPeople[18].Buy();
        S.AllPeople[0].Buy();
        Assert.Equal(500, M.money);
        Assert.Equal((true, false), (S.AllPeople[0].bought, S.AllPeople[18].bought));
        Assert.Equal(1.5, S.FTires.Multiplier);
        Assert.Equal(20, S.FTires.CurrentRPPS);
        Assert.Equal(20, M.rpps);
        Engine.Step(Frame);
        // Once staff 0 is bought, its line hides on the next frame.
        Assert.False(UI.PeopleTexts[0].gameObject.activeSelf);
        Assert.Equal("500", UI.MoneyText.text);
    }

    [Fact]
    public void SigningASponsorPaysRPAndRaisesMoneyPerSecond()
    {
        // The first signing costs 100 RP and gives 1 money per second. The second call, with 50 RP
        // left, changes nothing because the next cost is 125.
        Sponsor s = S.AllSponsors[0];
        M.researchPoints = 150;
        s.Buy();
        Assert.Equal((50.0, 1, 1.0), (M.researchPoints, s.Level, M.mps));
        s.Buy();
        Assert.Equal((50.0, 1, 1.0), (M.researchPoints, s.Level, M.mps));
        Engine.Step(Frame);
        Assert.Equal("1/s", UI.MoneyPerSecondText.text);
        Assert.Equal("Northwind Oil Lvl 1  Cost 125 RP  +1/s", UI.SponsorTexts[0].text);
        // Signing sponsor 0 makes sponsor 1's line visible.
        Assert.True(UI.SponsorTexts[1].gameObject.activeSelf);
    }

    [Fact]
    public void GarageAtLevel20GivesTheSecondCarAndSwapsItsModelAfterTheCameraFliesUp()
    {
        BuildingModelController models = BuildingModelController.Instance;
        // The camera is first brought down on the garage. Of 21 purchases from 3500 RP, the 21st
        // fails because level 21 costs 867, so 3430 is spent and the second car is granted.
        Tap(Object.FindObjectsOfType<ClickHandle>().First(c => c.building == Buildings.Garage).gameObject);
        Run(1);
        M.researchPoints = 3500;
        for (int i = 0; i < 21; i++)
            S.Garage.Buy();
        Assert.Equal((70.0, 20, true), (M.researchPoints, S.Garage.Level, S.HaveTwoCars));
        // The old garage model stays until the camera has flown up; after 1.5 s only the second
        // model and the left garage show, and the change sound is playing.
        Assert.True(models.garages[0].activeSelf);
        Run(1.5f);
        Assert.True(CameraMoveController.Instance.IsCameraUp);
        Assert.True(SoundsController.Instance.buildingChangeSound.isPlaying);
        Assert.Equal(new[] { false, true, false, false }, models.garages.Select(g => g.activeSelf));
        Assert.True(models.garageLeft.activeSelf);
        Assert.Equal("Garage Lvl 20  Cost 867 RP", UI.BuildingTexts[0].text);
    }

    [Fact]
    public void BuildingsPayInRPOrMoneyAndRaiseTheirBonuses()
    {
        S.Exhaust.Level = 1;
        S.AllSponsors[4].Level = 1;
        M.researchPoints = 2500;
        M.money = 10500;
        // Together the three purchases take 2000 RP and all 10,500 money. The repeat purchases
        // below fail because too little is left.
        S.WindTunnel.Buy();
        S.Dyno.Buy();
        S.Office.Buy();
        Assert.Equal((500.0, 0.0, 220.0, 1322.0), (M.researchPoints, M.money, M.rpps, M.mps));
        Assert.Equal(0.11, S.Office.CurrentBonus, 6);
        // Income over 100 seconds at 220 rpps with an office bonus of 0.11 comes to about 2420,
        // that is 22,000 × 0.11.
        Assert.InRange(M.CalculateIncome(System.DateTime.Now.AddSeconds(-100), M.rpps, S.Office.CurrentBonus), 2420, 2421);

        S.WindTunnel.Buy();
        S.Dyno.Buy();
        S.Office.Buy();
        Assert.Equal((500.0, 0.0, 1, 1, 1), (M.researchPoints, M.money, S.WindTunnel.Level, S.Dyno.Level, S.Office.Level));
        Engine.Step(Frame);
        Assert.Equal(("220/s", "1.32k/s"), (UI.ResearchPointsPerSecondText.text, UI.MoneyPerSecondText.text));
        Assert.Equal("Wind Tunnel Lvl 1  Cost 2.4k RP", UI.BuildingTexts[3].text);
        Assert.Equal("Office Lvl 1  Cost 625 $", UI.BuildingTexts[4].text);
    }

    [Fact]
    public void IdleIncomeAddsRppsAndMpsEachSecond()
    {
        // With exhaust level 1 and sponsor 0 signed, recalculation gives 216 rpps and 1 mps; one
        // second adds exactly these to the balances and to the lifetime totals.
        S.Exhaust.Level = 1;
        S.AllSponsors[0].Level = 1;
        M.RecalculateEverything();
        double rp = St.totalRPEarned, money = St.totalMoneyEarned;
        Run(1);
        Assert.Equal(216, M.researchPoints, 3);
        Assert.Equal(1, M.money, 3);
        Assert.Equal(rp + 216, St.totalRPEarned, 3);
        Assert.Equal(money + 1, St.totalMoneyEarned, 3);
        Assert.Equal(("216", "1", "216/s"), (UI.ResearchPointsText.text, UI.MoneyText.text, UI.ResearchPointsPerSecondText.text));
    }

    [Fact]
    public void EveryTapCountsButOnlyTheCarOutsideARaceFloatsALabel()
    {
        // touched starts non-null so that a miss reporting null can be seen. A tap into empty
        // space still counts, and during a race a tap on the car is passed on but floats no label,
        // so the pool stays at 20.
        GameObject touched = Car;
        TouchControl.Instance.OnTouch += (g, c) => touched = g;
        Tap(CameraMoveController.Instance.transform.position + new Vector3(0, 10, 30));
        Assert.Null(touched);
        GameController.Instance.gameState = GameState.Race;
        Tap(Car);
        Assert.Equal(Car, touched);
        Assert.Equal((2, 0, 20), (St.taps, St.tapsOnCar, UI.uiPool.Pool.Count));
    }

    [Fact]
    public void PartsStaffAndSponsorsShowOnlyOnceTheirTurnComes()
    {
        // Visibility follows levels set elsewhere: tire level 9 shows three parts, tire level 25
        // shows staff 0 and 18, and a bought staff member hides.
        Part[] p = S.AllCarParts;
        S.FSuspension.Level = 1;
        Assert.Equal(new[] { true, false, false }, p.Take(3).Select(x => x.IsVisible));
        S.FTires.Level = 9;
        Assert.Equal(new[] { true, true, true, false }, p.Take(4).Select(x => x.IsVisible));
        Assert.False(S.AllPeople[0].IsVisible);
        S.FTires.Level = 25;
        Assert.True(S.AllPeople[0].IsVisible && S.AllPeople[18].IsVisible);
        S.AllPeople[0].bought = true;
        Assert.False(S.AllPeople[0].IsVisible);
        S.AllSponsors[1].Level = 1;
        Assert.Equal(new[] { true, false, false }, S.AllSponsors.Take(3).Select(s => s.IsVisible));
        S.AllSponsors[0].Level = 1;
        Assert.Equal(new[] { true, true, true, false }, S.AllSponsors.Take(4).Select(s => s.IsVisible));
        // After one frame, the UI lines match the visibility of their items.
        Engine.Step(Frame);
        Assert.Equal(new[] { true, true, true, false }, UI.PartTexts.Take(4).Select(t => t.gameObject.activeSelf));
        Assert.Equal((false, true), (UI.PeopleTexts[0].gameObject.activeSelf, UI.PeopleTexts[18].gameObject.activeSelf));
        Assert.Equal(new[] { true, true, true, false }, UI.SponsorTexts.Take(4).Select(t => t.gameObject.activeSelf));
    }

    [Theory]
    [InlineData(2016, 16, 1000, 156, 2400.0000953674316)]
    [InlineData(2017, 47, 3000, 469, 7200.000286102295)]
    public void CostsGrowWithLevelAndTheYearMultiplier(int year, double part, double person, double sponsor, double windTunnel)
    {
        GameController.Instance.year = year;
        GameController.Instance.yearMultiplier = 3;
        S.FTires.Level = 2;
        S.Garage.Level = 2;
        S.AllSponsors[0].Level = 2;
        S.WindTunnel.Level = 1;
        Assert.Equal((part, part, person, sponsor), (S.FTires.CurrentCost, S.Garage.CurrentCost, S.AllPeople[0].CurrentCost, S.AllSponsors[0].CurrentCost));
        Assert.Equal(windTunnel, S.WindTunnel.CurrentCost, 6);
    }

    [Fact]
    public void ModelsChangeOnlyAtThresholdLevels()
    {
        // Tires change model at 10, 25, 50, 100 and 200, capped at 6; the wind tunnel changes at
        // 10, 50 and 100, capped at 4. Level 0 also counts as a threshold for both.
        int[] levels = { 0, 9, 10, 24, 25, 50, 100, 200, 500 };
        Assert.Equal(new[] { 1, 1, 2, 2, 3, 4, 5, 6, 6 }, levels.Select(l => S.FTires.GetModelNumber(l)));
        Assert.Equal(new[] { true, false, true, false, true, true, true, true, false }, levels.Select(l => S.FTires.IsThreshold(l)));
        Assert.Equal(new[] { 1, 1, 2, 2, 2, 3, 4, 4, 4 }, levels.Select(l => S.WindTunnel.GetModelNumber(l)));
        Assert.Equal(new[] { true, false, true, false, false, true, true, false, false }, levels.Select(l => S.WindTunnel.IsThreshold(l)));

        // Setting level 30 directly, which is not a threshold, leaves model 1 shown; setting level
        // 50 shows model 4 alone.
        S.FTires.Level = 30;
        Run(1.5f);
        Assert.True(Shown("FrontTires1"));
        S.FTires.Level = 50;
        Run(1.5f);
        Assert.Equal(new[] { false, false, false, true, false, false }, Enumerable.Range(1, 6).Select(n => Shown("FrontTires" + n)));
    }

    [Fact]
    public void SpeedBonusGrowsWithEachPartsLevelAndWeight()
    {
        // Tires at level 1 alone give a bonus of exactly 1. For tires at 2 and diffuser at 4, the
        // expected bonus adds 0.5·c·0.5 and 0.75·c·2.3, with c the constant ratio below.
        S.FTires.Level = 1;
        M.RecalculateRPPS();
        Assert.Equal(1f, Part.totalSpeedBonus);
        S.FTires.Level = 2;
        S.Diffuser.Level = 4;
        M.RecalculateRPPS();
        float c = 0.87572f / 26.6f;
        Assert.Equal(1 + 0.5f * c * 0.5f + 0.75f * c * 2.3f, Part.totalSpeedBonus, 5);
    }
}
