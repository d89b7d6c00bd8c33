/*
 * Drives the game's shops, energy screen and ad flow through UI taps and frame stepping, after
 * each test boots to the map in isolation. Helpers find a shop entry by the item name it displays,
 * tap a buy button only after checking that it is shown, play portal 0 with the tester menu's
 * skip, and open the reward screen's purchase panel. Each test first writes Storage and
 * ReleaseConfig values such as coins, energy, scenes started and the interstitial cool-down. It
 * then asserts on coins, energy, money spent, the ads logged in FGLEnhance.ShownAds and the
 * purchases logged in UnityPurchasing.PurchasesStarted.
 */
using System.Linq;
using io.adjoe.sdk;
using TMPro;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.SceneManagement;
using Xunit;

public class ShopTests
{
    /// <summary>The live entry of a shop list that shows the item (entries show the item's name).</summary>
    static ShopEntryController Entry(Component screen, string id)
    {
        string name = ItemsAndCollections.getItem(id).name;
        // Passing true includes inactive entries. When several entries show the name, Last returns
        // the final one in hierarchy order, and it throws if none matches, so an item missing from
        // the list fails the test.
        return screen.GetComponentsInChildren<ShopEntryController>(true).Last(e => e.Title.text == name);
    }

    /// <summary>Taps an entry's buy button, which is shown.</summary>
    static void Buy(ShopEntryController entry)
    {
        // An owned no-ads item hides its button, for example, so tapping it blindly would prove
        // nothing.
        Assert.True(entry.BuyButton.gameObject.activeSelf);
        Host.Tap(entry.BuyButton.gameObject);
    }

    static LevelStartScreen StartScreen => SceneController.Inst.levelStartScreen.GetComponent<LevelStartScreen>();

    /// <summary>Portal 0 from the map, through a round the tester menu skips, to the level-end screen's Next and back to the map.</summary>
    static void PlayRound()
    {
        // The secret menu is opened first because FindObjectOfType only returns active objects,
        // and the console has to be found before onSkipHO can be pressed.
        MapController.Inst.onSecretMenuShow();
        Launches.Press(Object.FindObjectOfType<DeveloperConsole>(), nameof(DeveloperConsole.onSkipHO));
        SceneController.Inst.onLevelStart(0);
        Host.RunFrames(2);
        Host.Tap(StartScreen.startButton.gameObject);
        // RunUntil returns false when its limit runs out, and the assertion turns that into a
        // failure instead of a wait that never ends.
        Assert.True(Host.RunUntil(() => LevelEndScreenController.Inst != null && LevelEndScreenController.Inst.gameObject.activeInHierarchy, 300));
        Host.Tap(LevelEndScreenController.Inst.next.gameObject);
        Assert.True(Host.RunUntil(() => Host.ActiveSceneName == "map" && SceneController.Inst != null, 300));
    }

    /// <summary>After a won round: the first-win tutorial is closed, then the reward screen opens with its purchase panel.</summary>
    static RewardScreenIAP RewardScreenPanel()
    {
        // The tutorial gets frames to appear before it is read. GetComponentInChildren(true) finds
        // the panel even while it is inactive.
        Host.RunFrames(30);
        MapTests.ReadTutorial();
        Assert.True(Host.RunUntil(() => SceneController.Inst.rewardScreen.activeInHierarchy, 120));
        Host.RunFrames(60);
        return SceneController.Inst.rewardScreen.GetComponentInChildren<RewardScreenIAP>(true);
    }

    /// <summary>
    /// Only entries starting with "interstitial" are counted, so rewarded entries such as
    /// "rewarded:NEUTRAL" are left out. The count covers every ad shown so far in the test.
    /// </summary>
    static int Interstitials => FGLEnhance.ShownAds.Count(a => a.StartsWith("interstitial"));

