using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

/// <summary>
/// The treasure chest popup. SceneController.ProcessReward activates it for "item:treasure_chest";
/// the chest shakes, opens (on its own or when tapped), hands its rewards to the multi-reward
/// screen and closes. What it holds depends on where it was won (Type).
/// </summary>
public class TreasureChestReward : MonoBehaviour
{
    public enum RewardType
    {
        DiggingGame,
        DailyQuest
    }

    public static RewardType Type = RewardType.DiggingGame;

    public GameObject Chest;

    private bool _opened;

    private void OnEnable()
    {
        _opened = false;
        GlobalUICanvas.Inst.PanelIsOpen("treasureChest");
        Chest.transform.localScale = Vector3.one;
        Chest.transform.DOScale(1.15f, 0.2f).SetLoops(6, LoopType.Yoyo).OnComplete(OpenChest);
    }

    /// <summary>
    /// Also the chest's button: a tap opens it before the shake ends.
    /// </summary>
    public void OpenChest()
    {
        if (_opened)
            return;
        _opened = true;

        Chest.transform.DOKill();
        SoundController.playSound("clank", 1, -1f, 0f, 0f, 1f);

        List<string> rewards = GetRewards(Type);
        Track.Event("treasure_chest_opened", new Dictionary<string, object>
        {
            {"type", Type.ToString()},
            {"rewards", string.Join(",", rewards)}
        });

        GetComponent<PopupEffect>().disable();
        SceneController.Inst.showMultiRewardScreen(rewards, RewardScreen.RewardSource.chest);
    }

    /// <summary>
    /// Coins that grow with the land, portal filler rewards (rings, energy spell) and, once creature
    /// cards are unlocked, an element. The daily quest's chest holds twice the coins and one filler
    /// more than the digging game's.
    /// </summary>
    internal static List<string> GetRewards(RewardType a_type)
    {
        bool daily = a_type == RewardType.DailyQuest;
        List<string> rewards = new List<string>();

        rewards.Add(RewardParser.makeCoinReward((daily ? 100 : 50) * (Storage.CurrentLand + 1)));
        for (int i = 0; i < (daily ? 2 : 1); i++)
            rewards.Add(RewardParser.generateRandomPortalFillerReward());
        if (!CardsInfo.IsCreatureCardsLocked)
            rewards.Add(RewardParser.generateRandomElementReward());

        return rewards;
    }

    private void OnDisable()
    {
        GlobalUICanvas.Inst.PanelIsClosed("treasureChest");
    }
}
