/*
 * Keeps a vertical column of mission buttons on the map in step with the missions that should be
 * on offer. updateMissions gathers the wanted missions, slides kept buttons to new places, slides
 * stale ones out and drops new ones in, staggering each animation by 0.3 seconds. The column
 * slides aside and locks clicks whenever a GlobalUICanvas panel opens, and returns and rebuilds
 * once no panel is open. A click opens the mission popup or, for the dig game and update entries,
 * loads their own scene.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class MissionQueueController : MonoBehaviour
{
    public static MissionQueueController Inst = null;
    public GameObject QueueRewardItemPrefab;
    
    private List<MissionQueueItem> _itemControllers = new List<MissionQueueItem>();
    /// <summary>
    /// Vertical gap between buttons: positions run 0, 130, 260 and so on.
    /// </summary>
    private float _distanceBetweenItems = 130;
    private float _initX;
    /// <summary>
    /// True while the column is hidden or its animations are still starting; onClick ignores taps
    /// then.
    /// </summary>
    private bool _locked;

    private RectTransform _rectTransform;
    private float _delayBetweenItems = 0.3f;
    public static bool TestMode = false;
    /// <summary>
    /// Scenes-started count when the egg quest was last completed; being static, it outlives scene
    /// loads.
    /// </summary>
    private static int _scenesCompletedOnEndingEggMission = 0;
    internal static bool DiggerTestMode;

    public void Init()
    {
        Inst = this;
        _rectTransform = GetComponent<RectTransform>();
        _initX = _rectTransform.anchoredPosition.x;

        updateMissions();
        // These are static events, removed again in OnDestroy so they stop calling into a
        // destroyed controller.
        GlobalUICanvas.onPanelOpened += GlobalUICanvas_onPanelOpened;
        GlobalUICanvas.onPanelClosed += GlobalUICanvas_onPanelClosed;
    }

    private void GlobalUICanvas_onPanelClosed(string panel_id)
    {
        // The column only comes back once the last open panel has closed.
        if (!GlobalUICanvas.Inst.AnyPanelsOpen)
        {
            Show();   
        }
    }

    private void GlobalUICanvas_onPanelOpened(string panel_id)
    {
        Hide();
    }

    private void Hide()
    {
        _rectTransform.DOAnchorPosX(_initX + 120, 0.3f).SetEase(Ease.InCubic);
        _locked = true;
    }

    private void Show()
    {
        // Rebuilding after the slide-in picks up missions that changed while the column was
        // hidden.
        _rectTransform.DOAnchorPosX(_initX, 0.3f).SetEase(Ease.InCubic).OnComplete(updateMissions);
    }

    public void updateMissions()
    {
        float delay = 0;
        float y = 0;
        
        var missions = Missions.getLandMissions();
        var missionsToRemove = new List<MissionQueueItem>();

        // The daily quest is offered once the highest unlocked scene is 10 or more.
        if (Storage.getHighestUnlockedScene() > 9)
        {
            missions.Add(Missions.DailyMission);
        }

        if (CardsInfo.FreeSlotsAvailable)
        {
            var mission = Missions.EggMission;

            // A completed egg quest restarts from its first step, and a button already queued for
            // it is pointed at this mission object.
            if (mission.IsCompleted)
            {
                mission.CurrentStep = 0;
            }
        
            var queue = getQueueForMissionQueue(mission);
            if (queue != null)
            {
                queue.Mission = mission;
            }

            // More than two scenes must have started since the last egg completion: completed at
            // 40, it returns at 43.
            int scenesSinceStart = Storage.ScenesStarted - _scenesCompletedOnEndingEggMission;

            bool showMission = scenesSinceStart > 2;

            // The egg quest is held back in the first land until a card is collected, and forced
            // on when a land's gems and stars are done but its creatures are not; locked creature
            // cards keep it off in any case.
            if (Storage.CurrentLand == 0 && CardsInfo.CardsCollected == 0)
            {
                showMission = false;
            }

            int land = Storage.CurrentLand;
            if (TravelRequirements.Inst.areGemsComplete(false, land)
                && TravelRequirements.Inst.areStarsComplete(false, land)
                && !TravelRequirements.Inst.areCreaturesComplete(false, land))
            {
                showMission = true;
            }

            if (!CardsInfo.IsCreatureCardsLocked && showMission)
            {
                missions.Add(mission);    
            }
        }

        if (UpdateServer.IsUpdateAvailable)
        {
            missions.Add(Missions.UpdateMission);
        }
        
        // The dig game returns ten scenes after the last dig, outside test runs: a last dig at 25
        // shows it from 35. DiggerTestMode shows it regardless.
        int lastDigScene = PlayerPrefs.GetInt("LastDig", 0);
        int currentScene = Storage.ScenesStarted;
        if ((!SceneController.isTestRun && currentScene >= lastDigScene + 10) || DiggerTestMode)
        {
            missions.Add(Missions.DigGameMission);
        }

        if (TestMode)
        {
            missionsToRemove.Clear();
        }

        // Kept buttons move to close gaps; the stagger delay only grows when a button really moves
        // or leaves, so buttons that stay put add no wait.
        foreach (var itemController in _itemControllers)
        {
            itemController.updateHighlight();
            if (isOnMissionList(itemController.Mission, missions) && itemController.Mission.ShouldShowOnMap)
            {
                if (itemController.MoveTo(y, delay))
                {
                    delay += _delayBetweenItems;
                }
                y += _distanceBetweenItems;
            }
            else
            {
                Debug.Log("destroy mission");
                itemController.HideAndDestroy(delay);
                missionsToRemove.Add(itemController);
                delay += _delayBetweenItems;
            }
        }

        // Removal waits until after the loop because a List cannot change while foreach walks it.
        foreach (var itemController in missionsToRemove)
        {
            _itemControllers.Remove(itemController);
        }
        
        // New missions are appended below the kept ones, each dropping in one stagger step after
        // the last.
        foreach (var mission in missions)
        {
            if (mission.ShouldShowOnMap && !isOnMissionQueue(mission))
            {
                GameObject go = Instantiate(QueueRewardItemPrefab, transform);
                MissionQueueItem itemController = go.GetComponent<MissionQueueItem>();

                itemController.Init(mission, y, delay, mission.IsDailyQuest);

                go.GetComponent<Button>().onClick.AddListener(() => {onClick(itemController); });
                
                _itemControllers.Add(itemController);

                y += _distanceBetweenItems;
                delay += _delayBetweenItems;
            }
        }

        // Clicks unlock once the last staggered animation has started, e.g. 0.6 seconds after two
        // new buttons.
        DOVirtual.DelayedCall(delay, () => {_locked = false;});
    }

    /// <summary>
    /// The queued mission whose reward is the card egg item, or null if none is queued.
    /// </summary>
    public Mission EggHunt
    {
        get
        {
            foreach (var controller in _itemControllers)
            {
                if (controller.Mission.Reward == "item:card_egg")
                {
                    return controller.Mission;
                }
            }
            return null;
        }
    }

    private bool isOnMissionList(Mission a_mission, List<Mission> a_missions)
    {
        foreach (var mission in a_missions)
        {
            if (a_mission.id == mission.id)
            {
                return true;
            }
        }

        return false;
    }

    private bool isOnMissionQueue(Mission a_mission)
    {
        foreach (var controller in _itemControllers)
        {
            if (a_mission.id == controller.Mission.id)
            {
                return true;
            }
        }

        return false;
    }
    
    private MissionQueueItem getQueueForMissionQueue(Mission a_mission)
    {
        foreach (var controller in _itemControllers)
        {
            if (a_mission.id == controller.Mission.id)
            {
                return controller;
            }
        }

        return null;
    }

    private void removeFromMissionQueue(Mission a_mission)
    {
        // Walking backwards keeps RemoveAt from shifting entries not yet visited, so every match
        // is removed.
        for (int i = _itemControllers.Count-1; i >= 0; i--)
        {
            if (a_mission.id == _itemControllers[i].Mission.id)
            {
                _itemControllers.RemoveAt(i);
            }
        }
    }

    private void onClick(MissionQueueItem a_controller)
    {
        if (_locked)
        {
            return;
        }
        
        if (a_controller.Mission.id == Mission.DIG_GAME_MISSION_ID)
        {
            SceneManager.LoadScene("minigame_digger");
        }
        else if (a_controller.Mission.id == Mission.UPDATE_NOW_ID)
        {
            // The flag tells the update scene it was opened from this button.
            UpdateHandler.fromMissionButton = true;
            SceneManager.LoadScene("update");
        }
        else
        {
            MissionPopup.Inst.show(a_controller.Mission);    
        }
    }

    internal void Highlight(Mission a_mission)
    {
        foreach (var controller in _itemControllers)
        {
            // Matches by reference rather than id, and pulses for 20 loops rather than without
            // end.
            if (controller.Mission == a_mission)
            {
                controller.Highlight(false);
            }
        }
    }

    private void OnDestroy()
    {
        GlobalUICanvas.onPanelOpened -= GlobalUICanvas_onPanelOpened;
        GlobalUICanvas.onPanelClosed -= GlobalUICanvas_onPanelClosed;
    }

    internal static void EggMissionComplete()
    {
        _scenesCompletedOnEndingEggMission = Storage.ScenesStarted;
    }
}
