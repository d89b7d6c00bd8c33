// The hidden-object round, with its in-round element pickup: started from the map,
// played through taps on the scene and the ring panel, ended on the level-end screen and back on the map.
using System.Linq;
using UnityEngine;
using Xunit;

public class RoundTests
{
    static HiddenObjectGame Game => HiddenObjectGame.Inst;
    static ItemsPanelController Panel => HiddenObjectGame.Inst.itemsPanelController;
    static RingItemController Ring(string id) => Game.RingPanel.transform.Find(id).GetComponent<RingItemController>();

    static void ToMap() => MapTests.ToMap();

    /// <summary>Opens a portal's level start screen and taps Start, then waits for the round's items.</summary>
    static void Play(int portal)
    {
        SceneController.Inst.onLevelStart(portal);
        Host.RunFrames(5);
        Host.Tap(SceneController.Inst.levelStartScreen.GetComponent<LevelStartScreen>().startButton.gameObject);
        WaitForRound();
    }

    static void WaitForRound()
    {
        Assert.True(Host.RunUntil(() => Host.ActiveSceneName == ReleaseConfig.CoreGameFolder && Game != null, 100), "the round did not load");
        Host.RunFrames(45);
    }

    /// <summary>A tap at a point of the scene given in scene pixels (top-left origin).</summary>
    static void TapScene(Vector2 scenePixel)
    {
        var world = Scene.Inst.transform.TransformPoint(new Vector3(scenePixel.x / 100f, (1648 - scenePixel.y) / 100f, 0));
        var screen = Camera.main.WorldToScreenPoint(world);
        Host.TapScreen(new Vector2(screen.x, screen.y));
        Host.RunFrames(3);
    }

    static void TapItem(Item item) => TapScene(item.sceneRectExtended.center);

    /// <summary>A scene point that lies on no search item.</summary>
    static Vector2 EmptySpot()
    {
        for (int y = 40; y < 1648; y += 40)
            for (int x = 40; x < 1200; x += 40)
                if (!Scene.Inst.searchItems.Any(i => i.sceneRectExtended.Contains(new Vector2(x, y)))) return new Vector2(x, y);
        throw new Xunit.Sdk.XunitException("no empty spot");
    }

    /// <summary>Taps the listed items until the level-end screen shows; the first-ring tutorial is followed.</summary>
    static void FindAll()
    {
        for (int n = 0; n < 40 && !LevelEndScreenController.Inst.gameObject.activeSelf; n++)
        {
            if (Game.OnlyAllowFireRing)
            {
                Host.Tap(Ring("ring_fire").button.gameObject);
                Host.RunSeconds(7);
            }
            else if (Panel.currentSearchItems.Values.FirstOrDefault(i => !i.isFound) is Item item)
            {
                TapItem(item);
            }
            Host.RunFrames(25);
        }
        Assert.True(LevelEndScreenController.Inst.gameObject.activeSelf, "the round did not end");
    }

    static void NoNewExceptions(int from) => Assert.DoesNotContain(Host.Logs.Skip(from), l => l.StartsWith("Exception"));

    [Fact]
    public void A_round_from_a_map_portal_is_played_by_taps_and_ends_on_the_map_with_the_reward_screen() => Isolated.Run(() =>
    {
        ToMap();
        int logs = Host.Logs.Count, coins = Storage.Coins;
        // The first play of the first portal starts at once (first training).
        Host.Tap(MapController.Inst.GetPortal(0));
        WaitForRound();
        // The level start screen was never shown, so the back key keeps the map's call: the app goes to the background.
        Host.PressKey(KeyCode.Escape);
        Host.RunFrames(2);
        Assert.Contains("com.unity3d.player.UnityPlayer.currentActivity.moveTaskToBack", AndroidJavaObject.Calls);

        // The scene's items come from land0/0.xml and its atlas; the panel lists five of them as images.
        var sceneFile = System.IO.File.ReadAllText(System.IO.Path.Combine(Application.persistentDataPath, "land0", "0.xml"));
        Assert.Equal(6, Scene.Inst.searchItems.Count);
        Assert.All(Scene.Inst.searchItems, i => Assert.Contains("name=\"" + i.id + "\"", sceneFile));
        Assert.Equal(5, Panel.currentSearchItems.Count);
        Assert.Equal(Panel.currentSearchItems.Keys.OrderBy(k => k), Panel.ImagePanel.transform.Cast<Transform>().Select(t => t.name).OrderBy(k => k));
        Assert.Null(Object.FindObjectOfType<IngameElement>());

        var first = Panel.currentSearchItems.Values.First();
        TapItem(first);
        Assert.True(first.isFound);
        // The first find with fire rings owned leads to the fire-ring tutorial; the rest is found by taps.
        Assert.True(Game.OnlyAllowFireRing);
        FindAll();
        Assert.Equal("6", LevelEndScreenController.Inst.coins.text);
        Assert.Equal(1, Storage.getScenePlays(0));
        Assert.Equal(1, Storage.ScenesStarted);

        Host.Tap(LevelEndScreenController.Inst.next.gameObject);
        Assert.True(Host.RunUntil(() => Host.ActiveSceneName == "map" && SceneController.Inst != null, 100));
        // The first win's tutorial comes first, then the reward screen of the portal.
        Assert.True(Host.RunUntil(() => TutorialPopup.Inst.gameObject.activeSelf, 100));
        Assert.Equal(coins + 6, Storage.Coins);
        Host.Tap(TutorialPopup.Inst.next.gameObject);
        Assert.True(Host.RunUntil(() => SceneController.Inst.rewardScreen.activeSelf, 100), "no reward screen");
        NoNewExceptions(logs);
    });

