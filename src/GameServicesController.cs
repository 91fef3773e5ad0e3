/*
 * Connects the game to Google Play Games. It configures and activates the platform, signs the
 * player in, and then runs two endless loops: one sends achievement unlocks every 5 seconds and
 * the other sends leaderboard scores every 10 seconds, both from StatsController's stats.
 * LoadAchievements caches the achievements already completed on the server, and GetAchievementsIds
 * drops those so only new unlocks are sent. Reports and UI calls go ahead only while the local
 * user is authenticated; while signed out, the UI buttons retry sign-in instead.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using System.Linq;
using GooglePlayGames;
using GooglePlayGames.BasicApi;

public class GameServicesController : MonoBehaviour
{
	/// <summary>
	/// Completed achievements as last loaded. This is empty until the first load finishes, so until
	/// then every qualifying ID is sent again on each pass.
	/// </summary>
	private List<IAchievement> reportedAchievements = new List<IAchievement>();

	private static GameServicesController _instance;
	public static GameServicesController Instance
	{
		get
		{
			// Unity's overloaded bool test also treats a destroyed instance as missing, so the
			// scene is searched again.
			if (!_instance)
				_instance = FindObjectOfType<GameServicesController>();
			return _instance;
		}
	}

	private bool authenticated { get { return Social.localUser.authenticated; } }

	void Start()
	{
		// The platform must be initialized and activated before Authenticate, since
		// Social.localUser only reaches Google Play Games once it is the active platform.
		PlayGamesClientConfiguration config = new PlayGamesClientConfiguration.Builder().Build();

		PlayGamesPlatform.InitializeInstance(config);
		// recommended for debugging:
		PlayGamesPlatform.DebugLogEnabled = true;
		// Activate the Google Play Games platform
		PlayGamesPlatform.Activate();

		Debug.Log("GPS Start()");

		Authenticate();

		StartCoroutine(ReportAchievements());
		StartCoroutine(ReportScores());
	}

	IEnumerator ReportAchievements()
	{
		while (true)
		{
			yield return new WaitForSeconds(5);

			ReportAchievement(AchievementType.Score, StatsController.Instance.Stats.totalRPEarned);
			ReportAchievement(AchievementType.Click, StatsController.Instance.Stats.tapsOnCar);
		}
	}

	IEnumerator ReportScores()
	{
		while (true)
		{
			yield return new WaitForSeconds(10);

			ReportRPScore();
			ReportMoneyScore();
		}
	}

	void Authenticate()
	{
		// The success flag is ignored here, because LoadAchievements checks authentication itself
		// and does nothing if sign-in failed.
		Social.localUser.Authenticate((bool success) =>
		{
			LoadAchievements();
		});

	}

	public void ReportAchievement(AchievementType achievementType, double value = 0)
	{
		if (authenticated)
		{
			var achievementsIds = GetAchievementsIds(achievementType, value);

			foreach (string achievementId in achievementsIds)
			{
				// Each ID is reported at 100 percent, which unlocks it outright. The result is not
				// checked, and the cache only changes on the next LoadAchievements.
				Social.ReportProgress(achievementId, 100.0f, (bool success) =>
				{
				});
			}
		}
	}

	List<string> GetAchievementsIds(AchievementType achievementType, double value)
	{
		List<string> achievementsIds = new List<string>();

		// Thresholds add up. For example, 12,000 taps yields the 1-tap and 10,000-tap IDs, and
		// 5e12 RP yields the million, billion and trillion IDs. Any other type yields an empty
		// list.
		switch (achievementType)
		{
			case AchievementType.Click:
				if (value >= 1)
					achievementsIds.Add("ACHIEVEMENT_ID_1_TAP");
				if (value >= 10000)
					achievementsIds.Add("ACHIEVEMENT_ID_10000_TAPS");
				if (value >= 100000)
					achievementsIds.Add("ACHIEVEMENT_ID_100000_TAPS");
				break;

			case AchievementType.Score:
				if (value >= 1e6)
					achievementsIds.Add("ACHIEVEMENT_ID_MILLION_RP");
				if (value >= 1e9)
					achievementsIds.Add("ACHIEVEMENT_ID_BILLION_RP");
				if (value >= 1e12)
					achievementsIds.Add("ACHIEVEMENT_ID_TRILLION_RP");
				if (value >= 1e15)
					achievementsIds.Add("ACHIEVEMENT_ID_QUADRILLION_RP");

				if (value >= 1e27)
					achievementsIds.Add("ACHIEVEMENT_ID_OCTILLION_RP");

				break;

			default:

				break;
		}

		if (reportedAchievements != null)
		{
			foreach (var achievement in reportedAchievements)
			{
				if (achievementsIds.Contains(achievement.id))
					achievementsIds.Remove(achievement.id);
			}

		}

		return achievementsIds;
	}

	public void ReportRPScore()
	{
		// Cube root keeps huge idle totals inside a long score, e.g. 1e18 RP reports 1,000,000.
		// Totals beyond float range are clamped to float.MaxValue before the float cast.
		float cubeRootRP = Mathf.Pow((float)System.Math.Min(StatsController.Instance.Stats.totalRPEarned, float.MaxValue), 1 / 3f);
		if (authenticated)
		{
			// Each reported score triggers a reload of completed achievements, which keeps the
			// cache used by GetAchievementsIds current.
			Social.ReportScore((long)cubeRootRP, "LEADERBOARD_ID_TOTAL_RP_CUBE_ROOT", (bool success) =>
			{
				LoadAchievements();
			});
		}
	}

	public void ReportMoneyScore()
	{
		// Uses the same cube-root scaling and clamp as the RP score, applied to total money
		// earned.
		float cubeRootMoney = Mathf.Pow((float)System.Math.Min(StatsController.Instance.Stats.totalMoneyEarned, float.MaxValue), 1 / 3f);
		if (authenticated)
		{
			Social.ReportScore((long)cubeRootMoney, "LEADERBOARD_ID_TOTAL_EARNINGS_CUBE_ROOT", (bool success) =>
			{
				LoadAchievements();
			});
		}
	}

	public void ReportTimeScore()
	{
		// The record is scaled by 1000 and truncated, e.g. a record of 12.3456 reports 12345.
		long ms = (long)(GameController.Instance.trackRecord * 1000);
		if (authenticated)
		{
			Social.ReportScore(ms, "LEADERBOARD_ID_FAST", (bool success) =>
			{
				LoadAchievements();
			});
		}
	}

	public void ShowAchievements()
	{
		if (authenticated)
		{
			Social.ShowAchievementsUI();
		}
		else
		{
			// When signed out, this press starts sign-in instead of opening the UI, so the player
			// has to press again afterwards.
			Authenticate();
		}
	}

	public void ShowLeaderboards()
	{
		if (authenticated)
		{
			Social.ShowLeaderboardUI();
		}
		else
		{
			Authenticate();
		}
	} 


	void LoadAchievements()
	{
		Debug.Log("authenticated: " + authenticated);
		if (authenticated)
		{
			Social.LoadAchievements(LoadSuccesfull);
		}
	}

	void LoadSuccesfull(IAchievement[] achievements)
	{
		// The cache is cleared first, so a null or empty result leaves nothing cached. Otherwise
		// only completed achievements are kept.
		reportedAchievements.Clear();

		if (achievements != null && achievements.Length > 0)
		{
			reportedAchievements = achievements.Where((a) => { return a.completed; }).ToList();
		}
	}

	void OnApplicationPause(bool pause)
	{
		if (pause)
		{
		}
	}
}
