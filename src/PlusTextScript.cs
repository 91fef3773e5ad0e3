using System.Collections;
using UnityEngine;

/// <summary>
/// A floating "+points" label from the UIPoolSystem: it rises, adds its points when it lands and
/// goes back to the pool.
/// </summary>
public class PlusTextScript : MonoBehaviour
{
    public bool rp = true;
    /// <summary>
    /// -1 means the research points per tap at the moment the label lands.
    /// </summary>
    public double pointsToAdd = -1;
    public float duration = 0.8f;
    public Vector3 rise = new Vector3(0, 300, 0);

    void OnEnable()
    {
        StartCoroutine(Float());
    }

    IEnumerator Float()
    {
        Vector3 start = transform.position;
        float time = 0;
        while (time < duration)
        {
            time += Time.deltaTime;
            transform.position = Statics.Ease_In_Quintic(Mathf.Min(time, duration), duration, start, rise);
            yield return null;
        }

        bool tap = pointsToAdd == -1;
        double points = tap ? MoneyController.Instance.rppt : pointsToAdd;
        if (rp)
        {
            MoneyController.Instance.researchPoints += points;
            StatsController.Instance.Stats.totalRPEarned += points;
            if (tap)
                StatsController.Instance.Stats.RPEarnedFromTapping += points;
        }
        else
        {
            MoneyController.Instance.money += points;
            StatsController.Instance.Stats.totalMoneyEarned += points;
        }
        UIController.Instance.uiPool.DestroyObject(gameObject);
    }
}
