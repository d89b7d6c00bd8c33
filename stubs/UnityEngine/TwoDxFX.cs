// Stand-in for the 2DxFX sprite-effect plug-in components (_2dxFX_*): nothing is drawn, the components hold
// their settings and enabled state.
using UnityEngine;

public class _2dxFX_Blood : MonoBehaviour
{
    /// <summary>0 = normal sprite, 1 = fully turned to blood.</summary>
    public float TurnToBlood;
}

public class _2dxFX_LightningBolt : MonoBehaviour { }

public class _2dxFX_Shiny_Reflect : MonoBehaviour { }
