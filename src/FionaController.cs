/*
 * Makes a figure bob up and down on a sine wave while its shadow grows and shrinks in step. Start
 * records the resting position and shadow scale, and Update offsets both each frame by the sine of
 * an angle advancing at Speed radians per second.
 */
using UnityEngine;

public class FionaController : MonoBehaviour
{
    public float Speed;
    public float DistanceFiona;
    public float DistanceShadow;
    public GameObject Fiona;
    public GameObject Shadow;

    private Vector3 _fionaPos;
    private Vector3 _shadowScale;
    private float _angle;

    void Start()
    {
        _fionaPos = Fiona.transform.localPosition;
        _shadowScale = Shadow.transform.localScale;
    }

    void Update()
    {
        _angle += Time.deltaTime * Speed;
        var pos = _fionaPos;
        pos.y += Mathf.Sin(_angle) * DistanceFiona;
        Fiona.transform.localPosition = pos;
        var scale = _shadowScale.x + Mathf.Sin(_angle) * DistanceShadow;
        // Only the x of the stored scale is used, so the shadow is kept uniformly scaled on all
        // three axes.
        Shadow.transform.localScale = new Vector3(scale, scale, scale);
    }
}
