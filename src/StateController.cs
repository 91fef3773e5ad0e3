/*
 * Builds the whole team in Awake from fixed formulas (19 car parts, 36 staff, 20 sponsors and five
 * buildings) and replaces whatever those fields held before. The UI and other controllers read all
 * of it through Instance. A paint job runs in three steps: Paint charges and starts PaintCar, and
 * then either PaintCar finishes or CancelPaint stops it and refunds; the painting flag and
 * paintPaid are shared between these. Reset puts every part, staff member, sponsor and building
 * back to its starting state and updates their models.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// Holds the team's state: the car parts, staff, sponsors, buildings and the car's paint job.
/// </summary>
public class StateController : MonoBehaviour
{
    private static StateController _instance;
    public static StateController Instance
    {
        get
        {
            // Unity's object truth test treats a destroyed controller as missing, so it is
            // searched for again; with none in the scene this gives null.
            if (!_instance)
                _instance = FindObjectOfType<StateController>();
            return _instance;
        }
    }

    /// <summary>
    /// These named fields point at the same Part objects as AllCarParts, so a change made through
    /// either one shows in both.
    /// </summary>
    public Part FTires, FSuspension, Steering, Exhaust, RSuspension, Electronics, RTires, Cooling, Chasis, FWing,
        Fluids, Brakes, Gearbox, RWing, ERS, Aerodynamics, Engine, Turbo, Diffuser;
    public Part[] AllCarParts;
    public Person[] AllPeople;
    public Sponsor[] AllSponsors;

    public Building Garage;
    public Building PaintGarage;
    public DynoBonusBuilding Dyno;
    public WindTunnelBonusBuilding WindTunnel;
    public OfficeBonusBuilding Office;

    /// <summary>
    /// 0 is the factory paint; paint jobs 1 to paintJobCount are bought in the paint garage.
    /// </summary>
    public int paintJobNumber;
    public int paintJobCount = 4;
    public double paintJobBaseCost = 5e4;
    public bool painting;

    private Coroutine paintCoroutine;
    private double paintPaid;

    private static readonly string[] sponsorNames =
    {
        "Northwind Oil", "Blue Comet Energy", "Redline Tyres", "Kestrel Watches", "Pitstop Cola",
        "Vantage Bank", "Orbit Telecom", "Granite Insurance", "Silverleaf Air", "Torque Tools",
        "Harbor Logistics", "Nimbus Cloud", "Falcon Motors Oil", "Aurora Electric", "Summit Sportswear",
        "Quasar Chips", "Meridian Hotels", "Pulse Headphones", "Atlas Steel", "Zenith Fuel"
    };

    public bool HaveTwoCars
    {
        // Level 20 is the Garage's first threshold set in Awake, so the second car arrives at that
        // upgrade.
        get { return Garage.Level >= 20; }
    }

    public bool CanDriveToPaint
    {
        get { return PaintGarage.Level > 0 && HaveTwoCars; }
    }

    public bool CanDriveToDyno
    {
        get { return Dyno.Level > 0 && HaveTwoCars; }
    }

    public double PaintJobCost(int number)
    {
        // For example, with YearMultiplier 1, job 3 costs 5e4 × 3 = 150000, and job 0, the factory
        // paint, costs nothing.
        return paintJobBaseCost * number * GameController.Instance.YearMultiplier;
    }

    void Awake()
    {
        // Each part unlocks after the one before it; costs grow 9x and research 6x per part.
        AllCarParts = new Part[19];
        for (int i = 0; i < AllCarParts.Length; i++)
        {
            // The cast assumes the Parts enum runs 0 to 18 in the same order as the named aliases
            // assigned below.
            Parts type = (Parts)i;
            AllCarParts[i] = new Part
            {
                Type = type,
                BaseCost = 10 * System.Math.Pow(9, i),
                BaseRPPS = System.Math.Pow(6, i),
                ResourcesName = type.ToString()
            };
            AllCarParts[i].SetThresholds(10, 25, 50, 100, 200);
        }
        FTires = AllCarParts[0]; FSuspension = AllCarParts[1]; Steering = AllCarParts[2]; Exhaust = AllCarParts[3];
        RSuspension = AllCarParts[4]; Electronics = AllCarParts[5]; RTires = AllCarParts[6]; Cooling = AllCarParts[7];
        Chasis = AllCarParts[8]; FWing = AllCarParts[9]; Fluids = AllCarParts[10]; Brakes = AllCarParts[11];
        Gearbox = AllCarParts[12]; RWing = AllCarParts[13]; ERS = AllCarParts[14]; Aerodynamics = AllCarParts[15];
        Engine = AllCarParts[16]; Turbo = AllCarParts[17]; Diffuser = AllCarParts[18];

        // Two staff for each part but the diffuser: the first from part level 10, the second from 25.
        AllPeople = new Person[36];
        for (int i = 0; i < 18; i++)
        {
            // Person i and person i + 18 upgrade the same part, with IDs 1 to 18 and 19 to 36. For
            // the front tyres the two cost 1000 and 20000.
            AllPeople[i] = new Person { ID = i + 1, PartToUpgrade = (Parts)i, BonusToGet = 1.5f, BaseCost = 1e3 * System.Math.Pow(9, i), LvlThreshold = 10 };
            AllPeople[i + 18] = new Person { ID = i + 19, PartToUpgrade = (Parts)i, BonusToGet = 2f, BaseCost = 2e4 * System.Math.Pow(9, i), LvlThreshold = 25 };
        }

        AllSponsors = new Sponsor[20];
        for (int i = 0; i < AllSponsors.Length; i++)
            AllSponsors[i] = new Sponsor { ID = i + 1, Name = sponsorNames[i], BaseCost = 100 * System.Math.Pow(9, i), BaseMPS = System.Math.Pow(6, i) };

        // Only the Garage and the WindTunnel are paid in research points; the other buildings cost
        // money.
        Garage = new Building { Type = Buildings.Garage, BaseCost = 10, CostInRP = true };
        Garage.SetThresholds(20, 50, 100);
        PaintGarage = new Building { Type = Buildings.Paint, BaseCost = 5e3 };
        PaintGarage.SetThresholds(1, 25, 50);
        Dyno = new DynoBonusBuilding { Type = Buildings.Dyno, BaseCost = 1e4 };
        Dyno.SetThresholds(1, 25, 50);
        WindTunnel = new WindTunnelBonusBuilding { Type = Buildings.Aero, BaseCost = 2e3, CostInRP = true };
        WindTunnel.SetThresholds(10, 50, 100);
        Office = new OfficeBonusBuilding { Type = Buildings.Office, BaseCost = 500 };
        Office.SetThresholds(10, 55, 90);
    }

    /// <summary>
    /// Paints the car in the paint garage: pays now and shows the new paint once the paint
    /// particles have played.
    /// </summary>
    public void Paint(int number)
    {
        double cost = PaintJobCost(number);
        // If any guard fails, nothing is charged and nothing starts.
        if (painting || !CanDriveToPaint || MoneyController.Instance.money < cost)
            return;
        MoneyController.Instance.money -= cost;
        // The charged price is stored so that CancelPaint refunds exactly what was paid, even if
        // the cost changes during the wait.
        paintPaid = cost;
        paintCoroutine = StartCoroutine(PaintCar(number));
    }

    IEnumerator PaintCar(int number)
    {
        // StartCoroutine runs this up to its first yield at once, so painting is already true when
        // Paint returns.
        painting = true;
        float wait = 0;
        foreach (ParticleSystem particles in ParticlesController.Instance.carPaintParticles1)
        {
            particles.Play();
            // The wait is the longest particle duration; with no particle systems it is zero.
            wait = Mathf.Max(wait, particles.duration);
        }
        yield return new WaitForSeconds(wait);
        // The new number is set only after the wait, so a cancelled job leaves the old paint in
        // place.
        paintJobNumber = number;
        painting = false;
        PluginsController.Instance.LogProgress("PAINT_JOB_" + number);
    }

    /// <summary>
    /// Stops a paint job under way and gives its price back.
    /// </summary>
    public void CancelPaint()
    {
        if (!painting)
            return;
        // Stopping the coroutine keeps paintJobNumber unchanged, and the refund below returns the
        // stored price.
        StopCoroutine(paintCoroutine);
        foreach (ParticleSystem particles in ParticlesController.Instance.carPaintParticles1)
            particles.Stop();
        MoneyController.Instance.money += paintPaid;
        painting = false;
    }

    /// <summary>
    /// Back to a new team: parts, buildings and sponsors at level 0, no staff, models put back.
    /// </summary>
    public void Reset()
    {
        // A running paint job is cancelled first, so its price is refunded before the rest of the
        // state is cleared.
        CancelPaint();
        foreach (Part part in AllCarParts)
        {
            part.Reset();
            CarModelController.Instance.ChangeModel(part, true);
        }
        foreach (Person person in AllPeople)
            person.bought = false;
        foreach (Sponsor sponsor in AllSponsors)
            sponsor.Reset();
        foreach (Building building in new Building[] { Garage, PaintGarage, Dyno, WindTunnel, Office })
        {
            building.Reset();
            BuildingModelController.Instance.ChangeModel(building, true);
        }
    }
}
