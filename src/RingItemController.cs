/*
 * Shows one ring type's icon and the owned count from Storage, and passes button clicks, with this
 * instance, to the callback given in Init.
 */
using System;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class RingItemController : MonoBehaviour
{
    public Image itemImage;
    public TextMeshProUGUI label;
    public Button button;

    private string _id;
    public string Id {
        get {
            return _id;
        }
    }

    private Action<RingItemController> _callback;
    public bool showWhen0;
    internal void Init(string a_id, Action<RingItemController> a_callback) {
        _callback = a_callback;
        this._id = a_id;
        itemImage.sprite = ItemsInAtlas.Inst.getItemSprite(Id);
        UpdateRing(false);
        button.onClick.AddListener(OnClick);
    }

    private void OnClick() {
        _callback(this);
    }

    internal void UpdateRing(bool useAnim) {

        int count = Storage.CountInventoryItem(Id);
        if (count == 0) {
            // Owning zero shows a plus sign and a half-transparent icon.
            label.text = "+";            
        } else {
            label.text = "" + count;
        }

        Color c = Color.white;
        if(count>0) {
            c.a = 1.0f;
        }
        else {
            c.a = 0.5f;
        }

        itemImage.color = c;
        if(useAnim) {
            // Two yoyo loops scale the label's parent up to 2 and back again over 0.6 seconds.
            label.transform.parent.transform.DOScale(2, 0.3f).SetLoops(2, LoopType.Yoyo);
        }
    }
}
