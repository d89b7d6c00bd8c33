/*
 * Turns touch input into map movement: one finger pans with decaying inertia, two fingers
 * pinch-zoom between the fitted scale and twice it, and every position is clamped by applyLimits.
 * Init must run first; it fits the map to the screen width, records scale limits and screen size
 * in world units, and converts the bottom bar's height into a lower margin. centerOn moves the map
 * so that a map-local point sits at the screen centre. Taps are also recorded into a left/right
 * sequence that calls the secret callback when the full pattern is entered.
 */
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;

public class MapPanAndZoom : MonoBehaviour
{
    public GameObject map;
    public SpriteRenderer borders;
    public RectTransform BottomBar;
    public RectTransform MainCanvas;

    Vector2 mapSize;
    Vector2 initialPos;
    float minScale;
    float maxScale;
    Vector2 move;
    public float worldScreenHeight;
    public float worldScreenWidth;
    float _lowerLimit;
    float _canvasHeight;
    string _secretCode = string.Empty;
    public float Scale;
    public static MapPanAndZoom Inst;
    bool _canZoom = false;
    float _extraSpaceBelow;
    float _extraSpaceAbove;
    float _panDistance;
    Action _secretCallback;
    float _secretStartTime;
    /// <summary>
    /// While true, Update ignores input; MapGold also checks it before accepting taps.
    /// </summary>
    internal static bool locked = false;

    public void Init(float a_extraSpaceBelow, float a_extraSpaceAbove, Action a_secretCallback)
    {
        Inst = this;
        _secretCallback = a_secretCallback;
        // Must run before the extra spaces are computed, because they are scaled by Scale.
        scaleMap();
        _extraSpaceBelow = a_extraSpaceBelow * Scale;
        _extraSpaceAbove = a_extraSpaceAbove * Scale;
        mapSize = borders.bounds.size;
        initialPos = map.transform.localPosition;
        // The fitted scale is the minimum, and twice it is the maximum.
        maxScale = map.transform.localScale.x * 2;
        minScale = maxScale * 0.5f;

        worldScreenHeight = (float)(Camera.main.orthographicSize * 2.0);
        worldScreenWidth = worldScreenHeight / Screen.height * Screen.width;

        _canvasHeight = MainCanvas.rect.height;
        // Converts canvas units to world units, so _lowerLimit is the bar's anchored y plus half
        // its height, expressed in world units.
        var canvasScale = worldScreenHeight / _canvasHeight;
        var bottomBarHeight = BottomBar.anchoredPosition.y + (BottomBar.rect.height * 0.5f);
        _lowerLimit = bottomBarHeight * canvasScale;
    }

    internal bool isPanning()
    {
        // More than 10 pixels of accumulated drag counts as a pan rather than a tap.
        return _panDistance > 10;
    }

    void Update()
    {
        if (locked)
        {
            return;
        }
        // Inertia: the velocity loses 10% each frame, for example 100, 90, 81, so the map glides
        // after release.
        move *= 0.9f;
        if (Input.touchCount == 1)
        {
            var touch = Input.GetTouch(0);
            if (touch.phase == TouchPhase.Began)
            {
                _panDistance = 0;
            }
            else if (touch.phase == TouchPhase.Ended)
            {
                // Every touch end is fed to the secret code, whatever the pan distance.
                secret(touch.position);
            }
            else if (EventSystem.current != null && !EventSystem.current.IsPointerOverGameObject(0))
            //Check if the mouse was clicked over a UI element
            {
                _panDistance += touch.deltaPosition.magnitude;
                move = touch.deltaPosition;
            }
        }
        //Check for pinch
        else if (Input.touchCount == 2)
        {
            if (!_canZoom)
            {
                return;
            }

            //Store both touches.
            Touch touch1 = Input.GetTouch(0);
            Touch touch2 = Input.GetTouch(1);

            var pTouch1 = touch1.position - touch1.deltaPosition;
            var pTouch2 = touch2.position - touch2.deltaPosition;

            move = (touch1.deltaPosition + touch2.deltaPosition) / 2; //this makes the map - like intended, move when we make the pinch gesture


            //Find the magnitude of the vector (the distance) between the touches in each frame.
            float prevTouchDeltaMag = (pTouch1 - pTouch2).magnitude;
            float touchDeltaMag = (touch1.position - touch2.position).magnitude;

            //Find the difference in the distances between each frame.
            float deltaMagnitudeDiff = prevTouchDeltaMag - touchDeltaMag;

            // Fingers spreading make the difference negative and grow the scale by 0.01 per pixel;
            // for example, a 50-pixel spread adds 0.5 before clamping.
            var newScale = map.transform.localScale.x - deltaMagnitudeDiff * 0.01f;
            if (newScale < minScale)
            {
                newScale = minScale;
            }
            if (newScale > maxScale)
            {
                newScale = maxScale;
            }
            map.transform.localScale = new Vector3(newScale, newScale, newScale);
            // The border bounds scale with the map, so the limits are measured again.
            mapSize = borders.bounds.size;
        }

        var pos = map.transform.position;
        // Each pixel of movement moves the map 0.03 world units.
        pos.x += move.x * 0.03f;
        pos.y += move.y * 0.03f;

        pos = applyLimits(pos);

        map.transform.localPosition = pos;
    }

