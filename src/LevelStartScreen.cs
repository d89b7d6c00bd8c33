/*
 * Sets up the popup shown before a level starts, listing what the chosen portal can still give or
 * explaining why it is empty, and starting the level on request. Init checks energy first and
 * sends the player to the energy screen when it is short; otherwise it fills the panel, wires
 * buttons and shows itself after a delay or starts at once on autoplay. Button listeners and the
 * back key callback added in Init are removed and restored in OnDisable, and tapping a reward
 * closes this popup and opens ItemDetail with the portal id, so closing the detail returns here.
 */
using TMPro;
using System;
using DG.Tweening;
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class LevelStartScreen : MonoBehaviour
{
    public GameObject rewardPrefab;
    public GameObject panel;
    public GameObject PanelHolder;
    public GameObject LevelEmptyText;
    public Button startButton;
    public Button backButton;
    public Button takeMeHereButton;
    public Button playAnywayButton;
    public TextMeshProUGUI energy;
    public TextMeshProUGUI startButtonCaption;
    public TextMeshProUGUI header;
    public TextMeshProUGUI portal_is_empty;
    public TextMeshProUGUI tap_hint;
    public RectTransform MasteryBar;
    public ProgressBarController ProgressBarController;

    private Action _startGameCallback;
    private int _portalID;
    private int _recommendedPortal;

    public void Init(int a_portalID, Action a_callback, float a_delay, string a_highlightItem, bool a_autoplay)
    {
        // Nothing else is set up on this path, including the stored callback and portal id.
        if (Storage.Energy < Storage.EnergyPerPlay)
        {
            SceneController.Inst.EnergyScreen.Init(a_portalID, a_callback, a_delay, a_highlightItem);
            return;
        }

        bool only_stars_needed = TravelRequirements.Inst.OnlyStarsNeeded;
        _startGameCallback = a_callback;
        _portalID = a_portalID;
        
        tap_hint.gameObject.SetActive(Storage.ScenesStarted > 5);

        header.text = "level_start_screen_caption".translate(Portal.RealPortalNumber(a_portalID).ToString());
        CoreGameData.CurrentScene = _portalID;

        // Reward tiles from the previous portal are destroyed before new ones are built.
        foreach (Transform child in panel.transform) Destroy(child.gameObject);
        // The stars bar's pulse from an earlier portal stops, back at its normal size.
        MasteryBar.DOKill();
        MasteryBar.localScale = Vector3.one;

        if (Storage.IsPortalEmpty(a_portalID))
        {
            LevelEmptyText.SetActive(true);
            PanelHolder.SetActive(false);
            startButton.gameObject.SetActive(false);
            playAnywayButton.gameObject.SetActive(true);

            // The take me here button is shown unless _recommendedPortal is -1.
            if (_recommendedPortal == -1)
            {
                takeMeHereButton.gameObject.SetActive(false);
            }
            else
            {
                takeMeHereButton.transform.GetComponentInChildren<TextMeshProUGUI>().text = "level_start_screen_play_ask_fiona".translate();
                takeMeHereButton.gameObject.SetActive(true);
            }

            // The stars case overrides the buttons set above: with 2 stars of 3 the start button
            // shows, the others hide, and the stars bar pulses.
            if (only_stars_needed && Storage.getStarsForPortal(a_portalID) < 3)
            {
                MasteryBar.DOScale(1.2f, 0.8f).SetLoops(-1, LoopType.Yoyo).SetEase(Ease.InOutExpo);
                portal_is_empty.text = "level_start_play_for_stars".translate();
                startButton.gameObject.SetActive(true);
                playAnywayButton.gameObject.SetActive(false);
                takeMeHereButton.gameObject.SetActive(false);
            }
            else if (Storage.getHighestUnlockedScene() == a_portalID && a_portalID != 19)
            { 
                playAnywayButton.gameObject.SetActive(false);
                portal_is_empty.text = "level_start_empty_can_not_play".translate();

            }
            else
            {
                string msg;

                if (CardsInfo.IsCreatureCardsLocked)
                {
                    // player has not reached to the creature cards yet, portal content is locked
                    msg = "level_start_empty_can_play".translate();
                }
                else
                {
                    // player has reached to the creature card, but portal still has locked content
                    msg = "level_start_empty_can_play_with_monsters".translate();
                }

                portal_is_empty.text = msg;
            }


        }
        else
        {
            startButton.gameObject.SetActive(true);
            playAnywayButton.gameObject.SetActive(false);
            takeMeHereButton.gameObject.SetActive(false);
            LevelEmptyText.SetActive(false);
            PanelHolder.SetActive(true);

            List<string> rewards = Storage.getPortalRewards(a_portalID, -1, false);
            foreach(string reward in rewards)
            {
                GameObject rewardObject = Instantiate(rewardPrefab, panel.transform);

                RewardController controller = rewardObject.GetComponent<RewardController>();

                controller.Init(reward, CollectionScreen.Inst, false, onRewardClick );

                rewardObject.transform.localScale = new Vector3(1, 1, 1);

                // The tile whose reward id matches a_highlightItem is marked as highlighted.
                if (reward == a_highlightItem)
                {
                    controller.Highlight = true;
                }
            } 
        }

        energy.text = string.Empty + Storage.EnergyPerPlay;
        startButtonCaption.text = "level_start_screen_start_level".translate();

        ProgressBarController.Init(a_portalID, -1, false);

        // Listeners are added on every Init and taken off in OnDisable, so each showing has
        // exactly one of each.
        startButton.onClick.AddListener(OnClickStart);
        playAnywayButton.onClick.AddListener(OnClickStart);
        takeMeHereButton.onClick.AddListener(OnTakeMeHere);

        GlobalUICanvas.Inst.PanelIsOpen("levelStart");

        if(a_portalID >= 3)
        {
            TutorialPopup.Inst.show("tutorial_level_start_item_buy");   
        }

        // Autoplay starts the level without activating the popup or binding the back key.
        if (a_autoplay)
        {
            OnClickStart();
        }
        else
        {
            SoftKeys.BackButtonCallback = new Action(() => { OnClose(); }); 
            DOVirtual.DelayedCall(a_delay, () =>
            {
                gameObject.SetActive(true);
            });
        }
    }

    private void OnClose()
    { 
        transform.gameObject.GetComponent<PopupEffect>().disable();
    }

    private void OnTakeMeHere()
    {
        GetComponent<PopupEffect>().disable();
        // The next popup opens half a second after this one starts closing.
        DOVirtual.DelayedCall(0.5f, () =>
        {
           FionaPopup.Inst.show();
        });
       
    }

    /// <summary>
    /// Energy is taken before the start callback runs.
    /// </summary>
    private void OnClickStart()
    {
        AdJoeHandler.updateAdFreeRewardReached();

        Storage.Energy -= Storage.EnergyPerPlay;

        _startGameCallback();
    }

    void OnDisable()
    {
        startButton.onClick.RemoveListener(OnClickStart);
        playAnywayButton.onClick.RemoveListener(OnClickStart);
        takeMeHereButton.onClick.RemoveListener(OnTakeMeHere);

        GlobalUICanvas.Inst.PanelIsClosed("levelStart");

        // Restores the back key handler that was in place before this popup.
        SoftKeys.BackButtonCallback = SoftKeys.PreviousBackButtonCallback;
    }

    private void onRewardClick(string a_id)
    {
        Debug.Log("onRewardClick: " + a_id);

        GetComponent<PopupEffect>().disable();

        bool canBuy = true;
        // Ids starting with gem_ can be viewed but not bought.
        if(a_id.StartsWith("gem_"))
        {
            canBuy = false;
        }

        // The detail opens without returning to the collection screen and without a find button,
        // and carries the portal id so closing it returns to the level start.
        ItemDetail.Inst.Show(a_id, false, false, canBuy, null, false, _portalID);
    }
}
