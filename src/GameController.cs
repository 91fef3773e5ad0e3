/*
 * Runs the game's timed drive (race) loop, the offers shown between drives, resets that raise an
 * earnings bonus, and offline income. Drive() charges DriveCost, starts the next offer wait and
 * lifts the camera; PrepareToRace, reached directly or through OnCameraUp, then sets gameState to
 * DriveToRace. Each gameState change runs side effects in the setter. In Race these start
 * coroutines that count time, sample car positions and replay a ghost car, while taps and Update
 * add to currentDriveScore. DriveFromRace runs EndDriving, which compares the score with DriveGoal
 * and pays DrivePrize as research points. ResetGame and OnApplicationPause rebuild the
 * controllers' state in sequence, spread over frames, and pay income earned while away.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using GameAnalyticsSDK;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// Controls the whole game.
/// </summary>
public class GameController : MonoBehaviour
{
    /// <summary>
    /// Raised by StopTimer only when the finished race time is strictly below trackRecord.
    /// </summary>
    public delegate void OnTrackRecordBeatenEvent();
    public OnTrackRecordBeatenEvent OnTrackRecordBeaten;

    /// <summary>
    /// Raised once per drive by EndDriving, after the score is compared with DriveGoal and before
    /// the score drain animation starts.
    /// </summary>
    public delegate void OnDriveEndedEvent(bool success);
    public event OnDriveEndedEvent OnDriveEnded;

    private static GameController _instance;
    /// <summary>
    /// Interval in seconds between the position samples that RecordRace takes.
    /// </summary>
    public float ghostCarStep = 0.1f;
    /// <summary>
    /// Maps race time in seconds to distance along the race path. StopTimer replaces it with
    /// recordedCarPositions after a record time. DriveGhost walks the entries in enumeration order,
    /// and RecordRace adds them in rising time order.
    /// </summary>
    public Dictionary<float, float> ghostCarPositions;
    public Dictionary<float, float> recordedCarPositions;
    public GameObject ghostCar;

    public GameObject racePath;
    public GameObject driveToRacetrackPath;
    public GameObject driveFromRacetrackPath;
    public GameObject driveToPaintPath;
    public GameObject driveFromPaintPath;
    public GameObject driveToDynoPath;
    public GameObject driveFromDynoPath;
    public GameObject raceLights;
    public Vector3 raceCameraPosition;
    public Vector3 raceCameraRotation;

    public GameObject[] rollers;

    public GameObject newRecordText;

    public GameObject Hand3D;

    /// <summary>
    /// Looked up lazily with FindObjectOfType on first use, or again once the cached object is
    /// destroyed. The result is null if the scene holds no GameController.
    /// </summary>
    public static GameController Instance
    {
        get
        {
            if (!_instance)
                _instance = FindObjectOfType<GameController>();
            return _instance;
        }
    }

    public GameObject everyDayBonus;

    public bool showEveryDayReward = false;
    public double everyDayBonusReward = 0;

    public bool showingResetBonus = false;
    public bool showingRateOffer = false;
    public int year;
    public int noOfDrives = 0;
    public int noOfSuccessfulDrives = 0;
    public int noOfDaysInARow;
    public int noOfResets = 0;
    public int noOfResetsInYear = 0;
    bool OfferingDrive = false;
    public bool ratedGame = false;

    public double resetBonus = 0;
    public double yearMultiplier = 1;
    /// <summary>
    /// The 2016 year always costs at base rate. Later years use yearMultiplier, which ResetGame
    /// derives from resetBonus when the year is reset.
    /// </summary>
    public double YearMultiplier
    {
        get
        {
            if (year == 2016)
                return 1;
            return yearMultiplier;
        }
    }
    public double StartRPReward = 0;
    public double StartMoneyReward = 0;
    public bool AdFromStart = false;

    bool _clickedYear = false;
    public bool ClickedYear { 
        get { return _clickedYear; }
        set
        {
            // && binds tighter than ||, so the hand is hidden either when true is assigned while
            // the gearbox level is 0 (and the controllers exist), or whenever year is 2017,
            // whatever value is assigned.
            if(value && StateController.Instance != null && StateController.Instance.Gearbox != null && StateController.Instance.Gearbox.Level == 0 || year == 2017)
            {
                Hand3D.SetActive(false);
            }
            _clickedYear = value;
        }
    }

    /// <summary>
    /// Picks a factor from the first part with a level above 0, checked from Engine (4) down to
    /// Chasis (1.1). With no levelled part the factor is 1, meaning no bonus.
    /// </summary>
    public float CurrentSingleResetBonus
    {
        get
        {
            float newBonus = 1;
            if (StateController.Instance.Engine.Level > 0) newBonus = 4;
            else if (StateController.Instance.Aerodynamics.Level > 0) newBonus = 3.5f;
            else if (StateController.Instance.ERS.Level > 0) newBonus = 3f;
            else if (StateController.Instance.RWing.Level > 0) newBonus = 2.5f;
            else if (StateController.Instance.Gearbox.Level > 0) newBonus = 2;
            else if (StateController.Instance.Brakes.Level > 0) newBonus = 1.6f;
            else if (StateController.Instance.Fluids.Level > 0) newBonus = 1.4f;
            else if (StateController.Instance.FWing.Level > 0) newBonus = 1.2f;
            else if (StateController.Instance.Chasis.Level > 0) newBonus = 1.1f;


            // The part of the factor above 1 is split by resets already made this year plus one.
            // For example, Engine unlocked with one earlier reset gives (4 - 1) / 2 + 1 = 2.5, and
            // with none gives 4.
            newBonus = (newBonus - 1) / (noOfResetsInYear + 1) + 1;

            return newBonus;
        }
    }

    /// <summary>
    /// Grows about 1.88 times per successful drive: 15000 for the first, about 28200 after one
    /// success, and about 53016 after two.
    /// </summary>
    public double DriveGoal
    {
        get
        {
            return 15e3 * Math.Pow(1.88f, noOfSuccessfulDrives);
        }
    }
    public double DriveCost
    {
        get
        {
            if (IAPController.Instance.BoughtDriveForFree)
                return 0;
            // Doubles per successful drive and scales with the year multiplier. For example, three
            // successes in 2016 cost 800 * 1 * 8 = 6400.
            double cost = 800 * YearMultiplier * Math.Pow(2, noOfSuccessfulDrives);

            return cost;
        }
    }
    public double TutorialDrivePrize
    {
        // Sixty times rpps plus three hundred times rppt.
        get { return MoneyController.Instance.rpps * 60 + MoneyController.Instance.rppt * 60 * 5; }
    }

    public double DrivePrize
    {
        get
        {
            // Grows about 1.82 times per successful drive and is scaled by the accumulated
            // resetBonus and the purchase earnings bonus. A resetBonus of 0 makes the prize 0.
            return 200e3 * Math.Pow(1.82f, noOfSuccessfulDrives) * Instance.resetBonus * IAPController.Instance.EarningsBonus;
        }
    }

    /// <summary>
    /// Raised during Race by Update over time and by OnTouch per tap. EndDriving clamps it to
    /// DriveGoal on success and then drains it to 0.
    /// </summary>
    public double currentDriveScore = 0.0;
    public double currentDrivePrize;
    public float minDriveOfferWait;
    public float maxDriveOfferWait;
    /// <summary>
    /// All offer waits are in seconds. The rate offer comes 3 to 6 minutes after start or reset,
    /// and each reset bonus offer 3 to 4 minutes after the previous one.
    /// </summary>
    public float minRateOfferWait = 3 * 60;
    public float maxRateOfferWait = 3 * 60 + 3 * 60;
    public float minResetBonusOfferWait = 3 * 60;
    public float maxResetBonusOfferWait = 3 * 60 + 60;
    /// <summary>
    /// Race clock in seconds, advanced every frame by Timer. RecordRace uses it as the sample key,
    /// and EndDriving sets it back to 0 at the very end.
    /// </summary>
    public float driveElapsed = 0;
    /// <summary>
    /// Best race time. StopTimer accepts a new time only if it is strictly smaller.
    /// </summary>
    public float trackRecord = 0;
    /// <summary>
    /// lastCoroutine holds the running Timer so StopTimer can stop it. driveCoroutine holds the
    /// pending WaitForDriveOffer and goes back to null when the offer is shown, which lets
    /// OnBuildingLevelChanged start another.
    /// </summary>
    Coroutine lastCoroutine, driveCoroutine;
    /// <summary>
    /// Set when the app pauses. On resume it marks the start of the offline income period.
    /// </summary>
    DateTime prevDate;
    /// <summary>
    /// On the very first game start, or once an offer has been shown, the full range is used.
    /// Otherwise the first offer of a session waits a quarter as long, so a range of 60 to 120
    /// becomes 15 to 30 seconds.
    /// </summary>
    public float DriveOfferWait
    {
        get
        {
            float wait = 1;
            if (StatsController.Instance.Stats.noOfGameStarts == 1 || showedFirstOffer)
                wait = UnityEngine.Random.Range(minDriveOfferWait, maxDriveOfferWait);
            else
                wait = UnityEngine.Random.Range(minDriveOfferWait / 4, maxDriveOfferWait / 4);
            return wait;
        }
    }

    /// <summary>
    /// driving goes true in Drive() and false at the start of EndDriving, and it keeps CheckTaps
    /// looping. tapping is set by OnTouch and cleared by CheckTaps each second.
    /// </summary>
    bool driving = false;
    bool tapping = false;
    bool showedFirstOffer = false;

    GameState _gameState;
    public GameState gameState
    {
        get { return _gameState; }
        set
        {
            // Side effects run only on a real change. The cases run before _gameState is stored,
            // so a coroutine started in a case sees the previous state on its first step.
            // RecordRace and DriveGhost loop until the new state is visible.
            if (_gameState != value)
            {
                switch (value)
                {
                    // Brings back any offer that was showing before the drive and hides the paint,
                    // dyno and return-from-race paths.
                    case GameState.None:
                        if (AdController.Instance.showingAdOffer)
                            UIController.Instance.SlideAdOffer(true);
                        if (IAPController.Instance.ShowingBuyOffer)
                            UIController.Instance.SlideBuyOffer(true);
                        if (showingRateOffer)
                            UIController.Instance.SlideRateOffer(true);
                        if (showingResetBonus)
                            UIController.Instance.SlideResetBonusOfferOut(true);
                        QuestUIController.Instance.ShowNotification(true);
                        driveToPaintPath.SetActive(false);
                        driveFromPaintPath.SetActive(false);
                        driveToDynoPath.SetActive(false);
                        driveFromDynoPath.SetActive(false);
                        driveFromRacetrackPath.SetActive(false);
                        break;
                    // Hides all offers and the top panel, switches to the drive camera and points
                    // the car at the path to the racetrack.
                    case GameState.DriveToRace:
                        UIController.Instance.DrivePanelSetActive(true);
                        UIController.Instance.SlideAdOffer(false);
                        UIController.Instance.SlideBuyOffer(false);
                        UIController.Instance.SlideRateOffer(false);
                        UIController.Instance.SlideResetBonusOfferOut(false);
                        QuestUIController.Instance.ShowNotification(false);
                        CameraMoveController.Instance.SetDriveCamera(true);
                        AnimationController.Instance.SetTimeTextAnimationValues(hide: false, flow: false);
                        AnimationController.Instance.SetProgressPanelAnimationValue(false);
                        AnimationController.Instance.HideTopPanel(true);
                        driveToRacetrackPath.SetActive(true);
                        CarMoveController.Instance.activePath = ActivePath.DriveToRacetrackPath;
                        break;
                    case GameState.CountdownToRace:
                        // The first drive ever goes through the tutorial step instead of starting
                        // the countdown lights directly.
                        if (noOfDrives == 0)
                            TutorialController.Instance.GoToNextStep(true, NewTutorialSteps.PrepareToRace);
                        else
                            StartCountdown();
                        break;
                    // Starts hint checking, position recording, ghost replay and the race clock
                    // together. All four rely on the state being Race, or on driving being true,
                    // to keep running.
                    case GameState.Race:
                        CameraMoveController.Instance.canMove = false;
                        AnimationController.Instance.SetBonusAnimationValue(hide: false, showBonusText: false);
                        AnimationController.Instance.SetTimeTextAnimationValues(hide: false, flow: true);
                        StartCoroutine(CheckTaps());
                        StartCoroutine(RecordRace());
                        StartCoroutine(DriveGhost());
                        racePath.SetActive(true);
                        CarMoveController.Instance.activePath = ActivePath.RacePath;
                        StartTimer();
                        break;
                    case GameState.DriveFromRace:
                        StartCoroutine(EndDriving());
                        break;
                    // Each paint or dyno case turns on only its own path and turns off the other
                    // three of that group. The racetrack paths are left as they are.
                    case GameState.DriveToPaint:
                        driveFromPaintPath.SetActive(false);
                        driveToDynoPath.SetActive(false);
                        driveFromDynoPath.SetActive(false);
                        driveToPaintPath.SetActive(true);
                        CarMoveController.Instance.activePath = ActivePath.DriveToPaintPath;
                        break;
                    case GameState.DriveFromPaint:
                        driveToPaintPath.SetActive(false);
                        driveToDynoPath.SetActive(false);
                        driveFromDynoPath.SetActive(false);
                        driveFromPaintPath.SetActive(true);
                        CarMoveController.Instance.activePath = ActivePath.DriveFromPaintPath;
                        break;
                    case GameState.DriveToDyno:
                        driveFromDynoPath.SetActive(false);
                        driveToPaintPath.SetActive(false);
                        driveFromPaintPath.SetActive(false);
                        driveToDynoPath.SetActive(true);
                        CarMoveController.Instance.activePath = ActivePath.DriveToDynoPath;
                        break;
                    case GameState.DriveFromDyno:
                        driveToDynoPath.SetActive(false);
                        driveToPaintPath.SetActive(false);
                        driveFromPaintPath.SetActive(false);
                        driveFromDynoPath.SetActive(true);
                        CarMoveController.Instance.activePath = ActivePath.DriveFromDynoPath;
                        break;
                }

                _gameState = value;
            }
        }
    }

    /// <summary>
    /// A fresh dictionary is built for each race. The (0, 0) entry gives ghost interpolation a
    /// start point at time 0 and distance 0.
    /// </summary>
    IEnumerator RecordRace ()
    {
        recordedCarPositions = new Dictionary<float, float>();
        recordedCarPositions.Add(0, 0);
        while (gameState == GameState.CountdownToRace)
        {
            yield return null;
        }

        while(gameState == GameState.Race)
        {
            yield return new WaitForSeconds(ghostCarStep);

            // A key can repeat if driveElapsed has not moved since the last sample. Dictionary.Add
            // would throw on a repeated key.
            if(!recordedCarPositions.ContainsKey(driveElapsed))
                recordedCarPositions.Add(driveElapsed, CarMoveController.Instance.GetRaceDistance());
        }
    }

    /// <summary>
    /// Does nothing when no earlier record has been stored. Otherwise it moves the ghost by linear
    /// interpolation between the recorded samples on each side of the current race time.
    /// </summary>
    IEnumerator DriveGhost()
    {
        if (ghostCarPositions != null && ghostCarPositions.Count > 0)
        {
            while(gameState != GameState.Race)
            {
                yield return null;
            }

            ghostCar.transform.position = CarMoveController.Instance.GetRacePosition(0);
            ghostCar.SetActive(true);

            float currDist = 0;
            yield return null;

            var prevTarget = new KeyValuePair<float, float>(0, 0);
            // target is the first sample later than the current race time, and prevTarget the one
            // before it. The loop condition keeps a later key present, so FirstOrDefault does not
            // fall back to the default pair.
            var target = ghostCarPositions.FirstOrDefault(kv => kv.Key > driveElapsed);
            // Runs until the race time passes the last recorded time or the race ends; the ghost is
            // then hidden.
            while (gameState == GameState.Race && driveElapsed < ghostCarPositions.Last().Key)
            {
                if(target.Key <= driveElapsed)
                {
                    prevTarget = target;
                    target = ghostCarPositions.FirstOrDefault(kv => kv.Key > driveElapsed);
                }
                float prevDist = currDist;
                // For example, samples (1.0 s, 10) and (1.1 s, 13) at 1.05 s give 10 + 3 * 0.5 =
                // 11.5. Keys are distinct, so the divisor is never zero.
                currDist = prevTarget.Value + (target.Value - prevTarget.Value) * ((driveElapsed - prevTarget.Key) / (target.Key - prevTarget.Key));

                // The ghost only moves forward and faces a point one unit past the next sample.
                if (currDist > prevDist)
                {
                    ghostCar.transform.position = CarMoveController.Instance.GetRacePosition(currDist);
                    ghostCar.transform.LookAt(CarMoveController.Instance.GetRacePosition(target.Value + 1));
                }
                yield return null;
            }

            ghostCar.SetActive(false);
        }
    }

    /// <summary>
    /// Plays the end-of-drive sequence over roughly nine seconds. It counts the drive, scores it,
    /// animates the score into the prize, credits research points and clears the per-drive values
    /// for the next drive.
    /// </summary>
    IEnumerator EndDriving()
    {
        driving = false;
        noOfDrives++;

        UIController.Instance.DrivingHandsSetActive(false);
        CameraMoveController.Instance.SetDriveCamera(false);
        AnimationController.Instance.SetTimeTextAnimationValues(hide: false, flow: false);
        AnimationController.Instance.SetBonusAnimationValue(hide: true, showBonusText: false);
        racePath.SetActive(false);
        driveFromRacetrackPath.SetActive(true);
        CarMoveController.Instance.activePath = ActivePath.DriveFromRacePath;

        yield return new WaitForSeconds(1f);

        float waitTime = 2;
        float currTime = 0;

        bool success = false;

        // Read before noOfSuccessfulDrives is increased, so the prize and the goal belong to the
        // drive just run.
        var prize = DrivePrize;
        // The score must strictly exceed the goal. On success the shown score is clamped to the
        // goal and the success count rises, which raises the next goal, cost and prize.
        if (currentDriveScore > DriveGoal)
        { 
            success = true;
            AnimationController.Instance.SetScoreTextAnimationValues(false, true);
            PluginsController.Instance.LogProgress("DRIVE_SUCCESSFUL");
            currentDriveScore = DriveGoal;
            noOfSuccessfulDrives++;
        }
        else
        {
            PluginsController.Instance.LogProgress("DRIVE_FAILED");
            AnimationController.Instance.SetScoreTextAnimationValues(false, false);
        }

        OnDriveEnded?.Invoke(success);

        var startScore = currentDriveScore;

        // Both values change linearly over two seconds. For example, a score of 53016 with 0.02 s
        // frames drops by about 530 per frame while the prize rises by 1% of its value.
        while (waitTime > currTime)
        {
            currentDriveScore -= Time.deltaTime / waitTime * startScore;
            if (success)
                currentDrivePrize += Time.deltaTime / waitTime * prize;
            currTime += Time.deltaTime;
            yield return null;
        }
        // Per-frame steps rarely land exactly on the end values, so they are set exactly here.
        currentDriveScore = 0;
        if (success)
            currentDrivePrize = prize;

        AnimationController.Instance.SetScoreTextAnimationValues(false, false);
        AnimationController.Instance.SetProgressPanelAnimationValue(true);
        AnimationController.Instance.HideTopPanel(false);

        yield return new WaitForSeconds(2f);

        AnimationController.Instance.SetScoreTextAnimationValues(true, false);

        yield return new WaitForSeconds(0.5f);

        UIController.Instance.FlashResearchPointsText();

        // On a failed drive the drain loop never changes currentDrivePrize, so this adds whatever
        // it already held.
        MoneyController.Instance.researchPoints += currentDrivePrize;
        StatsController.Instance.Stats.RPEarnedFromDriving += currentDrivePrize;
        
        if (success)
        {
            // The analytics call takes a float, so prizes above float range are clamped to
            // float.MaxValue rather than cast.
            var analyticsPrize = currentDrivePrize > float.MaxValue ? float.MaxValue : (float)currentDrivePrize;
            PluginsController.Instance.RegisterCurrencyEvent(GAResourceFlowType.Source, "RP", analyticsPrize, "ingame", "drive");
        }

        yield return new WaitForSeconds(2.5f);

        AnimationController.Instance.SetTimeTextAnimationValues(hide: true, flow: false);

        yield return new WaitForSeconds(1f);

        newRecordText.SetActive(false);
        currentDrivePrize = 0;
        driveElapsed = 0;
        UIController.Instance.DrivePanelSetActive(false);
    }

    /// <summary>
    /// Runs until StopTimer stops it through lastCoroutine, or until StopAllCoroutines runs on a
    /// reset.
    /// </summary>
    IEnumerator Timer()
    {
        while (true)
        {
            driveElapsed += Time.deltaTime;
            yield return null;
        }
    }

    IEnumerator WaitForDriveOffer(bool pointOneSecond = false)
    {
        // A true argument gives a 0.1 s wait. Either way the offer appears only once no drive or
        // garage trip is in progress.
        yield return new WaitForSeconds(pointOneSecond ? 0.1f : DriveOfferWait);
        while (gameState != GameState.None)
        {
            yield return null;
        }
        showedFirstOffer = true;
        UIController.Instance.SlideDriveOffer(true);
        driveCoroutine = null;
    }

    IEnumerator CheckTaps()
    {
        while (driving)
        {
            // Shows the tap hint hands when no tap arrived in the last second and the goal is not
            // yet reached.
            if(!tapping && currentDriveScore < DriveGoal)
                UIController.Instance.DrivingHandsSetActive(true);
            else
                UIController.Instance.DrivingHandsSetActive(false);
            tapping = false;
            yield return new WaitForSeconds(1f);
        }
    }

    /// <summary>
    /// Waits until the camera can move and the car has finished returning before starting the drive
    /// to the racetrack.
    /// </summary>
    IEnumerator PrepareToRace()
    {
        Debug.Log($"canMove = {CameraMoveController.Instance.canMove}");
        while (!CameraMoveController.Instance.canMove)
        {
            yield return null;
        }

        Debug.Log($"gettingBack = {CarMoveController.Instance.gettingBack}");
        while (CarMoveController.Instance.gettingBack)
        {
            yield return null;
        }
        gameState = GameState.DriveToRace;
    }

    IEnumerator OfferRateGame()
    {
        // Ends at once when the game is already rated. Otherwise it waits a random time and then
        // until 1e7 research points have been earned in total and no race, drive-to or drive-from
        // phase is running.
        if (ratedGame)
            yield return null;
        else
        {
            float wait = UnityEngine.Random.Range(minRateOfferWait, maxRateOfferWait);
            yield return new WaitForSeconds(wait);
            while (
                StatsController.Instance.Stats.totalRPEarned < 1e7 ||
                gameState == GameState.Race ||
                gameState == GameState.DriveToRace ||
                gameState == GameState.DriveFromRace
            )
            {
                yield return null;
            }

            showingRateOffer = true;
            UIController.Instance.SlideRateOffer(true);
        }
    }

    /// <summary>
    /// Polls every five seconds and starts the repeating reset bonus offer once, as soon as the
    /// front wing has a level.
    /// </summary>
    IEnumerator CheckIfPlayedEnoughForReset()
    {
        while (true)
        {
            yield return new WaitForSeconds(5);
            if (StateController.Instance.FWing.Level > 0)
            {
                StartCoroutine(ShowResetBonusOffer());
                break;
            }
        }
    }

    IEnumerator ShowResetBonusOffer()
    {
        // Repeats with no end. After each random wait it holds off during any drive phase and then
        // slides the offer out again, whether or not it is still showing.
        while (true)
        {
            yield return new WaitForSeconds(UnityEngine.Random.Range(minResetBonusOfferWait, maxResetBonusOfferWait));
            while (gameState == GameState.DriveToRace ||
                gameState == GameState.CountdownToRace ||
                gameState == GameState.Race ||
                gameState == GameState.DriveFromRace
            )
            {
                yield return null;
            }

            UIController.Instance.SlideResetBonusOfferOut(true);
            showingResetBonus = true;
        }
    }

    IEnumerator StartConfirmation(bool resetYear)
    {
        yield return new WaitForSeconds(.2f);
        string text = string.Empty;
        string OKButtonText = LanguageController.Instance.INGAME_GIVE_ME_BONS;

        // A part reset shows the bonus as a percentage, for example 2.5 as 250. A bonus under 1.01
        // uses the no-bonus text instead.
        if (!resetYear)
        {
            if (CurrentSingleResetBonus < 1.01f)
                text = LanguageController.Instance.INGAME_ARE_YOU_SURE_TO_RESET_NO_BONUS;
            else
                text = string.Format(LanguageController.Instance.INGAME_ARE_YOU_SURE_TO_RESET, CurrentSingleResetBonus * 100);
        }
        else
        {
            text = LanguageController.Instance.INGAME_ARE_YOU_SURE_TO_RESET_YEAR;
            OKButtonText = "OK";
        }
        // The reset runs from the noDelegate callback, while yesDelegate does nothing.
        UnityAction action = () => StartCoroutine(BeginResetGame(resetYear));
        ModalPanelController.Instance.Choice(LanguageController.Instance.INGAME_ARE_YOU_SURE, text,
            close: null, yesDelegate: () => { }, noDelegate: action, OKButtonText: OKButtonText);
    }

    /// <summary>
    /// Started by Start with a 10% chance when paint job 4 is applied. It waits 70 seconds, then
    /// until no modal panel is open, then two more seconds, and shows the breakdown message.
    /// </summary>
    IEnumerator BrakeOndaCar()
    {
        yield return new WaitForSeconds(70f);
        while(ModalPanelController.Instance.modalPanelObject.activeSelf == true)
        {
            yield return null;
        }

        yield return new WaitForSeconds(2f);

        ModalPanelController.Instance.Choice(
            ":(",
            LanguageController.Instance.INGAME_YOUR_ONDA_BROKE_DOWN_AGAIN,
            close: null,
            yesDelegate: () => { },
            noDelegate: () => { });
    }

    IEnumerator GiveRewardFromTickets()
    {
        yield return new WaitForSeconds(.5f);
        UIController.Instance.ShowEarnedPointsFromStartAd(true);
    }
    IEnumerator GiveRewardFromTimeTravel(int seconds)
    {
        // The camera twirl starts first, and earnings for the given seconds are added half a
        // second later.
        CameraMoveController.Instance.StartTwirl();
        yield return new WaitForSeconds(.5f);
        MoneyController.Instance.AddTimeTravelEarnings(seconds);
    }

    private void Awake()
    {
        // The camera, touch and part level events are wired here. The building level event is
        // wired in Start, after the save is loaded.
        CameraMoveController.Instance.OnCameraUp += OnCameraUp;
        TouchControl.Instance.OnTouch += OnTouch;
        Part.OnPartLevelChanged += OnPartLevelChanged;
    }

    void OnBuildingLevelChanged(Buildings building)
    {
        // Offers a drive with a random wait only when two cars are owned and no offer wait is
        // already pending.
        if (StateController.Instance.HaveTwoCars && driveCoroutine == null)
            ShowDriveOffer(false);
    }

    void OnPartLevelChanged(Parts part)
    {
        // Depends on enum order: every part from FrontTires onward, once the gearbox has a level,
        // shows the 3D hand in 2016.
        if (year == 2016 && part >= Parts.FrontTires && StateController.Instance.Gearbox.Level > 0)
        {
            Hand3D.SetActive(true);
        }
    }

    private void Start()
    {
        // Loads the save before the offer and breakdown coroutines start, because they read saved
        // levels, stats and paint job.
        SaveController.Instance.Load();
        StartCoroutine(CheckIfPlayedEnoughForReset());
        StartCoroutine(OfferRateGame());
        if(StateController.Instance.paintJobNumber == 4 && UnityEngine.Random.value < 0.1f)
        {
            StartCoroutine(BrakeOndaCar());
        }
        AdController.Instance.CheckIfBought();
        Building.OnBuildingLevelChanged += OnBuildingLevelChanged;
    }

    public void ShowDriveOffer(bool now = true)
    {
        // With the default argument the offer appears after 0.1 s. The building level handler
        // passes false for a random wait.
        OfferingDrive = true;
        driveCoroutine = StartCoroutine(WaitForDriveOffer(now));
    }

    public void StartCountdown ()
    {
        CameraMoveController.Instance.canMove = false;
        driveToRacetrackPath.SetActive(false);
        raceLights.SetActive(true);
    }

    void OnTouch(GameObject g, Vector2 coordinates)
    {
        if (gameState == GameState.Race)
        {
            // Each tap is worth the larger of a quarter of rpps and rppt. For example, rpps 100
            // and rppt 20 give 25 per tap.
            double tapScore = MoneyController.Instance.rpps / 4 > MoneyController.Instance.rppt ? MoneyController.Instance.rpps / 4 : MoneyController.Instance.rppt;


            UIController.Instance.FlashProgressBarFill();
            currentDriveScore += tapScore;
            tapping = true;
        }
    }

    void Update()
    {
        if (gameState == GameState.Race)
        {
            // Adds passive score at the rpps rate for every second of the race.
            currentDriveScore += MoneyController.Instance.rpps * Time.deltaTime;
        }
    }

    void OnCameraUp()
    {
        // The camera reaching the top also fires outside drives, so only a pending drive moves on
        // to PrepareToRace.
        if (driving)
        {
            StartCoroutine(PrepareToRace());
        }
    }
    public void StartNewDriveWait()
    {
        driveCoroutine = StartCoroutine(WaitForDriveOffer(false));
    }

    public void Drive()
    {
        // Pays and starts the next offer wait at once. If the camera is not up, OnCameraUp later
        // calls PrepareToRace because driving is already true. Otherwise PrepareToRace starts
        // here.
        if (MoneyController.Instance.money >= DriveCost)
        {
            UIController.Instance.DriveOfferPanel.SetActive(false);
            StartNewDriveWait();
            MoneyController.Instance.money -= DriveCost;
            StatsController.Instance.Stats.moneySpentOnDriving += DriveCost;

            driving = true;
            if (!CameraMoveController.Instance.IsCameraUp)
            {
                CameraMoveController.Instance.ResetPosition();
                CameraMoveController.Instance.GoUp();
            }
            else
            {
                CameraMoveController.Instance.GoToStartPosition();
                StartCoroutine(PrepareToRace());

            }
        }
        else if (MoneyController.Instance.money < DriveCost)
            UIController.Instance.FlashCostAndOpenPanel();
    }

    public void SpinRollers(float s)
    {
        int diameter = 4;
        // Turns each roller by s * deltaTime / 4 * 180 degrees about X per call. For example, s =
        // 10 at 0.02 s frames gives 0.9 degrees.
        Vector3 rotation = new Vector3(s * Time.deltaTime / diameter * 180, 0, 0);
        foreach (GameObject item in rollers)
        {
            item.transform.Rotate(rotation);
        }
    }

    private void StartTimer()
    {
        lastCoroutine = StartCoroutine(Timer());
    }

    public void StopTimer()
    {
        // On a new record the current race's samples become the ghost for later races, and the
        // record text stays shown until EndDriving hides it.
        if(driveElapsed < trackRecord)
        {
            trackRecord = driveElapsed;
            GameServicesController.Instance.ReportTimeScore();
            OnTrackRecordBeaten?.Invoke();
            newRecordText.SetActive(true);
            ghostCarPositions = recordedCarPositions;
        }
        
        if (lastCoroutine != null)
            StopCoroutine(lastCoroutine);
    }

    public void SetEveryDayReward()
    {
        // Int Random.Range excludes its upper bound, so the factor is 250 to 299, times the days
        // in a row and rpps. It never goes below 1e6. For example, day 2 with 260 and rpps 1000
        // gives 520000, which is raised to 1e6.
        noOfDaysInARow++;
        everyDayBonusReward = UnityEngine.Random.Range(250, 300) * noOfDaysInARow * MoneyController.Instance.rpps;
        if (everyDayBonusReward < 1e6)
            everyDayBonusReward = 1e6;
        everyDayBonus.SetActive(true);
    }

    public void DoEndStuff()
    {
        // Start-ad rewards are credited only when the reward came through a start ad. The save and
        // prevDate stamp follow in every case.
        if (AdFromStart)
        {
            MoneyController.Instance.researchPoints += StartRPReward;
            MoneyController.Instance.money += StartMoneyReward;
        }

        SaveController.Instance.Save(false, false);
        prevDate = DateTime.Now;
    }

    public void GetStartAdReward()
    {
        // Uses a ticket when one is left. Otherwise it shows a video ad and marks AdFromStart so
        // resume income is not paid twice.
        if (TicketsController.Instance.NumberOfTicketsLeft == 0)
        {
            AdFromStart = true;
            UIController.Instance.SetLoadingAdPanelActive(true);
            AdController.Instance.ShowVideoAd();
        }
        else
        {
            TicketsController.Instance.NumberOfTicketsLeft--;
            StartCoroutine(GiveRewardFromTickets());
        }
    }

    public void CancelAdReward()
    {
        UIController.Instance.ShowEarnedPointsFromStartAd(false);
    }

    public void Travel (TimeTravel amount)
    {
        // Starts from one hour, and each case multiplies it up. A value with no case, or HOURS_6's
        // siblings not listed, keeps 3600 seconds.
        int seconds = 60 * 60;

        switch (amount)
        {
            case TimeTravel.HOURS_6:
                seconds *= 6;
                break;
            case TimeTravel.DAYS_1:
                seconds *= 24;
                break;
            case TimeTravel.DAYS_3:
                seconds *= 24 * 3;
                break;
            case TimeTravel.DAYS_7:
                seconds *= 24 * 7;
                break;
            case TimeTravel.DAYS_14:
                seconds *= 24 * 14;
                break;
            default:
                break;
        }

        StartCoroutine(GiveRewardFromTimeTravel(seconds));
    }

    /// <summary>
    /// Clears per-run offer and drive state. showedFirstOffer is set to true so offers after a
    /// reset use the full wait range. Setting None runs the None case only if the state was
    /// different.
    /// </summary>
    void Reset()
    {
        showEveryDayReward = false;
        everyDayBonusReward = 0;

        showingResetBonus = false;
        showingRateOffer = false;

        noOfSuccessfulDrives = 0;
        noOfDaysInARow = 1;

        OfferingDrive = false;
        driveCoroutine = null;

        showedFirstOffer = true;
        gameState = GameState.None;
    }

    public void ConfirmReset(bool resetYear)
    {
        StartCoroutine(StartConfirmation(resetYear));
    }

    IEnumerator BeginResetGame(bool resetYear)
    {
        // The reset animation starts only once the camera is fully up.
        if (CameraMoveController.Instance.IsCameraDown)
        {
            CameraMoveController.Instance.GoUp();
        }

        while (!CameraMoveController.Instance.IsCameraUp)
        {
            yield return null;
        }

        if (resetYear)
        {
            CameraMoveController.Instance.SetYearCameraPosition();
            ExplosionController.Instance.StartExplosion();
            // A year reset moves play to 2017, which changes YearMultiplier, the ClickedYear hand
            // rule and OnPartLevelChanged.
            year = 2017;
        }
        else if (!resetYear && CameraMoveController.Instance.twirlComponent != null)
        {
            CameraMoveController.Instance.StartTwirl();
        }

        yield return new WaitForSeconds(0.5f);

        // Cancels every coroutine on this component, including the clock, offer waits and reset
        // offers. ResetGame restarts only the ones a new run needs.
        StopAllCoroutines();

        StartCoroutine(ResetGame(resetYear));

        PluginsController.Instance.RegisterReset();
    }

    IEnumerator ResetGame(bool resetYear)
    {
        if (!resetYear)
        {
            // The factor is read before noOfResetsInYear rises, so the first reset in a year with
            // Engine unlocked multiplies resetBonus by 4.
            resetBonus *= CurrentSingleResetBonus;
            noOfResets++;
            noOfResetsInYear++;
        }
        else
        {
            Hand3D.SetActive(false);
            // Half of the bonus above 1 carries into the new year's cost multiplier. For example,
            // resetBonus 5 gives (5 - 1) / 2 + 1 = 3. resetBonus itself is kept.
            yearMultiplier = ((resetBonus - 1) / 2) + 1;
            noOfResetsInYear = 0;
        }

        // Each controller step waits one frame. Ad and purchase coroutines are stopped before any
        // state is cleared and restarted only after money and purchases are restored.
        yield return null;
        AdController.Instance.StopAllCoroutines();
        IAPController.Instance.StopAllCoroutines();

        yield return null;
        AdController.Instance.ResetGame();

        Reset();

        yield return null;
        UIController.Instance.SlideAdOffer(false);
        UIController.Instance.SlideBuyOffer(false);
        UIController.Instance.SlideDriveOffer(false);
        UIController.Instance.SlideRateOffer(false);
        UIController.Instance.SlideResetBonusOfferOut(false);
        QuestUIController.Instance.ShowNotification(false);

        yield return null;
        StateController.Instance.Reset();

        yield return null;

        if (resetYear)
        {
            UIController.Instance.FillPeopleCosts();
            UIController.Instance.FillPaintCosts();
        }

        yield return null;
        UIController.Instance.UpdateEverything();

        yield return null;
        MoneyController.Instance.Reset();
        IAPController.Instance.Restore();
        IAPController.Instance.CalculateMoneyToBuy();

        yield return null;
        StartCoroutine(CheckIfPlayedEnoughForReset());
        StartCoroutine(OfferRateGame());

        yield return null;
        IAPController.Instance.StartAllCoroutines();
        AdController.Instance.WaitForNewAd();
        QuestController.Instance.GenerateNewQuest();

        yield return null;
        // Saving last stores the fully rebuilt state.
        SaveController.Instance.Save(false, false);
    }

    void OnApplicationPause(bool pause)
    {
        // Pausing saves and stamps the time. Resuming pays income for the time away unless an ad
        // is playing or a start-ad reward is pending.
        if (Instance != null && AdController.Instance != null && SaveController.Instance != null)
        {
            if (pause)
            {
                DoEndStuff();
            }
            else if (!AdController.Instance.showingAd && !AdFromStart)
            {
                if (
                    prevDate.Year >= 2016 &&
                    DateTime.Now > prevDate &&
                    SaveController.Instance.loadedEverything
                    )
                {
                    StartRPReward = MoneyController.Instance.CalculateIncome(prevDate, MoneyController.Instance.rpps, StateController.Instance.Office.CurrentBonus);
                    StartMoneyReward = MoneyController.Instance.CalculateIncome(prevDate, MoneyController.Instance.mps, StateController.Instance.Office.CurrentBonus);
                    // An absence of a minute or more shows the earned-points panel. Shorter ones
                    // are credited silently.
                    var showPoints = (DateTime.Now - prevDate).TotalMinutes >= 1;
                    if (showPoints)
                        UIController.Instance.ShowEarnedPoints(StartRPReward, StartMoneyReward, false, true);
                    else
                    {
                        MoneyController.Instance.researchPoints += StartRPReward;
                        MoneyController.Instance.money += StartMoneyReward;
                    }

                    StatsController.Instance.AddIncomeWhileGone(prevDate);
                }
            }
        }
    }
}
