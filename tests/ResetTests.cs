/*
 * Tests the reset-for-bonus flow and the year change: how the confirmation box words the offer,
 * what a reset clears and keeps, how the bonus is computed and multiplies later income, and when
 * the rate and reset-bonus offers slide out. Shortcuts read singleton instances on every access.
 * Restart rebuilds the scene with all four offer waits set to one value, so timing checks get
 * exact waits.
 */
using System.IO;
using System.Linq;
using GameAnalyticsSDK;
using UnityEngine;
using Xunit;

public class ResetTests : SceneTest
{
    static GameController G => GameController.Instance;
    static StateController S => StateController.Instance;
    static MoneyController M => MoneyController.Instance;
    static UIController UI => UIController.Instance;
    static LanguageController LC => LanguageController.Instance;
    static ModalPanelController Box => ModalPanelController.Instance;

    /// <summary>
    /// Rebuilds the scene with the offers' waits set in the inspector.
    /// </summary>
    static void Restart(float offerWait)
    {
        Engine.Reset();
        // min and max are set equal, so each offer waits exactly offerWait.
        Start(() => G.minRateOfferWait = G.maxRateOfferWait = G.minResetBonusOfferWait = G.maxResetBonusOfferWait = offerWait);
    }

    [Fact]
    public void ResetForABonusZeroesTheTeamAndTheBonusMultipliesTheNextRun()
    {
        // Income of a single front tire level with no bonus. The last check measures the bonus
        // against it.
        S.FTires.Level = 1;
        M.RecalculateEverything();
        double oneTire = M.rpps;
        foreach (Part part in S.AllCarParts)
            part.Level = 3;
        foreach (Person person in S.AllPeople)
            person.bought = true;
        foreach (Sponsor sponsor in S.AllSponsors)
            sponsor.Level = 2;
        Building[] buildings = { S.Garage, S.PaintGarage, S.Dyno, S.WindTunnel, S.Office };
        foreach (Building building in buildings)
            building.Level = 20;
        M.money = M.researchPoints = 1e6;
        M.RecalculateEverything();

        G.ConfirmReset(false);
        Run(0.3f);
        // The box quotes 400 for the 4.0 bonus that the reset then stores, the multiplier times
        // 100.
        Assert.Equal(string.Format(LC.INGAME_ARE_YOU_SURE_TO_RESET, 400f), Box.bodyText.text);
        Assert.Equal(LC.INGAME_GIVE_ME_BONS, Box.okButtonText.text);
        Box.ClickOK();
        Run(3);

        // The first reset counts in both the total and the count for the year.
        Assert.Equal((4.0, 1, 1), (G.resetBonus, G.noOfResets, G.noOfResetsInYear));
        Assert.All(S.AllCarParts, p => Assert.Equal(0, p.Level));
        Assert.All(S.AllPeople, p => Assert.False(p.bought));
        Assert.All(S.AllSponsors, s => Assert.Equal(0, s.Level));
        Assert.All(buildings, b => Assert.Equal(0, b.Level));
        Assert.Equal((0.0, 0.0, 0.0, 0.0), (M.money, M.researchPoints, M.rpps, M.mps));
        // After the reset only the first garage model is shown.
        Assert.True(BuildingModelController.Instance.garages[0].activeSelf && !BuildingModelController.Instance.garages[1].activeSelf);
        Assert.Contains("Design:GAME_RESET_1", GameAnalytics.RecordedEvents);
        // The bonus is written to the save file as well.
        Assert.Equal(4.0, JsonUtility.FromJson<SaveClass>(File.ReadAllText(SaveController.Instance.FilePath)).resetBonus);

        S.FTires.Level = 1;
        M.RecalculateEverything();
        // The same single tire now earns 4 × the baseline.
        Assert.Equal(4 * oneTire, M.rpps);
    }

    [Fact]
    public void TheYearSignMovesOnToTwentySeventeenWithAnExplosionAndEveryCostRaisedByTheKeptHalfOfTheBonus()
    {
        // Hand3D over the sign appears once the gearbox is owned. The costs are captured before
        // the year changes.
        Assert.False(G.Hand3D.activeSelf);
        G.resetBonus = 3;
        S.Gearbox.Level = 1;
        Assert.True(G.Hand3D.activeSelf);
        double[] costs = { S.FTires.CurrentCost, S.Garage.CurrentCost, S.AllSponsors[0].CurrentCost, S.AllPeople[0].CurrentCost, S.PaintJobCost(1), G.DriveCost };

        Tap(Object.FindObjectOfType<ClickHelpUI>().gameObject);
        Assert.Equal(LC.HELPUI_YEAR2016YES, Box.bodyText.text);
        Box.ClickOK();
        Run(0.3f);
        Assert.Equal((LC.INGAME_ARE_YOU_SURE_TO_RESET_YEAR, "OK"), (Box.bodyText.text, Box.okButtonText.text));
        Box.ClickOK();
        Run(0.1f);
        Assert.True(ExplosionController.Instance.explosion.isPlaying && ExplosionController.Instance.explosionSound.isPlaying);
        Run(3);

        // The year keeps half of the bonus above 1: (3 − 1) / 2 + 1 = 2.0. Both reset counters go
        // back to 0.
        Assert.Equal((2017, 2.0, 0, 0, 3.0), (G.year, G.yearMultiplier, G.noOfResetsInYear, G.noOfResets, G.resetBonus));
        Assert.False(G.Hand3D.activeSelf);
        Assert.True(Vector3.Distance(CameraMoveController.Instance.yearPosition, Camera.main.transform.position) < 0.1f);
        Assert.Equal(0, S.Gearbox.Level);
        // Every captured cost is doubled, matching yearMultiplier 2.0.
        Assert.Equal(costs.Select(c => c * 2), new[] { S.FTires.CurrentCost, S.Garage.CurrentCost, S.AllSponsors[0].CurrentCost, S.AllPeople[0].CurrentCost, S.PaintJobCost(1), G.DriveCost });
    }

