/*
 * Keeps a fixed set of prefab instances under a parent, used as labels that show point amounts.
 * GetObject takes the first pooled object, sets its label and PlusTextScript fields, places and
 * activates it. DestroyObject deactivates an object and puts it back.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UIPoolSystem
{
  private List<GameObject> _pool;

  public UIPoolSystem(int size, GameObject prefab, GameObject parent)
  {
    this._pool = new List<GameObject>();
    for (int index = 0; index < size; ++index)
    {
      GameObject gameObject = Object.Instantiate<GameObject>(prefab);
      gameObject.transform.SetParent(parent.transform);
      gameObject.SetActive(false);
      // Scale is reset after parenting, since SetParent keeps the world scale by default.
      gameObject.transform.localScale = new Vector3(1f, 1f, 1f);
      this._pool.Add(gameObject);
    }
  }

  public List<GameObject> Pool
  {
    get
    {
      return this._pool;
    }
  }

  public GameObject GetObject(Vector2 position, double custRp = -1.0, bool rp = true)
  {
    // Returns null once every object is out; the pool does not grow.
    if (this._pool.Count <= 0)
      return null;
    GameObject gameObject = this._pool[0];
    this._pool.RemoveAt(0);
    // A custRp of -1 means the current rppt; pointsToAdd still gets the raw -1.
    double points = custRp == -1.0 ? MoneyController.Instance.rppt : custRp;
    gameObject.GetComponentInChildren<Text>().text = string.Format("{0}", points.ToGoodString(true));
    PlusTextScript plusText = gameObject.GetComponent<PlusTextScript>();
    plusText.rp = rp;
    plusText.pointsToAdd = custRp;
    gameObject.transform.position = new Vector3(position.x, position.y, 0.0f);
    gameObject.SetActive(true);
    return gameObject;
  }

  public void DestroyObject(GameObject obj)
  {
    // Objects come back at the end and are handed out from the front.
    this._pool.Add(obj);
    obj.SetActive(false);
  }

  public void ClearPool()
  {
    while (this._pool.Count > 0)
    {
      GameObject pooledObject = this._pool[0];
      this._pool.RemoveAt(0);
      Object.Destroy(pooledObject);
    }
    // Only pooled objects are destroyed, not ones handed out; the pool can't be used after this.
    this._pool = null;
  }
}
