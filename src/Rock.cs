using UnityEngine;

/// <summary>
/// Flying debris from the earthquake ring, given a random speed, spin axis and size.
/// </summary>
public class Rock : MonoBehaviour
{
    private Vector3 rotation;

    private float _speed;
    // Start is called before the first frame update
    void Start()
    {
        _speed = Random.Range(0.05f,0.09f);
        rotation = Random.insideUnitSphere;
        float scale = Random.Range(0.5f,1.5f);
        transform.localScale = new Vector3(scale,scale,scale);
        
    }

    // Update is called once per frame
    void Update()
    {
        transform.Rotate(rotation,Time.deltaTime*100);
        Vector3 p = transform.localPosition;
        // Drifts right and toward the camera, z twice as fast as x.
        p.x += Time.deltaTime*_speed;
        p.z -= Time.deltaTime*_speed*2;

        transform.localPosition =p;
    }
}
