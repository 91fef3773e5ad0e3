/*
 * Drives the game's UI panels through Animator bool parameters and keeps each panel's normal and
 * pressed button objects in step with it. Per-building toggle methods hand their panel, its
 * buttons and up to two sibling panels to TogglePanel, which flips the panel's "isHidden" value
 * and closes the siblings, so a toggle leaves at most one panel of a group open. ArePanelsHidden
 * and HideBuildingPanel read and close the same groups by building type, and the setters at the
 * end drive the bonus, progress, time, score and top-panel animators. Toggling is blocked while
 * CameraMoveController is playing a camera tween.
 */
using UnityEngine;

public class AnimationController : MonoBehaviour
{
	//UPGRADES FIRST PART
	public Animator CarUpgradesPanelAnimator;
	public Animator GarageUpgradesPanelAnimator;
	/// <summary>
	/// TogglePanel and HidePanel keep one object of each pair active: the pressed one while its
	/// panel is shown, the normal one while it is hidden.
	/// </summary>
	public GameObject CarUpgradesButtonNormal;
	public GameObject CarUpgradesButtonPressed;
	public GameObject GarageUpgradesButtonNormal;
	public GameObject GarageUpgradesButtonPressed;

	//UPGRADES SECOND PART
	public Animator PaintGarageUpgradesPanelAnimator;
	public GameObject PaintGarageButtonNormal;
	public GameObject PaintGarageButtonPressed;
	public Animator PaintCarPanelAnimator;
	public GameObject PaintCarButtonNormal;
	public GameObject PaintCarButtonPressed;

	//UPGRADES THIRD PART
	public Animator DynoGarageUpgradesPanelAnimator;
	/// <summary>
	/// Paired with DynoGarageUpgradesPanelAnimator as the Dyno building's panels; ArePanelsHidden
	/// treats this one as the first.
	/// </summary>
	public Animator StatsPanelAniamtor;
	public GameObject DynoButtonNormal;
	public GameObject DynoButtonPressed;
	public GameObject StatsButtonNormal;
	public GameObject StatsButtonPressed;

	//UPGRADES FOURTH PART
	public Animator AeroUpgradesPanelAnimator;
	public GameObject AeroButtonNormal;
	public GameObject AeroButtonPressed;

	//UPGRADES OFFICE PART
	public Animator OfficeUpgradesPanelAnimator;
	public Animator HireUpgradesPanelAnimator;
	public Animator SponsorUpgradesPanelAnimator;
	public GameObject OfficeButtonNormal;
	public GameObject OfficeButtonPressed;
	public GameObject HireButtonNormal;
	public GameObject HireButtonPressed;
	public GameObject SponsorsButtonNormal;
	public GameObject SponsorsButtonPressed;

	//UPGRADES SHOP PART
	public Animator ShopPanelAnimator;
	public GameObject ShopButtonNormal;
	public GameObject ShopButtonPressed;

	//Top panel
	public Animator TopPanelAnimator;

	//Bonus
	public Animator BonusTextAnimator;
	/// <summary>
	/// These two use a "Hide" parameter instead of "isHidden".
	/// </summary>
	public Animator CameraVignetteAnimator;

	//Progress
	public Animator ProgressPanelAnimator;

	//Time game play
	public Animator TimeTextAnimator;
	/// <summary>
	/// TimeContainerAnimator carries "isHidden" and TimeTextAnimator carries "timeFlow", whereas
	/// ScoreTextAnimator carries both.
	/// </summary>
	public Animator TimeContainerAnimator;

	//Score game play
	public Animator ScoreTextAnimator;

	private static AnimationController _instance;
	/// <summary>
	/// Found lazily with FindObjectOfType and cached; the search runs again whenever the cached
	/// object is null or destroyed, and yields null if the scene has none.
	/// </summary>
	public static AnimationController Instance
	{
		get
		{
			if (!_instance)
			{
				_instance = FindObjectOfType<AnimationController>();
			}
			return _instance;
		}
	}

	public delegate void OnPanelSlideOutEvent(Animator panel);
	/// <summary>
	/// Raised by TogglePanel with the toggled animator, only when that panel has just been shown;
	/// closing panels never raises it.
	/// </summary>
	public event OnPanelSlideOutEvent OnPanelSlideOut;

