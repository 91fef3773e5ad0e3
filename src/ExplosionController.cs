/*
 * Plays the explosion particles and its sound together when StartExplosion is called; Instance
 * finds the scene's one ExplosionController on first use and then reuses it.
 */
using UnityEngine;

/// <summary>
/// The explosion that ends a year.
/// </summary>
public class ExplosionController : MonoBehaviour
{
    private static ExplosionController _instance;
    public static ExplosionController Instance
    {
        get
        {
            if (!_instance)
                _instance = FindObjectOfType<ExplosionController>();
            return _instance;
        }
    }

    public ParticleSystem explosion;
    public AudioSource explosionSound;

    public void StartExplosion()
    {
        explosion.Play();
        explosionSound.Play();
    }
}
