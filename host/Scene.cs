// Builds the scene that the game engine would load: one object per controller, the car, the
// buildings, the paths, the UI objects and the inspector values. The host and the tests use it.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

public static class Scene
{
    /// <summary>
    /// Root of every UI object. Build sets it first, and Texts, the help buttons, the floating
    /// label and FillUIFields all parent to it, so none of them may run before that.
    /// </summary>
    static Transform canvas;

    /// <summary>
    /// Parents with worldPositionStays false, so position is local to the parent and equals the
    /// world position only for root objects. When active is false, the object is deactivated last,
    /// after it is placed.
    /// </summary>
    static GameObject Obj(string name, Transform parent = null, Vector3 position = default(Vector3), bool active = true)
    {
        GameObject g = new GameObject(name);
        if (parent != null)
            g.transform.SetParent(parent, false);
        g.transform.localPosition = position;
        g.SetActive(active);
        return g;
    }

    static T Add<T>(string name, Transform parent = null, Vector3 position = default(Vector3)) where T : Component
    {
        return Obj(name, parent, position).AddComponent<T>();
    }

    /// <summary>
    /// The path root is created inactive at the origin. Its waypoint children are named Waypoint0,
    /// Waypoint1 and so on in argument order, sit at world positions equal to the given points, and
    /// are hidden along with the root.
    /// </summary>
    static GameObject Path(string name, params Vector3[] waypoints)
    {
        GameObject path = Obj(name, null, Vector3.zero, false);
        for (int i = 0; i < waypoints.Length; i++)
            Obj("Waypoint" + i, path.transform, waypoints[i]);
        return path;
    }

    /// <summary>
    /// The center is raised by half the height so the box rests on the object's origin: a size of
    /// (10, 6, 8) gives center (0, 3, 0), spanning heights 0 to 6.
    /// </summary>
    static BoxCollider Box(GameObject g, Vector3 size)
    {
        BoxCollider box = g.AddComponent<BoxCollider>();
        box.size = size;
        box.center = new Vector3(0, size.y / 2, 0);
        return box;
    }

    static ParticleSystem Particles(string name, float duration)
    {
        ParticleSystem p = Add<ParticleSystem>(name);
        p.duration = duration;
        return p;
    }

    /// <summary>
    /// Makes count Text objects under the canvas with their index appended to the name, returned in
    /// that order; for example, Texts("Part", 19) gives Part0 through Part18.
    /// </summary>
    static Text[] Texts(string name, int count)
    {
        return Enumerable.Range(0, count).Select(i => Add<Text>(name + i, canvas)).ToArray();
    }