    [Fact]
    public void Shop_tabs_buy_with_coins_and_with_an_ad_and_an_IAP_entry_answers_unpaid() => Isolated.Run(() =>
    {
        Isolated.BootToMap();
        Storage.Coins = 1000;
        var shop = SceneController.Inst.shop;
        shop.Open("energy");
        Host.RunFrames(2);
        Assert.Equal("Energy", shop.Caption.text);
        var flask = Entry(shop, "energy_50");
        Assert.Equal("150", flask.Price.text);
        Assert.Equal("2.99", Entry(shop, "unlimited_energy").Price.text);
        Buy(flask);
        Host.RunFrames(30);
        // Bought with coins, the flask waits in the inventory and its entry offers to use it.
        Assert.Equal(850, Storage.Coins);
        // The entry is looked up again instead of reusing flask, so the check reads whichever
        // entry now shows the item.
        flask = Entry(shop, "energy_50");
        Assert.Equal(("Use", "x1"), (flask.Price.text, flask.Count.text));

        shop.Open("currency");
        Host.RunFrames(2);
        Assert.Equal("Coins", shop.Caption.text);
        Assert.Equal("Watch Ad", Entry(shop, "gold_ad").Price.text);
        Buy(Entry(shop, "gold_ad"));
        Host.RunFrames(30);
        // The rewarded ad adds 100 to the 850 left over: 850 + 100 = 950.
        Assert.Equal(950, Storage.Coins);
        Assert.Contains("rewarded:NEUTRAL", FGLEnhance.ShownAds);

        Buy(Entry(shop, "gold_1000"));
        Host.RunFrames(30);
        // The product id is GameStart.Identifier plus "." plus the item id. Single also asserts
        // that exactly one purchase was started.
        Assert.Equal(GameStart.Identifier + ".gold_1000", UnityPurchasing.PurchasesStarted.Single());
        // The purchase is never paid, so coins stay at 950 and money spent stays at 0.
        Assert.Equal((950, 0), (Storage.Coins, Storage.MoneySpent));
        Assert.True(shop.gameObject.activeSelf);
        Assert.DoesNotContain(Host.Logs, l => l.StartsWith("Exception"));
    });

    [Fact]
    public void Energy_screen_sells_energy_and_quick_charges_after_a_rewarded_ad() => Isolated.Run(() =>
    {
        Isolated.BootToMap();
        Storage.Coins = 1000;
        // With energy at 0, starting a level opens the energy screen in place of the level start
        // screen.
        Storage.Energy = 0;
        SceneController.Inst.onLevelStart(0);
        Host.RunFrames(5);
        var screen = SceneController.Inst.EnergyScreen;
        Assert.True(screen.gameObject.activeInHierarchy);
        Assert.False(SceneController.Inst.levelStartScreen.activeSelf);
        Assert.True(screen.QuickChargeButton.activeSelf);

        // A flask bought with coins leaves the screen open (still no energy); used, it fills up and the level start follows.
        Buy(screen.Entry1);
        Host.RunFrames(5);
        // The coins drop by 150 (1000 to 850), but energy stays 0 until the flask is used.
        Assert.Equal((850, 0), (Storage.Coins, Storage.Energy));
        Assert.Equal("Use", screen.Entry1.Price.text);
        Buy(screen.Entry1);
        Host.RunFrames(45);
        Assert.Equal(50, Storage.Energy);
        Assert.False(screen.gameObject.activeSelf);
        Assert.True(SceneController.Inst.levelStartScreen.activeSelf);

        Host.Tap(StartScreen.backButton.gameObject);
        Host.RunFrames(30);
        // Energy is emptied again and the level restarted so that the energy screen reopens for
        // the quick charge. Coins stay at 850, so the charge is free.
        Storage.Energy = 0;
        SceneController.Inst.onLevelStart(0);
        Host.RunFrames(5);
        Host.Tap(screen.QuickChargeButton);
        Host.RunFrames(45);
        // The quick charge gives half of the maximum energy.
        Assert.Equal(50, Storage.Energy);
        Assert.Equal(850, Storage.Coins);
        Assert.False(screen.gameObject.activeSelf);
        Assert.True(SceneController.Inst.levelStartScreen.activeSelf);
    });

