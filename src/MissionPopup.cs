/*
 * Drives the full-screen mission dialog. show slides the top and bottom bars in, covers the screen
 * with a camera transition, swaps the map for an enlarged copy of its path, and then draws the
 * mission's current step. Each step shows in one of four modes: item hand-in, reward, daily or egg
 * quest, or plain dialogue advanced by a tap. onNext or a tap moves CurrentStep forward and
 * redraws. Closing runs the transition again, restores the map, destroys the copy and deactivates
 * the popup once the bars have slid out. Init must run before show, because it records the resting
 * bar positions that every slide returns to.
 */
using System;
using System.Collections.Generic;
using System.IO;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using Random = UnityEngine.Random;
using TMPro;

public class MissionPopup : MonoBehaviour
{
    /// <summary>
    /// Set by Init; MissionQueueController opens the popup through it.
    /// </summary>
    public static MissionPopup Inst;
    public Button next;
    public Button details;
    public GameObject closeButton;
    public TextMeshProUGUI nextButtonText;
    public TextMeshProUGUI characterName;
    public TextMeshProUGUI text;
    public TextMeshProUGUI missionProgress;
    public TextReveal text_textReveal;
    public TextMeshProUGUI missionTitle;
    
    public RectTransform rewardHolder;
    public RewardHolderController RewardHolderController;
    public GameObject TapToContinue;
    public GameObject Banner;
    public CameraTransition cameraTransition;

    public RectTransform top;
    public RectTransform bottom;
    
    /// <summary>
    /// Resting y of the bars, read in Init before they are pushed off screen; every slide-in
    /// returns to these values.
    /// </summary>
    private float _topPosY;
    private float _bottomPosY;
    private GameObject _background;
    /// <summary>
    /// True when the current step asks for an item the player holds; it makes onNext hand the item
    /// in instead of closing.
    /// </summary>
    private bool _hasItem;
    /// <summary>
    /// Run by onNext when the popup closes without an item hand-in.
    /// </summary>
    private Action _callback;
    private List<MissionMessage> _missionMessages;
    private bool _portalRuneAvailableButNoEnergy;
    private Mission _mission;
    private string _itemForDetails;
    /// <summary>
    /// Seconds since the last tap advance or onNext; Update uses it to throttle tap-to-continue.
    /// </summary>
    private float _timeSinceLastTouch;
    /// <summary>
    /// Reward of the current step, non-empty only while a reward step is shown and not yet claimed.
    /// </summary>
    private string _reward = string.Empty;
    public MissionCharacterController MissionCharacterController;
    private string _item = string.Empty;

    internal void Init()
    {
        Inst = this;
        gameObject.SetActive(false);
        _topPosY = top.anchoredPosition.y;
        _bottomPosY = bottom.anchoredPosition.y;

        // Zero-duration tweens place the bars off screen at once, 80 units above and 230 below
        // their resting spots, ready for the slide-in in show.
        top.DOAnchorPosY(_topPosY + 80, 0f);
        bottom.DOAnchorPosY(_bottomPosY - 230, 0f);

        RewardHolderController.Init();
        MissionCharacterController.Init();
    }

    void Awake()
    {
        details.onClick.AddListener(onDetails);
        next.onClick.AddListener(onNext);
    }

    private void onDetails()
    {
        // Closes the popup and opens the collection screen on the item the current step asks for,
        // passing the mission along.
        onClose();
        CollectionScreen.Inst.showItemDetail(_itemForDetails, false, true, _mission);        
    }

    internal void show(Mission a_mission, Action a_callback = null)
    {
        _callback = a_callback;
        gameObject.SetActive(true);
        RewardHolderController.Hide(true);
        
        _mission = a_mission;
        setMissionProgress();

        // In test mode a mission restarts from its first step; the progress label set just above
        // still shows the old step until updateScreen redraws it.
        if (MissionQueueController.TestMode)
        {
            _mission.CurrentStep = 0;
        }
        
        GlobalUICanvas.Inst.PanelIsOpen("MissionPopup");
        
        // Text is blanked and every button hidden so nothing from the previous mission shows;
        // updateScreen decides what to reveal once the transition has covered the screen.
        text.text = string.Empty;
        missionTitle.text = string.Empty;
        characterName.text = string.Empty;
        TapToContinue.SetActive(false);
        next.gameObject.SetActive(false);
        details.gameObject.SetActive(false);
        closeButton.SetActive(false);
        
        // onNext disables the button when it closes the popup; this enables it again for the new
        // showing.
        next.enabled = true;
                
        gameObject.SetActive(true);

        top.DOAnchorPosY(_topPosY, 0.5f).SetEase(Ease.OutSine);
        bottom.DOAnchorPosY(_bottomPosY, 0.5f).SetEase(Ease.OutSine);

        // The step content is filled in from onTransitionReady, while the transition covers the
        // screen.
        cameraTransition.TransitionIn(onTransitionReady);
    }

