using System.IO;
using UnityEngine;
using Xunit;

public class StartTests
{
    [Fact]
    public void First_launch_extracts_the_starter_pack_and_reaches_the_map() => Isolated.Run(() =>
    {
        var folder = Isolated.Boot();
        Assert.True(Host.RunUntil(() => Host.ActiveSceneName == "map" && SceneController.Inst != null, 600));
        Host.RunFrames(60);
        Assert.True(File.Exists(Path.Combine(folder, "ItemsAndCollections.xml")));
        Assert.DoesNotContain(Host.Logs, l => l.StartsWith("Exception"));
    });
}
