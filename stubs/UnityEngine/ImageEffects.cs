// Stand-in for Unity Standard Assets' camera image effects (UnityStandardAssets.ImageEffects): nothing is
// rendered, the component holds its settings and enabled state.
using UnityEngine;

namespace UnityStandardAssets.ImageEffects
{
    public class VignetteAndChromaticAberration : MonoBehaviour
    {
        /// <summary>Vignette strength, 0 = none.</summary>
        public float intensity = 0.036f;
    }
}
