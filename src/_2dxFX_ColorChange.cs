using UnityEngine;
using UnityEngine.UI;

public class _2dxFX_ColorChange : MonoBehaviour {
	public float _Saturation = 1f; // 0 grey .. 1 full colour; applied by CallUpdate (and each frame while enabled)
	public float AppliedSaturation { get; private set; }
	public void CallUpdate() { AppliedSaturation = _Saturation; }
	void Update() { if (AppliedSaturation != _Saturation) CallUpdate(); }
	/// <summary>
	/// Static, so every instance shares one value, and loading a scene does not reset it.
	/// </summary>
	public static bool ActiveShadow = true;
}
