using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The mission queue, the mission popup, the daily quest and the egg quest.</summary>
public class MissionTests
{
    internal static MissionQueueItem[] Queue() => Object.FindObjectsOfType<MissionQueueItem>();

    internal static void Tap(GameObject go, int frames = 60)
    {
        Host.Tap(go);
        Host.RunFrames(frames);
    }

    /// <summary>How many of an item the saved inventory holds (mission items carry "_mission").</summary>
    internal static int Owned(string id) => PlayerPrefsX.GetStringArray("playerinventory").Count(i => i == id);

    /// <summary>The tester menu's "skip rounds": each round then ends as soon as it starts.</summary>
    static void SkipRounds()
    {
        MapController.Inst.onSecretMenuShow();
        Launches.Press(Object.FindObjectOfType<DeveloperConsole>(), nameof(DeveloperConsole.onSkipHO));
    }

    /// <summary>Plays a quest round (skipped) from the popup's Play button and comes back to the map's next quest step.</summary>
    static void PlayQuestRound()
    {
        Tap(MissionPopup.Inst.next.gameObject, 10);
        Assert.Equal(ReleaseConfig.CoreGameFolder, Host.ActiveSceneName);
        Assert.True(Host.RunUntil(() => HiddenObjectGame.Inst != null && HiddenObjectGame.Inst.levelEndScreen.gameObject.activeSelf, 300));
        Host.Tap(HiddenObjectGame.Inst.levelEndScreen.next.gameObject);
        Assert.True(Host.RunUntil(() => Host.ActiveSceneName == "map" && MissionPopup.Inst != null && MissionPopup.Inst.characterName.text != "", 600));
    }

    static void CloseRewardScreens()
    {
        var screen = SceneController.Inst.rewardScreen.GetComponent<RewardScreen>();
        for (int i = 0; i < 5 && screen.gameObject.activeSelf; i++)
        {
            Tap(screen.CloseButton.gameObject);
        }
        Assert.False(screen.gameObject.activeSelf);
    }

    [Fact]
    public void A_land_mission_from_the_queue_tells_its_story_takes_the_item_and_pays_its_reward() => Isolated.Run(() =>
    {
        Isolated.BootToMap();
        Launches.CloseDailyReward();
        // The rune stone of portal 0 opens portal 1, where the sage's mission starts.
        Storage.unlockScene(1);
        MissionQueueController.Inst.updateMissions();
        Host.RunFrames(60);
        var item = Queue().Single();
        Assert.Equal("The Lost Lantern", item.Mission.Title);

        var popup = MissionPopup.Inst;
        Tap(item.gameObject);
        Assert.True(popup.gameObject.activeSelf);
        Assert.Equal("Sage", popup.characterName.text);
        Assert.True(popup.MissionCharacterController.gameObject.activeSelf);
        Assert.Equal("Welcome, traveller. My lantern went missing in the forest.", popup.text_textReveal.text);
        // A tap moves the story on, to the step that asks for the lantern: without it only its details are offered.
        // Its speaker is one the quest characters do not list, so no character shows.
        item.Mission.MissionSteps[1].character = "Stranger";
        Host.TapScreen(new Vector2(100, 100));
        Host.RunFrames(30);
        Assert.Equal("Please bring me my lantern. It must be in a portal nearby.", popup.text_textReveal.text);
        Assert.False(popup.MissionCharacterController.gameObject.activeSelf);
        Assert.False(popup.next.gameObject.activeSelf);
        Assert.True(popup.details.gameObject.activeSelf);
        Assert.Equal("0/1", popup.missionProgress.text);
        // The details tell where the lantern can be found.
        Tap(popup.details.gameObject);
        Assert.False(popup.gameObject.activeSelf);
        Assert.True(ItemDetail.Inst.gameObject.activeSelf);
        Tap(ItemDetail.Inst.close.gameObject);
        Assert.False(ItemDetail.Inst.gameObject.activeSelf);

        // With the lantern found, the popup takes it.
        Storage.AddItem(ItemsAndCollections.getItem("lantern"));
        Tap(item.gameObject);
        Assert.Equal("Give", popup.nextButtonText.text);
        Tap(popup.next.gameObject);
        Assert.Equal(0, Owned("lantern_mission"));
        Assert.Equal("1/1", popup.missionProgress.text);
        Assert.Equal("Take", popup.nextButtonText.text);
        Assert.True(popup.MissionCharacterController.gameObject.activeSelf);
        // The sage's last step comes with its fire effect, placed by the step's parameters.
        var fire = popup.MissionCharacterController.transform.Find("fire1");
        Assert.True(fire.gameObject.activeSelf);
        Assert.Equal(new Vector3(0, 1.5f, 0), fire.GetComponent<Effect_fire1>().ParticleSystem.localPosition);
        int coins = Storage.Coins;
        Tap(popup.next.gameObject);
        CloseRewardScreens();
        Assert.Equal(coins + 300, Storage.Coins);
        Assert.True(item.Mission.IsCompleted);
        Host.RunFrames(60);
        Assert.Empty(Queue());
        Assert.DoesNotContain(Host.Logs, l => l.StartsWith("Exception"));
    });

