/*
 * Rebuilds a short list of coin shop entries each time it opens and marks itself open with
 * GlobalUICanvas. On closing, it hides itself and runs the success callback. The panel is reported
 * closed from OnDisable, so it counts as closed only once the object is disabled.
 */
using UnityEngine;
using System;
using UnityEngine.UI;

public class MiniCoinShop : MonoBehaviour
{
    public GameObject Content;
    public GameObject ShopEntryPrefab;

    private Action _callback;

    public static MiniCoinShop Inst;

    public void Init()
    {
        MiniCoinShop.Inst = this;
    }

    public void Show(Action a_callBackSuccess)
    {
        gameObject.SetActive(true);
        _callback = a_callBackSuccess;
        reloadShopEntries();

        GlobalUICanvas.Inst.PanelIsOpen("minicoinshop");
    }

    void onButtonClicked() 
    {
        OnClose();
    }

    void reloadShopEntries() 
    {
        int shopEntryCount = 0;
        // Destroy takes effect at the end of the frame, so the old children still count in
        // childCount below; shopEntryCount records how many to subtract.
        foreach (Transform child in Content.transform) {
            GameObject.Destroy(child.gameObject);
            shopEntryCount++;
        }
        
        float childHeight = ShopEntryPrefab.GetComponent<LayoutElement>().preferredHeight;
        float space = Content.GetComponent<VerticalLayoutGroup>().spacing;

        addShopEntry("gold_ad");
        addShopEntry("gold_1000");
        addShopEntry("gold_5000");
        addShopEntry("gold_40000");

        RectTransform contentRect = Content.GetComponent<RectTransform>();
        Vector2 cSizeDelta = contentRect.sizeDelta;
        // For example, 4 old and 4 new children give (8 - 4) * 250 = 1000 for the content height.
        cSizeDelta.y = (Content.transform.childCount - shopEntryCount) * 250;
        contentRect.sizeDelta = cSizeDelta;
    }
	
	void addShopEntry(string a_id) {
		GameObject entry = GameObject.Instantiate(ShopEntryPrefab, Content.transform);
        ShopEntryController shopEntry = entry.GetComponent<ShopEntryController>();
        // Both callbacks passed here lead to OnClose.
        shopEntry.Init(ItemsAndCollections.getItem(a_id), "mini_coin_shop", onButtonClicked, onButtonClicked);
	}

    public void OnClose()
    {
        PopupEffect popupEffect = GetComponent<PopupEffect>();
        if (popupEffect != null)
        {
            popupEffect.disable();
        }
        
        // Runs whenever the shop closes through OnClose, not only after a purchase.
        if (_callback != null)
            _callback();
    }

    void OnDisable()
    {
        GlobalUICanvas.Inst.PanelIsClosed("minicoinshop");
    }
}
