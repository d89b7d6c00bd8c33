/*
 * Builds the world map as a vertical stack of land segments, keeps the land-name display in step
 * with scrolling, and drives the portals on it. Init reuses the existing Path renderer for the
 * current land and adds one segment per other land, each _mapSize further up per land index. It
 * registers each land's path and colour effect by land index, places the sky and end titles, sets
 * up panning, and finally creates the portals. Only the current land's portals are kept in
 * _portals, and the centring, highlighting and unlock methods all act on that array. Init must run
 * before Update does any work, because mapPanAndZoom.Init is what sets MapPanAndZoom.Inst.
 */
using UnityEngine;
using DG.Tweening;
using System;
using System.Collections.Generic;

public class MapController : MonoBehaviour
{
    public SceneController sceneController;
    public GameObject portalPrefab;
    public GameObject[] portalGameObjects;
    public MapPanAndZoom mapPanAndZoom;
    public GameObject map;
    public static MapController Inst;
    public Fiona Fiona;
    public SpriteRenderer Path;
    public LandNameController LandNameController;
    public GameObject MapSegmentPrefab;
    public GameObject Arrows;
    public GameObject developerPrefab;

    Portal[] _portals;
    /// <summary>
    /// Vertical distance in map-local units between neighbouring land segments, used for placement,
    /// pan limits and land detection.
    /// </summary>
    float _mapSize = 32.8f;
    static Action gv;
    /// <summary>
    /// Both dictionaries are keyed by land index and filled for every land in Init;
    /// UpdateLandSaturation and loadPortals index all of them, so they must be filled first.
    /// </summary>
    Dictionary<int, _2dxFX_ColorChange> mapColorChangeEffects = new Dictionary<int, _2dxFX_ColorChange>();
    Dictionary<int, GameObject> maps = new Dictionary<int, GameObject>();

    /// <summary>
    /// Starts at -1 so that the first Update after Init always calls setLand.
    /// </summary>
    int _currentMap = -1;

    void Awake()
    {
        Inst = this;
        setBackButton();
    }
    void Update()
    {
        if (MapPanAndZoom.Inst == null)
        {
            return;
        }
        // The map's y offset divided by one scaled segment height gives how many lands it has
        // moved. Example: Scale 0.5 gives 16.4 per land, y = -16.4 rounds to -1, and with
        // CurrentLand 5 the visible land is 6.
        var land = Mathf.RoundToInt(map.transform.localPosition.y / (_mapSize * MapPanAndZoom.Inst.Scale));
        land = Storage.CurrentLand - land;
        if (land != _currentMap)
        {
            _currentMap = land;
            LandNameController.setLand(_currentMap);
        }
    }
    public void Init()
    {
        Debug.Log("MapController.Init()");

        var sprite = createPath(Storage.CurrentLand);
        Path.sprite = null;
        Path.sprite = sprite;
        mapColorChangeEffects[Storage.CurrentLand] = Path.GetComponent<_2dxFX_ColorChange>();
        maps[Storage.CurrentLand] = Path.gameObject;

        for (int i = 0; i < Storage.setCount; ++i)
        {
            if (i == Storage.CurrentLand)
            {
                continue;
            }

            // Example: CurrentLand 2 and i = 4 give offset 2, a y of 65.6 and sortingOrder -20.
            // Lands above the current one draw behind, and lands below draw on top.
            var offset = i - Storage.CurrentLand;
            var mapSegment = GameObject.Instantiate(MapSegmentPrefab, Path.transform.parent);
            var path = mapSegment.transform.Find("path").gameObject;
            var parallaxEffect = mapSegment.GetComponent<ParallaxEffect>();
            mapSegment.name = "path_" + i;
            mapSegment.transform.localPosition = new Vector2(0, _mapSize * offset);
            var sr = path.GetComponent<SpriteRenderer>();
            sr.sprite = createPath(i);
            sr.sortingOrder = -offset * 10;
            mapColorChangeEffects[i] = path.GetComponent<_2dxFX_ColorChange>();
            maps[i] = path.gameObject;
            parallaxEffect.Init(_mapSize, _mapSize * 0.3f, 10f);
        }
        // Called only after every land's effect is registered, since it reads an entry for each
        // land index.
        UpdateLandSaturation();
        var sky = map.transform.Find("sky");
        // Puts the sky above the topmost land. Example: setCount 5 and CurrentLand 2 leave two
        // segments above, so y = 2 * 32.8 + 15.25 = 80.85.
        sky.localPosition = new Vector2(0, _mapSize * (Storage.setCount - Storage.CurrentLand - 1) + 15.25f);

        var titles = map.transform.Find("EndTitles");
        titles.localPosition = sky.localPosition;

        var title1 = titles.Find("End_Title_1").gameObject;
        var title2 = titles.Find("End_Title_2").gameObject;
        var buttonUpdates = titles.Find("UpdateButton").gameObject;

        // Exactly one of the three end objects survives: the update button if updates are not
        // used, the second title if the game is complete, and the first title otherwise.
        var playerDontUseUpdates = !PlayerPrefsX.GetBool("playerUsesUpdates", false);
        if (playerDontUseUpdates)
            {
            Destroy(title1);
            Destroy(title2);
        }
        else if (IsgameComplete)
        {
            Destroy(title1);
            Destroy(buttonUpdates);
        }
        else
        {
            Destroy(title2);
            Destroy(buttonUpdates);
        }

        // Lands below the current one become extra pan space below, lands above become extra space
        // above, and the secret tap code opens the developer object.
        mapPanAndZoom.Init((Storage.CurrentLand) * _mapSize, (Storage.setCount - Storage.CurrentLand - 1) * _mapSize, onSecretMenuShow);

        // A map effect prefab is loaded by the translated name only when the translation returns a
        // non-empty name. Nothing is created if the resource is missing.
        var effect = Translations.translate("land_" + Storage.CurrentLand + "_effect", null, true);
        if (effect != string.Empty)
        {
            var pref = Resources.Load("Prefabs/map_effects/" + effect);
            if (pref != null)
            {
                var effectObject = (GameObject)Instantiate(pref, Path.transform.parent.transform);
            }
        }

        // Portals are created last because they need the path object of every land in maps.
        loadPortals();
    }

