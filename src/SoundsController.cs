/*
 * Holds the two audio sources, the music and the building-change effect, behind a scene-wide
 * Instance found on first use. Mute switches both sources together, and only the effect is ever
 * started from here.
 */
using UnityEngine;

/// <summary>
/// The game's music and sounds.
/// </summary>
public class SoundsController : MonoBehaviour
{
    private static SoundsController _instance;
    public static SoundsController Instance
    {
        get
        {
            if (!_instance)
                _instance = FindObjectOfType<SoundsController>();
            return _instance;
        }
    }

    public AudioSource music;
    public AudioSource buildingChangeSound;

    public void Mute(bool mute)
    {
        music.mute = mute;
        buildingChangeSound.mute = mute;
    }

    public void PlayBuildingChangeSound()
    {
        buildingChangeSound.Play();
    }
}
