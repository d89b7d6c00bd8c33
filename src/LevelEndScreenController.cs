/*
 * Shows the level-end popup with coins, any found element and mastery progress. On close it may
 * play an interstitial ad before handing control back through a stored callback. show must be
 * called before the Next button is pressed, since close runs the callback set there.
 */
using System;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class LevelEndScreenController : MonoBehaviour
{
    public static LevelEndScreenController Inst;
    public PopupEffect popupEffect;

    public Button next;

    public TextMeshProUGUI coins;
    public GameObject coinsWonLine;
    public GameObject ElementLine;
    public Image ElementImage;
    public ProgressBarController ProgressBarController;
    public GameObject Mastery;

    private Action _callback;

    internal void Init() {
        Inst = this;
    }

    void Awake() {
        next.onClick.AddListener(close);
    }

    internal void show(int a_coinsWon, string a_elementFound, Action a_callback, HiddenObjectGame a_hiddenObjectGame) {
        _callback = a_callback;

        CoreGameData.CoinsWon = a_coinsWon;

        gameObject.SetActive(true);
        
        coins.text = "" + a_coinsWon;
        // Hides the coins line when nothing was won, and the element line when the id is empty.
        coinsWonLine.SetActive(a_coinsWon != 0);
        
        ElementLine.SetActive(a_elementFound != string.Empty);
        if (a_elementFound != String.Empty) {
            ElementImage.sprite = ItemsInAtlas.Inst.getItemSprite(a_elementFound);
        }

        bool showMastery = true;

        // Daily and egg quests hide the mastery progress bar.
        if (a_hiddenObjectGame._isDailyQuest) showMastery = false;
        if (a_hiddenObjectGame._isEggQuest) showMastery = false;

        if (showMastery) {
            Mastery.SetActive(true);
            ProgressBarController.Init(CoreGameData.CurrentScene, -1);
           
        }
        else {
            Mastery.SetActive(false);
        }
    }

    private void close() {
        SoundController.playSound("click");
        popupEffect.disable();
        CoreGameData.DidShowAdLastGame = Storage.canPlayInterstitial;
        // When an interstitial may play, the music volume change comes 20 seconds later instead of
        // 3. The flag then holds whatever ShowInterstitialAd returns.
        if(CoreGameData.DidShowAdLastGame) {
            DOVirtual.DelayedCall(20, () => SoundController.changeVolume("music", -1, 5));
            CoreGameData.DidShowAdLastGame = AdHandler.ShowInterstitialAd("ho_game");
        }
        else {
            DOVirtual.DelayedCall(3, () => SoundController.changeVolume("music", -1, 5));
        }

        // The callback runs after the ad call, whether or not an ad was shown.
        if (_callback != null) {
            _callback();
        }
    }
}