    public static bool IsgameComplete
    {
        get
        {
            // True only when the key exists and its value, lower-cased, equals "true", so "TRUE"
            // also counts.
            return Translations.HasTranslationFor("game_complete") && Translations.translate("game_complete", null, false).ToLower() == "true";
        }
    }



    internal void scrollToNextLand()
    {
        LandGemController.Inst.RemoveGem();
        UpdateLandSaturation();
        LandNameController.flashNextButton = true;
        // centerOn invokes the callback at once, so setLand runs when the scroll starts, not when
        // it ends. When nextLand is past the last land, no name update is requested.
        var nextLand = Storage.CurrentLand + 1;
        if (Storage.setCount <= nextLand)
        {
            centerOnPortal(1, true, nextLand);
        }
        else
        {
            centerOnPortal(1, true, nextLand, () =>
            {
                LandNameController.setLand(nextLand);
            });
        }
    }

    public void onSecretMenuShow()
    {
        Instantiate(developerPrefab);
    }

    public void EnableNextLandArrows(bool a_active)
    {
        Arrows.SetActive(a_active);
    }

    /// <summary>
    /// Loads "land{id}/map" synchronously and makes a centre-pivoted sprite at 50 pixels per unit.
    /// </summary>
    private Sprite createPath(int a_id)
    {
        var path = "land" + a_id + "/map";
        Texture2D texture = StreamingAssetLoader.Inst().LoadPNG_Sync(path);
        Vector2 pivot = new Vector2(0.5f, 0.5f);
        return Sprite.Create(texture, new Rect(0.0f, 0.0f, texture.width, texture.height), pivot, 50f);
    }

    private void loadPortals()
    {
        // Sized by scene count; only portals whose land is the current land are stored. Portals on
        // other lands are created but not kept here.
        _portals = new Portal[Storage.sceneCount];
        for (int land = 0; land < Storage.setCount; ++land)
        {
            var offset = land - Storage.CurrentLand;

            for (int i = 0; i < Storage.sceneCount; ++i)
            {
                // Each portal copies the position and scale of its template, sits under its land's
                // segment, and draws two sorting steps above that land's path.
                var portalObject = GameObject.Instantiate(portalPrefab, maps[land].transform.parent);
                var pos = portalGameObjects[i].transform.localPosition;
                portalObject.transform.localPosition = pos;
                portalObject.transform.localScale = portalGameObjects[i].transform.localScale;
                portalObject.GetComponent<SpriteRenderer>().sortingOrder = maps[land].GetComponent<SpriteRenderer>().sortingOrder + 2;

                var script = portalObject.GetComponent<Portal>();
                script.Init(land, i, sceneController);
                if (offset == 0)
                {
                    _portals[i] = script;
                }
                script.setFlipped(portalGameObjects[i].GetComponent<SpriteRenderer>().flipX);
                // Templates are destroyed only after the last land has copied them, since every
                // earlier land still needs them.
                if (land == Storage.setCount - 1)
                {
                    Destroy(portalGameObjects[i]);
                }
            }
        }
        // Passes -1 as the arrow index without centring, so each stored portal gets HighLight with
        // its index compared against -1.
        HighLightPortal(-1, false, -1);
    }

