// Stand-ins for asset-store managers the scene holds: FIMSpace's optimizers manager, the ambient
// sounds manager and NGSS directional shadows. No rendering or sound here; they keep their values.
using UnityEngine;

namespace FIMSpace.FOptimizing
{
    public class OptimizersManager : MonoBehaviour
    {
        public Camera TargetCamera;
    }
}

namespace AmbientSounds
{
    public class AmbienceManager : MonoBehaviour
    {
        public float m_volume;
    }
}

public class NGSS_Directional : MonoBehaviour
{
}
