/*
 * Runs the scene, then checks that every controller singleton exists, that saving has loaded, that
 * stats record a single game start and that localized text resolves.
 */
using UnityEngine;
using Xunit;

public class StartTests : SceneTest
{
    [Fact]
    public void SceneStartsAndRunsWithEveryControllerFound()
    {
        Run(5);

        Assert.NotNull(GameController.Instance);
        Assert.NotNull(StateController.Instance);
        Assert.NotNull(MoneyController.Instance);
        Assert.NotNull(UIController.Instance);
        Assert.NotNull(CameraMoveController.Instance);
        Assert.NotNull(AdController.Instance);
        Assert.NotNull(IAPController.Instance);
        Assert.NotNull(QuestController.Instance);
        Assert.NotNull(TutorialController.Instance);
        Assert.NotNull(LanguageController.Instance);
        Assert.True(SaveController.Instance.loadedEverything);
        // Expects exactly one recorded game start, so one run counts its start once.
        Assert.Equal(1, StatsController.Instance.Stats.noOfGameStarts);
        Assert.Equal("Garage", LanguageController.Instance.BUILDING_UPGRADES_GARAGE);
        // Comparing against 4.9 rather than 5 leaves room for float rounding in the elapsed time.
        Assert.True(Time.time > 4.9f);
    }
}