    /// <summary>
    /// An a_land of -1 means the current land. Only current-land portals are looped, so a_land
    /// changes only the camera target. The matching portal's _sceneIndex is used as an index into
    /// _portals, which relies on it equalling its array position.
    /// </summary>
    internal void HighLightPortal(int a_arrowPortal, bool a_centerOnPortal, int a_land = -1, bool a_forever = false)
    {
        Debug.Log("HighLightPortal");
        if (a_land == -1)
        {
            a_land = Storage.CurrentLand;
        }
        foreach (Portal p in _portals)
        {
            if (a_centerOnPortal && p._sceneIndex == a_arrowPortal)
            {
                centerOnPortal(p._sceneIndex, true, a_land);
            }
            p.HighLight(p._sceneIndex == a_arrowPortal, a_forever);
        }
    }

    void showUnlockAnim(int a_index, bool a_delayed)
    {
        _portals[a_index].prepareForUnlockAnim();
        // Delayed mode centres on the portal after 0.5 s and plays the unlock at 1.5 s. Otherwise
        // it plays the unlock after 1 s without moving the camera.
        if (a_delayed)
        {
            DOVirtual.DelayedCall(0.5f, () =>
            {
                centerOnPortal(a_index, true, -1);
            });
            DOVirtual.DelayedCall(1.5f, _portals[a_index].doUnlockAnim);
        }
        else
        {
            DOVirtual.DelayedCall(1f, _portals[a_index].doUnlockAnim);
        }
    }

    internal GameObject GetPortal(int a_index)
    {
        // Negative indices fall back to the first portal.
        if (a_index < 0)
        {
            a_index = 0;
        }
        return _portals[a_index].gameObject;
    }

    internal float centerOnPortal(int a_index, bool a_tween = false, int a_land = -1, Action a_callback = null)
    {
        if (a_land == -1)
        {
            a_land = Storage.CurrentLand;
        }
        var pos = _portals[a_index].transform.localPosition;

        // Shifts the target by up to a quarter of the screen height in map units, depending on
        // portal index. Example: screen height 10, Scale 0.5 and index 0 give a ratio of -1 and
        // offset -5, so pos.y rises by 5; index 9.5 gives no shift.
        var offsetRatio = ((float)a_index / 9.5f) - 1;
        var offset = MapPanAndZoom.Inst.worldScreenHeight / 4;
        offset /= MapPanAndZoom.Inst.Scale;
        offset *= offsetRatio;
        pos.y -= offset;

        // Moves the target into the requested land's segment.
        pos.y += _mapSize * (a_land - Storage.CurrentLand);
        // Returns the tween duration, which is 0 when not tweening.
        return mapPanAndZoom.centerOn(pos, a_tween, a_callback);
    }

    internal void Show()
    {
        map.SetActive(true);
        Fiona.gameObject.SetActive(true);
    }

    internal void Hide()
    {
        map.SetActive(false);
        Fiona.gameObject.SetActive(false);
    }

    internal void tryUnlockNextLevel()
    {
        var index = NextPortalToUnlock;
        // The unlock effects run only when Storage reports the scene was unlocked, and they are
        // skipped in test runs. The coin globe flashes only if its first-time tutorial actually
        // showed.
        if (Storage.unlockScene(index))
        {
            if (!SceneController.isTestRun)
            {
                showUnlockAnim(index, true);
                CollectionScreen.Inst.UpdateState();
                if (!CoinGlobeButton.IsCoinGlobeLocked)
                {
                    var showTut = TutorialPopup.Inst.show("coin_globe_first");
                    if (showTut)
                    {
                        CoinGlobeButton.Flash();
                    }
                }
            }
        }
    }

    internal int NextPortalToUnlock
    {
        get
        {
            return Storage.getHighestUnlockedScene() + 1;
        }
    }

    internal void addCoinsAgain()
    {
        // Only current-land portals are refilled.
        foreach (var p in _portals)
        {
            p.AddCoins(true);
        }
    }
    public static void setBackButton()
    {
        // The system back key sends the app to the background.
        SoftKeys.BackButtonCallback = SoftKeys.MoveTaskToBack;
    }

    internal void UpdateLandSaturation()
    {
        for (int i = 0; i < Storage.setCount; ++i)
        {
            // Lands beyond the unlocked count stay grey. A land whose effect is still enabled has
            // just unlocked, so its saturation is reset to 0 and faded to 1 over 8 seconds, and the
            // effect is then disabled.
            if (i > Storage.UnlockedLands)
            {
                mapColorChangeEffects[i]._Saturation = 0f;
                mapColorChangeEffects[i].enabled = true;
            }
            else if (mapColorChangeEffects[i].enabled)
            {
                mapColorChangeEffects[i]._Saturation = 0f;
                mapColorChangeEffects[i].enabled = true;
                // The loop variable is shared by all iterations, so each tween's closures need
                // their own copy to target the right land. Unlocked lands whose effect is already
                // off are left unchanged.
                var t = i;
                DOTween.To(() => mapColorChangeEffects[t]._Saturation, x => mapColorChangeEffects[t]._Saturation = x, 1f, 8)
                    .OnComplete(() => mapColorChangeEffects[t].enabled = false);
            }
        }
    }


}
