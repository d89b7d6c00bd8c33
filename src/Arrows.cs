using UnityEngine;

/// <summary>
/// Must be attached to a GameObject; Unity calls Start and Update itself.
/// </summary>
public class Arrows : MonoBehaviour {
	private Sprite sprite;

	// Use this for initialization
	void Start()
	{
	}

	// Update is called once per frame
	void Update () {

	}
}
