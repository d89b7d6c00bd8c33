/*
 * Moves a sprite character back and forth across the screen center while bobbing and tilting it,
 * and opens a popup when tapped. Start can place it at a viewport fraction, then records its
 * distance from x = 0 and its base height. It also starts a chain of tweens that mirrors its x
 * across zero, each tween calling the next when it completes. Update adds the bob and tilt each
 * frame and flips the horizontal scale by side. A static warning event shows a marker, which is
 * hidden again on tap.
 */
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;

public class Fiona : MonoBehaviour
{
    public float a_speed = 0;
    public float distance;
    public float a_wiggleSpeed = 0;
    public float wiggleDistance;
    public bool UsePercentagePlacement;
    public float XPercentage;
    public float YPercentage;
    public GameObject Warning;

    private float _bobPhase = 0;
    private float _wigglePhase = 0;
    private Vector3 _rot = new Vector3();
    private Vector3 _pos;
    private float _offsetFromCenter;
    private float _baseY;
    private float _lookLeftScale;
    private float _lookRightScale;
    private Vector3 _scale;
    private SpriteRenderer _spriteRenderer;

    void Start()
    {
        if (UsePercentagePlacement)
        {
            var vpPoint = new Vector3(XPercentage, YPercentage, 0);
            var worldPos = Camera.main.ViewportToWorldPoint(vpPoint);
            worldPos.z = 0;
            transform.position = worldPos;
        }

        // Absolute x sets the travel half-width, so the character swings between plus and minus
        // this value around world x 0.
        _offsetFromCenter = Mathf.Abs(transform.position.x);
        _baseY = transform.position.y;
        _scale = transform.localScale;

        _lookLeftScale = transform.localScale.x;
        // The negated scale faces the other way; Update uses it while x is negative.
        _lookRightScale = -transform.localScale.x;

        moveToOtherSide();

        _spriteRenderer = GetComponent<SpriteRenderer>();

        EnableWarning(false);
        AddFionaWarningEvent();
    }

    private void AddFionaWarningEvent()
    {
        FionaPopup.onFionaWarning += FionaPopup_onFionaWarning;
    }

    private void EnableWarning(bool a_enable)
    {
        if (Warning != null)
        {
            Warning.SetActive(a_enable);
        }
    }

    private void FionaPopup_onFionaWarning()
    {
        EnableWarning(true);

        Track.Event("fiona_with_warning_appeared", new Dictionary<string, object> { 
            { "land", Storage.CurrentLand },
            { "highest_unlocked_portal", Storage.UnlockedLands + "-" + Storage.getHighestUnlockedScene(Storage.UnlockedLands)}
        });
    }

    void moveToOtherSide()
    {
        float pos = _offsetFromCenter;

        // Targets the mirror of the current side: from x = 3 the target is -3, and from x = 0 it
        // is +offset.
        if (transform.position.x > 0)
        {
            pos *= -1;
        }

        // Waits 7 to 20 seconds, eases across over 4 to 6 seconds, then calls itself again on
        // completion for the next crossing.
        transform.DOMoveX(pos, Random.Range(4f, 6f)).SetEase(Ease.InOutSine).SetDelay(Random.Range(7f, 20f)).OnComplete(moveToOtherSide);
    }

    private void Update()
    {
        _bobPhase += a_speed * Time.deltaTime;
        _wigglePhase += a_wiggleSpeed * Time.deltaTime;

        _pos = transform.position;
        // Y is recomputed from _baseY each frame rather than added to, so bobbing cannot drift;
        // with distance 0.2 it stays within base ± 0.2.
        _pos.y = _baseY + Mathf.Cos(_bobPhase) * distance;

        transform.position = _pos;

        // Overwrites the whole rotation each frame, so the tilt only ever has a z component, in
        // degrees.
        _rot.z = Mathf.Cos(_wigglePhase) * wiggleDistance;
        transform.eulerAngles = _rot;

        _scale.x = _pos.x < 0 ? _lookRightScale : _lookLeftScale;
        transform.localScale = _scale;
    }

    void OnMouseDown()
    {
        // Taps are ignored while any UI panel is open.
        if (!GlobalUICanvas.Inst.AnyPanelsOpen)
        {
            FionaPopup.Inst.show();

            // Checked before the warning is hidden, so the tap event is sent only when the warning
            // was visible.
            if (Warning != null && Warning.activeSelf)
            {
                Track.Event("fiona_with_warning_tapped", new Dictionary<string, object> {
                    { "land", Storage.CurrentLand },
                    { "highest_unlocked_portal", Storage.UnlockedLands + "-" + Storage.getHighestUnlockedScene(Storage.UnlockedLands)}
                });
            }

            EnableWarning(false);
        }
    }

    private void OnDestroy()
    {
        // Unsubscribes from the static event so it keeps no reference to this destroyed object.
        FionaPopup.onFionaWarning -= FionaPopup_onFionaWarning;
    }
}