    private void secret(Vector2 position)
    {
        // Taps more than 0.5 s apart restart the sequence. Extra taps without a pause make the
        // string longer than the pattern, so it stops matching until a pause resets it.
        if (Time.time - _secretStartTime > 0.5f)
        {
            _secretCode = string.Empty;
        }

        _secretStartTime = Time.time;

        if (position.x > Screen.width * 0.5f)
        {
            _secretCode += "R";
        }
        else
        {
            _secretCode += "L";
        }

        Debug.Log(_secretCode);

        if (_secretCode == "LLRRLLRRLL")
        {
            _secretCallback();
        }
    }

    Vector3 applyLimits(Vector3 a_pos)
    {
        // Keeps the borders covering the screen horizontally. Example: a map 20 wide on a screen
        // 10 wide limits x to the range -5 to 5.
        if (a_pos.x > mapSize.x / 2 - (worldScreenWidth / 2))
        {
            a_pos.x = mapSize.x / 2 - (worldScreenWidth / 2);
        }
        if (a_pos.x < -mapSize.x / 2 + (worldScreenWidth / 2))
        {
            a_pos.x = -mapSize.x / 2 + (worldScreenWidth / 2);
        }

        // The upper y bound adds the space below and the bottom bar margin; the lower bound adds
        // the space above.
        if (a_pos.y > mapSize.y / 2 + _extraSpaceBelow - (worldScreenHeight / 2) + _lowerLimit)
        {
            a_pos.y = mapSize.y / 2 + _extraSpaceBelow - (worldScreenHeight / 2) + _lowerLimit;
        }
        if (a_pos.y < -mapSize.y / 2 - _extraSpaceAbove + (worldScreenHeight / 2))
        {
            a_pos.y = -mapSize.y / 2 - _extraSpaceAbove + (worldScreenHeight / 2);
        }
        return a_pos;
    }

    internal void centerTop(bool a_tween = false)
    {
        centerOn(LandGemController.Inst.transform.localPosition, a_tween);
    }

    internal float centerOn(Vector3 a_pos, bool a_tween = false, Action a_callback = null)
    {
        float duration = 0;
        // The map moves opposite to the point to bring it to the centre, scaled by the fitted
        // Scale rather than the current pinch scale.
        a_pos.x = -a_pos.x;
        a_pos.y = -a_pos.y;
        a_pos *= Scale;
        a_pos.z = map.transform.position.z;
        a_pos = applyLimits(a_pos);
        if (a_tween)
        {
            // The speed is 50 units per second, so a distance of 25 takes 0.5 s. The callback
            // below fires immediately, not when the tween ends.
            duration = Vector3.Distance(a_pos, map.transform.position) / 50;
            map.transform.DOMove(a_pos, duration).SetEase(Ease.InOutQuart);
        }
        else
        {
            map.transform.localPosition = a_pos;
        }
        if (a_callback != null)
        {
            a_callback();
        }
        return duration;
    }

    internal void zoomOut()
    {
        // Tweens this object's transform to the minimum scale and the map's starting position over
        // 0.5 s.
        transform.DOScale(minScale, 0.5f);
        transform.DOMoveX(initialPos.x, 0.5f);
        transform.DOMoveY(initialPos.y, 0.5f);
    }

    void scaleMap()
    {
        // Fits the sprite width to the screen width. Example: orthographic size 5 at 1080x1920
        // gives a world width of 5.625, so an 11.25-wide sprite gets a Scale of 0.5.
        var width = borders.sprite.bounds.size.x;
        var height = borders.sprite.bounds.size.y;
        var size = Camera.main.orthographicSize * 2f;
        var scaler = size / Screen.height * Screen.width;

        Scale = scaler / width;
        map.transform.localScale = new Vector3(Scale, Scale, Scale);
    }
}
