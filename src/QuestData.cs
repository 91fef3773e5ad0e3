/*
 * Saved quest state: a counter, the active quest and the cancel time, kept as a DateTime and as a
 * string.
 */
using System;

[Serializable]
public class QuestData
{
  public int currentQuestCounter;
  public Quest currentQuest;
  public DateTime questCanceledTime;
  public string questCanceledTimeString;
}
