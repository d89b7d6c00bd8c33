/*
 * Checks the first launch and a later one. The first launch extracts the starter pack into the
 * save folder and brings up the map with music and the daily reward. Isolated.Relaunch runs the
 * second body as a new launch on the folder the first boot returned, where the pack is found
 * already in place and the saved coins remain.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class StartTests
{
    [Fact]
    public void First_launch_extracts_the_starter_pack_and_shows_the_map_with_its_first_popups() => Isolated.Run(() =>
    {
        var folder = Isolated.Boot();
        Assert.True(Host.RunUntil(() => Host.ActiveSceneName == "map" && SceneController.Inst != null, 600));
        Host.RunFrames(60);
        Assert.True(File.Exists(Path.Combine(folder, "land1", "Scene19.xml")));
        // Both lands' 20 portals are built from the data.
        Assert.Equal(40, SceneController.Inst.mapController.map.GetComponentsInChildren<Portal>(true).Length);
        Assert.True(SoundController.isSoundPlaying("music"));
        Assert.True(Object.FindObjectOfType<DailyRewardScreen>().gameObject.activeInHierarchy);
        // One portal of 40 open, no stars, no collection items: a third of 2.5 %.
        Assert.Equal("1", SceneController.Inst.ProgressButton.ProgressLabel.text);
        Assert.DoesNotContain(Host.Logs, l => l.StartsWith("Exception"));
    });

    [Fact]
    public void A_later_launch_goes_straight_through_to_the_map() => Isolated.Run(() =>
    {
        var folder = Isolated.BootToMap();
        Storage.Coins = 1234;
        Isolated.Relaunch(folder, () =>
        {
            Isolated.BootToMap();
            Assert.Contains("StarterPack: already in place", Host.Logs);
            Assert.Equal(1234, Storage.Coins);
            Assert.Equal("1234", Object.FindObjectOfType<CoinLabel>().coin_value.text);
        });
    });
}
