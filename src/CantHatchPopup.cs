/*
 * Singleton popup: Show brings the panel to the front, activates it and reports the "canthatch"
 * panel open. OnClose plays a click and leaves hiding to PopupEffect, and OnDisable reports the
 * panel closed.
 */
using UnityEngine;

public class CantHatchPopup : MonoBehaviour {

    public static CantHatchPopup Inst;
    Egg _egg;

    internal void Init()
    {
        Inst = this;
    }

    internal void Show(Egg a_egg)
    {
        _egg = a_egg;

        GlobalUICanvas.Inst.PanelIsOpen("canthatch");
        this.gameObject.transform.SetAsLastSibling();
        this.gameObject.SetActive(true);
    }

	public void OnClose()
    {
        SoundController.playSound("click");
        this.GetComponent<PopupEffect>().disable();
    }
    public void OnDisable()
    {
        GlobalUICanvas.Inst.PanelIsClosed("canthatch");
    }
}
