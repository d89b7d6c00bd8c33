/*
 * Tests for the lands' travel gems, Fiona's hints and the daily reward. Every test runs inside
 * Isolated.Run, so static state starts fresh, and boots to the map first. The tests set up save
 * state through Storage, reaching its non-public members by reflection through Call. They then
 * drive the UI with taps and frame runs and check the popups' texts. The daily reward tests keep
 * the boot folder and relaunch on it, and they back-date PlayerPrefs play dates between launches
 * to stand in for passing days.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>Lands, Fiona's hints and the daily reward.</summary>
public class LandTests
{
    /// <summary>
    /// Reaches static methods whatever their access by matching the name and the number of
    /// arguments, then invokes with no target. The first match is taken, so overloads with the same
    /// argument count cannot be told apart.
    /// </summary>
    static object Call(Type type, string method, params object[] args) => type
        .GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic)
        .First(m => m.Name == method && m.GetParameters().Length == args.Length).Invoke(null, args);

    /// <summary>Takes every reward but the filler ones out of the land's portals, as if all were found.</summary>
    static void EmptyPortals()
    {
        // Walks portal indices 0 to 19, keeping filler rewards, so no portal holds anything left
        // to find, including its rune stone.
        for (int i = 0; i < 20; i++)
            foreach (var reward in (List<string>)Call(typeof(Storage), "getPortalRewards", i, -1, false))
                if (!(bool)Call(typeof(RewardParser), "isFiller", reward))
                    Call(typeof(Storage), "removeRewardFromPortal", reward, i, -1);
    }

    /// <summary>
    /// The frames after the tap let the popup or scroll animation the tap starts finish before the
    /// caller asserts.
    /// </summary>
    static void Tap(GameObject go, int frames = 30)
    {
        Host.Tap(go);
        Host.RunFrames(frames);
    }

    /// <summary>Taps Fiona and gives her hint.</summary>
    static string AskFiona()
    {
        // Taps the screen point where the camera draws Fiona, then asserts the popup opened so a
        // missing hint fails here rather than on a stale text.
        Host.TapScreen(Camera.main.WorldToScreenPoint(MapController.Inst.Fiona.transform.position));
        Host.RunFrames(30);
        Assert.True(FionaPopup.Inst.gameObject.activeSelf);
        return FionaPopup.Inst.text.text;
    }

    static void CloseTutorials()
    {
        // Five taps at most, stopping as soon as the popup closes, so a popup that never closes
        // cannot loop forever.
        for (int i = 0; i < 5 && TutorialPopup.Inst.gameObject.activeSelf; i++) Tap(TutorialPopup.Inst.next.gameObject);
    }

    /// <summary>
    /// Callers pass more frames when following the hint scrolls the map, as with 200 below.
    /// </summary>
    static void FollowFiona(int frames = 60) => Tap(FionaPopup.Inst.next.gameObject, frames);

    /// <summary>
    /// Only log lines that begin with "Exception" count as failures.
    /// </summary>
    static void NoExceptions() => Assert.DoesNotContain(Host.Logs, l => l.StartsWith("Exception"));

    /// <summary>
    /// gem_0 plus 20 plays of portal 0 meet the first land's needs: ten plays earn a star, so 20
    /// plays give the 2 stars shown as "2/2". The first land asks for no creatures, so that row
    /// stays hidden.
    /// </summary>
    [Fact]
    public void The_land_gem_and_stars_open_the_next_land_and_the_land_name_switches_lands() => Isolated.Run(() =>
    {
        Isolated.BootToMap();
        Launches.CloseDailyReward();
        Storage.AddItem(ItemsAndCollections.getItem("gem_0"));
        for (int i = 0; i < 20; i++) Storage.addScenePlay(0);
        Tap(LandGemController.Inst.gameObject);
        var travel = TravelRequirements.Inst;
        Assert.True(travel.gameObject.activeSelf);
        Assert.Equal("1/1", travel.text_gems.text);
        Assert.Equal("2/2", travel.text_stars.text);
        Assert.False(travel.CreaturesData.activeSelf);
        Assert.Equal("Travel", travel.ButtonCaption.text);
        // The caption's parent object is the button itself.
        Tap(travel.ButtonCaption.transform.parent.gameObject);
        Assert.Equal(1, Storage.UnlockedLands);
        Assert.Equal("The way to the next land is open. Off we go!", TutorialPopup.Inst.text.text);
        // Closing the message scrolls up to the new land, whose name offers to enter it.
        Tap(TutorialPopup.Inst.next.gameObject, 200);
        var landName = MapController.Inst.LandNameController;
        Assert.Equal("Crystal Caves", landName.label.text);
        // Once the next land is open, the gem and its holder are hidden.
        Assert.False(LandGemController.Inst.transform.parent.gameObject.activeSelf);
        Tap(landName.EnterLandButton.gameObject, 60);
        Assert.Equal(1, Storage.CurrentLand);
        Assert.Equal("map", Host.ActiveSceneName);
        // Scrolling back down to the first land, its name's button leads there.
        MapController.Inst.centerOnPortal(5, true, 0);
        // 200 frames let the scroll back to the first land settle before the land name is read.
        Host.RunFrames(200);
        landName = MapController.Inst.LandNameController;
        Assert.Equal("Enchanted Forest", landName.label.text);
        Tap(landName.EnterLandButton.gameObject, 60);
        Assert.Equal(0, Storage.CurrentLand);
        NoExceptions();
    });

    /// <summary>
    /// With nothing met, both counts carry the red colour markup and the button reads Close.
    /// Tapping it unlocks nothing and shows no travel message.
    /// </summary>
    [Fact]
    public void Travel_requirements_show_what_is_missing_and_the_last_land_says_so() => Isolated.Run(() =>
    {
        Isolated.BootToMap();
        Launches.CloseDailyReward();
        Tap(LandGemController.Inst.gameObject);
        var travel = TravelRequirements.Inst;
        Assert.Equal("<color=\"red\">0/1", travel.text_gems.text);
        Assert.Equal("<color=\"red\">0/2", travel.text_stars.text);
        Assert.Equal("Close", travel.ButtonCaption.text);
        Tap(travel.ButtonCaption.transform.parent.gameObject);
        Assert.Equal(0, Storage.UnlockedLands);
        Assert.False(TutorialPopup.Inst.gameObject.activeSelf);

        // In the second land, creature cards count too: its gem, 5 stars and 2 cards.
        Storage.UnlockLand(1);
        Storage.CurrentLand = 1;
        Storage.AddItem(ItemsAndCollections.getItem("gem_1"));
        // i % 5 spreads the 50 plays as 10 on each of portals 0 to 4, one star apiece, which gives
        // the "5/5".
        for (int i = 0; i < 50; i++) Storage.addScenePlay(i % 5);
        Host.LoadScene("map");
        Host.RunFrames(60);
        // The cards are still at 0 of 2, so the next-land arrows stay off.
        Assert.False(MapController.Inst.Arrows.activeSelf);
        // Tapped where it shows, the gem opens its requirements, not the download button in the last land's end titles.
        Host.TapScreen(Camera.main.WorldToScreenPoint(LandGemController.Inst.transform.position));
        Host.RunFrames(30);
        travel = TravelRequirements.Inst;
        Assert.Equal("5/5", travel.text_stars.text);
        Assert.Equal("<color=\"red\">0/2", travel.text_creatures.text);
        Assert.Equal("Close", travel.ButtonCaption.text);
        Tap(travel.ButtonCaption.transform.parent.gameObject);
        // Two cards bring the creature count to 2/2. The arrows are only checked after the map
        // reloads, because the map evaluates them on its start.
        Storage.AddCard(0);
        Storage.AddCard(1);
        // Met on the map's start, the next-land arrows light up.
        Host.LoadScene("map");
        Host.RunFrames(60);
        Assert.True(MapController.Inst.Arrows.activeSelf);
        Tap(LandGemController.Inst.gameObject);
        Assert.Equal("Travel", TravelRequirements.Inst.ButtonCaption.text);
        Tap(TravelRequirements.Inst.ButtonCaption.transform.parent.gameObject);
        // Land 1 is the last one here, so Travel gives the last-land message instead of opening a
        // land, and the arrows turn off.
        Assert.Equal("You reached the last land. Download updates to get more lands.", TutorialPopup.Inst.text.text);
        Assert.False(MapController.Inst.Arrows.activeSelf);
        NoExceptions();
    });

    /// <summary>
    /// On a fresh save the first hint is the rune stone portal. Portal headers count from 1, so
    /// scene index 0 shows as "Portal 1".
    /// </summary>
    [Fact]
    public void Fiona_shows_the_portal_with_a_rune_stone() => Isolated.Run(() =>
    {
        Isolated.BootToMap();
        Launches.CloseDailyReward();
        Assert.Equal("Play this portal to find a rune stone.", AskFiona());
        Assert.Equal("Show me", FionaPopup.Inst.nextButtonText.text);
        FollowFiona();
        Assert.False(FionaPopup.Inst.gameObject.activeSelf);
        Assert.True(SceneController.Inst.levelStartScreen.activeSelf);
        Assert.Equal("Portal 1", SceneController.Inst.levelStartScreen.GetComponent<LevelStartScreen>().header.text);
        NoExceptions();
    });

    [Fact]
    public void Fiona_leads_to_missions_and_when_energy_is_short_to_the_shop() => Isolated.Run(() =>
    {
        Isolated.BootToMap();
        Launches.CloseDailyReward();
        // With portal 1 open and the rune stone gone from every portal, the rune stone hint no
        // longer comes first and the mission hint does.
        Storage.unlockScene(1);
        Call(typeof(Storage), "removeRewardFromAllPortals", RewardParser.RuneReward, -1);
        Assert.Equal("Someone needs your help.", AskFiona());
        FollowFiona();
        Assert.Equal("Sage", MissionPopup.Inst.characterName.text);
        MissionPopup.Inst.onClose();
        Host.RunFrames(60);
        var mission = Missions.getMission(0, 1);
        // At step 1, with the lantern in the inventory, the hint turns to delivering it. Skip
        // closes the popup without following it.
        mission.CurrentStep = 1;
        Storage.AddItem(ItemsAndCollections.getItem("lantern"));
        Assert.Equal("SAGE is waiting for the Old Lantern. Bring it over.", AskFiona());
        Tap(FionaPopup.Inst.skip.gameObject);

        // Out of energy with nothing else to do: coins for a flask, a flask, or the coin shop.
        mission.CurrentStep = 3;
        Storage.Energy = 0;
        // The 100 coins from the daily reward do not bring up the flask hint, but 150 do, so the
        // coin shop comes first.
        Assert.Equal("Get some coins in the shop.", AskFiona());
        FollowFiona();
        Assert.True(ShopController.Inst.gameObject.activeSelf);
        Assert.Equal("Coins", ShopController.Inst.Caption.text);
        Tap(ShopController.Inst.transform.Find("Close").gameObject);
        Storage.Coins = 150;
        Assert.Equal("Buy an energy flask to refill your energy.", AskFiona());
        Tap(FionaPopup.Inst.skip.gameObject);
        Storage.AddItem(ItemsAndCollections.getItem("energy_50"));
        Assert.Equal("Use an energy flask to refill your energy.", AskFiona());
        // Following the use-a-flask hint opens the shop on its Energy page rather than the Coins
        // page.
        FollowFiona();
        Assert.Equal("Energy", ShopController.Inst.Caption.text);
        NoExceptions();
    });

    [Fact]
    public void With_the_portals_emptied_Fiona_gives_a_rune_stone_then_leads_to_the_eggs() => Isolated.Run(() =>
    {
        Isolated.BootToMap();
        Launches.CloseDailyReward();
        // With only fillers left there is no rune stone to find, so Fiona gives one herself.
        // Closing its reward screen opens portal index 1.
        EmptyPortals();
        Assert.Equal("Here, take this rune stone as a gift.", AskFiona());
        Assert.Equal("Take it", FionaPopup.Inst.nextButtonText.text);
        FollowFiona();
        var screen = SceneController.Inst.rewardScreen.GetComponent<RewardScreen>();
        Assert.True(screen.gameObject.activeSelf);
        Tap(screen.CloseButton.gameObject, 150);
        Assert.False(Storage.isSceneLocked(1));
        Assert.Equal("tutorial_first_portal_unlock".translate(), TutorialPopup.Inst.text.text);
        Tap(TutorialPopup.Inst.next.gameObject);
        // The first reward screen's hint then points at portal 0 alone, until the map loads again.
        Host.LoadScene("map");
        Host.RunFrames(60);

        // Every portal open and emptied, every mission done: an egg that can hatch is next.
        Storage.unlockScene(19);
        EmptyPortals();
        Missions.getMission(0, 1).CurrentStep = 3;
        Missions.getMission(0, 3).CurrentStep = 4;
        Storage.AddHatchCard(26);
        // Adding the card and its elements through the non-public CardsInfo method makes the hatch
        // hint the next one. Following it loads the cards scene.
        Call(typeof(CardsInfo), "AddElementsNeeded", 26);
        Assert.Equal("You have the elements to hatch an egg.", AskFiona());
        FollowFiona();
        Assert.True(Host.RunUntil(() => Host.ActiveSceneName == "cards", 150));
        NoExceptions();
    });

    [Fact]
    public void Fiona_leads_to_the_next_star_then_to_the_land_gem_then_to_the_other_land() => Isolated.Run(() =>
    {
        Isolated.BootToMap();
        Launches.CloseDailyReward();
        Storage.unlockScene(19);
        EmptyPortals();
        Missions.getMission(0, 1).CurrentStep = 3;
        Missions.getMission(0, 3).CurrentStep = 4;
        // Stars are still missing: the portal closest to its next star.
        Storage.addScenePlay(3);
        Assert.Equal("Play this portal 9 more times to earn a star.", AskFiona());
        FollowFiona();
        Assert.Equal("Portal 4", SceneController.Inst.levelStartScreen.GetComponent<LevelStartScreen>().header.text);
        CloseTutorials();
        // Escape closes the level start screen, returning to the map.
        Host.PressKey(KeyCode.Escape);
        Host.RunFrames(30);
        Storage.AddItem(ItemsAndCollections.getItem("gem_0"));
        // Only stars are missing: the emptied portal is played for them and its stars bar pulses, till
        // the screen opens for a portal that needs none.
        var start = SceneController.Inst.levelStartScreen.GetComponent<LevelStartScreen>();
        SceneController.Inst.onLevelStart(3);
        Host.RunFrames(30);
        Assert.Equal(Translations.translate("level_start_play_for_stars"), start.portal_is_empty.text);
        Host.PressKey(KeyCode.Escape);
        Host.RunFrames(30);
        // Thirty plays of portal 5 earn all three of its stars. Sampling the bar seven frames
        // apart and seeing scale one both times shows it is not pulsing.
        for (int i = 0; i < 30; i++) Storage.addScenePlay(5);
        SceneController.Inst.onLevelStart(5);
        Host.RunFrames(30);
        Assert.Equal(Vector3.one, start.MasteryBar.localScale);
        Host.RunFrames(7);
        Assert.Equal(Vector3.one, start.MasteryBar.localScale);
        Host.PressKey(KeyCode.Escape);
        Host.RunFrames(30);
        // Twenty plays of portal 0 complete what the land still needs. Following the travel hint
        // scrolls the map, which lowers its y position.
        for (int i = 0; i < 20; i++) Storage.addScenePlay(0);
        Assert.Equal("You found everything in this land. Travel on!", AskFiona());
        float before = MapController.Inst.map.transform.position.y;
        FollowFiona();
        Assert.True(MapController.Inst.map.transform.position.y < before);
        Storage.UnlockLand(1);
        Assert.Equal("There is more to find in another land.", AskFiona());
        // Once land 1 is open, the hint leads there, and the 200 frames cover the scroll up to its
        // name.
        FollowFiona(200);
        Assert.Equal("Crystal Caves", MapController.Inst.LandNameController.label.text);
        Assert.True(MapController.Inst.LandNameController.EnterLandButton.enabled);
        NoExceptions();
    });

    /// <summary>
    /// A first launch shows seven day entries, and collecting day 1 pays 100 coins.
    /// </summary>
    [Fact]
    public void The_daily_reward_is_granted_once_a_day_and_grows_with_the_streak() => Isolated.Run(() =>
    {
        var folder = Isolated.BootToMap();
        var screen = SceneController.Inst.DailyReward;
        Assert.True(screen.gameObject.activeSelf);
        Assert.Equal(7, screen.Content.transform.childCount);
        Launches.CloseDailyReward();
        Assert.Equal(100, Storage.Coins);
        // Collect closes the screen: a second tap on it pays nothing more.
        Assert.False(screen.gameObject.activeSelf);
        // The tap goes straight to the now hidden button to show it pays nothing more.
        Host.Tap(screen.CollectButton.gameObject);
        Host.RunFrames(5);
        Assert.Equal(100, Storage.Coins);
        // Relaunch boots a fresh copy on the same folder, so the save carries over. Setting the
        // last play date to yesterday at the end prepares the next launch to see a new day.
        Isolated.Relaunch(folder, () =>
        {
            // Later the same day: nothing more.
            Isolated.BootToMap();
            Assert.True(SceneController.Inst.DailyReward == null);
            Assert.Equal(100, Storage.Coins);
            PlayerPrefsX.SetDate("LastPlayDate", DateTime.Now.AddDays(-1));
        });
        Isolated.Relaunch(folder, () =>
        {
            // The next day: day 2 of the streak.
            Isolated.BootToMap();
            // Day n sits at x = -180 × (n − 1), so day 2 is at -180 and day 7 at -1080.
            Assert.Equal(-180, SceneController.Inst.DailyReward.Content.transform.localPosition.x);
            Launches.CloseDailyReward();
            Assert.Equal(1, MissionTests.Owned("energy_50"));
            Assert.Equal(2, PlayerPrefs.GetInt("StreakDays"));
            NoExceptions();
        });
    });

    /// <summary>
    /// A streak of 7 played yesterday stays at day 7, shown as "Day 7+", whose reward here is egg
    /// 26. A gap of three days starts over at day 1, paying 100 coins again for a total of 200.
    /// </summary>
    [Fact]
    public void The_daily_streak_stops_at_its_last_day_and_starts_over_after_a_missed_day() => Isolated.Run(() =>
    {
        var folder = Isolated.BootToMap();
        Launches.CloseDailyReward();
        PlayerPrefs.SetInt("StreakDays", 7);
        PlayerPrefsX.SetDate("LastPlayDate", DateTime.Now.AddDays(-1));
        Isolated.Relaunch(folder, () =>
        {
            Isolated.BootToMap();
            var content = SceneController.Inst.DailyReward.Content.transform;
            Assert.Equal("Day 7+", content.GetChild(6).Find("day").GetComponent<TMPro.TextMeshProUGUI>().text);
            Assert.Equal(-1080, content.localPosition.x);
            Launches.CloseDailyReward();
            Assert.Equal(7, PlayerPrefs.GetInt("StreakDays"));
            Assert.Equal(26, Storage.HatchingIds()[0]);
            PlayerPrefsX.SetDate("LastPlayDate", DateTime.Now.AddDays(-3));
        });
        Isolated.Relaunch(folder, () =>
        {
            Isolated.BootToMap();
            Assert.Equal(0, SceneController.Inst.DailyReward.Content.transform.localPosition.x);
            Launches.CloseDailyReward();
            Assert.Equal(200, Storage.Coins);
            Assert.Equal(1, PlayerPrefs.GetInt("StreakDays"));
            NoExceptions();
        });
    });
}
