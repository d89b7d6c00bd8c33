/*
 * One button in the mission column. It shows the mission's reward sprite, or a fixed sprite for
 * the daily, dig game and update entries, drops into place from far above with a bounce, and
 * pulses its icon to draw attention. MissionQueueController moves it with MoveTo and removes it
 * with HideAndDestroy.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class MissionQueueItem : MonoBehaviour
{
    public Image image;
    public Mission Mission;
    public Image background;

    public Sprite DailyQuestBackground;

    public Sprite DigGameBackground;

    public Sprite UpdateNow;

    private RewardParser _rewardParser;
    private float _targetY;
    private Vector3 _defaultScale;

    public void Init(Mission a_mission, float a_targetY, float a_delay, bool a_isDailyQuest = false)
    {
        _targetY = a_targetY;
        Mission = a_mission;
        
        // The reward parser is found by object name once and reused on later Init calls.
        if (_rewardParser == null)
            _rewardParser = GameObject.Find("RewardParser").GetComponent<RewardParser>();

        string reward = Mission.Reward;
        if (a_mission.id == Mission.DAILY_MISSION_ID)
        {
            image.sprite = DailyQuestBackground;
            image.transform.localScale = new Vector3(1.2f, 1.2f, 1.2f);

        }
        else if (a_mission.id == Mission.DIG_GAME_MISSION_ID)
        {
            image.sprite = DigGameBackground;
            image.transform.localScale = new Vector3(1.2f, 1.2f, 1.2f);
        }
        else if (a_mission.id == Mission.UPDATE_NOW_ID)
        {
            image.sprite = UpdateNow;
            image.transform.localScale = new Vector3(1.2f, 1.2f, 1.2f);
        }
        else
        {
            image.sprite = _rewardParser.GetSpriteForReward(reward, false);
        }
        
        
        // The button starts 1200 units above its slot and bounces down over one second after the
        // stagger delay.
        GetComponent<RectTransform>().anchoredPosition = new Vector2(0f, a_targetY + 1200);
        GetComponent<RectTransform>().DOAnchorPosY(a_targetY, 1f).SetEase(Ease.OutBounce).SetDelay(a_delay);
        
        // Read after the fixed sprites' 1.2 scale is set, so KillHighlight returns those icons to
        // 1.2.
        _defaultScale = image.GetComponent<RectTransform>().localScale;
        
        updateHighlight();
    }

    public float y
    {
        get { return _targetY; }
    }

    public void Highlight(bool a_forever = false)
    {
        // 20 yoyo loops make ten grow-and-shrink cycles to 1.3; -1 repeats without end.
        int loops = 20;
        if (a_forever)
        {
            loops = -1;
        }

        // Killing first keeps pulses from stacking.
        KillHighlight();
        image.GetComponent<RectTransform>().DOScale(1.3f, 0.4f).SetEase(Ease.InOutCirc).SetLoops(loops, LoopType.Yoyo);
    }

    public void KillHighlight()
    {
        image.GetComponent<RectTransform>().DOKill(false);
        image.GetComponent<RectTransform>().localScale = _defaultScale;
    }

    public void HideAndDestroy(float a_delay)
    {
        // Pending drop or move tweens are stopped so they do not fight the slide-out.
        GetComponent<RectTransform>().DOKill(false);
        GetComponent<RectTransform>().DOAnchorPosX(100, 0.2f).SetEase(Ease.InCirc).SetDelay(a_delay).OnComplete(() =>
        {
            Destroy(gameObject);
        });
    }

    internal bool MoveTo(float a_targetY, float a_delay)
    {
        // Returning false tells the caller no animation started, so it adds no stagger delay.
        if (_targetY == a_targetY)
        {
            return false;
        }
        
        _targetY = a_targetY;
        GetComponent<RectTransform>().DOKill(false);
        GetComponent<RectTransform>().DOAnchorPosY(_targetY, 0.5f).SetEase(Ease.OutBounce).SetDelay(a_delay);

        return true;
    }

    internal void updateHighlight()
    {
        string[] items = Mission.StillNeededItems;
        
        if (!Mission.IsUpdate && !Mission.IsDailyQuest && !Mission.IsEggQuest)
        {
            // Ordinary missions pulse without end when no item is still needed or the player holds
            // the first needed one.
            if (items.Length < 1 || Storage.HasInventoryItem(items[0], true))
            {
                Highlight(true);    
            }
            else
            {
                KillHighlight();
            }
        }
        else
        {
            KillHighlight();
        }
    }
}
