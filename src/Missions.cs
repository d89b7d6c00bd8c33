/*
 * Builds every quest from the missions section of the parsed XML node and offers lookups by land,
 * portal, item and reward. Each row with a portal attribute starts a new mission and the rows
 * after it become that mission's steps; the list order is the XML order, which
 * isLockedBecauseOfGroup relies on. The daily, egg, dig game and update missions are not in the
 * list but are built fresh on each property read, and since Mission reads progress by id, their
 * progress is shared across those instances.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class Missions
{
	public static List<Mission> _missions;

	public const int ALL_LANDS = -2;

	public static void Init(XMLNode a_node)
    {
        _missions = new List<Mission>();

        int missionCount = a_node.GetNodeList("data>0>missions>0>m").Count;
	    Mission mission = null;

        for (int i = 0; i < missionCount; i++)
	    {
	        // Rows before the first portal row have no mission to attach to and are ignored.
	        string portalData = a_node.GetValue("data>0>missions>0>m>" + i + ">@portal");

	        if (portalData != string.Empty)
	        {
				// Stores the mission built so far before starting the next one; the last one is
				// stored after the loop.
				storeMission(mission);

				string [] parts = portalData.Split(new char[]{'-'});
				// Portal data is land-portal, e.g. "1-3" is land 1, portal 3.
				int land = int.Parse(parts[0]);
				int portal = int.Parse(parts[1]);

				string title = a_node.GetValue("data>0>missions>0>m>" + i + ">@title");
				title = title.Replace("&apos;", "'");
				title = title.Replace("&amp;", "&");

				string group = a_node.GetValue("data>0>missions>0>m>" + i + ">@group");

				// The row index of the mission's first row becomes its id, so reordering the XML
				// changes ids and thus which stored progress a mission reads.
				mission = new Mission( title, portal, land, i, group );
	        }

	        if (mission != null)
	        {
	            MissionStep step = new MissionStep();
	            step.character = a_node.GetValue("data>0>missions>0>m>" + i + ">@character");
	            step.text = a_node.GetValue("data>0>missions>0>m>" + i + ">@text");
	            step.item_id = a_node.GetValue("data>0>missions>0>m>" + i + ">@item_id");
	            step.reward = a_node.GetValue("data>0>missions>0>m>" + i + ">@reward");
	            // index is the step's position inside its mission, counted from 0.
	            step.index = mission.MissionSteps.Count;
	            step.effect = a_node.GetValue("data>0>missions>0>m>" + i + ">@effect");
	            
				if ( step.text == string.Empty && step.character == string.Empty )
						step.isEmpty = true;

				// A later step with a reward replaces an earlier one, so Reward ends as the last
				// non-empty step reward.
				if ( step.reward != string.Empty )
					mission.Reward = step.reward;
	            
				mission.MissionSteps.Add(step);
	        }
	    }

		storeMission(mission);
	}

	internal static bool isLockedBecauseOfGroup(Mission a_mission)
    {
	  // A mission not in the list gives -1, so the loop below starts at -2 and never runs,
	  // returning false.
	  int mission_index = _missions.IndexOf(a_mission);
      if (mission_index == 0)
          return false;

      if (a_mission.Group == string.Empty || a_mission.Group == null)
          return false;
      
      // Walks back through earlier missions; any unfinished one with the same group locks this
      // one.
      for (int i = mission_index-1; i >= 0; i-- )
      {
          Mission m = _missions[i];

          if (m.Group == a_mission.Group)
          {
              if (!m.IsCompleted)
                  return true;
          }
      }

      return false;
    }

	private static void storeMission(Mission m)
	{
		if (m != null)
			_missions.Add(m);
	}

	public static List<Mission> getLandMissions(int a_land = -1)
	{
		// -1 means the current land; ALL_LANDS returns missions of every land.
		if (a_land == -1)
			a_land = Storage.CurrentLand;

		List<Mission> result = new List<Mission>();

		foreach(Mission m in _missions)
			if (m.Land == a_land || a_land == ALL_LANDS)
				result.Add(m);

		return result;
	}

	public static Mission DailyMission
	{
		get
		{
            Mission result = new Mission(Translations.translate("daily_quest_title"), 0, Storage.CurrentLand, Mission.DAILY_MISSION_ID, string.Empty);
			result.Reward = "item:treasure_chest";
	        
			byte steps = 3;

	        steps++; // this is the final step containing the reward

			// Four steps: intro at 0, intermezzo at 1 and 2, and the end with the treasure chest
			// reward at 3.
			for (int i = 0; i < steps; i++)
			{
				MissionStep step = new MissionStep();
				step.item_id = string.Empty;
				step.character = "Treasure Goblin";

				if ( i == 0 )
				{
					step.reward = string.Empty;
					step.text = Translations.translate("daily_quest_intro");
				}
				else if ( i+1 == steps )
				{
					step.reward = "item:treasure_chest";
					step.text = Translations.translate("daily_quest_end");
				}
				else
				{
					step.reward = string.Empty;
					step.text = Translations.translate("daily_quest_intermezzo");
				}

				result.MissionSteps.Add(step);
			}

			return result;
		}
	}

	public static Mission DigGameMission
	{
		get
		{
            Mission result = new Mission(string.Empty, 0, 0, Mission.DIG_GAME_MISSION_ID, string.Empty);

			return result;
		}
	}

    public static Mission UpdateMission
    {
        get
        {
            Mission result = new Mission(string.Empty, 0, 0, Mission.UPDATE_NOW_ID, string.Empty);

            return result;
        }
    }

	public static Mission EggMission
    {
        get
        {
            Mission result = new Mission(Translations.translate("egg_quest_title"), 0, Storage.CurrentLand, Mission.EGG_MISSION_ID, string.Empty);
	        result.Reward = "item:card_egg";

	        byte steps = 1;
	        steps++;	// this is the final step containing the reward
	        // Two steps: the intro and the end carrying the egg reward.
	        for (int i = 0; i < steps; i++)
	        {
	            MissionStep step = new MissionStep();
	            step.item_id = string.Empty;
	            step.character = "Fiona";

                if (i == 0)
	            {
	                step.reward = string.Empty;
	                step.text = Translations.translate("egg_quest_intro");
	            }
	            else if (i+1 == steps)
	            {
	                step.reward = "item:card_egg";
	                step.text = Translations.translate("egg_quest_end");
	            }
	            else
	            {
	                step.reward = string.Empty;
	                step.text = Translations.translate("egg_quest_intermezzo");
	            }

	            result.MissionSteps.Add(step);
	        }

            return result;
        }
    }

    public static List<Mission> getCompletedMissions(int a_land = -1)
	{
        if (a_land == -1)
			a_land = Storage.CurrentLand;

        List<Mission> result = new List<Mission>();

        foreach (Mission m in _missions)
            if (m.Land == a_land || a_land == ALL_LANDS)
                if (m.IsCompleted)
                    result.Add(m);

        return result;
    }


    // Is there a mission that needs the specified item
    public static Mission MissionNeedsItem(string a_item_id)
	{
        int count = _missions.Count;
        // Returns the first mission in XML order whose next item step needs the item; see
        // Mission.CanUseItem.
        for (int i = 0; i < count; i++)
	    {
	        Mission m = _missions[i];
	        if (m.CanUseItem(a_item_id))
				return m;
	    }

		return null;
	}

	// is the item used in any quest in the current land
	public static bool isItemUsedInCurrentLand(string a_item)
	{
		List<Mission> landMissions = Missions.getLandMissions();
		
		// Looks at all steps, done or not, of the current land's missions.
		foreach (Mission m in landMissions)
    		foreach (MissionStep step in m.MissionSteps)
        		if(step.item_id == a_item)
            		return true;

		return false;	
	}

	// returns a list of missions that have a start portal with is NOT locked
	public List<Mission> availableMissions()
	{
		List<Mission> result = new List<Mission>();
		
		foreach (Mission m in _missions)
    		if ( m.Land == Storage.CurrentLand && 
				!Storage.isSceneLocked(m.StartPortal, -1) &&
				!m.IsCompleted )
        		result.Add(m);
		
		return result;
	}

	// Get the Mission (quest) of the current land. 
	// for the specified portal
	// returns null if not found
	public static Mission getMission(int a_land, int a_portal = 0)
	{
		// First match in list order wins if two missions share a land and portal.
		foreach (Mission m in _missions)
			if (m.Land == a_land && m.StartPortal == a_portal)
				return m;
			
		return null;
	}

	internal static Mission getActiveMissionWithReward(string a_reward)
	{
		foreach (Mission m in _missions)
			if (m.Land == Storage.CurrentLand && m.Reward == a_reward && m.ShouldShowOnMap)
				return m;

		return null;
	}
}
