using DG.Tweening;
using UnityEngine;

/// <summary>
/// A creature element hidden in the round once creature cards are unlocked (Scene.Init places
/// it). A tap picks it up; HiddenObjectGame gives it at the end of the round.
/// </summary>
public class IngameElement : MonoBehaviour
{
    public static readonly string[] Elements = { "element_air", "element_earth", "element_fire", "element_void", "element_water" };

    private HiddenObjectGame _hiddenObjectGame;
    private string _id;
    private bool _collected;

    internal void Init(HiddenObjectGame a_hiddenObjectGame)
    {
        _hiddenObjectGame = a_hiddenObjectGame;
        _id = Elements[Random.Range(0, Elements.Length)];

        SpriteRenderer sprite = GetComponent<SpriteRenderer>();
        if (sprite == null) sprite = gameObject.AddComponent<SpriteRenderer>();
        sprite.sprite = ItemsInAtlas.Inst.getItemSprite(_id, false);

        // Somewhere inside the 12 x 16.48 scene, in front of the items, at the items' scale.
        transform.localPosition = new Vector3(Random.Range(1f, 11f), Random.Range(1.5f, 15f), -0.5f);
        transform.localScale = new Vector3(2, 2, 2);
        if (GetComponent<BoxCollider>() == null) gameObject.AddComponent<BoxCollider>();

        transform.DOScale(2.3f, 0.8f).SetLoops(-1, LoopType.Yoyo).SetEase(Ease.InOutSine);
    }

    void OnMouseDown()
    {
        if (_collected || _hiddenObjectGame == null) return;
        if (Scene.Inst == null || Scene.Inst.locked || GlobalUICanvas.Inst.AnyPanelsOpen || HiddenObjectGame.Inst.OnlyAllowFireRing) return;

        _collected = true;
        // The same tap must not also count as a wrong tap on the scene.
        Scene.Inst.IgnoreNextClick = true;
        _hiddenObjectGame.elementFound(_id);
        SoundController.playSound("woosh");

        transform.DOKill();
        transform.DOMoveY(transform.position.y + 2f, 0.6f).SetEase(Ease.InCubic);
        GetComponent<SpriteRenderer>().DOFade(0, 0.6f);
        Destroy(gameObject, 0.7f);
    }
}
