// Stand-in for Unity Standard Assets' image effects: plain components holding the fields the scripts set.
using UnityEngine;

namespace UnityStandardAssets.ImageEffects
{
    public class SunShafts : MonoBehaviour
    {
        public Transform sunTransform;
    }

    public class Bloom : MonoBehaviour { }

    public class GlobalFog : MonoBehaviour
    {
        public float heightDensity = 2f;
        public float startDistance;
    }

    public class DepthOfField : MonoBehaviour
    {
        public Transform focalTransform;
    }

    public class ScreenSpaceAmbientOcclusion : MonoBehaviour { }

    public class ScreenSpaceAmbientObscurance : MonoBehaviour { }
}
