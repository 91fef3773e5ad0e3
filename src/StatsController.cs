using System;
using UnityEngine;

/// <summary>
/// Keeps the lifetime statistics that are saved and reported to the game services.
/// </summary>
public class StatsController : MonoBehaviour
{
    private static StatsController _instance;
    public static StatsController Instance
    {
        get
        {
            if (!_instance)
                _instance = FindObjectOfType<StatsController>();
            return _instance;
        }
    }

    public Stats Stats = new Stats();

    void Update()
    {
        Stats.timeSpentInGame += Time.unscaledDeltaTime;
    }

    /// <summary>
    /// Counts what the team earned while the game was closed, at the office's share.
    /// </summary>
    public void AddIncomeWhileGone(DateTime since)
    {
        float bonus = StateController.Instance.Office.CurrentBonus;
        Stats.totalRPEarned += MoneyController.Instance.CalculateIncome(since, MoneyController.Instance.rpps, bonus);
        Stats.totalMoneyEarned += MoneyController.Instance.CalculateIncome(since, MoneyController.Instance.mps, bonus);
    }
}
