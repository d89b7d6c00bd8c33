using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

/// <summary>
/// Controller of the core-game scene: starts the round that CoreGameData.CurrentScene names (a
/// portal, -2 daily quest, -3 egg quest), runs the ring panel, counts finds and errors, and at the
/// end shows the level-end screen, records the play and returns to the map.
/// </summary>
public class HiddenObjectGame : MonoBehaviour
{
    public static HiddenObjectGame Inst;

    public Scene scene;
    public ItemsPanelController itemsPanelController;
    public LevelEndScreenController levelEndScreen;
    public RingController ringController;

    // The ring panel: one RingItemController per ring id is cloned from the template into the panel.
    public GameObject RingPanel;
    public RingItemController RingItemPrefab;
    public string[] Rings = { "ring_fire", "ring_water", "ring_wind", "ring_earth" };

    public const string FIRE_RING_TUTORIAL = "tutorial_first_ring";

    internal bool _isDailyQuest;
    internal bool _isEggQuest;
    /// <summary>
    /// While the fire-ring tutorial waits for the fire ring, taps on the scene and other rings do
    /// nothing.
    /// </summary>
    internal bool OnlyAllowFireRing;

    private int _scene;
    private int _land;
    private int _itemsToSearch;
    private int _itemsFound;
    private int _errors;
    private string _elementFound = string.Empty;
    private bool _levelDone;
    private List<RingItemController> _rings = new List<RingItemController>();

    void Awake()
    {
        Inst = this;
    }

    void Start()
    {
        _isDailyQuest = CoreGameData.CurrentScene == -2;
        _isEggQuest = CoreGameData.CurrentScene == -3;
        CoreGameData.LastGameWasWon = false;
        CoreGameData.StarAdded = false;
        _land = Storage.CurrentLand;
        // Panels of the map stay registered when their screen never closed (an autoplayed level start).
        GlobalUICanvas.Inst.ClearAllOpenPanels();

        // Quests play a random unlocked scene of the current land.
        _scene = CoreGameData.CurrentScene;
        if (_scene < 0)
        {
            _scene = Random.Range(0, Storage.getHighestUnlockedScene(_land) + 1);
        }

        // The portal's stars (10, 20, 30 plays) set the search mode and the size of the round;
        // difficulty grows with the plays, so more and smaller items come up over time.
        int plays = Storage.getScenePlays(_scene, _land);
        int stars = Storage.getStarsForPortal(_scene, _land);
        SearchMode searchMode = SearchMode.images;
        if (stars == 1) searchMode = SearchMode.words;
        if (stars == 2) searchMode = SearchMode.shadows;
        if (stars >= 3) searchMode = (SearchMode)Random.Range(0, 3);
        PlayMode playMode = (stars >= 2 && Random.value < 0.5f) ? PlayMode.mirror : PlayMode.normal;
        float difficulty = Mathf.Clamp(0.4f + plays * 0.02f, 0.4f, 1f);
        _itemsToSearch = 6 + stars * 2;
        if (_isDailyQuest || _isEggQuest)
        {
            searchMode = SearchMode.images;
            playMode = PlayMode.normal;
            difficulty = 0.7f;
            _itemsToSearch = 10;
        }

        levelEndScreen.Init();
        levelEndScreen.gameObject.SetActive(false);
        CoreGameData.ItemAdded += onItemAdded;

        // The tester menu's skip ends the round before anything is loaded.
        if (CoreGameData.SkipCoreGame)
        {
            scene.locked = true;
            _itemsFound = _itemsToSearch;
            LevelDone();
            return;
        }

        itemsPanelController.Scene = scene;
        scene.Init(_scene, _land, this, playMode, difficulty, _itemsToSearch);
        itemsPanelController.Init(searchMode);
        initRings();
    }

    private void initRings()
    {
        foreach (string id in Rings)
        {
            RingItemController ring = Instantiate(RingItemPrefab.gameObject, RingPanel.transform).GetComponent<RingItemController>();
            ring.name = id;
            ring.Init(id, onRingClicked);
            _rings.Add(ring);
        }
        // The template only serves as the original of the clones.
        RingItemPrefab.gameObject.SetActive(false);
    }

