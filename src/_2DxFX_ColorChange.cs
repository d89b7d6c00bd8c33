using UnityEngine;
using UnityEngine.UI;

public class _2DxFX_ColorChange : MonoBehaviour {
	/// <summary>
	/// Static, so every instance shares one value, and loading a scene does not reset it.
	/// </summary>
	public static bool ActiveShadow = true;
}
