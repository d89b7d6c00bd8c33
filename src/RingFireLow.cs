/*
 * Runs the fire ring effect: it locks other rings, then zooms the scene out and disables zoom.
 * Once zoomed out, it plays ring and smoke particles over a random item from the search panel for
 * 6 seconds, then releases the lock and zoom.
 */
using DG.Tweening;
using UnityEngine;

public class RingFireLow : MonoBehaviour {
    public ParticleSystem ring;
    public ParticleSystem smoke;
    private Tween _complete;
    
    internal void Init() {
        RingController.occupied = true;

        Scene.Inst.panAndZoom.zoomOut(onZoomOutComplete);
        Scene.Inst.panAndZoom.allowZoom = false;

        SoundController.playSound("fire1");
        // A second fire sound is started with extra settings, layered on the first.
        SoundController.playSound("fire1", 1, -1f, 0, 1.5f);

    }

    private void onZoomOutComplete() {
        // The item is picked only after the zoom-out, from the items shown at that moment.
        Item item = HiddenObjectGame.Inst.itemsPanelController.GetRandomPanelItem();

        ring.gameObject.SetActive(true);
        ring.Play();

        smoke.gameObject.SetActive(true);
        smoke.Play();

        Transform t = Scene.Inst.transform.Find(item.id);

        Vector3 pos = t.position;
        pos.x += t.GetComponent<SpriteRenderer>().bounds.size.x * 0.5f;
        // Offsets by half the sprite's width to the right and half its height down from the item's
        // transform, keeping the particles' own z.
        pos.y += -t.GetComponent<SpriteRenderer>().bounds.size.y * 0.5f;
        pos.z = ring.gameObject.transform.parent.position.z;

        ring.gameObject.transform.parent.position = pos;

        // Kept so OnDisable can cancel it.
        _complete = DOVirtual.DelayedCall(6, onComplete);
    }

    private void onComplete() {
        RingController.occupied = false;
        if (Scene.Inst != null) {
            Scene.Inst.panAndZoom.allowZoom = true;
        }

        ring.gameObject.SetActive(false);
        smoke.gameObject.SetActive(false);
    }

    /// <summary>
    /// Clears occupied even if the object is disabled mid-effect, so rings never stay locked; the
    /// pending delayed call is dropped, as the effect has ended.
    /// </summary>
    private void OnDisable() {
        _complete.Kill();
        onComplete();
    }
}
