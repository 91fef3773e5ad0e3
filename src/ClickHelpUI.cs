using UnityEngine;

/// <summary>
/// Opens the help panel when this object is tapped.
/// </summary>
public class ClickHelpUI : MonoBehaviour
{
  public ShowHelpUI helpUI;

  private void Start()
  {
    // Never unsubscribed, so the handler outlives the object if it is destroyed.
    TouchControl.Instance.OnTouch += new TouchControl.OnTouchEvent(this.OnTouch);
  }

  private void OnTouch(GameObject g, Vector2 coordinates)
  {
    if (!((UnityEngine.Object) g == (UnityEngine.Object) ((Component) this).gameObject))
      return;
    this.helpUI.ShowUI();
  }
}
