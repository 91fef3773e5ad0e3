/*
 * Describes a quest set up in the inspector with its goal and rewards; the progress and text
 * fields are hidden from the inspector and tracked at run time.
 */
using System;
using UnityEngine;

[Serializable]
public class Quest
{
  [HideInInspector]
  public bool skippable;
  public double rpReward;
  public double moneyReward;
  public QuestGoalType goalType;
  public bool hasProgressiveGoal;
  public int goal;
  [HideInInspector]
  public int currentProgress;
  [HideInInspector]
  public int progressAtStart;
  [HideInInspector]
  public string titleKey = string.Empty;
  [HideInInspector]
  public string description = string.Empty;
  public Buildings building;
  public Parts part;
  public bool anySponsor;
  public int sponsorNumber;
  public bool anyPerson;
  public Parts personPart;
  [HideInInspector]
  public bool seen;
  [HideInInspector]
  public bool done;

  public double percentageProgress
  {
    get
    {
      // A zero or negative span goal counts as complete.
      if (this.progressiveGoal <= 0)
        return 100.0;
      // Goal 50 with progressAtStart 10 gives a span of 40, so currentProgress 10 gives Floor(25)
      // = 25.
      return Math.Floor((float) this.currentProgress / this.progressiveGoal * 100f);
    }
  }

  public int progressiveGoal
  {
    get
    {
      // The part of the goal left when the quest started.
      return this.goal - this.progressAtStart;
    }
  }
}
