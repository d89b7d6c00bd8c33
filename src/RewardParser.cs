/*
 * Encodes rewards as "type:value" strings, such as "item:rune_stone" or "coins:50", and decodes
 * them for labels, sprites, ids and type checks, looking items up in ItemsAndCollections.
 * obtainPortalReward draws from the portal's stored reward list. Two things steer the draw: a rune
 * rule based on the portal's play count, and a counter of consecutive non-item draws that, like a
 * luck potion, can force an item. Filler and element rewards come from fixed lists drawn
 * uniformly.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class RewardParser : MonoBehaviour
{
	public const string TYPE_ITEM = "item";
	public const string TYPE_COINS = "coins";
	public const string TYPE_ENERGY = "energy";
	public const char SEPARATOR_CHAR = ':';
	private static List<string> _filler_rewards = null;
	/// <summary>
	/// Counts consecutive portal draws that were not items while the current land is 0 or 1; the
	/// count is shared by all portals.
	/// </summary>
	private static int _fillerRewardCounter;

	public Sprite GetSpriteForReward(string a_reward, bool a_isMini = false)
	{
		string type, value;
		CollectionItem item;

		processRewardString(a_reward, out type, out value, out item);
		string spriteName = string.Empty;

		switch (type)
		{
			case TYPE_COINS:
				spriteName = "gold";
				break;
			case TYPE_ITEM:
				spriteName = value;
				break;
			default:
				break;
		}
		// Gem sprites wrap into eleven variants; for example, gem_25 becomes 25 - 11 - 11 = 3,
		// giving "gem_3".
		if(value.StartsWith("gem_") == true)
        {
			int gemIndex = getGemIndex(spriteName);
			while(gemIndex > 10) {
				gemIndex -= 11;
            }
			spriteName = MakeGemItem(gemIndex);
        }

		return ItemsInAtlas.Inst.getItemSprite(spriteName, a_isMini);
	}
	private int getGemIndex(string a_gem)
    {
		string[] parts = a_gem.Split('_');
		return Int32.Parse(parts[1]);
    }
	public string GetLabelForReward(string a_reward)
	{
		string type, value;
		CollectionItem item;

		processRewardString(a_reward, out type, out value, out item);

		switch (type)
		{
			case TYPE_COINS:
				return value + " Coins";
			case TYPE_ITEM:
				if(item == null)
                {
					Debug.Log(a_reward + " " + value);
                }
				return item.name;
			default:
				break;
		}
		return null;
	}

	public static string RuneReward
	{
		get
		{
			return makeItemReward("rune_stone");
		}
	}

	public static string GetRewardType(string a_reward)
	{
		string type, value;
		CollectionItem item;

		processRewardString(a_reward, out type, out value, out item);
		return type;
	}
	public static string getIdForReward(string a_reward)
	{
		string type, value;
		CollectionItem item;

		processRewardString(a_reward, out type, out value, out item);
		if(item != null)
		{
			return item.id;
		}
		return string.Empty;
	}

	public static void processRewardString(string a_reward, out string type, out string value, out CollectionItem item)
	{
		// Only the first two colon-separated parts are used. A string with no colon gets an empty
		// value, and only the item type triggers an item lookup.
		string[] reward = a_reward.Split(SEPARATOR_CHAR);
		type = reward[0];
		value = string.Empty;
		if (reward.Length > 1)
			value = reward[1];

		if (type == TYPE_ITEM)
		{
			item = ItemsAndCollections.getItem(value);
		}
		else
		{
			item = null;
		}
	}
	public static bool isCollectionItem(string a_reward)
	{
		CollectionItem item;
		string value, type;
		processRewardString(a_reward, out type, out value, out item);
		if (item == null)
			return false;
		if (item.type == ItemType.collectable)
			return true;
		return false;
	}
	public static bool isRuneOrGem(string a_reward)
    {
		if (a_reward == "item:rune_stone")
			return true;
		// "item:gem_" is nine characters long, so a gem needs at least one character after the
		// prefix.
		if(a_reward.Length > 9 && a_reward.Substring(0,9) == "item:gem_")
        {
			return true;
        }
		return false;
    }
	public static string MakeGemItem(int a_index)
    {
		return "gem_" + a_index;
    }

	public static string generateRandomPortalFillerReward()
	{
		// The draw is uniform over the list; ring_fire appears twice, so it comes up with a chance
		// of 2 in 6.
		return filler_rewards[UnityEngine.Random.Range(0, filler_rewards.Count)];
	}

	public static string generateRandomElementReward()
	{
		List<string> rewards = new List<string>();
		rewards.Add(RewardParser.makeItemReward("element_air"));
		rewards.Add(RewardParser.makeItemReward("element_earth"));
		rewards.Add(RewardParser.makeItemReward("element_fire"));
		rewards.Add(RewardParser.makeItemReward("element_void"));
		rewards.Add(RewardParser.makeItemReward("element_water"));
		return rewards[UnityEngine.Random.Range(0, rewards.Count)];
	}

	/// <summary>
	/// The list is built once on first access and cached in the static field.
	/// </summary>
	public static List<string> filler_rewards
	{
		get
		{
			if (_filler_rewards != null)
				return _filler_rewards;

			_filler_rewards = new List<string>();
			_filler_rewards.Add(RewardParser.makeItemReward("ring_fire"));
			_filler_rewards.Add(RewardParser.makeItemReward("ring_fire"));
			_filler_rewards.Add(RewardParser.makeItemReward("ring_water"));
			_filler_rewards.Add(RewardParser.makeItemReward("ring_wind"));
			_filler_rewards.Add(RewardParser.makeItemReward("ring_earth"));
			_filler_rewards.Add(RewardParser.makeItemReward("energy_50"));
			return _filler_rewards;
		}
	}
	public static string makeItemReward(string a_id)
	{
		if (a_id == string.Empty)
		{
			throw new Exception("Can't make a reward from an empty string!");
		}
		return TYPE_ITEM + SEPARATOR_CHAR + a_id;
	}

	public static string makeCoinReward(int a_coins)
	{
		return TYPE_COINS + SEPARATOR_CHAR + a_coins;
	}
	public static string makeEnergyReward(float a_energy)
	{
		return TYPE_ENERGY + SEPARATOR_CHAR + a_energy;
	}


	public static string obtainPortalReward(int a_id)
	{
		string reward;
		// Seeds Unity's shared random generator from the millisecond of the current time, a value
		// from 0 to 999.
		UnityEngine.Random.InitState(System.DateTime.Now.Millisecond);

		List<string> rewards = Storage.getPortalRewards(a_id);
		int runeMode = forceRuneOnPortal(a_id);
		bool runeExists = rewards.Contains(RuneReward);

		bool mustBeCollectionItem = false;
		// A luck potion, or more than five non-item draws in a row, forces an item, but only if
		// the list holds at least one item to draw.
		if (Storage.hasPotionOfType(PotionType.luck) || _fillerRewardCounter > 5)
		{
			foreach (string rew in rewards)
			{
				if (GetRewardType(rew) == TYPE_ITEM)
				{
					mustBeCollectionItem = true;
				}
			}
		}
		// In rune mode 1 the rune is returned directly when listed, and the filler counter is left
		// untouched.
		if (runeMode == 1 && runeExists == true)
		{
			reward = RuneReward;
		}
		else
		{
			bool isAcceptableReward;
			do
			{
				string rewardType;
				int index = UnityEngine.Random.Range(0, rewards.Count);
				reward = rewards[index];
				//make sure it's not a forced rune if it's not time for runes:
				while (runeMode == -1 && reward == RuneReward)
				{
					index = UnityEngine.Random.Range(0, rewards.Count);
					reward = rewards[index];
				}
				rewardType = GetRewardType(reward);
				// The rune is itself an item reward, so "acceptable" here means any item.
				isAcceptableReward = rewardType == TYPE_ITEM || reward == RuneReward;

			} while (mustBeCollectionItem == true && isAcceptableReward == false);

			//collect collection items correctly:
			if (isAcceptableReward == false && Storage.CurrentLand <= 1)
			{
				_fillerRewardCounter++;
			}
			else
			{
				_fillerRewardCounter = 0;
			}
		}
		return reward;
	}
	/// <summary>
	/// Returns 0 outside land 0; otherwise it returns 1 to force the rune, -1 to forbid it, or 0 to
	/// leave it to chance. With 3 plays the bounds are 1 and max(4, 2) = 4, giving 0; with 4 plays
	/// the upper bound is 4, giving 1. Portal 0 overrides both: its first play forbids the rune and
	/// its second forces it.
	/// </summary>
	private static int forceRuneOnPortal(int a_id)
	{
		int result = 0;
		if (Storage.CurrentLand != 0)
			return result;
		float minRate = 3;
		float maxRate = 1.2f;
		int minimalCount = 4;
		int plays = Storage.getScenePlays(a_id, -1);
		// Integer division truncates; for example, 10 plays give bounds of 3 and 8.
		int minInPortalPlays = (int)(plays / minRate);
		int maxInPortalPlays = (int)(plays / maxRate);
		maxInPortalPlays = Mathf.Max(minimalCount, maxInPortalPlays);
		if (plays >= maxInPortalPlays)
		{
			result = 1;

		}
		else if (plays < minInPortalPlays)
		{
			result = -1;

		}
		//never allow runes in first play of portal zero (tree):
		if (a_id == 0 && plays == 1)
		{
			result = -1;
		}
		//allow rune in second play of portal zero (tree):
		if (a_id == 0 && plays == 2)
		{
			result = 1;
		}
		return result;
	}

    internal static bool isFiller(string reward)
    {
		return filler_rewards.Contains(reward);
    }
}
