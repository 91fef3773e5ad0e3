using System.Collections;
using UnityEngine;

/// <summary>
/// Shows each part's model on the car: the child named ResourcesName + model number.
/// </summary>
public class CarModelController : MonoBehaviour
{
    private static CarModelController _instance;
    public static CarModelController Instance
    {
        get
        {
            if (!_instance)
                _instance = FindObjectOfType<CarModelController>();
            return _instance;
        }
    }

    public delegate void OnCarPartChangeEvent();
    public event OnCarPartChangeEvent OnPartChangeStart;
    public event OnCarPartChangeEvent OnPartShown;

    /// <summary>
    /// How long a changing part stays hidden before its new model shows.
    /// </summary>
    public float changeWait = 1f;

    /// <summary>
    /// now swaps at once; otherwise only a threshold level changes the model, after the start
    /// event and a wait.
    /// </summary>
    public void ChangeModel(Part part, bool now)
    {
        if (now)
            ShowModel(part);
        else if (part.IsThreshold())
            StartCoroutine(ChangeModelAfterWait(part));
    }

    IEnumerator ChangeModelAfterWait(Part part)
    {
        if (OnPartChangeStart != null)
            OnPartChangeStart();
        yield return new WaitForSeconds(changeWait);
        ShowModel(part);
        if (OnPartShown != null)
            OnPartShown();
    }

    void ShowModel(Part part)
    {
        int number = part.GetModelNumber();
        Transform car = CarMoveController.Instance.transform;
        for (int i = 1; i <= 6; i++)
        {
            Transform model = car.Find(part.ResourcesName + i);
            if (model != null)
                model.gameObject.SetActive(i == number);
        }
    }
}
