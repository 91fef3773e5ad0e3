using System.Collections;
using UnityEngine;

/// <summary>
/// The start lights on GameController.raceLights: once shown they light one by one, then the race
/// starts and they hide.
/// </summary>
public class RaceLights : MonoBehaviour
{
    public GameObject[] lights;
    public float lightWait = 1f;

    void OnEnable()
    {
        StartCoroutine(Countdown());
    }

    IEnumerator Countdown()
    {
        foreach (GameObject light in lights)
            light.SetActive(false);
        foreach (GameObject light in lights)
        {
            yield return new WaitForSeconds(lightWait);
            light.SetActive(true);
        }
        GameController.Instance.gameState = GameState.Race;
        gameObject.SetActive(false);
    }
}
