using UnityEngine;

namespace QuameVio.Smurfs
{
    /// <summary>
    /// The super meter on the HUD; pop particles fly to its orb.
    /// </summary>
    public class SuperMeterHud : MonoBehaviour
    {
        public Transform MeterOrbLocationTransform;
    }
}
