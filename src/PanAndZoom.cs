/*
 * Lets the player pan with one finger and pinch-zoom with two over a scene whose background sprite
 * must keep covering the area it covered at Init. Update damps a shared move vector each frame for
 * inertia and applies pinch scaling between the starting scale and twice that. It then shifts the
 * position to offset the size change and clamps it. isPanning lets other code tell a drag from a
 * tap, and zoomOut tweens back to the starting view.
 */
using System;
using DG.Tweening;
using UnityEngine;

public class PanAndZoom : MonoBehaviour {

    public bool allowZoom = true;
    
    Vector2 initialSize;
    Vector2 initialPos;

    float initialScale;
    float maxScale;
    Vector2 move;
    private SpriteRenderer sr;
    public bool locked;
    private float _scale;
    private float _panDistance;

    public void Init() {
        sr = gameObject.transform.Find("SceneBackground").GetComponent<SpriteRenderer>();

        initialSize = sr.bounds.size;
        initialPos = transform.localPosition;

        initialScale = transform.localScale.x;
        maxScale = initialScale*2;

        _scale = initialScale;
        this.enabled = true;
    }

    private void Awake() {
        // Stays disabled until Init records the sprite and starting view that Update needs.
        this.enabled = false;
    }

    internal bool isPanning() {
        // Counts as a pan once the touch has travelled more than 20 units since it began.
        return _panDistance > 20;
    }

    void Update() {
        // Decays leftover movement by 10% per frame so a released drag glides to a stop.
        move *= 0.9f;
        Vector2 currSize = sr.bounds.size;

        if (Input.touchCount > 2)
            return;

        if (Input.touchCount == 1) {
            Touch touchZero = Input.GetTouch(0);

            // Touches outside the scene's vertical band end the frame early, skipping pan and
            // clamping.
            if(touchZero.position.y> ScenePlacement.UpperSceneLimitY || touchZero.position.y < ScenePlacement.LowerSceneLimitY) {
                return;
            }
            if (touchZero.phase == TouchPhase.Began) {
                _panDistance = 0;
            }
            else {
                move = touchZero.deltaPosition*0.5f;
                _panDistance += touchZero.deltaPosition.magnitude;
            }
        }

        if (Input.touchCount == 2) {
            Touch touchZero = Input.GetTouch(0);
            Touch touchOne = Input.GetTouch(1);

            if(touchOne.phase == TouchPhase.Began) {
                _panDistance = 0;
            }
            else {
                Vector2 touchZeroPrevPos = touchZero.position - touchZero.deltaPosition;
                Vector2 touchOnePrevPos = touchOne.position - touchOne.deltaPosition;

                // Two-finger pans move at a tenth of the one-finger rate.
                move = (touchZero.deltaPosition + touchOne.deltaPosition)*0.05f;
                _panDistance += move.magnitude;

                float prevMagnitude = (touchZeroPrevPos - touchOnePrevPos).magnitude;
                float currentMagnitude = (touchZero.position - touchOne.position).magnitude;

                float difference = prevMagnitude - currentMagnitude;
                // Example: fingers spreading from 200 to 300 pixels apart give a difference of
                // -100 and raise the scale by 0.2.
                _scale = transform.localScale.x + difference * -0.002f;
                if(_scale<initialScale) {
                    _scale = initialScale;
                }
                if(_scale>maxScale) {
                    _scale = maxScale;
                }
                // With zoom disabled, _scale is still computed but the transform keeps its scale.
                if (allowZoom) {
                    transform.localScale = new Vector3(_scale,_scale,_scale);
                }
            }
        }

        //pan
        Vector2 currSizeMod = sr.bounds.size;
        // Shifts by half the size change, so scaling stays centred instead of growing away from
        // the position point.
        Vector2 sizeDiff = currSize-currSizeMod;
        Vector3 pos = transform.position;
        pos.x += sizeDiff.x*0.5f;
        pos.y += sizeDiff.y*0.5f;

        pos.x+=move.x*0.02f;
        pos.y+=move.y*0.02f;
       

        // These clamps keep the sprite's extent from uncovering any edge of the rectangle it
        // covered at Init, whatever the zoom.
        if (pos.x+currSizeMod.x<initialPos.x+initialSize.x) {
            pos.x = initialPos.x + initialSize.x - currSizeMod.x;
        }
        if(pos.x>initialPos.x) {
            pos.x = initialPos.x;
        }
        
        if(pos.y + currSizeMod.y < initialPos.y + initialSize.y) {
            pos.y = initialPos.y + initialSize.y - currSizeMod.y;
        }
        if(pos.y>initialPos.y) {
            pos.y = initialPos.y;
        }
        
        transform.position = pos;
    }

    internal void zoomOut(Action a_callback = null) {
        //zoom back and unload
        if(_scale == initialScale) {            
            if (a_callback != null) {
                a_callback();
            }
            return;
        }

        // The callback waits for the scale tween; the position tweens run alongside it.
        transform.DOScale(initialScale, .5f).OnComplete(() => {
            if(a_callback!=null) {
                a_callback();
            }
        });
        transform.DOMoveX(initialPos.x, .5f);
        transform.DOMoveY(initialPos.y, .5f);
    }

    internal float Scale {
        get {
            return _scale;
        }
    }

    internal float InitialScale {
        get {
            return initialScale;
        }
    }
}
