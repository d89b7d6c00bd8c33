// Slips that gave wrong results, each shown through the game's own calls.
using System;
using System.Linq;
using UnityEngine;
using Xunit;

public class SlipTests
{
    /// <summary>Saves the energy timestamp as if the last update was the given time ago, then reloads the save as a launch does.</summary>
    static void RelaunchAfter(TimeSpan ago, params Potion[] potions)
    {
        PlayerPrefs.SetString("lastEnergyUpdate", (DateTime.Now - ago).ToBinary().ToString());
        PlayerPrefsX.SetStringArray("activepotions", potions.Select(p => p.getStorageString()).ToArray());
        Storage.ForceInit();
    }

    [Fact]
    public void Stars_of_the_newest_unlocked_land_count_toward_the_total_and_the_globe_cap() => Isolated.Run(() =>
    {
        Isolated.BootToMap();
        Assert.Equal(0, Storage.UnlockedLands);
        for (int i = 0; i < Storage.StarPoints[0]; i++) Storage.addScenePlay(0, 0);
        Assert.Equal(1, Storage.TotalStars);
        Assert.Equal(Storage.CoinGlobeMinCoins + Storage.CoinGlobeExtraCoinsPerStar, Storage.MaxGlobeCoins);
    });

    [Fact]
    public void Time_spent_at_full_energy_is_not_refilled_after_spending() => Isolated.Run(() =>
    {
        Isolated.BootToMap();
        Assert.True(Storage.IsEnergyFull);
        RelaunchAfter(TimeSpan.FromHours(1));
        Storage.Energy -= 10;
        Host.RunSeconds(Storage.ENERGY_REFRESH_INTERVAL + 1);
        Storage.ForceInit();
        Assert.Equal(Storage.MaxEnergy - 10, Storage.Energy);
    });

    [Fact]
    public void An_expired_potion_does_not_hide_the_energy_potion_after_it() => Isolated.Run(() =>
    {
        Isolated.BootToMap();
        Storage.Energy = 0;
        RelaunchAfter(TimeSpan.FromMinutes(5.5),
            new Potion("potion_luck", TimeSpan.FromMinutes(-1)), new Potion("potion_energy", TimeSpan.FromMinutes(20)));
        // 5 whole minutes: 1 point a minute plus 9 a minute from the energy potion; the expired one is gone.
        Assert.Equal(5 * (Storage.NORMAL_ENERGY_PER_UPDATE + Storage.POTION_ENERGY_PER_UPDATE), Storage.Energy);
        Assert.Equal(new[] { "potion_energy" }, Storage.ActivePotions.Select(p => p.id));
    });

    [Fact]
    public void Clearing_or_restoring_progress_replaces_the_active_potions() => Isolated.Run(() =>
    {
        Isolated.BootToMap();
        Storage.addActivePotion(new Potion("potion_luck", TimeSpan.FromMinutes(30)));
        Storage.ClearAll(SerializePlayerPrefs.PlayerPrefsString);
        Assert.Single(Storage.ActivePotions);
        Host.Tap(Launches.OpenTesterMenu().GetComponentInChildren<ResetButton>().gameObject);
        Host.RunFrames(2);
        Assert.Empty(Storage.ActivePotions);
    });

    [Fact]
    public void The_first_play_of_a_lands_first_portal_sends_the_postback() => Isolated.Run(() =>
    {
        Isolated.BootToMap();
        // The postback is logged only with InfluenceMedia on (the data has it off).
        ReleaseConfig.UseInfluenceMedia = true;
        Storage.addScenePlay(0, 1);
        Assert.Contains(Host.Logs, l => l.Contains("InfluenceMedia: ") && l.EndsWith("event=LEVEL_UNLOCKED_" + Portal.RealPortalNumber(0, 1)));
    });

    [Fact]
    public void Tester_menu_remove_ads_removes_ads() => Isolated.Run(() =>
    {
        Isolated.BootToMap();
        Launches.Press(Launches.OpenTesterMenu(), nameof(DeveloperConsole.onRemoveAds));
        Assert.True(Storage.HasNoAds);
    });

