/*
 * Displays an overlay banner: Show sets two text lines and a sprite, reports the panel open and
 * plays the tween, and onComplete reports it closed and runs the stored callback.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using System;
using DG.Tweening;

public class Banner : MonoBehaviour
{
    public TextMeshProUGUI UpperText;
    public TextMeshProUGUI LowerText;
    public Image Image;
    public DOTweenAnimation MainAnimation;

    /// <summary>
    /// Set by Show and invoked by onComplete, so Show must run before the animation completes.
    /// </summary>
    private Action _callback;

    public void Show(string a_upperText, string a_lowerText, Sprite a_sprite, Action a_callback)
    {
        UpperText.text = a_upperText;
        LowerText.text = a_lowerText;
        Image.sprite = a_sprite;
        this._callback = a_callback;
        GlobalUICanvas.Inst.PanelIsOpen("banner");
        MainAnimation.DOPlay();
    }

    public void OnPlayLogo()
    {
        SoundController.playSound("dig_logo");
    }

    public void onComplete()
    {
        GlobalUICanvas.Inst.PanelIsClosed("banner");
        _callback();
    }
}
