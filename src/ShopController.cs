using System.Collections.Generic;
using TMPro;
using UnityEngine;

/// <summary>
/// The map's shop screen. Init starts the store; Open lists the buyable items of one tab:
/// "energy" (energy spells, unlimited energy and potions) or "currency" (coin packs, no ads).
/// </summary>
public class ShopController : MonoBehaviour
{
    public static ShopController Inst;

    public GameObject Content;
    public GameObject ShopEntryPrefab;
    public TextMeshProUGUI Caption;

    /// <summary>
    /// Ids of items that reached the inventory since the shop was last shown; their entries flash.
    /// </summary>
    public List<string> ItemsRecentlyChanged { get; } = new List<string>();

    private string _tab = "energy";
    private readonly List<ShopEntryController> _entries = new List<ShopEntryController>();

    public void Init()
    {
        Inst = this;

        // The products were registered by ItemsAndCollections while the items were read.
        IAP iap = GetComponent<IAP>();
        if (iap == null)
            iap = gameObject.AddComponent<IAP>();
        iap.Init(null);

        gameObject.SetActive(false);
    }

    public void Open(string a_tab)
    {
        _tab = a_tab;
        gameObject.SetActive(true);
        GlobalUICanvas.Inst.PanelIsOpen("shop");
        reloadShopEntries();
    }

    public void Flash(string a_id)
    {
        foreach (ShopEntryController entry in _entries)
            if (entry.Item.id.Contains(a_id) || entry.Item.type.ToString() == a_id)
                entry.Flash();
    }

    private bool isInTab(CollectionItem a_item)
    {
        string tab = a_item.type == ItemType.potion ? "energy" : a_item.type.ToString();
        return tab == _tab;
    }

    private void reloadShopEntries()
    {
        // Destroy is deferred to the end of the frame, so old entries are counted to keep them out
        // of the content height.
        int oldCount = 0;
        foreach (Transform child in Content.transform)
        {
            Destroy(child.gameObject);
            oldCount++;
        }
        _entries.Clear();

        Caption.text = Translations.translate("shop_tab_" + _tab);

        foreach (CollectionItem item in ItemsAndCollections.collectionItems)
        {
            if (!isInTab(item) || (!item.hasPrice && item.InventoryCount == 0))
                continue;

            GameObject go = Instantiate(ShopEntryPrefab, Content.transform);
            ShopEntryController entry = go.GetComponent<ShopEntryController>();
            entry.Init(item, "shop", reloadShopEntries, reloadShopEntries);
            _entries.Add(entry);
            if (ItemsRecentlyChanged.Contains(item.id))
                entry.Flash();
        }
        ItemsRecentlyChanged.Clear();

        RectTransform rt = Content.GetComponent<RectTransform>();
        Vector2 size = rt.sizeDelta;
        size.y = (Content.transform.childCount - oldCount) * 250;
        rt.sizeDelta = size;
    }

    public void OnClose()
    {
        GetComponent<PopupEffect>().disable();
    }

    private void OnDisable()
    {
        GlobalUICanvas.Inst.PanelIsClosed("shop");
    }
}
