/*
 * On enable, puts the source sprite, position and scale on its own renderer and hides the source;
 * disabling clears the copied sprite.
 */
using UnityEngine;

public class Effect_wobble1 : MonoBehaviour
{
    public SpriteRenderer SourceImage;
    public SpriteRenderer LocalImage;

    private void OnEnable()
    {
        LocalImage.transform.position = SourceImage.transform.position;
        LocalImage.transform.localScale = SourceImage.transform.localScale;
        LocalImage.sprite = SourceImage.sprite;
        SourceImage.gameObject.SetActive(false);
    }
    void OnDisable()
    {
        LocalImage.sprite = null;
    }
}
