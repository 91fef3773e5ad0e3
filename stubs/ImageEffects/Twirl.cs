// Stand-in for the standard assets' Twirl camera effect: keeps the angle the game sets; nothing
// is drawn.
using UnityEngine;

namespace UnityStandardAssets.ImageEffects
{
    public class Twirl : MonoBehaviour
    {
        public float angle = 50;
    }
}
