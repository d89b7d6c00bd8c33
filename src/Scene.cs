/*
 * Builds and runs one hidden-object round. Init registers the singleton, draws the background
 * (flipped in mirror mode), has a SceneLoader read the scene's items, leaves out most items
 * searched last round, picks search and extra items by difficulty and destroys the rest. Update
 * passes each single-touch release to mouseOrTapEnded, which drops ignored taps, raycasts into the
 * scene, turns each hit into scene pixel coordinates and lets checkPoint match it against the
 * items currently asked for. A match is reported to the game and the item flies off under physics;
 * a tap matching nothing counts as an error touch. The static list of last round's ids carries
 * over between scenes.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Assertions;

public class Scene : MonoBehaviour
{
    public SpriteRenderer SceneBackground;

    public GameObject IngameElementPrefab;
    public GameObject ElementsTutorial;

    private SceneLoader sceneLoader;

    [NonSerialized]
    public List<Item> searchItems = new List<Item>();

    [NonSerialized]
    public List<Item> extraItems = new List<Item>();

    internal PanAndZoom panAndZoom;

    private HiddenObjectGame _hiddenObjectGame;
    /// <summary>
    /// Taken from the items panel controller in Init; checkPoint only tests items in this
    /// dictionary.
    /// </summary>
    private Dictionary<string, Item> _currentSearchItems;

    private int _itemsToSearch;

    private PlayMode _playMode;

    private float _difficulty;
    /// <summary>
    /// Depth for the next added sprite; addItemGameObject lowers it by 0.001 per call so every
    /// sprite gets its own z.
    /// </summary>
    private float z = -0.1f;

#region singleton
    [NonSerialized]
    public static Scene Inst;
    [NonSerialized]
    public bool locked;
#endregion

    /// <summary>
    /// While true, the next tap is swallowed once and the flag reset.
    /// </summary>
    public bool IgnoreNextClick
    {
        get;
        internal set;
    }

    private int _land;

    /// <summary>
    /// Static so it outlives the Scene instance; holds the ids searched for in the previous Init.
    /// </summary>
    private static List<string> _itemsUsedLastRound;

    public void Init(int a_scene, int a_land, HiddenObjectGame a_hiddenObjectGame, PlayMode a_playMode, float a_difficulty, int a_itemsToSearch)
    {
        // A second Init while Inst is set throws instead of replacing the singleton.
        if (Inst != null)
        {
            throw new Exception("Scene should only be instantiated once!");
        }

        Inst = this;

        _land = a_land;

        _difficulty = a_difficulty;
        _playMode = a_playMode;
        _hiddenObjectGame = a_hiddenObjectGame;

        _itemsToSearch = a_itemsToSearch;

        _currentSearchItems = a_hiddenObjectGame.itemsPanelController.currentSearchItems;

        sceneLoader = new SceneLoader();
        sceneLoader._isMirror = (a_playMode == PlayMode.mirror);
        sceneLoader.Land = _land;
        sceneLoader.Scene = a_scene;

        // E.g. land 2, scene 5 loads "land2/bg5"; the loader's Scene must already be set since the
        // path reads it back.
        var texture = StreamingAssetLoader.Inst().LoadJpeg_Sync("land" + _land + "/bg" + sceneLoader.Scene, false);
        texture.name = "background";

        var pivot = new Vector2(0, 0);
        if(_playMode == PlayMode.mirror)
        {
            pivot.x = 1;
        }
        SceneBackground.sprite = Sprite.Create(texture, new Rect(0, 0, 1024f, 1024f), pivot);
        SceneBackground.sortingOrder = -1;
        // The 1024-pixel sprite at the default 100 pixels per unit is 10.24 units square; these
        // factors stretch it to 12 by 16.48 units, the space item coordinates map into at 100
        // pixels per unit.
        SceneBackground.transform.localScale = new Vector3(1200f / 1024f, 1648f / 1024f, 1f);

        if (_playMode == PlayMode.mirror)
        {
            SceneBackground.flipX = true;
        }

        // Gives the background a collider so a tap anywhere on the scene produces a raycast hit.
        SceneBackground.gameObject.AddComponent<BoxCollider>();

        if (_itemsUsedLastRound != null)
        {
            // Inverted to 0.7: 70% of last round's ids are dropped at random and the rest stay
            // excluded. E.g. 10 ids: RoundToInt(7) removes 7, so 3 items cannot be searched again.
            var spread = 0.3f;

            spread = 1f - spread;

            for (var nItemsToRemove = Mathf.RoundToInt(_itemsUsedLastRound.Count * spread); nItemsToRemove > 0 && _itemsUsedLastRound.Count > 0; nItemsToRemove--) 
            {
                _itemsUsedLastRound.RemoveAt(UnityEngine.Random.Range(0, _itemsUsedLastRound.Count));
            }
        }
        else
        {
            _itemsUsedLastRound = new List<string>();
        }

        var tempItems = new List<Item>();
        // Excluded items get no game object at all; every other item is placed with its background
        // and becomes a candidate.
        foreach(var item in sceneLoader.items)
        {
            if (!_itemsUsedLastRound.Contains(item.id))
            {
                addItemGameObject(item, true);
                tempItems.Add(item);
            }
        }
            
        _itemsToSearch = Mathf.Min(_itemsToSearch, tempItems.Count);

        for(var i = 0; i < _itemsToSearch; i++)
        {
            // Range's integer upper bound is exclusive and the loader sorts items largest first,
            // so lower difficulty limits picks to larger items. E.g. 21 candidates at difficulty
            // 0.5 draw from indices 0 to 9; a bound of 0 yields index 0.
            var index = UnityEngine.Random.Range(0, (int)((tempItems.Count-1) * _difficulty));

            searchItems.Add(tempItems[index]);
            tempItems.RemoveAt(index);
        }

        // Replaced by this round's search ids for the next Init.
        _itemsUsedLastRound = new List<string>();

        foreach (var item in searchItems)
        {
            _itemsUsedLastRound.Add(item.id);
        }

        // Extra items stay in the scene for the Tornado to collect; candidates picked neither way
        // are destroyed below. E.g. 11 left at difficulty 0.5 keep 5 extras.
        var extraItemCount = (int)(_difficulty * (tempItems.Count-1));
        for (var i = 0; i < extraItemCount; i++)
        {
            var itemIndex = UnityEngine.Random.Range(0, tempItems.Count - 1);

            extraItems.Add(tempItems[itemIndex]);

            tempItems.RemoveAt(itemIndex);
        }

        foreach(var item in tempItems)
        {
            destroyItem(item);
        }

        // The foreground is placed without a background of its own.
        var foreground = sceneLoader.Foreground;
        if (foreground != null)
        {
            addItemGameObject(foreground, false);
        }
        // Adding dgmon holder
        if ((!CardsInfo.IsCreatureCardsLocked) && (Storage.CardCount(-1) > 0))
        {
            // Created only when creature cards are unlocked and Storage.CardCount(-1) is positive;
            // the elements tutorial shows the first time only.
            var inGameElement = Instantiate(IngameElementPrefab, this.gameObject.transform).GetComponent<IngameElement>();
            inGameElement.Init(a_hiddenObjectGame);

            if (!Storage.hasTutorialBeenShown("tutorial_ingame_elements"))
            {
                Storage.tutorialShown("tutorial_ingame_elements");
                ElementsTutorial.SetActive(true);
            }
        }

        // Placement runs after all sprites are children and sets the static tap limits
        // mouseOrTapEnded reads.
        GetComponent<ScenePlacement>().Init();
        this.panAndZoom = this.gameObject.GetComponent<PanAndZoom>();
        panAndZoom.Init();
    }

    /// <summary>
    /// Item data is in pixels with y growing downward; dividing by 100 and flipping y against the
    /// 1648-pixel height gives world units, e.g. (600, 1648) lands at (6, 0). The background item
    /// is placed right after its item.
    /// </summary>
    private void addItemGameObject(Item a_item, bool doAddBackground)
    {
        var sprite = a_item.ItemSprite(false);
                
        sprite.transform.parent = this.gameObject.transform;

        var posX = a_item.x/100f;
        var posY = (1648 - a_item.y) / 100f;


        var scale = new Vector3(2, 2, 2);
        sprite.transform.localScale = scale;

        var pos = new Vector3(posX, posY, z);

        sprite.transform.position = pos;

        z -= 0.001f;
        if(doAddBackground && a_item.backgroundItem != null)
        {
            addItemGameObject(a_item.backgroundItem, false);
        }
    }

    /// <summary>
    /// Looks the child up by the item id, so it depends on the sprite object carrying that name;
    /// background items are removed recursively.
    /// </summary>
    private void destroyItem(Item a_item)
    {
        Destroy(this.gameObject.transform.Find(a_item.id).gameObject);
        if (a_item.backgroundItem != null)
        {
            destroyItem(a_item.backgroundItem);
        }
    }

    /// <summary>
    /// Only a single-finger release counts, and only while the scene is unlocked and no panel is
    /// open.
    /// </summary>
    void Update()
    {
        if(locked == false && GlobalUICanvas.Inst.AnyPanelsOpen == false && Input.touchCount == 1)
        {
            if(Input.GetTouch(0).phase == TouchPhase.Ended)
            {
                mouseOrTapEnded(Input.GetTouch(0).position);
            }
        }
    }

    void mouseOrTapEnded(Vector2 a_postion)
    {
        if (HiddenObjectGame.Inst.OnlyAllowFireRing == true) return;

        if (GlobalUICanvas.Inst.AnyPanelsOpen == true)
        {
            IgnoreNextClick = true;
            return;                                        
        }
        if (IgnoreNextClick == true)
        {
            IgnoreNextClick = false;
            return;
        }
        // The limits are the screen y values of the placement markers, so taps above or below the
        // scene band are ignored.
        if (a_postion.y > ScenePlacement.UpperSceneLimitY || a_postion.y < ScenePlacement.LowerSceneLimitY) return;
        if (panAndZoom.isPanning()) return;

        // Casts along +z from the tapped point and gathers every collider hit.
        var rayPos = Camera.main.ScreenToWorldPoint(a_postion);
        RaycastHit[] hits;
        hits = Physics.RaycastAll(rayPos, new Vector3(0, 0, 1));

        foreach (var hit in hits)
        {
            var hitPoint = this.transform.InverseTransformPoint(hit.point);

            // Reverses addItemGameObject's mapping: local units times 100 with y flipped, e.g.
            // local (6, 16.48) becomes pixel (600, 0).
            hitPoint.x *= 100.0f;
            hitPoint.y *= 100.0f;

            hitPoint.y = 1648f - hitPoint.y;
            
            // The first matching hit ends the tap; errorTouch fires once, only when no hit
            // matches.
            if (checkPoint(hitPoint)) return;
        }

        _hiddenObjectGame.errorTouch();
    }

    /// <summary>
    /// Takes the first unfound item in the current search set whose extended rectangle contains the
    /// point.
    /// </summary>
    bool checkPoint(Vector3 hitPoint)
    {
        foreach (var item in _currentSearchItems)
        {
            if (item.Value.sceneRectExtended.Contains(hitPoint) && item.Value.isFound == false)
            {
                removeItem(item.Value);
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Notifies the game first, then drops the item from searchItems, destroys its background
    /// object and stops tweens on it before it flies.
    /// </summary>
    void removeItem(Item a_item)
    {
        _hiddenObjectGame.itemFound(a_item);

        searchItems.Remove(a_item);

        if (a_item.backgroundItem != null)
        {
            var backgroundItem = transform.Find(a_item.backgroundItem.id).gameObject;
            Destroy(backgroundItem);
        }

        var item = transform.Find(a_item.id).gameObject;

        DG.Tweening.ShortcutExtensions.DOKill(item.transform, false);

        SendItemFlyingOff(item);
    }

    /// <summary>
    /// A copy made before the dimming is parented under the item at scale 1 and a small offset, so
    /// it keeps the original colour and moves with it while the original turns black at 0.3 alpha.
    /// The item gets an upward impulse of 5, tilted by at most 0.2 in x before normalising, random
    /// spin, and is destroyed with its copy after 4 s.
    /// </summary>
    public void SendItemFlyingOff(GameObject a_item)
    {
        var backup = Instantiate(a_item, a_item.transform);
        backup.transform.localScale = new Vector3(1, 1, 1);
        backup.transform.localPosition = new Vector3(0.1f, 0.1f, -0.1f);
       
        a_item.GetComponent<SpriteRenderer>().color = new Color(0, 0, 0, 0.3f);

		var rigidbody = a_item.AddComponent<Rigidbody>();

        var pos = a_item.transform.localPosition;
        pos.z = -2f;
		a_item.transform.localPosition = pos;

		var direction = Vector3.up;
		direction.x += UnityEngine.Random.Range (-0.2f, 0.2f);
		direction.Normalize ();

		// Freezing z movement and x/y rotation keeps the flight in the screen plane, spinning only
		// about z.
		rigidbody.constraints = RigidbodyConstraints.FreezePositionZ | RigidbodyConstraints.FreezeRotationX | RigidbodyConstraints.FreezeRotationY;
		rigidbody.AddForce (direction * 5f, ForceMode.Impulse);
		rigidbody.AddTorque (UnityEngine.Random.onUnitSphere * 50f);

		Destroy(a_item, 4f);
    }
}
