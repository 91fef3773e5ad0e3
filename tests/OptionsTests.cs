/*
 * Covers language choice, graphics options, game-services reporting and sound muting in the
 * running scene. Texts reads a language's JSON file from the test output folder. AssertShows
 * compares the live controller and the redrawn UI with those texts. Tests that need a different
 * culture or setup reset the engine and call Start themselves, restoring any culture they changed.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.Json;
using GooglePlayGames;
using UnityEngine;
using Xunit;

public class OptionsTests : SceneTest
{
    static LanguageController LC => LanguageController.Instance;
    static UIController UI => UIController.Instance;
    static GameServicesController Services => GameServicesController.Instance;

    /// <summary>
    /// Reads Resources/Localization/Language.&lt;code&gt;.json beside the test binaries into a
    /// key-to-text map; a missing file throws.
    /// </summary>
    static Dictionary<string, string> Texts(string code)
    {
        string path = Path.Combine(AppContext.BaseDirectory, "Resources", "Localization", "Language." + code + ".json");
        return JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(path));
    }

    /// <summary>
    /// The language is chosen, its name labelled, and the redrawn lists use its own texts.
    /// </summary>
    static void AssertShows(string code)
    {
        Dictionary<string, string> texts = Texts(code);
        Assert.Equal(code, LC.currentPair.Key);
        Assert.Equal(LC.availableLanguages.First(l => l.Key == code).Value, LC.currentLanguage.text);
        // The first part line must begin with the localized name, the level text formatted with 0,
        // two spaces, then the cost word.
        Assert.StartsWith(texts["CarUpgradePanel.FrontTires"] + " " + string.Format(texts["UpgradePanels.Lvl"], 0) + "  " + texts["Ingame.Cost"], UI.PartTexts[0].text);
        Assert.Equal(texts["BuildingUpgrades.WindTunnel"], LC.GetBuildingString(Buildings.Aero));
        // Guards against a language silently showing the English texts.
        if (code != "en")
            Assert.NotEqual(Texts("en")["CarUpgradePanel.FrontTires"], texts["CarUpgradePanel.FrontTires"]);
    }

    [Theory]
    [InlineData("de-DE", "de")]
    [InlineData("pt-BR", "pt")]
    [InlineData("zh-TW", "zh-TW")]
    [InlineData("zh-CN", "zh-CN")]
    [InlineData("fr-FR", "fr")]
    [InlineData("sw-KE", "en")]
    public void StartsInTheDeviceLanguageOrInEnglishWhenItIsNotOffered(string culture, string code)
    {
        // The device culture is swapped only around Start and restored in finally, so later tests
        // get it back even if Start throws.
        CultureInfo device = CultureInfo.CurrentUICulture;
        Engine.Reset();
        CultureInfo.CurrentUICulture = new CultureInfo(culture);
        try
        {
            Start();
        }
        finally
        {
            CultureInfo.CurrentUICulture = device;
        }
        AssertShows(code);
    }

    [Fact]
    public void StartsInTheDefaultLanguageWhenSetToWhateverTheDevice()
    {
        Engine.Reset();
        // The action given to Start makes the controller use its default language, Korean,
        // regardless of the device culture.
        Start(() =>
        {
            LC.startWithDefaultLanguage = true;
            LC.defaultLanguage = "ko";
        });
        AssertShows("ko");
    }

    [Fact]
    public void ChangingLanguageCyclesThroughAllFifteenInTheirOwnTextsAndWrapsAtBothEnds()
    {
        // Stepping back from the starting language wraps to zh-TW, the last entry; the forward
        // steps then visit every language in list order, wrapping from last to first.
        LC.ChangeLanguage(false);
        AssertShows("zh-TW");
        foreach (KeyValuePair<string, string> language in LC.availableLanguages)
        {
            LC.ChangeLanguage(true);
            AssertShows(language.Key);
        }
        Assert.Equal(15, LC.availableLanguages.Length);

        LC.SetLanguage("uk");
        AssertShows("uk");
        // An unknown code falls back to English.
        LC.SetLanguage("xx");
        AssertShows("en");
    }

    [Fact]
    public void NewGameStartsWithItsOptionsAndThirtyFpsTurnsShadowsAndSnowOffAtThreeQuartersResolutionAndSixtyRestoresIt()
    {
        GraphicsController g = GraphicsController.Instance;
        int width = Screen.currentResolution.width, height = Screen.currentResolution.height;
        // Both a fresh start and StartAgain begin at 30 fps, with snow on, shadows off at distance
        // 0, and 75% of the screen resolution, for example 1440×810 on a 1920×1080 screen.
        for (int start = 0; start < 2; start++)
        {
            Assert.Equal((true, true, 30), (g.fps30, g.FPS30Option.isOn, Application.targetFrameRate));
            Assert.Equal((true, true, false, false, 0f), (g.Snow.activeSelf, g.SnowOption.isOn, g.showShadows, g.ShadowsOption.isOn, QualitySettings.shadowDistance));
            Assert.Equal(((int)(width * 0.75f), (int)(height * 0.75f)), (Screen.width, Screen.height));
            StartAgain();
            g = GraphicsController.Instance;
        }

        // Switching to 60 fps restores full resolution, and turning shadows on sets their distance
        // to 2000 within 0.2 s; returning to 30 fps turns shadows and snow off again.
        g.Toggle60fps();
        Assert.Equal((false, 60), (g.fps30, Application.targetFrameRate));
        Assert.Equal((width, height), (Screen.width, Screen.height));
        g.ShowShadows(true);
        Run(0.2f);
        Assert.Equal((true, 2000f, true), (g.ShadowsOption.isOn, QualitySettings.shadowDistance, g.Snow.activeSelf));

        g.Toggle60fps();
        Assert.Equal((true, true, 30), (g.fps30, g.FPS30Option.isOn, Application.targetFrameRate));
        Assert.Equal((false, 0f, false, false), (g.showShadows, QualitySettings.shadowDistance, g.showSnow, g.Snow.activeSelf));
        Assert.Equal(((int)(width * 0.75f), (int)(height * 0.75f)), (Screen.width, Screen.height));
        // Calling Switch30fps(true) while already at 30 fps does not shrink the resolution a
        // second time.
        g.Switch30fps(true);
        Assert.Equal((int)(width * 0.75f), Screen.width);

        g.Toggle60fps();
        Assert.Equal((false, 60), (g.fps30, Application.targetFrameRate));
        Assert.Equal((width, height), (Screen.width, Screen.height));

        // A 720×1280 window scales to 540×960 at 30 fps and back to 720×1280 at 60 fps.
        Screen.SetResolution(720, 1280, false);
        g.Toggle60fps();
        Assert.Equal((540, 960), (Screen.width, Screen.height));
        g.Toggle60fps();
        Assert.Equal((720, 1280), (Screen.width, Screen.height));
    }

    [Fact]
    public void AchievementsAreReportedEveryFiveSecondsAndCubeRootScoresEveryTen()
    {
        Stats stats = StatsController.Instance.Stats;
        // These stats reach three achievements at the 5-second report, while scores wait for the
        // 10-second one.
        stats.tapsOnCar = 10000;
        stats.totalRPEarned = 1.25e8;
        stats.totalMoneyEarned = 8e6;
        Run(5.1f);
        string[] completed = null;
        Social.LoadAchievements(a => completed = a.Select(x => x.id).OrderBy(x => x, StringComparer.Ordinal).ToArray());
        Assert.Equal(new[] { "ACHIEVEMENT_ID_10000_TAPS", "ACHIEVEMENT_ID_1_TAP", "ACHIEVEMENT_ID_MILLION_RP" }, completed);
        Assert.Empty(PlayGamesPlatform.Instance.Scores);

        Run(5);
        // Scores are cube roots: 1.25e8 gives 500 and 8e6 gives 200.
        Assert.Equal(500, PlayGamesPlatform.Instance.Scores["LEADERBOARD_ID_TOTAL_RP_CUBE_ROOT"]);
        Assert.Equal(200, PlayGamesPlatform.Instance.Scores["LEADERBOARD_ID_TOTAL_EARNINGS_CUBE_ROOT"]);
        // The last reported lap, 12.5 s, is stored as 12,500.
        foreach (float lap in new[] { 13f, 12.5f })
        {
            GameController.Instance.trackRecord = lap;
            Services.ReportTimeScore();
        }
        Assert.Equal(12500, PlayGamesPlatform.Instance.Scores["LEADERBOARD_ID_FAST"]);
    }

    [Fact]
    public void EveryThresholdReachedIsReportedUntilALoadListsItAsCompleted()
    {
        List<string> reported = PlayGamesPlatform.Instance.Reported;
        // A report sends every achievement whose threshold it reaches, including ones already
        // sent: 9999 taps reach only the first, and 1e27 adds octillion to the four reached by
        // 1e26.
        Services.ReportAchievement(AchievementType.Click, 9999);
        Assert.Equal(new[] { "ACHIEVEMENT_ID_1_TAP" }, reported);
        Services.ReportAchievement(AchievementType.Click, 1e5);
        Services.ReportAchievement(AchievementType.Score, 1e26);
        Services.ReportAchievement(AchievementType.Score, 1e27);
        Assert.Equal(new[] { "ACHIEVEMENT_ID_1_TAP", "ACHIEVEMENT_ID_1_TAP", "ACHIEVEMENT_ID_10000_TAPS", "ACHIEVEMENT_ID_100000_TAPS",
            "ACHIEVEMENT_ID_MILLION_RP", "ACHIEVEMENT_ID_BILLION_RP", "ACHIEVEMENT_ID_TRILLION_RP", "ACHIEVEMENT_ID_QUADRILLION_RP",
            "ACHIEVEMENT_ID_MILLION_RP", "ACHIEVEMENT_ID_BILLION_RP", "ACHIEVEMENT_ID_TRILLION_RP", "ACHIEVEMENT_ID_QUADRILLION_RP", "ACHIEVEMENT_ID_OCTILLION_RP" }, reported);

        // After ReportRPScore, the same reports send nothing.
        reported.Clear();
        Services.ReportRPScore();
        Services.ReportAchievement(AchievementType.Click, 1e5);
        Services.ReportAchievement(AchievementType.Score, 1e27);
        Assert.Empty(reported);
    }

    [Fact]
    public void SoundsAreMutedWhileAVideoPlays()
    {
        SoundsController sounds = SoundsController.Instance;
        // Showing a rewarded video mutes the music and the building-change sound; closing it, with
        // false passed, unmutes both.
        AdController.Instance.onRewardedVideoShown();
        Assert.True(sounds.music.mute && sounds.buildingChangeSound.mute);
        AdController.Instance.onRewardedVideoClosed(false);
        Assert.False(sounds.music.mute || sounds.buildingChangeSound.mute);
    }
}
