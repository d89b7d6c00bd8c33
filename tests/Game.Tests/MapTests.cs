// The map: portals and the level start screen, the reward screen, collections and item detail, energy,
// potions, the coin globe and the gold by portals; each run from the map through the handlers a player uses.
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

public class MapTests
{
    // Boots to the map and collects the daily reward, as a player does on the first launch.
    internal static void ToMap()
    {
        Isolated.BootToMap();
        Launches.CloseDailyReward();
    }

    static Portal PortalAt(int land, int scene) => SceneController.Inst.mapController.map.GetComponentsInChildren<Portal>(true)
        .First(p => p._landIndex == land && p._sceneIndex == scene);

    static void TapPortal(int land, int scene)
    {
        Host.Tap(PortalAt(land, scene).gameObject);
        Host.RunFrames(30);
    }

    static LevelStartScreen StartScreen => SceneController.Inst.levelStartScreen.GetComponent<LevelStartScreen>();
    static RewardScreen Rewards => SceneController.Inst.rewardScreen.GetComponent<RewardScreen>();
    static string Hint => TutorialPopupSmall.Inst.gameObject.activeSelf ? TutorialPopupSmall.Inst.text.text : null;
    static string T(string id) => Translations.translate(id);
    static CollectionItemController Slot(string id) => Object.FindObjectsOfType<CollectionItemController>().First(c => c.id == id);

    // Reads a tutorial popup to its end, as the player taps Next.
    internal static void ReadTutorial()
    {
        while (TutorialPopup.Inst.gameObject.activeSelf && GlobalUICanvas.Inst.IsPanelOpen("tutorialpopup"))
        {
            Host.Tap(TutorialPopup.Inst.next.gameObject);
            Host.RunFrames(2);
        }
        Host.RunFrames(15);
    }

    // A won round's result as the map reads it (with the plays the core game counts), then the map.
    static void WinRound(int scene, bool starAdded = false)
    {
        Storage.addScenePlay(scene);
        Storage.ScenesStarted++;
        CoreGameData.CurrentScene = scene;
        CoreGameData.LastGameWasWon = true;
        CoreGameData.StarAdded = starAdded;
        SceneManager.LoadScene("map");
        Host.RunFrames(45);
    }

    static void StopReelAndClose()
    {
        Host.TapScreen(new Vector2(500, 500));
        Host.RunFrames(45);
        Host.Tap(Rewards.CloseButton.gameObject);
    }

    // Shows a reward on the reward screen and closes it.
    static void Grant(string reward)
    {
        SceneController.Inst.showRewardScreen(reward, RewardScreen.RewardSource.gift);
        Host.RunFrames(3);
        Assert.True(Rewards.CloseButton.gameObject.activeSelf);
        Host.Tap(Rewards.CloseButton.gameObject);
        Host.RunFrames(10);
    }

    // Time passes for a clock of Storage's (the last energy refill or the coin globe's start).
    static void Rewind(string clock, double minutes)
    {
        var field = typeof(Storage).GetField(clock, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static);
        field.SetValue(null, ((DateTime)field.GetValue(null)).AddMinutes(-minutes));
    }

    [Fact]
    public void A_portal_tap_opens_the_level_start_screen_and_Start_spends_energy_on_a_round() => Isolated.Run(() =>
    {
        ToMap();
        for (int i = 0; i < 10; i++) Storage.addScenePlay(0);
        TapPortal(0, 0);
        var screen = StartScreen;
        Assert.True(screen.gameObject.activeSelf);
        Assert.Equal("Portal 1", screen.header.text);
        // The portal's rewards, and its stars: ten plays earned the first.
        Assert.Equal(Storage.getPortalRewards(0).Select(r => ItemsAndCollections.getItem(r.Substring(5)).name),
            screen.panel.GetComponentsInChildren<RewardController>().Select(r => r.label.text));
        var bar = screen.ProgressBarController;
        Assert.Equal(new[] { bar.TextureStarOn, bar.TextureStarOff, bar.TextureStarOff }, bar.Stars.Select(s => s.GetComponent<RawImage>().texture));
        Assert.Equal("10", screen.energy.text);
        Host.Tap(screen.startButton.gameObject);
        Host.RunFrames(5);
        Assert.Equal(90, Storage.Energy);
        Assert.Equal(ReleaseConfig.CoreGameFolder, Host.ActiveSceneName);
    });

