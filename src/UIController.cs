/*
 * Drives every on-screen text from the live state: each frame Update reads MoneyController,
 * GameController and StateController and rewrites the counters, the drive texts and all the
 * upgrade lists. The other public methods are hooks for buttons and other controllers; they show
 * or hide panels and offers, fire animator flashes, or add rewards straight to MoneyController.
 * Rewards are credited in three places: at once in ShowEarnedPoints, with an optional multiplier
 * in ShowEarnedPointsFromStartAd, and for the daily bonus in GetEveryDayReward. The floating
 * labels come from a pool built in Awake.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The screen: the RP and money counters, the upgrade lists, the building panels, the slide-out
/// offers, the reward panels and the floating "+points" labels.
/// </summary>
public class UIController : MonoBehaviour
{
    private static UIController _instance;
    public static UIController Instance
    {
        get
        {
            // Unity's object truth test sends a destroyed controller back to the scene search.
            if (!_instance)
                _instance = FindObjectOfType<UIController>();
            return _instance;
        }
    }

    public delegate void OnDriveOfferShownEvent();
    /// <summary>
    /// This is raised only when the drive offer is shown, never when it is hidden.
    /// </summary>
    public event OnDriveOfferShownEvent OnDriveOfferShown;

    public Text ResearchPointsText;
    public Text MoneyText;
    public Text ResearchPointsPerSecondText;
    public Text MoneyPerSecondText;
    public Text AdRewardText;
    public Text EarnedPointsText;
    public Text DriveOfferText;
    public Text DriveScoreText;

    /// <summary>
    /// One text per part, staff member, sponsor, building (in Buildings order) and paint job.
    /// </summary>
    public Text[] PartTexts;
    public Text[] PeopleTexts;
    public Text[] SponsorTexts;
    public Text[] BuildingTexts;
    public Text[] PaintTexts;

    public GameObject GaragePanel;
    public GameObject PaintPanel;
    public GameObject DynoPanel;
    public GameObject AeroPanel;
    public GameObject OfficePanel;
    public GameObject ShopPanel;
    public GameObject MoneyOfferPanel;

    public GameObject AdOffer;
    public GameObject BuyOffer;
    public GameObject RateOffer;
    public GameObject ResetBonusOffer;
    public GameObject DriveOffer;
    public GameObject DriveOfferPanel;
    public GameObject DrivePanel;
    public GameObject DrivingHands;
    public GameObject EarnedPointsPanel;
    public GameObject LoadingAdPanel;
    public GameObject NoAdPanel;

    public GameObject FTiresButton;
    public GameObject FTires;

    public Animator ProgressBarFillAnimator;
    public Animator ResearchPointsTextAnimator;
    public Animator DriveCostTextAnimator;

    /// <summary>
    /// Labels are copies of the prefab, kept under the parent.
    /// </summary>
    public GameObject plusTextPrefab;
    public GameObject plusTextParent;
    /// <summary>
    /// The pool size is read once, in Awake; changing it later has no effect.
    /// </summary>
    public int poolSize = 20;
    public UIPoolSystem uiPool;

    /// <summary>
    /// Time-away rewards are multiplied by this after a video or a ticket.
    /// </summary>
    public float startAdMultiplier = 2;

    void Awake()
    {
        // Building the pool in Awake means it exists before any Start runs.
        uiPool = new UIPoolSystem(poolSize, plusTextPrefab, plusTextParent);
    }

    /// <summary>
    /// Every text is rebuilt every frame, so callers that change state never need to refresh the UI
    /// themselves.
    /// </summary>
    void Update()
    {
        MoneyController mc = MoneyController.Instance;
        ResearchPointsText.text = mc.researchPoints.ToGoodString(true);
        MoneyText.text = mc.money.ToGoodString(true);
        ResearchPointsPerSecondText.text = string.Format(LanguageController.Instance.UPGRADEPANELS_CURRENT_PS, mc.rpps.ToGoodString(true));
        MoneyPerSecondText.text = string.Format(LanguageController.Instance.UPGRADEPANELS_CURRENT_PS, mc.mps.ToGoodString(true));
        GameController gc = GameController.Instance;
        // The elapsed time is printed with two decimals, for example 3.4 seconds as "3.40s".
        DriveScoreText.text = string.Format("{0} / {1}  {2:0.00}s", gc.currentDriveScore.ToGoodString(true), gc.DriveGoal.ToGoodString(true), gc.driveElapsed);
        DriveOfferText.text = string.Format("{0} {1}  {2} {3}", LanguageController.Instance.INGAME_COST, gc.DriveCost.ToGoodString(true), LanguageController.Instance.INGAME_RESEARCH_POINTS, gc.DrivePrize.ToGoodString(true));
        // Each frame also rewrites every part, building, sponsor, staff and paint label.
        UpdateEverything();
    }

    public void SlideAdOffer(bool show) { AdOffer.SetActive(show); }

    public void SlideBuyOffer(bool show) { BuyOffer.SetActive(show); }

    public void SlideRateOffer(bool show) { RateOffer.SetActive(show); }

    public void SlideResetBonusOfferOut(bool show) { ResetBonusOffer.SetActive(show); }

    public void SlideDriveOffer(bool show)
    {
        DriveOffer.SetActive(show);
        if (show && OnDriveOfferShown != null)
            OnDriveOfferShown();
    }

    /// <summary>
    /// The drive offer's button: opens the panel whose Drive button calls GameController.Drive.
    /// </summary>
    public void OpenDriveOfferPanel()
    {
        SlideDriveOffer(false);
        DriveOfferPanel.SetActive(true);
    }

    /// <summary>
    /// The rate offer's buttons: rating stops further offers.
    /// </summary>
    public void RateGame(bool rate)
    {
        // The OR means a later refusal never clears ratedGame once it has been set.
        GameController.Instance.ratedGame |= rate;
        GameController.Instance.showingRateOffer = false;
        SlideRateOffer(false);
    }

    public void DrivePanelSetActive(bool active) { DrivePanel.SetActive(active); }

    public void DrivingHandsSetActive(bool active) { DrivingHands.SetActive(active); }

    public void ShowHidePanel(Buildings building, bool show)
    {
        // Any Buildings value that has no case here is ignored.
        switch (building)
        {
            case Buildings.Garage: GaragePanel.SetActive(show); break;
            case Buildings.Paint: PaintPanel.SetActive(show); break;
            case Buildings.Dyno: DynoPanel.SetActive(show); break;
            case Buildings.Aero: AeroPanel.SetActive(show); break;
            case Buildings.Office: OfficePanel.SetActive(show); break;
            case Buildings.Shop: ShopPanel.SetActive(show); break;
        }
    }

    /// <summary>
    /// Once the camera is at a building, its first panel slides out.
    /// </summary>
    public void SlideOutUIForBuilding(Buildings building)
    {
        AnimationController ac = AnimationController.Instance;
        // It only acts when the building's panels are hidden, because the calls below toggle and
        // would otherwise close an open panel.
        if (!ac.ArePanelsHidden(building))
            return;
        switch (building)
        {
            case Buildings.Garage: ac.ToggleCarUpgradesPanel(); break;
            case Buildings.Paint: ac.TogglePaintGarageUpgradesPanel(); break;
            case Buildings.Dyno: ac.ToggleDynoGarageUpgradesPanel(); break;
            case Buildings.Aero: ac.ToggleAeroUpgradesPanel(); break;
            case Buildings.Office: ac.ToggleOfficeUpgradesPanel(); break;
            case Buildings.Shop: ac.ToggleShopPanel(); break;
        }
    }

    /// <summary>
    /// With start, opens the time-away panel, whose buttons call GameController.GetStartAdReward
    /// and CancelAdReward. Otherwise the points are credited at once.
    /// </summary>
    public void ShowEarnedPoints(double rp, double money, bool ad, bool start)
    {
        LanguageController lc = LanguageController.Instance;
        // Nothing is credited on this path; the panel only shows the amounts.
        if (start)
        {
            EarnedPointsText.text = string.Format("{0} {1} RP, {2} {3}", lc.INGAME_YOU_EARNED_WHILE_GONE, rp.ToGoodString(true), money.ToGoodString(true), lc.INGAME_MONEY);
            EarnedPointsPanel.SetActive(true);
            return;
        }
        // Outside the start path the points are credited right away, and ad only chooses which
        // message is shown.
        MoneyController.Instance.researchPoints += rp;
        MoneyController.Instance.money += money;
        EarnedPointsText.text = ad ? string.Format(lc.INGAME_AD_REWARD, rp.ToGoodString(true)) : lc.INGAME_HERES_YOUR_REWARD;
        FlashResearchPointsText();
    }

    /// <summary>
    /// Credits the time-away reward, more after a video or ticket, and closes its panels.
    /// </summary>
    public void ShowEarnedPointsFromStartAd(bool ad)
    {
        GameController gc = GameController.Instance;
        // For example, 1000 RP away-time earnings become 2000 RP after a video with the default
        // multiplier of 2, or stay 1000 RP without one.
        double multiplier = ad ? startAdMultiplier : 1;
        MoneyController.Instance.researchPoints += gc.StartRPReward * multiplier;
        MoneyController.Instance.money += gc.StartMoneyReward * multiplier;
        gc.AdFromStart = false;
        EarnedPointsPanel.SetActive(false);
        LoadingAdPanel.SetActive(false);
        FlashResearchPointsText();
    }

    /// <summary>
    /// The daily reward panel's button.
    /// </summary>
    public void GetEveryDayReward()
    {
        GameController gc = GameController.Instance;
        MoneyController.Instance.researchPoints += gc.everyDayBonusReward;
        // Only the daily reward is also added to the lifetime RP statistic here.
        StatsController.Instance.Stats.totalRPEarned += gc.everyDayBonusReward;
        gc.everyDayBonus.SetActive(false);
        FlashResearchPointsText();
    }

    public void SetLoadingAdPanelActive(bool active) { LoadingAdPanel.SetActive(active); }

    public void ShowNoAdPanel()
    {
        LoadingAdPanel.SetActive(false);
        NoAdPanel.SetActive(true);
    }

    /// <summary>
    /// Labels that add the points when they land.
    /// </summary>
    public void ShowPlusTexts(double rp, double money)
    {
        // Integer division places the labels at the screen centre, for example 540 for a width of
        // 1081.
        Vector2 position = new Vector2(Screen.width / 2, Screen.height / 2);
        // Zero or negative amounts show no label; the boolean marks the research-point label.
        if (rp > 0)
            uiPool.GetObject(position, rp, true);
        if (money > 0)
            uiPool.GetObject(position, money, false);
    }

    public void FlashProgressBarFill() { ProgressBarFillAnimator.SetTrigger("Flash"); }

    public void FlashResearchPointsText() { ResearchPointsTextAnimator.SetTrigger("Flash"); }

    /// <summary>
    /// The drive costs more than the team has: the cost flashes and the money offers open.
    /// </summary>
    public void FlashCostAndOpenPanel()
    {
        DriveCostTextAnimator.SetTrigger("Flash");
        MoneyOfferPanel.SetActive(true);
    }

    public void FillPeopleCosts()
    {
        Person[] people = StateController.Instance.AllPeople;
        // PeopleTexts must be at least as long as AllPeople (36 entries), or indexing throws; text
        // i belongs to person i.
        for (int i = 0; i < people.Length; i++)
        {
            Person p = people[i];
            PeopleTexts[i].text = string.Format("{0} x{1}  {2} {3}", LanguageController.Instance.GetPartString(p.PartToUpgrade), p.BonusToGet, LanguageController.Instance.INGAME_COST, p.CurrentCost.ToGoodString(true));
            PeopleTexts[i].gameObject.SetActive(p.IsVisible);
        }
    }

    public void FillPaintCosts()
    {
        // Text i shows job i + 1, so the factory paint, job 0, has no cost text.
        for (int i = 0; i < PaintTexts.Length; i++)
            PaintTexts[i].text = string.Format("{0} {1}", LanguageController.Instance.INGAME_COST, StateController.Instance.PaintJobCost(i + 1).ToGoodString(true));
    }

    public void UpdateParts()
    {
        Part[] parts = StateController.Instance.AllCarParts;
        // PartTexts must hold at least 19 entries, in the same order as AllCarParts.
        for (int i = 0; i < parts.Length; i++)
        {
            Part p = parts[i];
            PartTexts[i].text = string.Format("{0} {1}  {2} {3} RP  {4}", LanguageController.Instance.GetPartString(p.Type),
                string.Format(LanguageController.Instance.UPGRADEPANELS_LVL, p.Level), LanguageController.Instance.INGAME_COST, p.CurrentCost.ToGoodString(true),
                string.Format(LanguageController.Instance.UPGRADEPANELS_NEXT_BONUS_PER_SEC, p.SingleRPPS.ToGoodString(true)));
            PartTexts[i].gameObject.SetActive(p.IsVisible);
        }
    }

    public void UpdatePartBuildingSponsor()
    {
        UpdateParts();
        StateController sc = StateController.Instance;
        // This order must match BuildingTexts; there are five buildings and no Shop text. The
        // suffix shows whether the price is in RP or in money.
        Building[] buildings = { sc.Garage, sc.PaintGarage, sc.Dyno, sc.WindTunnel, sc.Office };
        for (int i = 0; i < buildings.Length; i++)
        {
            Building b = buildings[i];
            BuildingTexts[i].text = string.Format("{0} {1}  {2} {3} {4}", LanguageController.Instance.GetBuildingString(b.Type),
                string.Format(LanguageController.Instance.UPGRADEPANELS_LVL, b.Level), LanguageController.Instance.INGAME_COST, b.CurrentCost.ToGoodString(true), b.CostInRP ? "RP" : "$");
        }
        for (int i = 0; i < sc.AllSponsors.Length; i++)
        {
            Sponsor s = sc.AllSponsors[i];
            SponsorTexts[i].text = string.Format("{0} {1}  {2} {3} RP  {4}", s.Name, string.Format(LanguageController.Instance.UPGRADEPANELS_LVL, s.Level),
                LanguageController.Instance.INGAME_COST, s.CurrentCost.ToGoodString(true), string.Format(LanguageController.Instance.UPGRADEPANELS_NEXT_BONUS_PER_SEC, s.SingleMPS.ToGoodString(true)));
            SponsorTexts[i].gameObject.SetActive(s.IsVisible);
        }
    }

    public void UpdateEverything()
    {
        UpdatePartBuildingSponsor();
        FillPeopleCosts();
        FillPaintCosts();
    }
}
