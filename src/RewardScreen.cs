/*
 * Shows one reward in a popup, either alone or as the result of a slot-style strip that spins
 * through the other candidate rewards and stops on the real one. Init sets the buttons and the
 * side screens, then after a delay delayedInit fills the texts and, when candidates are given,
 * builds the strip and starts the spin tween. The spin ends by tween completion or by a tap, and
 * stopSlots then decides whether a rewarded-ad "roll again" button is offered before Close
 * appears. Closing grants the reward, and OnDisable pops the next queued reward from _multiReward,
 * so a list passed to InitMultiReward is shown one screen after another.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using TMPro;

using UnityEngine.UI;
using DG.Tweening;
using DG.Tweening.Core;

public class RewardScreen : MonoBehaviour
{
    /// <summary>
    /// Chooses the caption and description keys in delayedInit; queue and minigame have no case
    /// there, so their title and description stay empty.
    /// </summary>
    public enum RewardSource
    {
        game,
        queue,
        minigame,
        collection,
        mission,
        chest,
        shop,
        gift
    }

    /// <summary>
    /// Indexes 0 and 1 are used as markers for how many queued rewards follow the current one.
    /// </summary>
    public GameObject[] ExtraScreens;
    public Button CloseButton;
    public Button BonusButton;

    public RewardController rewardController;
    public TextMeshProUGUI caption;
    public TextMeshProUGUI description;

    /// <summary>
    /// Candidate rewards shown on the spinning strip; null means no strip and Close is shown at
    /// once.
    /// </summary>
    List<string> _remainingRewards;

    string _reward;
    RewardScreen.RewardSource _source;

    /// <summary>
    /// The strip: index 0 is always rewardController, holding the actual reward, and the rest are
    /// clones holding the candidates.
    /// </summary>
    List<RewardController> _RewardSlots;

    float _slotOffset;
    /// <summary>
    /// Every write relays out the strip, which is how the tween in startSlots animates it.
    /// </summary>
    public float SlotOffset { get { return _slotOffset; } set {
            _slotOffset = value;
            UpdateSlotScroll();
        } }

    bool _useSlots;
    float _rewardBaseScale;

    TweenerCore<float, float, DG.Tweening.Plugins.Options.FloatOptions> _slotTween;

    /// <summary>
    /// Rewards still waiting for their own screen, consumed from the front by TryNextReward.
    /// </summary>
    List<string> _multiReward = new List<string>();
    bool _usedBonus;

    public void InitMultiReward(List<string> a_rewards, RewardScreen.RewardSource a_source)
    {
        // The list is kept by reference and emptied in place as each reward is shown.
        _multiReward = a_rewards;
        _source = a_source;
        TryNextReward();
    }

    /// <summary>
    /// Pops the first queued reward and shows it with no delay and no strip; an empty queue does
    /// nothing, which ends the chain started from OnDisable.
    /// </summary>
    private void TryNextReward()
    {
        if(_multiReward.Count > 0)
        {
            string reward = _multiReward[0];
            _multiReward.RemoveAt(0);
            Init(reward, _source, 0.0f);
        }
    }

    public void Init(string a_reward, RewardScreen.RewardSource a_source, float a_delay, List<string> a_remainingRewards = null)
    {
        _source = a_source;

        _reward = a_reward;

        _remainingRewards = a_remainingRewards;
        _usedBonus = false;

        CloseButton.enabled = true;
        BonusButton.enabled = true;

        // With a strip both buttons stay hidden until stopSlots reveals them when the spin ends.
        if (a_remainingRewards == null)
        {
            CloseButton.gameObject.SetActive(true);
            BonusButton.gameObject.SetActive(false);
        }
        else
        {
            CloseButton.gameObject.SetActive(false);
            BonusButton.gameObject.SetActive(false);
        }
            

        GlobalUICanvas.Inst.PanelIsOpen("rewardScreen");

        DOVirtual.DelayedCall(a_delay, delayedInit);


        ExtraScreens[0].transform.localScale = PopupEffect.StartScale;
        ExtraScreens[1].transform.localScale = PopupEffect.StartScale;

        // The count is taken after the current reward was removed, so 2 pending rewards show both
        // extra screens and 1 shows only the first.
        if (_multiReward.Count >= 2)
        {
            ExtraScreens[0].SetActive(true);
            ExtraScreens[1].SetActive(true);
        } 
        else if(_multiReward.Count == 1)
        {
            ExtraScreens[0].SetActive(true);
            ExtraScreens[1].SetActive(false);
        }
        else 
        {
            ExtraScreens[0].SetActive(false);
            ExtraScreens[1].SetActive(false);
        }


    }
    void delayedInit()
    {
        string title = string.Empty;
        string desc = string.Empty;

        gameObject.SetActive(true);

        switch (_source)
        {
            case RewardScreen.RewardSource.game:
                // After a bonus roll the captions already on screen are kept instead of being
                // reset to the level-complete texts.
                if(!_usedBonus)
                {
                    title = Translations.translate("reward_screen_level_complete_caption", null, false);
                    desc = Translations.translate("reward_screen_level_complete_description" + ReleaseConfig.ReleaseSuffix, null, false);
                }
                else
                {
                    title = caption.text;
                    desc = description.text;
                }
                    
                break;
            case RewardScreen.RewardSource.collection:
                title = Translations.translate("reward_screen_collection_complete_caption", null, false);
                desc = Translations.translate("reward_screen_collection_complete_description", null, false);
                break;
            case RewardScreen.RewardSource.mission:
                title = Translations.translate("reward_screen_mission_complete_caption", null, false);
                desc = Translations.translate("reward_screen_mission_complete_description", null, false);
                break;
            case RewardScreen.RewardSource.chest:
                title = Translations.translate("reward_screen_chest_caption", null, false);
                desc = Translations.translate("reward_screen_chest_description", null, false);
                break;
            case RewardScreen.RewardSource.shop:
                title = Translations.translate("reward_screen_shop_caption", null, false);
                desc = Translations.translate("reward_screen_shop_description", null, false);
                break;
             case RewardScreen.RewardSource.gift:
                title = Translations.translate("reward_screen_gift_caption", null, false);
                desc = Translations.translate("reward_screen_gift_description", null, false);
                break;
        }
            

        caption.text = title;
        description.text = desc;
        rewardController.Init(_reward);

        // Removes every sibling after the first child, clearing clones left from an earlier spin
        // before new ones are made.
        for (int i = rewardController.transform.parent.childCount - 1; i >= 1; i--)
        {
            GameObject child = rewardController.transform.parent.GetChild(i).gameObject;
            Destroy(child);
        }

        
        if (_remainingRewards != null)
        {
            // The real reward is taken out of the candidates so it appears only once, as slot 0.
            _remainingRewards.Remove(_reward);
            _RewardSlots = new List<RewardController>();
            _useSlots = true;

            Debug.Log("reward: " + _reward);

            RectTransform rt = rewardController.GetComponent<RectTransform>();
            rewardController.AnchoredPosition = rt.anchoredPosition;
            _RewardSlots.Add(rewardController);
            rewardController.hideLabel();

            _rewardBaseScale = rewardController.transform.localScale.x;

            // Twenty times, picks an index from 0 to Count-2 and moves that element to the end,
            // shuffling the order the clones appear in.
            for (int i = 0; i < 20; ++i)
            {
                int idx = UnityEngine.Random.Range(0, _remainingRewards.Count - 1);
                string reward = _remainingRewards[idx];
                _remainingRewards.RemoveAt(idx);
                _remainingRewards.Add(reward);
            }

            foreach (string reward in _remainingRewards)
            {
                GameObject newObject = GameObject.Instantiate(rewardController.gameObject, rewardController.transform.parent);
                RewardController rc = newObject.GetComponent<RewardController>();
                rc.Init(reward);
                rc.hideLabel();
                rc.AnchoredPosition = rt.anchoredPosition;
                _RewardSlots.Add(rc);
            }

            // A large start offset makes the strip run many full turns before the tween brings it
            // back to 0.
            SlotOffset = 10000.0f;
            startSlots();
        }
    }

    void Update()
    {
        bool clicked = Input.GetMouseButtonUp(0);
        // A mouse release or the start of a first touch both count as a tap that skips the spin.
        bool touched = Input.touchCount > 0 ? Input.GetTouch(0).phase == TouchPhase.Began : false;
        
        if (clicked || touched)
        {
            if (_slotTween != null)
            {
                // Kill(true) completes the tween at its end value; the _useSlots check in
                // stopSlots keeps the slot reset from running more than once.
                _slotTween.Kill(true);
                stopSlots();
            }
        }
    }

    /// <summary>
    /// Horizontal spacing between neighbouring slots on the strip.
    /// </summary>
    const float _SLOT_OFFSET = 250;

    void startSlots()
    {
        // Runs the offset down to 0 over a random 3 to 4 seconds, slowing at the end, with
        // stopSlots on completion.
        _slotTween = DOTween.To(() => SlotOffset, x => SlotOffset = x, 0.0f, UnityEngine.Random.Range(3.0f, 4.0f)).SetEase(Ease.OutCubic).OnComplete(stopSlots);
    }

    void UpdateSlotScroll()
    {
        int slots = _RewardSlots.Count;
        float width = _SLOT_OFFSET;

        // Each slot is wrapped into the range up to half the strip width; with 4 slots the strip
        // is 1000 wide and half is 500.
        float half_width = (float)slots * 0.5f * width;

        Vector3 scaleVector = new Vector3();

        for(int i = 0; i < slots; i++)
        {
            _RewardSlots[i].AnchoredPositionX = _slotOffset + (float)i * width;

            while (_RewardSlots[i].AnchoredPositionX > half_width)
            {
                // Example with offset 10000 and 4 slots: slot 0 gives 10000 minus ten turns of
                // 1000, which is 0, and slot 3 gives 10750, which ends at -250.
                _RewardSlots[i].AnchoredPositionX -= (float)slots * width;
            }

            // Slots shrink with distance from the centre; with base scale 1, a slot at x 250 gets
            // scale 1 - 250/400 = 0.375.
            scaleVector.x = scaleVector.y = _rewardBaseScale - Mathf.Abs(_RewardSlots[i].AnchoredPositionX) / 400.0f;
            _RewardSlots[i].transform.localScale = scaleVector;
        }
    }

    void stopSlots()
    {
        if (_useSlots)
        {
            _slotTween = null;
            // Offset 0 puts slot 0, the real reward, at the centre at full scale.
            SlotOffset = 0.0f;
            _RewardSlots[0].showLabel();

            int count = _RewardSlots.Count;
            for (int i = 1; i < count; ++i)
                _RewardSlots[i].fadeAway();
        }

        _useSlots = false;

        bool can_show_adbutton = true;

        if(RewardParser.isCollectionItem(_reward))
        {
            string itemid = RewardParser.getIdForReward(_reward);
            // The bonus is not offered when the item has a collection reward, meaning a non-empty
            // result.
            string item = ItemsAndCollections.CollectionRewardFor(itemid, out _, out _);

            if(item != string.Empty)
                can_show_adbutton = false;
        }

        if (RewardParser.isRuneOrGem(_reward))
            can_show_adbutton = false;

        if (_usedBonus)
            can_show_adbutton = false;

        if (!FGLEnhance.IsRewardedAdReady("NEUTRAL"))
            can_show_adbutton = false;

        float delay = 0.0f;

        if (can_show_adbutton)
        {
            BonusButton.gameObject.SetActive(true);
            // With the bonus button shown, Close appears one second later; otherwise at once.
            delay = 1.0f;
        }

        // Any pending Close reveal is dropped first so only one delayed call is active.
        killCloseButtonTween();
            
        _closeButtonTween = DOVirtual.DelayedCall(delay, () => 
        {
            CloseButton.gameObject.SetActive(true);
        });
    }

    Tween _closeButtonTween;

    void killCloseButtonTween()
    {
        if(_closeButtonTween != null)
        {
            _closeButtonTween.Kill();
            _closeButtonTween = null;
        }
    }
  
    public void onClose()
    {
        // Disabling both buttons at once keeps a second tap from granting the reward twice.
        CloseButton.enabled = false;
        BonusButton.enabled = false;

        processReward();

        GetComponent<PopupEffect>().disable();
        MapPanAndZoom.locked = false;

        if(CoreGameData.CurrentScene != -1)
            if (CoreGameData.CurrentScene >= 0)
                MapController.Inst.GetPortal(CoreGameData.CurrentScene).GetComponent<Portal>().IsEmpty = Storage.IsPortalEmpty(CoreGameData.CurrentScene);

        DOVirtual.DelayedCall(1.0f, SceneController.Inst.RewardScreenClosed);
    }

    public void onRollAgain()
    {
        // Stops the pending Close reveal so Close does not appear while the ad is showing.
        _closeButtonTween.Kill();

        BonusButton.enabled = false;
        CloseButton.enabled = false;
        _usedBonus = true;
        CloseButton.gameObject.SetActive(false);
        BonusButton.gameObject.SetActive(false);

        // Both failure callbacks close the screen, granting the current reward through onClose.
        AdHandler.ShowRewardedAd("reward_screen", "NEUTRAL", OnRewardGranted, OnRewardFail, OnRewardFail, new KeyValuePair<string,string>());
    }

    void OnRewardFail()
    {
        onClose();
    }

    void OnRewardGranted()
    {
        // The reward already won is granted before a new one is drawn for the bonus roll.
        processReward();

        DOVirtual.DelayedCall(2.0f, delayedRollAgain);
        CloseButton.enabled = true;
    }

    void delayedRollAgain()
    {
        // A new reward and candidate list are drawn for the current scene, and delayedInit then
        // spins the strip again; since _usedBonus stays set, no second bonus is offered.
        _reward = RewardParser.obtainPortalReward(CoreGameData.CurrentScene);
        _remainingRewards = Storage.getPortalRewards(CoreGameData.CurrentScene, -1, true);


        rewardController.Init(_reward);

        int count = _RewardSlots.Count;
        for (int i = 1; i < count; ++i)
            _RewardSlots[i].fadeIn();

        delayedInit();
    }
    
    void processReward()
    {
            // The image is cloned and moved to this screen's parent at the same world position, so
            // it stays visible for the reward animation after the popup closes.
            GameObject rewardClone = GameObject.Instantiate(rewardController.GetImageObject(), rewardController.GetImageObject().transform);

        rewardClone.transform.position = rewardController.GetImageObject().transform.position;
        rewardClone.transform.SetParent(transform.parent);
        rewardController.GetImageObject().SetActive(false);
        SceneController.ProcessReward(rewardClone, _reward);
        Storage.removeRewardFromPortal(_reward, CoreGameData.CurrentScene);
    }

    /// <summary>
    /// Closing the popup triggers the next queued reward, if any.
    /// </summary>
    void OnDisable()
    {
        GlobalUICanvas.Inst.PanelIsClosed("rewardScreen");
        TryNextReward();
    }

    void hg(float x)
    {
        SlotOffset = x;
    }
}
