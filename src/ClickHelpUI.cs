/*
 * Shows the linked help UI whenever a touch reported by TouchControl lands on this object.
 */
using UnityEngine;

public class ClickHelpUI : MonoBehaviour
{
  public ShowHelpUI helpUI;

  private void Start()
  {
    TouchControl.Instance.OnTouch += this.OnTouch;
  }

  private void OnTouch(GameObject g, Vector2 coordinates)
  {
    if (g != this.gameObject)
      return;
    this.helpUI.ShowUI();
  }
}