    [Fact]
    public void Portal_taps_that_do_not_start_a_round_say_why() => Isolated.Run(() =>
    {
        ToMap();
        // Too little energy: the energy screen instead; closing it still short starts nothing.
        Storage.addScenePlay(0);
        Storage.Energy = Storage.EnergyPerPlay - 1;
        TapPortal(0, 0);
        Assert.True(SceneController.Inst.EnergyScreen.gameObject.activeSelf);
        Assert.False(StartScreen.gameObject.activeSelf);
        ReadTutorial();
        Host.Tap(SceneController.Inst.EnergyScreen.transform.Find("Close").gameObject);
        Host.RunFrames(30);
        Assert.False(SceneController.Inst.EnergyScreen.gameObject.activeSelf || StartScreen.gameObject.activeSelf);
        Storage.Energy = Storage.MaxEnergy;
        // A locked portal; one in a locked land; one in an unlocked land that is not the current one.
        TapPortal(0, 3);
        Assert.Equal(T("map_portal_locked"), Hint);
        TapPortal(1, 0);
        Assert.Equal(T("tutorial_tap_portal_in_unlocked_land"), Hint);
        Storage.UnlockLand(1);
        SceneManager.LoadScene("map");
        Host.RunFrames(60);
        TapPortal(1, 0);
        Assert.Equal(T("tutorial_tap_portal_in_not_active_land"), Hint);
        Assert.False(StartScreen.gameObject.activeSelf);
        // The newest portal emptied: first the hint that it holds no rune stone, then it cannot be played.
        foreach (var reward in Storage.getPortalRewards(0)) Storage.removeRewardFromPortal(reward, 0);
        TapPortal(0, 0);
        Assert.False(StartScreen.gameObject.activeSelf);
        ReadTutorial();
        TapPortal(0, 0);
        var screen = StartScreen;
        Assert.True(screen.LevelEmptyText.activeSelf);
        Assert.Equal(T("level_start_empty_can_not_play"), screen.portal_is_empty.text);
        Assert.False(screen.startButton.gameObject.activeSelf || screen.playAnywayButton.gameObject.activeSelf);
        Host.PressKey(KeyCode.Escape);
        Host.RunFrames(30);
        Assert.False(screen.gameObject.activeSelf);
        // An empty portal behind the newest one can be played anyway.
        Storage.unlockScene(1);
        TapPortal(0, 0);
        Assert.Equal(T("level_start_empty_can_play"), screen.portal_is_empty.text);
        Host.Tap(screen.playAnywayButton.gameObject);
        Host.RunFrames(5);
        Assert.Equal(Storage.MaxEnergy - Storage.EnergyPerPlay, Storage.Energy);
        Assert.Equal(ReleaseConfig.CoreGameFolder, Host.ActiveSceneName);
    });

