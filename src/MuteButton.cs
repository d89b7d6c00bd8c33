/*
 * Cycles sound through three states on each click: nothing muted, then music muted, then
 * everything muted, then back to the start. It keeps the icon in step and shows a 2-second hint.
 */
using UnityEngine;
using UnityEngine.UI;

public class MuteButton : MonoBehaviour
{
    public Sprite mute_all;
    public Sprite mute_sfx;
    public Sprite mute_none;

    public Image target;
    void OnEnable()
    {
        // Music is checked first, matching the order onClick uses to pick the next state.
        if (SoundController.isGroupMuted("music")) {
            target.sprite = mute_sfx;
        } else if (SoundController.isGroupMuted("all")) {
            target.sprite = mute_all;
        } else {
            target.sprite = mute_none;
        }
    }
    
    public void onClick() {
        float duration = 2f;
        if(SoundController.isGroupMuted("music")) {
            // Calling ResetMute before each change leaves at most one group muted at a time.
            SoundController.ResetMute();
            SoundController.MuteGroup("all", true);
            target.sprite = mute_all;
            
            TutorialPopupSmall.Inst.show("mute_all", duration, false, true);
        }
        else if (SoundController.isGroupMuted("all")) {
            SoundController.ResetMute();
            
            target.sprite = mute_none;

            TutorialPopupSmall.Inst.show("mute_off", duration, false, true);
        }
        else {
            SoundController.ResetMute();
            SoundController.MuteGroup("music", true);

            target.sprite = mute_sfx;

            TutorialPopupSmall.Inst.show("mute_music", duration, false, true);
        }
    }
}
