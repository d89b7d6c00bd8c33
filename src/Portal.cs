/*
 * Drives one level portal on the map: it picks the portal's sprite from its land and lock state,
 * shows earned stars, may drop a gold coin pickup above it, and starts the level when tapped. Init
 * stores the indexes and controller, then either grey-locks the portal or goes through the
 * IsLocked setter, which applies the sprite, the stars and the coin in that order. Unlocking runs
 * as a timed chain: prepareForUnlockAnim must come before doUnlockAnim, which hands on to
 * doUnlockAnim2 and then doUnlockAnim3 through tween callbacks. Sprite changes go through
 * setMainPortalSprite, so scene 0's overlay copy keeps the same sprite as the portal.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using DG.Tweening;
using TMPro;

public class Portal : MonoBehaviour
{
    /// <summary>
    /// Backing field of IsLocked; the unlock animation writes it directly, which skips the setter's
    /// sprite, star and coin updates.
    /// </summary>
    private bool _isLocked;
    public GameObject MapGoldPrefab;
    public GameObject smoke1;
    public GameObject smoke2;
    public GameObject smoke3;
    public GameObject star_middle;
    public GameObject star_left;
    public GameObject star_right;
    public GameObject highlight;
    public TextMeshPro portalIndex;
    public GameObject arrow;
    public Sprite portalOnWithEffect;
    public Sprite portalOn;
    public Sprite portalOff;
    public Sprite portalEmpty;
    public Sprite portalGrey;
    public int _sceneIndex;
    public int _landIndex;
    public GameObject TransparentOverlayPortal;
    public SpriteRenderer Shadow;
    public _2dxFX_Shiny_Reflect shine;
    internal SceneController _sceneController;
    private SpriteRenderer extraSprite;
    private GameObject _gold;
    private bool _isEmpty;
    private bool _isLandLocked;
    private bool _isCurrentLand;
    /// <summary>
    /// Set when this portal hands over a fanfare star, which stops AddCoins from placing gold here.
    /// </summary>
    private bool _noCoin;
    #region Init
    internal void Init(int a_land, int a_sceneIndex, SceneController a_sceneController)
    {
        _landIndex = a_land;
        _sceneIndex = a_sceneIndex;
        _sceneController = a_sceneController;
        if (_sceneIndex != 0)
        {
            // Only scene 0 keeps its overlay; setMainPortalSprite and IsEmpty touch it only for
            // that scene.
            MonoBehaviour.Destroy(TransparentOverlayPortal);
        }
        // Draws the shadow one sorting step under the portal sprite.
        Shadow.sortingOrder = GetComponent<SpriteRenderer>().sortingOrder - 1;
        _isCurrentLand = _landIndex == Storage.CurrentLand;

        // Portals in lands past the unlocked count go grey and skip the IsLocked setter, so they
        // get no index text and no coin.
        if (_landIndex > Storage.UnlockedLands)
        {
            landLockPortal();
        }
        else
        {
            IsLocked = Storage.isSceneLocked(_sceneIndex, _landIndex);
            updateEmptyState();
        }
        // Portals outside the current land lose the shine and their index label's parent object.
        if (!_isCurrentLand)
        {
            shine.enabled = false;
            portalIndex.transform.parent.gameObject.SetActive(false);
        }
    }

    public void updateEmptyState()
    {
        // Only ever sets empty and never clears it; a locked portal is not checked.
        if (!IsLocked && Storage.IsPortalEmpty(_sceneIndex, _landIndex))
        {
            IsEmpty = true;
        }
    }

    public bool IsLocked
    {
        get
        {
            return _isLocked;
        }
        set
        {
            _isLocked = value;
            if (_isLocked)
            {
                setMainPortalSprite(portalOff);   
            }
            else
            {
                setMainPortalSprite(portalOnWithEffect);
            }
            // SetStars must run before AddCoins, since it may set _noCoin, which AddCoins checks.
            SetStars();
            AddCoins();

            portalIndex.text = RealPortalNumber(_sceneIndex).ToString();
            // The shine stays only on the portal of the scene that is current in the game data.
            if (CoreGameData.CurrentScene != _sceneIndex)
            {
                Destroy(shine);
            }
        }
    }
    #endregion
    #region Coin/Star methods
    /// <summary>
    /// Turns a scene index into a 1-based count across lands; a_land of -1 means the current land.
    /// With 20 scenes per land, land 1 scene 4 gives 1 * 20 + 4 + 1 = 25.
    /// </summary>
    public static int RealPortalNumber(int a_sceneIndex, int a_land = -1)
    {
        if (a_land == -1)
        {
            a_land = Storage.CurrentLand;
        }
        return a_land * Storage.sceneCount + a_sceneIndex + 1;
    }

    public void landLockPortal()
    {
        _isLandLocked = true;
        setMainPortalSprite(portalGrey);
        SetStars();
    }

    public bool IsEmpty
    {
        get
        {
            return _isEmpty;
        }
        set
        {
            _isEmpty = value;
            // Clearing the flag changes nothing visible; the empty sprite stays until another
            // setter replaces it.
            if (_isEmpty)
            {
                setMainPortalSprite(portalEmpty);
                if (_sceneIndex == 0)
                {
                    TransparentOverlayPortal.GetComponentInChildren<SpriteRenderer>().sprite = portalEmpty;
                }
            }
            else
            {

            }
        }
    }

    /// <summary>
    /// Places at most one gold pickup above this portal. The guards pass only for the current land,
    /// no existing gold, an unlocked portal and no fanfare star; then a_force or a won last game
    /// allows the roll.
    /// </summary>
    public void AddCoins(bool a_force = false)
    {
        if (!_isCurrentLand)
        {
            return;
        }

        if (_gold != null)
        {
            return;
        }

        if (_isLocked)
        {
            return;
        }

        if (_noCoin)
        {
            return;
        }

        if (a_force || CoreGameData.LastGameWasWon)
        {
            // Reseeds from the current millisecond (0 to 999) plus the portal's number, so portals
            // set up in the same millisecond draw apart. The chance is 25%, or certain while a
            // coins potion is active.
            Random.InitState(System.DateTime.Now.Millisecond + RealPortalNumber(_sceneIndex, _landIndex));
            float chance = 0.25f;
            if (Storage.hasPotionOfType(PotionType.coins))
            {
                chance = 1f;
            }
            if (Random.value < chance)
            {
                _gold = MonoBehaviour.Instantiate(MapGoldPrefab, transform.parent);
                Vector3 pos = transform.position;
                // Offsets scale with the map zoom: at Scale 2 the coin sits 5 units above the
                // portal, or 6 when the middle star is showing, so it stays above that star.
                pos.y += 2.5f * MapPanAndZoom.Inst.Scale;
                pos.z = -2f;
                if (star_middle.activeSelf)
                {
                    pos.y += 0.5f * MapPanAndZoom.Inst.Scale;
                }
                _gold.transform.position = pos;
            }
        }
    }
    #endregion
    #region Highlight

    /// <summary>
    /// Enabling shows the particle highlight; a_forever makes it loop, otherwise it is hidden one
    /// second after one run of its duration. Disabling only hides the arrow.
    /// </summary>
    internal void HighLight(bool a_enable, bool a_forever)
    {
        if (a_enable)
        {
            highlight.SetActive(true);
            ParticleSystem ps = highlight.GetComponent<ParticleSystem>();
            var mainSettings = ps.main;
            if (a_forever)
            {
                mainSettings.loop = true;
            }
            else
            {
                DOVirtual.DelayedCall(mainSettings.duration + 1, delegate
                {
                    highlight.SetActive(false);
                });
            }
        }
        else
        {
            arrow.SetActive(false);
        }
    }
    #endregion
    /// <summary>
    /// Shows 0 to 3 stars as none, middle only, left and right, or all three. If this is the
    /// current land's current scene and a star was just earned, the newest star is hidden and given
    /// to the scene controller as FanfareStar, StarAdded is cleared so no other portal celebrates,
    /// and this portal gets no coin.
    /// </summary>
    private void SetStars()
    {
        bool doCelebrateStar = CoreGameData.CurrentScene == _sceneIndex && _isCurrentLand && CoreGameData.StarAdded; // mark star yellow on some portal after you earned some
        if (doCelebrateStar)
        {
            CoreGameData.StarAdded = false;
        }
        GameObject newStar = null;
        switch (Storage.getStarsForPortal(_sceneIndex, _landIndex))
        {
            case 0:
                star_left.SetActive(false);
                star_middle.SetActive(false);
                star_right.SetActive(false);
                break;

            case 1:
                star_left.SetActive(false);
                star_middle.SetActive(true);
                star_right.SetActive(false);
                if (doCelebrateStar)
                {
                    newStar = star_middle;
                }
                break;
            case 2:
                star_left.SetActive(true);
                star_middle.SetActive(false);
                star_right.SetActive(true);
                if (doCelebrateStar)
                {
                    newStar = star_right;
                }
                break;

            case 3:
                star_left.SetActive(true);
                star_middle.SetActive(true);
                star_right.SetActive(true);
                if (doCelebrateStar)
                {
                    newStar = star_middle;
                }
                break;
        }
        if (newStar != null)
        {
            newStar.SetActive(false);
            _sceneController.FanfareStar = newStar;
            _noCoin = true;
        }
    }
    #region Event handlers
    /// <summary>
    /// Checks run in order: UI under the pointer, a locked or panning map, open panels, the
    /// first-portal-only tutorial limit, then land lock, another land (which centres the map there
    /// and flashes the land name button) and portal lock, each ending the tap with or without a
    /// hint.
    /// </summary>
    private void OnMouseUp()
    {
        if (IsPointerOverUIObject())
        {
            return;
        }
        if (MapPanAndZoom.locked)
        {
            return;
        }
        if (MapPanAndZoom.Inst.isPanning())
        {
            return;
        }
        if (GlobalUICanvas.Inst.AnyPanelsOpen)
        {
            return;
        }

        if (SceneController.Inst.OnlyAllowedToTapFirstPortal)
        {
            if (_landIndex == 0 && _sceneIndex == 0)
            {
                // allowed to tap
            }
            else
            {
                return;
            }
        }
        if (_isLandLocked)
        {
            TutorialPopupSmall.Inst.show("tutorial_tap_portal_in_unlocked_land", 3f, true);
            return;
        }
        if (!_isCurrentLand)
        {
            MapController.Inst.centerOnPortal(1, true, _landIndex);
            TutorialPopupSmall.Inst.show("tutorial_tap_portal_in_not_active_land", 3f, true);
            LandNameController.Inst.DoFlashButton();
            return;
        }
        if (_isLocked)
        {
            TutorialPopupSmall.Inst.show("map_portal_locked", 3f, false);
            return;
        }
        bool showScene = true;
        // The highest unlocked scene without a rune stone reward first shows a tutorial; when show
        // returns true, that tap does not start the level.
        if (Storage.getHighestUnlockedScene() == _sceneIndex && !Storage.isRewardInPortal(_sceneIndex, RewardParser.makeItemReward("rune_stone")))
        {
            if (TutorialPopup.Inst.show("tutorial_non_rune_portal"))
            {
                showScene = false;
            }
        }
        if (showScene)
        {
            // Flags the first ever play of the very first portal.
            bool isFirstTraining = (_sceneIndex == 0 && _landIndex == 0 && Storage.getScenePlays(_sceneIndex, _landIndex) == 0);
            _sceneController.onLevelStart(_sceneIndex, 0, string.Empty, isFirstTraining);
        }
    }

    /// <summary>
    /// True when any UI raycast target lies under the mouse, so taps on overlaying UI don't reach
    /// the portal; with no EventSystem it reports false.
    /// </summary>
    private bool IsPointerOverUIObject()
    {
        if (EventSystem.current == null)
        {
            return false;
        }
        PointerEventData eventDataCurrentPosition = new PointerEventData(EventSystem.current);
        eventDataCurrentPosition.position = new Vector2(Input.mousePosition.x, Input.mousePosition.y);
        List<RaycastResult> results = new List<RaycastResult>();
        EventSystem.current.RaycastAll(eventDataCurrentPosition, results);
        return results.Count > 0;
    }
    #endregion

    /// <summary>
    /// Shows the unlocked sprite underneath and covers it with a child renderer at sorting order 3
    /// holding the locked sprite, which doUnlockAnim then fades. In a test run it stops after the
    /// sprite change, so no overlay exists.
    /// </summary>
    internal void prepareForUnlockAnim()
    {
        setMainPortalSprite(portalOn);
        if (SceneController.isTestRun)
        {
            return;
        }
        _isLocked = true;
        GameObject topLayer = new GameObject("topLayer");
        topLayer.transform.SetParent(transform);
        topLayer.transform.localScale = new Vector3(1f, 1f, 1f);
        topLayer.transform.localPosition = new Vector3();
        extraSprite = topLayer.AddComponent<SpriteRenderer>();
        extraSprite.sprite = portalOff;
        extraSprite.sortingLayerName = "Default";
        extraSprite.sortingOrder = 3;
    }

    /// <summary>
    /// Flickers the locked overlay in 7 yoyo loops of 0.4 s each, an odd count, so it ends fully
    /// transparent after 2.8 s and then calls doUnlockAnim2. The steam starts after 1 s, during the
    /// flicker.
    /// </summary>
    internal void doUnlockAnim()
    {
        SoundController.playSound("portal_unlock", 1, -1f, 0f, 0.8f, 1f);
        DOVirtual.DelayedCall(1f, doUnlockSteam);
        DOTween.ToAlpha(() => extraSprite.color, delegate (Color c)
        {
            extraSprite.color = c;
        }, 0f, 0.4f).SetEase(Ease.InOutCirc).SetLoops(7, LoopType.Yoyo).OnComplete(doUnlockAnim2);
    }

    private void doUnlockSteam()
    {
        // Clears only the field; the sprites come from the tween chain.
        _isLocked = false;
        smoke1.SetActive(true);
        smoke2.SetActive(true);
        SoundController.playSound("steam", 1, -1f, 0f, 0f, 1f);
    }

    /// <summary>
    /// Puts the glowing sprite on the still transparent overlay and fades it in over 0.5 s after a
    /// 0.2 s delay, so it appears over the plain unlocked sprite.
    /// </summary>
    private void doUnlockAnim2()
    {
        setMainPortalSprite(portalOn);      
        extraSprite.sprite = portalOnWithEffect;

        DOTween.ToAlpha(() => extraSprite.color, delegate (Color c)
        {
            extraSprite.color = c;
        }, 1f, 0.5f).SetEase(Ease.InCirc).OnComplete(doUnlockAnim3).SetDelay(0.2f);
        smoke3.SetActive(true);
    }

    /// <summary>
    /// Gives the glowing sprite to the main renderer before removing the overlay renderer, so the
    /// glow does not blink out; smoke3 is left in place.
    /// </summary>
    private void doUnlockAnim3()
    {
        setMainPortalSprite(portalOnWithEffect);
        MonoBehaviour.Destroy(extraSprite);
        MonoBehaviour.Destroy(smoke1);
        MonoBehaviour.Destroy(smoke2);
    }

    /// <summary>
    /// Takes the absolute x scale before negating, so repeated calls give the same result; the
    /// index label gets the same treatment.
    /// </summary>
    internal void setFlipped(bool a_flipX)
    {
        Vector3 scale = gameObject.transform.localScale;
        scale.x = Mathf.Abs(scale.x);
        if (a_flipX)
        {
            scale.x *= -1;
        }
        gameObject.transform.localScale = scale;

        scale = portalIndex.transform.localScale;
        scale.x = Mathf.Abs(scale.x);
        if (a_flipX)
        {
            scale.x *= -1;
        }
        portalIndex.transform.localScale = scale;
    }

    private void setMainPortalSprite(Sprite a_sprite)
    {
        gameObject.GetComponent<SpriteRenderer>().sprite = a_sprite;
        if (_sceneIndex == 0)
        {
            TransparentOverlayPortal.GetComponentInChildren<SpriteRenderer>().sprite = a_sprite;
        }
    }
}
