/*
 * Makes a building in the scene tappable: a tap while the camera is up records it as the entered
 * building, moves the camera to its stored position and rotation, shows its panel and fades the
 * chosen objects toward low opacity. Camera events drive the rest: on arrival the building UI
 * slides out, and a tap on empty space or on the car sends the camera back up. On the way up the
 * panel hides, the objects fade back and, for Paint and Dyno, the car may be sent back. The static
 * inBuilding and currentBuildingClicked fields are shared by every instance, so only one building
 * counts as entered at a time.
 */
using System;
using System.Collections;
using UnityEngine;

public class ClickHandle : MonoBehaviour
{
  /// <summary>
  /// Shared by all instances; set by a tap that enters a building and cleared when the camera
  /// finishes going up.
  /// </summary>
  private static bool inBuilding;
  private static Buildings currentBuildingClicked;
  public Vector3 cameraPosition;
  public Vector3 cameraRotation;
  public Buildings building;
  /// <summary>
  /// Each entry needs a MeshRenderer, since Awake reads its material.
  /// </summary>
  public GameObject[] objectsToFade;
  /// <summary>
  /// Scales the per-frame lerp in Fade, so a larger value makes the fade faster.
  /// </summary>
  public float fadeDuration = 0.8f;
  /// <summary>
  /// Opacity the faded objects approach when fading out.
  /// </summary>
  private float alpha = 0.1f;
  private bool fadingOut;
  /// <summary>
  /// True from the tap that enters this building until OnCameraUp; most handlers ignore events
  /// while it is false.
  /// </summary>
  private bool clickedThisBuilding;
  /// <summary>
  /// Set once the camera has arrived, which enables leaving by tapping empty space or the car.
  /// </summary>
  private bool cameraFocus;
  private Material[] objectsMaterialToFade;
  private BoxCollider thisBoxCollider;
  private bool showingPart;

  public static event ClickHandle.OnBuildingTappedEvent OnBuildingTapped;

  private void Awake()
  {
    TouchControl.Instance.OnTouch += this.OnTouch;
    CameraMoveController.Instance.OnCameraDown += this.OnCameraDown;
    CameraMoveController.Instance.OnCameraUp += this.OnCameraUp;
    CameraMoveController.Instance.OnCameraGoingUp += this.OnCameraGoingUp;
    this.thisBoxCollider = this.GetComponent<BoxCollider>();
    if (this.objectsToFade.Length <= 0)
      return;
    // Renderer.material gives each renderer its own material instance, so fading changes only
    // these objects; with no objects the array stays null and Fade does nothing.
    this.objectsMaterialToFade = new Material[this.objectsToFade.Length];
    for (int index = 0; index < this.objectsToFade.Length; ++index)
      this.objectsMaterialToFade[index] = this.objectsToFade[index].GetComponent<MeshRenderer>().material;
  }

  /// <summary>
  /// True only while some building is entered and it is the given one.
  /// </summary>
  public static bool IsInBuilding(Buildings building)
  {
    if (!ClickHandle.inBuilding)
      return false;
    return building == ClickHandle.currentBuildingClicked;
  }

  private void OnNewStep()
  {
    if (!this.clickedThisBuilding)
      return;
    AnimationController.Instance.HideBuildingPanel(this.building);
    CameraMoveController.Instance.GoUp();
  }

  private void Start()
  {
    BuildingModelController.Instance.OnBuildingChangeStart += this.OnBuildingChangeStart;
    BuildingModelController.Instance.OnBuildingShown += this.OnBuildingShown;
    CarModelController.Instance.OnPartChangeStart += this.OnPartChangeStart;
    CarModelController.Instance.OnPartShown += this.OnPartShown;
    TouchControl.Instance.OnTouchStart += this.OnTouchStart;
    TouchControl.Instance.OnBackButtonPressed += this.OnBackButtonPressed;
  }

  private void OnBackButtonPressed()
  {
    if (!this.clickedThisBuilding)
      return;
    // A first press hides an open panel; once the panels are hidden and the camera is down, a
    // press sends the camera up.
    if (AnimationController.Instance.ArePanelsHidden(this.building, true, true, false) && CameraMoveController.Instance.IsCameraDown)
      CameraMoveController.Instance.GoUp();
    else
      AnimationController.Instance.HideBuildingPanel(this.building);
  }

  private void OnTouchStart(GameObject g, Vector2 coordinates)
  {
    if (g == null || !this.clickedThisBuilding)
      return;
    AnimationController.Instance.HideBuildingPanel(this.building);
  }

  private void OnPartChangeStart()
  {
    this.showingPart = true;
  }

  private void OnPartShown()
  {
    this.showingPart = false;
  }

  private void OnBuildingChangeStart()
  {
    // The collider is off while a building model changes, so the building can't be tapped
    // mid-change.
    if (this.thisBoxCollider == null)
      return;
    this.thisBoxCollider.enabled = false;
  }

  private void OnBuildingShown()
  {
    if (this.thisBoxCollider == null)
      return;
    this.thisBoxCollider.enabled = true;
  }

  private void OnCameraUp()
  {
    if (!this.clickedThisBuilding)
      return;
    UIController.Instance.ShowHidePanel(this.building, false);
    this.thisBoxCollider.enabled = true;
    this.clickedThisBuilding = false;
    ClickHandle.inBuilding = false;
    this.cameraFocus = false;
  }