    /// <summary>
    /// Builds the whole scene; Engine.StartScene then wakes it.
    /// </summary>
    public static void Build()
    {
        // The canvas comes first because every UI object made below hangs under it.
        canvas = Obj("Canvas").transform;

        // Controllers, in the order the engine wakes and starts them: the team's state first, the
        // ads, the shop and the tutorial after the game has loaded the save.
        StateController state = Add<StateController>("StateController");
        Add<StatsController>("StatsController");
        Add<MoneyController>("MoneyController");
        Add<TouchControl>("TouchControl");
        LanguageController language = Add<LanguageController>("LanguageController");
        language.defaultLanguage = "en";
        UIController ui = Add<UIController>("UIController");
        AnimationController animation = Add<AnimationController>("AnimationController");
        Add<ModalPanelController>("ModalPanelController");
        Add<TutorialPanelController>("TutorialPanelController");
        Add<QuestUIController>("QuestUIController");
        Add<QuestModalPanelController>("QuestModalPanelController");
        Add<QuestController>("QuestController");
        Add<SaveController>("SaveController");
        Add<PluginsController>("PluginsController");
        Add<PurchaserController>("PurchaserController");
        Add<TicketsController>("TicketsController");
        SoundsController sounds = Add<SoundsController>("SoundsController");
        ParticlesController particles = Add<ParticlesController>("ParticlesController");
        ExplosionController explosion = Add<ExplosionController>("ExplosionController");
        Add<GraphicsController>("GraphicsController");
        GameController game = Add<GameController>("GameController");
        AdController ads = Add<AdController>("AdController");
        IAPController iap = Add<IAPController>("IAPController");
        Add<GameServicesController>("GameServicesController");
        BuildingModelController models = Add<BuildingModelController>("BuildingModelController");
        Add<CarModelController>("CarModelController");
        TutorialController tutorial = Add<TutorialController>("TutorialController");

        // The camera looks down on the team's grounds from the south.
        GameObject cameraObject = Obj("Main Camera", null, new Vector3(0, 80, -70));
        // Pitches the camera 45 degrees down; from 80 up and 70 south, its line of sight meets the
        // ground at about z = 10.
        cameraObject.transform.eulerAngles = new Vector3(45, 0, 0);
        cameraObject.AddComponent<Camera>();
        cameraObject.AddComponent<UnityStandardAssets.ImageEffects.Twirl>();
        CameraMoveController cam = cameraObject.AddComponent<CameraMoveController>();
        cam.IsCameraUp = true;
        cam.swipeSpeed = -0.1f;
        // Each bounds array is a pair with the lower value first; the starting position (0, 80,
        // -70) lies inside all three ranges.
        cam.boundsX = new float[] { -60, 60 };
        cam.boundsY = new float[] { 30, 120 };
        cam.boundsZ = new float[] { -150, 0 };
        cam.cameraLookSmoothing = 5;
        cam.cameraFollowSmoothing = 4;
        cam.garageCameraPosition = new Vector3(0, 30, -25);
        cam.paintCameraPosition = new Vector3(-30, 30, -25);
        cam.dynoCameraPosition = new Vector3(30, 30, -25);
        cam.aeroCameraPosition = new Vector3(-30, 30, 0);
        cam.officeCameraPosition = new Vector3(30, 30, 0);
        cam.shopCameraPosition = new Vector3(0, 30, 0);
        cam.middlePosition = new Vector3(0, 60, -50);
        cam.yearPosition = new Vector3(-15, 20, -30);

        // The car waits at the garage door; each part shows one of six placeholder models.
        CarMoveController car = Add<CarMoveController>("Car", null, new Vector3(0, 0, 0));
        // Gives the car a tap box 3 wide, 2 high and 5 long, centered at (0, 1, 0).
        Box(car.gameObject, new Vector3(3, 2, 5));
        // The Part objects only supply ResourcesName for Parts values 0 to 18. Each part gets six
        // children at the car's origin, named that name plus 1 to 6, with only the one ending in 1
        // active.
        foreach (Part part in Enumerable.Range(0, 19).Select(i => new Part { ResourcesName = ((Parts)i).ToString() }))
            for (int n = 1; n <= 6; n++)
                Obj(part.ResourcesName + n, car.transform, Vector3.zero, n == 1);
        // Wheels 0 and 1 go at x -1.5 and wheels 2 and 3 at x 1.5; even indexes sit at z 1.8 and
        // odd ones at z -1.8. So Wheel0 is at (-1.5, 0.5, 1.8) and Wheel3 at (1.5, 0.5, -1.8).
        car.wheels = Enumerable.Range(0, 4).Select(i => Obj("Wheel" + i, car.transform, new Vector3(i < 2 ? -1.5f : 1.5f, 0.5f, i % 2 == 0 ? 1.8f : -1.8f)).transform).ToArray();

        // The buildings: garage behind the car, paint and dyno beside it, wind tunnel, office and
        // shop behind them. Each has a tap collider, a roof that fades and its models.
        models.garageLeft = Obj("GarageLeft", null, new Vector3(-8, 0, 12), false);
        // kinds, places and modelSets are parallel arrays: index i of each belongs to the same
        // building. Reordering one means reordering all of them, including the modelSets indexes
        // read after the loop and places[1] and places[2], which the paint and dyno paths use.
        Buildings[] kinds = { Buildings.Garage, Buildings.Paint, Buildings.Dyno, Buildings.Aero, Buildings.Office, Buildings.Shop };
        Vector3[] places = { new Vector3(0, 0, 12), new Vector3(-25, 0, 12), new Vector3(25, 0, 12), new Vector3(-25, 0, 35), new Vector3(25, 0, 35), new Vector3(0, 0, 35) };
        GameObject[][] modelSets = new GameObject[6][];
        for (int i = 0; i < kinds.Length; i++)
        {
            GameObject b = Obj(kinds[i].ToString(), null, places[i]);
            Box(b, new Vector3(10, 6, 8));
            ClickHandle click = b.AddComponent<ClickHandle>();
            click.building = kinds[i];
            // The close-up camera sits 12 up and 22 south of the building; for the garage at (0,
            // 0, 12) that is (0, 12, -10).
            click.cameraPosition = places[i] + new Vector3(0, 12, -22);
            click.cameraRotation = new Vector3(25, 0, 0);
            GameObject roof = Obj("Roof", b.transform, new Vector3(0, 6, 0));
            // The roof's material starts fully opaque at _Opacity 1, and the roof is the only
            // object listed to fade.
            roof.AddComponent<MeshRenderer>().material.SetFloat("_Opacity", 1);
            click.objectsToFade = new GameObject[] { roof };
            // Each building gets four models, named for example Garage1 to Garage4, with only the
            // first active.
            modelSets[i] = Enumerable.Range(1, 4).Select(n => Obj(kinds[i].ToString() + n, b.transform, Vector3.zero, n == 1)).ToArray();
        }
        models.garages = modelSets[0];
        models.paintGarages = modelSets[1];
        models.dynoGarages = modelSets[2];
        models.windTunnels = modelSets[3];
        models.offices = modelSets[4];
        // The two rollers sit 2 units either side of the dyno along z, at (25, 0, 10) and (25, 0,
        // 14).
        game.rollers = new[] { Obj("Roller0", null, places[2] + new Vector3(0, 0, -2)), Obj("Roller1", null, places[2] + new Vector3(0, 0, 2)) };

        // The paths: to the racetrack south of the grounds, one lap, back, and into the paint
        // garage and the dyno.
        game.driveToRacetrackPath = Path("DriveToRacetrackPath", new Vector3(0, 0, -20), new Vector3(0, 0, -40));
        // The lap starts and ends at (0, 0, -40), the last point of DriveToRacetrackPath, so the
        // car leaves that path exactly where the lap begins.
        game.racePath = Path("RacePath", new Vector3(0, 0, -40), new Vector3(200, 0, -40), new Vector3(300, 0, -140), new Vector3(200, 0, -240),
            new Vector3(-200, 0, -240), new Vector3(-300, 0, -140), new Vector3(-200, 0, -40), new Vector3(0, 0, -40));
        // Each return path ends at the origin, where the car starts, while the paint and dyno
        // entry paths end on those buildings' places.
        game.driveFromRacetrackPath = Path("DriveFromRacetrackPath", new Vector3(0, 0, -20), new Vector3(0, 0, 0));
        game.driveToPaintPath = Path("DriveToPaintPath", new Vector3(-12, 0, 4), places[1]);
        game.driveFromPaintPath = Path("DriveFromPaintPath", new Vector3(-12, 0, 4), Vector3.zero);
        game.driveToDynoPath = Path("DriveToDynoPath", new Vector3(12, 0, 4), places[2]);
        game.driveFromDynoPath = Path("DriveFromDynoPath", new Vector3(12, 0, 4), Vector3.zero);
        // The lights object starts inactive; its three Light children are active themselves but
        // stay hidden with it.
        RaceLights lights = Obj("RaceLights", null, new Vector3(0, 5, -45), false).AddComponent<RaceLights>();
        lights.lights = Enumerable.Range(0, 3).Select(i => Obj("Light" + i, lights.transform)).ToArray();
        game.raceLights = lights.gameObject;
        game.ghostCar = Obj("GhostCar", null, Vector3.zero, false);
        game.Hand3D = Obj("Hand3D", null, new Vector3(-15, 4, -8), false);
        game.raceCameraPosition = new Vector3(0, 20, -70);
        game.raceCameraRotation = new Vector3(20, 0, 0);

        // Inspector values of the controllers.
        game.resetBonus = 1;
        game.year = 2016;
        game.trackRecord = 9999.999f;
        game.minDriveOfferWait = 60;
        game.maxDriveOfferWait = 120;
        ads.longWait = 180;
        ads.shortWait = 60;
        iap.PaintCost = 1.99f;
        iap.DynoCost = 2.99f;
        iap.DynoAndPaintCost = 3.99f;
        iap.DriveForFreeCost = 2.99f;
        iap.EarningsBonusOfferCost = 4.99f;
        iap.MoneyAndBonusOfferCost = 5.99f;
        iap.UltimateBundleOfferCost = 9.99f;
        iap.RecalculateWait = 30;
        iap.SlideOfferWaitMin = 120;
        iap.SlideOfferWaitMax = 240;
        // One burst per building, in the order of kinds and named after each one, for example
        // GarageBurst.
        particles.carPaintParticles1 = new[] { Particles("PaintSpray0", 2), Particles("PaintSpray1", 2) };
        particles.buildingParticles = kinds.Select(k => Particles(k + "Burst", 1)).ToArray();
        explosion.explosion = Particles("Explosion", 2);
        explosion.explosionSound = Add<AudioSource>("ExplosionSound");
        sounds.music = Add<AudioSource>("Music");
        sounds.music.loop = true;
        sounds.buildingChangeSound = Add<AudioSource>("BuildingChangeSound");

        // The help buttons, one per topic, and the 3D year sign that opens the year's help.
        ShowHelpUI yearHelp = null;
        // One help button per HelpUIs value, named Help plus the value. The Year button is also
        // kept so the 3D sign can point to the same help.
        foreach (HelpUIs topic in Enum.GetValues(typeof(HelpUIs)))
        {
            ShowHelpUI help = Add<ShowHelpUI>("Help" + topic, canvas);
            help.helpUI = topic;
            if (topic == HelpUIs.Year)
                yearHelp = help;
        }
        GameObject yearSign = Obj("YearSign", null, new Vector3(-15, 0, -8));
        Box(yearSign, new Vector3(4, 3, 1));
        yearSign.AddComponent<ClickHelpUI>().helpUI = yearHelp;

        // The tutorial's quest list, an asset the engine would load.
        tutorial.tutorialData = ScriptableObject.CreateInstance<TutorialQuestsConstants>();
        // The JSON file is read from a Resources folder beside the running program, and
        // FromJsonOverwrite fills the fresh asset's fields. A missing file throws, which stops the
        // build before the UI is made.
        JsonUtility.FromJsonOverwrite(File.ReadAllText(System.IO.Path.Combine(AppContext.BaseDirectory, "Resources", "TutorialQuestsData.json")), tutorial.tutorialData);
        tutorial.tutorialSaveData = new TutorialData();

        // The UI: the lists, the floating label prefab, then an object for every UI field still empty.
        ui.PartTexts = Texts("Part", 19);
        // PaintTexts is sized by state.paintJobCount as it stands before StartScene has woken any
        // controller.
        ui.PeopleTexts = Texts("Person", 36);
        ui.SponsorTexts = Texts("Sponsor", 20);
        ui.BuildingTexts = Texts("Building", 5);
        ui.PaintTexts = Texts("PaintJob", state.paintJobCount);
        // The FTires button is a child of the first part text, and FTires is that text's own
        // object rather than a separate canvas object.
        ui.FTiresButton = Obj("FTiresButton", ui.PartTexts[0].transform);
        ui.FTires = ui.PartTexts[0].gameObject;
        // The floating label is an inactive template holding a Text and a PlusTextScript;
        // plusTextParent is the canvas itself.
        GameObject label = Obj("PlusText", canvas, Vector3.zero, false);
        label.AddComponent<Text>();
        label.AddComponent<PlusTextScript>();
        ui.plusTextPrefab = label;
        ui.plusTextParent = canvas.gameObject;
        // Runs after every explicit assignment above, so only fields that are still null get
        // objects, and only for the behaviours FindObjectsOfType returns at this point.
        foreach (MonoBehaviour b in UnityEngine.Object.FindObjectsOfType<MonoBehaviour>())
            FillUIFields(b);

        // Panels, offers, hands and pressed buttons start hidden; panel animators start "hidden".
        string[] hidden = { "everyDayBonus", "newRecordText", "modalPanelObject", "tutorialPanel", "panel", "ClickHand", "ShowHand", "ScrollHand",
            "AdOffer", "BuyOffer", "RateOffer", "ResetBonusOffer", "DriveOffer", "DriveOfferPanel", "DrivePanel", "DrivingHands",
            "EarnedPointsPanel", "LoadingAdPanel", "NoAdPanel", "MoneyOfferPanel", "GaragePanel", "PaintPanel", "DynoPanel",
            "AeroPanel", "OfficePanel", "ShopPanel", "claimButton", "skipButton" };
        // Only direct children of the canvas are checked. These include the objects FillUIFields
        // made, which are named after their fields, so any controller's field named, for example,
        // panel gets hidden.
        foreach (Transform t in canvas)
            if (hidden.Contains(t.name) || t.name.EndsWith("ButtonPressed"))
                t.gameObject.SetActive(false);
        // Reads every public Animator field of AnimationController, which FillUIFields has filled.
        // All of them start with isHidden true except TopPanelAnimator, and only
        // CameraVignetteAnimator starts with Hide true.
        foreach (FieldInfo f in typeof(AnimationController).GetFields().Where(f => f.FieldType == typeof(Animator)))
        {
            Animator a = (Animator)f.GetValue(animation);
            a.SetBool("isHidden", f.Name != "TopPanelAnimator");
            a.SetBool("Hide", f.Name == "CameraVignetteAnimator");
        }
    }

    /// <summary>
    /// Gives each empty GameObject, Text, Animator or Toggle field an object of its own, named after the field.
    /// </summary>
    static void FillUIFields(MonoBehaviour b)
    {
        // Looks only at public instance fields of the behaviour's type and its bases. Fields that
        // already hold a value keep it, and fields of any other type stay null. Two behaviours
        // with a field of the same name get two separate objects of that name.
        foreach (FieldInfo f in b.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
        {
            if (f.GetValue(b) != null)
                continue;
            if (f.FieldType == typeof(GameObject))
                f.SetValue(b, Obj(f.Name, canvas));
            else if (f.FieldType == typeof(Text) || f.FieldType == typeof(Animator) || f.FieldType == typeof(Toggle))
                f.SetValue(b, Obj(f.Name, canvas).AddComponent(f.FieldType));
        }
    }
}
