/*
 * Animates a rune stone flying to a portal on the map after a level unlock. After one second the
 * map centres on the next portal and tries to unlock it; once the camera move is done the rune
 * shrinks, fades and moves to the top of the highest unlocked portal over two seconds. The object
 * then destroys itself and shows at most one follow-up popup.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using Random=UnityEngine.Random;
    
public class RuneStonePortalUnlock : MonoBehaviour
{
    MapController _mc;

	void Start ()
    {
        _mc = MapController.Inst;
        DOVirtual.DelayedCall(1.0f, moveMap);     
	}

    void moveMap()
    {
        // The returned value is how long the centring takes, used to start the rune's flight only
        // afterwards.
        float delay = _mc.centerOnPortal(_mc.NextPortalToUnlock, true);
        _mc.tryUnlockNextLevel();
        DOVirtual.DelayedCall(delay, moveRune);
    }

    void moveRune()
    {
        Vector3 target = calcAnchoredTargetPos();
        RectTransform rt = GetComponent<RectTransform>();

        rt.DOAnchorPos(target, 2.0f);
        rt.DOScale(0.0f, 2.0f);
        rt.GetComponent<Image>().DOFade(0.2f, 2.0f);

        float delay = 2.0f;

        // Before the first-unlock tutorial has been shown, cleanup runs after one second, while
        // the flight is still under way, and the map stays locked until then.
        if (!Storage.hasTutorialBeenShown("tutorial_first_portal_unlock"))
        {
            delay = 1.0f;
            MapPanAndZoom.locked = true;
        }
        

        DOVirtual.DelayedCall(delay, cleanup);
    }

    void cleanup()
    {
        // Destroy takes effect at the end of the frame, so the rest of this method still runs.
        Destroy(gameObject);
        MapPanAndZoom.locked = false;

        // Each popup is tried only if the one before was not shown; the last is a 30 percent
        // chance for players in a land below 2.
        if (!TutorialPopup.Inst.show("tutorial_first_portal_unlock", null, true))       
            if(Storage.getHighestUnlockedScene(-1) > 1)
                if(!TutorialPopup.Inst.show("tutorial_fiona", null, true))
                    if(Storage.CurrentLand < 2)
                        if(Random.value < 0.3f)
                            TutorialPopupSmall.Inst.show("motivational_messages", 3.0f, true, true);        
    }

    Vector3 calcAnchoredTargetPos()
    {
        GameObject go = _mc.GetPortal(Storage.getHighestUnlockedScene(-1));
        RectTransform rt = this.GetComponent<RectTransform>();


        Canvas canvas = GetComponentInParent<Canvas>();


        RectTransform CanvasRect = canvas.GetComponent<RectTransform>();
        Vector3 pos = go.transform.position;
        // Aims at the top edge of the portal's sprite rather than its centre.
        pos.y += go.GetComponent<SpriteRenderer>().bounds.extents.y;
        Vector2 ViewportPosition = Camera.main.WorldToViewportPoint(pos);
        // Viewport coordinates are turned into canvas units measured from the canvas centre: on a
        // canvas 1080 wide, viewport x 0.75 gives 810 - 540 = 270.
        Vector2 WorldObject_ScreenPosition = new Vector2(
        ((ViewportPosition.x * CanvasRect.sizeDelta.x) - (CanvasRect.sizeDelta.x * 0.5f)),
        ((ViewportPosition.y * CanvasRect.sizeDelta.y) - (CanvasRect.sizeDelta.y * 0.5f)));

        return WorldObject_ScreenPosition;
    }
}