    [Fact]
    public void After_a_won_round_the_reward_reel_stops_on_the_reward_and_closing_grants_it() => Isolated.Run(() =>
    {
        ToMap();
        // The first portal's first round starts at once.
        TapPortal(0, 0);
        Assert.Equal(ReleaseConfig.CoreGameFolder, Host.ActiveSceneName);
        WinRound(0);
        Assert.Equal(T("tutorial_first_level_win"), TutorialPopup.Inst.text.text);
        ReadTutorial();
        Host.RunFrames(40);
        // The reel spins the portal's other rewards (padded with coins) past; a tap stops it on the reward won.
        var screen = Rewards;
        Assert.False(screen.CloseButton.gameObject.activeSelf);
        Assert.Equal(6, screen.rewardController.transform.parent.GetComponentsInChildren<RewardController>().Length);
        Host.TapScreen(new Vector2(500, 500));
        Host.RunFrames(45);
        Assert.True(screen.CloseButton.gameObject.activeSelf);
        // The first play of the first portal never gives its rune stone; the second always does.
        Assert.NotEqual("Rune Stone", screen.rewardController.label.text);
        Host.Tap(screen.CloseButton.gameObject);
        Host.RunSeconds(6);
        Assert.True(Storage.isSceneLocked(1));
        WinRound(0);
        screen = Rewards;
        Host.TapScreen(new Vector2(500, 500));
        Host.RunFrames(45);
        Assert.Equal("Rune Stone", screen.rewardController.label.text);
        Assert.True(screen.rewardController.label.gameObject.activeSelf);
        Assert.Equal(0, screen.rewardController.AnchoredPositionX);
        // Closing grants it: the rune stone leaves the portal and opens the next one.
        Host.Tap(screen.CloseButton.gameObject);
        Host.RunFrames(10);
        Assert.False(Storage.isRewardInPortal(0, "item:rune_stone"));
        Host.RunSeconds(6);
        Assert.False(Storage.isSceneLocked(1));
        Assert.False(PortalAt(0, 1).IsLocked);
    });

    [Fact]
    public void Each_reward_kind_lands_where_it_belongs() => Isolated.Run(() =>
    {
        ToMap();
        int coins = Storage.Coins, rings = Storage.CountInventoryItem("ring_fire");
        Storage.Energy = 50;
        SceneController.ProcessReward(null, "energy:20");
        Assert.Equal(70, Storage.Energy);
        Assert.True(Storage.isRewardInPortal(2, "item:lantern"));
        var kinds = new (string reward, Func<bool> landed)[]
        {
            ("coins:50", () => Storage.Coins == coins + 50),
            ("item:energy_50", () => Storage.CountInventoryItem("energy_50") == 1),
            ("item:ring_fire", () => Storage.CountInventoryItem("ring_fire") == rings + 1),
            ("item:gem_0", () => Storage.HasInventoryItem("gem_0")),
            // A mission item goes to the inventory as one and leaves every portal.
            ("item:lantern", () => Storage.HasInventoryItem("lantern", true) && Storage.findRewardInPortals("item:lantern") == -1),
            ("item:card_egg", () => Storage.HatchingIds().Contains(26)),
            ("item:potion_luck", () => Storage.hasPotionOfType(PotionType.luck) && PotionsController.Inst.Potions[0].IsActive),
            ("item:no_ads", () => Storage.HasNoAds),
            ("item:unlimited_energy", () => Storage.HasUnlimitedEnergy && Storage.Energy == Storage.MaxEnergy && SceneController.Inst.topBar.unlimitedIcon.activeSelf),
        };
        foreach (var (reward, landed) in kinds)
        {
            Grant(reward);
            ReadTutorial();
            Host.RunFrames(20);
            Assert.True(landed(), reward);
        }
        // A treasure chest skips the reward screen and opens the chest popup.
        SceneController.Inst.showRewardScreen("item:treasure_chest", RewardScreen.RewardSource.gift);
        Host.RunFrames(3);
        Assert.False(Rewards.gameObject.activeSelf);
        Assert.True(SceneController.Inst.TreasureChestPopup.activeSelf);
        Launches.NoExceptions();
    });

