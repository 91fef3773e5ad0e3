/*
 * xUnit tests drive the loaded scene through simulated input and engine steps, then check the
 * camera controller, the animation panels and the UI against expected positions, angles, flags and
 * events. Drag presses on its first point, moves through each point one frame at a time and
 * releases on an extra frame. Pinch scrolls for one frame, Back holds Escape for one frame, and
 * Sky taps empty space above and ahead of the camera. The controllers are reached through their
 * Instance singletons, and several tests name fields and methods as strings through reflection, so
 * renaming those members breaks the tests at run time rather than at compile time.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class CameraTests : SceneTest
{
    static CameraMoveController Cam { get { return CameraMoveController.Instance; } }
    static AnimationController AC { get { return AnimationController.Instance; } }
    static UIController UI { get { return UIController.Instance; } }
    /// <summary>
    /// Camera position the tests expect whenever the camera is back at the top view, after GoUp or
    /// after leaving a building.
    /// </summary>
    static readonly Vector3 Top = new Vector3(0, 80, -70);

    /// <summary>
    /// First throws if no ClickHandle in the scene carries this building, so a missing building
    /// fails the test here rather than through a later null.
    /// </summary>
    static ClickHandle Building(Buildings b) { return Object.FindObjectsOfType<ClickHandle>().First(c => c.building == b); }

    /// <summary>
    /// Compares the distance between the two vectors with a 0.01 tolerance, not each axis
    /// separately; it is also used for Euler angles.
    /// </summary>
    static void Near(Vector3 expected, Vector3 actual)
    {
        Assert.True((expected - actual).magnitude < 0.01f, expected + " != " + actual);
    }

    /// <summary>
    /// The point lies 10 units along the camera's forward and 20 units higher; in the touch log
    /// such a tap shows an empty name.
    /// </summary>
    static void Sky() { Tap(Cam.transform.position + Cam.transform.forward * 10 + new Vector3(0, 20, 0)); }

    /// <summary>
    /// Escape is released after one frame, so each call is a single press, and two calls give two
    /// separate back events.
    /// </summary>
    static void Back()
    {
        Input.SetKey(KeyCode.Escape, true);
        Engine.Step(Frame);
        Input.SetKey(KeyCode.Escape, false);
    }

    static void Drag(params Vector2[] points)
    {
        Input.SetMousePosition(points[0]);
        Input.SetMouseButton(0, true);
        foreach (Vector2 p in points)
        {
            Input.SetMousePosition(p);
            Engine.Step(Frame);
        }
        Input.SetMouseButton(0, false);
        Engine.Step(Frame);
    }

    /// <summary>
    /// A positive delta moves the camera in along its 45 degree view, as the checks in the drag
    /// test show.
    /// </summary>
    static void Pinch(float delta)
    {
        Input.SetScroll(new Vector2(0, delta));
        Engine.Step(Frame);
    }

    /// <summary>
    /// A panel counts as open when its animator's isHidden flag is false.
    /// </summary>
    static bool Open(Animator panel) { return !panel.GetBool("isHidden"); }

    /// <summary>
    /// The tests that check arrival expect the flight down to have ended after this Run(1).
    /// </summary>
    static ClickHandle Enter(Buildings b)
    {
        ClickHandle click = Building(b);
        Tap(click.gameObject);
        Run(1);
        return click;
    }

    [Fact]
    public void InputBecomesTouchDragSwipePinchAndBackEvents()
    {
        List<string> log = new List<string>();
        TouchControl t = TouchControl.Instance;
        t.OnTouchStart += (g, c) => log.Add("start " + g);
        t.OnTouch += (g, c) => log.Add("touch " + g);
        t.OnDrag += (g, d) => log.Add("drag " + g + d);
        t.OnSwipe += d => log.Add("swipe " + d);
        t.OnPinch += d => log.Add("pinch " + d);
        t.OnBackButtonPressed += () => log.Add("back");
        Tap(CarMoveController.Instance.gameObject);
        Sky();
        Drag(new Vector2(500, 1800), new Vector2(510, 1800), new Vector2(530, 1800), new Vector2(560, 1790));
        Pinch(3);
        Back();
        // The car tap logs start and touch with the car's name, and Sky logs the same with an
        // empty name. The four-point drag logs a start but no touch, then only two drags, (30, 0)
        // and (30, -10), and the swipe equals the last drag.
        Assert.Equal(new[] { "start Car", "touch Car", "start ", "touch ", "start ", "drag (30.00, 0.00, 0.00)", "drag (30.00, -10.00, 0.00)",
            "swipe (30.00, -10.00, 0.00)", "pinch 3", "back" }, log);
    }

    [Fact]
    public void DragAndPinchMoveTheCameraWithinBoundsOnlyWhileItIsUp()
    {
        Drag(new Vector2(500, 900), new Vector2(530, 900));
        // A 30 pixel drag to the right moves the camera at once by -6 in x, which is -0.2 units
        // per pixel.
        Near(new Vector3(-6, 80, -70), Cam.transform.position);
        Run(1);
        // The camera keeps moving after release: Run(1) adds 3 * 1015 / 225, about -13.53 in x,
        // ending at about -19.53.
        Near(new Vector3(-6 - 3 * 1015 / 225f, 80, -70), Cam.transform.position);
        Pinch(5);
        // Pinch(5) moves the camera 10 units along its 45 degree view: 7.07 down in y and 7.07
        // forward in z, with x unchanged.
        Near(new Vector3(-19.533f, 80 - 10 * 0.70711f, -70 + 10 * 0.70711f), Cam.transform.position);
        Near(Cam.transform.position, Cam.sourcePosition);

        // Once the camera is down inside a building, drag and pinch must leave it at the
        // building's cameraPosition.
        ClickHandle garage = Enter(Buildings.Garage);
        Drag(new Vector2(500, 900), new Vector2(800, 600));
        Pinch(5);
        Run(1);
        Near(garage.cameraPosition, Cam.transform.position);
    }

    [Fact]
    public void TappingABuildingShowsItsPanelAndFliesTheCameraDownToIt()
    {
        int downs = 0;
        Cam.OnCameraDown += () => downs++;
        ClickHandle garage = Building(Buildings.Garage);
        Material roof = garage.objectsToFade[0].GetComponent<MeshRenderer>().material;
        Tap(garage.gameObject);
        Assert.True(UI.GaragePanel.activeSelf);
        // Right after the tap the collider is off and the flight is running, but the upgrades
        // panel only opens after arrival.
        Assert.False(garage.GetComponent<BoxCollider>().enabled);
        Assert.True(Cam.playingTween);
        Assert.False(Open(AC.CarUpgradesPanelAnimator));
        Run(1);
        Near(garage.cameraPosition, Cam.transform.position);
        Near(garage.cameraRotation, Cam.transform.eulerAngles);
        Assert.Equal((1, true, false), (downs, Cam.IsCameraDown, Cam.IsCameraUp));
        Assert.True(Open(AC.CarUpgradesPanelAnimator));
        Assert.True(AC.CarUpgradesButtonPressed.activeSelf);
        // The precision argument rounds to one decimal, so the faded roof must read about 0.1.
        Assert.Equal(0.1f, roof.GetFloat("_Opacity"), 1);
    }

    [Theory]
    [InlineData("space")]
    [InlineData("car")]
    [InlineData("back")]
    public void LeavingABuildingFliesTheCameraUpAndRestoresIt(string how)
    {
        int ups = 0;
        Cam.OnCameraUp += () => ups++;
        ClickHandle garage = Enter(Buildings.Garage);
        if (how == "space")
            Sky();
        else if (how == "car")
            Tap(CarMoveController.Instance.gameObject);
        else
        {
            // The first Back only closes the open panel and keeps the camera down; the second one
            // flies it up.
            Back();
            Assert.True(Cam.IsCameraDown);
            Assert.False(Open(AC.CarUpgradesPanelAnimator));
            Back();
        }
        Run(1);
        Near(Top, Cam.transform.position);
        Assert.Equal((1, true, false), (ups, Cam.IsCameraUp, Cam.IsCameraDown));
        Assert.False(UI.GaragePanel.activeSelf);
        Assert.True(garage.GetComponent<BoxCollider>().enabled);
        // The roof opacity must be back at 1 to one decimal after leaving.
        Assert.Equal(1, garage.objectsToFade[0].GetComponent<MeshRenderer>().material.GetFloat("_Opacity"), 1);
    }

    [Fact]
    public void TheRoofStaysFadedInsideAndFadesBackFullyOnLeavingEvenBeforeItsFadeEnded()
    {
        ClickHandle garage = Enter(Buildings.Garage);
        Material roof = garage.objectsToFade[0].GetComponent<MeshRenderer>().material;
        // Tapping another building while inside must neither move the camera up nor unfade the
        // roof.
        Tap(Building(Buildings.Shop).gameObject);
        Run(1);
        Assert.True(Cam.IsCameraDown);
        Assert.Equal(0.1f, roof.GetFloat("_Opacity"), 1);
        Sky();
        Run(1);

        // With a 0.1 fade duration the roof still reads above 0.2 right after Enter; leaving at
        // that point and running 6 must still bring it back to full opacity.
        garage.fadeDuration = 0.1f;
        Enter(Buildings.Garage);
        Assert.True(Cam.IsCameraDown);
        Assert.True(roof.GetFloat("_Opacity") > 0.2f);
        Sky();
        Run(6);
        Assert.Equal(1, roof.GetFloat("_Opacity"), 1);
    }

    [Fact]
    public void BuildingPanelsToggleAgainstTheirSiblings()
    {
        List<Animator> slid = new List<Animator>();
        AC.OnPanelSlideOut += slid.Add;
        Enter(Buildings.Paint);
        Assert.True(Open(AC.PaintGarageUpgradesPanelAnimator));
        // Paint needs two cars, so this toggle shows the modal message and leaves the panel
        // closed.
        AC.TogglePaintCarPanel();
        Assert.True(ModalPanelController.Instance.modalPanelObject.activeSelf);
        Assert.Equal(LanguageController.Instance.INGAME_NEED_TWO_CARS_PAINT, ModalPanelController.Instance.bodyText.text);
        Assert.False(Open(AC.PaintCarPanelAnimator));
        AC.TogglePaintGarageUpgradesPanel();
        Assert.False(Open(AC.PaintGarageUpgradesPanelAnimator));
        Assert.Equal((true, false), (AC.PaintGarageButtonNormal.activeSelf, AC.PaintGarageButtonPressed.activeSelf));
        // Closing the paint garage panel is the only slide-out raised; the refused paint car
        // toggle raises none.
        Assert.Equal(new[] { AC.PaintGarageUpgradesPanelAnimator }, slid);
    }

    [Fact]
    public void BackButtonAtTheTopViewSavesAndQuitsUnlessAMessageIsOpen()
    {
        string save = SaveController.Instance.FilePath;
        // The save is deleted first, so File.Exists shows whether quitting wrote it.
        File.Delete(save);
        ModalPanelController.Instance.modalPanelObject.SetActive(true);
        Back();
        ModalPanelController.Instance.modalPanelObject.SetActive(false);
        Enter(Buildings.Aero);
        Back();
        // A Back while a message is open and a Back inside a building must neither quit nor save;
        // only the Back at the top view, after the flight up, does both.
        Assert.False(Engine.QuitRequested || File.Exists(save));
        Back();
        Run(1);
        Back();
        Assert.True(Engine.QuitRequested && File.Exists(save));
    }

    [Fact]
    public void DragAndPinchStayInsideTheBounds()
    {
        // Drags move the camera against the drag direction and are clamped: x to -60..60 and z to
        // -150..0.
        Drag(new Vector2(500, 900), new Vector2(1500, 1900));
        Run(1);
        Near(new Vector3(-60, 80, -150), Cam.transform.position);
        Drag(new Vector2(500, 900), new Vector2(-1500, -1900));
        Run(1);
        Near(new Vector3(60, 80, 0), Cam.transform.position);
        // Pinching in by 100 stops at y 30 with x and z unchanged; pinching out by 200 stops at y
        // 120, with z clamped at -150.
        Pinch(100);
        Near(new Vector3(60, 30, 0), Cam.transform.position);
        Pinch(-200);
        Near(new Vector3(60, 120, -150), Cam.transform.position);
    }

    [Theory]
    [InlineData("SetGarageCameraPosition", "garageCameraPosition")]
    [InlineData("SetPaintCameraPosition", "paintCameraPosition")]
    [InlineData("SetDynoCameraPosition", "dynoCameraPosition")]
    [InlineData("SetAeroCameraPosition", "aeroCameraPosition")]
    [InlineData("SetOfficeCameraPosition", "officeCameraPosition")]
    [InlineData("SetShopCameraPosition", "shopCameraPosition")]
    [InlineData("SetMiddleCameraPosition", "middlePosition")]
    [InlineData("SetYearCameraPosition", "yearPosition")]
    public void FlightsEndWhereTheyAimAndOnlyBuildingsAndGoingUpRaiseEvents(string method, string target)
    {
        List<string> events = new List<string>();
        Cam.OnCameraUp += () => events.Add("up");
        Cam.OnCameraDown += () => events.Add("down");
        // The setter and the target field are found by name, so renaming either fails here at run
        // time.
        typeof(CameraMoveController).GetMethod(method).Invoke(Cam, null);
        Run(1);
        Near((Vector3)typeof(CameraMoveController).GetField(target).GetValue(Cam), Cam.transform.position);
        Near(new Vector3(45, 0, 0), Cam.transform.eulerAngles);
        // Each flight ends looking 45 degrees down with no yaw or roll, and none of them raises an
        // event; only the GoUp below raises a single up.
        Assert.Empty(events);
        Cam.GoUp();
        Run(1);
        Near(Top, Cam.transform.position);
        Assert.Equal(new[] { "up" }, events);
    }

    [Fact]
    public void DriveCameraFollowsTheCarAndReturnsToTheSavedView()
    {
        Drag(new Vector2(500, 900), new Vector2(530, 900));
        Run(1);
        Vector3 view = Cam.transform.position;
        Cam.SetDriveCamera(true);
        Run(1);
        // While driving, the saved view stays in cameraPosition while the camera itself moves more
        // than a unit away; turning it off returns to that view.
        Near(view, Cam.cameraPosition);
        Assert.True((Cam.transform.position - view).magnitude > 1);
        Cam.SetDriveCamera(false);
        Run(1);
        Near(view, Cam.transform.position);
        Cam.SetYearCameraPosition();
        Run(1);
        Cam.ResetPosition();
        Cam.GoUp();
        Run(1);
        Near(Top, Cam.transform.position);
        Drag(new Vector2(500, 900), new Vector2(530, 900));
        Run(1);
        Cam.GoToStartPosition();
        Cam.StartTwirl();
        Run(0.5f);
        // After GoToStartPosition, the twirl must pass 90 degrees within 0.5, then end at angle 0
        // with the camera at Top.
        Assert.True(Cam.twirlComponent.angle > 90);
        Run(1);
        Near(Top, Cam.transform.position);
        Assert.Equal(0, Cam.twirlComponent.angle);
    }

    [Fact]
    public void TogglesCloseSiblingsOnlyWhereAllowedAndNeverDuringAFlight()
    {
        AC.ToggleCarUpgradesPanel();
        AC.ToggleGarageUpgradesPanel();
        // Car and garage upgrade panels close each other, and office, hire and sponsor close one
        // another; a second toggle closes the same panel.
        Assert.Equal((false, true), (Open(AC.CarUpgradesPanelAnimator), Open(AC.GarageUpgradesPanelAnimator)));
        Assert.Equal((true, false), (AC.CarUpgradesButtonNormal.activeSelf, AC.CarUpgradesButtonPressed.activeSelf));
        AC.ToggleOfficeUpgradesPanel();
        AC.ToggleHireUpgradesPanel();
        AC.ToggleSponsorUpgradesPanel();
        Assert.Equal(new[] { false, false, true }, new[] { AC.OfficeUpgradesPanelAnimator, AC.HireUpgradesPanelAnimator, AC.SponsorUpgradesPanelAnimator }.Select(Open));
        AC.ToggleSponsorUpgradesPanel();
        Assert.False(Open(AC.SponsorUpgradesPanelAnimator));

        AC.TogglePaintGarageUpgradesPanel();
        AC.ToggleDynoGarageUpgradesPanel();
        AC.ToggleDynoStatsPanel();
        // With no building panel active, the paint and dyno toggles open nothing and show no
        // message.
        Assert.False(Open(AC.PaintGarageUpgradesPanelAnimator) || Open(AC.DynoGarageUpgradesPanelAnimator) || ModalPanelController.Instance.modalPanelObject.activeSelf);
        UI.DynoPanel.SetActive(true);
        AC.ToggleDynoStatsPanel();
        Assert.Equal(LanguageController.Instance.INGAME_NEED_TWO_CARS_DYNO, ModalPanelController.Instance.bodyText.text);
        StateController.Instance.Garage.Level = 20;
        AC.ToggleDynoGarageUpgradesPanel();
        AC.ToggleDynoStatsPanel();
        // With Garage.Level at 20 the stats panel opens and closes the dyno garage panel.
        Assert.Equal((false, true), (Open(AC.DynoGarageUpgradesPanelAnimator), Open(AC.StatsPanelAniamtor)));

        Cam.SetGarageCameraPosition();
        AC.ToggleAeroUpgradesPanel();
        AC.ToggleShopPanel();
        // SetGarageCameraPosition starts a flight, and toggles made during it must open nothing.
        Assert.False(Open(AC.AeroUpgradesPanelAnimator) || Open(AC.ShopPanelAnimator));
    }

    [Theory]
    [InlineData(Buildings.Garage, true, true, false, null, true)]
    [InlineData(Buildings.Garage, true, true, false, "GarageUpgradesPanelAnimator", false)]
    [InlineData(Buildings.Garage, false, true, false, "GarageUpgradesPanelAnimator", true)]
    [InlineData(Buildings.Garage, false, false, false, "GarageUpgradesPanelAnimator", false)]
    [InlineData(Buildings.Paint, true, true, false, "PaintGarageUpgradesPanelAnimator", false)]
    [InlineData(Buildings.Paint, false, true, false, "PaintCarPanelAnimator", false)]
    [InlineData(Buildings.Paint, false, false, false, "PaintCarPanelAnimator", true)]
    [InlineData(Buildings.Dyno, true, true, false, "StatsPanelAniamtor", false)]
    [InlineData(Buildings.Dyno, false, true, false, "DynoGarageUpgradesPanelAnimator", true)]
    [InlineData(Buildings.Dyno, false, false, false, "DynoGarageUpgradesPanelAnimator", false)]
    [InlineData(Buildings.Aero, false, false, false, "AeroUpgradesPanelAnimator", false)]
    [InlineData(Buildings.Office, true, true, false, "SponsorUpgradesPanelAnimator", false)]
    [InlineData(Buildings.Office, false, true, false, "HireUpgradesPanelAnimator", true)]
    [InlineData(Buildings.Office, false, false, true, "HireUpgradesPanelAnimator", false)]
    [InlineData(Buildings.Office, false, false, false, "HireUpgradesPanelAnimator", true)]
    [InlineData(Buildings.Shop, true, false, false, "ShopPanelAnimator", false)]
    [InlineData((Buildings)9, true, true, false, null, false)]
    public void ArePanelsHiddenChecksThePanelsEachFlagPicks(Buildings b, bool all, bool first, bool second, string open, bool hidden)
    {
        // Only the named panel is opened, through reflection on its isHidden flag; the rows show
        // which flags make ArePanelsHidden see that panel, and (Buildings)9 must give false even
        // with no panel open.
        if (open != null)
            ((Animator)typeof(AnimationController).GetField(open).GetValue(AC)).SetBool("isHidden", false);
        Assert.Equal(hidden, AC.ArePanelsHidden(b, all, first, second));
    }
}