    private void onTransitionReady()
    {
        // The real map is hidden and a copy of its path drawn behind the popup, so the swap
        // happens unseen before the transition clears.
        MapController.Inst.Hide();
        setBackground();
        updateScreen();
        cameraTransition.TransitionOut();
    }

    private void setBackground()
    {
        // The copy is parented next to the popup rather than under it, so it is not deactivated
        // along with the popup; onCloseTransitionReady destroys it.
        _background = Instantiate(MapController.Inst.Path.gameObject);
        _background.transform.SetParent(gameObject.transform.parent);

        _background.transform.position = Vector3.zero;
        // Three times the map's own scale enlarges the path behind the dialog.
        _background.transform.localScale = MapController.Inst.Path.transform.parent.localScale * 3;
        float pos = 2.3f;
        // A translation key per land can override the vertical offset; an empty result keeps the
        // default 2.3. The value is written with a decimal point; one that is not a number makes
        // float.Parse throw.
        string mapPos =  Translations.translate("land_" + Storage.CurrentLand + "_quest_map_pos", null, true);
        if (mapPos != string.Empty)
        {
            pos = float.Parse(mapPos, System.Globalization.CultureInfo.InvariantCulture);
        }
        _background.transform.localPosition = new Vector3(0, pos, 0);
        _background.SetActive(true);
    }

    void Update()
    {
        // Update only runs while the popup object is active, so the timer counts only while the
        // dialog is up.
        _timeSinceLastTouch += Time.deltaTime;

        // touchCount stays above zero on every frame a finger is held, so the one-second gate
        // keeps a held touch from advancing more than once a second.
        if (Input.touchCount > 0 || Input.GetMouseButtonDown(0))
        {
            if (TapToContinue.activeSelf && _timeSinceLastTouch > 1)
            {
                _timeSinceLastTouch = 0;
                moveToNext();
            }
        }
    }

    /// <summary>
    /// Used by taps, and by test runs on plain dialogue steps.
    /// </summary>
    private void moveToNext()
    {
        _mission.CurrentStep++;
        updateScreen();
    }

    private void updateScreen()
    {
        Debug.Log("Mission: " + _mission.Title + "(" + (_mission.CurrentStep+1) + "/" + _mission.MissionSteps.Count + ")");
        MissionStep step = _mission.MissionSteps[_mission.CurrentStep];
        
        setMissionProgress();
        
        // An empty step starts closing, but the method still runs on and fills in the fields from
        // that step.
        if (step.isEmpty)
        {
            onClose();
        }
        
        missionTitle.text = _mission.Title;
        characterName.text = step.character;
        text_textReveal.text = step.text;
        // Item and reward state are reset on every redraw so a previous step's hand-in or reward
        // cannot carry over.
        _hasItem = false;
        _reward = string.Empty;

        // Item step: with the item in inventory, or in test mode, the next button reads give;
        // without it only the details button shows. The item is previewed as a reward in both
        // cases.
        if (step.item_id != string.Empty)
        {
            _itemForDetails = step.item_id;
            _hasItem = Storage.HasInventoryItem(step.item_id, true);
            if (MissionQueueController.TestMode)
            {
                _hasItem = true;
            }
            _item = step.item_id;
            if (_hasItem)
            {
                nextButtonText.text = Translations.translate("mission_screen_button_give");
                Banner.SetActive(true);
                next.gameObject.SetActive(true);
            }
            else
            {
                next.gameObject.SetActive(false);
                Banner.SetActive(false);
            }
            
            TapToContinue.SetActive(false);
            details.gameObject.SetActive(!_hasItem);
            RewardHolderController.Show(RewardParser.makeItemReward(step.item_id));
        }
        else if (step.reward != string.Empty)
        {
            _reward = step.reward;
            
            RewardHolderController.Show(_reward);
            Banner.SetActive(false);
            TapToContinue.SetActive(false);
            next.gameObject.SetActive(true);
            details.gameObject.SetActive(false);
            nextButtonText.text = Translations.translate("mission_screen_button_take");
        }
        else if (_mission.IsDailyQuest || _mission.IsEggQuest)
        {
            if (_mission.CurrentStep == 0)
            {
                nextButtonText.text = Translations.translate("mission_screen_daily_quest");
            }
            else
            {
                nextButtonText.text = Translations.translate("mission_screen_daily_quest_continue");
            }
            RewardHolderController.Hide();
            TapToContinue.SetActive(false);
            next.gameObject.SetActive(true);
            details.gameObject.SetActive(false);
            closeButton.SetActive(true);
        }
        else
        {
            RewardHolderController.Hide();
            TapToContinue.SetActive(true);
            next.gameObject.SetActive(false);
            details.gameObject.SetActive(false);
        }

        MissionCharacter character = MissionCharactersConfig.getCharacter(step.character);
        MissionCharacterController.Show(character, step.effect);
        
        // Test runs click through half a second later: next, close when the details button is
        // offered, or a tap.
        if (SceneController.isTestRun)
        {
            if (next.gameObject.activeSelf)
            {
                DOVirtual.DelayedCall(0.5f, onNext);    
            }
            
            if (details.gameObject.activeSelf)
            {
                DOVirtual.DelayedCall(0.5f, onClose);    
            }
            
            if (TapToContinue.gameObject.activeSelf)
            {
                DOVirtual.DelayedCall(0.5f, moveToNext);    
            }
        }
    }

