/*
 * Saved tutorial state: the current step and whether a drive has succeeded or failed at least
 * once.
 */
using System;

[Serializable]
public class TutorialData
{
  public bool driveSucceededOnce;
  public bool driveFailedOnce;
  public NewTutorialSteps currentTutorialStep;
}
