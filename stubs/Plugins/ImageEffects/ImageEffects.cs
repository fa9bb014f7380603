// Stand-in of the Standard Assets image effects the camera carries: VignetteAndChromaticAberration and ColorCorrectionCurves.
// Plain components holding the settings the game sets; nothing is rendered here.
using UnityEngine;

namespace UnityStandardAssets.ImageEffects
{
    public class VignetteAndChromaticAberration : MonoBehaviour
    {
        public float intensity = 0.036f;
    }

    public class ColorCorrectionCurves : MonoBehaviour
    {
        public float saturation = 1f;
    }
}
