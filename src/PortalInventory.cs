using System.Collections.Generic;

/// <summary>
/// The rewards still waiting in the 20 portals of one land, as reward strings ("item:id",
/// "coins:n"). Data is the whole land as one string (portals split by ';', rewards by ','), which
/// Storage keeps under "portalrewards{land}". Topping off fills a portal up to PORTAL_CAPACITY with
/// filler rewards; taking a filler out puts a new random filler in its place, so a portal that
/// has given away its items still has something to hand out.
/// </summary>
public class PortalInventory
{
	public const int PORTAL_CAPACITY = 4;
	private const char PORTAL_SEPARATOR = ';';
	private const char REWARD_SEPARATOR = ',';

	private readonly List<List<string>> _portals = new List<List<string>>();

	public PortalInventory()
	{
		ensurePortal(Storage.sceneCount - 1);
	}

	public string Data
	{
		get
		{
			string[] portals = new string[_portals.Count];
			for (int i = 0; i < _portals.Count; i++)
				portals[i] = string.Join(REWARD_SEPARATOR.ToString(), _portals[i].ToArray());
			return string.Join(PORTAL_SEPARATOR.ToString(), portals);
		}
		set
		{
			_portals.Clear();
			if (!string.IsNullOrEmpty(value))
			{
				foreach (string portal in value.Split(PORTAL_SEPARATOR))
				{
					List<string> rewards = new List<string>();
					foreach (string reward in portal.Split(REWARD_SEPARATOR))
						if (reward != string.Empty)
							rewards.Add(reward);
					_portals.Add(rewards);
				}
			}
			ensurePortal(Storage.sceneCount - 1);
		}
	}

	/// <summary>
	/// Returns a copy: callers pad it or remove rewards through the inventory while iterating it.
	/// </summary>
	public List<string> getPortalRewards(int a_portalIndex)
	{
		return new List<string>(ensurePortal(a_portalIndex));
	}

	/// <summary>
	/// Takes one copy of the reward out of the portal, or every copy out of all portals for -1.
	/// </summary>
	public void removePortalReward(string a_reward, int a_portalIndex)
	{
		if (a_portalIndex == -1)
		{
			foreach (List<string> portal in _portals)
				portal.RemoveAll(r => r == a_reward);
			return;
		}
		// Rewards of the quests and the dig game (scenes below -1) come from no portal.
		if (a_portalIndex < 0)
			return;
		List<string> rewards = ensurePortal(a_portalIndex);
		if (rewards.Remove(a_reward) && RewardParser.isFiller(a_reward))
			rewards.Add(RewardParser.generateRandomPortalFillerReward());
	}

	/// <summary>
	/// A forced add always goes in. Otherwise the reward goes in only when the portal does not hold
	/// it yet and has room, or a filler that it replaces.
	/// </summary>
	public bool addPortalReward(string a_reward, int a_portalIndex, bool a_force)
	{
		List<string> rewards = ensurePortal(a_portalIndex);
		if (a_force)
		{
			rewards.Add(a_reward);
			return true;
		}
		if (rewards.Contains(a_reward))
			return false;
		if (rewards.Count < PORTAL_CAPACITY)
		{
			rewards.Add(a_reward);
			return true;
		}
		int filler = rewards.FindIndex(r => RewardParser.isFiller(r));
		if (filler == -1)
			return false;
		rewards[filler] = a_reward;
		return true;
	}

	public void topOffPortalRewards(int a_portalIndex)
	{
		List<string> rewards = ensurePortal(a_portalIndex);
		while (rewards.Count < PORTAL_CAPACITY)
			rewards.Add(RewardParser.generateRandomPortalFillerReward());
	}

	/// <summary>
	/// A portal is empty when nothing but fillers is left in it.
	/// </summary>
	public bool IsEmpty(int a_portalIndex)
	{
		foreach (string reward in ensurePortal(a_portalIndex))
			if (!RewardParser.isFiller(reward))
				return false;
		return true;
	}

	/// <summary>
	/// The first portal holding the reward, or -1.
	/// </summary>
	public int findRewardInPortals(string a_reward)
	{
		for (int i = 0; i < _portals.Count; i++)
			if (_portals[i].Contains(a_reward))
				return i;
		return -1;
	}

	private List<string> ensurePortal(int a_portalIndex)
	{
		while (_portals.Count <= a_portalIndex)
			_portals.Add(new List<string>());
		return _portals[a_portalIndex];
	}
}
