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
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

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
            var update = Root<UpdateHandler>("UpdateHandler");
            // Next starts the download (or, after an error, the retry); Cancel asks whether to skip it.
            OnClick(update.NextButtonGO.GetComponent<Button>(), update.StartDownload);
            OnClick(update.CancelButtonGO.GetComponent<Button>(), update.Cancel);
        });
        Host.RegisterScene("start", () =>
        {
            Camera();
            Root<Loader>("Loader");
        });
        Host.RegisterScene("map", BuildMap);
        Host.RegisterScene(ReleaseConfig.CoreGameFolder, BuildCoreGame);
        Host.RegisterScene("cards", BuildCards);
        Host.RegisterScene("minigame_digger", BuildDigger);
    }

    static void BuildDigger()
    {
        Camera();
        var game = Root<DiggingGame>("DiggingGame");
        // The dig field: 7 x 8 cells of 128 pixels, fenced round, and one row of ground below it.
        game.Content.GetComponent<UnityEngine.UI.GridLayoutGroup>().cellSize = new Vector2(128, 128);
        game.Content.GetComponent<RectTransform>().sizeDelta = new Vector2(7 * 128, 8 * 128);
        UnityEngine.Object.Destroy(game.DigTilePrefab);
        game.DigTilePrefab = Prefab<DigTile>("DigTile", 128, 128, tile =>
        {
            tile.Tiles = Blanks("tile", 4);
            tile.tree = Blank("tree");
            tile.Key = Blank("key");
            tile.Chest = Blank("chest");
            tile.Monster = Blank("monster");
            // Set by the game to the scene's DiggingGame when it lays out the tiles; empty in the prefab.
            UnityEngine.Object.DestroyImmediate(tile.DiggingGame.gameObject, true);
            tile.DiggingGame = null;
        });
        // The banner plays its animation when shown and calls back when it ends.
        UnityEngine.Object.Destroy(game.Banner);
        game.Banner = Prefab<Banner>("Banner", 1080, 400, banner =>
        {
            banner.MainAnimation.autoPlay = false;
            banner.MainAnimation.duration = 2.5f;
            banner.MainAnimation.onComplete.AddListener(banner.onComplete);
        });
        game.BannerImageShovel = Blank("banner_shovel");
        game.BannerImageChest = Blank("banner_chest");
        game.BannerImageMonster = Blank("banner_monster");
        // The retry popup (after a lost game) offers a retry for an ad or the way back; the exit leaves at any time.
        var retry = game.RetryPopup.AddComponent<RetryPopup>();
        Button(game.RetryPopup, "RetryButton", retry.OnRetryButton);
        Button(game.RetryPopup, "CloseButton", retry.OnCloseButton);
        Button(game.CanvasOverlay.gameObject, "ExitButton", game.OnExit);
        Hide(game.RetryPopup);
    }

    static void BuildMap()
    {
        Camera();
        // The scene's EventSystem (the map pans only when there is one and the finger is on no UI element).
        Root<EventSystem>("EventSystem");
        var potions = Root<PotionsController>("PotionsController");
        potions.Potions = Enumerable.Range(0, Storage.POTION_SLOTS).Select(i => Child<PotionController>(potions.gameObject, "Potion" + i)).ToArray();
        // A tap on a slot shows its potion (or the shop); the shelf's handle slides the shelf up, or down out of sight.
        potions.BottomYPos = -300;
        foreach (var slot in potions.Potions) OnClick(slot.GetComponent<Button>(), slot.onClick);
        Button(potions.gameObject, "Handle", potions.Toggle);
        Root<InventoryController>("InventoryController");
        // The coin globe button opens the coin globe popup, whose Collect pays out; the creature button leads to the cards.
        var coinGlobe = Root<CoinGlobeButton>("CoinGlobeButton");
        OnClick(coinGlobe.GetComponent<Button>(), coinGlobe.openCoinGlobeWindow);
        // The coin globe popup holds the globe in a panel; the coins that drop into it are a prefab.
        coinGlobe.CoinGlobe.AddComponent<PopupEffect>();
        var globe = Child<CoinGlobe>(Child<Transform>(coinGlobe.CoinGlobe, "Panel").gameObject, "Globe");
        UnityEngine.Object.Destroy(globe.CoinGlobeCoinPrefab);
        globe.CoinGlobeCoinPrefab = Host.BuildPrefab(() => new GameObject("CoinGlobeCoin").AddComponent<CoinGlobeCoin>().gameObject);
        OnClick(globe.CollectButton, globe.OnCollect);
        var creatures = Root<CreatureButton>("CreatureButton");
        OnClick(creatures.GetComponent<Button>(), creatures.onClick);
        var landGem = Root<LandGemController>("LandGemController");
        var sceneController = Root<SceneController>("SceneController");
        var map = sceneController.mapController;
        // The map's frame has the size of one land: 600 x 1640 pixels at 50 pixels a unit.
        map.mapPanAndZoom.borders.sprite = Blank("borders", 600, 1640, 50);
        // The frame lies on the map and scales with it; the map pans up to where it meets the screen's edges and the top
        // of the bottom bar (200 pixels high on the screen-sized main canvas).
        map.mapPanAndZoom.borders.transform.SetParent(map.map.transform, false);
        map.mapPanAndZoom.MainCanvas.sizeDelta = new Vector2(Screen.width, Screen.height);
        map.mapPanAndZoom.BottomBar.sizeDelta = new Vector2(Screen.width, 200);
        map.mapPanAndZoom.BottomBar.anchoredPosition = new Vector2(0, 100);
        // One map object holds the land paths, the portals and the land segments, and is what pan and zoom move.
        map.Path.transform.SetParent(map.map.transform, false);
        UnityEngine.Object.Destroy(map.mapPanAndZoom.map);
        map.mapPanAndZoom.map = map.map;
        // The land gem floats above the land's last portal, in a holder on the map (RemoveGem hides the holder).
        landGem.transform.SetParent(Child<Transform>(map.map, "LandGem"), false);
        landGem.transform.localPosition = new Vector3(0, 15.5f, 0);
        landGem.gameObject.AddComponent<BoxCollider>().size = new Vector3(1.5f, 1.5f, 1f);
        UnityEngine.Object.Destroy(map.portalPrefab);
        map.portalPrefab = Host.BuildPrefab(() =>
        {
            var portal = new GameObject("Portal");
            portal.AddComponent<BoxCollider>().size = new Vector3(1.5f, 1.5f, 1f);
            var script = portal.AddComponent<Portal>();
            // The portal's number lies on a label of its own; the gold by a portal is a prefab that a tap collects.
            script.portalIndex.transform.SetParent(Child<Transform>(portal, "Label"), false);
            UnityEngine.Object.DestroyImmediate(script.MapGoldPrefab);
            script.MapGoldPrefab = Host.BuildPrefab(() =>
            {
                var gold = new GameObject("MapGold");
                gold.AddComponent<BoxCollider>().size = new Vector3(1f, 1f, 1f);
                gold.AddComponent<MapGold>();
                return gold;
            });
            return portal;
        });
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
        // The reel's slots (the reward shown and its copies) lie in a holder of their own.
        rewardScreen.rewardController.transform.SetParent(Child<Transform>(rewardScreen.gameObject, "Slots"), false);
        // Close takes the reward; the bonus button rolls again after a rewarded ad.
        OnClick(rewardScreen.CloseButton, rewardScreen.onClose);
        OnClick(rewardScreen.BonusButton, rewardScreen.onRollAgain);
        // The reward screen's bottom panel offers the no-ads purchase and the adjoe offer wall.
        var offers = Child<RewardScreenIAP>(rewardScreen.gameObject, "RewardScreenIAP");
        OnClick(offers.Buy.GetComponent<Button>(), offers.onBuyClick);
        OnClick(offers.AdJoe.GetComponent<Button>(), offers.onAdJoeClick);
        // Popups and screens wait hidden in the scene until they are shown.
        Hide(sceneController.rewardScreen, sceneController.levelStartScreen, sceneController.DailyReward.gameObject,
            sceneController.rateBoxPopup.gameObject, sceneController.EnergyScreen.gameObject, sceneController.TreasureChestPopup,
            sceneController.TravelRequirementsGO, coinGlobe.CoinGlobe);
        // The top bar's unlimited-energy sign shows only once the player has unlimited energy.
        Hide(sceneController.topBar.unlimitedIcon);
        // The top bar shows the coins; its collection button opens and closes the collection panel.
        Child<CoinLabel>(sceneController.topBar.gameObject, "CoinLabel");
        OnClick(sceneController.topBar.collectionButton.GetComponent<Button>(), sceneController.topBar.UserToggle);
        // A tap on the chest opens it before its shake ends.
        var chest = sceneController.TreasureChestPopup.AddComponent<TreasureChestReward>();
        OnClick(chest.Chest.GetComponent<Button>(), chest.OpenChest);
        // The travel requirements' button (Travel or Close, as its caption says) closes them.
        var travel = sceneController.TravelRequirementsGO.AddComponent<TravelRequirements>();
        travel.ButtonCaption.transform.SetParent(Button(travel.gameObject, "Button", travel.OnClose).transform, false);
        // The rate box's three answers; the energy screen's quick charge and close; the shop's close.
        var rate = sceneController.rateBoxPopup;
        Button(rate.gameObject, "Rate", rate.onRate);
        Button(rate.gameObject, "Later", rate.onLater);
        Button(rate.gameObject, "Never", rate.onNever);
        OnClick(sceneController.EnergyScreen.QuickChargeButton.GetComponent<Button>(), sceneController.EnergyScreen.OnClickCharge);
        Button(sceneController.EnergyScreen.gameObject, "Close", sceneController.EnergyScreen.OnClose);
        Button(sceneController.shop.gameObject, "Close", sceneController.shop.OnClose);
        // The mission popup's close button (shown for the daily and egg quests).
        OnClick(sceneController.missionPopup.closeButton.GetComponent<Button>(), sceneController.missionPopup.onClose);
        // The level start screen's back button hides it; its play bar shows its three stars, lit or unlit.
        var startScreen = sceneController.levelStartScreen.AddComponent<LevelStartScreen>();
        OnClick(startScreen.backButton, startScreen.GetComponent<PopupEffect>().disable);
        var startBar = startScreen.ProgressBarController;
        startBar.Stars = Enumerable.Range(0, 3).Select(i => Child<RectTransform>(startBar.Bar.gameObject, "Star" + i)).ToArray();
        startBar.TextureStarOn = new Texture2D(64, 64) { name = "star_on" };
        startBar.TextureStarOff = new Texture2D(64, 64) { name = "star_off" };
        // The mission popup's character: its "image" and "shadow" children, the shadow with its sprite.
        var character = sceneController.missionPopup.MissionCharacterController;
        character.CharacterImage.name = "image";
        character.Shadow.name = "shadow";
        character.Shadow.sprite = Blank("shadow");
        // Its effects the data names, hidden children: fire (particles placed by the effect's parameters) and
        // float (a moving copy of the character's image).
        var floating = Child<Effect_float1>(character.gameObject, "float1");
        UnityEngine.Object.DestroyImmediate(floating.SourceImage.gameObject);
        floating.SourceImage = character.CharacterImage;
        floating.Speed = 2f;
        floating.Distance = 0.1f;
        Hide(Child<Effect_fire1>(character.gameObject, "fire1").gameObject, floating.gameObject);
        // Fiona's hint popup pops in and out with a PopupEffect of its own.
        sceneController.fionaPopup.popupEffect = OwnEffect(sceneController.fionaPopup.popupEffect);
        // The arrows to the next land light up only when its requirements are met.
        map.Arrows.SetActive(false);
        // A tap on Fiona asks her for a hint.
        map.Fiona.gameObject.AddComponent<BoxCollider>().size = new Vector3(1.5f, 2f, 1f);
        // The daily reward closes when its reward is collected.
        OnClick(sceneController.DailyReward.CollectButton, sceneController.DailyReward.gameObject.AddComponent<PopupEffect>().disable);
        // The daily reward's row of days, which scrolls to the current day, starts with the first day's tile.
        sceneController.DailyReward.DayPrefab.transform.SetParent(sceneController.DailyReward.Content.transform, false);
        // The map's end titles hold the download button (kept while the player has no updates); a tap where it shows opens it.
        // It stands to the left of the titles, clear of the land gem at the same height in the last land and of its last portal.
        var downloadButton = map.map.transform.Find("EndTitles").Find("UpdateButton").gameObject;
        downloadButton.transform.localPosition = new Vector3(-3.5f, 0, 0);
        downloadButton.AddComponent<BoxCollider>().size = new Vector3(3f, 1.5f, 1f);
        downloadButton.AddComponent<DownloadLevelsButton>();
        // The tester menu (opened by the secret tap code): a button for each of its handlers, named after it,
        // Apply in the code input screen, the all-cards toggle, and the reset button.
        UnityEngine.Object.Destroy(map.developerPrefab);
        map.developerPrefab = Host.BuildPrefab(() =>
        {
            var menu = new GameObject("DeveloperMenu");
            var console = menu.AddComponent<DeveloperConsole>();
            foreach (var call in new UnityAction[] { console.onClearProgress, console.onUnlockAllPortals, console.onUnlockAllLands, console.onRemoveAds,
                console.onSkipHO, console.onQuestTestMode, console.onDiggerTestMode, console.ShowAdjoeOfferWall, console.onPlayThisLand,
                console.onDownloadBeta, console.OnCodeInput, console.onClose })
                Button(menu, call.Method.Name, call);
            Button(console.CodeInputScreen, nameof(console.OnApply), console.OnApply);
            Host.AddSceneCall(console.CardsComplete.onValueChanged, (UnityAction<Toggle>)console.onCardsComplete, console.CardsComplete);
            var reset = Child<ResetButton>(menu, "ResetButton");
            OnClick(reset.GetComponent<Button>(), reset.onClick);
            return menu;
        });
        // The settings and mute buttons.
        var settings = Root<SettingsButton>("SettingsButton");
        OnClick(settings.GetComponent<Button>(), settings.onClick);
        var mute = Root<MuteButton>("MuteButton");
        OnClick(mute.GetComponent<Button>(), mute.onClick);
        mute.mute_none = Blank("mute_none");
        mute.mute_sfx = Blank("mute_sfx");
        mute.mute_all = Blank("mute_all");
    }

    static void BuildCards()
    {
        Camera();
        // The card screen lies on a screen-space canvas (a unit is a pixel) whose raycaster finds the tapped card.
        var canvas = Root<Canvas>("Canvas");
        canvas.gameObject.AddComponent<UnityEngine.UI.GraphicRaycaster>();
        var screen = Child<CardScreen>(canvas.gameObject, "CardScreen");
        // The scroll view fills the screen from its top edge, where its content, the 800-pixel-wide list, is anchored.
        var view = screen.ScrollRect.GetComponent<RectTransform>();
        view.pivot = new Vector2(0, 1);
        view.sizeDelta = new Vector2(Screen.width, Screen.height);
        view.localPosition = new Vector3(0, Screen.height, 0);
        // A drag moves the list within the scroll view's own rect; its background takes the drags and taps between the cards.
        UnityEngine.Object.Destroy(screen.ScrollRect.content.gameObject);
        UnityEngine.Object.Destroy(screen.ScrollRect.viewport.gameObject);
        screen.ScrollRect.content = screen.Content2.GetComponent<RectTransform>();
        screen.ScrollRect.viewport = view;
        view.gameObject.AddComponent<UnityEngine.UI.Image>();
        screen.Content2.transform.SetParent(view, false);
        screen.Content2.transform.localPosition = new Vector3((Screen.width - 800) / 2f, 0, 0);
        var shop = screen.MiniCardShop;
        foreach (var blank in new[] { screen.Card, screen.HatchCard, screen.Divider, shop.ShopEntryPrefab })
            UnityEngine.Object.Destroy(blank);
        // The list's prefabs: a card, a hatcher (its element counts and time each in a row of their own) and a clan divider.
        screen.Card = Prefab<Card>("Card", 200, 280);
        screen.HatchCard = Prefab<CardHatch>("HatchCard", 200, 280, hatch =>
        {
            foreach (var label in new[] { hatch.Element_Air, hatch.Element_Earth, hatch.Element_Fire, hatch.Element_Void, hatch.Element_Water, hatch.Element_Time })
                label.transform.SetParent(Child<Transform>(hatch.gameObject, label.name + "Row"), false);
            // Its action button (hatch, open or the element shop) and the hatch-now controls: buy for coins, or an ad.
            OnClick(hatch.Button.GetComponent<Button>(), hatch.onActionButton);
            hatch.BuyButton.transform.SetParent(hatch.HalveTimeGameObject.transform, false);
            OnClick(hatch.BuyButton.GetComponent<Button>(), hatch.OnHatchNowButtonBuy);
            Button(hatch.HalveTimeGameObject, "AdButton", hatch.OnHatchNowButtonAd);
        });
        screen.Divider = Prefab<RectTransform>("Divider", 800, 80);
        shop.ShopEntryPrefab = Host.BuildPrefab(() =>
        {
            var entry = new GameObject("ShopEntry");
            entry.AddComponent<UnityEngine.UI.LayoutElement>().preferredHeight = 230;
            entry.AddComponent<ShopEntryController>();
            return entry;
        });
        // A tap on the list zooms the card there in, or the zoomed one out; the close button goes back to the map, up to the hatchers.
        OnPointer(screen.ScrollRect.gameObject, EventTriggerType.PointerClick, screen.onScreenTapped);
        Button(screen.gameObject, "CloseButton", screen.onClose);
        OnClick(screen.UpButton.GetComponent<Button>(), screen.onUp);
        // The element shop and the popups pop in and out, close by their buttons, and wait hidden until shown.
        Button(shop.gameObject, "CloseButton", shop.OnClose);
        Button(screen.CantHatchPopup.gameObject, "CloseButton", screen.CantHatchPopup.OnClose);
        Button(screen.HatchNotYetReadyPopup.gameObject, "CloseButton", screen.HatchNotYetReadyPopup.OnClose);
        foreach (var popup in new[] { shop.gameObject, screen.CantHatchPopup.gameObject, screen.HatchNotYetReadyPopup.gameObject })
        {
            popup.AddComponent<PopupEffect>();
            popup.SetActive(false);
        }
    }

    /// <summary>A prefab of the given size holding T, with an image as the face a tap hits.</summary>
    static GameObject Prefab<T>(string name, float width, float height, Action<T> setUp = null) where T : Component
    {
        return Host.BuildPrefab(() =>
        {
            var go = new GameObject(name);
            go.GetComponent<RectTransform>().sizeDelta = new Vector2(width, height);
            go.AddComponent<UnityEngine.UI.Image>();
            setUp?.Invoke(go.AddComponent<T>());
            return go;
        });
    }

    /// <summary>The scene's On Click entry on a button: a tap on it makes the call.</summary>
    static Button OnClick(Button button, UnityAction call)
    {
        Host.AddSceneCall(button.onClick, call);
        return button;
    }

    /// <summary>A button in the parent (where a player sees it) whose On Click entry makes the call.</summary>
    static Button Button(GameObject parent, string name, UnityAction call) => OnClick(Child<Button>(parent, name), call);

    /// <summary>An EventTrigger entry on the object: the pointer event makes the call (with the event data when it takes it).</summary>
    static void OnPointer(GameObject go, EventTriggerType id, Delegate call)
    {
        var entry = new EventTrigger.Entry { eventID = id };
        Host.AddSceneCall(entry.callback, call);
        go.GetComponent<EventTrigger>().triggers.Add(entry);
    }

    static void Hide(params GameObject[] objects)
    {
        foreach (var go in objects) go.SetActive(false);
    }

    static void BuildCoreGame()
    {
        Camera();
        var scene = Root<Scene>("Scene");
        // The scene fits between two markers in screen pixels (above the bottom panel, below the top edge);
        // a tiled mask covers the rest.
        var placement = scene.gameObject.AddComponent<ScenePlacement>();
        scene.transform.Find("LowerSceneLimit").position = new Vector3(Screen.width / 2f, 200, 0);
        scene.transform.Find("UpperSceneLimit").position = new Vector3(Screen.width / 2f, 1700, 0);
        typeof(ScenePlacement).GetField("maskTexture2D", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
            .SetValue(placement, new Texture2D(64, 64));
        UnityEngine.Object.Destroy(scene.IngameElementPrefab);
        scene.IngameElementPrefab = Host.BuildPrefab(() => new GameObject("IngameElement"));
        Hide(scene.ElementsTutorial);

        var game = Root<HiddenObjectGame>("HiddenObjectGame");
        // The items panel and the ring panel share the bottom panel below the scene; the level-end screen is a popup.
        var ui = Root<Canvas>("Canvas");
        var panel = game.itemsPanelController;
        panel.MaxImages = 5;
        panel.MaxWords = 5;
        panel.transform.SetParent(ui.transform, false);
        panel.ImagePanel.transform.position = panel.WordPanel.transform.position = new Vector3(420, 100, 0);
        game.RingPanel.transform.SetParent(ui.transform, false);
        game.RingPanel.transform.position = new Vector3(960, 100, 0);
        var levelEnd = game.levelEndScreen;
        levelEnd.transform.SetParent(ui.transform, false);
        UnityEngine.Object.Destroy(levelEnd.popupEffect.gameObject);
        levelEnd.popupEffect = levelEnd.GetComponent<PopupEffect>();
        var bar = levelEnd.ProgressBarController;
        bar.Stars = Enumerable.Range(0, 3).Select(i => Child<RectTransform>(bar.Bar.gameObject, "Star" + i)).ToArray();

        // Ring effects: the wind ring's tornado is a prefab; the earth ring's rocks fall from points above the scene.
        var rings = game.ringController;
        UnityEngine.Object.Destroy(rings.Tornado);
        rings.Tornado = Host.BuildPrefab(() => new GameObject("Tornado").AddComponent<Tornado>().gameObject);
        var rocks = rings.Rocks.AddComponent<Rocks>();
        UnityEngine.Object.Destroy(rocks.rock);
        rocks.rock = Host.BuildPrefab(() => new GameObject("Rock").AddComponent<Rock>().gameObject);
        for (int i = 0; i < 4; i++)
            Child<Transform>(rocks.gameObject, "RockPoint" + i).position = new Vector3(-4.5f + i * 3f, 8f, -1f);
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
        // The item detail hides on its close and on its find: scene calls, which its cleanup() of listeners leaves in place.
        var detail = canvas.GetComponent<GlobalUICanvas>().ItemDetail;
        OnClick(detail.close, detail.gameObject.AddComponent<PopupEffect>().disable);
        OnClick(detail.find, detail.GetComponent<PopupEffect>().disable);
        // The popups wait hidden until shown, each popping in and out with a PopupEffect of its own.
        var tutorial = Child<TutorialPopup>(canvas, "TutorialPopup");
        tutorial.popupEffect = OwnEffect(tutorial.popupEffect);
        var hint = Child<TutorialPopupSmall>(canvas, "TutorialPopupSmall");
        hint.popupEffect = OwnEffect(hint.popupEffect);
        var message = Child<MessagePopup>(canvas, "MessagePopup");
        message.popupEffect = OwnEffect(message.popupEffect);
        var settings = Child<SettingsScreen>(canvas, "Settings");
        settings.popupEffect = OwnEffect(settings.popupEffect);
        // The settings' buttons: more games, feedback and (shown on iOS) restore purchases; the sound slider
        // plays a sample when let go.
        Button(settings.gameObject, "MoreGames", settings.MoreGames);
        Button(settings.gameObject, "FeedbackButton", settings.OnFeedback);
        OnClick(settings.RestorePurchases.GetComponent<Button>(), settings.RestorePurchasesIos);
        OnPointer(settings.Sfx.gameObject, EventTriggerType.PointerUp, settings.onSfxReleased);
        // The feedback screen is a panel of its own beside the settings, which close as it opens.
        var feedback = Child<Feedback>(canvas, "Feedback");
        feedback.popupEffect = OwnEffect(feedback.popupEffect);
        Button(feedback.gameObject, "Send", feedback.OnFeedback);
        Button(feedback.gameObject, "Close", feedback.OnClose);
        UnityEngine.Object.DestroyImmediate(settings.FeedBackScreen);
        settings.FeedBackScreen = feedback.gameObject;
        var restart = Child<RestartHandler>(canvas, "Restart");
        Button(restart.gameObject, "RestartButton", restart.onRestart);
        var coinShop = Child<MiniCoinShop>(canvas, "MiniCoinShop");
        Button(coinShop.gameObject, "Close", coinShop.OnClose);
        Hide(tutorial.gameObject, hint.gameObject, message.gameObject, settings.gameObject, feedback.gameObject, restart.gameObject,
            coinShop.gameObject);
        return canvas;
    }

    /// <summary>The popup's own PopupEffect, in place of the blank child its field was filled with.</summary>
    static PopupEffect OwnEffect(PopupEffect blank)
    {
        var own = blank.transform.parent.GetComponent<PopupEffect>();
        UnityEngine.Object.DestroyImmediate(blank.gameObject);
        return own;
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