  private void OnCameraDown()
  {
    // Skipped while a car part change is being shown, so the building UI does not slide out over
    // it.
    if (!this.clickedThisBuilding || this.showingPart)
      return;
    UIController.Instance.SlideOutUIForBuilding(this.building);
    this.cameraFocus = true;
  }

  private void OnCameraGoingUp()
  {
    if (!this.clickedThisBuilding)
      return;
    // Leaving Paint or Dyno sends the car back, unless a building model change is under way.
    if (this.building == Buildings.Paint || this.building == Buildings.Dyno)
    {
      if (!BuildingModelController.Instance.modelChanging)
        this.StartCoroutine(this.GetCarBack());
    }
    AnimationController.Instance.HideBuildingPanel(this.building);
    this.StartCoroutine(this.Fade(false));
  }

  /// <summary>
  /// For Paint, cancels painting and, if the game is idle, rotates the car back over the first
  /// paint particle system's duration and waits that long before setting the drive-away state; for
  /// Dyno the state is set at once. Both need the building to be entered, driving to it allowed and
  /// no purchase in progress.
  /// </summary>
  private IEnumerator GetCarBack()
  {
    if (this.clickedThisBuilding && this.building == Buildings.Paint && StateController.Instance.CanDriveToPaint && !IAPController.Instance.buying)
    {
      StateController.Instance.CancelPaint();
      CarMoveController.Instance.StopRotating();
      float wait = ParticlesController.Instance.carPaintParticles1[0].duration;
      if (GameController.Instance.gameState == GameState.Idle)
      {
        CarMoveController.Instance.RotateBack(wait);
        yield return new WaitForSeconds(wait);
      }
      GameController.Instance.gameState = GameState.DriveFromPaint;
    }
    else if (this.clickedThisBuilding && this.building == Buildings.Dyno && StateController.Instance.CanDriveToDyno && !IAPController.Instance.buying)
      GameController.Instance.gameState = GameState.DriveFromDyno;
  }

  private void OnTouch(GameObject g, Vector2 coordinates)
  {
    if (this.cameraFocus)
    {
      // A null object means the touch hit nothing.
      if (g == null || g == CarMoveController.Instance.gameObject)
      {
        if (CameraMoveController.Instance.IsCameraDown && GameController.Instance.gameState != GameState.Race && GameController.Instance.gameState != GameState.DriveToRace)
        {
          CameraMoveController.Instance.GoUp();
          // Stopping by name does not stop a coroutine started from an IEnumerator; the fadingOut
          // flag keeps a repeated fade from running and ends a fade the other way.
          this.StopCoroutine("Fade");
          this.StartCoroutine(this.Fade(false));
        }
      }
    }
    // Entering needs a tap on this object with the camera up and no race under way.
    if (g != this.gameObject || !CameraMoveController.Instance.IsCameraUp || (GameController.Instance.gameState == GameState.DriveToRace || GameController.Instance.gameState == GameState.Race))
      return;
    CameraMoveController.Instance.goingUp = false;
    if (ClickHandle.OnBuildingTapped != null)
      ClickHandle.OnBuildingTapped(this.building);
    this.clickedThisBuilding = true;
    ClickHandle.currentBuildingClicked = this.building;
    ClickHandle.inBuilding = true;
    if (this.building == Buildings.Paint && StateController.Instance.CanDriveToPaint)
      GameController.Instance.gameState = GameState.DriveToPaint;
    if (this.building == Buildings.Dyno && StateController.Instance.CanDriveToDyno)
      GameController.Instance.gameState = GameState.DriveToDyno;
    UIController.Instance.ShowHidePanel(this.building, true);
    CameraMoveController.Instance.SetCameraPosition(this.cameraPosition, this.cameraRotation, true, false, false, -1f);
    // With the collider off, further taps on the building can't re-enter it; OnCameraUp turns it
    // back on.
    this.thisBoxCollider.enabled = false;
    this.StopCoroutine("Fade");
    this.StartCoroutine(this.Fade(true));
  }

  private IEnumerator Fade(bool fadeOut)
  {
    // Exits if the fade already goes the same way; a later fade the other way ends this one.
    if (this.objectsMaterialToFade == null || this.fadingOut == fadeOut)
      yield break;
    this.fadingOut = fadeOut;
    // Each frame every material moves a share of the remaining gap: at 60 fps, 0.0167 × 0.8 × 8 ≈
    // 0.107, about 11%. Only the first material is checked against the 0.01 stopping margin.
    float target = fadeOut ? this.alpha : 1f;
    while (this.fadingOut == fadeOut && Math.Abs(target - this.objectsMaterialToFade[0].GetFloat("_Opacity")) > 0.01f)
    {
      foreach (Material material in this.objectsMaterialToFade)
        material.SetFloat("_Opacity", Mathf.Lerp(material.GetFloat("_Opacity"), target, Time.deltaTime * this.fadeDuration * 8f));
      yield return null;
    }
  }

  private void Update()
  {
    // Runs only while this is the entered Dyno, the car is stopped, the Dyno model number is above
    // 1 and two cars are owned; then wheels and rollers spin at the same rate every frame.
    if (!this.clickedThisBuilding || CarMoveController.Instance.speed != 0f || (this.building != Buildings.Dyno || StateController.Instance.Dyno.GetModelNumber() <= 1) || !StateController.Instance.HaveTwoCars)
      return;
    int rpm = 100;
    CarMoveController.Instance.SpinWheels(rpm);
    GameController.Instance.SpinRollers(rpm);
  }

  public delegate void OnBuildingTappedEvent(Buildings building);
}
