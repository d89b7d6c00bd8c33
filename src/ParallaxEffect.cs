/*
 * Holds band settings for a vertical parallax on a map object and moves that object's local y,
 * keeping the x and z captured at Init.
 */
using DG.Tweening;
using UnityEngine;

public class ParallaxEffect : MonoBehaviour
{
    public GameObject map;
    
    private float _effectStartY;
    private float _effectHeight = -1;
    private float _effectAmplitude;
    private float _effectEndY;
    private Vector3 _pos;

    public void Init(float a_effectStartY, float a_effectHeight, float a_effectAmplitude)
    {
        _effectAmplitude = a_effectAmplitude;
        _effectHeight = a_effectHeight;
        _effectStartY = a_effectStartY;
        _pos = map.transform.localPosition;
        // The band ends below its start: start 500 and height 200 give an end of 300.
        _effectEndY = _effectStartY - _effectHeight;
    }

    private float offset
    {
        set
        {
            _pos.y = value;
            map.transform.localPosition = _pos;
        }
    }
}
