/*
 * Moves the car along the waypoint children of whichever GameController path object activePath
 * selects, and setting activePath restarts it at that path's first waypoint. Each frame Update
 * speeds the car up towards a top speed, spends the frame's travel across as many waypoints as it
 * covers, and at the last one EndOfPath sets the game state for the next phase. The race distance
 * is measured along the race waypoints and kept after leaving that path, while GetRacePosition
 * turns a distance back into a point. Arriving at the paint garage starts a turntable spin that
 * StopRotating ends and RotateBack undoes.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// Drives the car along the waypoints (children) of GameController's path object for activePath,
/// while that object is active, and moves the game on at each path's end.
/// </summary>
public class CarMoveController : MonoBehaviour
{
    private static CarMoveController _instance;
    public static CarMoveController Instance
    {
        get
        {
            if (!_instance)
                _instance = FindObjectOfType<CarMoveController>();
            return _instance;
        }
    }

    public float speed;
    public float maxSpeed = 60;
    public float acceleration = 40;
    /// <summary>
    /// Share of maxSpeed off the racetrack; in a race the top speed grows with the parts' speed
    /// bonus.
    /// </summary>
    public float roadSpeedShare = 0.5f;
    public float turntableSpeed = 30;
    public bool gettingBack;
    public Transform[] wheels;

    private ActivePath _activePath;
    private int waypoint;
    private bool arrived = true;
    private bool rotating;
    private Quaternion rotationBeforeTurntable;
    /// <summary>
    /// Race distance saved on leaving the race path, returned by GetRaceDistance until the next
    /// race starts.
    /// </summary>
    private float raceDistance;

    public ActivePath activePath
    {
        get { return _activePath; }
        set
        {
            // Leaving the race path keeps the distance reached on it until the next race.
            if (_activePath == ActivePath.RacePath)
                raceDistance = GetRaceDistance();
            _activePath = value;
            waypoint = 0;
            // Clearing arrived lets Update move the car again.
            arrived = false;
            if (value == ActivePath.DriveFromPaintPath || value == ActivePath.DriveFromDynoPath)
                gettingBack = true;
        }
    }

    GameObject PathObject(ActivePath path)
    {
        GameController gc = GameController.Instance;
        switch (path)
        {
            case ActivePath.DriveToRacetrackPath: return gc.driveToRacetrackPath;
            case ActivePath.RacePath: return gc.racePath;
            case ActivePath.DriveFromRacePath: return gc.driveFromRacetrackPath;
            case ActivePath.DriveToPaintPath: return gc.driveToPaintPath;
            case ActivePath.DriveFromPaintPath: return gc.driveFromPaintPath;
            case ActivePath.DriveToDynoPath: return gc.driveToDynoPath;
            // Covers DriveFromDynoPath and any value not listed above.
            default: return gc.driveFromDynoPath;
        }
    }

    void Update()
    {
        // Runs before the arrived check, so the turntable keeps turning while the car is parked.
        if (rotating)
            transform.Rotate(new Vector3(0, turntableSpeed * Time.deltaTime, 0));

        Transform path = PathObject(activePath).transform;
        // An inactive path object pauses the car where it stands, keeping its speed, without
        // ending the path.
        if (arrived || !path.gameObject.activeInHierarchy)
            return;

        // With maxSpeed 60 the road cap is 60 * 0.5 = 30; in a race with a speed bonus of 1.5 it
        // is 90.
        float top = activePath == ActivePath.RacePath ? maxSpeed * Part.totalSpeedBonus : maxSpeed * roadSpeedShare;
        // At 40 per second of acceleration the car goes from 0 to the road cap of 30 in 0.75
        // seconds.
        speed = Mathf.Min(top, speed + acceleration * Time.deltaTime);
        SpinWheels((int)(speed * 10));

        float step = speed * Time.deltaTime;
        // A step of 5 with the next waypoint 3 away puts the car on that waypoint, then moves it 2
        // towards the one after. The car turns to face a waypoint only on a partial move.
        while (step > 0 && waypoint < path.childCount)
        {
            Vector3 target = path.GetChild(waypoint).position;
            float distance = Vector3.Distance(transform.position, target);
            if (distance > step)
            {
                transform.LookAt(target);
                transform.position = Vector3.MoveTowards(transform.position, target, step);
                break;
            }
            transform.position = target;
            step -= distance;
            waypoint++;
        }
        // A path with no waypoints ends on the first frame it is active.
        if (waypoint >= path.childCount)
            EndOfPath();
    }

    void EndOfPath()
    {
        // arrived stays true until activePath is set again.
        arrived = true;
        speed = 0;
        switch (activePath)
        {
            case ActivePath.DriveToRacetrackPath:
                GameController.Instance.gameState = GameState.CountdownToRace;
                break;
            case ActivePath.RacePath:
                GameController.Instance.StopTimer();
                GameController.Instance.gameState = GameState.DriveFromRace;
                break;
            case ActivePath.DriveToPaintPath:
                GameController.Instance.gameState = GameState.Idle;
                // Saved so RotateBack can turn the car back to this facing.
                rotationBeforeTurntable = transform.rotation;
                rotating = true;
                break;
            case ActivePath.DriveToDynoPath:
                GameController.Instance.gameState = GameState.Idle;
                break;
            // The three paths back (from race, paint and dyno) end here, returning the game to
            // None.
            default:
                gettingBack = false;
                GameController.Instance.gameState = GameState.None;
                break;
        }
    }

    /// <summary>
    /// How far along the race path the car is, or got in the last race.
    /// </summary>
    public float GetRaceDistance()
    {
        Transform path = GameController.Instance.racePath.transform;
        if (activePath != ActivePath.RacePath)
            return raceDistance;
        // The car is still heading for the first waypoint, so no distance is counted yet.
        if (waypoint == 0)
            return 0;
        float distance = 0;
        // Adds the finished segments, then the part from the last waypoint passed to the car. With
        // waypoints 10 and 15 apart, waypoint 2 and the car 8 past the second, the result is 18.
        for (int i = 1; i < waypoint && i < path.childCount; i++)
            distance += Vector3.Distance(path.GetChild(i - 1).position, path.GetChild(i).position);
        if (waypoint < path.childCount)
            distance += Vector3.Distance(path.GetChild(waypoint - 1).position, transform.position);
        return distance;
    }

    /// <summary>
    /// The point that far along the race path, from its first waypoint; the last one past its end.
    /// </summary>
    public Vector3 GetRacePosition(float distance)
    {
        Transform path = GameController.Instance.racePath.transform;
        for (int i = 1; i < path.childCount; i++)
        {
            Vector3 from = path.GetChild(i - 1).position, to = path.GetChild(i).position;
            float length = Vector3.Distance(from, to);
            // Inverse of GetRaceDistance: a distance of 18 on segments of 10 and 15 gives the
            // point 8 along the second.
            if (distance <= length)
                return Vector3.MoveTowards(from, to, distance);
            distance -= length;
        }
        return path.GetChild(path.childCount - 1).position;
    }

    public void StopRotating()
    {
        rotating = false;
    }

    /// <summary>
    /// Turns the car back to where it faced before the turntable, over the given seconds.
    /// </summary>
    public void RotateBack(float seconds)
    {
        StartCoroutine(RotateBackOver(seconds));
    }

    IEnumerator RotateBackOver(float seconds)
    {
        Quaternion start = transform.rotation;
        float time = 0;
        while (time < seconds)
        {
            time += Time.deltaTime;
            // Quaternion.Lerp clamps its fraction, so the last frame lands exactly on the saved
            // rotation even when time passes seconds.
            transform.rotation = Quaternion.Lerp(start, rotationBeforeTurntable, time / seconds);
            yield return null;
        }
    }

    public void SpinWheels(int rpm)
    {
        foreach (Transform wheel in wheels)
            wheel.Rotate(new Vector3(rpm * 6 * Time.deltaTime, 0, 0));
    }
}
