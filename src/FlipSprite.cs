/*
 * Toggles the renderer between its starting sprite and AlternativeSprite. _flipTime grows by
 * deltaTime times FlipSpeed, and each time it reaches 1 the sprite swaps and the timer resets;
 * with FlipSpeed 2 a swap happens about every half second.
 */
using UnityEngine;

public class FlipSprite : MonoBehaviour
{
    public float FlipSpeed;
    public Sprite AlternativeSprite;

    private Sprite _sourceSprite;
    private SpriteRenderer _spriteRenderer;

    private bool _flipped;
    private float _flipTime;

    private void Start()
    {
        _spriteRenderer = GetComponent<SpriteRenderer>();
        _sourceSprite = _spriteRenderer.sprite;
    }

    private void Update()
    {
        _flipTime += Time.deltaTime * FlipSpeed;

        if (_flipTime < 1) return;

        if (_flipped)
            _spriteRenderer.sprite = _sourceSprite;
        else
            _spriteRenderer.sprite = AlternativeSprite;

        _flipped = !_flipped;
        _flipTime = 0;
    }
}