    [Fact]
    public void The_daily_quest_plays_three_rounds_and_ends_in_the_treasure_chest() => Isolated.Run(() =>
    {
        Isolated.BootToMap();
        Launches.CloseDailyReward();
        SkipRounds();
        Storage.unlockScene(10);
        MissionQueueController.Inst.updateMissions();
        Host.RunFrames(60);
        var daily = Queue().Single(i => i.Mission.id == Mission.DAILY_MISSION_ID);
        Tap(daily.gameObject);
        Assert.Equal("Treasure Goblin", MissionPopup.Inst.characterName.text);
        Assert.Equal("Play", MissionPopup.Inst.nextButtonText.text);
        // Its close button closes the popup; the queue opens it again.
        Tap(MissionPopup.Inst.closeButton);
        Assert.False(MissionPopup.Inst.gameObject.activeSelf);
        Tap(daily.gameObject);
        for (int round = 1; round <= 3; round++)
        {
            PlayQuestRound();
            Assert.Equal(round + "/3", MissionPopup.Inst.missionProgress.text);
        }
        Assert.Equal("You made it! The treasure chest is yours.", MissionPopup.Inst.text_textReveal.text);
        int coins = Storage.Coins;
        Tap(MissionPopup.Inst.next.gameObject, 10);
        // The chest shakes until a tap opens it, and hands out its rewards one screen after another.
        var chest = SceneController.Inst.TreasureChestPopup;
        Assert.True(chest.activeSelf);
        Tap(chest.GetComponent<TreasureChestReward>().Chest, 10);
        Assert.False(chest.activeSelf);
        Host.RunFrames(80);
        Assert.Equal("Treasure Chest", SceneController.Inst.rewardScreen.GetComponent<RewardScreen>().caption.text);
        CloseRewardScreens();
        Assert.Equal(coins + 100, Storage.Coins);
        Assert.True(Missions.DailyMission.IsCompleted);
        Assert.DoesNotContain(Queue(), i => i.Mission.id == Mission.DAILY_MISSION_ID);
        Assert.DoesNotContain(Host.Logs, l => l.StartsWith("Exception"));
    });

    [Fact]
    public void The_egg_quest_plays_a_round_and_gives_an_egg_to_hatch() => Isolated.Run(() =>
    {
        Isolated.BootToMap();
        Launches.CloseDailyReward();
        SkipRounds();
        Storage.UnlockLand(1);
        MapController.Inst.LandNameController.autoSwapLand(1);
        Host.RunFrames(120);
        Tap(MapController.Inst.LandNameController.EnterLandButton.gameObject, 90);
        Assert.Equal(1, Storage.CurrentLand);
        Assert.Empty(Queue());
        // In the second land, with a few scenes played, Fiona offers an egg hunt.
        Storage.ScenesStarted = 3;
        MissionQueueController.Inst.updateMissions();
        Host.RunFrames(60);
        var egg = Queue().Single(i => i.Mission.id == Mission.EGG_MISSION_ID);
        Tap(egg.gameObject);
        Assert.Equal("Fiona", MissionPopup.Inst.characterName.text);
        // Fiona floats: her effect shows a moving copy of her image.
        var character = MissionPopup.Inst.MissionCharacterController.transform;
        Assert.True(character.Find("float1").gameObject.activeSelf);
        Assert.False(character.Find("image").gameObject.activeSelf);
        PlayQuestRound();
        Assert.Equal("You found the egg! Take good care of it.", MissionPopup.Inst.text_textReveal.text);
        Tap(MissionPopup.Inst.next.gameObject);
        CloseRewardScreens();
        // The first egg holds the first creature card.
        Assert.Equal(26, Storage.HatchingIds()[0]);
        // The hunt leaves the queue until more scenes have been played, or until creatures are all the land still needs.
        Host.RunFrames(60);
        Assert.Empty(Queue());
        Storage.AddItem(ItemsAndCollections.getItem("gem_1"));
        for (int i = 0; i < 50; i++) Storage.addScenePlay(i % 5);
        MissionQueueController.Inst.updateMissions();
        Host.RunFrames(60);
        Assert.Equal(Mission.EGG_MISSION_ID, Queue().Single().Mission.id);
        Assert.DoesNotContain(Host.Logs, l => l.StartsWith("Exception"));
    });

    [Fact]
    public void The_queue_offers_each_mission_when_its_time_has_come_and_its_buttons_lead_there() => Isolated.Run(() =>
    {
        Isolated.BootToMap();
        Launches.CloseDailyReward();
        var queue = MissionQueueController.Inst;
        int[] Ids() { queue.updateMissions(); Host.RunFrames(60); return Queue().Select(i => i.Mission.id).OrderBy(i => i).ToArray(); }
        Assert.Empty(Ids());
        // A land mission shows once its portal is open; the second of a group waits for the first.
        Storage.unlockScene(9);
        Assert.Equal(new[] { 0 }, Ids());
        Missions.getMission(0, 1).CurrentStep = 3;
        Assert.Equal(new[] { 3 }, Ids());
        // The daily quest comes with portal 10, and again on a new day once done.
        Storage.unlockScene(10);
        Assert.Equal(new[] { -2, 3 }, Ids());
        Missions.DailyMission.CurrentStep = 4;
        Assert.Equal(new[] { 3 }, Ids());
        Storage.DailyQuestDayOfYear = 0;
        Assert.Equal(new[] { -2, 3 }, Ids());
        // The dig game every 10 scenes, the update when the server has one.
        Storage.ScenesStarted = 10;
        UpdateServer.IsUpdateAvailable = true;
        Assert.Equal(new[] { -5, -4, -2, 3 }, Ids());
        Tap(Queue().Single(i => i.Mission.id == Mission.UPDATE_NOW_ID).gameObject, 2);
        Assert.Equal("update", Host.ActiveSceneName);
        Assert.True(UpdateHandler.fromMissionButton);
        Host.LoadScene("map");
        Host.RunFrames(90);
        Tap(Queue().Single(i => i.Mission.id == Mission.DIG_GAME_MISSION_ID).gameObject, 2);
        Assert.Equal("minigame_digger", Host.ActiveSceneName);
    });
}
