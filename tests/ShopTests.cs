/*
 * Tests ad offers, ad rewards, the banner and in-app purchases through the IAPController buttons.
 * Restart rebuilds the scene with chosen video offer waits and buy offer wait. NextOffer measures
 * the time until the video offer appears, DriveHome runs a paid drive to its end with a check on
 * every frame, and Buy sends a ProductID to its shop button. Purchases are refused unless
 * Store.AnswerPaidForTests(true) was called first. Tests read Store.Requests and
 * GameAnalytics.RecordedEvents to see what was requested and logged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppodealAds.Unity.Api;
using AppStore;
using GameAnalyticsSDK;
using UnityEngine;
using Xunit;

public class ShopTests : SceneTest
{
    static IAPController Iap { get { return IAPController.Instance; } }

    /// <summary>
    /// A new game whose scene has the given video offer waits and buy offer wait.
    /// </summary>
    static void Restart(float longWait, float shortWait, float offerWait)
    {
        // Exceptions logged so far are checked before Engine.Reset.
        Assert.Empty(Engine.Exceptions);
        Engine.Reset();
        Start(() =>
        {
            AdController ads = UnityEngine.Object.FindObjectOfType<AdController>();
            ads.longWait = longWait;
            ads.shortWait = shortWait;
            IAPController iap = UnityEngine.Object.FindObjectOfType<IAPController>();
            // min and max are set equal, so the buy offer waits exactly offerWait.
            iap.SlideOfferWaitMin = iap.SlideOfferWaitMax = offerWait;
        });
    }

    /// <summary>
    /// Seconds until the video offer slides in.
    /// </summary>
    static float NextOffer()
    {
        float start = Time.time;
        // Steps frame by frame. If the offer never shows, it returns about 60.
        while (!UIController.Instance.AdOffer.activeSelf && Time.time - start < 60)
            Engine.Step(Frame);
        return Time.time - start;
    }

    /// <summary>
    /// Drives a race paid for with money and plays until the car is home, pressing the tutorial's
    /// Next and checking each frame.
    /// </summary>
    static void DriveHome(Action eachFrame = null)
    {
        GameController gc = GameController.Instance;
        // Enough money for the drive. The loop runs until the first drive has counted and the
        // state is back to None, pressing Next on every frame.
        MoneyController.Instance.money = 1e4;
        gc.Drive();
        while (gc.noOfDrives == 0 || gc.gameState != GameState.None)
        {
            Engine.Step(Frame);
            TutorialPanelController.Instance.Next();
            eachFrame?.Invoke();
        }
    }

    /// <summary>
    /// The shop's button for the product.
    /// </summary>
    static void Buy(ProductID product)
    {
        switch (product)
        {
            case ProductID.paint: Iap.BuyPaintGarage(); break;
            case ProductID.dyno: Iap.BuyDyno(); break;
            case ProductID.paintAndDyno: Iap.BuyDynoAndPaint(); break;
            case ProductID.drive: Iap.BuyDriveForFree(); break;
            case ProductID.bonus: Iap.BuyEarningsBonus(); break;
            case ProductID.moneyAndBonus: Iap.BuyMoneyAndBonus(); break;
            case ProductID.ultimate: Iap.BuyEverything(); break;
            case ProductID.ultimateNEW: Iap.BuyEverythingNEW(); break;
            default:
                // Products without their own button are told apart by enum order: timeTravel6h and
                // above are time travel, smallTickets and above are tickets, and the rest are
                // money packs. The enum value is passed as an int.
                if (product >= ProductID.timeTravel6h)
                    Iap.BuyTimeTravel((int)product);
                else if (product >= ProductID.smallTickets)
                    Iap.BuyTickets((int)product);
                else
                    Iap.BuyMoney((int)product);
                break;
        }
    }

    [Fact]
    public void VideoOfferWaitsLongOnFirstStartHalfLaterInItLongAfterACancelShortOnALaterStart()
    {
        Restart(40, 2, 600);
        // First start: the long wait of 40 seconds.
        Assert.InRange(NextOffer(), 39.99f, 40.05f);
        Assert.NotEqual("", UIController.Instance.AdRewardText.text);
        AdController.Instance.ShowVideoAd();
        // After a video in the same run, the next offer waits half the long wait: 40 / 2 = 20.
        Assert.InRange(NextOffer(), 19.99f, 20.05f);
        float cancelled = Time.time;
        // Cancelling restarts the full 40-second wait, timed from the cancel. The offer stays
        // hidden for the whole drive.
        AdController.Instance.CancelAd();
        Assert.False(UIController.Instance.AdOffer.activeSelf);
        DriveHome(() => Assert.False(UIController.Instance.AdOffer.activeSelf));
        NextOffer();
        Assert.InRange(Time.time - cancelled, 39.99f, 40.05f);

        Engine.SendApplicationPause(true);
        // A later start waits only the short 2 seconds.
        Restart(6, 2, 600);
        Assert.InRange(NextOffer(), 1.99f, 2.05f);
    }

    [Fact]
    public void OffersComingDueDuringARaceWaitForItToEnd()
    {
        Restart(6, 2, 2);
        GameController gc = GameController.Instance;
        UIController ui = UIController.Instance;
        DriveHome(() =>
        {
            // Racing covers the states from DriveToRace through Race. The buy offer waits out
            // those states, and the video offer also waits through DriveFromRace.
            bool racing = gc.gameState >= GameState.DriveToRace && gc.gameState <= GameState.Race;
            Assert.False(racing && ui.BuyOffer.activeSelf);
            Assert.False((racing || gc.gameState == GameState.DriveFromRace) && ui.AdOffer.activeSelf);
        });
        // Both 2-second offers fell due during the drive and show once it has ended.
        Assert.True(Time.time > 20);
        Assert.True(ui.AdOffer.activeSelf);
        Assert.True(ui.BuyOffer.activeSelf);
    }

    [Theory]
    [InlineData(1)]
    [InlineData(0)]
    public void VideoWithATicketSpendsItAndWithoutOneTheAdPlaysAndTheRewardIsPaidOnce(int tickets)
    {
        Restart(1, 1, 600);
        Run(1.1f);
        MoneyController mc = MoneyController.Instance;
        double rp = mc.researchPoints;
        int watched = 0;
        AdController.Instance.OnAdWatched += () => watched++;
        // With one ticket, the ticket is spent and no ad plays, so lastTimeAdShown keeps MinValue
        // and no analytics event is logged. With none, the ad plays.
        TicketsController.Instance.NumberOfTicketsLeft = tickets;

        AdController.Instance.ShowVideoAd();

        double reward = StatsController.Instance.Stats.RPEarnedFromAds;
        // The offered reward lies between 600 and 1680 RP and is paid once.
        Assert.InRange(reward, 600, 1680);
        Assert.Equal(rp + reward, mc.researchPoints);
        Assert.Equal(reward.ToGoodString(true), UIController.Instance.AdRewardText.text);
        Assert.Equal(1, watched);
        Assert.Equal(0, TicketsController.Instance.NumberOfTicketsLeft);
        Assert.Equal(tickets == 0, AdController.Instance.lastTimeAdShown > DateTime.MinValue);
        Assert.Equal(tickets == 0, GameAnalytics.RecordedEvents.Contains("Resource:Source:RP:" + (float)reward + ":adReward:offeredAd"));
        // Time scale and music are back to normal after the video.
        Assert.Equal(1f, Time.timeScale);
        Assert.False(SoundsController.Instance.music.mute);
        // The next offer waits half the 1-second long wait, 0.5 seconds.
        Assert.InRange(NextOffer(), 0.49f, 0.55f);
    }

    [Theory]
    [InlineData(true, false)]
    [InlineData(false, true)]
    [InlineData(true, true)]
    public void VideoForTheStartRewardOrAQuestPaysOnlyThatReward(bool start, bool quest)
    {
        Restart(1, 1, 600);
        Run(1.1f);
        GameController gc = GameController.Instance;
        MoneyController mc = MoneyController.Instance;
        QuestData quests = QuestController.Instance.questSaveData;
        double rp = mc.researchPoints, questReward = quests.currentQuest.rpReward;
        QuestController.Instance.waitingForAdToEnd = quest;
        // A start reward of 1000 is paid doubled, 2000. Otherwise the quest's rpReward is paid and
        // the quest counter advances.
        gc.StartRPReward = 1000;

        if (start)
            gc.GetStartAdReward();
        else
            AdController.Instance.ShowVideoAd();

        Assert.Equal(rp + (start ? 2000 : questReward), mc.researchPoints);
        // In both cases no RP is counted as ad earnings, so the offered-ad reward isn't also paid.
        Assert.Equal(0, StatsController.Instance.Stats.RPEarnedFromAds);
        Assert.Equal(start ? 0 : 1, quests.currentQuestCounter);
        // When both flags are set, the quest is still waiting for its video.
        Assert.Equal(start && quest, QuestController.Instance.waitingForAdToEnd);
        Assert.False(gc.AdFromStart);
    }

    [Fact]
    public void VideoLoadFailingWhileAnAdShowsOpensTheNoAdPanel()
    {
        Appodeal.failLoading = true;
        // A failed load while the loading panel is up swaps it for the no-ad panel.
        UIController.Instance.SetLoadingAdPanelActive(true);
        AdController.Instance.ShowVideoAd();
        Assert.True(UIController.Instance.NoAdPanel.activeSelf);
        Assert.False(UIController.Instance.LoadingAdPanel.activeSelf);
    }

    [Fact]
    public void BannerShowsUnlessSomethingWasBoughtAndAPurchaseHidesIt()
    {
        Assert.True(Appodeal.bannerShowing);
        Store.AnswerPaidForTests(true);
        // A paid purchase hides the banner, and it stays hidden after a restart.
        Buy(ProductID.smallTickets);
        Assert.False(Appodeal.bannerShowing);

        Engine.SendApplicationPause(true);
        Restart(60, 60, 600);
        Run(1);
        Assert.False(Appodeal.bannerShowing);
    }

    [Fact]
    public void EveryPurchaseIsRefusedByTheStoreAndGrantsNothing()
    {
        ProductID[] products = (ProductID[])Enum.GetValues(typeof(ProductID));
        // With no paid answer set, every request is recorded in enum order, buying clears straight
        // away and nothing is granted. EarningsBonus 1 means no bonus.
        foreach (ProductID product in products)
        {
            Buy(product);
            Assert.False(Iap.buying);
        }
        Run(1);

        Assert.Equal(products.Select(p => p.ToString()), Store.Requests.Skip(Store.Requests.Count - products.Length));
        Assert.False(Iap.BoughtAnything || Iap.BoughtPaintAndDyno || Iap.BoughtEverythingFlag);
        StateController sc = StateController.Instance;
        Assert.Equal(0, sc.Garage.Level + sc.PaintGarage.Level + sc.Dyno.Level + sc.Office.Level + TicketsController.Instance.NumberOfTicketsLeft);
        Assert.Equal(1, Iap.EarningsBonus);
        Assert.Equal(0, MoneyController.Instance.money);
        Assert.True(Appodeal.bannerShowing);
    }

    [Theory]
    [InlineData(ProductID.paint, 20, 1, 0, 0, 1, 0, 0, false, false)]
    [InlineData(ProductID.dyno, 20, 0, 1, 0, 1, 0, 0, false, false)]
    [InlineData(ProductID.paintAndDyno, 20, 1, 1, 55, 1, 0, 0, false, false)]
    [InlineData(ProductID.drive, 20, 0, 0, 0, 1, 0, 0, true, false)]
    [InlineData(ProductID.bonus, 0, 0, 0, 0, 2, 0, 0, false, false)]
    [InlineData(ProductID.moneyAndBonus, 0, 0, 0, 0, 2, 8, 0, false, false)]
    [InlineData(ProductID.ultimate, 20, 1, 1, 55, 2, 8, 0, true, true)]
    [InlineData(ProductID.ultimateNEW, 20, 1, 1, 55, 2, 24, 0, false, true)]
    [InlineData(ProductID.smallMoney, 0, 0, 0, 0, 1, 1, 0, false, false)]
    [InlineData(ProductID.mediumMoney, 0, 0, 0, 0, 1, 8, 0, false, false)]
    [InlineData(ProductID.bigMoney, 0, 0, 0, 0, 1, 24, 0, false, false)]
    [InlineData(ProductID.veryBigMoney, 0, 0, 0, 0, 1, 96, 0, false, false)]
    [InlineData(ProductID.extremeMoney, 0, 0, 0, 0, 1, 1024, 0, false, false)]
    [InlineData(ProductID.smallTickets, 0, 0, 0, 0, 1, 0, 5, false, false)]
    [InlineData(ProductID.mediumTickets, 0, 0, 0, 0, 1, 0, 15, false, false)]
    [InlineData(ProductID.bigTickets, 0, 0, 0, 0, 1, 0, 40, false, false)]
    [InlineData(ProductID.timeTravel6h, 0, 0, 0, 0, 1, 0, 0, false, false)]
    public void EveryPurchasePaidForGrantsItsProduct(ProductID product, int garage, int paint, int dyno, int office, float bonus, int hoursOfMoney, int tickets, bool freeDrive, bool everything)
    {
        // Columns: garage, paint, dyno and office levels, earnings bonus, hours of money, tickets,
        // free drive and the everything flag.
        Store.AnswerPaidForTests(true);
        int bought = 0;
        IAPController.OnProductBought += p => bought++;

        Buy(product);
        Assert.True(Iap.buying);
        // buying is true until the grant is applied within 2.1 seconds.
        Run(2.1f);

        StateController sc = StateController.Instance;
        Assert.Equal(new[] { garage, paint, dyno, office }, new[] { sc.Garage.Level, sc.PaintGarage.Level, sc.Dyno.Level, sc.Office.Level });
        Assert.Equal(bonus, Iap.EarningsBonus);
        // mps starts at 0, and packs count at least 1000 a second, so money is hours × 1000 ×
        // 3600. For smallMoney: 1 × 3.6e6.
        Assert.Equal(hoursOfMoney * 1000 * 3600.0, MoneyController.Instance.money);
        Assert.Equal(tickets, TicketsController.Instance.NumberOfTicketsLeft);
        Assert.Equal(freeDrive, GameController.Instance.DriveCost == 0);
        Assert.Equal(everything, Iap.BoughtEverythingFlag);
        Assert.Equal(product >= ProductID.timeTravel6h, Iap.BoughtTimeTravelEver);
        Assert.True(bought > 0 && Iap.BoughtAnything);
        Assert.False(Appodeal.bannerShowing);
        Assert.False(Iap.buying);
    }

    [Fact]
    public void ResetRestoresThePurchasesKeptButNotTheMoney()
    {
        Store.AnswerPaidForTests(true);
        // After a reset the ultimate bundle's buildings come back, but its money does not.
        Buy(ProductID.ultimate);
        ConfirmReset();

        StateController sc = StateController.Instance;
        Assert.Equal(new[] { 20, 1, 1, 55 }, new[] { sc.Garage.Level, sc.PaintGarage.Level, sc.Dyno.Level, sc.Office.Level });
        Assert.Equal(0, MoneyController.Instance.money);
        Assert.Contains("Design:GAME_RESET_1", GameAnalytics.RecordedEvents);
    }

    [Fact]
    public void BuyOfferModalFirstOffersTheBundleItsOkButtonBuysAndTheOtherSetsTheCartBackToShop()
    {
        Restart(600, 600, 1);
        // With a 1-second wait, the buy offer has slid out by 3.6 seconds.
        Run(3.6f);
        Assert.True(UIController.Instance.BuyOffer.activeSelf);
        ModalPanelController modal = ModalPanelController.Instance;
        Store.AnswerPaidForTests(true);
        Iap.ShowBuyOffer();
        Assert.False(UIController.Instance.BuyOffer.activeSelf);
        Assert.True(modal.modalPanelObject.activeSelf);
        // The first offer is the ultimate bundle, and the cart is marked as the slide-out offer
        // while it is open. The purchase is logged with that cart.
        Assert.Equal(string.Format(LanguageController.Instance.SHOP_PANEL_BUY, Iap.UltimateBundleOfferCost), modal.okButtonText.text);
        Assert.Equal(CartType.SlideOutOffer, PluginsController.Instance.CartType);
        modal.ClickOK();
        Assert.True(Iap.BoughtEverythingFlag);
        Assert.Contains("Design:BOUGHT_ultimate_FROM_SlideOutOffer", GameAnalytics.RecordedEvents);

        Iap.ShowBuyOffer();
        // Other closes the box and sets the cart back to Shop.
        modal.ClickOther();
        Assert.False(modal.modalPanelObject.activeSelf);
        Assert.Equal(CartType.Shop, PluginsController.Instance.CartType);
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void BuyOfferSkipsOffersOfWhatWasBought(bool boughtBefore)
    {
        if (boughtBefore)
            Iap.BoughtPaintAndDyno = Iap.BoughtEarningsBonus = Iap.BoughtDriveForFree = true;
        List<string> offers = new List<string>();
        // OK only sends a request, so Store.Requests.Last() names each offered product.
        for (int i = 0; i < 40; i++)
        {
            Iap.ShowBuyOffer();
            ModalPanelController.Instance.ClickOK();
            offers.Add(Store.Requests.Last());
        }

        // The first offer is always ultimate. Without earlier buys, four products rotate with no
        // offer repeated twice in a row. After the earlier buys, their bundles are skipped.
        Assert.Equal("ultimate", offers[0]);
        if (boughtBefore)
        {
            Assert.DoesNotContain("moneyAndBonus", offers);
            Assert.DoesNotContain("paintAndDyno", offers);
        }
        else
        {
            Assert.Equal(4, offers.Distinct().Count());
            Assert.All(Enumerable.Range(1, 39), i => Assert.NotEqual(offers[i - 1], offers[i]));
        }
    }

    [Fact]
    public void BoughtEverythingFlagHoldsOnceTheFourAreBoughtAndStopsTheBuyOffers()
    {
        Restart(600, 600, 1);
        // The flag is derived from the four Bought flags: it is true only while all four are set,
        // and it can also be set directly.
        Iap.BoughtPaint = Iap.BoughtDyno = Iap.BoughtDriveForFree = true;
        Assert.False(Iap.BoughtEverythingFlag);
        Iap.BoughtEarningsBonus = true;
        Assert.True(Iap.BoughtEverythingFlag);
        // Once the flag holds, neither the bundle offer nor the buy offer shows.
        Assert.False(Iap.UltimateBundleOffer.activeSelf);
        Run(10);
        Assert.False(UIController.Instance.BuyOffer.activeSelf);

        Iap.BoughtEarningsBonus = false;
        Assert.False(Iap.BoughtEverythingFlag);
        Iap.BoughtEverythingFlag = true;
        Assert.True(Iap.BoughtEverythingFlag);
    }

    [Fact]
    public void ShopTextsShowPricesAndPackSizesAndFollowTheIncome()
    {
        LanguageController lc = LanguageController.Instance;
        Assert.Equal(string.Format(lc.SHOP_PANEL_BUY, 1.99f), Iap.PaintBuyText.text);
        Assert.Equal("$29.99", Iap.ExtremeMoneyOfferText.text);
        Assert.Equal(string.Format(lc.MONEY_OFFER_PANEL_AMMOUNT, 3.6e6.ToGoodString()), Iap.SmallMoneyAmmountText.text);

        // After RecalculateWait, the pack texts follow the new income: 2000 × 3600 × 1024 for the
        // extreme pack.
        MoneyController.Instance.mps = 2000;
        Run(Iap.RecalculateWait + 1);
        Assert.Equal(string.Format(lc.MONEY_OFFER_PANEL_AMMOUNT, (2000 * 3600 * 1024.0).ToGoodString()), Iap.ExtremeMoneyAmmountText.text);
    }

    [Theory]
    [InlineData(0, 1000)]
    [InlineData(999, 1000)]
    [InlineData(1001, 1001)]
    public void MoneyPacksAreOneToThousandHoursOfIncomeAtLeastAThousandASecond(double mps, double counted)
    {
        // Income below 1000 a second counts as 1000. Packs are 1, 8, 24, 96 and 1024 hours of that
        // income. For example, mps 999 gives small = 1000 × 3600 = 3.6e6.
        MoneyController.Instance.mps = mps;
        Iap.CalculateMoneyToBuy();
        Assert.Equal(new[] { 1, 8, 24, 96, 1024 }.Select(h => counted * 3600 * h),
            new[] { Iap.smallMoneyToBuy, Iap.mediumMoneyToBuy, Iap.bigMoneyToBuy, Iap.veryBigMoneyToBuy, Iap.extremeMoneyToBuy });
    }

    [Fact]
    public void TicketsTextShowsTicketsLeftAndPackSizes()
    {
        LanguageController lc = LanguageController.Instance;
        TicketsController t = TicketsController.Instance;
        Store.AnswerPaidForTests(true);
        Buy(ProductID.mediumTickets);
        // Buying the medium pack gives 15 tickets left. The size texts read 5, 15 and 40.
        Assert.Equal(string.Format(lc.TICKETS_OFFER_PANEL_REMAINING, 15), t.TicketsLeftText.text);
        Assert.Equal(new[] { "5 Tickets", "15 Tickets", "40 Tickets" }, new[] { t.SmallAmountText.text, t.MediumAmountText.text, t.BigAmountText.text });
    }

    [Fact]
    public void AnalyticsRecordsProgressCurrencyAndThePurchasesCart()
    {
        Store.AnswerPaidForTests(true);
        Run(1);
        // The offer's request is logged with the SlideOutOffer cart. The smallMoney purchase that
        // follows is logged with the Shop cart and as a money source of 3.6e6.
        Iap.ShowBuyOffer();
        ModalPanelController.Instance.ClickOK();
        Buy(ProductID.smallMoney);
        Assert.Contains("Design:BOUGHT_smallMoney_FROM_Shop", GameAnalytics.RecordedEvents);
        Assert.Contains("Resource:Source:Money:3600000:purchase:boughtMoney", GameAnalytics.RecordedEvents);
        Assert.Contains("Design:NT_1_GREETINGS", GameAnalytics.RecordedEvents);
    }
}
