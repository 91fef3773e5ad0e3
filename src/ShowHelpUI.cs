/*
 * Opens one localized help dialog, chosen by the helpUI value set on this component. Each case
 * passes a title and body from LanguageController to ModalPanelController.Choice, along with a
 * null third argument and two callbacks. Car part cases fill the shared HELPUI_PART template with
 * that part's Thresholds from StateController. The Year case runs only outside Race and
 * DriveToRace and marks that the year was clicked. For year 2016 with a Gearbox level above 0, its
 * last callback asks GameController to confirm a reset.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using DG.Tweening;

public class ShowHelpUI : MonoBehaviour
{
	/// <summary>
	/// This public field is serialized by Unity and can be set in the inspector. It alone decides
	/// which dialog ShowUI opens.
	/// </summary>
	public HelpUIs helpUI;

    /// <summary>
    /// The method is public and takes no parameters, so it can be bound to a UI Button's onClick.
    /// Each call opens at most one dialog.
    /// </summary>
    public void ShowUI()
    {
        // t starts empty so the Year case still has a body string if none of its year checks
        // match.
        string t = string.Empty;
        switch (helpUI)
        {
            case HelpUIs.RP:
                // Both callbacks are no-op delegates, so picking either option changes no game
                // state.
                ModalPanelController.Instance.Choice(LanguageController.Instance.INGAME_RESEARCH_POINTS, LanguageController.Instance.HELPUI_RESEARCH_POINTS, null, delegate
                {
                    return;
                }, delegate
                {
                    return;
                });
                break;
            // Money and the building cases below follow the same shape; only the title and body
            // keys change.
            case HelpUIs.Money:
                ModalPanelController.Instance.Choice(LanguageController.Instance.INGAME_MONEY, LanguageController.Instance.HELPUI_MONEY, null, delegate
                {
                    return;
                }, delegate
                {
                    return;
                });
                break;
            // Building titles come from BUILDING_UPGRADES_* keys and the bodies from HELPUI_*
            // keys.
            case HelpUIs.Garage:
                ModalPanelController.Instance.Choice(LanguageController.Instance.BUILDING_UPGRADES_GARAGE, LanguageController.Instance.HELPUI_GARAGE, null, delegate
                {
                    return;
                }, delegate
                {
                    return;
                });
                break;
            case HelpUIs.WindTunnel:
                ModalPanelController.Instance.Choice(LanguageController.Instance.BUILDING_UPGRADES_WIND_TUNNEL, LanguageController.Instance.HELPUI_WIND_TUNNEL, null, delegate
                {
                    return;
                }, delegate
                {
                    return;
                });
                break;
            case HelpUIs.Office:
                ModalPanelController.Instance.Choice(LanguageController.Instance.BUILDING_UPGRADES_OFFICE, LanguageController.Instance.HELPUI_OFFICE, null, delegate
                {
                    return;
                }, delegate
                {
                    return;
                });
                break;
            // The Drive title uses an INGAME_* key, as do the RP and Money titles.
            case HelpUIs.Drive:
                ModalPanelController.Instance.Choice(LanguageController.Instance.INGAME_DRIVE, LanguageController.Instance.HELPUI_DRIVE, null, delegate
                {
                    return;
                }, delegate
                {
                    return;
                });
                break;
            // string.Format fills HELPUI_PART with this part's Thresholds value. Every part shares
            // that one template and differs only in that value and its title key. A placeholder
            // index beyond the supplied argument throws FormatException.
            case HelpUIs.FTires:
                t = string.Format(LanguageController.Instance.HELPUI_PART, StateController.Instance.FTires.Thresholds);
                ModalPanelController.Instance.Choice(LanguageController.Instance.CAR_UPGRADE_PANEL_FTIRES, t, null, delegate
                {
                    return;
                }, delegate
                {
                    return;
                });
                break;
            case HelpUIs.FSus:
                // Enum names and StateController member names don't always match: FSus reads
                // FSuspension and RSus reads RSuspension.
                t = string.Format(LanguageController.Instance.HELPUI_PART, StateController.Instance.FSuspension.Thresholds);
                ModalPanelController.Instance.Choice(LanguageController.Instance.CAR_UPGRADE_PANEL_FSUS, t, null, delegate
                {
                    return;
                }, delegate
                {
                    return;
                });
                break;
            case HelpUIs.Steering:
                t = string.Format(LanguageController.Instance.HELPUI_PART, StateController.Instance.Steering.Thresholds);
                ModalPanelController.Instance.Choice(LanguageController.Instance.CAR_UPGRADE_PANEL_STEERING, t, null, delegate
                {
                    return;
                }, delegate
                {
                    return;
                });
                break;
            case HelpUIs.Exhaust:
                t = string.Format(LanguageController.Instance.HELPUI_PART, StateController.Instance.Exhaust.Thresholds);
                ModalPanelController.Instance.Choice(LanguageController.Instance.CAR_UPGRADE_PANEL_EXHAUST, t, null, delegate
                {
                    return;
                }, delegate
                {
                    return;
                });
                break;
            case HelpUIs.RSus:
                t = string.Format(LanguageController.Instance.HELPUI_PART, StateController.Instance.RSuspension.Thresholds);
                ModalPanelController.Instance.Choice(LanguageController.Instance.CAR_UPGRADE_PANEL_RSUS, t, null, delegate
                {
                    return;
                }, delegate
                {
                    return;
                });
                break;
            case HelpUIs.Electronics:
                t = string.Format(LanguageController.Instance.HELPUI_PART, StateController.Instance.Electronics.Thresholds);
                ModalPanelController.Instance.Choice(LanguageController.Instance.CAR_UPGRADE_PANEL_ELECTRONICS, t, null, delegate
                {
                    return;
                }, delegate
                {
                    return;
                });
                break;
            // The enum member RTies reads StateController.Instance.RTires and uses the
            // CAR_UPGRADE_PANEL_RTIRES title.
            case HelpUIs.RTies:
                t = string.Format(LanguageController.Instance.HELPUI_PART, StateController.Instance.RTires.Thresholds);
                ModalPanelController.Instance.Choice(LanguageController.Instance.CAR_UPGRADE_PANEL_RTIRES, t, null, delegate
                {
                    return;
                }, delegate
                {
                    return;
                });
                break;
            case HelpUIs.Cooling:
                t = string.Format(LanguageController.Instance.HELPUI_PART, StateController.Instance.Cooling.Thresholds);
                ModalPanelController.Instance.Choice(LanguageController.Instance.CAR_UPGRADE_PANEL_COOLING, t, null, delegate
                {
                    return;
                }, delegate
                {
                    return;
                });
                break;
            case HelpUIs.Chassis:
                // Chassis reads the StateController member Chasis.
                t = string.Format(LanguageController.Instance.HELPUI_PART, StateController.Instance.Chasis.Thresholds);
                ModalPanelController.Instance.Choice(LanguageController.Instance.CAR_UPGRADE_PANEL_CHASSIS, t, null, delegate
                {
                    return;
                }, delegate
                {
                    return;
                });
                break;
            case HelpUIs.FWing:
                t = string.Format(LanguageController.Instance.HELPUI_PART, StateController.Instance.FWing.Thresholds);
                ModalPanelController.Instance.Choice(LanguageController.Instance.CAR_UPGRADE_PANEL_FWING, t, null, delegate
                {
                    return;
                }, delegate
                {
                    return;
                });
                break;
            case HelpUIs.Fluids:
                t = string.Format(LanguageController.Instance.HELPUI_PART, StateController.Instance.Fluids.Thresholds);
                ModalPanelController.Instance.Choice(LanguageController.Instance.CAR_UPGRADE_PANEL_FLUIDS, t, null, delegate
                {
                    return;
                }, delegate
                {
                    return;
                });
                break;
            case HelpUIs.Brakes:
                t = string.Format(LanguageController.Instance.HELPUI_PART, StateController.Instance.Brakes.Thresholds);
                ModalPanelController.Instance.Choice(LanguageController.Instance.CAR_UPGRADE_PANEL_BRAKES, t, null, delegate
                {
                    return;
                }, delegate
                {
                    return;
                });
                break;
            case HelpUIs.Gearbox:
                t = string.Format(LanguageController.Instance.HELPUI_PART, StateController.Instance.Gearbox.Thresholds);
                ModalPanelController.Instance.Choice(LanguageController.Instance.CAR_UPGRADE_PANEL_GEARBOX, t, null, delegate
                {
                    return;
                }, delegate
                {
                    return;
                });
                break;
            case HelpUIs.RWing:
                // RWing, like FWing, reads its own wing member, so changing one wing's thresholds
                // does not alter the other's text.
                t = string.Format(LanguageController.Instance.HELPUI_PART, StateController.Instance.RWing.Thresholds);
                ModalPanelController.Instance.Choice(LanguageController.Instance.CAR_UPGRADE_PANEL_RWING, t, null, delegate
                {
                    return;
                }, delegate
                {
                    return;
                });
                break;
            case HelpUIs.ERS:
                t = string.Format(LanguageController.Instance.HELPUI_PART, StateController.Instance.ERS.Thresholds);
                ModalPanelController.Instance.Choice(LanguageController.Instance.CAR_UPGRADE_PANEL_ERS, t, null, delegate
                {
                    return;
                }, delegate
                {
                    return;
                });
                break;
            case HelpUIs.Aerodynamics:
                t = string.Format(LanguageController.Instance.HELPUI_PART, StateController.Instance.Aerodynamics.Thresholds);
                ModalPanelController.Instance.Choice(LanguageController.Instance.CAR_UPGRADE_PANEL_AERODYNAMICS, t, null, delegate
                {
                    return;
                }, delegate
                {
                    return;
                });
                break;
            case HelpUIs.Engine:
                t = string.Format(LanguageController.Instance.HELPUI_PART, StateController.Instance.Engine.Thresholds);
                ModalPanelController.Instance.Choice(LanguageController.Instance.CAR_UPGRADE_PANEL_ENGINE, t, null, delegate
                {
                    return;
                }, delegate
                {
                    return;
                });
                break;
            case HelpUIs.Turbo:
                t = string.Format(LanguageController.Instance.HELPUI_PART, StateController.Instance.Turbo.Thresholds);
                ModalPanelController.Instance.Choice(LanguageController.Instance.CAR_UPGRADE_PANEL_TURBO, t, null, delegate
                {
                    return;
                }, delegate
                {
                    return;
                });
                break;
            case HelpUIs.Diffuser:
                // Diffuser is the last part case. Adding a part means a new enum member plus a
                // case that pairs its Thresholds with its title key.
                t = string.Format(LanguageController.Instance.HELPUI_PART, StateController.Instance.Diffuser.Thresholds);
                ModalPanelController.Instance.Choice(LanguageController.Instance.CAR_UPGRADE_PANEL_DIFFUSER, t, null, delegate
                {
                    return;
                }, delegate
                {
                    return;
                });
                break;
            case HelpUIs.Year:
                // Only Race and DriveToRace suppress the dialog. CountdownToRace and DriveFromRace
                // still open it.
                if (GameController.Instance.gameState != GameState.Race && GameController.Instance.gameState != GameState.DriveToRace)
                {
                    // ClickedYear is set before the dialog opens, even when the year matches none
                    // of the branches below.
                    GameController.Instance.ClickedYear = true;
                    // This no-op is the default last callback, and only the 2016 branch with a
                    // gearbox level above 0 replaces it.
                    UnityAction action = delegate
                    {
                        return;
                    };
                    // In 2016 the text depends on Gearbox.Level: at 0 the NO text shows with no
                    // action, and above 0 the YES text shows with the reset action.
                    if (GameController.Instance.year == 2016 && StateController.Instance.Gearbox.Level == 0)
                    {
                        t = LanguageController.Instance.HELPUI_YEAR2016NO;
                    }
                    else if (GameController.Instance.year == 2016 && StateController.Instance.Gearbox.Level > 0)
                    {
                        t = LanguageController.Instance.HELPUI_YEAR2016YES;
                        // Only the fifth argument gets the reset; the fourth stays a no-op, so
                        // choosing that option alone calls ConfirmReset(true).
                        action = delegate
                        {
                            GameController.Instance.ConfirmReset(true);
                            return;
                        };
                    }
                    else if (GameController.Instance.year == 2017)
                    {
                        // 2017 shows its text with no action, and any other year leaves t as the
                        // empty string set at the top.
                        t = LanguageController.Instance.HELPUI_YEAR2017;
                    }
                    // The title is the year number itself, via ToString, rather than a localized
                    // key.
                    ModalPanelController.Instance.Choice(GameController.Instance.year.ToString(), t, null, delegate
                    {
                        return;
                    }, action);
                }
                break;
        }
    }
}
