/*
 * A ScriptableObject asset holding the tutorial's quest list, created from the Quest/Data entry of
 * Unity's Create menu.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "TutorialQuestsData", menuName = "Quest/Data", order = 1)]
public class TutorialQuestsConstants : ScriptableObject
{
  public Quest[] quests;
}
