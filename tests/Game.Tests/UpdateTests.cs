/*
 * Exercises the game's update and feedback flows end to end against a local download server on
 * loopback. Each test creates the server before booting an isolated game, reaches the map, then
 * drives the update scene or settings screen by taps, frame runs and waits. WebStandIn starts the
 * server, trusts its CA through SSL_CERT_FILE and sets the process-wide default proxies to its
 * port. The files placed under its Folder decide what the game can download, and its Log file
 * records the requests the game posts.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Http;
using UnityEngine;
using Xunit;

public class UpdateTests
{
    /// <summary>The download server stand-in on loopback, reached through the proxy setting; its https CA is
    /// trusted through SSL_CERT_FILE. Dispose stops it.</summary>
    sealed class WebStandIn : IDisposable
    {
        public readonly DownloadServer Server;
        public readonly string Folder, Log;

        public WebStandIn()
        {
            // A fresh Guid-named root per instance keeps each test's served files, log and CA
            // apart from other runs.
            var root = Path.Combine(Path.GetTempPath(), "hog-tests", "server-" + Guid.NewGuid().ToString("N"));
            Folder = Path.Combine(root, "www");
            Log = Path.Combine(root, "posts.log");
            // Creating uhog/lands up front lets ServeCreaturesAndNewLand write its zips straight
            // into place; a test that serves nothing leaves monsters.zip absent, which the server
            // answers with 404.
            Directory.CreateDirectory(Path.Combine(Folder, "uhog", "lands"));
            Server = new DownloadServer(0, Folder, Log, Path.Combine(root, "ca.pem"));
            Environment.SetEnvironmentVariable("SSL_CERT_FILE", Path.Combine(root, "ca.pem"));
            // The port is read back from the server rather than taken from the 0 passed in, so the
            // proxy points at wherever it actually listens.
            UseProxy(Server.Port);
        }

        public void Dispose() => Server.Dispose();
    }

    static void UseProxy(int port)
    {
        // Both HttpClient.DefaultProxy and WebRequest.DefaultWebProxy are set so either request
        // API reaches the server; Dispose does not restore them.
        var proxy = new WebProxy("http://localhost:" + port);
        HttpClient.DefaultProxy = proxy;
        WebRequest.DefaultWebProxy = proxy;
    }

    static string StarterPack => Path.Combine(GameStart.AssetsFolder, "StreamingAssets", "starterpack");

    /// <summary>A zip of the given files (path relative to the data folder, content).</summary>
    static byte[] Zip(params (string path, byte[] data)[] files)
    {
        var ms = new MemoryStream();
        // leaveOpen is true so disposing the archive writes the zip's central directory without
        // closing ms; ToArray after the using block then returns a complete zip.
        using (var zip = new ZipArchive(ms, ZipArchiveMode.Create, true))
            foreach (var (path, data) in files)
                using (var s = zip.CreateEntry(path).Open()) s.Write(data, 0, data.Length);
        return ms.ToArray();
    }

    /// <summary>
    /// Entry names use prefix, not folder, so FilesOf("land1", "land2") repackages land1's starter
    /// files as land2.
    /// </summary>
    static (string, byte[])[] FilesOf(string folder, string prefix) => Directory.GetFiles(Path.Combine(StarterPack, folder))
        .Select(f => (prefix + "/" + Path.GetFileName(f), File.ReadAllBytes(f))).ToArray();

    /// <summary>The creature pack and update 1, which adds land 2 and renames land 0.</summary>
    static void ServeCreaturesAndNewLand(string folder)
    {
        // Entries sit under dgmons/, the folder the first test deletes and then checks for
        // 0_0.png.
        File.WriteAllBytes(Path.Combine(folder, "uhog", "monsters.zip"), Zip(FilesOf("dgmons", "dgmons")));
        var translations = System.Text.Encoding.UTF8.GetBytes("<data>\n<t id=\"land_0\" text=\"Enchanted Woods\"/>\n<t id=\"land_1\" text=\"Crystal Caves\"/>\n<t id=\"land_2\" text=\"Sunken Isles\"/>\n</data>\n");
        File.WriteAllBytes(Path.Combine(folder, "uhog", "lands", "update_1.zip"), Zip(FilesOf("land1", "land2").Append(("Translations.xml", translations)).ToArray()));
    }

    /// <summary>Runs to the update scene, once its UpdateHandler has started.</summary>
    static UpdateHandler UpdateScene()
    {
        // The handler found in the scene must also be UpdateHandler.Inst, so a handler that is not
        // the current instance does not end the wait.
        Assert.True(Host.RunUntil(() => Host.ActiveSceneName == "update" && UnityEngine.Object.FindObjectOfType<UpdateHandler>() is UpdateHandler u && u == UpdateHandler.Inst, 30));
        return UpdateHandler.Inst;
    }

    static UpdateHandler OpenUpdateFromMapButton()
    {
        // The button lies above the last land: drags bring it on screen, and a tap where it shows opens it.
        for (int i = 0; i < 3; i++) Host.Drag(new Vector2(540, 1700), new Vector2(540, 200), 10);
        Host.RunFrames(100);
        // The button's world position is turned into screen pixels so the tap lands where it is
        // drawn.
        Host.TapScreen(Camera.main.WorldToScreenPoint(UnityEngine.Object.FindObjectOfType<DownloadLevelsButton>().transform.position));
        return UpdateScene();
    }

    /// <summary>Runs frames, a millisecond apart, while the stand-in answers on its threads (at most 30 s).</summary>
    static bool Wait(Func<bool> condition)
    {
        var clock = System.Diagnostics.Stopwatch.StartNew();
        // Sleeping 1 ms and running one frame per pass gives the server's threads time to answer;
        // the condition is read once more after the loop, so a late success still passes.
        while (!condition() && clock.Elapsed.TotalSeconds < 30) { System.Threading.Thread.Sleep(1); Host.RunFrame(); }
        return condition();
    }

    [Fact]
    public void The_map_button_downloads_the_creature_pack_and_an_update_that_adds_a_land() => Isolated.Run(() =>
    {
        using var web = new WebStandIn();
        ServeCreaturesAndNewLand(web.Folder);
        var data = Isolated.Boot();
        Assert.True(Host.RunUntil(() => Host.ActiveSceneName == "map" && SceneController.Inst != null, 600));
        Host.RunFrames(30);
        // With dgmons deleted the creature pack counts as missing, so the update scene offers it
        // with update 1: the "2 updates" below.
        Directory.Delete(Path.Combine(data, "dgmons"), true);

        var update = OpenUpdateFromMapButton();
        Assert.Contains("2 updates", update.ProgressLabel.text);
        Host.Tap(update.NextButtonGO);
        Assert.True(Wait(() => Host.ActiveSceneName == "map" && SceneController.Inst != null && MapController.Inst != null));
        Host.RunFrames(30);

        Assert.True(File.Exists(Path.Combine(data, "dgmons", "0_0.png")));
        Assert.True(File.Exists(Path.Combine(data, "land2", "Scene19.xml")));
        // Version 1 means update_1.zip was applied, and the Enchanted Woods name below comes from
        // its Translations.xml.
        Assert.Equal(1, UpdateHandler.currentVersion);
        Assert.Equal(3, Storage.setCount);
        Assert.Equal(60, SceneController.Inst.mapController.map.GetComponentsInChildren<Portal>(true).Length);
        Assert.Equal("Enchanted Woods", Translations.translate("land_0"));
        Assert.DoesNotContain(Host.Logs, l => l.StartsWith("Exception"));
    });

    [Fact]
    public void A_server_that_is_down_gives_the_connectivity_error_and_skip_goes_on_to_the_map() => Isolated.Run(() =>
    {
        // Starting then disposing the server leaves the proxy pointing at a port where nothing
        // listens, so requests fail to connect instead of getting 404.
        new WebStandIn().Dispose();
        var data = Isolated.Boot();
        Assert.True(Host.RunUntil(() => Host.ActiveSceneName == "map" && SceneController.Inst != null, 600));
        Directory.Delete(Path.Combine(data, "dgmons"), true);

        var cancel = OpenUpdateFromMapButton().CancelHandler;
        Assert.True(cancel.gameObject.activeSelf);
        Assert.Equal(Translations.translate("update_cancel_connectivity_allow"), cancel.Text.text);
        // With this connectivity error the cancel panel offers skip but hides its update button.
        Assert.False(cancel.UpdateButton.gameObject.activeSelf);
        Host.Tap(cancel.SkipButton.gameObject);
        Assert.True(Host.RunUntil(() => Host.ActiveSceneName == "map", 60));
        // Skipping leaves the creature pack undownloaded.
        Assert.False(File.Exists(Path.Combine(data, "dgmons", "0_0.png")));
    });

    [Fact]
    public void A_creature_pack_missing_on_the_server_blocks_the_update_until_quit() => Isolated.Run(() =>
    {
        using var web = new WebStandIn();
        var data = Isolated.Boot();
        Assert.True(Host.RunUntil(() => Host.ActiveSceneName == "map" && SceneController.Inst != null, 600));
        Directory.Delete(Path.Combine(data, "dgmons"), true);

        // 404 for monsters.zip: the file is not found, and the game can't go on without it.
        var cancel = OpenUpdateFromMapButton().CancelHandler;
        Assert.Equal(Translations.translate("update_cancel_connectivity_block"), cancel.Text.text);
        // A blocking error hides skip, leaving quit as the way out.
        Assert.False(cancel.SkipButton.gameObject.activeSelf);
        Host.Tap(cancel.QuitButton.gameObject);
        Host.RunFrames(2);
        Assert.True(Host.QuitCalled);
    });

    [Fact]
    public void The_queued_update_item_leads_to_the_update_and_a_corrupt_zip_is_fetched_again_on_retry() => Isolated.Run(() =>
    {
        using var web = new WebStandIn();
        var zip = Path.Combine(web.Folder, "uhog", "lands", "update_1.zip");
        // These four bytes are not a valid zip, so the first download fetches the file but cannot
        // apply it.
        File.WriteAllBytes(zip, new byte[] { 1, 2, 3, 4 });
        Isolated.BootToMap();
        // A player who takes updates: the map asks the server whether the next one is there.
        PlayerPrefsX.SetBool("playerUsesUpdates", true);
        UnityEngine.SceneManagement.SceneManager.LoadScene("map");
        Assert.True(Wait(() => UpdateServer.IsUpdateAvailable));
        MissionQueueController.Inst.updateMissions();
        Host.RunFrames(30);
        var item = UnityEngine.Object.FindObjectsOfType<MissionQueueItem>().Single(i => i.Mission != null && i.Mission.IsUpdate);
        Host.Tap(item.gameObject);
        var update = UpdateScene();
        // The scene was opened from the mission queue item, not the map button.
        Assert.True(UpdateHandler.fromMissionButton);

        // Cancel asks first; its update button goes on with the download.
        MissionTests.Tap(update.CancelButtonGO, 2);
        Assert.Equal(Translations.translate("update_cancel_user_allow"), update.CancelHandler.Text.text);
        Host.Tap(update.CancelHandler.UpdateButton.gameObject);
        Host.RunFrames(2);
        // Next stays hidden while the download runs and shows again once it fails with the error
        // text.
        Assert.False(update.NextButtonGO.activeSelf);
        Assert.True(Wait(() => update.NextButtonGO.activeSelf));
        Assert.Equal(Translations.translate("update_error_text"), update.Text.text);
        // The failed zip leaves the version at 0.
        Assert.Equal(0, UpdateHandler.currentVersion);

        // The server now has a good zip: retry reads the list again, then the download applies it.
        File.WriteAllBytes(zip, Zip(("Translations.xml", System.Text.Encoding.UTF8.GetBytes("<data><t id=\"land_0\" text=\"Enchanted Woods\"/></data>"))));
        // Tapping Next after the error retries: the list is read again and the button goes back to
        // the update label before anything downloads.
        MissionTests.Tap(update.NextButtonGO, 2);
        Assert.Equal(Translations.translate("update_button_update"), update.NextButton.text);
        Assert.Equal(Translations.translate("update_next"), update.Text.text);
        Host.Tap(update.NextButtonGO);
        Assert.True(Wait(() => Host.ActiveSceneName == "map" && MapController.Inst != null));
        Assert.Equal(1, UpdateHandler.currentVersion);
        Assert.Equal("Enchanted Woods", Translations.translate("land_0"));
        // The map asks for update 2, which the server does not have: the answer still comes.
        Assert.True(Wait(() => Host.Logs.Contains("IsUpdateAvailable: False")));
    });

    [Fact]
    public void Feedback_posts_the_form_with_the_save_code_to_the_server() => Isolated.Run(() =>
    {
        using var web = new WebStandIn();
        Isolated.BootToMap();
        SettingsScreen.Inst.Show();
        MissionTests.Tap(SettingsScreen.Inst.transform.Find("FeedbackButton").gameObject, 20);
        var feedback = SettingsScreen.Inst.FeedBackScreen.GetComponent<Feedback>();
        Assert.True(feedback.gameObject.activeSelf && !SettingsScreen.Inst.gameObject.activeSelf);
        feedback.TextField.text = "The chest will not open";
        feedback.Email.text = "player@example.com";
        // The save code is captured before sending so the posted field can be compared against it.
        var code = SerializePlayerPrefs.PlayerPrefsString;
        MissionTests.Tap(feedback.transform.Find("Send").gameObject, 2);
        // The log file may not exist until the first post arrives, so an empty string stands in
        // until then.
        Func<string> posted = () => File.Exists(web.Log) ? File.ReadAllText(web.Log) : "";
        Assert.True(Wait(() => posted().Contains("POST https://docs.google.com/forms/")));
        var post = posted();
        // Values are URL-encoded before matching because the form body is posted encoded.
        Assert.Contains("entry.1245514869=" + WebUtility.UrlEncode(feedback.TextField.text), post);
        Assert.Contains("entry.994253588=" + WebUtility.UrlEncode(code), post);
        // The @ in the address appears as %40 in the encoded body.
        Assert.Contains("entry.485443144=player%40example.com", post);
    });
}