    [Fact]
    public void Progress_rewards_complete_collections_open_portals_and_a_new_star_gets_its_fanfare() => Isolated.Run(() =>
    {
        ToMap();
        // The item that completes a collection brings the collection's reward on a reward screen of its own.
        foreach (var id in new[] { "mushroom", "pinecone", "feather", "bird_nest" }) Storage.AddInventoryItem(id);
        int coins = Storage.Coins;
        Grant("item:acorn");
        Assert.True(Storage.IsCollectionComplete("Forest Treasures"));
        Assert.Equal(-1, Storage.findRewardInPortals("item:acorn"));
        Host.RunSeconds(3.5f);
        Assert.Equal("500 Coins", Rewards.rewardController.label.text);
        Host.Tap(Rewards.CloseButton.gameObject);
        Host.RunFrames(10);
        Assert.Equal(coins + 500, Storage.Coins);
        // After the first reward screen, the first portal's hint; only the first portal can be tapped then.
        Assert.Equal(T("tutorial_show_first_portal"), Hint);
        Assert.True(SceneController.Inst.OnlyAllowedToTapFirstPortal);
        // A rune stone opens the next portal with its animation; once all are open it pays 200 coins.
        Grant("item:rune_stone");
        Host.RunSeconds(6);
        Assert.False(Storage.isSceneLocked(1));
        Assert.False(PortalAt(0, 1).IsLocked);
        Assert.True(PortalAt(0, 1).smoke3.activeSelf);
        ReadTutorial();
        Storage.unlockScene(19);
        coins = Storage.Coins;
        Grant("item:rune_stone");
        Assert.Equal(coins + 200, Storage.Coins);
        // The round that earns a star: the star hides until the reward screen closes, then its fanfare plays.
        for (int i = 0; i < 9; i++) Storage.addScenePlay(0);
        WinRound(0, true);
        ReadTutorial();
        Host.RunFrames(40);
        var star = PortalAt(0, 0).star_middle;
        Assert.False(star.activeSelf);
        StopReelAndClose();
        Host.RunSeconds(1.5f);
        Assert.True(star.activeSelf);
        Assert.NotNull(star.GetComponent<StarFanfare>());
    });

    [Fact]
    public void The_collection_panel_shows_the_collections_and_an_item_can_be_bought_or_found() => Isolated.Run(() =>
    {
        ToMap();
        var top = SceneController.Inst.topBar;
        Host.Tap(top.collectionButton);
        Host.RunFrames(20);
        ReadTutorial();
        Assert.True(top.isPanelOpen);
        Assert.Equal(new[] { "Forest Treasures", "Old Tools", "Magic Relics" }, Object.FindObjectsOfType<CollectionController>().Select(c => c.Caption.text));
        // The acorn waits in the open first portal: a silhouette with its name; the mushroom's portal is locked: a question mark.
        Assert.True(Slot("acorn").label.gameObject.activeSelf);
        Assert.False(Slot("mushroom").label.gameObject.activeSelf);
        var detail = ItemDetail.Inst;
        Storage.Coins = 50;
        Host.Tap(Slot("acorn").button.gameObject);
        Host.RunFrames(15);
        Assert.True(detail.gameObject.activeSelf);
        Assert.Equal("Acorn", detail.title.text);
        Assert.Equal("100", detail.coins.text);
        // Too few coins: the coin shop opens; with enough, the item is bought and shown in colour.
        Host.Tap(detail.buy.gameObject);
        Host.RunFrames(15);
        Assert.True(GlobalUICanvas.Inst.IsPanelOpen("minicoinshop"));
        Assert.False(Storage.HasInventoryItem("acorn"));
        MissionTests.Tap(MiniCoinShop.Inst.transform.Find("Close").gameObject, 2);
        Storage.Coins = 1000;
        Host.Tap(detail.buy.gameObject);
        Host.RunSeconds(3);
        Assert.True(Storage.HasInventoryItem("acorn"));
        Assert.Equal(900, Storage.Coins);
        Assert.False(detail.gameObject.activeSelf);
        Assert.Equal(Color.white, Slot("acorn").itemImage.color);
        // Find: the panel closes and the item's portal opens its level start screen with the item highlighted.
        Storage.unlockScene(1);
        SceneController.Inst.collectionScreen.UpdateState();
        Host.Tap(Slot("mushroom").button.gameObject);
        Host.RunFrames(15);
        Host.Tap(detail.find.gameObject);
        Host.RunSeconds(2);
        Assert.False(top.isPanelOpen);
        Assert.False(detail.gameObject.activeSelf);
        Assert.True(StartScreen.gameObject.activeSelf);
        Assert.Equal("Portal 2", StartScreen.header.text);
        Assert.Contains(StartScreen.panel.GetComponentsInChildren<RewardController>(), r => r.label.text == "Mushroom" && r.Highlight);
        // Its back button closes it, and the map takes a portal tap again.
        Host.Tap(StartScreen.backButton.gameObject);
        Host.RunFrames(30);
        Assert.False(StartScreen.gameObject.activeSelf);
        Storage.addScenePlay(0);
        TapPortal(0, 0);
        Assert.True(StartScreen.gameObject.activeSelf);
    });