    private void onRingClicked(RingItemController a_ring)
    {
        if (_levelDone || GlobalUICanvas.Inst.AnyPanelsOpen) return;
        if (OnlyAllowFireRing && a_ring.Id != "ring_fire") return;
        SoundController.playSound("click");

        if (Storage.CountInventoryItem(a_ring.Id) == 0)
        {
            // None owned: the item detail sells one; the bought ring comes back through ItemAdded.
            ItemDetail.Inst.Show(a_ring.Id, false, false, true, null, false, -1, true);
            return;
        }
        // The rings act on the items still listed in the panel, so none is used while it is empty.
        if (itemsPanelController.currentSearchItems.Count == 0) return;

        if (RingController.Inst.ClickRing(a_ring.Id))
        {
            if (OnlyAllowFireRing)
            {
                OnlyAllowFireRing = false;
                a_ring.transform.DOKill();
                a_ring.transform.localScale = Vector3.one;
                TutorialPopupSmall.Inst.Close();
            }
            Storage.RemoveInventoryItem(a_ring.Id);
            a_ring.UpdateRing(true);
        }
    }

    /// <summary>
    /// A ring bought inside the round (ItemDetail → SceneController.ProcessReward) lands here: it
    /// goes to the inventory, its count is updated and the bought image flies to its ring.
    /// </summary>
    private void onItemAdded(CollectionItem a_item, GameObject a_imageObject)
    {
        Storage.AddItem(a_item);
        RingItemController ring = _rings.Find(r => r.Id == a_item.id);
        if (ring != null)
        {
            ring.UpdateRing(true);
        }
        if (a_imageObject != null)
        {
            if (ring != null)
            {
                a_imageObject.transform.DOMove(ring.transform.position, 0.8f).SetEase(Ease.InCubic);
                a_imageObject.transform.DOScale(0.3f, 0.8f);
            }
            Destroy(a_imageObject, 0.9f);
        }
    }

    internal void itemFound(Item a_item)
    {
        _itemsFound++;
        SoundController.playSound("star_twinkle");
        itemsPanelController.RemoveItem(a_item.id);

        // The first find of a player who owns a fire ring leads to the fire-ring tutorial, while
        // other items are still listed for the ring to point at.
        if (!Storage.hasTutorialBeenShown(FIRE_RING_TUTORIAL) && Storage.CountInventoryItem("ring_fire") > 0 && itemsPanelController.currentSearchItems.Count > 1)
        {
            Storage.tutorialShown(FIRE_RING_TUTORIAL);
            OnlyAllowFireRing = true;
            TutorialPopupSmall.Inst.show(FIRE_RING_TUTORIAL, 0f, false, false);
            RingItemController fire = _rings.Find(r => r.Id == "ring_fire");
            if (fire != null)
            {
                fire.transform.DOScale(1.2f, 0.5f).SetLoops(-1, LoopType.Yoyo);
            }
        }
    }

    internal void errorTouch()
    {
        _errors++;
        SoundController.playSound("clank");
    }

    /// <summary>
    /// Called by IngameElement when its element is picked up; it is given at the end of the round.
    /// </summary>
    internal void elementFound(string a_id)
    {
        _elementFound = a_id;
    }

    /// <summary>
    /// A coin per item found, less one per wrong tap; a coins potion doubles them.
    /// </summary>
    private int coinsWon()
    {
        int coins = Mathf.Max(0, _itemsFound - _errors);
        if (Storage.hasPotionOfType(PotionType.coins))
        {
            coins *= 2;
        }
        return coins;
    }

    internal void LevelDone()
    {
        if (_levelDone) return;
        _levelDone = true;
        scene.locked = true;
        SoundController.playSound("bell");

        // The play is recorded before the screen shows, so its mastery bar includes it.
        if (!_isDailyQuest && !_isEggQuest)
        {
            int starsBefore = Storage.getStarsForPortal(_scene, _land);
            Storage.addScenePlay(_scene, _land);
            CoreGameData.StarAdded = Storage.getStarsForPortal(_scene, _land) > starsBefore;
        }
        Storage.ScenesStarted++;
        if (_elementFound != string.Empty)
        {
            Storage.AddElement(_elementFound);
        }
        CoreGameData.LastGameWasWon = true;

        Track.Event("level_done", new Dictionary<string, object>
        {
            {"portal", _land + "-" + CoreGameData.CurrentScene},
            {"errors", _errors},
            {"game_plays", Storage.ScenesStarted}
        });

        levelEndScreen.show(coinsWon(), _elementFound, returnToMap, this);
    }

    private void returnToMap()
    {
        Transition.LoadScene("map");
    }

    void OnDestroy()
    {
        CoreGameData.ItemAdded -= onItemAdded;
        if (Inst == this)
        {
            Inst = null;
        }
    }
}