    [Fact]
    public void ResetAndRateOffersSlideOutAfterTheirWaitsOnceDueButNotDuringARace()
    {
        Restart(10);
        // A front wing level makes the reset bonus worth offering, and 1e7 RP earned makes the
        // rate offer due.
        S.FWing.Level = 1;
        StatsController.Instance.Stats.totalRPEarned = 1e7;
        M.money = 800;
        G.Drive();
        // The drive outlasts both 10-second waits. Each frame checks that neither offer shows, and
        // any tutorial text is advanced.
        while (G.gameState != GameState.None)
        {
            Assert.False(UI.RateOffer.activeSelf || UI.ResetBonusOffer.activeSelf);
            if (TutorialPanelController.Instance.tutorialPanel.activeSelf)
                TutorialPanelController.Instance.Next();
            Engine.Step(Frame);
        }
        // Both offers are overdue by the time the drive ends, and they appear within 0.1 seconds.
        Assert.True(Time.time > 15);
        Run(0.1f);
        Assert.True(UI.RateOffer.activeSelf && UI.ResetBonusOffer.activeSelf);

        // A reset takes the reset offer away.
        ConfirmReset(false);
        Assert.False(UI.ResetBonusOffer.activeSelf);
    }

    [Fact]
    public void RateOfferNeedsTenMillionRPEarnedAndNeverComesOnceRated()
    {
        Restart(10);
        // Twenty seconds pass without the RP threshold, so no rate offer appears.
        Run(20);
        Assert.False(UI.RateOffer.activeSelf);
        StatsController.Instance.Stats.totalRPEarned = 1e7;
        Run(0.1f);
        Assert.True(UI.RateOffer.activeSelf);

        // Once the game is rated, the offer doesn't come back, even after a reset and another 20
        // seconds.
        UI.RateGame(true);
        ConfirmReset(false);
        Run(20);
        Assert.False(UI.RateOffer.activeSelf || G.showingRateOffer);
    }

    [Theory]
    [InlineData(Parts.Cooling, 1f)]
    [InlineData(Parts.Chasis, 1.1f)]
    [InlineData(Parts.FrontWing, 1.2f)]
    [InlineData(Parts.Fluids, 1.4f)]
    [InlineData(Parts.Brakes, 1.6f)]
    [InlineData(Parts.Gearbox, 2f)]
    [InlineData(Parts.RearWing, 2.5f)]
    [InlineData(Parts.ERS, 3f)]
    [InlineData(Parts.Aerodynamics, 3.5f)]
    [InlineData(Parts.Engine, 4f)]
    [InlineData(Parts.Diffuser, 4f)]
    public void TheBonusFollowsTheHighestPartBoughtAndShrinksWithEachResetInTheYear(Parts highest, float bonus)
    {
        // Parts are compared by enum order, so every part up to and including highest gets level
        // 1.
        foreach (Part part in S.AllCarParts.Where(p => p.Type <= highest))
            part.Level = 1;
        Assert.Equal(bonus, G.CurrentSingleResetBonus, 4);
        G.noOfResetsInYear = 2;
        // The extra above 1 is divided by resets in the year plus one. For Engine: (4 − 1) / 3 + 1
        // = 2.
        Assert.Equal((bonus - 1) / 3 + 1, G.CurrentSingleResetBonus, 4);
    }

    [Fact]
    public void BelowOnePercentTheBoxSaysNoBonusAndResetBonusesCompoundUntilTheNewYearKeepsHalf()
    {
        // A fresh game owns no part, so the box shows the no-bonus text. Other cancels the reset.
        G.ConfirmReset(false);
        Run(0.3f);
        Assert.Equal(LC.INGAME_ARE_YOU_SURE_TO_RESET_NO_BONUS, Box.bodyText.text);
        Box.ClickOther();
        Run(3);
        Assert.Equal(0, G.noOfResets);

        // The first reset pays 4. The second, with one reset already in the year, pays (4 − 1) / 2
        // + 1 = 2.5. The bonuses multiply: 4 × 2.5 = 10.
        S.Engine.Level = 1;
        ConfirmReset(false);
        S.Engine.Level = 1;
        ConfirmReset(false);
        Assert.Equal((10.0, 2), (G.resetBonus, G.noOfResetsInYear));

        // The new year keeps (10 − 1) / 2 + 1 = 5.5 as its multiplier and clears the count for the
        // year, so Engine is back to the full 4.
        ConfirmReset(true);
        Assert.Equal((5.5, 10.0, 0), (G.yearMultiplier, G.resetBonus, G.noOfResetsInYear));
        S.Engine.Level = 1;
        Assert.Equal(4f, G.CurrentSingleResetBonus);
    }
}
