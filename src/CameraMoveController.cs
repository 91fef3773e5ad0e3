/*
 * Moves the main camera: DOTween moves between fixed building viewpoints, touch panning and pinch
 * zoom while the camera is up, and following the car while driving. SetCameraPosition starts a
 * tween and sets canMove, and LateUpdate waits until no tween plays before raising OnCameraUp
 * after a GoUp or OnCameraDown after a move made with canMove false. sourcePosition holds the pose
 * GoUp returns to; it is saved when a move starts, after each zoom and when driving begins.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class CameraMoveController : MonoBehaviour
{
	private static CameraMoveController _instance;
	public static CameraMoveController Instance
	{
		get
		{
			if (!_instance)
			{
				_instance = FindObjectOfType<CameraMoveController>();
			}
			return _instance;
		}
	}

	public delegate void OnCameraMoveEvent();
	public event OnCameraMoveEvent OnCameraUp;
	public event OnCameraMoveEvent OnCameraDown;
	public event OnCameraMoveEvent OnCameraGoingUp;

	public bool IsCameraDown = false;
	public bool IsCameraUp = false;
	/// <summary>
	/// canMove false makes cameraPosition and cameraRotation report the saved source pose and stops
	/// touch movement; canBeMoved false blocks SetCameraPosition during a car part change.
	/// </summary>
	public bool canMove = true;
	public bool canBeMoved = true;

	public float swipeSpeed;

	/// <summary>
	/// Each bounds array is [min, max] for one axis, as ClampMovement uses it.
	/// </summary>
	public float[] boundsX;
	public float[] boundsY;
	public float[] boundsZ;

	public Vector3 cameraPosition
	{
		get
		{
			if(canMove)
			{
				return transform.position;
			}
			else
			{
				return sourcePosition;
			}
		}
	}

	public Vector3 cameraRotation
	{
		get
		{
			if (canMove)
			{
				return transform.rotation.eulerAngles;
			}
			else
			{
				return sourceRotation;
			}
		}
	}

	public float cameraLookSmoothing;
	public float cameraFollowSmoothing;
	public bool lookAtCar = false;
	public bool followCar = false;
	public bool playingTween = false;
	public Vector3 cameraOffset = new Vector3(100.0f, 450.0f, -500.0f);

	public UnityStandardAssets.ImageEffects.Twirl twirlComponent;

	public Vector3 garageCameraPosition;
	public Vector3 officeCameraPosition;
	public Vector3 aeroCameraPosition;
	public Vector3 paintCameraPosition;
	public Vector3 dynoCameraPosition;
	public Vector3 shopCameraPosition;
	public Vector3 middlePosition;
	public Vector3 yearPosition;

	public float moveDuration = 0.8f;

	private Vector3 deltaPosition;
	private Vector3 lastDelta;
	private float idleSmoothingTime = 0.5f;
	private float idleSmoothingCurrentTime;

	private float deltaZoom;

	public Vector3 sourcePosition;
	private Vector3 sourceRotation;
	private Vector3 startPosition;
	private Vector3 startRotation;

	public bool goingUp = false;

	public float increasingSmoothingValue = -2.8f;
	private float increasingSmoothing;

	void Awake()
	{
		twirlComponent = GetComponent<UnityStandardAssets.ImageEffects.Twirl>();
		increasingSmoothing = increasingSmoothingValue;

		TouchControl.Instance.OnSwipe += OnSwipe;
		TouchControl.Instance.OnDrag += OnDrag;
		TouchControl.Instance.OnPinch += OnPinch;

		startPosition = transform.position;
		startRotation = transform.rotation.eulerAngles;
	}

	void Start()
	{
		CarModelController.Instance.OnPartChangeStart += OnPartChangeStart;
		CarModelController.Instance.OnPartShown += OnPartShown;

		TouchControl.Instance.OnBackButtonPressed += OnBackButtonPressed;
	}

	void OnBackButtonPressed()
	{
		// Quits only while the camera is up and no modal is open, running GameController's end
		// routine first.
		if (IsCameraUp && !ModalPanelController.Instance.modalPanelObject.activeSelf)
		{
            GameController.Instance.DoEndStuff();
            Application.Quit();
		}
	}

	void OnPartChangeStart()
	{
		canBeMoved = false;
	}

	void OnPartShown()
	{
		canBeMoved = true;
	}

	/// <summary>
	/// Pinch and swipe only store a delta while the camera is up; LateUpdate applies it on its next
	/// pass, with zoom taking priority over panning.
	/// </summary>
	void OnPinch(float delta)
	{
		if(IsCameraUp)
			deltaZoom = delta * 2f;
	}

	void OnDrag(GameObject g, Vector3 delta)
	{
		SwipeMove(delta);
	}

	void OnSwipe(Vector3 delta)
	{
		SwipeMove(delta);
	}

	public void SavePosition()
	{
		sourcePosition = transform.position;
		sourceRotation = transform.rotation.eulerAngles;
	}

	/// <summary>
	/// A zero sourcePosition counts as no saved pose and makes this a no-op. The source is not
	/// overwritten, and the tween leaves canMove true, so LateUpdate raises OnCameraUp when it
	/// finishes; the follow smoothing is reset for the next drive.
	/// </summary>
	public void GoUp()
	{
		if(sourcePosition != Vector3.zero)
		{
			goingUp = true;
			SetCameraPosition(sourcePosition, sourceRotation, false);
			OnCameraGoingUp();
			increasingSmoothing = increasingSmoothingValue;
		}
	}

	public void ResetPosition()
	{
		sourcePosition = startPosition;
		sourceRotation = startRotation;
	}

	public void GoToStartPosition()
	{
		SetCameraPosition(startPosition, startRotation, false);
	}

	void SwipeMove(Vector3 delta)
	{
		if(IsCameraUp)
			deltaPosition = new Vector3(delta.x * swipeSpeed, 0, delta.y * swipeSpeed);
	}

	void LateUpdate()
	{
		// TotalPlayingTweens counts every DOTween tween, so the move is treated as finished only
		// once nothing at all is playing.
		if (playingTween && DOTween.TotalPlayingTweens() == 0)
		{
			playingTween = false;

			if (canMove && goingUp)
			{
				// Other combinations of canMove and goingUp raise nothing. The flags are updated
				// inside the null checks, so they change only when the event has subscribers.
				if (OnCameraUp != null)
				{
					 OnCameraUp();
					 IsCameraUp = true;
					 IsCameraDown = false;
					 goingUp = false;
				}
			}
			else if(!canMove && !goingUp)
			{
				if (OnCameraDown != null)
				{
					OnCameraDown();
					IsCameraDown = true;
					IsCameraUp = false;
				}
			}
		}

		if (lookAtCar)
		{
    		// With the default -2.8, multiplying by 0.99 each frame passes -0.1 after about 332
    		// frames and then snaps to 0, so follow speed ramps from cameraFollowSmoothing - 2.8
    		// up to cameraFollowSmoothing.
    		increasingSmoothing *= 0.99f;
    		if (increasingSmoothing > -0.1f)
    		{
    			increasingSmoothing = 0;
    		}

			Vector3 target = CarMoveController.Instance.transform.position;

			if(followCar)
			{
                // Height grows with speed by 1 + 2*speed/maxSpeed; with the default 450 it is 900
                // at half speed and 1350 at max speed.
                Vector3 offset = new Vector3(cameraOffset.x, cameraOffset.y * (1 + (CarMoveController.Instance.speed * 2) / CarMoveController.Instance.maxSpeed), cameraOffset.z);
                transform.position = Vector3.Lerp(transform.position, target + offset, Time.deltaTime * (cameraFollowSmoothing + increasingSmoothing));

			}

			Vector3 targetDir = target - transform.position;
			Quaternion lookRotation = Quaternion.LookRotation(targetDir);
			// A larger positive Part.totalSpeedBonus makes the camera turn toward the car more
			// slowly.
			transform.rotation = Quaternion.Lerp(transform.rotation, lookRotation, Time.deltaTime * (cameraLookSmoothing / Part.totalSpeedBonus));
		}
		else if(!playingTween && canMove)
		{
			if(deltaZoom != 0)
			{
				// A zoom step is skipped when y sits exactly on the bound for its direction (max
				// for negative, min for positive); ClampMovement sets y exactly to a bound, so the
				// equality test holds. Saving the result makes a later GoUp return here.
				if((deltaZoom < 0 && transform.position.y != boundsY[1]) || (deltaZoom > 0 && transform.position.y != boundsY[0]))
				{
					transform.Translate(new Vector3(0, 0, deltaZoom));
				}
				ClampMovement();
				sourcePosition = transform.position;
				deltaZoom = 0;
			}
			else if (deltaPosition != Vector3.zero)
			{
				TranslateIgnoreRotation(deltaPosition);
				lastDelta = deltaPosition;
				idleSmoothingCurrentTime = 0;
				deltaPosition = Vector3.zero;
			}
			else if(lastDelta != Vector3.zero)
			{
				// Inertia: for idleSmoothingTime (0.5 s) after the last pan the camera keeps
				// moving by lastDelta*(1 - t/0.5)^2 each frame; at 0.25 s that is a quarter of the
				// last delta, at 0.5 s it stops.
				idleSmoothingCurrentTime += Time.deltaTime;
				if (idleSmoothingCurrentTime > idleSmoothingTime)
				{
					lastDelta = Vector3.zero;
					idleSmoothingCurrentTime = 0;
				}
				else
				{
					TranslateIgnoreRotation(EaseOut(idleSmoothingCurrentTime, lastDelta, lastDelta, idleSmoothingTime));
				}
			}
		}
	}

	/// <summary>
	/// Driving saves the current pose before following starts, so ending the drive with GoUp
	/// returns to the pre-drive view.
	/// </summary>
	public void SetDriveCamera(bool drive)
	{
		if(drive)
		{
			canMove = false;
			SavePosition();
		}

		followCar = drive;
		lookAtCar = drive;

		if(!drive)
		{
			GoUp();
		}
	}

	public void SetGarageCameraPosition()
	{
		SetCameraPosition(garageCameraPosition, transform.rotation.eulerAngles);
	}

	public void SetOfficeCameraPosition()
	{
		SetCameraPosition(officeCameraPosition, transform.rotation.eulerAngles);
	}

	public void SetAeroCameraPosition()
	{
		SetCameraPosition(aeroCameraPosition, transform.rotation.eulerAngles);
	}

	public void SetPaintCameraPosition()
	{
		SetCameraPosition(paintCameraPosition, transform.rotation.eulerAngles);
	}

	public void SetDynoCameraPosition()
	{
		SetCameraPosition(dynoCameraPosition, transform.rotation.eulerAngles);
	}

	public void SetShopCameraPosition()
	{
		SetCameraPosition(shopCameraPosition, transform.rotation.eulerAngles);
	}

	public void SetMiddleCameraPosition()
	{
		SetCameraPosition(middlePosition, transform.rotation.eulerAngles);
	}

	public void SetYearCameraPosition()
	{
		SetCameraPosition(yearPosition, transform.rotation.eulerAngles);
	}

	/// <summary>
	/// Ignored while a tween runs, when already at position, and while canBeMoved is false unless
	/// ignoreCanBeMoved is set. The canMoveCamera value set here decides which event LateUpdate
	/// raises when the tween ends.
	/// </summary>
	public void SetCameraPosition(Vector3 position, Vector3 rotation, bool saveSourcePosition = true, bool canMoveCamera = true, bool ignoreCanBeMoved = false, float customTime = -1)
	{
		if (!playingTween && transform.position != position)
		{
			if (canBeMoved || ignoreCanBeMoved)
			{
				float duration = customTime > 0 ? customTime : moveDuration;

				canMove = canMoveCamera;

				if (saveSourcePosition)
				{
					sourcePosition = transform.position;
					sourceRotation = transform.eulerAngles;
				}

				playingTween = true;
				transform.DOMove(position, duration);
				transform.DORotate(rotation, duration);
			}	
		}
	}

	public void StartTwirl()
	{
		StartCoroutine(TwirlEffect());
	}

	/// <summary>
	/// Waits one frame, then ramps the twirl angle from 0 to 360 over about one second (180 at 0.5
	/// s) and resets it to 0.
	/// </summary>
	IEnumerator TwirlEffect()
	{
		float time = 0;
		yield return null;
		while (time < 1)
		{
			time += Time.deltaTime;
			twirlComponent.angle = time * 360;
			yield return null;
		}
		twirlComponent.angle = 0;
	}

	private Vector3 EaseOut(float t, Vector3 b, Vector3 c, float d)
	{
		t /= d;
		return c * t * (t - 2) + b;
	}

	private void TranslateIgnoreRotation(Vector3 delta)
	{
		// Removing the pitch before translating and restoring it after makes a pan move level with
		// the ground in the direction the camera faces, instead of along its tilted axes.
		float q = transform.rotation.eulerAngles.x;

		transform.Rotate(new Vector3(-q, 0, 0));

		transform.Translate(delta);

		transform.Rotate(new Vector3(q, 0, 0));

		ClampMovement();
	}

	void ClampMovement()
	{
		transform.position = new Vector3(Mathf.Clamp(transform.position.x, boundsX[0], boundsX[1]), Mathf.Clamp(transform.position.y, boundsY[0], boundsY[1]), Mathf.Clamp(transform.position.z, boundsZ[0], boundsZ[1]));
	}
}