	/// <summary>
	/// Sibling slots are optional: a null sibling animator skips that slot, so its button arguments
	/// may be left null.
	/// </summary>
	public void TogglePanel(Animator panelToToggle, GameObject buttonNormal, GameObject buttonPressed, Animator panelToHide1 = null, GameObject buttonNormal1 = null, GameObject buttonPressed1 = null, Animator panelToHide2 = null, GameObject buttonNormal2 = null, GameObject buttonPressed2 = null)
	{
		// While a camera tween plays the call does nothing at all, so panel taps during a camera
		// move are dropped.
		if (!CameraMoveController.Instance.playingTween)
		{
			// The value is written and then read back. Example: a hidden panel (true) is set to
			// false, isHidden reads false, so buttonNormal is deactivated and buttonPressed
			// activated.
			SetBuildingIsHiddenValue(panelToToggle, !panelToToggle.GetBool("isHidden"));

			bool isHidden = panelToToggle.GetBool("isHidden");

			buttonNormal.SetActive(isHidden);
			buttonPressed.SetActive(!isHidden);

			// Siblings close after the toggle, so opening one panel shuts the others; already
			// hidden siblings are left as they are.
			if (panelToHide1 != null)
			{
				HidePanel(panelToHide1, buttonNormal1, buttonPressed1);
			}

			if (panelToHide2 != null)
			{
				HidePanel(panelToHide2, buttonNormal2, buttonPressed2);
			}

			if(OnPanelSlideOut != null && !isHidden)
			{
				OnPanelSlideOut(panelToToggle);
			}
		}
	}

	
	//UPGRADES FIRST PART
	public void ToggleCarUpgradesPanel()
	{
		TogglePanel(CarUpgradesPanelAnimator, CarUpgradesButtonNormal, CarUpgradesButtonPressed, GarageUpgradesPanelAnimator, GarageUpgradesButtonNormal, GarageUpgradesButtonPressed);
	}

	/// <summary>
	/// Opens the garage panel only when hidden and never closes it, so repeated calls are harmless;
	/// going through TogglePanel, it also closes the car upgrades panel and obeys the camera-tween
	/// block.
	/// </summary>
	public void SetGarageUpgradesPanelActive()
	{
		if (GarageUpgradesPanelAnimator.GetBool("isHidden"))
		{
			ToggleGarageUpgradesPanel();
		}
	}

	public void ToggleGarageUpgradesPanel()
	{
		TogglePanel(GarageUpgradesPanelAnimator, GarageUpgradesButtonNormal, GarageUpgradesButtonPressed, CarUpgradesPanelAnimator, CarUpgradesButtonNormal, CarUpgradesButtonPressed);
	}

	//UPGRADES SECOND PART
	public void TogglePaintGarageUpgradesPanel()
	{
		// Paint toggles do nothing unless UIController's paint panel object is active.
		if (UIController.Instance.PaintPanel.activeSelf)
		{
			TogglePanel(PaintGarageUpgradesPanelAnimator, PaintGarageButtonNormal, PaintGarageButtonPressed, PaintCarPanelAnimator, PaintCarButtonNormal, PaintCarButtonPressed);
		}
	}

	public void TogglePaintCarPanel()
	{
		if (UIController.Instance.PaintPanel.activeSelf)
		{
			// The car panel needs two cars; otherwise a modal with the sorry title, the two-cars
			// message and an OK label appears, and its empty callbacks leave all state unchanged.
			if (StateController.Instance.HaveTwoCars)
			{
				TogglePanel(PaintCarPanelAnimator, PaintCarButtonNormal, PaintCarButtonPressed, PaintGarageUpgradesPanelAnimator, PaintGarageButtonNormal, PaintGarageButtonPressed);
			}
			else
			{
				ModalPanelController.Instance.Choice(
					LanguageController.Instance.INGAME_SORRY,
					LanguageController.Instance.INGAME_NEED_TWO_CARS_PAINT,
					null,
					() => { },
					() => { },
					0,
					0,
					LanguageController.Instance.MODAL_PANEL_OK);
			}
		}
	}

	//UPGRADES THIRD PART
	public void ToggleDynoGarageUpgradesPanel()
	{
		if (UIController.Instance.DynoPanel.activeSelf)
		{
			TogglePanel(DynoGarageUpgradesPanelAnimator, DynoButtonNormal, DynoButtonPressed, StatsPanelAniamtor, StatsButtonNormal, StatsButtonPressed);
		}
	}

	public void ToggleDynoStatsPanel()
	{
		if (UIController.Instance.DynoPanel.activeSelf)
		{
			// Same two-car rule as the paint car panel, with the dyno message.
			if (StateController.Instance.HaveTwoCars)
			{
				TogglePanel(StatsPanelAniamtor, StatsButtonNormal, StatsButtonPressed, DynoGarageUpgradesPanelAnimator, DynoButtonNormal, DynoButtonPressed);
			}
			else
			{
				ModalPanelController.Instance.Choice(
					LanguageController.Instance.INGAME_SORRY,
					LanguageController.Instance.INGAME_NEED_TWO_CARS_DYNO,
					null,
					() => { },
					() => { },
					0,
					0,
					LanguageController.Instance.MODAL_PANEL_OK);
			}
		}
	}

