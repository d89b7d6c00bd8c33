/*
 * Drives the settings screen, the mute button, the rate box, tutorials and hints, the lost-item
 * check, the restart screen and analytics through taps and frames on a simulated host. It then
 * checks what the game shows, plays and stores. Most facts pass several bodies to Launches.Run,
 * which runs each body as a new launch, and Launches.Boot reuses one save folder, so a later body
 * sees what an earlier one saved. Music reads the volume from the sound that is actually playing
 * rather than from the settings.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.Analytics;
using Xunit;

public class SettingsTests
{
    /// <summary>
    /// Takes the first audio source that is both looping and playing as the music. First throws
    /// when none plays, so this can only be read after a boot has reached the map.
    /// </summary>
    static AudioSource Music => UnityEngine.Object.FindObjectsOfType<AudioSource>().First(a => a.loop && a.isPlaying);

    /// <summary>
    /// The first launch sets music to a quarter and sound effects to half through the sliders. The
    /// second launch checks that both were saved and applied before the settings screen is opened
    /// again.
    /// </summary>
    [Fact]
    public void Settings_keep_music_and_sound_volume_across_launches_and_link_more_games() => Launches.Run(() =>
    {
        Launches.Boot();
        Launches.CloseDailyReward();
        Host.Tap(UnityEngine.Object.FindObjectOfType<SettingsButton>().gameObject);
        // Two frames let the screen become active before its state is read.
        Host.RunFrames(2);
        var settings = SettingsScreen.Inst;
        Assert.True(settings.gameObject.activeSelf);
        // Full volume is the default here because Launches.Run cleared the stored folder, so this
        // first boot is on a new save.
        Assert.Equal(1f, settings.Music.value);
        settings.Music.value = 0.25f;
        settings.Sfx.value = 0.5f;
        // The slider change alone must reach the playing music at once; the third argument
        // compares to three decimal places.
        Assert.Equal(0.25f, Music.volume, 3);
        Host.Tap(settings.Close.gameObject);
        // Twenty frames let the close finish before the screen and the canvas are checked.
        Host.RunFrames(20);
        Assert.False(settings.gameObject.activeSelf);
        Assert.False(GlobalUICanvas.Inst.AnyPanelsOpen);
    }, () =>
    {
        Launches.Boot();
        // The group volumes are read before any UI is opened, so they come from the saved settings
        // and not from the sliders.
        Assert.Equal(0.25f, SoundController.GetGroupVolume("music"));
        Assert.Equal(0.5f, SoundController.GetGroupVolume("sfx"));
        Assert.Equal(0.25f, Music.volume, 3);
        Launches.CloseDailyReward();
        Host.Tap(UnityEngine.Object.FindObjectOfType<SettingsButton>().gameObject);
        Host.RunFrames(10);
        // The sliders open on the saved values, not on the default 1.
        Assert.Equal(0.25f, SettingsScreen.Inst.Music.value);
        Assert.Equal(0.5f, SettingsScreen.Inst.Sfx.value);
        MissionTests.Tap(SettingsScreen.Inst.transform.Find("MoreGames").gameObject, 2);
        // Single fails if no link was opened or if more than one was.
        Assert.Equal("http://www.gamestudio.example/games/google", Application.OpenedUrls.Single());
        Host.RunFrames(20);
        Assert.False(SettingsScreen.Inst.gameObject.activeSelf);
        // Fails if any logged line starts with Exception.
        Launches.NoExceptions();
    });

    /// <summary>
    /// Each tap moves the button one state on. Four taps go music off, all off, sound on, and back
    /// to music off, which checks the wrap-around. The next launch must still show the last state.
    /// </summary>
    [Fact]
    public void Mute_button_cycles_music_off_all_off_sound_on_and_is_kept_across_launches() => Launches.Run(() =>
    {
        Launches.Boot();
        Launches.CloseDailyReward();
        var mute = UnityEngine.Object.FindObjectOfType<MuteButton>();
        Assert.Same(mute.mute_none, mute.target.sprite);
        // Each step holds the expected sprite name, the hint text, whether the music group is
        // muted and whether the all group is muted.
        var steps = new[] { ("mute_sfx", "Music off", true, false), ("mute_all", "All sound off", false, true), ("mute_none", "Sound on", false, false), ("mute_sfx", "Music off", true, false) };
        foreach (var (sprite, hint, music, all) in steps)
        {
            Host.Tap(mute.gameObject);
            Host.RunFrames(10);
            Assert.Equal(sprite, mute.target.sprite.name);
            Assert.Equal(hint, TutorialPopupSmall.Inst.text.text);
            Assert.True(TutorialPopupSmall.Inst.gameObject.activeSelf);
            Assert.Equal(music, SoundController.isGroupMuted("music"));
            Assert.Equal(all, SoundController.isGroupMuted("all"));
            // The music is silent when either group is muted and at full volume otherwise. For
            // example, the all-off step has music false and all true, so the expected volume is 0.
            Assert.Equal(music || all ? 0f : 1f, Music.volume, 3);
        }
        // Two and a half seconds after the last tap, the hint must have closed on its own.
        Host.RunSeconds(2.5f);
        Assert.False(TutorialPopupSmall.Inst.gameObject.activeSelf);
    }, () =>
    {
        Launches.Boot();
        Assert.Equal("mute_sfx", UnityEngine.Object.FindObjectOfType<MuteButton>().target.sprite.name);
        // Nothing is opened first, so the mute state kept from the last launch is applied during
        // start-up.
        Assert.Equal(0f, Music.volume);
    });

    /// <summary>
    /// The rate box appears only once portal 10 is unlocked. Later holds off only for the rest of
    /// that session, while Rate and Never stop it for good across launches.
    /// </summary>
    [Fact]
    public void Rate_box_asks_from_ten_portals_on_and_honours_later_rate_and_never() => Launches.Run(() =>
    {
        Launches.Boot();
        Launches.CloseDailyReward();
        var rate = SceneController.Inst.rateBoxPopup;
        // With only the first portal open, a reward does not raise the rate box.
        SceneController.ProcessReward(new GameObject("acorn"), "item:acorn");
        Host.RunFrames(10);
        Assert.False(rate.gameObject.activeSelf);
        // Once portal 10 is unlocked, the next reward shows the box.
        Storage.unlockScene(10);
        SceneController.ProcessReward(new GameObject("mushroom"), "item:mushroom");
        Host.RunFrames(10);
        Assert.True(rate.gameObject.activeSelf);
        Host.Tap(rate.transform.Find("Later").gameObject);
        Host.RunFrames(20);
        Assert.False(rate.gameObject.activeSelf);
        Assert.False(GlobalUICanvas.Inst.IsPanelOpen("ratebox"));
        // After Later, a further reward in the same session does not bring the box back.
        SceneController.ProcessReward(new GameObject("pinecone"), "item:pinecone");
        Host.RunFrames(10);
        Assert.False(rate.gameObject.activeSelf);
    }, () =>
    {
        // Later holds for that session only; rate opens the store page and is not asked again.
        Launches.Boot();
        Launches.CloseDailyReward();
        var rate = SceneController.Inst.rateBoxPopup;
        // Show is called directly rather than through a reward, and on this new launch it opens
        // the box.
        rate.Show();
        Assert.True(rate.gameObject.activeSelf);
        Host.Tap(rate.transform.Find("Rate").gameObject);
        Host.RunFrames(2);
        Assert.Equal("market://details?id=" + GameStart.Identifier, Application.OpenedUrls.Single());
        Host.RunFrames(20);
        // After Rate, a further Show leaves the box hidden.
        rate.Show();
        Assert.False(rate.gameObject.activeSelf);
    }, () =>
    {
        // A new folder gives a fresh save, so Never is tested apart from the Rate chosen earlier.
        // Portal 10 is unlocked again as in the first launch.
        Launches.Boot(newFolder: true);
        Launches.CloseDailyReward();
        Storage.unlockScene(10);
        SceneController.Inst.rateBoxPopup.Show();
        Host.Tap(SceneController.Inst.rateBoxPopup.transform.Find("Never").gameObject);
        Host.RunFrames(20);
    }, () =>
    {
        // This Boot reuses the folder that the third launch created, so Show has to respect the
        // Never stored there.
        Launches.Boot();
        Launches.CloseDailyReward();
        SceneController.Inst.rateBoxPopup.Show();
        Assert.False(SceneController.Inst.rateBoxPopup.gameObject.activeSelf);
    });

    [Fact]
    public void Tutorial_shows_once_a_hint_closes_by_itself_and_the_back_key_closes_the_panel_then_backgrounds_the_app() => Isolated.Run(() =>
    {
        Launches.Boot();
        Launches.CloseDailyReward();
        var tutorial = TutorialPopup.Inst;
        // Opening the collection for the first time shows its tutorial with a Close button.
        // Closing the tutorial leaves the collection panel open.
        Host.Tap(TopBar.Inst.collectionButton);
        Host.RunFrames(20);
        Assert.True(tutorial.gameObject.activeSelf);
        Assert.Equal(Translations.translate("tutorial_first_collection_open"), tutorial.text.text);
        Assert.Equal("Close", tutorial.NextButton.text);
        Host.Tap(tutorial.next.gameObject);
        Host.RunFrames(20);
        Assert.False(tutorial.gameObject.activeSelf);
        Assert.True(TopBar.Inst.isPanelOpen);

        // Escape with a panel open closes only the panel and makes no Android call.
        Host.PressKey(KeyCode.Escape);
        Host.RunFrames(30);
        Assert.False(TopBar.Inst.isPanelOpen);
        Assert.Empty(AndroidJavaObject.Calls);
        // The second opening shows no tutorial, because it is shown only once.
        Host.Tap(TopBar.Inst.collectionButton);
        Host.RunFrames(20);
        Assert.False(tutorial.gameObject.activeSelf);
        Host.PressKey(KeyCode.Escape);
        Host.RunFrames(30);
        Assert.False(TopBar.Inst.isPanelOpen);

        // A locked portal tells why in a hint that closes after three seconds.
        Host.Tap(MapController.Inst.GetPortal(3));
        Host.RunFrames(10);
        var hint = TutorialPopupSmall.Inst;
        Assert.True(hint.gameObject.activeSelf);
        Assert.Equal(Translations.translate("map_portal_locked"), hint.text.text);
        // 3.5 seconds is past the three seconds the hint stays open.
        Host.RunSeconds(3.5f);
        Assert.False(hint.gameObject.activeSelf);

        // On the map the back key sends the app to the background.
        Host.PressKey(KeyCode.Escape);
        Host.RunFrames(2);
        // With no panel open, Escape calls moveTaskToBack on the Android side, and the game stays
        // on the map scene.
        Assert.Contains(AndroidJavaObject.Calls, c => c.EndsWith(".moveTaskToBack"));
        Assert.Equal("map", Host.ActiveSceneName);
        Launches.NoExceptions();
    });

    [Fact]
    public void Integrity_check_puts_lost_items_back_into_portals_on_the_next_launch() => Launches.Run(() =>
    {
        Launches.Boot();
        Launches.CloseDailyReward();
        SceneController.ProcessReward(new GameObject("mushroom"), "item:mushroom");
        // Ninety frames let the mushroom reward finish before the portal contents are changed.
        Host.RunFrames(90);
        // Lost: a collection item and a mission item vanish from the portals.
        Storage.removeRewardFromAllPortals("item:acorn");
        Storage.removeRewardFromAllPortals("item:lantern");
        Assert.Equal(-1, Storage.findRewardInPortals("item:acorn"));
        // All 19 rune stones are lost while the player holds one: that one stands for a single lost stone.
        Storage.removeRewardFromAllPortals("item:rune_stone");
        Storage.AddInventoryItem("rune_stone");
    }, () =>
    {
        Launches.Boot();
        // The lost items are logged as the acorn, eighteen rune stones and the lantern. The 19
        // stones removed, less the 1 held, gives 18.
        Assert.Contains(Host.Logs, l => l.Contains("Lost items: acorn " + string.Concat(Enumerable.Repeat("rune_stone ", 18)) + "lantern"));
        Assert.Equal(18, Storage.getPortalRewards(0).Count(r => r == "item:rune_stone"));
        // Only portal 0 is open, so that is where they go.
        Assert.Equal(0, Storage.findRewardInPortals("item:acorn"));
        Assert.Equal(0, Storage.findRewardInPortals("item:lantern"));
        // An item the player owns is not lost.
        Assert.Equal(-1, Storage.findRewardInPortals("item:mushroom"));
        Assert.True(Storage.HasInventoryItem("mushroom"));
    });

    [Fact]
    public void Missing_data_file_shows_the_restart_screen_and_the_next_launch_restores_it() => Launches.Run(() =>
    {
        var folder = Launches.Boot();
        Launches.CloseDailyReward();
        Assert.False(RestartHandler.Inst.gameObject.activeSelf);
        // Deleting this image from the save folder makes the next opening of portal 0 fail to find
        // it.
        File.Delete(Path.Combine(folder, "land0", "Scene0.png"));
        Host.Tap(MapController.Inst.GetPortal(0));
        // RunUntil returns false if the restart screen has not appeared within its limit of 300,
        // and the message then names the failure.
        Assert.True(Host.RunUntil(() => RestartHandler.Inst.gameObject.activeSelf, 300), "no restart screen");
        Assert.True(PlayerPrefsX.GetBool("corrupt_data"));
        // The event names the missing file by its folder and name, without the extension.
        Assert.Contains(Analytics.Events, e => e.Key == "asset_not_found" && (string)e.Value["filename"] == "land0/Scene0");
        MissionTests.Tap(RestartHandler.Inst.transform.Find("RestartButton").gameObject, 2);
        Assert.True(Host.QuitCalled);
    }, () =>
    {
        var folder = Launches.Boot();
        // On the next launch the deleted image exists again and the corrupt_data flag is cleared.
        Assert.True(File.Exists(Path.Combine(folder, "land0", "Scene0.png")));
        Assert.False(PlayerPrefsX.GetBool("corrupt_data"));
        Assert.False(RestartHandler.Inst.gameObject.activeSelf);
        Launches.NoExceptions();
    });

    [Fact]
    public void Analytics_wait_for_start_up_then_send_and_exceptions_are_reported_outside_cheat_sessions() => Isolated.Run(() =>
    {
        Isolated.Boot();
        // An exception logged before start-up is complete sends nothing yet.
        Debug.LogException(new InvalidOperationException("early failure"));
        Assert.Empty(Analytics.Events);
        Assert.Empty(FGLEnhance.LoggedEvents);
        // Once the map is up, the earlier exception reaches both event lists.
        Assert.True(Host.RunUntil(() => Host.ActiveSceneName == "map" && SceneController.Inst != null, 600));
        var sent = Analytics.Events.First(e => e.Key == "exception");
        Assert.Contains("early failure", (string)sent.Value["logString"]);
        Assert.StartsWith("exception logString:", FGLEnhance.LoggedEvents.First());

        // A cheat session sends nothing.
        Storage.IsCheat = true;
        // Counting the events before and after the cheat exception proves that nothing new was
        // sent.
        int count = Analytics.Events.Count;
        Debug.LogException(new InvalidOperationException("cheat failure"));
        Assert.Equal(count, Analytics.Events.Count);
    });
}
