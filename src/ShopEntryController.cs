using System;
using System.Collections.Generic;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One buyable entry of a shop list. The item is bought by its price: coins, a rewarded ad
/// (PRICE_AD) or an in-app purchase (PRICE_PURCHASE). An owned energy spell is used instead of
/// bought. a_onSuccess runs after the item was granted or used, a_onFail after a failed ad or
/// purchase or when the coin shop opened for too few coins closes; callers refresh or close their
/// screen with them.
/// </summary>
public class ShopEntryController : MonoBehaviour
{
    public Image Icon;
    public TextMeshProUGUI Title;
    public TextMeshProUGUI Description;
    public TextMeshProUGUI Price;
    public TextMeshProUGUI Count;
    public Button BuyButton;

    internal CollectionItem Item;
    private string _from;
    private Action _onSuccess;
    private Action _onFail;

    public void Init(CollectionItem a_item, string a_from, Action a_onSuccess, Action a_onFail)
    {
        Item = a_item;
        _from = a_from;
        _onSuccess = a_onSuccess;
        _onFail = a_onFail;

        Icon.sprite = ItemsInAtlas.Inst.getItemSprite(Item.id, false);
        Icon.gameObject.SetActive(true);
        Title.text = Item.name;
        Description.text = Item.description;

        int owned = Item.type == ItemType.currency ? 0 : Item.InventoryCount;
        Count.text = owned > 0 ? "x" + owned : string.Empty;

        bool canBuy = true;
        Price.color = Color.white;
        if (CanUse)
        {
            Price.text = Translations.translate("shop_use");
        }
        else if (Item.price == CollectionItem.PRICE_AD)
        {
            Price.text = Translations.translate("shop_watch_ad");
        }
        else if (Item.price == CollectionItem.PRICE_PURCHASE)
        {
            Price.text = Item.dollars;
            // A non-consumable that is already owned cannot be bought again.
            canBuy = !(Item.id == "no_ads" && Storage.HasNoAds);
        }
        else if (Item.hasPrice)
        {
            Price.text = Item.price.ToString();
            if (Item.price > Storage.Coins)
                Price.color = Color.red;
        }
        else
        {
            Price.text = string.Empty;
            canBuy = false;
        }

        // A potion is only offered while a shelf slot is free and no potion of its kind is active.
        if (Item.type == ItemType.potion && !Storage.canAddPotion(Item.id))
            canBuy = false;

        BuyButton.onClick.RemoveAllListeners();
        BuyButton.onClick.AddListener(OnBuy);
        BuyButton.gameObject.SetActive(canBuy);
    }

    public void AppendDescription(string a_text)
    {
        Description.text += a_text;
    }

    /// <summary>
    /// Energy spells (energy_50, energy_100) found as rewards wait in the inventory until used here.
    /// </summary>
    private bool CanUse
    {
        get { return Item.type == ItemType.energy && EnergyAmount > 0 && Storage.CountInventoryItem(Item.id) > 0; }
    }

    private int EnergyAmount
    {
        get
        {
            int amount;
            int.TryParse(Item.id.Substring(Item.id.LastIndexOf('_') + 1), out amount);
            return amount;
        }
    }

    public void OnBuy()
    {
        SoundController.playSound("click", 1, -1f, 0f, 0f, 1f);

        if (CanUse)
        {
            Storage.RemoveInventoryItem(Item.id);
            grant(RewardParser.makeEnergyReward(EnergyAmount));
            return;
        }

        switch (Item.price)
        {
            case CollectionItem.PRICE_AD:
                AdHandler.ShowRewardedAd(_from, "NEUTRAL", () => grant(ItemReward), fail, fail,
                    new KeyValuePair<string, string>("item", Item.id));
                break;
            case CollectionItem.PRICE_PURCHASE:
                // The price text "1.99" is sent as 199 cents, as the reward screen's no-ads offer does.
                int cents;
                int.TryParse(Item.dollars.Replace(".", string.Empty), out cents);
                IAP.BuyProductID(Item.id, a_item =>
                {
                    track("purchase_success");
                    grant(ItemReward);
                }, () =>
                {
                    track("purchase_failed");
                    fail();
                }, Mathf.Max(1, cents));
                break;
            case CollectionItem.PRICE_NONE:
                break;
            default:
                if (Item.price <= Storage.Coins)
                {
                    Storage.Coins -= Item.price;
                    track("buy_item");
                    grant(RewardParser.makeItemReward(Item.id));
                }
                else
                {
                    // Too few coins: the coin shop opens. When it closes, the entry's owner redraws its
                    // list (the fail callback), or the entry redraws itself when it has no owner's callback.
                    MiniCoinShop.Inst.Show(() =>
                    {
                        if (_onFail != null)
                            fail();
                        else if (this != null)
                            Init(Item, _from, _onSuccess, _onFail);
                    });
                }
                break;
        }
    }

    /// <summary>
    /// Ad and in-app items carry their own reward ("coins:1000", "item:no_ads"); without one the
    /// item itself is granted.
    /// </summary>
    private string ItemReward
    {
        get { return string.IsNullOrEmpty(Item.reward) ? RewardParser.makeItemReward(Item.id) : Item.reward; }
    }

    private void grant(string a_reward)
    {
        // A copy of the icon flies off with the reward, parented to the root so it outlives this list.
        GameObject image = Instantiate(Icon.gameObject, transform.root);
        image.transform.position = Icon.transform.position;
        SceneController.ProcessReward(image, a_reward);

        if (_onSuccess != null)
            _onSuccess();
    }

    private void fail()
    {
        if (_onFail != null)
            _onFail();
    }

    private void track(string a_event)
    {
        Track.Event(a_event, new Dictionary<string, object>
        {
            {"item", Item.id},
            {"from", _from},
            {"land", Storage.CurrentLand}
        });
    }

    internal void Flash()
    {
        transform.DOKill();
        transform.localScale = Vector3.one;
        transform.DOScale(1.1f, 0.25f).SetLoops(6, LoopType.Yoyo);
    }
}