    [Fact]
    public void A_ring_granted_by_a_rewarded_ad_in_a_round_costs_nothing() => Isolated.Run(() =>
    {
        Isolated.BootToMap();
        CoreGameData.CurrentScene = 0;
        SceneController.Inst.onStartLevel();
        Assert.True(Host.RunUntil(() => HiddenObjectGame.Inst != null && Host.ActiveSceneName == ReleaseConfig.CoreGameFolder, 300));
        Host.RunFrames(30);
        var ring = HiddenObjectGame.Inst.RingPanel.transform.Find("ring_water").GetComponent<RingItemController>();
        Assert.Equal("+", ring.label.text);
        // Too few coins for the ring: the item detail offers a rewarded ad instead of buying.
        Storage.Coins = ItemsAndCollections.getItem("ring_water").price - 1;
        Host.Tap(ring.button.gameObject);
        Host.RunFrames(3);
        Assert.True(ItemDetail.Inst.ad.gameObject.activeInHierarchy);
        Host.Tap(ItemDetail.Inst.ad.gameObject);
        Host.RunFrames(30);
        Assert.Equal("1", ring.label.text);
        Assert.Equal(ItemsAndCollections.getItem("ring_water").price - 1, Storage.Coins);
    });

    [Fact]
    public void Locating_an_owned_item_scrolls_to_its_collection_slot() => Isolated.Run(() =>
    {
        Isolated.BootToMap();
        // The acorn is won at portal 0, so it is in the inventory and in no portal or mission.
        CoreGameData.CurrentScene = 0;
        SceneController.Inst.showRewardScreen("item:acorn", RewardScreen.RewardSource.game);
        Host.RunSeconds(3);
        Host.Tap(SceneController.Inst.rewardScreen.GetComponent<RewardScreen>().CloseButton.gameObject);
        Host.RunSeconds(3);
        CollectionScreen.Inst.scrollRect.verticalNormalizedPosition = 0.5f;
        CollectionScreen.Inst.locateItem("acorn");
        Host.RunFrames(5);
        // The list scrolls to the acorn's collection (the first, at the top) and its slot pulses.
        Assert.DoesNotContain(Host.Logs, l => l.StartsWith("Exception"));
        Assert.Equal(1f, CollectionScreen.Inst.scrollRect.verticalNormalizedPosition);
        Assert.True(GameObject.Find("acorn").transform.Find("Item").localScale.x > 1f);
    });

    [Fact]
    public void Fiona_points_to_land_0_when_the_current_land_is_done() => Isolated.Run(() =>
    {
        Isolated.BootToMap();
        // Land 1 is current and done short of its creatures (so its gem is not ready): every portal
        // open and emptied, 5 stars, its missions finished. Land 0 still has locked portals.
        PlayerPrefs.SetString("portalrewards1", "");
        Storage.ForceInit();
        Storage.UnlockLand(1);
        Storage.CurrentLand = 1;
        Storage.unlockScene(19, 1);
        for (int i = 0; i < 5 * Storage.StarPoints[0]; i++) Storage.addScenePlay(i / Storage.StarPoints[0], 1);
        foreach (var mission in Missions.getLandMissions(1)) mission.CurrentStep = mission.MissionSteps.Count;
        Assert.True(Storage.isSceneLocked(1, 0));
        Launches.CloseDailyReward();
        Host.TapScreen(Camera.main.WorldToScreenPoint(SceneController.Inst.mapController.Fiona.transform.position));
        Host.RunFrames(3);
        Assert.Equal(Translations.translate("fiona_play_other_land"), FionaPopup.Inst.text.text);
    });

    [Fact]
    public void A_fractional_card_offset_reads_the_same_in_a_decimal_comma_locale() => Isolated.Run(() =>
    {
        Isolated.BootToMap();
        // The cards' data with an offset of 0.25, read where the locale writes it 0,25.
        var folder = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "hog-tests", Guid.NewGuid().ToString("N"));
        System.IO.Directory.CreateDirectory(folder);
        System.IO.File.WriteAllText(System.IO.Path.Combine(folder, "dg_monsters.xml"),
            System.IO.File.ReadAllText(System.IO.Path.Combine(Resources.Root, "dg_monsters.xml")).Replace("offset=\"0\"", "offset=\"0.25\""));
        Resources.Root = folder;
        Resources.UnloadUnusedAssets();
        System.Globalization.CultureInfo.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
        CardDatas.CardDict = null;
        CardDatas.Init();
        Assert.Equal(0.25f, CardDatas.CardDictByIndex[26].offset);
    });
}
