/*
 * Drives the item detail popup, which shows one collection item's picture, text and price and lets
 * the player buy it with coins or a rewarded ad, locate it in the collection, or close. Show
 * stores the caller's context, clears old button listeners, fills the view and adds fresh
 * listeners, then activates the popup. The stored flags (return to collection, the portal id,
 * mission, ring panel origin) are read again at close, find and buy time to decide where the
 * player goes next and which analytics source is logged. Buying hands a clone of the item image to
 * SceneController.ProcessReward as the flying reward, charges coins and counts the purchase.
 */
using TMPro;
using DG.Tweening;
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class ItemDetail : MonoBehaviour
{
    public Image itemImage;
    public TextMeshProUGUI coins;
    public TextMeshProUGUI title;
    public TextMeshProUGUI description;
    public TextMeshProUGUI notSearchable;
    public Button close;
    public Button find;
    public Button buy;
    public Button ad;

    private string _id;
    private CollectionItem _collectionItem;
    /// <summary>
    /// Set by Init, so callers reach the single popup through this field.
    /// </summary>
    public static ItemDetail Inst;
    private bool _returnToCollectionscreen;
    private Mission _return_to_mission;
    private int _portalId;
    private bool _openedFromLevelStartScreen;
    private bool _fromGameRingPanelController = false;

    public void Init()
    {
        Inst = this;
        gameObject.SetActive(false);
    }

    /// <summary>
    /// A portal id other than -1 marks the popup as opened from the level start screen, which
    /// changes the not searchable rule, closing, and buying.
    /// </summary>
    internal void Show(string a_id, bool a_returnToCollectionscreen = true, bool a_isFindable = true, bool a_canBuy = true, Mission a_return_to_mission = null, bool a_is_collection_reward = false, int a_portalId = -1, bool a_fromGameRingPanelController = false)
    {
        _id = a_id;
        _portalId = a_portalId;
        _returnToCollectionscreen = a_returnToCollectionscreen;
        _collectionItem = ItemsAndCollections.getItem(a_id);
        _return_to_mission = a_return_to_mission;
       
        _fromGameRingPanelController = a_fromGameRingPanelController;

        _openedFromLevelStartScreen = _portalId != -1;

        // Removing listeners first keeps a second Show from stacking handlers on top of the ones
        // from the previous Show.
        cleanup();

        itemImage.sprite = ItemsInAtlas.Inst.getItemSprite(a_id,false);
        itemImage.gameObject.SetActive(true); 

        title.text = _collectionItem.name;
        description.text = _collectionItem.description;
        ad.onClick.AddListener(onAd);
        ad.gameObject.SetActive(false);

        buy.onClick.AddListener(onBuy);
        if (a_canBuy)
        {
            prepareForCanBuy();
        }
        else
        {
            prepareForCannotBuy();
        }

        if (a_isFindable)
        {
            find.gameObject.SetActive(true);
            notSearchable.gameObject.SetActive(false);
           
            find.onClick.AddListener(onFind);
        }
        else
        {
            find.gameObject.SetActive(false);

            // The hint shows only when the item is not owned, the popup was not opened from a
            // portal, the item is an egg or mission item, and it is not a collection reward; any
            // one of these hides it.
            bool showNotFindable = true;
            if (Storage.HasInventoryItem(a_id)) showNotFindable = false;
            if (_openedFromLevelStartScreen) showNotFindable = false;
            if (_collectionItem.type != ItemType.egg && _collectionItem.type != ItemType.missionitem) showNotFindable = false;
            if (a_is_collection_reward)
            {
                showNotFindable = false;
            }

            notSearchable.gameObject.SetActive(showNotFindable);
        }
        close.onClick.AddListener(onClose);

        gameObject.SetActive(true);

        if (SceneManager.GetActiveScene().name == ReleaseConfig.CoreGameFolder)
        {

        }
        else if (SceneManager.GetActiveScene().name == "map")
        {
            TopBar.itemsViewed++;
        }

        // Paired with PanelIsClosed in OnDisable.
        GlobalUICanvas.Inst.PanelIsOpen("details");

    }
    /// <summary>
    /// Equal amounts count as enough, so a price of 50 with 50 coins buys.
    /// </summary>
    private bool hasEnoughCoins => _collectionItem.price <= Storage.Coins;

    /// <summary>
    /// With too few coins the price turns red; in the core game scene the buy button is hidden and
    /// the ad button appears only when a rewarded ad is ready, while elsewhere the buy button stays
    /// and reads get coins, so onBuy opens the coin shop.
    /// </summary>
    private void prepareForCanBuy()
    {
        coins.text = string.Empty + _collectionItem.price;
        coins.transform.parent.gameObject.SetActive(true);

        if (hasEnoughCoins)
        {
            coins.color = Color.white;
            buy.gameObject.SetActive(true);
            buy.GetComponentInChildren<TextMeshProUGUI>().text = Translations.translate("item_detail_screen_buy");
        }
        else
        {
            coins.color = Color.red;

            if (SceneManager.GetActiveScene().name == ReleaseConfig.CoreGameFolder)
            {
                if (FGLEnhance.IsRewardedAdReady("NEUTRAL"))
                {

                    buy.gameObject.SetActive(false);
                    ad.gameObject.SetActive(true);

                }
                else
                {
                    buy.gameObject.SetActive(false);


                }
            }
            else
            {
                buy.gameObject.SetActive(true);
                buy.GetComponentInChildren<TextMeshProUGUI>().text = Translations.translate("item_detail_screen_get_coins");
            }
        }
    }

    private void prepareForCannotBuy()
    {
        buy.gameObject.SetActive(false);
        coins.transform.parent.gameObject.SetActive(false);
    }
    private void onAd()
    { 
        showRewardedAd();
    }
    /// <summary>
    /// When opened from a portal, the portal id is handed back to SceneController.onLevelStart so
    /// the level start step resumes.
    /// </summary>
    private void onClose()
    {
        if (_returnToCollectionscreen) TopBar.Inst.Open();

        if (_openedFromLevelStartScreen)
            SceneController.Inst.onLevelStart(_portalId);

        cleanup();
    }

    private void onFind()
    {
        TopBar.Inst.Close();
        CollectionScreen.Inst.locateItem(_id);
        cleanup();

        TopBar.itemsFound++;
        TopBar.Inst.LogCollectionData();
    }

    private void onBuy()
    {
        Debug.Log("onBuy");
        onBuy2();
    }
    /// <summary>
    /// a_force_from_ad lets a granted rewarded ad buy the item without the coin check or the coin
    /// charge.
    /// </summary>
    void onBuy2(bool a_force_from_ad = false)
    { 
        if (hasEnoughCoins || a_force_from_ad)
        {
            // The clone placed over the original is what the reward flow animates; the original is
            // hidden so only one image is seen.
            GameObject item_clone = Instantiate(itemImage.gameObject, gameObject.transform.parent);
            item_clone.transform.position = itemImage.transform.position;
            itemImage.gameObject.SetActive(false);

            if (_returnToCollectionscreen)
            {
                //way to find out if it's a collection that's won?

                string collection = ItemsAndCollections.CollectionRewardFor(_id, out _, out _);
                // A non-empty collection name means this item wins a collection, so the automatic
                // return to the collection screen is dropped.
                if (collection != string.Empty)
                {
                    _returnToCollectionscreen = false;
                }
            }

            SceneController.ProcessReward(item_clone, RewardParser.makeItemReward(_id));

            // Coins are charged once: here when a TopBar exists, else in the next branch only when
            // opened from the game ring panel.
            if (!a_force_from_ad && TopBar.Inst != null)
                Storage.Coins -= _collectionItem.price;
            
            //fix bug where if you buy from hidden object that is launched from shop question you will not have coins away
            else if (_fromGameRingPanelController && !a_force_from_ad) 
            {
                // Without a TopBar instance, a purchase from the game ring panel is charged here
                // instead of above.
                Storage.Coins -= _collectionItem.price;
            }

            if (_openedFromLevelStartScreen)
            {
                // The bought item is removed from the portal's rewards and the portal's empty
                // state is refreshed.
                Storage.removeRewardFromPortal(RewardParser.makeItemReward(_id), _portalId);
                MapController.Inst.GetPortal(_portalId).GetComponent<Portal>().updateEmptyState();
            }

            string from_screen = "details";
            if (_openedFromLevelStartScreen) from_screen = "portal";

            // This check comes last, so a game ring panel origin overrides portal in the logged
            // source.
            if (_fromGameRingPanelController)
            {
                from_screen = "hogame";
            }

            string evt_name = "buy_item";
            Dictionary<string, object> data = new Dictionary<string, object>();
            data.Add("from", from_screen);
            data.Add("land", Storage.CurrentLand);
            data.Add("type", _collectionItem.type);
            data.Add("item", _collectionItem.id);
            Track.Event(evt_name, data);

            TopBar.itemsBought++;

            TopBar.Inst.LogCollectionData();

            

            if (_return_to_mission != null)
            {
                MissionPopup.Inst.show(_return_to_mission, null);

            }else if (_returnToCollectionscreen && !TopBar.Inst.isPanelOpen)
            {
                // The collection screen reopens after a two second delay, only when no TopBar
                // panel is already open.
                DOVirtual.DelayedCall(2f, () =>
                {

                    TopBar.Inst.Open();
                });
            }
        }
        else
        {
            // With too few coins the coin shop opens and gets updateScreen as its callback; the
            // early return keeps the popup open and its listeners in place.
            MiniCoinShop.Inst.Show(updateScreen);

            return;
        }
        GetComponent<PopupEffect>().disable();
        cleanup();
    }

    private void updateScreen()
    {
        //If bought coin, just reprepare screen.

        prepareForCanBuy();
    }

    /// <summary>
    /// Listeners are removed from every button but not the popup's visibility; Show, close, find
    /// and buy all call this.
    /// </summary>
    private void cleanup()
    {
        close.onClick.RemoveAllListeners();
        buy.onClick.RemoveAllListeners();
        find.onClick.RemoveAllListeners();
        buy.onClick.RemoveAllListeners();
        ad.onClick.RemoveAllListeners();
    }

    private void OnDisable()
    {
        GlobalUICanvas.Inst.PanelIsClosed("details");
        cleanup();

    }

    void showRewardedAd()
    {

        // Both failure callbacks go to OnRewardFail; success buys through onBuy2(true).
        AdHandler.ShowRewardedAd("ho_game", "NEUTRAL", OnRewardGranted, OnRewardFail, OnRewardFail, default(KeyValuePair<string, string>));
        

    }

    /// <summary>
    /// Hides the ad button and closes the popup with nothing bought.
    /// </summary>
    void OnRewardFail()
    {
        ad.gameObject.SetActive(false);
        GetComponent<PopupEffect>().disable(); 
    }

    void OnRewardGranted()
    { 
        ad.gameObject.SetActive(false);
        onBuy2(true);
        GetComponent<PopupEffect>().disable();
        
    }



}
