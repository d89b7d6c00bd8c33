/*
 * Launches keeps one save folder in AppContext under a fixed key, so bodies that Isolated.Run
 * starts as fresh launches all boot on the same save. Run clears the key before and after, so each
 * fact starts on a new folder. The tester menu opens after ten taps on the left and right of the
 * screen, and its buttons are found by the names of their handlers. The tests unlock portals and
 * lands, reset, play a land automatically, switch test modes, clear progress, download the beta
 * and apply save codes, then check the saved state, often on the next launch.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Helpers of the settings and tester menu tests: launches on one folder, the daily reward, the secret code.</summary>
static class Launches
{
    /// <summary>
    /// This AppContext entry holds the folder of the current launches and carries it from one
    /// isolated launch of a Run to the next.
    /// </summary>
    const string Key = "Launches.Folder";

    /// <summary>Runs each body in a fresh copy of the game (a new launch); Boot boots them on one persistent folder.</summary>
    public static void Run(params Action[] bodies)
    {
        // Clearing the entry first makes the first Boot pass null and so get a new folder. The
        // finally clears it even when an assertion throws, so a later fact cannot pick up this
        // folder.
        AppContext.SetData(Key, null);
        try { foreach (var body in bodies) Isolated.Run(body); }
        finally { AppContext.SetData(Key, null); }
    }

    /// <summary>Boots on the launches' folder (a new one on the first launch, or when asked) and runs to the map.</summary>
    public static string Boot(bool newFolder = false)
    {
        // Passing null makes BootToMap use a new folder; otherwise the stored folder is reused.
        // Whichever folder is used is stored for the next launch.
        var folder = Isolated.BootToMap(newFolder ? null : AppContext.GetData(Key) as string);
        AppContext.SetData(Key, folder);
        return folder;
    }

    /// <summary>Collects the daily reward when it is shown (a tap on its Collect, which closes it), so the map takes taps.</summary>
    public static void CloseDailyReward()
    {
        var daily = SceneController.Inst.DailyReward;
        // The tap happens only when the reward is shown, so a second call taps nothing. The sixty
        // frames still run either way.
        if (daily != null && daily.gameObject.activeInHierarchy) Host.Tap(daily.CollectButton.gameObject);
        Host.RunFrames(60);
    }

    /// <summary>The secret code: ten quick taps on the map's halves, left left right right left left right right left left.</summary>
    public static DeveloperConsole OpenTesterMenu()
    {
        CloseDailyReward();
        // Each x is a fraction of the screen width, 0.1 on the left half and 0.9 on the right, all
        // at mid height. Two frames between taps keep them separate but quick.
        foreach (var x in new[] { 0.1f, 0.1f, 0.9f, 0.9f, 0.1f, 0.1f, 0.9f, 0.9f, 0.1f, 0.1f })
        {
            Host.TapScreen(new Vector2(Screen.width * x, Screen.height * 0.5f));
            Host.RunFrames(2);
        }
        // Two more frames let the menu appear before it is searched for. NotNull fails the test if
        // the taps did not open it.
        Host.RunFrames(2);
        var menu = UnityEngine.Object.FindObjectOfType<DeveloperConsole>();
        Assert.NotNull(menu);
        return menu;
    }

    /// <summary>Taps the button of that name (a tester menu button is named after its handler).</summary>
    public static void Press(Component parent, string button)
    {
        // Transform.Find searches the parent's direct children by name, so the button must sit
        // directly under the given parent.
        Host.Tap(parent.transform.Find(button).gameObject);
        Host.RunFrames(2);
    }

    /// <summary>The tester menu's close: back to a newly loaded map.</summary>
    public static void CloseTesterMenu(DeveloperConsole menu)
    {
        Press(menu, nameof(menu.onClose));
        // Ninety frames let the map reload before the scene name is checked.
        Host.RunFrames(90);
        Assert.Equal("map", Host.ActiveSceneName);
    }

    public static void NoExceptions() => Assert.DoesNotContain(Host.Logs, l => l.StartsWith("Exception"));
}

public class TesterMenuTests
{
    /// <summary>
    /// Wrong taps open nothing. Unlocking all portals and lands marks the session as cheat, and
    /// reset clears that flag together with all progress.
    /// </summary>
    [Fact]
    public void Secret_code_opens_the_tester_menu_whose_buttons_unlock_portals_and_lands_and_reset_clears_them() => Isolated.Run(() =>
    {
        Launches.Boot();
        // A wrong sequence opens nothing.
        Launches.CloseDailyReward();
        // The taps alternate left and right at a height of 900, which is not the secret sequence.
        foreach (var x in new[] { 0.1f, 0.9f, 0.1f, 0.9f, 0.1f, 0.9f, 0.1f, 0.9f, 0.1f, 0.9f }) { Host.TapScreen(new Vector2(Screen.width * x, 900)); Host.RunFrames(2); }
        Assert.Null(UnityEngine.Object.FindObjectOfType<DeveloperConsole>());

        var menu = Launches.OpenTesterMenu();
        Assert.False(menu.Notification.activeSelf);
        Assert.Equal("Missing Data Files: 0", menu.MissingFiles.text);
        Launches.Press(menu, nameof(menu.onUnlockAllPortals));
        Launches.Press(menu, nameof(menu.onUnlockAllLands));
        // Either unlock shows the notification and sets the cheat flag.
        Assert.True(menu.Notification.activeSelf);
        Assert.True(Storage.IsCheat);
        Launches.Press(menu, nameof(menu.ShowAdjoeOfferWall));
        // The counter proves the button opened the offer wall exactly once.
        Assert.Equal(1, io.adjoe.sdk.Adjoe.OfferwallShownCount);
        Launches.CloseTesterMenu(menu);
        Assert.False(Storage.isSceneLocked(19));
        // UnlockedLands counts the lands beyond the first, 0 on a new save, so unlocking every
        // land gives setCount - 1.
        Assert.Equal(Storage.setCount - 1, Storage.UnlockedLands);
        // The portals of all 20 slots on the reloaded map must be unlocked, not only the stored
        // scenes.
        Assert.All(Enumerable.Range(0, 20), i => Assert.False(MapController.Inst.GetPortal(i).GetComponent<Portal>().IsLocked));

        // The reset button clears all progress and reloads the map.
        menu = Launches.OpenTesterMenu();
        Host.Tap(menu.GetComponentInChildren<ResetButton>().gameObject);
        Host.RunFrames(90);
        Assert.Equal("map", Host.ActiveSceneName);
        Assert.True(Storage.isSceneLocked(1));
        Assert.Equal(0, Storage.UnlockedLands);
        Assert.False(Storage.IsCheat);
        // After reset, portal 1 is locked again both in storage and on the map.
        Assert.True(MapController.Inst.GetPortal(1).GetComponent<Portal>().IsLocked);
        Launches.NoExceptions();
    });

    [Fact]
    public void Play_this_land_wins_every_portal_until_only_fillers_are_left_then_reloads_the_map() => Isolated.Run(() =>
    {
        Launches.Boot();
        var menu = Launches.OpenTesterMenu();
        Launches.Press(menu, nameof(menu.onPlayThisLand));
        Launches.CloseTesterMenu(menu);
        // RunUntil waits, up to its limit of 1500, for the automatic run to end and clear
        // isTestRun.
        Assert.True(Host.RunUntil(() => !SceneController.isTestRun, 1500), "the test run did not end");
        Host.RunFrames(60);
        Assert.Equal("map", Host.ActiveSceneName);
        // Every portal up to 19, the last of 20, is open, all of them are empty, and the land's
        // gem is owned.
        Assert.Equal(19, Storage.getHighestUnlockedScene());
        Assert.All(Enumerable.Range(0, 20), i => Assert.True(Storage.IsPortalEmpty(i), "portal " + i));
        Assert.True(Storage.HasInventoryItem("gem_0"));
        Assert.Contains(Host.Logs, l => l.StartsWith("Total plays:"));
        Launches.NoExceptions();
    });

    [Fact]
    public void Tester_modes_skip_rounds_and_show_every_quest_and_the_digger() => Isolated.Run(() =>
    {
        Launches.Boot();
        var menu = Launches.OpenTesterMenu();
        Launches.Press(menu, nameof(menu.onQuestTestMode));
        Launches.Press(menu, nameof(menu.onDiggerTestMode));
        Launches.CloseTesterMenu(menu);
        // The quest and digger modes put every land mission and the dig mission into the map's
        // queue.
        var queued = UnityEngine.Object.FindObjectsOfType<MissionQueueItem>().Select(q => q.Mission.id).ToList();
        Assert.Contains(Mission.DIG_GAME_MISSION_ID, queued);
        Assert.All(Missions.getLandMissions(), m => Assert.Contains(m.id, queued));

        // Skip rounds: the round is won as it opens.
        menu = Launches.OpenTesterMenu();
        Launches.Press(menu, nameof(menu.onSkipHO));
        Launches.CloseTesterMenu(menu);
        Launches.CloseDailyReward();
        Host.Tap(MapController.Inst.GetPortal(0));
        Assert.True(Host.RunUntil(() => Host.ActiveSceneName == ReleaseConfig.CoreGameFolder && HiddenObjectGame.Inst != null, 300));
        Host.RunFrames(30);
        Assert.True(HiddenObjectGame.Inst.levelEndScreen.gameObject.activeSelf);
        // A single play recorded at portal 0 and the won flag show that the skipped round counted
        // as a win.
        Assert.Equal(1, Storage.getScenePlays(0));
        Assert.True(CoreGameData.LastGameWasWon);
    });

    [Fact]
    public void Tester_menu_all_cards_clear_progress_and_beta_download() => Launches.Run(() =>
    {
        Launches.Boot();
        var menu = Launches.OpenTesterMenu();
        Storage.Coins = 500;
        Storage.unlockScene(3);
        Host.Tap(menu.CardsComplete.gameObject);
        Host.RunFrames(2);
        // CardsComplete fills the collection so that the collected count equals the total.
        Assert.Equal(CardsInfo.TotalCards, CardsInfo.CardsCollected);
        Launches.Press(menu, nameof(menu.onClearProgress));
        // Clear progress quits. The next launch on the same folder shows zero coins, no unlocked
        // scene and no cheat flag.
        Assert.True(Host.QuitCalled);
    }, () =>
    {
        Launches.Boot();
        Assert.Equal(0, Storage.Coins);
        Assert.Equal(0, Storage.getHighestUnlockedScene());
        Assert.False(Storage.IsCheat);
        var menu = Launches.OpenTesterMenu();
        Launches.Press(menu, nameof(menu.onDownloadBeta));
        // Beta download sets its flag and quits.
        Assert.True(PlayerPrefsX.GetBool("downloadBeta"));
        Assert.True(Host.QuitCalled);
    });

    [Fact]
    public void Save_code_applied_in_the_tester_menu_restores_the_saved_game() => Launches.Run(() =>
    {
        Launches.Boot();
        Launches.CloseDailyReward();
        Storage.Coins = 1234;
        Storage.unlockScene(5);
        SceneController.ProcessReward(new GameObject("acorn"), "item:acorn");
        Storage.tutorialShown("tutorial_first_potions");
        PlayerPrefs.SetFloat("musicVolume", 0.4f);
        Host.RunFrames(90);
        // The save code and each portal's rewards are stored in AppContext, which outlives the
        // launch, so a later launch can compare against them.
        AppContext.SetData("Launches.SaveCode", SerializePlayerPrefs.PlayerPrefsString);
        // Rewards are joined with commas within a portal and semicolons between portals, so a
        // single string compare covers all 20 portals in order.
        AppContext.SetData("Launches.PortalRewards", string.Join(";", Enumerable.Range(0, 20).Select(i => string.Join(",", Storage.getPortalRewards(i)))));
    }, () =>
    {
        // Another install: the tester menu's code input, then Apply, which quits.
        Launches.Boot(newFolder: true);
        var menu = Launches.OpenTesterMenu();
        Assert.False(menu.CodeInputScreen.activeSelf);
        Launches.Press(menu, nameof(menu.OnCodeInput));
        Assert.True(menu.CodeInputScreen.activeSelf);
        menu.CodeText.text = (string)AppContext.GetData("Launches.SaveCode");
        // Apply is found under the code input screen, not directly under the menu.
        Launches.Press(menu.CodeInputScreen.transform, nameof(menu.OnApply));
        Assert.True(Host.QuitCalled);
    }, () =>
    {
        // Boot reuses the folder that the second launch created, so this checks the applied code
        // on that install.
        Launches.Boot();
        Assert.Equal(1234, Storage.Coins);
        Assert.Equal(5, Storage.getHighestUnlockedScene());
        Assert.True(Storage.HasInventoryItem("acorn"));
        Assert.True(Storage.hasTutorialBeenShown("tutorial_first_potions"));
        Assert.Equal(0.4f, SoundController.GetGroupVolume("music"));
        Assert.Equal((string)AppContext.GetData("Launches.PortalRewards"), string.Join(";", Enumerable.Range(0, 20).Select(i => string.Join(",", Storage.getPortalRewards(i)))));
        Assert.False(MapController.Inst.GetPortal(5).GetComponent<Portal>().IsLocked);
        Launches.NoExceptions();
    });

    [Fact]
    public void A_save_code_that_is_not_one_changes_nothing_and_does_not_quit() => Isolated.Run(() =>
    {
        Launches.Boot();
        var menu = Launches.OpenTesterMenu();
        Storage.Coins = 70;
        Launches.Press(menu, nameof(menu.OnCodeInput));
        menu.CodeText.text = "#not a save code#";
        Launches.Press(menu.CodeInputScreen.transform, nameof(menu.OnApply));
        // A malformed code shows up as a logged FormatException, and the app does not quit.
        Assert.Contains(Host.Logs, l => l.StartsWith("Exception: FormatException"));
        Assert.False(Host.QuitCalled);
        // The coins are read from PlayerPrefs, so the 70 set before the attempt proves the stored
        // save was not overwritten.
        Assert.Equal(70, PlayerPrefs.GetInt("coins"));
    });
}
