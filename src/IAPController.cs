/*
 * Runs the shop side of in-app purchases. It shows prices, sizes money packs from current income,
 * and periodically slides in an offer tab whose contents ShowBuyOffer picks at random. Buy methods
 * set buying and pass a product ID to PurchaserController. Give methods grant the goods, mostly by
 * setting a Bought property whose setter changes game state and calls Bought. Bought raises
 * OnProductBought, asks AdController to hide the banner, refreshes the shop panels and clears
 * buying two seconds later. Restore re-applies the durable purchases recorded in the flags.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine;
using UnityEngine.UI;

public class IAPController : MonoBehaviour
{
	public string PaintCostString;

    /// <summary>
    /// Prices appear on the buy buttons through the SHOP_PANEL_BUY format, or with a leading dollar
    /// sign for the money packs.
    /// </summary>
    public float PaintCost;
	public float DynoCost;
	public float DynoAndPaintCost;
    public float DriveForFreeCost;
    public float EarningsBonusOfferCost;
    public float MoneyAndBonusOfferCost;
    public float UltimateBundleOfferCost;
    public float UltimateBundleOfferNEWCost = 5.99f;
    public float SmallMoneyToBuyOfferCost = 0.99f;
    public float MediumMoneyToBuyOfferCost = 1.99f;
    public float BigMoneyToBuyOfferCost = 3.99f;
    public float VeryBigMoneyToBuyOfferCost = 9.99f;
    public float ExtremeMoneyToBuyOfferCost = 29.99f;
    /// <summary>
    /// Earnings multiplier: 1 until the earnings bonus or a bundle is granted. Each grant sets it
    /// to 2 and calls MoneyController.RecalculateEverything.
    /// </summary>
    public float EarningsBonus = 1f;

	/// <summary>
	/// Seconds between recomputations of the money pack sizes.
	/// </summary>
	public float RecalculateWait;

	/// <summary>
	/// Bounds, in seconds, of the random wait before each slide offer. Both are multiplied by 3.5
	/// on the first game start until the first offer appears.
	/// </summary>
	public float SlideOfferWaitMin;
	public float SlideOfferWaitMax;

	public Text DynoAndPaintBuyText;
	public Text PaintBuyText;
	public Text DynoBuyText;
    public Text DriveForFreeText;
    public Text EarningsBonusOfferText;
    public Text MoneyAndBonusOfferText;
	public Text MoneyAndBonusOfferAmountText;
    public Text UltimateBundleOfferText;
    public Text UltimateBundleOfferTextNEW;
    public Text SmallMoneyOfferText;
    public Text MediumMoneyOfferText;
    public Text BigMoneyOfferText;
    public Text VeryBigMoneyOfferText;
    public Text ExtremeMoneyOfferText;
    public Text SmallMoneyAmmountText;
    public Text MediumMoneyAmmountText;
    public Text BigMoneyAmmountText;
    public Text VeryBigMoneyAmmountText;
    public Text ExtremeMoneyAmmountText;

	/// <summary>
	/// Number of the last offer shown, so ShowBuyOffer can avoid repeating it straight away.
	/// </summary>
	private int prevOfferNo;

    private bool _boughtPaintAndDyno;

    public bool BoughtPaintAndDyno
    {
        get { return _boughtPaintAndDyno; }
        // Setting false only stores the flag. Setting true raises the office to at least level 55
        // and reports the purchase.
        set
        {
            _boughtPaintAndDyno = value;
            if (value)
            {
                if (StateController.Instance.Office.Level < 55)
                {
                    StateController.Instance.Office.Level = 55;
                }
                Bought(ProductID.paintAndDyno);
            }
        }
    }

    private bool _boughtPaint;

    public bool BoughtPaint
    {
        get { return _boughtPaint; }
        // Granting paint meets the garage requirement, builds the paint garage to level 1 if it
        // was unbuilt, and refreshes the paint prices.
        set
        {
            _boughtPaint = value;
            if (value)
            {
				SetGarageLevel20();
                if(StateController.Instance.PaintGarage.Level == 0)
                {
                    StateController.Instance.PaintGarage.Level++;
                }
				UIController.Instance.FillPaintCosts();
                Bought(ProductID.paint);
            }
        }
    }

    private bool _boughtDyno;

	/// <summary>
	/// True when the dyno has level 1 or more and the player has two cars. Like a purchase, it
	/// hides the dyno offer.
	/// </summary>
	[HideInInspector] public bool BoughtDynoInGame;

    public bool BoughtDyno
    {
        get { return _boughtDyno; }
        set
        {
            _boughtDyno = value;
            if (value)
            {
				SetGarageLevel20();
                if(StateController.Instance.Dyno.Level == 0)
                {
                    StateController.Instance.Dyno.Level++;
                }
                Bought(ProductID.dyno);
            }
        }
    }


    private bool _boughtDriveForFree;

    public bool BoughtDriveForFree
    {
        get
        {
            return _boughtDriveForFree;
        }

        set
        {
            _boughtDriveForFree = value;
            if (value)
            {
				SetGarageLevel20();
                Bought(ProductID.drive);
            }
        }
    }

    private bool _boughtEarningsBonus;

    public bool BoughtEarningsBonus
    {
        get
        {
            return _boughtEarningsBonus;
        }

        set
        {
            _boughtEarningsBonus = value;
            // Sets the multiplier to 2 and recomputes income before the sponsor display is
            // refreshed.
            if (value)
            {
                EarningsBonus = 2;
                MoneyController.Instance.RecalculateEverything();
                UIController.Instance.UpdatePartBuildingSponsor();
                Bought(ProductID.bonus);
            }
        }
    }

	private bool _boughtMoneyEver;

    public bool BoughtMoneyEver
    {
        get
        {
            return _boughtMoneyEver;
        }

        set
        {
            _boughtMoneyEver = value;
            // Any money pack reports as smallMoney, whatever its size. Tickets and time travel
            // below do the same with their smallest product.
            if (value)
            {
                Bought(ProductID.smallMoney);
            }
        }
    } 

	private bool _boughtTicketsEver;

	public bool BoughtTicketsEver
	{
		get
		{
			return _boughtTicketsEver;
		}

		set
		{
			_boughtTicketsEver = value;
			if (value)
			{
				Bought(ProductID.smallTickets);
			}
		}
	}  

	private bool _boughtTimeTravelEver;

	public bool BoughtTimeTravelEver
	{
		get
		{
			return _boughtTimeTravelEver;
		}

		set
		{
			_boughtTimeTravelEver = value;
			if (value)
			{
				Bought(ProductID.timeTravel6h);
			}
		}
	}  
	 
	public bool BoughtAnything
	{
		get
		{
			// The combined paint-and-dyno flag is not checked here. GivePaintAndDynoGarage also
			// sets BoughtPaint and BoughtDyno, so that purchase still counts.
			return BoughtPaint || BoughtDyno || BoughtDriveForFree || BoughtEarningsBonus || BoughtMoneyEver || BoughtTicketsEver || BoughtTimeTravelEver;
		}
	}

	private bool _boughtEverythingFlag;

	public bool BoughtEverythingFlag
	{
		get
		{
			// Owning all four single products counts as everything even if the stored flag was
			// never set. The setter only stores the flag.
			if(BoughtPaint && BoughtDyno && BoughtDriveForFree && BoughtEarningsBonus)
			{
				return true;
			}
			else
			{
				return _boughtEverythingFlag;
			}
		}

		set
		{
			_boughtEverythingFlag = value;
		}
	}
    
    public GameObject PaintOffer;
    public GameObject DynoOffer;
    public GameObject DynoAndPaintOffer;
    public GameObject DriveForFreeOffer;
    public GameObject EarningsBonusOffer;
    public GameObject MoneyAndBonusOffer;
    public GameObject UltimateBundleOffer;
    public GameObject UltimateBundleOfferNEW;

	/// <summary>
	/// True from a Buy call until two seconds after Bought runs.
	/// </summary>
	public bool buying;

	/// <summary>
	/// True from when the offer tab slides in until ShowBuyOffer opens it.
	/// </summary>
	public bool ShowingBuyOffer;
	/// <summary>
	/// Until this is set, ShowBuyOffer always picks offer 1.
	/// </summary>
	public bool shownFirstOffer;

    public delegate void OnProductBoughtEvent(ProductID product);

	/// <summary>
	/// Raised by Bought with the product being granted. It is static, so listeners subscribe on the
	/// class.
	/// </summary>
	public static event OnProductBoughtEvent OnProductBought;


	private static IAPController _instance;
	public static IAPController Instance
	{
		get
		{
			if (!_instance)
			{
				_instance = FindObjectOfType<IAPController>();
			}
			return _instance;
		}
	}

	/// <summary>
	/// Money pack amounts in game money, set by CalculateMoneyToBuy.
	/// </summary>
	public double smallMoneyToBuy;
	public double mediumMoneyToBuy;
	public double bigMoneyToBuy;
	public double veryBigMoneyToBuy;
    public double extremeMoneyToBuy;


	// Use this for initialization
	void Start () 
	{
        // Building changes matter only while the dyno offer could still vanish through building
        // the dyno in game.
        BoughtDynoInGame = (StateController.Instance.Dyno.Level >= 1) && StateController.Instance.HaveTwoCars;

        if (!BoughtDyno && !BoughtDynoInGame)
        {
            Building.OnBuildingLevelChanged += OnBuildingLevelChanged;
        }

		// Pack sizes must exist before UpdateUI writes the amount texts.
		CalculateMoneyToBuy();
		DynoAndPaintBuyText.text = string.Format(LanguageController.Instance.SHOP_PANEL_BUY, DynoAndPaintCost);
		PaintBuyText.text = string.Format(LanguageController.Instance.SHOP_PANEL_BUY, PaintCost);
		DynoBuyText.text = string.Format(LanguageController.Instance.SHOP_PANEL_BUY, DynoCost);
		DriveForFreeText.text = string.Format(LanguageController.Instance.SHOP_PANEL_BUY, DriveForFreeCost);
		EarningsBonusOfferText.text = string.Format(LanguageController.Instance.SHOP_PANEL_BUY, EarningsBonusOfferCost);
		MoneyAndBonusOfferText.text = string.Format(LanguageController.Instance.SHOP_PANEL_BUY, MoneyAndBonusOfferCost);
		UltimateBundleOfferText.text = string.Format(LanguageController.Instance.SHOP_PANEL_BUY, UltimateBundleOfferCost);
        // Money packs show the raw price after a dollar sign, e.g. 0.99 becomes $0.99.
        SmallMoneyOfferText.text =  string.Format("${0}", SmallMoneyToBuyOfferCost);
        MediumMoneyOfferText.text =  string.Format("${0}", MediumMoneyToBuyOfferCost);
        BigMoneyOfferText.text =  string.Format("${0}", BigMoneyToBuyOfferCost);
        VeryBigMoneyOfferText.text =  string.Format("${0}", VeryBigMoneyToBuyOfferCost);
        ExtremeMoneyOfferText.text =  string.Format("${0}", ExtremeMoneyToBuyOfferCost);
        UpdateUI();
        StartAllCoroutines();
	}

    public void StartAllCoroutines()
    {
        // Each call starts new copies of these loops. The offer loop is not started once
        // everything counts as bought.
        StartCoroutine(RecalculateMoneyToBuy());
        if (!BoughtEverythingFlag)
        {
            StartCoroutine(WaitToSlideOffer());
        }
    }

    void OnBuildingLevelChanged(Buildings building)
    {
        // Only dyno and garage changes update the in-game dyno check here.
        if(building == Buildings.Dyno || building == Buildings.Garage)
        {
            BoughtDynoInGame = (StateController.Instance.Dyno.Level >= 1) && StateController.Instance.HaveTwoCars;
            UpdateUI();
        }
    }

	IEnumerator WaitToSlideOffer()
	{
		bool showed = false;
		while (true)
		{
			float multiplier = 1;

			// The first offer of the very first game start waits 3.5 times longer, e.g. bounds of
			// 60 and 120 seconds become 210 and 420.
			if (StatsController.Instance.Stats.noOfGameStarts == 1 && !showed)
			{
				multiplier = 3.5f;
			}

			yield return new WaitForSeconds(UnityEngine.Random.Range(SlideOfferWaitMin * multiplier, SlideOfferWaitMax * multiplier));

			// Checked after the wait, so a purchase made during it stops the loop before another
			// tab slides in.
			if (BoughtEverythingFlag)
				break;
			
			// The tab is held back, checked once per frame, while the player is driving to a race,
			// counting down, or racing.
			while (GameController.Instance.gameState == GameState.DriveToRace ||
			       GameController.Instance.gameState == GameState.CountdownToRace ||
			       GameController.Instance.gameState == GameState.Race)
			{
				yield return null;
			}

			showed = true;

			UIController.Instance.SlideBuyOffer(true);
			ShowingBuyOffer = true;
		}
	}

	System.Collections.IEnumerator RecalculateMoneyToBuy()
	{
		while (true)
		{
			yield return new WaitForSeconds(RecalculateWait);
            CalculateMoneyToBuy();
            UpdateUI();
		}
	}

    System.Collections.IEnumerator ClearBuyingAfterWait()
    {
        yield return new WaitForSeconds(2);
        buying = false;
    }

    public void ShowBuyOffer()
    {
		// Picks offer 1 to 4, since Random.Range with ints excludes the upper bound.
		int offerNo = UnityEngine.Random.Range(1, 5);
		string offerText = string.Empty;
		float offerCost = 1.99f;
        UnityAction buyAction = delegate { };

		// A repeat moves to the next number and wraps 5 to 1, e.g. previous 4 and roll 4 gives 5,
		// then 1.
		if (offerNo == prevOfferNo)
			offerNo++;
		
		if (offerNo > 4)
			offerNo = 1;
		
		if (!shownFirstOffer)
		{
			offerNo = 1;
		}
		else
		{
			// Offers for owned products are swapped. Offer 4 is re-rolled among 1 to 3, then 2
			// becomes 3 when the bonus is owned, or 3 becomes 1 when the drive is owned. Offer 1
			// is never swapped here.
			if (offerNo == 4 && BoughtPaintAndDyno)
			{
				offerNo = UnityEngine.Random.Range(1, 4);
			}
			if (offerNo == 2 && BoughtEarningsBonus)
			{
				offerNo = 3;
			}
			else if (offerNo == 3 && BoughtDriveForFree)
			{
				offerNo = 1;
			}
		}

        // Offers 1 and 2 quote the medium money pack in their text.
        if (offerNo == 1)
        {
			offerText = string.Format(LanguageController.Instance.INGAME_BUY_OFFER_1, mediumMoneyToBuy.ToGoodString());
            offerCost = UltimateBundleOfferCost;
			buyAction = delegate { BuyEverything(); };
        }
        else if (offerNo == 2)
        {	
			offerText = string.Format(LanguageController.Instance.INGAME_BUY_OFFER_2, mediumMoneyToBuy.ToGoodString());
			offerCost = MoneyAndBonusOfferCost;
			buyAction = delegate { BuyMoneyAndBonus(); };
        }
        else if (offerNo == 3)
        {
			offerText = LanguageController.Instance.INGAME_BUY_OFFER_3;	
			offerCost = DriveForFreeCost;
			buyAction = delegate { BuyDriveForFree(); };
        }
        else if (offerNo == 4)
        {	
			offerText = LanguageController.Instance.INGAME_BUY_OFFER_4;
			offerCost = DynoAndPaintCost;
			buyAction = delegate { BuyDynoAndPaint(); };
        }

		prevOfferNo = offerNo;
		// Purchases from this dialog are tagged as slide-out offers. One of the callbacks given to
		// Choice sets the cart type back to Shop.
		PluginsController.Instance.CartType = CartType.SlideOutOffer;
		ModalPanelController.Instance.Choice(LanguageController.Instance.INGAME_OFFER_FOR_YOU, offerText, null, delegate { PluginsController.Instance.CartType = CartType.Shop; }, buyAction, 0, 0, string.Format(LanguageController.Instance.SHOP_PANEL_BUY, offerCost));

		shownFirstOffer = true;
		ShowingBuyOffer = false;
		UIController.Instance.SlideBuyOffer(false);
    }

    public void CalculateMoneyToBuy()
    {
        // Income is floored at 1000 per second, and the packs are 1, 8, 24, 96 and 1024 hours of
        // income. For example, mps 500 is floored to 1000, giving 3.6e6 small and 2.88e7 medium.
        double mps = MoneyController.Instance.mps < 1000 ? 1000 : MoneyController.Instance.mps;

		double oneHourInMoney = mps * 3600;
		
		smallMoneyToBuy = oneHourInMoney;
		mediumMoneyToBuy = oneHourInMoney * 8;
		bigMoneyToBuy = oneHourInMoney * 24;
        veryBigMoneyToBuy = oneHourInMoney * 96;
        extremeMoneyToBuy = oneHourInMoney * 1024;
	}

    public void UpdateUI()
    {
        PaintOffer.SetActive(!BoughtPaint);
        DynoOffer.SetActive(!BoughtDyno && !BoughtDynoInGame);
        DynoAndPaintOffer.SetActive(!BoughtPaintAndDyno);
        DriveForFreeOffer.SetActive(!BoughtDriveForFree);
        EarningsBonusOffer.SetActive(!BoughtEarningsBonus);
        // The money-and-bonus offer hides as soon as the bonus alone is owned.
        MoneyAndBonusOffer.SetActive(!BoughtEarningsBonus);
        UltimateBundleOffer.SetActive(!BoughtEverythingFlag);
        MoneyAndBonusOfferAmountText.text = string.Format(LanguageController.Instance.SHOP_PANEL_GET_MONEY, mediumMoneyToBuy.ToGoodString());
        SmallMoneyAmmountText.text = string.Format(LanguageController.Instance.MONEY_OFFER_PANEL_AMMOUNT , smallMoneyToBuy.ToGoodString());
        MediumMoneyAmmountText.text = string.Format(LanguageController.Instance.MONEY_OFFER_PANEL_AMMOUNT , mediumMoneyToBuy.ToGoodString());
        BigMoneyAmmountText.text = string.Format(LanguageController.Instance.MONEY_OFFER_PANEL_AMMOUNT , bigMoneyToBuy.ToGoodString());
        VeryBigMoneyAmmountText.text = string.Format(LanguageController.Instance.MONEY_OFFER_PANEL_AMMOUNT , veryBigMoneyToBuy.ToGoodString());
        ExtremeMoneyAmmountText.text = string.Format(LanguageController.Instance.MONEY_OFFER_PANEL_AMMOUNT , extremeMoneyToBuy.ToGoodString());
    }

    void Bought(ProductID product)
    {
        if(OnProductBought != null)
            OnProductBought(product);

        AdController.Instance.HideBannerAd();
        UpdateUI();
        // buying stays true for two more seconds after the grant.
        StartCoroutine(ClearBuyingAfterWait());
    }

    public void BuyPaintGarage()
    {
        buying = true;
        PurchaserController.Instance.Buy(ProductID.paint);
    }

	public void GivePaintGarage()
	{
		BoughtPaint = true;
	}

	public void BuyDyno()
	{
		buying = true;
		PurchaserController.Instance.Buy(ProductID.dyno);
	}

	public void GiveDynoGarage()
	{
		BoughtDyno = true;
	}

	public void BuyDynoAndPaint()
	{
        buying = true;
		PurchaserController.Instance.Buy(ProductID.paintAndDyno);
	}

    public void GivePaintAndDynoGarage()
    {
        // Each Bought setter already calls Bought, so listeners see paint and dyno before the
        // combined product.
        GivePaintGarage();
        GiveDynoGarage();
        BoughtPaintAndDyno = true;

        // Models are swapped only for buildings sitting exactly at the levels the grant sets:
        // paint garage and dyno at 1, office at 55.
        if(StateController.Instance.PaintGarage.Level == 1)
        {
            BuildingModelController.Instance.ChangeModel(StateController.Instance.PaintGarage, true);
        }
        if(StateController.Instance.Dyno.Level == 1)
        {
            BuildingModelController.Instance.ChangeModel(StateController.Instance.Dyno, true);
        }
        if(StateController.Instance.Office.Level == 55)
        {
            BuildingModelController.Instance.ChangeModel(StateController.Instance.Office, true);
        }

        Bought(ProductID.paintAndDyno);
    }

    public void BuyDriveForFree()
    {
        buying = true;
        PurchaserController.Instance.Buy(ProductID.drive);
    }

    public void GiveDrive()
    {
        BoughtDriveForFree = true;

        // If the drive offer panel is open when the grant lands, it closes and the drive starts at
        // once.
        if (UIController.Instance.DriveOfferPanel.activeSelf)
        {
            UIController.Instance.DriveOfferPanel.SetActive(false);
            GameController.Instance.Drive();

        }
    }

    public void BuyEarningsBonus()
    {
        buying = true;
        PurchaserController.Instance.Buy(ProductID.bonus);
    }

    public void GiveBonus()
    {
        BoughtEarningsBonus = true;
    }

	public void BuyMoney(int size)
	{
        buying = true;
		// The int is cast straight to ProductID, so callers must pass the enum value of the wanted
		// product. The ticket and time-travel buys below work the same way.
		PurchaserController.Instance.Buy((ProductID)size);
	}

    public void GiveMoney(Money size)
    {
        // Starts at the small pack so a size not listed below still grants something.
        double moneyToGive = smallMoneyToBuy;

        switch (size)
        {
            case Money.small:
                moneyToGive = smallMoneyToBuy;
                break;

            case Money.medium:
                moneyToGive = mediumMoneyToBuy;
                break;

            case Money.big:
                moneyToGive = bigMoneyToBuy;
                break;

            case Money.veryBig:
                moneyToGive = veryBigMoneyToBuy;
                break;

            case Money.extreme:
                moneyToGive = extremeMoneyToBuy;
                break;
        }
        MoneyController.Instance.money += moneyToGive;
		BoughtMoneyEver = true;

        // Analytics takes a float, so huge amounts are clamped, e.g. 1e40 is reported as
        // float.MaxValue.
        float moneyAsAFloat = (moneyToGive > float.MaxValue) ? float.MaxValue : (float)moneyToGive;
        PluginsController.Instance.RegisterCurrencyEvent(GameAnalyticsSDK.GAResourceFlowType.Source, "Money", moneyAsAFloat, "purchase", "boughtMoney");
    }  

	public void BuyTickets(int size)
	{
        buying = true;
		PurchaserController.Instance.Buy((ProductID)size);
	}

	public void GiveTickets(Tickets size)
	{
		// As with money, an unlisted size falls back to the small amount.
		int ticketsToGive = TicketsController.Instance.SmallAmount;

		switch (size)
		{
			case Tickets.small:
				ticketsToGive = TicketsController.Instance.SmallAmount;
				break;

			case Tickets.medium:
				ticketsToGive = TicketsController.Instance.MediumAmount;
				break;

			case Tickets.big:
				ticketsToGive = TicketsController.Instance.BigAmount;
				break;
		}
		TicketsController.Instance.NumberOfTicketsLeft += ticketsToGive;
		BoughtTicketsEver = true;
	}  

	public void BuyTimeTravel(int size)
	{
		buying = true;
		PurchaserController.Instance.Buy((ProductID)size);
	}

	public void GiveTimeTravel(TimeTravel amount)
	{
		GameController.Instance.Travel(amount);
		BoughtTimeTravelEver = true;
	}

	public void BuyMoneyAndBonus()
	{
		buying = true;
		PurchaserController.Instance.Buy(ProductID.moneyAndBonus);
	}

	public void GiveMoneyAndBonus()
	{
		// The bonus is applied first. The medium pack still uses mediumMoneyToBuy as last
		// computed, because GiveBonus does not call CalculateMoneyToBuy.
		GiveBonus();
		GiveMoney(Money.medium);
	}

	public void BuyEverything()
    {
		buying = true;
		PurchaserController.Instance.Buy(ProductID.ultimate);
    }

	public void GiveEverything()
	{
		// Grants paint, dyno, drive, the bonus and a medium money pack, then marks everything
		// bought. That ends the slide offer loop on its next check.
		GivePaintAndDynoGarage();
		GiveDrive();
		GiveMoneyAndBonus();
        EarningsBonus = 2;
		MoneyController.Instance.RecalculateEverything();
		BoughtEverythingFlag = true;		
	}

	public void BuyEverythingNEW()
	{
		buying = true;
		PurchaserController.Instance.Buy(ProductID.ultimateNEW);
	}

	public void GiveEverythingNEW()
	{
		// Like GiveEverything, but without the drive and with a big money pack instead of a medium
		// one.
		GivePaintAndDynoGarage();
		GiveBonus();
        GiveMoney(Money.big);
		EarningsBonus = 2;
		MoneyController.Instance.RecalculateEverything();
		BoughtEverythingFlag = true;
	} 

	void SetGarageLevel20()
	{
		// Without two cars, the garage is set to level 20 outright. The model is swapped whenever
		// the garage is at exactly 20.
		if (!StateController.Instance.HaveTwoCars)
		{
			StateController.Instance.Garage.Level = 20;
		}
		if (StateController.Instance.Garage.Level == 20)
		{
			BuildingModelController.Instance.ChangeModel(StateController.Instance.Garage, true);
		}
	}

    public void Restore()
    {


        // Re-runs only the durable grants; money, tickets and time travel are not given again.
        // Setters that check the current level first, such as the office and paint garage ones, do
        // not raise it a second time.
        if (BoughtAnything)
        {

            if (BoughtPaintAndDyno)
            {
                GivePaintAndDynoGarage();
            }
            if (BoughtPaint)
            {
                GivePaintGarage();
            }
            if (BoughtDyno)
            {
                GiveDynoGarage();
            }

            if (BoughtDriveForFree)
            {
                GiveDrive();
            }

            if (BoughtEarningsBonus)
            {
                GiveBonus();
            }

        }
    }

}
