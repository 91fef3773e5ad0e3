using System;
using UnityEngine;

/// <summary>
/// Research points and money: their amounts, their rates, the idle income and taps on the car.
/// </summary>
public class MoneyController : MonoBehaviour
{
    private static MoneyController _instance;
    public static MoneyController Instance
    {
        get
        {
            if (!_instance)
                _instance = FindObjectOfType<MoneyController>();
            return _instance;
        }
    }

    public double money;
    public double researchPoints;
    /// <summary>
    /// Research points per second, per tap on the car, and money per second.
    /// </summary>
    public double rpps;
    public double rppt = 1;
    public double mps;

    void Awake()
    {
        TouchControl.Instance.OnTouch += OnTouch;
        // A hired person multiplies a part's research from now on.
        Person.OnPersonBought += part => RecalculateRPPS();
    }

    void Update()
    {
        double rp = rpps * Time.deltaTime;
        double earned = mps * Time.deltaTime;
        researchPoints += rp;
        money += earned;

        Stats stats = StatsController.Instance.Stats;
        stats.totalRPEarned += rp;
        stats.totalMoneyEarned += earned;
        stats.maxMoney = Math.Max(stats.maxMoney, money);
    }

    /// <summary>
    /// A tap on the car outside a race floats a label that adds the tap's research points when it
    /// lands.
    /// </summary>
    void OnTouch(GameObject g, Vector2 coordinates)
    {
        StatsController.Instance.Stats.taps++;
        if (g != null && g == CarMoveController.Instance.gameObject && GameController.Instance.gameState != GameState.Race)
        {
            StatsController.Instance.Stats.tapsOnCar++;
            UIController.Instance.uiPool.GetObject(coordinates);
        }
    }

    /// <summary>
    /// Research per second is the sum of the parts'; a tap is worth a tenth of a second's research,
    /// and at least 1.
    /// </summary>
    public void RecalculateRPPS()
    {
        double sum = 0;
        foreach (Part part in StateController.Instance.AllCarParts)
            sum += part.CurrentRPPS;
        rpps = sum;
        rppt = Math.Max(1, Math.Round(rpps / 10));
        StatsController.Instance.Stats.maxRPs = Math.Max(StatsController.Instance.Stats.maxRPs, rpps);
        Part.RecalculateTotalSpeedBonus();
    }

    public void RecalculateMPS()
    {
        double sum = 0;
        foreach (Sponsor sponsor in StateController.Instance.AllSponsors)
            sum += sponsor.CurrentMPS;
        mps = sum;
    }

    public void RecalculateEverything()
    {
        RecalculateRPPS();
        RecalculateMPS();
    }

    /// <summary>
    /// What perSecond earns from since until now, at the given share.
    /// </summary>
    public double CalculateIncome(DateTime since, double perSecond, float bonus)
    {
        double seconds = (DateTime.Now - since).TotalSeconds;
        return seconds > 0 ? perSecond * seconds * bonus : 0;
    }

    public void AddTimeTravelEarnings(int seconds)
    {
        double rp = rpps * seconds;
        double earned = mps * seconds;
        researchPoints += rp;
        money += earned;
        StatsController.Instance.Stats.totalRPEarned += rp;
        StatsController.Instance.Stats.totalMoneyEarned += earned;
    }

    public void Reset()
    {
        money = 0;
        researchPoints = 0;
        RecalculateEverything();
    }
}