    [Fact]
    public void Item_details_open_only_for_known_items_locate_mission_rewards_and_sell_from_a_portal() => Isolated.Run(() =>
    {
        ToMap();
        var top = SceneController.Inst.topBar;
        var detail = ItemDetail.Inst;
        Host.Tap(top.collectionButton);
        Host.RunFrames(20);
        ReadTutorial();
        // An item nobody can find yet shows a question mark and opens nothing.
        Host.Tap(Slot("mushroom").button.gameObject);
        Host.RunFrames(5);
        Assert.False(detail.gameObject.activeSelf);
        // An item bought from a portal's level start screen leaves the portal.
        Host.Tap(top.collectionButton);
        Host.RunFrames(20);
        Storage.addScenePlay(0);
        Storage.Coins = 1000;
        TapPortal(0, 0);
        Host.Tap(StartScreen.panel.GetComponentsInChildren<RewardController>().First(r => r.label.text == "Acorn").button.gameObject);
        Host.RunFrames(15);
        Assert.False(StartScreen.gameObject.activeSelf);
        Assert.Equal("Acorn", detail.title.text);
        Host.Tap(detail.buy.gameObject);
        Host.RunFrames(15);
        Assert.True(Storage.HasInventoryItem("acorn"));
        Assert.False(Storage.isRewardInPortal(0, "item:acorn"));
        Assert.Equal(900, Storage.Coins);
        // A collection's reward that a mission gives: Find opens the mission.
        Storage.SetMissionProgress(0, 3);
        Storage.unlockScene(3);
        SceneController.Inst.collectionScreen.UpdateState();
        Host.Tap(top.collectionButton);
        Host.RunFrames(20);
        Host.Tap(Object.FindObjectsOfType<RewardController>().First(r => r.name == "item:card_egg").button.gameObject);
        Host.RunFrames(15);
        Assert.Equal("Creature Egg", detail.title.text);
        Host.Tap(detail.find.gameObject);
        Host.RunFrames(30);
        Assert.False(detail.gameObject.activeSelf);
        Assert.True(MissionPopup.Inst.gameObject.activeSelf);
        Assert.Contains("Mission: The Secret Map(1/4)", Host.Logs);
    });

    [Fact]
    public void Energy_refills_a_point_a_minute_while_running_and_across_launches() => Isolated.Run(() =>
    {
        var folder = Isolated.BootToMap();
        Storage.Energy = 50;
        Rewind("_lastEnergyUpdate", 3.5);
        Host.RunSeconds(8);
        Assert.Equal(53, Storage.Energy);
        Assert.StartsWith("53<", SceneController.Inst.topBar.energy_value.text);
        // The app closed for five minutes: the next launch refills what the time gave.
        PlayerPrefs.SetString("lastEnergyUpdate", DateTime.Now.AddMinutes(-5).ToBinary().ToString());
        Isolated.Relaunch(folder, () =>
        {
            Isolated.BootToMap();
            Assert.Equal(58, Storage.Energy);
            Assert.StartsWith("58<", SceneController.Inst.topBar.energy_value.text);
        });
    });

