/*
 * Sweeps a tornado across the scene that carries off the scene's extra items. Start takes those
 * items, moves the tornado linearly to x 6 over 8 s, blocks zoom, marks the ring occupied and
 * swaps the music for a storm sound. Each frame, items the tornado has passed start spiralling
 * around it while rising; when the sweep ends or the object is disabled, onComplete destroys the
 * caught items and the tornado and restores zoom, ring and sound.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

public class Tornado : MonoBehaviour {

    private List<GameObject> _items = new List<GameObject>();
    private List<FlyingItem> _flyingItems = new List<FlyingItem>();

	void Start () 
    {
        RingController.occupied = true;
        this.transform.localPosition = new Vector3(-5.5f, -4.5f, 0);
        this.transform.DOMoveX(6f, 8).SetEase(Ease.Linear).OnComplete(()=>
        {
            this.onComplete();
        });

        foreach (var item in Scene.Inst.extraItems) 
        {
            _items.Add( Scene.Inst.transform.Find(item.id).gameObject );
        }

        // Cleared so the items are not taken again.
        Scene.Inst.extraItems.Clear();
        Scene.Inst.panAndZoom.zoomOut(null);

        Scene.Inst.panAndZoom.allowZoom = false;

        SoundController.changeVolume("music", 0f, 0.5f);
        SoundController.playSound("storm", 1, -1f, 0.5f, 0f);
    }

    /// <summary>
    /// Only caught items are destroyed; items the tornado never reached stay in the scene.
    /// </summary>
    private void onComplete()
    {
        foreach (var item in _flyingItems) 
        {
            Destroy(item.item);
        }

        Destroy(this.gameObject);
        RingController.occupied = false;

        Scene.Inst.panAndZoom.allowZoom = true;

        SoundController.stopSound("storm", 0.5f);
        SoundController.changeVolume("music", -1f, 0.5f);
    }

	void Update () 
    {
		// Runs backwards so removing the current entry does not skip the next.
		for (var i = _items.Count-1; i >= 0; i--)
        {
            var item = _items[i];

            if(transform.position.x > item.transform.position.x)
            {
                _flyingItems.Add(new FlyingItem(item));
                _items.Remove(item);
            }
        }
        foreach (var item in _flyingItems) 
        {
            item.pos.y += Time.deltaTime * item.ySpeed;
            item.pos.x = Mathf.Cos(item.angle) * (item.radius) + this.transform.position.x;
            // Items circle the tornado: x swings by the radius and z by 1 while they rise at
            // ySpeed.
            item.pos.z = Mathf.Sin(item.angle) * (1) + this.transform.position.z;
            item.item.transform.position = item.pos;

            // Angle advances in radians per second, spin in degrees per second.
            item.angle += Time.deltaTime * item.angleSpeed;
            item.eulerAngles.z += item.rSpeed * Time.deltaTime;
            item.item.transform.eulerAngles = item.eulerAngles;
        }
	}

    private void OnDisable()
    {
        this.onComplete();
    }
}

/// <summary>
/// Holds one caught item's random motion: rise 2 to 6 units/s, orbit 5 to 7 rad/s, spin 100 to 500
/// deg/s, radius 1 to 3. The angle starts at π/2, where cos is 0, so the item starts at the
/// tornado's x with a z offset of 1.
/// </summary>
public class FlyingItem
{
    public GameObject item;
    public Vector3 pos;
    public float angle = Mathf.PI * 0.5f;
    public float angleSpeed;
    public float ySpeed;
    public Vector3 eulerAngles;
    public float rSpeed;
    public float radius;

    public FlyingItem(GameObject a_item)
    {
        item = a_item;
        pos = a_item.transform.position;
        ySpeed = UnityEngine.Random.Range(2f, 6f);
        angleSpeed = UnityEngine.Random.Range(5f, 7f);
        eulerAngles = new Vector3(0,0,0);
        rSpeed = UnityEngine.Random.Range(100f, 500f);
        radius = UnityEngine.Random.Range(1f, 3f);
    }
}
