/*
 * Runs the earth ring effect: it locks other rings and shakes every panel item for 10 seconds. It
 * also throws a rock from each child spawn point, shakes the camera and lowers the music, then
 * releases the lock.
 */
using DG.Tweening;
using UnityEngine;

public class Rocks : MonoBehaviour
{
    public GameObject rock;

    private float _duration = 10;
    public void Init() {
        RingController.occupied = true;
        
        foreach (string key in HiddenObjectGame.Inst.itemsPanelController.currentSearchItems.Keys) {
            Transform t = Scene.Inst.transform.Find(key);
            t.transform.DOShakePosition(_duration, new Vector3(0.1f, 0.1f, 0), 10, 90, false, true);
        }

        // Counts down from the original last child because new rocks are parented here and raise
        // childCount; spawned rocks are removed after 5 seconds.
        for (int i = transform.childCount - 1; i >= 0; i--) {
            GameObject instance = Instantiate(rock, transform.GetChild(i).position, new Quaternion(), transform);
            Destroy(instance, 5);
        }

        Camera.main.DOShakePosition(3, 0.1f, 10, 90, true).SetDelay(0.5f).SetEase(Ease.InOutSine);

        DOVirtual.DelayedCall(_duration, onReady);
        // Music drops to 0 over half a second and is changed back 4 seconds later.
        SoundController.changeVolume("music", 0, .5f);

        SoundController.playSound("earthquake",1,-1,0.5f);
        SoundController.playSound("earthquake",1,-1,0.5f, 1f);
        DOVirtual.DelayedCall(4, () => SoundController.changeVolume("music",-1,1));
    }

    private void onReady() {
        RingController.occupied = false;
        SoundController.stopSound("earthquake", 0.5f);
        SoundController.changeVolume("music", -1, 0.5f);
        RingController.occupied = false;
    }

    private void OnDisable() {
        // Releases the lock and stops the sound if the object is disabled mid-effect.
        onReady();
    }
}
