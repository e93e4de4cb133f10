// Stand-in for two camera image effects, Kino (DigitalGlitch, AnalogGlitch) and MK.Glow
// (MKGlowFree): components that hold the values the scripts set. Nothing is drawn.
using UnityEngine;

namespace Kino
{
    public class DigitalGlitch : MonoBehaviour
    {
        public float intensity;
    }

    public class AnalogGlitch : MonoBehaviour
    {
        public float verticalJump;
        public float colorDrift;
    }
}

namespace MK.Glow
{
    public class MKGlowFree : MonoBehaviour
    {
        public float GlowIntensityInner;
    }
}