	//UPGRADES FOURTH PART
	public void ToggleAeroUpgradesPanel()
	{
		// Aero and Shop have a single panel each, so no siblings are passed.
		TogglePanel(AeroUpgradesPanelAnimator, AeroButtonNormal, AeroButtonPressed);
	}

	//UPGRADES OFFICE PART
	public void ToggleOfficeUpgradesPanel()
	{
		// Each office toggle names the other two office panels as siblings, so the three act like
		// tabs.
		TogglePanel(OfficeUpgradesPanelAnimator, OfficeButtonNormal, OfficeButtonPressed, HireUpgradesPanelAnimator, HireButtonNormal, HireButtonPressed, SponsorUpgradesPanelAnimator, SponsorsButtonNormal, SponsorsButtonPressed);
	}

	public void ToggleHireUpgradesPanel()
	{
		TogglePanel(HireUpgradesPanelAnimator, HireButtonNormal, HireButtonPressed, OfficeUpgradesPanelAnimator, OfficeButtonNormal, OfficeButtonPressed, SponsorUpgradesPanelAnimator, SponsorsButtonNormal, SponsorsButtonPressed);
	}

	public void ToggleSponsorUpgradesPanel()
	{
		TogglePanel(SponsorUpgradesPanelAnimator, SponsorsButtonNormal, SponsorsButtonPressed, OfficeUpgradesPanelAnimator, OfficeButtonNormal, OfficeButtonPressed, HireUpgradesPanelAnimator, HireButtonNormal, HireButtonPressed);
	}

	//SHOP PART
	public void ToggleShopPanel()
	{
		TogglePanel(ShopPanelAnimator, ShopButtonNormal, ShopButtonPressed);
	}

	//SHARED PART
	public void HidePanel(Animator panel, GameObject buttonNormal, GameObject buttonPressed)
	{
		// Acts only on a shown panel, so a hidden one keeps its buttons as they are; unlike
		// TogglePanel it is not blocked by camera tweens.
		if (!panel.GetBool("isHidden"))
        {
			panel.SetBool("isHidden", true);
            buttonPressed.SetActive(false);
            buttonNormal.SetActive(true);
        }       
    }

	private void SetBuildingIsHiddenValue(Animator animator, bool isHidden)
	{
		animator.SetBool("isHidden", isHidden);
	}

	/// <summary>
	/// With all set, the result is the AND of the building's panels. Otherwise first true picks the
	/// first panel and false the second; for Office with first false, second true picks Hire and
	/// false picks Sponsor. Example: (Office, false, false, true) checks Hire, (Office, false,
	/// false, false) checks Sponsor. Aero and Shop ignore the flags.
	/// </summary>
	public bool ArePanelsHidden(Buildings building, bool all = true, bool first = true, bool second = false)
	{
		switch (building)
		{
			case Buildings.Garage:
				if (all)
				{
					return CarUpgradesPanelAnimator.GetBool("isHidden") && GarageUpgradesPanelAnimator.GetBool("isHidden");
				}
				else
				{
					if (first)
					{
						return CarUpgradesPanelAnimator.GetBool("isHidden");
					}
					else
					{
						return GarageUpgradesPanelAnimator.GetBool("isHidden");
					}
				}

			case Buildings.Paint:
				if (all)
				{
					return PaintCarPanelAnimator.GetBool("isHidden") && PaintGarageUpgradesPanelAnimator.GetBool("isHidden");
				}
				else
				{
					if (first)
					{
						return PaintCarPanelAnimator.GetBool("isHidden");
					}
					else
					{
						return PaintGarageUpgradesPanelAnimator.GetBool("isHidden");
					}
				}

			case Buildings.Dyno:
				if (all)
				{
					return StatsPanelAniamtor.GetBool("isHidden") && DynoGarageUpgradesPanelAnimator.GetBool("isHidden");
				}
				else
				{
					if (first)
					{
						return StatsPanelAniamtor.GetBool("isHidden");
					}
					else
					{
						return DynoGarageUpgradesPanelAnimator.GetBool("isHidden");
					}
				}

			case Buildings.Aero:
				return AeroUpgradesPanelAnimator.GetBool("isHidden");

			case Buildings.Office:
				if (all)
				{
					return OfficeUpgradesPanelAnimator.GetBool("isHidden") && HireUpgradesPanelAnimator.GetBool("isHidden") && SponsorUpgradesPanelAnimator.GetBool("isHidden");
				}
				else
				{
					if (first)
					{
						return OfficeUpgradesPanelAnimator.GetBool("isHidden");
					}

					if (second)
					{
						return HireUpgradesPanelAnimator.GetBool("isHidden");
					}
					else
					{
						return SponsorUpgradesPanelAnimator.GetBool("isHidden");
					}
				}

			case Buildings.Shop:
				return ShopPanelAnimator.GetBool("isHidden");
		}

		// Building types not matched above report false, meaning not hidden.
		return false;
	}