    [Fact]
    public void Each_ring_is_used_from_the_ring_panel_and_bought_through_the_item_detail_when_none_is_owned() => Isolated.Run(() =>
    {
        ToMap();
        Play(0);
        int logs = Host.Logs.Count;
        Storage.Coins = 1000;
        Assert.Equal("4", Ring("ring_fire").label.text);
        Assert.Equal("+", Ring("ring_water").label.text);

        int coins = 1000;
        foreach (var id in new[] { "ring_water", "ring_wind", "ring_earth", "ring_fire" })
        {
            var ring = Ring(id);
            if (Storage.CountInventoryItem(id) == 0)
            {
                Host.Tap(ring.button.gameObject);
                Host.RunFrames(10);
                Assert.True(ItemDetail.Inst.gameObject.activeSelf);
                Host.Tap(ItemDetail.Inst.buy.gameObject);
                Host.RunFrames(40);
                coins -= ItemsAndCollections.getItem(id).price;
                Assert.Equal(coins, Storage.Coins);
                Assert.Equal("1", ring.label.text);
            }
            int owned = Storage.CountInventoryItem(id);
            Host.Tap(ring.button.gameObject);
            Host.RunFrames(3);
            // Water, wind and earth explain themselves once; the effect starts when the tutorial closes.
            if (TutorialPopup.Inst.gameObject.activeSelf) Host.Tap(TutorialPopup.Inst.next.gameObject);
            Host.RunFrames(3);
            Assert.True(RingController.occupied, id);
            Assert.Equal(owned - 1, Storage.CountInventoryItem(id));
            if (id == "ring_fire")
            {
                // One effect at a time: a ring tapped while another runs is not used.
                Host.Tap(ring.button.gameObject);
                Host.RunFrames(3);
                Assert.Equal(owned - 1, Storage.CountInventoryItem(id));
            }
            if (id == "ring_wind") Assert.Empty(Scene.Inst.extraItems);
            Host.RunSeconds(11);
            Assert.False(RingController.occupied, id);
        }
        NoNewExceptions(logs);
    });

    [Fact]
    public void A_miss_is_an_error_that_costs_a_coin_and_the_portals_stars_choose_words() => Isolated.Run(() =>
    {
        ToMap();
        Storage.tutorialShown(HiddenObjectGame.FIRE_RING_TUTORIAL);
        for (int i = 0; i < 10; i++) Storage.addScenePlay(0);
        Play(0);

        // One star: eight items, listed as words.
        Assert.Equal(8, Scene.Inst.searchItems.Count);
        Assert.All(Panel.WordPanel.transform.Cast<Transform>(), t => Assert.Equal(t.name, t.GetComponent<TMPro.TextMeshProUGUI>().text));
        Assert.Equal(5, Panel.WordPanel.transform.childCount);

        var spot = EmptySpot();
        TapScene(spot);
        TapScene(spot);
        // A tap on a found item's place is a miss too; a tap below the scene (the bottom panel) is none.
        var first = Panel.currentSearchItems.Values.First();
        TapItem(first);
        TapItem(first);
        Host.TapScreen(new Vector2(540, 100));
        Host.RunFrames(3);
        FindAll();
        Assert.Equal("5", LevelEndScreenController.Inst.coins.text);
        Assert.Equal(11, Storage.getScenePlays(0));
    });

    [Fact]
    public void At_two_stars_the_items_show_as_shadows_and_a_mirrored_scene_is_found_by_taps() => Isolated.Run(() =>
    {
        ToMap();
        Storage.tutorialShown(HiddenObjectGame.FIRE_RING_TUTORIAL);
        for (int i = 0; i < 20; i++) Storage.addScenePlay(0);
        Random.InitState(1);
        Play(0);
        Assert.True(Scene.Inst.SceneBackground.flipX, "this seed should roll a mirrored round");
        Assert.Equal(10, Scene.Inst.searchItems.Count);
        Assert.All(Panel.ImagePanel.transform.Cast<Transform>(), t => Assert.Equal(Color.black, t.GetComponent<UnityEngine.UI.Image>().color));
        FindAll();
        Assert.Equal("10", LevelEndScreenController.Inst.coins.text);
    });

