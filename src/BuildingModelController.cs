/*
 * Switches which building model is visible when a building reaches a new model, either at once or
 * as a short sequence after the camera rises. ChangeModel with custom set activates the model
 * immediately; otherwise, for a building at a threshold, it stores the pending models and asks
 * CameraMoveController to go up. When OnCameraUp arrives with modelChanging set, ShowNewBuilding
 * raises OnBuildingChangeStart, sets the camera's canMove false, plays particles and sound, waits
 * half a second, activates the model, restores canMove and raises OnBuildingShown.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BuildingModelController : MonoBehaviour
{
	public GameObject garageLeft;
	public GameObject[] garages;
	public GameObject[] paintGarages;
	public GameObject[] dynoGarages;
	public GameObject[] windTunnels;
	public GameObject[] offices;

	/// <summary>
	/// Set only on the deferred path and cleared once the new model is shown; OnCameraUp ignores
	/// camera rises while it is false.
	/// </summary>
	public bool modelChanging = false;
	public delegate void OnBuildingChangeEvent();
	public event OnBuildingChangeEvent OnBuildingChangeStart;
	public event OnBuildingChangeEvent OnBuildingShown;

	private static BuildingModelController _instance;
	public static BuildingModelController Instance
	{
		get
		{
			if (!_instance)
			{
				_instance = FindObjectOfType<BuildingModelController>();
			}
			return _instance;
		}
	}

	private GameObject[] buildingsToChange;
	private int number;
	private Buildings buildingType;
	void Start () 
	{
		CameraMoveController.Instance.OnCameraUp += OnCameraUp;
	}

	void OnCameraUp()
	{
		if(modelChanging)
		{
			StartCoroutine(ShowNewBuilding());
		}
	}

	IEnumerator ShowNewBuilding()
	{
		OnBuildingChangeStart();
		CameraMoveController.Instance.canMove = false;
		ParticlesController.Instance.PlayParticlesForBuilding(buildingType);
		SoundsController.Instance.PlayBuildingChangeSound();

		yield return new WaitForSeconds(0.5f);

		turnOnOff(buildingsToChange, number, true, buildingType);
		modelChanging = false;
		CameraMoveController.Instance.canMove = true;
		OnBuildingShown();
	}

	public void ChangeModel(Building building, bool custom = false)
	{
		if(custom || (!custom && building.IsThreshold()))
		{
			if(!custom)
				modelChanging = true;
			
			// Shop and unknown types keep this empty array, so no model is swapped.
			GameObject[] buildings = new GameObject[0];

			switch (building.Type)
			{
				case Buildings.Garage:
					buildings = garages;
					break;

				case Buildings.Paint:
					buildings = paintGarages;
					break;

				case Buildings.Dyno:
					buildings = dynoGarages;
					break;

				case Buildings.Aero:
					buildings = windTunnels;
					break;

				case Buildings.Office:
					buildings = offices;
					break;

				case Buildings.Shop:
					break;

				default:
					break;
			}

            // Model numbers are 1-based: model 2 activates array index 1.
            turnOnOff(buildings, building.GetModelNumber() - 1, custom, building.Type);
		}
	}

	void turnOnOff(GameObject[] buildings, int on, bool now, Buildings building)
	{
		if(now)
		{
			for(int i=0; i<buildings.Length; i++)
			{
				buildings[i].SetActive(i == on);
				// garageLeft is only ever switched on here, once the garage is past its first
				// model; an index outside the array deactivates every model.
				if (building == Buildings.Garage && on > 0)
					garageLeft.SetActive(true);
			}
		}
		else
		{
			CameraMoveController.Instance.GoUp();
			buildingsToChange = buildings;
			buildingType = building;
			number = on;
		}
	}
}
