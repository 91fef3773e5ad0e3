/*
 * Runs a step-by-step tutorial on top of the quest system. Start subscribes to events raised by
 * other singletons, waits half a second, then shows the saved step if quests remain. Each handler
 * checks tutorialSaveData.currentTutorialStep and the current quest, then either moves a hand
 * pointer or calls GoToNextStep. GoToNextStep sets or increments the step and calls
 * ShowTutorialStep, which logs progress, shows the guide's texts and attaches an end action.
 * Camera moves requested while the camera is down are stored by SetActionOnCameraUp and run once
 * from OnCameraUp.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Events;

public class TutorialController : MonoBehaviour {
	/// <summary>
	/// Cached instance; the Unity null check below also treats a destroyed object as missing and
	/// searches again.
	/// </summary>
	private static TutorialController _instance;

	public static TutorialController Instance {
		get {
			if (!_instance) {
				_instance = FindObjectOfType<TutorialController>();
			}

			return _instance;
		}
	}

	public TutorialQuestsConstants tutorialData;
	public TutorialData tutorialSaveData;

	public GameObject ClickHand;
	public GameObject ShowHand;
	public GameObject ScrollHand;
	private DateTime handShowTime;
	private bool waitingForCamera;
	private UnityAction actionWhenCameraUp;

	/// <summary>
	/// True while the quest counter is below the number of tutorial quests; with 3 quests, counter
	/// 3 turns it off. This is separate from the step reaching TutorialEnded.
	/// </summary>
	public bool IsTutorialOn {
		get { return QuestController.Instance.questSaveData.currentQuestCounter < tutorialData.quests.Length; }
	}

	/// <summary>
	/// Subscriptions come first so no event is missed, and the half-second wait lets the other
	/// controllers settle before the first step is shown.
	/// </summary>
	IEnumerator Start ()
	{
		QuestController.Instance.OnQuestSeen += OnQuestSeen;
		QuestController.Instance.OnQuestDone += OnQuestDone;
		QuestController.Instance.OnQuestClaimed += OnQuestClaimed;
		TouchControl.Instance.OnTouch += OnTouch;
		TouchControl.Instance.OnSwipe += OnSwipe;
		TouchControl.Instance.OnDrag += OnDrag;
		AnimationController.Instance.OnPanelSlideOut += OnPanelSlideOut;
		Part.OnPartLevelChanged += OnPartLevelChanged;
		Sponsor.OnSponsorBought += OnSponsorBought;
		Building.OnBuildingLevelChanged += OnBuildingLevelChanged;
		QuestModalPanelController.Instance.OnPanelClosed += OnQuestModalPanelClosed;
		CameraMoveController.Instance.OnCameraUp += OnCameraUp;
		CameraMoveController.Instance.OnCameraDown += OnCameraDown;
		UIController.Instance.OnDriveOfferShown += OnDriveOfferShown;
		GameController.Instance.OnDriveEnded += OnDriveEnded;

		yield return new WaitForSeconds(.5f);
		if (IsTutorialOn)
			ShowTutorialStep();
	}

	/// <summary>
	/// Only the exact value 20 triggers the jump; a level change that skips past 20 does not.
	/// </summary>
	private void OnBuildingLevelChanged(Buildings building) {
		if (building == Buildings.Garage)
			if (StateController.Instance.Garage.Level == 20) {
				GoToNextStep(true, NewTutorialSteps.UpgradedGarageToLevel20);
			}
	}

	/// <summary>
	/// Waits 0.3 s, then shows the scrolling hand when showVariant is true and the click hand
	/// otherwise.
	/// </summary>
	private IEnumerator ShowHandWithDelay(Transform trans, bool showVariant) {
		yield return new WaitForSeconds(.3f);
		
		if (showVariant) {
			SetHandPosition(trans.position, false, false, true);
		} else if (!showVariant) {
			SetHandPosition(trans.position);
		}
	}

	/// <summary>
	/// Delays the guide's texts, for example so a camera move can finish first.
	/// </summary>
	private IEnumerator ShowGuyAfter(float wait, UnityEngine.Events.UnityAction endAction, params string[] texts) {
		yield return new WaitForSeconds(wait);
		
		TutorialPanelController.Instance.ShowTexts(endAction, texts);
	}

	/// <summary>
	/// Reacts to the current quest being seen, by step.
	/// </summary>
	private void OnQuestSeen() {
		switch (tutorialSaveData.currentTutorialStep) {
			case NewTutorialSteps.Greetings:
				// Because custom is false, the step argument is ignored and the step advances by
				// one in enum order, so Greetings moves to the next enum value.
				GoToNextStep(false, NewTutorialSteps.TutorialEnded);
				break;
			
			case NewTutorialSteps.FollowFirstQuest:
				break;
			case NewTutorialSteps.FirstQuestCompleted:
				DisableHands();
				break;
			case NewTutorialSteps.LetsUpgradeFirstPart:
				DisableHands();
				break;
			case NewTutorialSteps.FrontTiresUpgradedToLevel1:
				DisableHands();
				break;
			
			case NewTutorialSteps.FrontTiresUpgradedToLevel10:
				break;
			case NewTutorialSteps.UpgradedGarageToLevel20:
				break;
			case NewTutorialSteps.UpgradedFirstSponsor:
				DisableHands();
				// At this step, a newly seen drive quest jumps straight to LetsDrive.
				if (IsTutorialOn) {
					if (QuestController.Instance.questSaveData.currentQuest.goalType == QuestGoalType.DriveCar)
						GoToNextStep(true, NewTutorialSteps.LetsDrive);
				}
				break;
			case NewTutorialSteps.TutorialEnded:
				
				break;
			default:
				break;
		}
	}

	private void OnQuestClaimed() {
		// Advances by one step, since custom is false.
		if (tutorialSaveData.currentTutorialStep == NewTutorialSteps.FirstQuestCompleted) {
			GoToNextStep(false, NewTutorialSteps.TutorialEnded);
		}
	}

	private void OnQuestDone () {
		// Both branches advance by one step. The second only does so when the finished quest is a
		// front-tires part quest with goal 10.
		if (tutorialSaveData.currentTutorialStep == NewTutorialSteps.FollowFirstQuest) {
			GoToNextStep(false, NewTutorialSteps.TutorialEnded);
		} else if (tutorialSaveData.currentTutorialStep == NewTutorialSteps.LetsUpgradeFirstPart) {
			if (QuestController.Instance.questSaveData.currentQuest.goalType == QuestGoalType.Part) {
				if (QuestController.Instance.questSaveData.currentQuest.part == Parts.FrontTires && QuestController.Instance.questSaveData.currentQuest.goal == 10) {
					GoToNextStep(false, NewTutorialSteps.TutorialEnded);
				}
			}
		}
	}

	private void OnTouch (GameObject g, Vector2 coordinates) {
		DisableHandsIfTutorialOn();
	}

	private void OnDrag (GameObject g, Vector3 delta) {
		DisableHandsIfTutorialOn();
	}

	private void OnSwipe (Vector3 delta) {
		DisableHandsIfTutorialOn();
	}

	/// <summary>
	/// Any touch, drag or swipe hides the hands until the tutorial step reaches TutorialEnded.
	/// </summary>
	private void DisableHandsIfTutorialOn() {
		if (tutorialSaveData.currentTutorialStep != NewTutorialSteps.TutorialEnded) {
			DisableHands();
		}
	}

	private void OnPanelSlideOut(Animator panel) {
		if (IsTutorialOn) {
			DisableHands();
			
			// While an unfinished part quest is active, the hand points at that part's button once
			// the panel has slid out. handShowTime records when the hand was requested;
			// OnScrollValueChanged compares against it.
			if (QuestController.Instance.questSaveData.currentQuest.goalType == QuestGoalType.Part && !QuestController.Instance.questSaveData.currentQuest.done) {
				if (QuestController.Instance.questSaveData.currentQuest.part == Parts.FrontTires) {
					StartCoroutine(ShowHandWithDelay(UIController.Instance.FTiresButton.transform, false));
					handShowTime = DateTime.Now;
				} else if (QuestController.Instance.questSaveData.currentQuest.part == Parts.FrontSuspension) {
					// Front suspension uses the scrolling hand on the front-tires element.
					StartCoroutine(ShowHandWithDelay(UIController.Instance.FTires.transform, true));
					handShowTime = DateTime.Now;
				}
			}
		}
		
		// Runs even when the tutorial is off, so building quests never keep a hand on screen.
		if (QuestController.Instance.questSaveData.currentQuest.goalType == QuestGoalType.Building) {
			DisableHands();
		}
	}

	private void OnPartLevelChanged (Parts part) {
		if (IsTutorialOn) {
			if (part == Parts.FrontTires) {
				// Advances at LetsUpgradeFirstPart on any front-tires level change. At
				// FrontTiresUpgradedToLevel1 it waits until the tire level reaches the quest goal;
				// for example, goal 10 advances at level 10 but not at 9. The quest must also
				// target this part.
				if (tutorialSaveData.currentTutorialStep == NewTutorialSteps.LetsUpgradeFirstPart || (tutorialSaveData.currentTutorialStep == NewTutorialSteps.FrontTiresUpgradedToLevel1 && StateController.Instance.FTires.Level >= QuestController.Instance.questSaveData.currentQuest.goal)) {
					if (QuestController.Instance.questSaveData.currentQuest.goalType == QuestGoalType.Part && QuestController.Instance.questSaveData.currentQuest.part == part) {
						DisableHands();
						GoToNextStep(false, NewTutorialSteps.TutorialEnded);
					}
				}
			}
		}
	}

	private void OnSponsorBought (int id) {
		if (tutorialSaveData.currentTutorialStep == NewTutorialSteps.UpgradedGarageToLevel20) {
			GoToNextStep(false, NewTutorialSteps.TutorialEnded);
		}
	}

	private void OnCameraUp () {
		// The flag is cleared before the action runs, so each stored action fires at most once.
		if (waitingForCamera) {
			waitingForCamera = false;
			actionWhenCameraUp();
		}
	}

	private void OnCameraDown () {
		if (IsTutorialOn) {
			if (QuestController.Instance.questSaveData.currentQuest.goalType == QuestGoalType.Sponsor) {
				// Points at the sponsors button only after the camera comes down inside the office
				// for a seen sponsor quest.
				if (ClickHandle.IsInBuilding(Buildings.Office)) {
					if (QuestController.Instance.questSaveData.currentQuest.seen) {
						SetHandPosition(AnimationController.Instance.SponsorsButtonNormal.transform.position);
					}
				}
			}
		}
	}

	private void OnDriveOfferShown () {
		if (IsTutorialOn) {
			if (tutorialSaveData.currentTutorialStep == NewTutorialSteps.LetsDrive) {
				DisableHands();
				// Unsubscribes itself, so only the first drive offer shown at LetsDrive hides the
				// hands.
				UIController.Instance.OnDriveOfferShown -= OnDriveOfferShown;
			}
		}
	}

	/// <summary>
	/// The two flags in the save data limit each message to one showing: one for the first success
	/// and one for the first failure.
	/// </summary>
	private void OnDriveEnded (bool success) {
		if (success) {
			if (!tutorialSaveData.driveSucceededOnce) {
				TutorialPanelController.Instance.ShowTexts(() => {}, LanguageController.Instance.TUTORIAL_DRIVE_ENDED_SUCCESS);
				tutorialSaveData.driveSucceededOnce = true;
			}
		} else {
			if (!tutorialSaveData.driveFailedOnce) {
				// After the failure message, the end action calls ShowPlusTexts with these
				// arguments.
				UnityAction endAction = () => {
					UIController.Instance.ShowPlusTexts(100000, 0);
				};

				TutorialPanelController.Instance.ShowTexts(endAction, LanguageController.Instance.TUTORIAL_DRIVE_ENDED_NO_SUCCESS);
				tutorialSaveData.driveFailedOnce = true;
			}
		}
	}
	
	public void OnScrollValueChanged(Vector2 position) {
		if (QuestController.Instance.questSaveData.currentQuest.goalType == QuestGoalType.Part) {
			if (QuestController.Instance.questSaveData.currentQuest.part == Parts.FrontSuspension) {
				// Scroll events within 0.5 s of handShowTime are ignored. This keeps the
				// suspension hand from being hidden right after it appears; the hand itself
				// appears 0.3 s after the request.
				if ((DateTime.Now - handShowTime).TotalSeconds > 0.5f) {
					DisableHands();
				}
			}
		}
	}

	/// <summary>
	/// Hands are hidden first, so each step starts with no pointer. The endAction variable declared
	/// in the first case is shared by the whole switch and reassigned in each case before use.
	/// </summary>
	public void ShowTutorialStep () {
		DisableHands();
		
		float delay = .1f;
		
		switch (tutorialSaveData.currentTutorialStep) {
			case NewTutorialSteps.Greetings:
				PluginsController.Instance.LogProgress("NT_1_GREETINGS");
				
				// Runs after the guide's texts finish: it shows the quest notification and points
				// the click hand at it.
				UnityAction endAction = () => {
					QuestUIController.Instance.ShowNotification(true);
					SetHandPosition(QuestUIController.Instance.questNotification.transform.position);
				};
				
				TutorialPanelController.Instance.ShowTexts(endAction, LanguageController.Instance.NEW_TUTORIAL_STEP_1_1, LanguageController.Instance.NEW_TUTORIAL_STEP_1_2);

				break;
			case NewTutorialSteps.FollowFirstQuest:
				PluginsController.Instance.LogProgress("NT_2_FOLLOW_FIRST_QUEST");
				
				endAction = () => {
					
				};
				
				TutorialPanelController.Instance.ShowTexts(endAction, LanguageController.Instance.NEW_TUTORIAL_STEP_2_1);
				
				break;

			case NewTutorialSteps.FirstQuestCompleted:
				PluginsController.Instance.LogProgress("NT_3_FIRST_QUEST_DONE");
				
				endAction = () => {
					SetHandPosition(QuestUIController.Instance.questNotification.transform.position);
				};
				
				TutorialPanelController.Instance.ShowTexts(endAction, LanguageController.Instance.NEW_TUTORIAL_STEP_3_1);
				
				break;

			case NewTutorialSteps.LetsUpgradeFirstPart:
				PluginsController.Instance.LogProgress("NT_4_LETS_UPGRADE_FT");
				
				endAction = () => {
					SetHandPosition(QuestUIController.Instance.questNotification.transform.position);
				};
				
				TutorialPanelController.Instance.ShowTexts(endAction, LanguageController.Instance.NEW_TUTORIAL_STEP_4_1);
				
				break;
			
			case NewTutorialSteps.FrontTiresUpgradedToLevel1:
				PluginsController.Instance.LogProgress("NT_5_FT_UPGRADED");
				
				endAction = () => {
					DisableHands();
					SetHandPosition(QuestUIController.Instance.questNotification.transform.position);
				};
				
				// The straight hand points at the research rate while the texts show. The end
				// action then swaps it for the click hand on the quest notification.
				SetHandPosition(UIController.Instance.ResearchPointsPerSecondText.transform.position, false, true);
				
				TutorialPanelController.Instance.ShowTexts(endAction, LanguageController.Instance.NEW_TUTORIAL_STEP_5_1, LanguageController.Instance.NEW_TUTORIAL_STEP_5_2);
				
				break;
			

			case NewTutorialSteps.FrontTiresUpgradedToLevel10:
				PluginsController.Instance.LogProgress("NT_6_FT_UPGRADED_10");

				endAction = () => {
					
				};
				
				StartCoroutine(ShowGuyAfter(2.5f, endAction, LanguageController.Instance.NEW_TUTORIAL_STEP_6_1));
				
				break;
			case NewTutorialSteps.UpgradedGarageToLevel20:
				PluginsController.Instance.LogProgress("NT_7_GARAGE_LEVEL_20");
				
				endAction = () => {
					
				};
				
				StartCoroutine(ShowGuyAfter(2f, endAction, LanguageController.Instance.NEW_TUTORIAL_STEP_7_1));
				
				break;
			
			case NewTutorialSteps.UpgradedFirstSponsor:
				PluginsController.Instance.LogProgress("NT_8_FIRST_SPONSOR");
				
				endAction = () => {
					DisableHands();
					SetHandPosition(QuestUIController.Instance.questNotification.transform.position);
				};
				
				SetHandPosition(UIController.Instance.MoneyPerSecondText.transform.position, false, true);
				
				TutorialPanelController.Instance.ShowTexts(endAction, LanguageController.Instance.NEW_TUTORIAL_STEP_8_1);
				
				break;
			
			case NewTutorialSteps.LetsDrive:
				PluginsController.Instance.LogProgress("NT_9_LETS_DRIVE");
				
				endAction = () => {
					
				};
				
				// The drive offer appears together with the text. OnDriveOfferShown hides the
				// hands when it is shown.
				GameController.Instance.ShowDriveOffer(true);
				
				TutorialPanelController.Instance.ShowTexts(endAction, LanguageController.Instance.NEW_TUTORIAL_STEP_9_1);
				
				break;
			
			case NewTutorialSteps.PrepareToRace:
				PluginsController.Instance.LogProgress("NT_10_PREPARE_TO_RACE");
				
				endAction = () => {
					// The countdown starts only after the player finishes reading.
					GameController.Instance.StartCountdown();
				};
				
				TutorialPanelController.Instance.ShowTexts(endAction, LanguageController.Instance.NEW_TUTORIAL_STEP_10_1);
				
				break;
			
			case NewTutorialSteps.UpgradeAero:
				PluginsController.Instance.LogProgress("NT_11_UPGRADE_AERO");
				
				endAction = () => {
					
				};

				// When the camera cannot move, the texts wait 0.8 s instead of 0.1 s.
				if (!CameraMoveController.Instance.canMove)
					delay = .8f;
				
				StartCoroutine(ShowGuyAfter(delay, endAction, LanguageController.Instance.NEW_TUTORIAL_STEP_AERO));
				
				break;
			
			case NewTutorialSteps.BuildDyno:
				PluginsController.Instance.LogProgress("NT_12_BUILD_DYNO");
				
				endAction = () => {
					
				};
				
				if (!CameraMoveController.Instance.canMove)
					delay = .8f;
				
				StartCoroutine(ShowGuyAfter(delay, endAction, LanguageController.Instance.NEW_TUTORIAL_STEP_DYNO));
				
				break;
			
			case NewTutorialSteps.BuildPaintGarage:
				PluginsController.Instance.LogProgress("NT_13_BUILD_PAINT");
				
				endAction = () => {
					
				};
				
				if (!CameraMoveController.Instance.canMove)
					delay = .8f;
				
				StartCoroutine(ShowGuyAfter(delay, endAction, LanguageController.Instance.NEW_TUTORIAL_STEP_PAINT));
				
				break;
			default:
				break;
		}
	}
	
	/// <summary>
	/// When the quest dialog closes, this steers the player toward the current quest's location.
	/// </summary>
	private void OnQuestModalPanelClosed () {
		if (IsTutorialOn) {
			if (tutorialSaveData.currentTutorialStep == NewTutorialSteps.FollowFirstQuest) {
				// The garage position is a world point, so SetHandPosition converts it to screen
				// space.
				if (!ClickHandle.IsInBuilding(Buildings.Garage)) {
					SetHandPosition(BuildingModelController.Instance.garages[0].transform.position, true);
				}
			}
			
			if (QuestController.Instance.questSaveData.currentQuest.seen) {
				if (QuestController.Instance.questSaveData.currentQuest.goalType == QuestGoalType.Sponsor &&
				    !ClickHandle.IsInBuilding(Buildings.Office)) {
					// If the camera is down, it first goes up and then moves to the office;
					// otherwise it moves at once.
					if (CameraMoveController.Instance.IsCameraDown) {
						SetActionOnCameraUp(CameraMoveController.Instance.SetOfficeCameraPosition);
					} else {
						CameraMoveController.Instance.SetOfficeCameraPosition();
					}
				} else if (QuestController.Instance.questSaveData.currentQuest.goalType == QuestGoalType.VisitShop) {
					if (!ClickHandle.IsInBuilding(Buildings.Shop)) {
						if (CameraMoveController.Instance.IsCameraDown) {
							SetActionOnCameraUp(CameraMoveController.Instance.SetShopCameraPosition);
						} else {
							CameraMoveController.Instance.SetShopCameraPosition();
						}
					} else {
						// Already in the shop, so the visit counts immediately.
						QuestController.Instance.ProgressQuest();
					}
				} else if (QuestController.Instance.questSaveData.currentQuest.goalType == QuestGoalType.DriveCar) {
					SetHandPosition(UIController.Instance.DriveOffer.transform.position);
				} else if (QuestController.Instance.questSaveData.currentQuest.goalType == QuestGoalType.Building &&
				           !QuestController.Instance.questSaveData.currentQuest.skippable) {
					if (QuestController.Instance.questSaveData.currentQuest.building == Buildings.Aero) {
						if (!ClickHandle.IsInBuilding(Buildings.Aero)) {
							if (CameraMoveController.Instance.IsCameraDown) {
								SetActionOnCameraUp(CameraMoveController.Instance.SetAeroCameraPosition);
							} else {
								CameraMoveController.Instance.SetAeroCameraPosition();
							}
						}

						// The jump happens whether or not the camera had to move.
						GoToNextStep(true, NewTutorialSteps.UpgradeAero);
					} else if (QuestController.Instance.questSaveData.currentQuest.building == Buildings.Dyno) {
						if (!ClickHandle.IsInBuilding(Buildings.Dyno)) {
							if (CameraMoveController.Instance.IsCameraDown) {
								SetActionOnCameraUp(CameraMoveController.Instance.SetDynoCameraPosition);
							} else {
								CameraMoveController.Instance.SetDynoCameraPosition();
							}
						}

						GoToNextStep(true, NewTutorialSteps.BuildDyno);
					} else if (QuestController.Instance.questSaveData.currentQuest.building == Buildings.Paint) {
						if (!ClickHandle.IsInBuilding(Buildings.Paint)) {
							if (CameraMoveController.Instance.IsCameraDown) {
								SetActionOnCameraUp(CameraMoveController.Instance.SetPaintCameraPosition);
							} else {
								CameraMoveController.Instance.SetPaintCameraPosition();
							}
						}

						GoToNextStep(true, NewTutorialSteps.BuildPaintGarage);
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Stores the action that OnCameraUp will run once the camera has gone up.
	/// </summary>
	private void SetActionOnCameraUp (UnityAction action) {
		waitingForCamera = true;
		CameraMoveController.Instance.GoUp();
		actionWhenCameraUp = action;
	}
	
	/// <summary>
	/// Hides all three pointers. SetHandPosition activates only one, so callers use this to clear
	/// the others.
	/// </summary>
	public void DisableHands() {
		ClickHand.SetActive(false);
		ShowHand.SetActive(false);
		ScrollHand.SetActive(false);
	}

	/// <summary>
	/// With custom true, the step becomes customStep. Otherwise the step increments by one, so the
	/// enum order defines the default sequence. Reaching TutorialEnded shows nothing further.
	/// </summary>
	public void GoToNextStep (bool custom = false, NewTutorialSteps customStep = NewTutorialSteps.TutorialEnded) {
		DisableHands();
		
		if (custom)
			tutorialSaveData.currentTutorialStep = customStep;
		else 
			tutorialSaveData.currentTutorialStep++;

		if (tutorialSaveData.currentTutorialStep != NewTutorialSteps.TutorialEnded) {
			ShowTutorialStep();
		}
	}
	
	/// <summary>
	/// For a world position, the point is projected through the main camera and z is set to 0.
	/// straight takes precedence over scrolling, and the click hand is the default. The position is
	/// set before SetActive, so the hand appears already in place.
	/// </summary>
	public void SetHandPosition(Vector3 position, bool worldPosition = false, bool straight = false, bool scrolling = false) {
		if (worldPosition) {
			Vector3 screenPosition = Camera.main.WorldToScreenPoint(position);
			position = new Vector3(screenPosition.x, screenPosition.y, 0f);
		}
		
		if (straight) {
			ShowHand.transform.position = position;
			ShowHand.SetActive(true);
		} else { 
			if (!scrolling) {
				ClickHand.transform.position = position;
				ClickHand.SetActive(true);
			} else {
				ScrollHand.transform.position = position;
				ScrollHand.SetActive(true);
			}
		}
	}
}
