/*
 * Rebuilds the list of items the current land should hold: each collection item, 19 runes, the
 * land's gem and each mission item tagged "_mission". It crosses off items accounted for by
 * unlocked scenes, the inventory, pending mission and collection rewards, and portal rewards, then
 * places whatever remains into random portals. buildNeededList must run before removeLocatedItems,
 * because it recreates the shared static _neededItems list that the removal steps edit.
 */
using System.Collections.Generic;
using UnityEngine;

class GameIntegrity
{
    private static List<string> _neededItems;

    public static void CheckAndFixItemIntegrity()
    {
        buildNeededList();

        removeLocatedItems();

        if (_neededItems.Count > 0)
        {
            Storage.Log("<color=red>Lost items: " + string.Join(" ", _neededItems.ToArray()) + "</color>");
            Track.Event("integrity_check", new Dictionary<string, object>
            {
                { "land", Storage.CurrentLand },
                { "missing objects", string.Join(" ", _neededItems.ToArray()) },
                { "total_missing_items" , _neededItems.Count}
            });
            
            foreach (var item in _neededItems)
            {
                // The suffix only marks mission entries for bookkeeping, so it is stripped before
                // the item is placed.
                var beenGivenAsMission = item.EndsWith("_mission");
                var foundItem = item;
                if (beenGivenAsMission)
                {
                    foundItem = foundItem.Replace("_mission", string.Empty);
                }
                Storage.addLostItemToRandomPortal(foundItem);
            }
            // Persists the portal changes made above.
            PlayerPrefs.Save();
        }
        else
        {
            Storage.Log("<color=green>Lost items: none</color>");
        }
    }

    private static void buildNeededList()
    {
        _neededItems = new List<string>();
        var collections = ItemsAndCollections.collections;
        foreach (var collection in collections)
        {
            foreach (var item in collection.items)
            {
                _neededItems.Add(item.id);
            }
        }

        // Adds one rune entry per scene of the land.
        for (var i = 0; i < 19; i++)
        {
            _neededItems.Add("rune_stone");
        }

        _neededItems.Add("gem_" + Storage.CurrentLand);

        var missions = Missions.getLandMissions();
        foreach (var mission in missions)
        {
            var items = mission.AllItems;
            foreach (var item in items)
            {
                _neededItems.Add(item + "_mission");
            }
        }
    }

    private static void removeLocatedItems()
    {
        // Each unlocked scene counts as one rune already earned; with highest scene 5, five rune
        // entries are removed and 14 remain.
        var highestUnlockedScene = Storage.getHighestUnlockedScene();
        for (var i = 0; i < highestUnlockedScene; i++)
        {
            if (!_neededItems.Remove("rune_stone"))
            {
                Storage.Log("too many runes in this land");
            }
        }
        if (Storage.CurrentLand <= Storage.UnlockedLands)
            if (!_neededItems.Remove("gem_" + Storage.CurrentLand))
            {
                Storage.Log("too many gems in this land");
            }
        
        // Walks backwards so removing entries does not shift indices that have not been visited
        // yet. Each owned copy accounts for one entry, so duplicates beyond it stay needed.
        var owned = new Dictionary<string, int>();
        for (var count = _neededItems.Count - 1; count >= 0; count--)
        {
            var id = _neededItems[count];
            if (!owned.ContainsKey(id))
                owned[id] = Storage.CountInventoryItem(id);
            if (owned[id]-- > 0)
                _neededItems.RemoveAt(count);
        }

        
        // An item held as a mission item settles its "_mission" entry.
        for (var count = _neededItems.Count -1; count >= 0; count--)
        {
            if (Storage.HasInventoryItem(_neededItems[count], true))
                _neededItems.Remove(_neededItems[count] + "_mission");
        }

        var missions = Missions.getLandMissions();
        foreach (var mission in missions)
        {
            var items = mission.CompletedItems;
            foreach (var item in items)
            {
                _neededItems.Remove(item + "_mission");
            }

            // Rewards of unfinished missions and collections are still to be granted, so they are
            // not treated as lost.
            if (!mission.IsCompleted)
            {
                removeRewardFromNeededItems(mission.Reward);
                removeRewardFromNeededItems(mission.Reward + "_mission");
            }
        }

        var collections = ItemsAndCollections.collections;
        foreach (var collection in collections)
        {
            if (!collection.isComplete)
            {
                removeRewardFromNeededItems(collection.reward);
                removeRewardFromNeededItems(collection.reward + "_mission");
            }
        }

        // Anything already placed as a portal reward is reachable, so it is crossed off.
        for (var i = 0; i <= 19; i++)
        {
            var rewards = Storage.getPortalRewards(i);

            foreach (var reward in rewards)
            {
                removeRewardFromNeededItems(reward);
                removeRewardFromNeededItems(reward + "_mission");
            }
        }
    }

    /// <summary>
    /// Only "item:" rewards count: "item:gem_2" removes one "gem_2", and a suffixed reward such as
    /// "item:x_mission" removes one "x_mission". List.Remove drops only the first match.
    /// </summary>
    private static void removeRewardFromNeededItems(string a_reward)
    {
        if (a_reward.Length > 5 && a_reward.Substring(0, 5) == "item:")
        {
            var realName = a_reward.Substring(5);
            _neededItems.Remove(realName);
        }
    }
}
