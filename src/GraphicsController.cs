/*
 * Applies the player's graphics choices for shadows, falling snow and a lighter 30 fps mode, and
 * keeps the matching UI toggles in step. Each setter holds a busy flag while it runs. A repeat
 * call that arrives during that time is ignored, such as one raised by changing a toggle's isOn.
 */
using UnityEngine;
using UnityEngine.UI;

public class GraphicsController : MonoBehaviour
{
	public bool limitFPS;
	public int FPSLimit;
	public bool showShadows;
	public bool fps30;

	public Toggle ShadowsOption;
	public Toggle FPS30Option;
	public Toggle SnowOption;

	private bool changingFPS;
	private bool changingShadows;
	private bool decreasedResolution;
	private Resolution prevResolution;

	public GameObject Snow;
	public bool showSnow;
	public bool changingSnow;

	private static GraphicsController _instance;
	public static GraphicsController Instance
	{
		get
		{
			if (!_instance)
			{
				_instance = FindObjectOfType<GraphicsController>();
			}

			return _instance;
		}
	}

	void Awake()
	{
		// With vSync off, the Application.targetFrameRate value set in Switch30fps controls the
		// frame rate.
		QualitySettings.vSyncCount = 0;

	}

	System.Collections.IEnumerator SwitchChangingSnowOff()
	{
		yield return new WaitForSeconds(0.1f);
		changingSnow = false;
	}

	public void ShowSnow(bool show)
	{
		if (!changingSnow)
		{
			changingSnow = true;
			showSnow = show;
			Snow.SetActive(showSnow);
			SnowOption.isOn = show;
			// The busy flag stays set for 0.1 seconds, so any further snow call in that window is
			// dropped.
			StartCoroutine(SwitchChangingSnowOff());
		}
	}

	public void ShowShadows(bool show)
	{
		if (!changingShadows)
		{
			changingShadows = true;

			showShadows = show;
			// Shadows are turned off by setting the shadow distance to 0 rather than by changing
			// quality level.
			QualitySettings.shadowDistance = showShadows ? 2000 : 0;
			ShadowsOption.isOn = showShadows;

			changingShadows = false;
		}
	}

	public void Toggle60fps()
	{
		Switch30fps(!fps30);
	}

	public void Switch30fps(bool show30fps)
	{
		if (!changingFPS)
		{
			changingFPS = true;

			fps30 = show30fps;
			FPS30Option.isOn = fps30;
			Application.targetFrameRate = fps30 ? 30 : 60;


			// 30 fps mode also turns shadows and snow off and shrinks the screen to 75 percent,
			// e.g. 1920x1080 becomes 1440x810. Leaving the mode restores only the size.
			if (show30fps)
			{
				ShowShadows(false);
				ShowSnow(false);
				// The flag keeps a second call from shrinking an already reduced size again.
				if (!decreasedResolution)
				{
					// The game's size is saved and restored when 30 fps mode is turned off.
					prevResolution = new Resolution { width = Screen.width, height = Screen.height };
					Screen.SetResolution((int)(Screen.width * 0.75f), (int)(Screen.height * 0.75f), true);
					Debug.Log("Decreased");
					decreasedResolution = true;
				}
			}
			else
			{
				if (decreasedResolution)
				{
					Debug.Log("Normal");
					Screen.SetResolution(prevResolution.width, prevResolution.height, true);
					decreasedResolution = false;
				}
			}

			changingFPS = false;
		}
	}
}