	/// <summary>
	/// Closes every panel of the building; Paint and Dyno close nothing while their UI panel object
	/// is inactive, and unlisted types return at once.
	/// </summary>
	public void HideBuildingPanel(Buildings building)
	{
		switch (building)
		{
			case Buildings.Garage:
				HidePanel(CarUpgradesPanelAnimator, CarUpgradesButtonNormal, CarUpgradesButtonPressed);
				HidePanel(GarageUpgradesPanelAnimator, GarageUpgradesButtonNormal, GarageUpgradesButtonPressed);
				break;

			case Buildings.Paint:
				if (UIController.Instance.PaintPanel.activeSelf)
				{
					HidePanel(PaintGarageUpgradesPanelAnimator, PaintGarageButtonNormal, PaintGarageButtonPressed);
					HidePanel(PaintCarPanelAnimator, PaintCarButtonNormal, PaintCarButtonPressed);
				}
				break;

			case Buildings.Dyno:
				if (UIController.Instance.DynoPanel.activeSelf)
				{
					HidePanel(DynoGarageUpgradesPanelAnimator, DynoButtonNormal, DynoButtonPressed);
					HidePanel(StatsPanelAniamtor, StatsButtonNormal, StatsButtonPressed);
				}
				break;

			case Buildings.Aero:
				HidePanel(AeroUpgradesPanelAnimator, AeroButtonNormal, AeroButtonPressed);
				break;

			case Buildings.Office:
				HidePanel(OfficeUpgradesPanelAnimator, OfficeButtonNormal, OfficeButtonPressed);
				HidePanel(HireUpgradesPanelAnimator, HireButtonNormal, HireButtonPressed);
				HidePanel(SponsorUpgradesPanelAnimator, SponsorsButtonNormal, SponsorsButtonPressed);
				break;

			case Buildings.Shop:
				HidePanel(ShopPanelAnimator, ShopButtonNormal, ShopButtonPressed);				
				break;

			default:
				return;
		}
	}

	/// <summary>
	/// The vignette always follows hide, but the bonus text is written only when showBonusText is
	/// true, so passing false leaves the text as it is. Each parameter is set only when it differs
	/// from its current value.
	/// </summary>
	public void SetBonusAnimationValue(bool hide, bool showBonusText = true)
	{
		if (CameraVignetteAnimator.GetBool("Hide") != hide)
		{
			CameraVignetteAnimator.SetBool("Hide", hide);
		}

		if (BonusTextAnimator.GetBool("Hide") != hide && showBonusText)
		{
			BonusTextAnimator.SetBool("Hide", hide);
		}
	}

	public void SetProgressPanelAnimationValue(bool hide)
	{
		if (ProgressPanelAnimator.GetBool("isHidden") != hide)
		{
			ProgressPanelAnimator.SetBool("isHidden", hide);
		}
	}

	/// <summary>
	/// hide drives the container's "isHidden" and flow the text's "timeFlow", on separate
	/// animators, each set only on change.
	/// </summary>
	public void SetTimeTextAnimationValues(bool hide, bool flow)
	{
		if (TimeContainerAnimator.GetBool("isHidden") != hide)
		{
			TimeContainerAnimator.SetBool("isHidden", hide);
		}

		if (TimeTextAnimator.GetBool("timeFlow") != flow)
		{
			TimeTextAnimator.SetBool("timeFlow", flow);
		}
	}

	/// <summary>
	/// Same as the time version, but both parameters sit on ScoreTextAnimator.
	/// </summary>
	public void SetScoreTextAnimationValues(bool hide, bool flow)
	{
		if (ScoreTextAnimator.GetBool("isHidden") != hide)
		{
			ScoreTextAnimator.SetBool("isHidden", hide);
		}

		if (ScoreTextAnimator.GetBool("timeFlow") != flow)
		{
			ScoreTextAnimator.SetBool("timeFlow", flow);
		}
	}

	/// <summary>
	/// Writes unconditionally, unlike the change-checked setters above.
	/// </summary>
	public void HideTopPanel(bool hidden)
	{
		TopPanelAnimator.SetBool("isHidden", hidden);
	}
}
