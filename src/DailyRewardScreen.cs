/*
 * Shows a row of daily reward tiles built from a comma-separated translated list, and lets the
 * player collect today's entry once per calendar day. Start reads that list, then calculateReward
 * compares the saved date with today to pick the streak day and decide whether a reward is due. If
 * none is due, the screen destroys itself before building anything. Otherwise createGUI clones the
 * day prefab once per reward, lays the tiles out, and keeps today's reward string and image.
 * onCollect later saves the date and streak and hands that reward to SceneController.
 */
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class DailyRewardScreen : MonoBehaviour
{
    public GameObject DayPrefab;
    public Button CollectButton;
    public GameObject Content;
    /// <summary>
    /// Holds the prefab itself as the first tile, followed by its clones, so index i is day i+1.
    /// </summary>
    private List<GameObject> _days = new List<GameObject>();
    private string _reward;
    private GameObject _rewardImage;
    /// <summary>
    /// Horizontal gap in local units between tiles; setRewardDay also uses it to scroll Content so
    /// the current day sits at its origin.
    /// </summary>
    private float _spaceBetweenItems = 180;

    private string[] _rewards;
    private int _currentDay;
    private bool _hasRewardToday;

    private void Start()
    {
        GlobalUICanvas.Inst.PanelIsOpen("dailyreward");

        // Must run before calculateReward, which caps the streak at the number of rewards in this
        // list.
        _rewards = Translations.translate("daily_rewards").Split(',');
        calculateReward();

        if (!_hasRewardToday)
        {
            Destroy(gameObject);
            return;
        }

        createGUI();

        if (_hasRewardToday)
        {
            CollectButton.onClick.AddListener(onCollect);
        }
    }

    private void createGUI()
    {
        var days = _rewards.Length;

        _days.Add(DayPrefab);

        // Starts at 1 because the prefab already serves as day 1; with three rewards, two clones
        // named Day2 and Day3 are made.
        for (int i = 1; i < days; i++)
        {
            var GO = GameObject.Instantiate(DayPrefab, DayPrefab.transform.parent);
            GO.name = "Day" + (i + 1);
            _days.Add(GO);
        }

        for (int i = 0; i < days; i++)
        {
            GameObject GO = _days[i];

            var pos = GO.transform.localPosition;
            pos.x = _spaceBetweenItems * i;
            GO.transform.localPosition = pos;

            var text = GO.transform.Find("day").GetComponent<TextMeshProUGUI>();
            text.text = Translations.translate("daily_reward_day", new[] { (i + 1).ToString() });

            // The last tile gets a plus because the streak is capped at the list length, so every
            // later day repeats the last reward.
            if (i == days - 1)
            {
                text.text += "+";
            }

            var rewardController = GO.GetComponentInChildren<RewardController>();
            rewardController.Init(_rewards[i], null);
            // Days after the current one have their done mark hidden; earlier days keep whatever
            // state the prefab had.
            if (i + 1 > _currentDay)
            {
                GO.transform.Find("done").gameObject.SetActive(false);
            }

            // Today's tile is left unmarked, and its reward string and image are kept for
            // onCollect.
            if (i + 1 == _currentDay && _hasRewardToday)
            {
                GO.transform.Find("done").gameObject.SetActive(false);
                _reward = _rewards[i];
                _rewardImage = rewardController.GetImageObject();
            }
        }

        setRewardDay(_currentDay);

        var buttonText = CollectButton.gameObject.GetComponentInChildren<TextMeshProUGUI>();
        if (_hasRewardToday)
        {
            buttonText.text = Translations.translate("daily_reward_collect_button");
        }
        else
        {
            buttonText.text = Translations.translate("daily_reward_close_button");
        }
    }

    private void setRewardDay(int a_day)
    {
        var pos = Content.transform.localPosition;
        // Shifts Content left by one gap per day past the first; day 3 with a gap of 180 gives x =
        // -360.
        pos.x = (a_day - 1) * -_spaceBetweenItems;
        Content.transform.localPosition = pos;
    }

    private const string _lastRewardDate = "LastPlayDate";
    private const string _StreakDaysKey = "StreakDays";

    private void calculateReward()
    {
        // A missing date defaults to now, so a first run sees zero elapsed days and, with streak
        // 0, gets day 1 with a reward.
        DateTime last = PlayerPrefsX.GetDate(_lastRewardDate, DateTime.Now);
        int streakDays = PlayerPrefs.GetInt(_StreakDaysKey, 0);
        DateTime now = DateTime.Now;

        last = last.Date;
        now = now.Date;
        if (streakDays > _rewards.Length)
        {
            streakDays = _rewards.Length;
        }

        // Counts whole days between two midnights, so a late-night play followed by an
        // early-morning return counts as one day.
        int daysSinceLast = (now.Subtract(last)).Days;
        if (daysSinceLast == 0)
        {
            // A zero streak on the same day means nothing has been collected yet, so day 1 is
            // offered.
            if (streakDays == 0)
            {
                streakDays = 1;
                _hasRewardToday = true;
            }
            else
            {
                _hasRewardToday = false;
            }
        }
        else if (daysSinceLast == 1)
        {
            _hasRewardToday = true;
            streakDays++;
            if (streakDays > _rewards.Length)
            {
                streakDays = _rewards.Length;
            }
        }
        else if (daysSinceLast > 1)
        {
            _hasRewardToday = true;
            streakDays = 1;
        }
        else
        {
            // A negative count, where the saved date is later than today, also restarts the streak
            // at day 1.
            _hasRewardToday = true;
            streakDays = 1;
        }

        // The date and streak are saved when the player collects, in onCollect.
        _currentDay = streakDays;
    }

    private void onCollect()
    {
        PlayerPrefsX.SetDate(_lastRewardDate, DateTime.Now.Date);
        PlayerPrefs.SetInt(_StreakDaysKey, _currentDay);
        Track.Event("collect_daily_reward", new Dictionary<string, object> { { "day", _currentDay } });
        InfluenceMedia.Inst().PostAdvertisingIDStuff("DAILY_REWARD");

        _rewardImage.transform.SetParent(gameObject.transform.parent);

        SceneController.ProcessReward(_rewardImage, _reward);
        GlobalUICanvas.Inst.PanelIsClosed("dailyreward");
    }
    private void OnDestroy()
    {
        // Runs as well when Start destroyed the screen before adding the listener; removing an
        // absent listener does nothing.
        CollectButton.onClick.RemoveListener(onCollect);
        GlobalUICanvas.Inst.PanelIsClosed("dailyreward");
    }
}
