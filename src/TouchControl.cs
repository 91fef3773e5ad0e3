/*
 * Polls the mouse API every frame and turns each press, hold and release into events: OnTouchStart
 * on press, OnDrag while the pointer is held beyond dragThreshold, and on release OnTouch for a
 * short press or OnSwipe after a drag. The fields hold the current press and are cleared on each
 * new press.
 */
using UnityEngine;

/// <summary>
/// Turns the player's input into taps, drags, swipes, pinches and the back button. The touched
/// object is the collider under the finger, or null for empty space.
/// </summary>
public class TouchControl : MonoBehaviour
{
    private static TouchControl _instance;
    public static TouchControl Instance
    {
        get
        {
            if (!_instance)
                _instance = FindObjectOfType<TouchControl>();
            return _instance;
        }
    }

    public delegate void OnTouchEvent(GameObject g, Vector2 coordinates);
    public event OnTouchEvent OnTouch;

    public delegate void OnTouchStartEvent(GameObject g, Vector2 coordinates);
    public event OnTouchStartEvent OnTouchStart;

    public delegate void OnSwipeEvent(Vector3 delta);
    public event OnSwipeEvent OnSwipe;

    public delegate void OnDragEvent(GameObject g, Vector3 delta);
    public event OnDragEvent OnDrag;

    public delegate void OnPinchEvent(float delta);
    public event OnPinchEvent OnPinch;

    public delegate void OnBackButtonPressedEvent();
    public event OnBackButtonPressedEvent OnBackButtonPressed;

    /// <summary>
    /// A finger that moves farther than this many pixels drags instead of tapping.
    /// </summary>
    public float dragThreshold = 20;

    private Vector2 startPosition;
    private Vector2 lastPosition;
    private Vector3 lastDelta;
    private GameObject touchedObject;
    private bool dragging;

    void Update()
    {
        // Unity reports the Android back button as KeyCode.Escape.
        if (Input.GetKeyDown(KeyCode.Escape) && OnBackButtonPressed != null)
            OnBackButtonPressed();

        // The scroll wheel stands in for a pinch; its y delta is passed on as it is.
        if (Input.mouseScrollDelta.y != 0 && OnPinch != null)
            OnPinch(Input.mouseScrollDelta.y);

        Vector2 position = Input.mousePosition;
        if (Input.GetMouseButtonDown(0))
        {
            startPosition = lastPosition = position;
            lastDelta = Vector3.zero;
            dragging = false;
            touchedObject = ObjectAt(position);
            if (OnTouchStart != null)
                OnTouchStart(touchedObject, position);
        }
        else if (Input.GetMouseButton(0))
        {
            lastDelta = position - lastPosition;
            lastPosition = position;
            // Once the threshold is crossed, the first drag delta is the whole movement since the
            // press, so no distance is lost. With a threshold of 20, moves of 12 and then 10
            // pixels fire one drag of 22.
            if (!dragging && (position - startPosition).magnitude > dragThreshold)
            {
                dragging = true;
                lastDelta = position - startPosition;
            }
            // Frames where the pointer did not move fire no drag.
            if (dragging && lastDelta != Vector3.zero && OnDrag != null)
                OnDrag(touchedObject, lastDelta);
        }

        if (Input.GetMouseButtonUp(0))
        {
            // A tap reports the object under the release point, which can differ from the object
            // under the press.
            if (!dragging)
            {
                if (OnTouch != null)
                    OnTouch(ObjectAt(position), position);
            }
            else if (lastDelta != Vector3.zero && OnSwipe != null)
                OnSwipe(lastDelta);
        }
    }

    GameObject ObjectAt(Vector2 position)
    {
        RaycastHit hit;
        // This only hits 3D colliders seen by Camera.main.
        if (Physics.Raycast(Camera.main.ScreenPointToRay(position), out hit))
            return hit.collider.gameObject;
        return null;
    }
}
