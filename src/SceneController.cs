/*
 * Runs the map scene. On start it sets up the map's popups, bars and controllers, credits coins
 * from a won level, and then starts a chain of popups. Each call to showPopups takes one step: a
 * daily or egg mission step after a won special level, the daily reward once, a first-win
 * tutorial, or the reward screen. Several of these steps call showPopups again when they finish.
 * Rewards pass from doRewardScreen or showRewardScreen into the static ProcessReward, which routes
 * them by type. In a test run, testPlay, showPopups and doRewardScreen call each other, replaying
 * portals without any reward UI.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using DG.Tweening.Core;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;

public class SceneController: MonoBehaviour
{
    public  TopBar              topBar;
    public MapController mapController;
    public GameObject rewardScreen;
    public GameObject levelStartScreen;
    public FionaPopup fionaPopup;
    public MissionPopup missionPopup;
    public CollectionScreen collectionScreen;
    public AddItemBar addItemBar;
    public MissionQueueController MissionQueueController;
    /// <summary>
    /// Set in Awake. The static ProcessReward reaches the scene's popups, bars and controllers
    /// through this instance.
    /// </summary>
    public static SceneController Inst;
    public ShopController shop;
    public DailyRewardScreen DailyReward;
    public RateBoxPopup rateBoxPopup;
    public EnergyScreen EnergyScreen;    
    public ProgressButtonController ProgressButton;
    public GameObject TreasureChestPopup;
    public GameObject TravelRequirementsGO;
    public EventSystem mapEventSystem;
    /// <summary>
    /// Static, so it keeps its value when the map scene is loaded again in the same process. It is
    /// also set when a land mission popup opens in Start, which skips the daily reward for that
    /// run.
    /// </summary>
    private static bool _dailyRewardShown;
    /// <summary>
    /// When set, rewards are processed at once with no reward screen, and testPlay chains simulated
    /// portal plays.
    /// </summary>
    public static bool isTestRun;
    private static bool isTestRunInit;
    private static bool clearOnlyOnce;
    /// <summary>
    /// When set, RewardScreenClosed attaches a StarFanfare to this object and then clears the
    /// field, so the fanfare plays once.
    /// </summary>
    internal GameObject FanfareStar;
    /// <summary>
    /// Set only by RewardScreenClosed, together with disabling the map event system, while the
    /// first-portal tutorial is showing.
    /// </summary>
    internal bool OnlyAllowedToTapFirstPortal;
    private string _rewardAfterFinishingLevel = string.Empty;
    /// <summary>
    /// Static, so it can be set before the map scene loads. doRewardScreen shows it as a minigame
    /// reward only when the last game was not won, then clears it.
    /// </summary>
    public static string             rewardOnLoadMap = string.Empty;

    private void Awake()
    {
        Inst = this;
    }

    void Start()
    {
        Debug.ClearDeveloperConsole();
        PlayerPrefs.Save();
        
        // A stored date that is missing defaults to the year 1900, so a first run always counts as
        // more than 3 hours since the last update check.
        var delta = DateTime.Now.Subtract(PlayerPrefsX.GetDate("lastUpdateCheck", new DateTime(1900, 1, 1)));
        if (delta.TotalHours > 3)
        {
            //обновление может быть доступно
            UpdateHandler.Inst.Server.SetIsUpdateAvailable();
        }
        
        missionPopup.Init();
        rateBoxPopup.Init();
        TravelRequirementsGO.GetComponent<TravelRequirements>().Init();

        GameController.Init();
        fionaPopup.Init(true);
        addItemBar.GetComponent<AddItemBar>().Init();
        GameIntegrity.CheckAndFixItemIntegrity();
        MissionQueueController.Init();
        mapController.Init();
        topBar.Init();
        shop.Init();
        ProgressButton.Init();
        // The music loop starts only if it is not already playing, so reloading the map does not
        // restart it. Stored volumes are applied before it starts.
        SoundController.stopGroup("sfx", 0);
        SoundController.SetGroupVolume("music", SettingsScreen.StoredMusicVolume);
        SoundController.SetGroupVolume("sfx", SettingsScreen.StoredSfxVolume);
        if (!SoundController.isSoundPlaying("music"))
        {
            SoundController.playSound("music", 0, -1f, 2f, 0f, 1f);
        }

        // Centring runs before any reward handling, so reward popups open over the portal that was
        // just played.
        setMapPostion();
        if (CoreGameData.LastGameWasWon)
        {
            if (CoreGameData.CoinsWon > 0)
            {
                // The won coins are zeroed once added, so a later load of the map cannot credit
                // them again.
                Storage.Coins += CoreGameData.CoinsWon;
                CoreGameData.CoinsWon = 0;
            }
            MapPanAndZoom.locked = true;
        }

        // An unfinished mission for the current land takes priority. Its popup opens with
        // showPopups as the callback, and the daily reward is marked as shown.
        Mission landMission = Missions.getMission(Storage.CurrentLand);
        if (landMission != null && !landMission.IsCompleted)
        {
            _dailyRewardShown = true;
            missionPopup.show(landMission, showPopups);
        }
        else
        {
            // With no pending land mission, the popup chain starts after a 1 second delay.
            DOVirtual.DelayedCall(1, showPopups);
        }

        CheckTravelRequirements();
    }

    /// <summary>
    /// Highlights the next-land arrows and the gem only when CurrentLand equals UnlockedLands and
    /// all travel conditions for that land hold.
    /// </summary>
    private void CheckTravelRequirements()
    {
        if (Storage.UnlockedLands == Storage.CurrentLand && TravelRequirements.Inst.IsGemReadyForPickup())
        {
            MapController.Inst.EnableNextLandArrows(true);
            LandGemController.HighLight = true;
        }
    }

    /// <summary>
    /// Exactly one branch runs per call, in priority order. Scene values -2 and -3 mark the daily
    /// and egg special levels. LastGameWasWon is cleared before a mission popup, so a later call
    /// does not advance the same mission step twice.
    /// </summary>
    public void showPopups()
    {
        if (CoreGameData.LastGameWasWon && CoreGameData.CurrentScene == -2)
        {
            CoreGameData.LastGameWasWon = false;
            Mission missionData = Missions.DailyMission;
            missionData.CurrentStep++;
            missionPopup.show(missionData);
        }
        else if(CoreGameData.LastGameWasWon && CoreGameData.CurrentScene == -3)
        {
            CoreGameData.LastGameWasWon = false;
            
            Mission eggMission = Missions.EggMission;
            eggMission.CurrentStep++;
            missionPopup.show(eggMission);
        }
        else if (!_dailyRewardShown && !SceneController.isTestRun)
        {
            _dailyRewardShown = true;
            if (SceneController.isTestRun)
            {
                return;
            }
            DailyReward.gameObject.SetActive(true);
            
        }
        else if (CoreGameData.LastGameWasWon && TutorialPopup.Inst.show(
                     "tutorial_first_level_win",
                     delegate { DOVirtual.DelayedCall(1, showPopups); },
                     true))
        {
        }
        else
        {
            // The fallback runs the reward screen. In a test run, testPlay then picks the next
            // portal, which continues the loop.
            doRewardScreen();
            if (isTestRun)
            {
                testPlay();
            }
        }
    }

    /// <summary>
    /// A mission that is shown on the map, uncompleted, and has all of its remaining items in
    /// inventory stops the run at its popup before any further portal is played.
    /// </summary>
    private void testPlay()
    {
        var missionList = Missions.getLandMissions();
        foreach (var mission in missionList)
        {
            if (mission.IsCompleted || !mission.ShouldShowOnMap)
            {
                continue;
            }

            var itemsNeeded = mission.StillNeededItems;
            var haveAll = true;
            foreach (var item in itemsNeeded)
            {
                if (!Storage.HasInventoryItem(item, true))
                {
                    haveAll = false;
                }
            }

            if (haveAll)
            {
                MissionPopup.Inst.show(mission);
                return;
            }
        }

        // Stays -1 when no unlocked portal holds a reward worth playing, which ends the test run.
        int sceneToPlay = -1;
        // Only scenes 0 to 19 are probed. The first hit is taken, so this picks the lowest index.
        for (int i = 0; i < Storage.sceneCount; i++)
        {
            if (!Storage.isSceneLocked(i, -1))
            {
                var rewards = Storage.getPortalRewards(i);
                // A portal is never without rewards (a filler taken out is replaced), so the run
                // stops at portals that hold nothing but fillers.
                if (!Storage.IsPortalEmpty(i))
                {
                    Debug.Log(rewards.Count + " ITEMS IN PORTAL: " + i);
                    sceneToPlay = i;
                    break;
                }
            }
        }

        // With nothing left to play, the test run is switched off, totals and per-scene play
        // counts are logged, and the map is reloaded.
        if (sceneToPlay == -1)
        {
            isTestRun = false;

            String result = "Total plays:" + Storage.ScenesStarted;
            result += "\n";
            result = result + "Total coins:" + Storage.Coins;
            result += "\n";
            for (int i = 0; i < Storage.sceneCount; i++)
            {
                // D2 pads the index to two digits, so scene 3 is logged as "03".
                result = result + "Scene: " + i.ToString("D2") + " - " + Storage.getScenePlays(i);
                result += "\n";
            }

            Debug.Log(result);
            SceneManager.LoadScene("map");
        }
        else
        {
            // Simulates a won play of the chosen portal, then re-enters showPopups. That call
            // reaches doRewardScreen, which claims the portal's reward.
            CoreGameData.CurrentScene = sceneToPlay;
            CoreGameData.LastGameWasWon = true;
            Storage.addScenePlay(sceneToPlay);
            Storage.ScenesStarted++;
            showPopups();
        }
    }

    /// <summary>
    /// Only one source is shown per call. A won level takes precedence over a pending minigame
    /// reward.
    /// </summary>
    public void doRewardScreen()
    {
        if (CoreGameData.LastGameWasWon)
        {
            // The flag is cleared first, so a repeated call cannot award the same level twice.
            CoreGameData.LastGameWasWon = false;
            _rewardAfterFinishingLevel = RewardParser.obtainPortalReward(CoreGameData.CurrentScene);
            if (isTestRun)
            {
                // In test runs the obtained reward is taken out of the portal here, because no
                // reward screen is opened.
                Storage.removeRewardFromPortal(_rewardAfterFinishingLevel, CoreGameData.CurrentScene);
            }

            // The portal's remaining rewards are passed to the screen alongside the reward just
            // won.
            List<string> remainingRewards = Storage.getPortalRewards(CoreGameData.CurrentScene, -1, true);
            showRewardScreen(_rewardAfterFinishingLevel, RewardScreen.RewardSource.game, 0, remainingRewards);
            _rewardAfterFinishingLevel = string.Empty;
        }
        else if (rewardOnLoadMap != string.Empty)
        {
            showRewardScreen(rewardOnLoadMap, RewardScreen.RewardSource.minigame);
            rewardOnLoadMap = string.Empty;
        }
    }

    /// <summary>
    /// There are three paths. A normal reward outside a test run opens the RewardScreen. In a test
    /// run, any reward is processed at once with no image. A treasure chest outside a test run is
    /// processed after a_delay, which opens the chest popup.
    /// </summary>
    public void showRewardScreen(string reward, RewardScreen.RewardSource a_source, float a_delay = 0, List<string> a_remainingRewards = null)
    {
        if (!isTestRun && reward != "item:treasure_chest")
        {
            rewardScreen.GetComponent<RewardScreen>().Init(reward, a_source, a_delay, a_remainingRewards);
        }
        else if (isTestRun)
        {
            ProcessReward(null, reward);
        }
        else
        {
            DOVirtual.DelayedCall(a_delay, () => { ProcessReward(null, reward); });
        }
    }
    
    public void showMultiRewardScreen(List<string> a_rewards, RewardScreen.RewardSource a_source)
    {
        rewardScreen.GetComponent<RewardScreen>().InitMultiReward(a_rewards, a_source);
    }

    /// <summary>
    /// Static and used for every reward type. The string is split into a type, a value and a parsed
    /// item. A treasure chest opens its popup and ends processing before any scene check.
    /// </summary>
    public static void ProcessReward(GameObject a_imageObject, string a_reward)
    {
        string type, value;
        RewardParser.processRewardString(a_reward, out type, out value, out CollectionItem item);
        if (type == "item" && item.id == "treasure_chest")
        {
            Inst.TreasureChestPopup.SetActive(true);
            if (a_imageObject != null)
            {
                Destroy(a_imageObject);
            }
            return;
        }
        
        // Inside the core game scene only rings are handled, through CoreGameData. Every other
        // reward is ignored there and the progress button is not refreshed.
        if (SceneManager.GetActiveScene().name == ReleaseConfig.CoreGameFolder)
        {
            switch (item.type)
            {
                case ItemType.ring:
                    CoreGameData.AddItem(item, a_imageObject);
                    break;
            }
            return;
        }
        switch (type)
        {
            case "coins":
                // The image is handed to CoinLabel before the coin total changes. The value must
                // be a valid integer, or Int32.Parse throws.
                CoinLabel.imageObject = a_imageObject;
                Storage.Coins += Int32.Parse(value);
                break;
            case "energy":
                Inst.topBar.addEnergy(Int32.Parse(value), a_imageObject);
                break;
            case "item":
                switch (item.type)
                {
                    case ItemType.collectable:
                        // A non-empty id means this item completes a collection. The collection is
                        // then marked complete and tracked, and its reward id is shown as a
                        // collection reward after 3 s. Otherwise the rate box popup is offered.
                        var id = ItemsAndCollections.CollectionRewardFor(value, out var collectionId, out var collection);
                        if (id != string.Empty)
                        {
                            Storage.CompleteCollection(collection.name);
                            Track.Event("collection_complete", new Dictionary<string, object>
                            {
                                {"game_plays", Storage.ScenesStarted},
                                {"collection_id", collectionId},
                            });
                        }
                        Inst.addItemBar.addItem(value, a_imageObject, id != string.Empty);
                        Inst.collectionScreen.UpdateState();
                        if (id != string.Empty)
                        {
                            Inst.showRewardScreen(id, RewardScreen.RewardSource.collection, 3);
                        }
                        else
                        {
                            RateBoxPopup.Inst.Show();
                        }
                        break;
                    case ItemType.portal:
                        // Once scene 19 is unlocked, further rune stones only log in a test run
                        // and give 200 coins otherwise. Before that, a test run unlocks the next
                        // portal directly, while normal play hands unlocking to a
                        // RuneStonePortalUnlock on the image.
                        if (isTestRun)
                        {
                            if (!Storage.isSceneLocked(19, -1))
                            {
                                Debug.Log("-- TOO MANY RUNE STONES --");
                                break;
                            }
                            var log = "unlock_portal:" + Inst.mapController.NextPortalToUnlock +
                                      " plays_since:" + Storage.ScenesStarted;
                            Debug.Log(log);
                            Inst.mapController.tryUnlockNextLevel();
                        }
                        else
                        {
                            if(!Storage.isSceneLocked(19, -1))
                            {
                                CoinLabel.imageObject = a_imageObject;
                                Storage.Coins += 200;
                            }
                            else
                            {
                                a_imageObject.AddComponent<RuneStonePortalUnlock>();
                            }
                        }
                        break;
                    // A land gem always goes to inventory. The travel check and the found_gem
                    // event are skipped in test runs.
                    case ItemType.land:
                        addToInventory(item, a_imageObject);
                        if (isTestRun)
                        {
                            break;
                        }

                        Inst.CheckTravelRequirements();

                        Track.Event("found_gem", new Dictionary<string, object>
                        {
                            {"land", Storage.CurrentLand },
                            {"stars", Storage.StarsForLand() },
                            {"creatures", CardsInfo.CardsCollected}
                        });
                        break;
                    case ItemType.missionitem:
                        addToInventory(item, a_imageObject);
                        // After a mission item is collected, it is removed from the reward list of
                        // every portal so it cannot drop again.
                        Storage.removeRewardFromAllPortals(RewardParser.makeItemReward(item.id));
                        break;
                    case ItemType.egg:
                        CreatureButton.Inst.addItem(item, a_imageObject);
                        break;
                    default:
                        // The unlimited_energy value is handled by the top bar. Any other item
                        // goes to inventory and is marked as recently changed in the shop.
                        if (value == "unlimited_energy")
                        {
                            TopBar.Inst.activateUnlimitedEnergy(a_imageObject);
                        }
                        else
                        {
                            addToInventory(item, a_imageObject, true);
                        }

                        break;
                }

                break;
        }

        // Reached after every map reward except the treasure chest, so the progress button
        // reflects the new state.
        if (Inst != null)
        {
            Inst.ProgressButton.Init();
        }
    }

    //Коллбек закрытия окна наград
    internal void RewardScreenClosed()
    {
        // The first close ever starts the first-portal tutorial and restricts input to portal 0.
        // Later closes play a pending star fanfare, if one is set.
        if (!Storage.hasTutorialBeenShown("tutorial_show_first_portal"))
        {
            Storage.tutorialShown("tutorial_show_first_portal");
            TutorialPopupSmall.Inst.show("tutorial_show_first_portal", 0f, false, false);
            MapController.Inst.HighLightPortal(0, true, -1, true); //Хайлайт нулевого портала на карте
            mapEventSystem.enabled = false; //Отключаем интерактивность ивент системы, пока не закроется подсказка
            OnlyAllowedToTapFirstPortal = true; //Разрешаем тап по порталу 0.
        } else if (FanfareStar != null)
        {
            StarFanfare fanfare = FanfareStar.AddComponent<StarFanfare>();
            fanfare.Init();
            FanfareStar = null;
        }
        
    }

    /// <summary>
    /// Without an InventoryController in the scene, the item is stored directly and its image
    /// destroyed. The recently-changed mark is applied only when the controller is present.
    /// </summary>
    static void addToInventory(CollectionItem a_item, GameObject a_imageObject, bool a_markAsRecentlyChanged = false)
    {
        if(InventoryController.Inst == null)
        {
            Storage.AddItem(a_item);
            Destroy(a_imageObject);
        }
        else
        {
            InventoryController.Inst.addItem(a_item, a_imageObject);
            if(a_markAsRecentlyChanged)
            {
                ShopController.Inst.ItemsRecentlyChanged.Add(a_item.id);
            }
        }
    }
    
    /// <summary>
    /// Centres on the highest unlocked scene unless a real scene was just played. Negative
    /// CurrentScene values, such as -2 and -3, fall back to the highest unlocked scene.
    /// </summary>
    void setMapPostion()
    {
        var sceneToCenterOn = Storage.getHighestUnlockedScene();
        if (CoreGameData.CurrentScene >= 0)
        {
            sceneToCenterOn = CoreGameData.CurrentScene;
        }
        mapController.centerOnPortal(sceneToCenterOn);
    }
    
    /// <summary>
    /// Ignored while the start screen is already active, so a repeated tap does not reinitialise
    /// it. onStartLevel is passed as its confirm callback.
    /// </summary>
    public void onLevelStart(int a_index, float a_delay = 0, string a_highlightItem = "", bool a_autoplay = false)
    {
        if (levelStartScreen.activeSelf)
        {
            return;
        }
        levelStartScreen.GetComponent<LevelStartScreen>().Init(a_index, onStartLevel, a_delay, a_highlightItem, a_autoplay);
        SoundController.playSound("click_portal", 1, -1f, 0f, 0f, 1f);
    }

    public void onStartLevel()
    {
        SceneManager.LoadScene(ReleaseConfig.CoreGameFolder);
    }
}
