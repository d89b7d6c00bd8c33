/*
 * On enable, copies the source sprite, position and scale onto its own renderer and hides the
 * source; each frame the copy then moves on a sine wave between its start and twice Distance above
 * it, and disabling clears the copied sprite.
 */
using UnityEngine;

public class Effect_float1 : MonoBehaviour
{
    public SpriteRenderer SourceImage;
    public SpriteRenderer LocalImage;
    public float Speed;
    public float Distance;

    private Vector3 _initialPos;
    private Vector3 _shadowScale;
    private float _phase;

    void Start()
    {
    }

    private void OnEnable()
    {
        LocalImage.transform.position = SourceImage.transform.position;
        LocalImage.transform.localScale = SourceImage.transform.localScale;
        LocalImage.sprite = SourceImage.sprite;
        _initialPos = SourceImage.transform.localPosition;
        SourceImage.gameObject.SetActive(false);
    }

    void Update()
    {
        _phase += Time.deltaTime * Speed;
        var pos = _initialPos;
        pos.y += Distance + Mathf.Sin(_phase) * Distance;
        LocalImage.transform.localPosition = pos;
    }

    void OnDisable()
    {
        LocalImage.sprite = null;
    }
}