    [Fact]
    public void Energy_refill_counts_whole_minutes_stops_at_the_cap_and_unlimited_energy_keeps_it_full() => Isolated.Run(() =>
    {
        ToMap();
        Storage.Energy = 50;
        Rewind("_lastEnergyUpdate", 0.8);
        Host.RunSeconds(6);
        Assert.Equal(50, Storage.Energy);
        Storage.Energy = 95;
        Rewind("_lastEnergyUpdate", 10);
        Host.RunSeconds(6);
        Assert.Equal(Storage.MaxEnergy, Storage.Energy);
        // Unlimited energy: the top bar shows its sign, and a round's cost comes back at the next update.
        Storage.HasUnlimitedEnergy = true;
        SceneManager.LoadScene("map");
        Host.RunFrames(30);
        Assert.True(SceneController.Inst.topBar.unlimitedIcon.activeSelf);
        Assert.False(SceneController.Inst.topBar.energy_value.gameObject.activeSelf);
        TapPortal(0, 0);
        Assert.Equal(Storage.MaxEnergy - Storage.EnergyPerPlay, Storage.Energy);
        Host.RunSeconds(6);
        Assert.Equal(Storage.MaxEnergy, Storage.Energy);
    });

    [Fact]
    public void Potion_rewards_go_to_the_shelf_show_their_time_left_and_expire() => Isolated.Run(() =>
    {
        ToMap();
        Grant("item:potion_luck");
        ReadTutorial();
        Host.RunSeconds(2);
        var slot = PotionsController.Inst.Potions[0];
        Assert.True(slot.IsActive);
        Assert.Equal("potion_luck", slot.Potion.id);
        Assert.StartsWith("00:29:5", slot.Time.text);
        // The shelf's handle toggles it (the tutorial hid it, the shelf still counts it shown): down, then up.
        foreach (var y in new[] { -300f, 0f })
        {
            Host.Tap(PotionsController.Inst.transform.Find("Handle").gameObject);
            Host.RunFrames(20);
            Assert.Equal(y, PotionsController.Inst.GetComponent<RectTransform>().anchoredPosition.y);
        }
        // A tap on the slot shows the potion, whose close hides it again.
        Host.Tap(slot.gameObject);
        Host.RunFrames(10);
        Assert.Equal("Luck Potion", ItemDetail.Inst.title.text);
        Host.Tap(ItemDetail.Inst.close.gameObject);
        Host.RunFrames(10);
        Assert.False(ItemDetail.Inst.gameObject.activeSelf);
        slot.Potion.expirationDate = DateTime.Now.AddSeconds(-1);
        Host.RunSeconds(1.5f);
        Assert.False(slot.IsActive);
        Assert.Equal("00:00:00", slot.Time.text);
    });

    [Fact]
    public void Potions_add_energy_force_item_rewards_and_make_map_gold_certain_and_worth_more() => Isolated.Run(() =>
    {
        ToMap();
        foreach (var potion in new[] { "potion_energy", "potion_luck", "potion_coins" })
            Storage.addActivePotion(new Potion(potion, TimeSpan.FromHours(1)));
        SceneManager.LoadScene("map");
        Host.RunFrames(30);
        Assert.Empty(Object.FindObjectsOfType<MapGold>());
        // Energy potion: 9 more points for each minute it was active.
        Storage.Energy = 50;
        Rewind("_lastEnergyUpdate", 2.5);
        Host.RunSeconds(6);
        Assert.Equal(70, Storage.Energy);
        // Luck potion: of a portal's coins and item, the round's reward is the item.
        Storage.unlockScene(1);
        foreach (var filler in RewardParser.filler_rewards) Storage.removeRewardFromAllPortals(filler);
        Storage.removeRewardFromPortal("item:rune_stone", 1);
        Storage.addPortalReward("coins:50", 1, true);
        Assert.Equal(new[] { "item:mushroom", "coins:50" }, Storage.getPortalRewards(1));
        WinRound(1);
        // Coin potion: after a win, gold by each open portal; it waits while the reward screen locks the map.
        var gold = Object.FindObjectsOfType<MapGold>();
        Assert.Equal(2, gold.Length);
        int coins = Storage.Coins;
        Host.Tap(gold[0].gameObject);
        Host.RunFrames(5);
        Assert.Equal(coins, Storage.Coins);
        ReadTutorial();
        Host.RunFrames(40);
        Assert.Equal("Mushroom", Rewards.rewardController.label.text);
        StopReelAndClose();
        Host.RunSeconds(4);
        ReadTutorial();
        // Gold is worth 10 coins with the potion, 1 once it has expired (while full energy keeps it listed).
        coins = Storage.Coins;
        Host.Tap(gold[0].gameObject);
        Host.RunFrames(5);
        Assert.Equal(coins + 10, Storage.Coins);
        Storage.Energy = Storage.MaxEnergy;
        Storage.ActivePotions.First(p => p.type == PotionType.coins).expirationDate = DateTime.Now.AddSeconds(-1);
        Host.Tap(gold[1].gameObject);
        Host.RunFrames(5);
        Assert.Equal(coins + 11, Storage.Coins);
    });