    [Fact]
    public void An_interstitial_follows_a_round_when_allowed_and_rewarded_ads_take_each_outcomes_path() => Isolated.Run(() =>
    {
        Isolated.BootToMap();
        Storage.ScenesStarted = ReleaseConfig.NoInterstitialsFirstPlays;
        ReleaseConfig.SecondsBetweenInterstitialAds = 0;
        PlayRound();
        Assert.Equal(1, Interstitials);
        // The reward screen after a round with an ad offers the no-ads purchase and the adjoe offer wall.
        var panel = RewardScreenPanel();
        Assert.True(panel.Buy.activeSelf && panel.AdJoe.activeSelf);
        Assert.Equal(-555f, panel.GetComponent<RectTransform>().anchoredPosition.y);
        Assert.Equal("1.99", panel.Price.text);

        // Right after an ad the cool-down holds the next one back.
        ReleaseConfig.SecondsBetweenInterstitialAds = 180;
        PlayRound();
        Assert.Equal(1, Interstitials);

        // Rewarded ads: declined or unavailable, the quick charge gives nothing and the energy screen stays; granted, it charges.
        Storage.Energy = 0;
        SceneController.Inst.onLevelStart(0);
        Host.RunFrames(5);
        var screen = SceneController.Inst.EnergyScreen;
        // The first tap shows an ad that is not watched to the end; the second tap finds no ad
        // available, so nothing is shown. That is why exactly one rewarded entry is logged.
        FGLEnhance.RewardedAdWatchedToEnd = false;
        Host.Tap(screen.QuickChargeButton);
        Host.RunFrames(5);
        FGLEnhance.RewardedAdAvailable = false;
        Host.Tap(screen.QuickChargeButton);
        Host.RunFrames(5);
        Assert.Equal(0, Storage.Energy);
        Assert.True(screen.gameObject.activeSelf);
        Assert.Equal(1, FGLEnhance.ShownAds.Count(a => a.StartsWith("rewarded")));
        // Both flags are set back to true so the third tap is granted and charges 50 energy.
        FGLEnhance.RewardedAdAvailable = FGLEnhance.RewardedAdWatchedToEnd = true;
        Host.Tap(screen.QuickChargeButton);
        Host.RunFrames(30);
        Assert.Equal(50, Storage.Energy);
        Assert.False(screen.gameObject.activeSelf);
    });

    [Fact]
    public void Too_few_coins_open_the_coin_shop_and_enough_coins_buy() => Isolated.Run(() =>
    {
        Isolated.BootToMap();
        // Item detail from a portal's reward: 10 coins are too few for the acorn (100).
        Storage.Coins = 10;
        SceneController.Inst.onLevelStart(0);
        Host.RunFrames(5);
        // The ?. keeps rewards with no sprite from throwing while the acorn is searched for.
        Host.Tap(StartScreen.GetComponentsInChildren<RewardController>(true).First(r => r.itemImage.sprite?.name == "acorn").button.gameObject);
        Host.RunFrames(5);
        var detail = ItemDetail.Inst;
        Assert.Equal("Get Coins", detail.buy.GetComponentInChildren<TextMeshProUGUI>().text);
        Host.Tap(detail.buy.gameObject);
        Host.RunFrames(5);
        var coinShop = MiniCoinShop.Inst;
        Assert.True(coinShop.gameObject.activeInHierarchy);
        // The coin shop must list exactly these four items, in this order.
        Assert.Equal(new[] { "gold_ad", "gold_1000", "gold_5000", "gold_40000" }.Select(id => ItemsAndCollections.getItem(id).name),
            coinShop.GetComponentsInChildren<ShopEntryController>(true).Select(e => e.Title.text));
        Buy(Entry(coinShop, "gold_ad"));
        Host.RunFrames(30);
        // The coin shop closes and the detail, still open, can now buy.
        Assert.Equal(110, Storage.Coins);
        Assert.False(coinShop.gameObject.activeInHierarchy);
        Assert.True(detail.gameObject.activeInHierarchy);
        Assert.Equal("Buy", detail.buy.GetComponentInChildren<TextMeshProUGUI>().text);
        Host.Tap(detail.buy.gameObject);
        Host.RunFrames(30);
        Assert.Equal((10, 1), (Storage.Coins, ItemsAndCollections.getItem("acorn").InventoryCount));
        Assert.False(detail.gameObject.activeInHierarchy);

        // The element shop of the cards scene: too few coins lead to the coin shop, enough buy the element.
        SceneManager.LoadScene("cards");
        Host.RunFrames(30);
        var elementShop = CardScreen.Inst.MiniCardShop;
        // Init with an Egg fills the element shop. The first entry's title is mapped back to a
        // collection item id so its count can be checked afterwards.
        elementShop.Init(new Egg(12));
        Host.RunFrames(3);
        var entry = elementShop.GetComponentsInChildren<ShopEntryController>(true).First();
        string element = ItemsAndCollections.collectionItems.First(i => i.name == entry.Title.text).id;
        Buy(entry);
        Host.RunFrames(5);
        Assert.True(MiniCoinShop.Inst.gameObject.activeInHierarchy);
        // Find returns null when there is no child named "Close", so the tap would then throw.
        Host.Tap(MiniCoinShop.Inst.transform.Find("Close").gameObject);
        Host.RunFrames(30);
        Storage.Coins = 1000;
        Buy(elementShop.GetComponentsInChildren<ShopEntryController>(true).First());
        Host.RunFrames(30);
        // With 1000 coins the element costs 100: 1000 - 100 = 900, and one element is owned.
        Assert.Equal((900, 1), (Storage.Coins, Storage.CountElement(element)));
        Assert.DoesNotContain(Host.Logs, l => l.StartsWith("Exception"));
    });

