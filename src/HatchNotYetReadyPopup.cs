/*
 * Singleton popup that registers itself as an open "hatchnotready" panel when shown and as closed
 * whenever it is disabled, including through the close button's popup effect.
 */
using UnityEngine;

using UnityEngine.UI;
using TMPro;

public class HatchNotYetReadyPopup : MonoBehaviour {

    public static HatchNotYetReadyPopup Inst;
    
    Egg _egg;
    
	internal void Init() {
        Inst = this;
    
	}

    internal void Show(Egg a_egg)
    {
        _egg = a_egg;

        GlobalUICanvas.Inst.PanelIsOpen("hatchnotready");


        // Moving to the last sibling draws it above the other UI children.
        gameObject.transform.SetAsLastSibling();

        gameObject.SetActive(true);
    }


    #region GUI

    public void OnClose()
    {
        SoundController.playSound("click");
        GetComponent<PopupEffect>().disable();
    }

    public void OnDisable()
    {
        GlobalUICanvas.Inst.PanelIsClosed("hatchnotready");
    }

    #endregion
}
