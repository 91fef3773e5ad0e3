using UnityEngine;

/// <summary>
/// Particle effects: the car's paint spray and each building's upgrade burst.
/// </summary>
public class ParticlesController : MonoBehaviour
{
    private static ParticlesController _instance;
    public static ParticlesController Instance
    {
        get
        {
            if (!_instance)
                _instance = FindObjectOfType<ParticlesController>();
            return _instance;
        }
    }

    public ParticleSystem[] carPaintParticles1;
    /// <summary>
    /// One burst per building, in the order of Buildings.
    /// </summary>
    public ParticleSystem[] buildingParticles;

    public void PlayParticlesForBuilding(Buildings building)
    {
        buildingParticles[(int)building].Play();
    }
}