    private void onNext()
    {
        // Resetting the timer stops the tap that pressed the button from also advancing a
        // tap-to-continue step that the redraw below may reveal.
        _timeSinceLastTouch = 0;
        setMissionProgress();

        // Daily and egg quests leave for the core game scene on every step but the last
        // one; CurrentScene -2 or -3 tells that scene which kind to run.
        if (_mission.IsDailyQuest && !_mission.IsLastStep)
        {
            GlobalUICanvas.Inst.PanelIsClosed("MissionPopup");
            CoreGameData.CurrentScene = -2;
            SceneManager.LoadScene(ReleaseConfig.CoreGameFolder);
        }    
        else if (_mission.IsEggQuest && !_mission.IsLastStep)
        {
            GlobalUICanvas.Inst.PanelIsClosed("MissionPopup");
            CoreGameData.CurrentScene = -3;
            SceneManager.LoadScene(ReleaseConfig.CoreGameFolder);
        }    
        else
        {
            // Item hand-in: the item leaves the inventory and the next step is drawn right away
            // without closing.
            if (_hasItem)
            {
                Storage.RemoveInventoryItem(_item, true);
                _item = string.Empty;
                _mission.CurrentStep++;
                updateScreen();

                Track.Event("mission_step", new Dictionary<string, object>()
                {
                    {"portal", _mission.Land + "-" + _mission.StartPortal},
                    {"title", _mission.Title},
                    {"total_items", _mission.AllItems.Count},
                    {"items_found", _mission.CompletedItems.Count}
                });
            }
            else
            {
                // Disabling the button ignores further clicks while the popup closes; show enables
                // it again.
                next.enabled = false;
                onClose();

                if (_callback != null)
                {
                    _callback();
                }

                // The step is advanced after the reward screen is requested, so the claimed reward
                // step is not shown again when the mission reopens.
                if (_reward != string.Empty)
                {
                    if (_mission.IsDailyQuest)
                    {
                        TreasureChestReward.Type = TreasureChestReward.RewardType.DailyQuest;
                    }
                    SceneController.Inst.showRewardScreen(_reward, RewardScreen.RewardSource.mission);
                    _reward = string.Empty;
                    _mission.CurrentStep++;
                    if (_mission.IsDailyQuest)
                    {
                        Track.Event("daily_quest_completed", new Dictionary<string, object>() {{"land", _mission.Land}});
                    }

                    if (_mission.IsEggQuest)
                    {
                        // Records the scene count at completion; MissionQueueController keeps the
                        // egg quest off the queue until more than two further scenes have started.
                        MissionQueueController.EggMissionComplete();
                        Track.Event("egg_quest_completed", new Dictionary<string, object>() {{"land", _mission.Land}});
                    }
                }
            }
        }
        
        Debug.Log("Store PROGRESS");
    }

    private void setMissionProgress()
    {
        int maxValue = 0;
        int progress = 0;

        // Daily and egg quests count steps: with 4 steps at step 2 the label reads 2/3. Other
        // missions count items, e.g. 1/3 with one of three items handed in.
        if (_mission.IsDailyQuest || _mission.IsEggQuest)
        {
            maxValue = _mission.MissionSteps.Count-1;
            progress = _mission.CurrentStep;
        }
        else
        {
            maxValue = _mission.AllItems.Count;
            progress = _mission.CompletedItems.Count;    
        }
        

        missionProgress.text = progress + "/" + maxValue;

        // The label's parent is hidden when there is nothing to count, such as a mission with no
        // items or a daily quest with a single step.
        missionProgress.transform.parent.gameObject.SetActive(maxValue != 0);
    }

    public void onClose()
    {
        // The map comes back in onCloseTransitionReady while the transition covers the screen; the
        // popup deactivates when the bottom bar's slide-out finishes.
        cameraTransition.TransitionIn(onCloseTransitionReady);
        
        RewardHolderController.Hide();
        SoundController.playSound("click");
        
        top.DOAnchorPosY(_topPosY + 80, 0.5f).SetEase(Ease.InCirc);
        bottom.DOAnchorPosY(_bottomPosY - 230, 0.5f).SetEase(Ease.InCirc).OnComplete(() => {gameObject.SetActive(false);});
    }

    private void onCloseTransitionReady()
    {
        MapController.Inst.Show();
        
        GlobalUICanvas.Inst.PanelIsClosed("MissionPopup");
        text.text = string.Empty;

        if (_background != null)
        {
            Destroy(_background);
            _background = null;    
        }
        
        MissionCharacterController.Hide();

        cameraTransition.TransitionOut();
        
        // Test runs chain on to the next popups a second later.
        if (SceneController.isTestRun)
        {
            DOVirtual.DelayedCall(1, SceneController.Inst.showPopups);
        }
    }
}
