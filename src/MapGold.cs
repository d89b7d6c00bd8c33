/*
 * A spinning collectible coin on the map: Start gives it a random orientation and spin rates, and
 * Update turns it each frame. A tap while the map is not locked pays out 1 coin, or 10 with the
 * coins potion, shows the amount, and flies the coin up before destroying it.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;

public class MapGold : MonoBehaviour
{
    public GameObject gold;
    public TextMeshPro Value1;
    public TextMeshPro Value2;

    float rotZSpeed;
    float rotYSpeed;
    void Start()
    {
        var angles = gold.transform.localEulerAngles;
        angles.y = Random.Range(0f, 360f);
        angles.z = Random.Range(0f, 360f);
        gold.transform.localEulerAngles = angles;
        // Y spin is 60 to 140 degrees per second in a random direction, and Z spin is anywhere
        // from -200 to 200.
        rotYSpeed = Random.Range(60f, 140f);
        if (Random.value > 0.5f)
        {
            rotYSpeed *= -1;
        }
        rotZSpeed = Random.Range(-200f, 200f);
        // The value labels stay hidden until the coin is collected.
        Value1.gameObject.SetActive(false);
        Value2.gameObject.SetActive(false);
    }

    void Update()
    {
        var angles = gold.transform.localEulerAngles;
        angles.z += Time.deltaTime * rotZSpeed;
        angles.y += Time.deltaTime * rotYSpeed;
        gold.transform.localEulerAngles = angles;
    }

    void OnMouseDown()
    {
        if (!MapPanAndZoom.locked)
        {
            // The coin takes one tap: its collider goes off while it flies away.
            GetComponent<Collider>().enabled = false;
            gold.transform.DOMoveY(transform.position.y + 10, 0.3f).SetEase(Ease.InCirc).OnComplete(() =>
            {
                Destroy(gameObject);
            });
            var goldVal = 1;
            if (Storage.hasPotionOfType(PotionType.coins))
            {
                goldVal = 10;
            }
            Storage.Coins += goldVal;
            Value1.text = "+" + goldVal;
            Value2.text = "+" + goldVal;
            Value1.gameObject.SetActive(true);
            Value2.gameObject.SetActive(true);
        }
    }
}
