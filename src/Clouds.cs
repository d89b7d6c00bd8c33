/*
 * Moves each cloud down at speed units per second and wraps it by the band height topY minus
 * bottomY, so a cloud passing below bottomY reappears near the top.
 */
using UnityEngine;

public class Clouds : MonoBehaviour {
	public GameObject[] clouds;
	public float topY;
	public float bottomY;
	public float speed;

	private float _diff;

	// Use this for initialization
	void Start() {
		_diff = topY - bottomY;
	}

	// Update is called once per frame
	void Update() {
		Vector3 pos;
		float dist = Time.deltaTime * speed;
		foreach ( GameObject go in clouds ) {
			pos = go.transform.position;
			pos.y -= dist;
			if ( pos.y < bottomY ) {
				pos.y += _diff;
			}
			if ( pos.y > topY ) {
				pos.y -= _diff;
			}
			go.transform.position = pos;
		}
	}
}
