/*
 * Slides a bottom panel up on the reward screen that offers a no-ads purchase and an AdJoe offer,
 * or an AdJoe "active" state once its daily ad-free reward has been reached. Start caches the two
 * button positions, snaps the panel closed and calls show, which decides what to show and how far
 * to open. A successful purchase moves the panel's image into the inventory and slides the panel
 * away.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using TMPro;

public class RewardScreenIAP : MonoBehaviour
{
    public TextMeshProUGUI Price;
    public GameObject Image;
    public GameObject AdJoe;
    public GameObject Buy;
    public GameObject AdJoeActive;

    RectTransform _rectTransform;
    CollectionItem _noAdsItem;

    /// <summary>
    /// Panel y positions: fully open for two offers, half open for one, and closed.
    /// </summary>
    const float half_open_pos = -474;
    const float full_open_pos = -555;
    const float close_pos = -365;

    /// <summary>
    /// Positions of the two button slots as laid out in the scene, read in Start.
    /// </summary>
    Vector3 _bottom_slot;
    Vector3 _top_slot;

    void Start()
    {
        _top_slot = AdJoe.GetComponent<RectTransform>().anchoredPosition;
        _bottom_slot = Buy.GetComponent<RectTransform>().anchoredPosition;

        _rectTransform = GetComponent<RectTransform>();
        _rectTransform.DOAnchorPosY(close_pos, 0.0f);

        _noAdsItem = ItemsAndCollections.getItem("no_ads");
        Price.text = _noAdsItem.dollars;

        show();
    }

    void show()
    {
        bool show_iap = true;
        bool show_adjoe = true;

        bool show_adjoe_active_state = false;

        // Nothing is shown to players who already own no-ads, when no ad ran last game and the
        // active state is not reached, or in scenes -2 and -4.
        if (Storage.HasNoAds)
            return;

        if (AdJoeHandler.HasReachedDailyAdFreeReward)
            show_adjoe_active_state = true;
        
        if (!CoreGameData.DidShowAdLastGame && !show_adjoe_active_state)
            return;
        

        if (CoreGameData.CurrentScene == -2)
            return;

        if(CoreGameData.CurrentScene == -4)
        {
            return;
        }

        if (!AdJoeHandler.CanShow)
            show_adjoe = false;

        float to = close_pos;

        // The active state replaces both offers, so only one element is shown and the panel opens
        // halfway.
        if (show_adjoe_active_state)
        {
            show_iap = false;
            show_adjoe = false;
        }

        if (!show_iap && !show_adjoe && !show_adjoe_active_state)
            return;

        if (show_iap && show_adjoe)
            to = full_open_pos;

        if (show_iap && !show_adjoe)
            to = half_open_pos;

        if (!show_iap && show_adjoe)
            to = half_open_pos;
        
        if (show_adjoe_active_state)
            to = half_open_pos;

        Buy.SetActive(show_iap);
        AdJoe.SetActive(show_adjoe);
        AdJoeActive.SetActive(show_adjoe_active_state);


        // With two offers both keep their scene positions; a single shown element is moved to the
        // bottom slot.
        if(to == full_open_pos)
        {
            
        }
        else if(show_iap)
        {
            Buy.GetComponent<RectTransform>().anchoredPosition = _bottom_slot;
        }
        else if(show_adjoe)
        {
            AdJoe.GetComponent<RectTransform>().anchoredPosition = _bottom_slot;
        }
        else if(show_adjoe_active_state)
        {
            AdJoeActive.GetComponent<RectTransform>().anchoredPosition = _bottom_slot;
        }

        // Slides open after one second with a slight overshoot.
        _rectTransform.DOAnchorPosY(to, 0.5f).SetDelay(1.0f).SetEase(Ease.OutBack);

        Track.Event("iap_panel_show", new Dictionary<string, object> {
            {"show_iap", show_iap},
            {"show_adjoe", show_adjoe},
            {"show_adjoe_active", show_adjoe_active_state}
        });
    }

    void hide()
    {
        _rectTransform.DOAnchorPosY(close_pos, 0.5f).SetEase(Ease.InCirc);
    }

    void OnEnable()
    {
        Debug.Log("onenable");
    }



    public void onBuyClick()
    {
        //make sure not to collect twice
        if (Storage.HasNoAds)
            return;

        // The price text without its dot is parsed as an integer, so "1.99" becomes 199.
        int amount = int.Parse(_noAdsItem.dollars.Replace(".", string.Empty));
        IAP.BuyProductID(_noAdsItem.id, OnPurchaseSuccess, onPurchaseFail, amount);
    }

    

    public void onAdJoeClick()
    {       
        AdJoeHandler.Show();
        Track.Event("adjoe_click", new Dictionary<string, object> {
            { "from", "reward_screen" }
        });
    }

    void onPurchaseFail()
    {
        Debug.Log("Purchase Failed");
        Track.Event("purchase_failed", new Dictionary<string, object> {
            { "reward", _noAdsItem.reward.Replace(':', '_') },
            { "from", "reward_screen" }
        });
    }

    void OnPurchaseSuccess(string obj)
    {
        // The image is moved to the global canvas keeping its world position and placed first
        // among its siblings, so it is not taken along when this panel hides.
        Image.transform.SetParent(GlobalUICanvas.Inst.transform, true);
        Image.transform.SetAsFirstSibling();
        InventoryController.Inst.addItem(_noAdsItem, Image);
        hide();

        Track.Event("purchase_success", new Dictionary<string, object> {
            { "reward", _noAdsItem.reward.Replace(':', '_') },
            { "from", "reward_screen" }
        });
    }
}
