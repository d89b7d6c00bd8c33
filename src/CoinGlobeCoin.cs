/*
 * Gives each globe coin a random spin and a random x at y 350, and destroys it after ten seconds.
 */
using UnityEngine;

public class CoinGlobeCoin : MonoBehaviour {

	private int _bounces;

	void Start() {
		// A count of 0 to 2: zero turns the collider off at once; otherwise it goes off on the
		// collision that drops the count below zero.
		_bounces = UnityEngine.Random.Range( 0, 3 );
		if ( _bounces == 0 ) {
			removeCollider();
		}
		GetComponent<Rigidbody2D>().angularVelocity = UnityEngine.Random.Range(-200f, 200f);
		float x = UnityEngine.Random.Range(-200f, 200f);
		float y = 350;
		GetComponent<RectTransform>().anchoredPosition = new Vector2(x, y);
		Destroy( gameObject, 10f);
	}

	void OnCollisionEnter2D(Collision2D collision) {
		_bounces--;
		if ( _bounces < 0 ) {
			removeCollider();
		}
	}

	private void removeCollider() {
		GetComponent<CircleCollider2D>().enabled = false;
	}
}
