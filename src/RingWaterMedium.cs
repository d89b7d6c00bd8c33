/*
 * Runs the water ring effect: rain falls while every item in the search panel flashes a cyan tint
 * and gets its own rain particles. Eight seconds later the lock on other rings is released.
 */
using DG.Tweening;
using DG.Tweening.Plugins.Core.PathCore;
using UnityEngine;

public class RingWaterMedium : MonoBehaviour
{
    public ParticleSystem rain;


    public GameObject RainEffectRing;

    internal void Init() {
        RingController.occupied = true;

        rain.gameObject.SetActive(true);
        foreach (string key in HiddenObjectGame.Inst.itemsPanelController.currentSearchItems.Keys) {
            Transform t = Scene.Inst.transform.Find(key);
            SpriteRenderer sprite = t.GetComponent<SpriteRenderer>();

            //animate the sprite
            sprite.DOColor(new Color(0.2f,1.0f,1.0f,0.5f), 0.5f).SetLoops(14,LoopType.Yoyo).SetEase(Ease.Linear).SetDelay(UnityEngine.Random.Range(0,0.5f));

            //add particles
            GameObject instance = Instantiate(RainEffectRing,Scene.Inst.transform.parent);
            Vector3 p = t.position;
            p.x+=sprite.bounds.size.x/2;
            p.y-=sprite.bounds.size.y/2;
            p.z-=0.5f;
            instance.transform.position=p;
            // Parenting to the item makes the particles follow it; they are destroyed after 5
            // seconds.
            instance.transform.parent = t;
            Destroy(instance,5);
        }

        DOVirtual.DelayedCall(8, onComplete);

        SoundController.playSound("rain",1,-1,1,0);

        // The rain sound stops with a 1-second fade after 4 seconds.
        DOVirtual.DelayedCall(4, () => SoundController.stopSound("rain",1f));
    }

    private void onComplete() {
        RingController.occupied = false;

        Scene.Inst.panAndZoom.allowZoom = true;
        rain.gameObject.SetActive(false);
    }

    private void OnDisable() {
        // Releases the lock if the object is disabled before the timer fires.
        onComplete();
    }
}
