/*
 * Plays the digging minigame through Host taps and frames and checks the results in Storage,
 * PlayerPrefs, the reward screen and the map's mission queue. Dig and LosingGame drive a game that
 * is started either from the map queue or by loading minigame_digger directly with a fixed Random
 * seed. CloseRewards then taps through the multi-reward screen that follows. Every test calls
 * Isolated.BootToMap first, so SceneController and MissionQueueController exist before the dig
 * scene opens.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class DiggingTests
{
    /// <summary>
    /// Looked up anew on each read, so after a retry reloads the scene it gives the new instance,
    /// which the retry test compares with the old one.
    /// </summary>
    static DiggingGame Game => Object.FindObjectOfType<DiggingGame>();

    /// <summary>Waits out the intro banner, then digs the tiles in order (three taps open one) until the
    /// game ends; gives the prizes found (key, chest, monster).</summary>
    static List<string> Dig(DiggingGame game)
    {
        // The game reports IsGameOver while its intro banner runs, so digging waits for it to turn
        // false before the first tap.
        Assert.True(Host.RunUntil(() => !game.IsGameOver, 200), "the intro banner did not end");
        var found = new List<string>();
        foreach (var tile in game.Content.GetComponentsInChildren<DigTile>())
        {
            // The sprite before any tap marks an undiggable tile: if the first tap leaves it
            // unchanged, the tile is skipped.
            var untouched = tile.Image.sprite;
            for (int tap = 1; tap <= 3 && !game.IsGameOver; tap++)
            {
                Host.Tap(tile.gameObject);
                Host.RunFrames(2);
                if (tile.Image.sprite == untouched) break; // fence, tree or ground: not dug
                // Each tap counts the tile sprite down: tap 1 shows tile2, tap 2 tile1 and tap 3
                // tile0, and the prize may show only after the third.
                Assert.Equal("tile" + (3 - tap), tile.Image.sprite.name);
                if (tap < 3) Assert.False(tile.Prize.enabled);
            }
            // A tree shown in the prize image is not a find, so only the key, chest and monster
            // sprites are collected.
            if (tile.Prize.enabled && tile.Prize.sprite != tile.tree) found.Add(tile.Prize.sprite.name);
            // Tiles after the one that ended the game are left untouched.
            if (game.IsGameOver) break;
        }
        Assert.True(game.IsGameOver);
        return found;
    }

    /// <summary>Starts dig games until one whose roll is a loss (the log names the order of the finds).</summary>
    static DiggingGame LosingGame()
    {
        for (int seed = 0; seed < 40; seed++)
        {
            // Seeding before the load makes the scene's roll repeat for a given seed; the two
            // frames let the scene write its Rewards log line, which Last needs, since it throws
            // when no such line exists.
            Random.InitState(seed);
            SceneManager.LoadScene("minigame_digger");
            Host.RunFrames(2);
            // Up to 40 seeds are tried; the first one whose roll line does not end in M is taken
            // as a loss.
            if (!Host.Logs.Last(l => l.StartsWith("Rewards: ")).EndsWith("M")) return Game;
        }
        throw new Xunit.Sdk.XunitException("no losing dig game");
    }

    /// <summary>Closes each reward of the multi-reward screen; gives how many it showed.</summary>
    static int CloseRewards()
    {
        var screen = SceneController.Inst.rewardScreen.GetComponent<RewardScreen>();
        int shown = 0;
        // Each pass closes one reward; the loop ends once the screen or its close button stays
        // hidden for the whole wait.
        while (Host.RunUntil(() => screen.gameObject.activeSelf && screen.CloseButton.gameObject.activeSelf, 120))
        {
            shown++;
            Host.Tap(screen.CloseButton.gameObject);
            Host.RunFrames(15);
        }
        return shown;
    }

    [Fact]
    public void A_dig_game_from_the_map_queue_is_won_and_the_chest_on_the_map_grants_its_rewards() => Isolated.Run(() =>
    {
        Isolated.BootToMap();
        // With no LastDig stored, 10 plays is the first count at which the queue offers the dig
        // game, as the last test shows.
        Storage.ScenesStarted = 10;
        MissionQueueController.Inst.updateMissions();
        Host.RunFrames(60);
        Host.Tap(Object.FindObjectsOfType<MissionQueueItem>().Single(i => i.Mission != null && i.Mission.id == Mission.DIG_GAME_MISSION_ID).gameObject);
        Assert.True(Host.RunUntil(() => Host.ActiveSceneName == "minigame_digger" && TutorialPopup.Inst.gameObject.activeSelf, 30));

        // The first dig game opens with its tutorial and is always won.
        Host.Tap(TutorialPopup.Inst.skip.gameObject.activeSelf ? TutorialPopup.Inst.skip.gameObject : TutorialPopup.Inst.next.gameObject);
        var found = Dig(Game);
        Assert.Equal(new[] { "chest", "key" }, found.OrderBy(f => f));
        // A won dig game stores the play count at that moment as LastDig, which sets when the next
        // offer comes.
        Assert.Equal(10, PlayerPrefs.GetInt("LastDig"));
        int coins = Storage.Coins;
        Assert.True(Host.RunUntil(() => Host.ActiveSceneName == "map" && SceneController.Inst != null, 300));

        // The chest opens and hands out its rewards one screen after another: 50 coins and a ring or energy.
        var chest = SceneController.Inst.TreasureChestPopup;
        Assert.True(Host.RunUntil(() => chest.activeSelf, 300));
        Assert.Equal(TreasureChestReward.RewardType.DiggingGame, TreasureChestReward.Type);
        Assert.True(Host.RunUntil(() => SceneController.Inst.rewardScreen.activeSelf, 120));
        Assert.Equal(Translations.translate("reward_screen_chest_caption"), SceneController.Inst.rewardScreen.GetComponent<RewardScreen>().caption.text);
        // The chest gives two rewards: 50 coins, and a ring or energy.
        Assert.Equal(2, CloseRewards());
        Assert.False(chest.activeSelf);
        Assert.Equal(coins + 50, Storage.Coins);
        Assert.DoesNotContain(Host.Logs, l => l.StartsWith("Exception"));
    });

    [Fact]
    public void A_lost_dig_game_offers_a_retry_after_a_rewarded_ad_and_its_close_goes_to_the_map() => Isolated.Run(() =>
    {
        Isolated.BootToMap();
        // Marks the dig tutorial as seen, so the directly loaded scene starts without its tutorial
        // popup.
        Storage.tutorialShown("dig_tutorial");
        var game = LosingGame();
        Assert.Contains("monster", Dig(game));
        Assert.True(Host.RunUntil(() => game.RetryPopup.activeSelf, 300));
        Host.Tap(game.RetryPopup.transform.Find("RetryButton").gameObject);
        Assert.True(Host.RunUntil(() => Game != null && Game != game, 10));
        Assert.Contains(FGLEnhance.ShownAds, a => a.StartsWith("rewarded:"));
        Assert.Equal("minigame_digger", Host.ActiveSceneName);

        game = LosingGame();
        Dig(game);
        Assert.True(Host.RunUntil(() => game.RetryPopup.activeSelf, 300));
        Host.Tap(game.RetryPopup.transform.Find("CloseButton").gameObject);
        Assert.True(Host.RunUntil(() => Host.ActiveSceneName == "map", 60));
        // Closing after a loss queues no reward for the map.
        Assert.Empty(SceneController.rewardOnLoadMap);
    });

    [Fact]
    public void The_map_queue_offers_the_dig_game_every_10_plays_after_the_last_dig() => Isolated.Run(() =>
    {
        Isolated.BootToMap();
        System.Func<int, bool> offeredAt = plays =>
        {
            Storage.ScenesStarted = plays;
            MissionQueueController.Inst.updateMissions();
            Host.RunFrames(40);
            return Object.FindObjectsOfType<MissionQueueItem>().Any(i => i.Mission != null && i.Mission.id == Mission.DIG_GAME_MISSION_ID);
        };
        Assert.False(offeredAt(9));
        Assert.True(offeredAt(10));
        // With LastDig at 14, the offer moves to 24 plays, 10 after the last dig; at 23 the queue
        // does not offer it yet.
        PlayerPrefs.SetInt("LastDig", 14);
        Assert.False(offeredAt(23));
        Assert.True(offeredAt(24));
    });
}