    [Fact]
    public void The_skip_ends_a_round_at_once_and_a_quest_round_counts_no_portal_play() => Isolated.Run(() =>
    {
        ToMap();
        for (int i = 0; i < 9; i++) Storage.addScenePlay(0);
        CoreGameData.SkipCoreGame = true;
        Play(0);
        // Nothing is loaded; the level-end screen shows at once and the tenth play earns the first star.
        Assert.Null(Scene.Inst);
        Assert.True(LevelEndScreenController.Inst.gameObject.activeSelf);
        Assert.True(LevelEndScreenController.Inst.Mastery.activeSelf);
        Assert.Equal(10, Storage.getScenePlays(0));
        Assert.True(CoreGameData.StarAdded);
        Host.Tap(LevelEndScreenController.Inst.next.gameObject);
        Assert.True(Host.RunUntil(() => Host.ActiveSceneName == "map" && SceneController.Inst != null, 100));
        Assert.Equal(1, Storage.getStarsForPortal(0));

        // A daily quest (scene -2) plays ten items as images in an unlocked scene and counts no portal play.
        CoreGameData.SkipCoreGame = false;
        Storage.tutorialShown(HiddenObjectGame.FIRE_RING_TUTORIAL);
        CoreGameData.CurrentScene = -2;
        SceneController.Inst.onStartLevel();
        WaitForRound();
        Assert.True(Game._isDailyQuest);
        Assert.Equal(10, Scene.Inst.searchItems.Count);
        Assert.Equal(5, Panel.ImagePanel.transform.childCount);
        FindAll();
        Assert.False(LevelEndScreenController.Inst.Mastery.activeSelf);
        Assert.Equal(10, Storage.getScenePlays(0));
        Assert.Equal(2, Storage.ScenesStarted);
        Assert.True(CoreGameData.LastGameWasWon);
    });

    [Fact]
    public void With_creature_cards_unlocked_a_round_holds_an_element_that_a_tap_picks_up() => Isolated.Run(() =>
    {
        ToMap();
        Storage.tutorialShown(HiddenObjectGame.FIRE_RING_TUTORIAL);
        Storage.UnlockLand(1);
        Storage.AddCard(0);
        Play(0);
        var element = Object.FindObjectOfType<IngameElement>();
        Assert.NotNull(element);
        Assert.True(Scene.Inst.ElementsTutorial.activeSelf);

        var screen = Camera.main.WorldToScreenPoint(element.transform.position);
        Host.TapScreen(new Vector2(screen.x, screen.y));
        Host.RunFrames(30);
        Assert.True(element == null);
        FindAll();
        // The pickup is no miss: six items, six coins; the element is shown and given.
        Assert.Equal("6", LevelEndScreenController.Inst.coins.text);
        Assert.True(LevelEndScreenController.Inst.ElementLine.activeSelf);
        Assert.Equal(1, IngameElement.Elements.Sum(Storage.CountElement));
    });

    [Fact]
    public void A_pinch_zooms_the_scene_in_up_to_twice_its_size_a_drag_pans_it_and_a_tap_still_finds_an_item() => Isolated.Run(() =>
    {
        ToMap();
        Storage.tutorialShown(HiddenObjectGame.FIRE_RING_TUTORIAL);
        // The round's items are drawn at random: one fixed draw, so that one of them lies in the zoomed view.
        Random.InitState(1);
        Play(0);
        var scene = Scene.Inst.transform;
        float fitted = scene.localScale.x;
        // Fingers spreading by 100 pixels add a fifth of the scale, up to twice the fitted scale.
        Host.Pinch(new Vector2(540, 950), 200, 400, 10);
        Host.RunFrames(15);
        Assert.Equal(fitted + 0.4f, scene.localScale.x, 3);
        Host.Pinch(new Vector2(540, 950), 200, 900, 10);
        Host.RunFrames(15);
        Assert.Equal(2 * fitted, scene.localScale.x, 3);

        // A drag pans the zoomed scene; a pan is no tap on the scene.
        var pos = scene.position;
        Host.Drag(new Vector2(540, 900), new Vector2(740, 1100), 10);
        Host.RunFrames(60);
        Assert.True(scene.position.x > pos.x + 1 && scene.position.y > pos.y + 1);
        Assert.True(Scene.Inst.panAndZoom.isPanning());

        // An item on the screen, between the scene's limits, is found by a tap.
        var item = Panel.currentSearchItems.Values.First(i =>
        {
            var p = Camera.main.WorldToScreenPoint(scene.TransformPoint(new Vector3(i.sceneRectExtended.center.x / 100f, (1648 - i.sceneRectExtended.center.y) / 100f, 0)));
            return p.x > 0 && p.x < Screen.width && p.y > 200 && p.y < 1700;
        });
        TapItem(item);
        Assert.True(item.isFound);
    });
}