    [Fact]
    public void A_paid_purchase_grants_its_item_and_raises_money_spent_and_no_ads_stops_interstitials() => Isolated.Run(() =>
    {
        Isolated.BootToMap();
        Storage.ScenesStarted = ReleaseConfig.NoInterstitialsFirstPlays;
        ReleaseConfig.SecondsBetweenInterstitialAds = 0;
        PlayRound();
        var panel = RewardScreenPanel();
        // Unpaid, the no-ads offer grants nothing; the adjoe button opens the offer wall.
        Host.Tap(panel.Buy);
        Host.RunFrames(5);
        Assert.False(Storage.HasNoAds);
        Host.Tap(panel.AdJoe);
        Host.RunFrames(2);
        Assert.Equal(1, Adjoe.OfferwallShownCount);

        UnityPurchasing.TestPaysPurchases = true;
        Host.Tap(panel.Buy);
        Host.RunFrames(5);
        Assert.True(Storage.HasNoAds);
        Assert.Equal(199, Storage.MoneySpent);
        SceneController.Inst.shop.Open("currency");
        Host.RunFrames(2);
        // Once no-ads is owned, its shop entry hides the buy button.
        Assert.False(Entry(SceneController.Inst.shop, "no_ads").BuyButton.gameObject.activeSelf);
        int coins = Storage.Coins;
        Buy(Entry(SceneController.Inst.shop, "gold_1000"));
        Host.RunFrames(5);
        Assert.Equal((coins + 1000, 199 + 99), (Storage.Coins, Storage.MoneySpent));

        Host.Tap(SceneController.Inst.shop.transform.Find("Close").gameObject);
        Host.RunFrames(30);
        PlayRound();
        // Even with the threshold met and a cool-down of 0, no-ads keeps the interstitial count at
        // 1 after another round.
        Assert.Equal(1, Interstitials);
    });

    [Fact]
    public void Interstitials_wait_for_the_first_plays_the_cool_down_and_the_adjoe_ad_free_reward() => Isolated.Run(() =>
    {
        Isolated.BootToMap();
        ReleaseConfig.SecondsBetweenInterstitialAds = 0;
        // One short of NoInterstitialsFirstPlays blocks interstitials; reaching it allows them.
        Storage.ScenesStarted = ReleaseConfig.NoInterstitialsFirstPlays - 1;
        Assert.False(Storage.canPlayInterstitial);
        Storage.ScenesStarted++;
        Assert.True(Storage.canPlayInterstitial);
        // A rewarded ad restarts the cool-down as well.
        ReleaseConfig.SecondsBetweenInterstitialAds = 180;
        SceneController.Inst.shop.Open("currency");
        // The rewarded coin ad restarts the 180-second cool-down, and setting the cool-down to 0
        // allows interstitials again.
        Buy(Entry(SceneController.Inst.shop, "gold_ad"));
        Host.RunFrames(5);
        Assert.False(Storage.canPlayInterstitial);
        ReleaseConfig.SecondsBetweenInterstitialAds = 0;
        Assert.True(Storage.canPlayInterstitial);
        // Starting a level asks adjoe whether today's ad-free reward is reached.
        Adjoe.DailyAdFreeRewardReached = true;
        SceneController.Inst.onLevelStart(0);
        Host.RunFrames(2);
        Host.Tap(StartScreen.startButton.gameObject);
        Host.RunFrames(2);
        Assert.False(Storage.canPlayInterstitial);
    });

    [Fact]
    public void Restore_purchases_runs_on_ios_and_is_not_offered_elsewhere() => Isolated.Run(() =>
    {
        Isolated.BootToMap();
        var settings = SettingsScreen.Inst;
        settings.Show();
        // The default platform is not iOS, so the restore button stays hidden.
        Assert.False(settings.RestorePurchases.activeSelf);

        // Both Application.platform and ReleaseConfig.IsIos are set, and Show is called again so
        // the button's visibility is worked out anew.
        Application.platform = RuntimePlatform.IPhonePlayer;
        ReleaseConfig.IsIos = true;
        settings.Show();
        Assert.True(settings.RestorePurchases.activeSelf);
        MissionTests.Tap(settings.RestorePurchases, 2);
        // The restore run is proven only by the log line it writes.
        Assert.Contains(Host.Logs, l => l.StartsWith("RestorePurchases continuing: True"));
    });
}