    [Fact]
    public void The_coin_globe_opens_from_portal_10_fills_a_coin_a_minute_and_pays_out() => Isolated.Run(() =>
    {
        ToMap();
        var button = CoinGlobeButton.Inst;
        Host.Tap(button.gameObject);
        Host.RunFrames(10);
        Assert.Equal(T("coin_globe_locked"), Hint);
        Assert.False(button.CoinGlobe.activeSelf);
        Storage.unlockScene(9);
        Rewind("_CoinGlobeStartTime", 30.5);
        Host.Tap(button.gameObject);
        Host.RunFrames(10);
        var globe = button.CoinGlobe.GetComponentInChildren<CoinGlobe>();
        Assert.Equal("30 / 100", globe.CoinCounter.text);
        Assert.True(globe.CollectButton.gameObject.activeSelf);
        int coins = Storage.Coins;
        Host.Tap(globe.CollectButton.gameObject);
        Host.RunSeconds(1.5f);
        Assert.Equal(coins + 30, Storage.Coins);
        Assert.Equal(0, Storage.CoinsInGlobe);
        Assert.False(button.CoinGlobe.activeSelf);
    });

    [Fact]
    public void The_coin_globe_greys_out_while_locked_fills_while_open_and_alerts_when_full() => Isolated.Run(() =>
    {
        ToMap();
        var button = CoinGlobeButton.Inst;
        Assert.Equal(0, button.Desaturation1._Saturation);
        Assert.False(button.CoinAlert.activeSelf);
        Storage.unlockScene(9);
        Host.Tap(button.gameObject);
        Host.RunFrames(10);
        var globe = button.CoinGlobe.GetComponentInChildren<CoinGlobe>();
        Assert.Equal("0 / 100", globe.CoinCounter.text);
        Rewind("_CoinGlobeStartTime", 2.5);
        Host.RunSeconds(5);
        Assert.Equal("2 / 100", globe.CoinCounter.text);
        Host.PressKey(KeyCode.Escape);
        Host.RunFrames(15);
        Assert.False(button.CoinGlobe.activeSelf);
        // Full (100 coins with no stars yet): the button alerts on the next map.
        Rewind("_CoinGlobeStartTime", 500);
        SceneManager.LoadScene("map");
        Host.RunFrames(30);
        Assert.Equal(1, CoinGlobeButton.Inst.Desaturation1._Saturation);
        Assert.True(CoinGlobeButton.Inst.CoinAlert.activeSelf);
        Assert.Equal(Storage.MaxGlobeCoins, Storage.CoinsInGlobe);
    });

