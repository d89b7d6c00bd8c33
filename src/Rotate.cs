/*
 * Spins the object about its z axis at speed degrees per second, keeping its starting x and y
 * rotation, from either a random whole-degree angle or zero.
 */
using UnityEngine;

public class Rotate : MonoBehaviour
{
    public float speed;
    Vector3 rotation;

    public bool randomizeStartRotation = true;

    float angle = 0.0f;

    void Start()
    {
        if(randomizeStartRotation)
            angle = UnityEngine.Random.Range(0, 360);
        else
            angle = 0;

        rotation = transform.rotation.eulerAngles;
    }

	void Update ()
    {
        angle += Time.deltaTime * speed;

        // Keeps the angle within one turn for positive speeds.
        if (angle > 360.0f)
            angle -= 360.0f;

        rotation.z = angle;

        transform.rotation = Quaternion.Euler(rotation);
	}
}
