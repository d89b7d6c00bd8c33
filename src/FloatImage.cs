/*
 * Bobs the object up and down around its starting y as a cosine wave with amplitude distance,
 * advancing the phase by a_speed radians per second.
 */
using UnityEngine;
using UnityEngine.UI;

public class FloatImage : MonoBehaviour
{
	public float a_speed = 0f;
	public float distance = 0f;
	
	private Image _image;
	private float _baseY = 0f;
	private float _angle =0f;
	private Vector3 _pos;

	// Use this for initialization
	void Start ()
	{
		_image = GetComponent<Image> ();
		_baseY = transform.position.y;
	}
	
	// Update is called once per frame
	void Update ()
	{
		_angle += a_speed * Time.deltaTime;
		_pos = transform.position;
		// Because the phase starts at 0, the first frame puts the object near baseY + distance,
		// the top of its swing.
		_pos.y = _baseY + Mathf.Cos (_angle) * distance;
		transform.position = _pos;
	}
}