    [Fact]
    public void A_bonus_roll_after_a_rewarded_ad_spins_again_when_one_reward_is_left_in_the_portal() => Isolated.Run(() =>
    {
        ToMap();
        // Portal 0 is down to one filler: its rune stone used (portal 1 open) and its acorn owned.
        Storage.unlockScene(1);
        Storage.AddInventoryItem("acorn");
        var portals = PlayerPrefs.GetString("portalrewards0").Split(';');
        portals[0] = "item:ring_water";
        PlayerPrefs.SetString("portalrewards0", string.Join(";", portals));
        Storage.ForceInit();
        WinRound(0);
        ReadTutorial();
        Host.RunFrames(40);
        Host.TapScreen(new Vector2(500, 500));
        Host.RunFrames(45);
        Assert.Equal("Water Ring", Rewards.rewardController.label.text);
        // The ad is watched: the ring is granted, and the reel spins again for the filler that took its place.
        Host.Tap(Rewards.BonusButton.gameObject);
        Host.RunSeconds(3);
        Assert.Equal(1, Storage.CountInventoryItem("ring_water"));
        var second = ItemsAndCollections.getItem(RewardParser.getIdForReward(Storage.getPortalRewards(0).Single())).name;
        Assert.False(Rewards.CloseButton.gameObject.activeSelf);
        Host.TapScreen(new Vector2(500, 500));
        Host.RunFrames(45);
        Assert.Equal(second, Rewards.rewardController.label.text);
        Assert.False(Rewards.BonusButton.gameObject.activeSelf);
        Host.Tap(Rewards.CloseButton.gameObject);
        Host.RunFrames(10);
        Assert.False(Rewards.gameObject.activeSelf);
        Launches.NoExceptions();
    });

    [Fact]
    public void Gold_by_a_portal_after_a_won_round_is_tapped_for_coins() => Isolated.Run(() =>
    {
        ToMap();
        // A coin potion makes the gold certain.
        Storage.addActivePotion(new Potion("potion_coins", TimeSpan.FromHours(1)));
        WinRound(0);
        ReadTutorial();
        Host.RunFrames(40);
        StopReelAndClose();
        Host.RunSeconds(6);
        ReadTutorial();
        int coins = Storage.Coins;
        // A second tap while the coin flies away adds nothing.
        var gold = (Vector2)Camera.main.WorldToScreenPoint(Object.FindObjectOfType<MapGold>().transform.position);
        Host.TapScreen(gold);
        Host.TapScreen(gold);
        Host.RunFrames(30);
        Assert.Equal(coins + 10, Storage.Coins);
        Assert.Null(Object.FindObjectOfType<MapGold>());
    });

    [Fact]
    public void A_drag_scrolls_the_map_between_its_borders_and_opens_no_portal() => Isolated.Run(() =>
    {
        ToMap();
        var map = SceneController.Inst.mapController.map.transform;
        float y = map.position.y;
        // A drag down that starts on the first portal shows the map above; it is a pan, so the round does not start.
        var portal = (Vector2)Camera.main.WorldToScreenPoint(PortalAt(0, 0).transform.position);
        Host.Drag(portal, portal + new Vector2(0, -600), 20);
        Host.RunFrames(40);
        Assert.True(map.position.y < y - 10);
        Assert.True(MapPanAndZoom.Inst.isPanning());
        Assert.Equal("map", Host.ActiveSceneName);

        // Dragged on, the map stops with the top of the last land at the screen's top; it never moves sideways
        // (it fits the screen's width); dragged back, the land's bottom stops on the bottom bar (200 pixels high).
        for (int i = 0; i < 3; i++) Host.Drag(new Vector2(540, 1700), new Vector2(800, 200), 10);
        Host.RunFrames(100);
        var land = MapPanAndZoom.Inst.borders.bounds;
        Assert.Equal(Camera.main.ScreenToWorldPoint(new Vector3(0, Screen.height, 0)).y, land.max.y + land.size.y * (Storage.setCount - 1), 3);
        Assert.Equal(0, map.position.x, 3);
        for (int i = 0; i < 3; i++) Host.Drag(new Vector2(540, 200), new Vector2(540, 1700), 10);
        Host.RunFrames(100);
        Assert.Equal(Camera.main.ScreenToWorldPoint(new Vector3(0, 200, 0)).y, MapPanAndZoom.Inst.borders.bounds.min.y, 3);
    });
}
