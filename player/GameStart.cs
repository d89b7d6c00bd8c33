// The start: does the part Unity's player does for this game and nothing more. It sets the data
// folders and the application identifier, registers each scene by name with its root scripts and
// the values the scene would hold, registers the prefabs that Resources.Load asks for, runs the
// [RuntimeInitializeOnLoadMethod] methods and loads the first scene, "update".
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;

public static class GameStart
{
    public const string Identifier = "com.gamestudio.android.hiddenobject.adventure.lands";

    public static string AssetsFolder => Path.Combine(AppContext.BaseDirectory, "Assets");

    /// <summary>Sets up the host on the given persistent data folder and loads the first scene.</summary>
    public static void Boot(string persistentDataPath)
    {
        Directory.CreateDirectory(persistentDataPath);
        Host.Reset(persistentDataPath, Path.Combine(AssetsFolder, "StreamingAssets"), Path.Combine(AssetsFolder, "Resources"));
        Application.identifier = Identifier;
        RegisterScenes();
        Host.RegisterPrefab("Prefabs/GlobalUICanvas", BuildGlobalUICanvas);
        Host.RunStartupMethods(typeof(SceneController).Assembly);
        Host.LoadScene("update");
    }

    static void RegisterScenes()
    {
        Host.RegisterScene("update", () =>
        {
            Camera();
            Root<UpdateHandler>("UpdateHandler");
        });
        Host.RegisterScene("start", () =>
        {
            Camera();
            Root<Loader>("Loader");
        });
        Host.RegisterScene("map", BuildMap);
        Host.RegisterScene(ReleaseConfig.CoreGameFolder, () =>
        {
            Camera();
            Root<Scene>("Scene");
            Root<HiddenObjectGame>("HiddenObjectGame");
        });
        Host.RegisterScene("cards", () =>
        {
            Camera();
            Root<CardScreen>("CardScreen");
        });
        Host.RegisterScene("minigame_digger", () =>
        {
            Camera();
            var game = Root<DiggingGame>("DiggingGame");
            game.DigTilePrefab.AddComponent<DigTile>().Tiles = Blanks("tile", 4);
        });
    }

    static void BuildMap()
    {
        Camera();
        var potions = Root<PotionsController>("PotionsController");
        potions.Potions = Enumerable.Range(0, Storage.POTION_SLOTS).Select(i => Child<PotionController>(potions.gameObject, "Potion" + i)).ToArray();
        Root<InventoryController>("InventoryController");
        var coinGlobe = Root<CoinGlobeButton>("CoinGlobeButton");
        Root<CreatureButton>("CreatureButton");
        Root<LandGemController>("LandGemController");
        var sceneController = Root<SceneController>("SceneController");
        var map = sceneController.mapController;
        // The map's frame has the size of one land: 600 x 1640 pixels at 50 pixels a unit.
        map.mapPanAndZoom.borders.sprite = Blank("borders", 600, 1640, 50);
        map.portalPrefab.AddComponent<BoxCollider>().size = new Vector3(1.5f, 1.5f, 1f);
        map.portalPrefab.AddComponent<Portal>();
        map.portalGameObjects = new GameObject[20];
        for (int i = 0; i < 20; i++)
        {
            var template = new GameObject("portal" + i);
            template.AddComponent<SpriteRenderer>();
            template.transform.SetParent(map.transform, false);
            // Portals wind up the land in a zigzag, 1.5 units apart.
            template.transform.localPosition = new Vector3(i % 2 == 0 ? -2.5f : 2.5f, -14f + i * 1.5f, 0);
            map.portalGameObjects[i] = template;
        }
        var rewardScreen = sceneController.rewardScreen.GetComponent<RewardScreen>();
        rewardScreen.ExtraScreens = new[] { Child<Transform>(rewardScreen.gameObject, "Extra0").gameObject, Child<Transform>(rewardScreen.gameObject, "Extra1").gameObject };
        // Popups and screens wait hidden in the scene until they are shown.
        Hide(sceneController.rewardScreen, sceneController.levelStartScreen, sceneController.DailyReward.gameObject,
            sceneController.rateBoxPopup.gameObject, sceneController.EnergyScreen.gameObject, sceneController.TreasureChestPopup,
            sceneController.TravelRequirementsGO, coinGlobe.CoinGlobe);
        sceneController.TreasureChestPopup.AddComponent<TreasureChestReward>();
    }

    static void Hide(params GameObject[] objects)
    {
        foreach (var go in objects) go.SetActive(false);
    }

    static GameObject BuildGlobalUICanvas()
    {
        var canvas = new GameObject("GlobalUICanvas");
        canvas.AddComponent<Canvas>();
        canvas.AddComponent<SoftKeys>();
        var atlas = Child<ItemsInAtlas>(canvas, "ItemsInAtlas");
        atlas.items = AtlasSpriteNames().Select(Blank).ToArray();
        atlas.looseItems = new Sprite[0];
        atlas.miniItems = new Sprite[0];
        canvas.AddComponent<GlobalUICanvas>();
        return canvas;
    }

    /// <summary>Every sprite name the game looks up in ItemsInAtlas: the item ids of the data.</summary>
    static IEnumerable<string> AtlasSpriteNames()
    {
        var names = new HashSet<string>();
        var items = Path.Combine(AssetsFolder, "StreamingAssets", "starterpack", "ItemsAndCollections.xml");
        if (File.Exists(items))
            foreach (Match m in Regex.Matches(File.ReadAllText(items), "\\bid=\"([^\"]+)\""))
                names.Add(m.Groups[1].Value);
        names.Add("treasure_chest");
        names.Add("gold");
        return names;
    }

    static T Root<T>(string name) where T : Component
    {
        return new GameObject(name).AddComponent<T>();
    }

    static T Child<T>(GameObject parent, string name) where T : Component
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent.transform, false);
        return go.GetComponent<T>();
    }

    static void Camera()
    {
        var go = new GameObject("Main Camera");
        go.tag = "MainCamera";
        var camera = go.AddComponent<UnityEngine.Camera>();
        camera.orthographic = true;
        camera.orthographicSize = 9.6f;
        go.transform.position = new Vector3(0, 0, -10);
    }

    static Sprite Blank(string name) => Blank(name, 64, 64, 100);

    static Sprite Blank(string name, int width, int height, float pixelsPerUnit)
    {
        var sprite = Sprite.Create(new Texture2D(width, height), new Rect(0, 0, width, height), new Vector2(0.5f, 0.5f), pixelsPerUnit);
        sprite.name = name;
        return sprite;
    }

    static Sprite[] Blanks(string name, int count)
    {
        return Enumerable.Range(0, count).Select(i => Blank(name + i)).ToArray();
    }
}
