/*
 * Plays a one-off star reveal on the object: it fades in from transparent, scales and rises in,
 * flickers, plays a sound, and activates.
 */
using DG.Tweening;
using UnityEngine;

public class StarFanfare : MonoBehaviour
{
    public void Init()
    {
        var renderer = GetComponent<SpriteRenderer>();
        renderer.color = new Color(1,1,1,0);
        transform.DOScale(1, 2).From(true);
        transform.DOLocalMoveY(1, 5).From(true);
        renderer.DOFade(1, 0.2f).SetLoops(15, LoopType.Yoyo);
        SoundController.playSound("star_twinkle", 1, -1f, 0f, 0f, 1f);
        gameObject.SetActive(true);
    }
}
