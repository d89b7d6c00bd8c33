/*
 * Caches the sprite of its SpriteRenderer on start; Update does nothing.
 */
using UnityEngine;

public class Test : MonoBehaviour
{
    private Sprite _sprite;
    void Start()
    {
        _sprite = GetComponent<SpriteRenderer>().sprite;
    }

    void Update()
    {
        
    }
}
