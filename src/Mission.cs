/*
 * One quest: an ordered list of steps, some of which require an item, with progress stored in
 * Storage under the mission id. CurrentStep is clamped to the step count and every assignment
 * writes through to Storage, while IsCompleted reads the stored value directly. Negative ids mark
 * the built-in daily, egg, dig game and update missions.
 */
using UnityEngine;
using System.Collections.Generic;

public class Mission
	{
		public string Title;
		public string Reward = string.Empty;
		public int Land;
		public int StartPortal;
		public string Group = string.Empty;
		public List<MissionStep> MissionSteps;

		public int id;
		public const int DAILY_MISSION_ID = -2;
		public const int EGG_MISSION_ID = -3;
		public const int DIG_GAME_MISSION_ID = -4;
        public const int UPDATE_NOW_ID = -5;

        private int _currentStep;

	    public Mission(string a_title, int a_startPortal, int a_land, int a_id, string a_group)
		{
			MissionSteps = new List<MissionStep>();
			Title = a_title;
			StartPortal = a_startPortal;
			Land = a_land;
			id = a_id;
			// Progress is read before any steps are added, so the clamp in CurrentStep is applied
			// later when the value is read.
			_currentStep = Storage.GetMissionProgress(id);
		    Group = a_group;
		}

		#region properties

	    public string[] StillNeededItems
		{
			get
			{
				List<string> items = new List<string>();
				for (int i = CurrentStep; i < MissionSteps.Count; i++)
					if (MissionSteps[i].item_id != string.Empty)
						items.Add(MissionSteps[i].item_id);
				return items.ToArray();
			}
		}
		
		public List<string> CompletedItems
		{
			get
			{
				List<string> items = new List<string>();
				for (int i = 0; i < CurrentStep; i++)
					if (MissionSteps[i].item_id != string.Empty)
						items.Add(MissionSteps[i].item_id);
				return items;
			}
		}

	    public List<string> AllItems
		{
			get
			{
				List<string> items = new List<string>();
				for (int i = 0; i < MissionSteps.Count; i++)
					if (MissionSteps[i].item_id != string.Empty)
						items.Add(MissionSteps[i].item_id);
				return items;
			}
		}

	    public MissionStep nextNeededItem
	    {
	        get
	        {
	            // Returns a step only when the current step itself needs an item; a text-only
	            // current step gives null even if a later step needs one.
	            if (CurrentStep < MissionSteps.Count && CurrentStep >= 0 && MissionSteps[CurrentStep].item_id != string.Empty )
	            {
	                return MissionSteps[CurrentStep];
	            }

	            return null;
            }
	    }

		public bool CanUseItem(string a_item_id)
		{

			// Only the first item step at or after the current step counts: with steps [text, A,
			// B] at step 0, A gives true and B false.
			for (int i = CurrentStep; i < MissionSteps.Count; i++)
			{
				if (MissionSteps[i].item_id != string.Empty)
				{
					if (MissionSteps[i].item_id == a_item_id)
						return true;

					return false;
				}
			}

			return false;
		}

	    public bool IsCompleted
	    {
	        get
	        {
	            int progress = Storage.GetMissionProgress(id);
	            return progress >= MissionSteps.Count;
	        }
	    }

	    public bool ShouldShowOnMap
	    {
	        get
	        {
				// Test mode, the dig game and the update mission always show; others are hidden
				// once completed, while their start portal is locked, or while an earlier mission
				// of their group is unfinished.
				if (MissionQueueController.TestMode)
					return true;

				if (id == DIG_GAME_MISSION_ID)
					return true;

				if ( id == UPDATE_NOW_ID )
					return true;

				if (IsCompleted)
	                return false;

	            if (Storage.isSceneLocked(StartPortal, -1))
	                return false;

	            if (Missions.isLockedBecauseOfGroup(this))
                    return false;

	            return true;
	        }
	    }

		internal void StoreProgress()
		{
			Storage.SetMissionProgress(id, CurrentStep);
		}

		public int CurrentStep 
		{
			get 
			{
				// A stored value past the end is clamped to Count, which is what IsCompleted
				// treats as done.
				if ( _currentStep >= MissionSteps.Count )
					_currentStep = MissionSteps.Count;
				return _currentStep;
			}
			set 
			{ 
				if (value >= MissionSteps.Count)
					value = MissionSteps.Count;

				_currentStep = value;
				StoreProgress();
			}
		}

	    internal bool IsDailyQuest
	    {
	        get { return id == DAILY_MISSION_ID; }
	    }

		internal bool IsEggQuest
	    {
	        get { return id == EGG_MISSION_ID; }
	    }

	    public bool IsLastStep
	    {
	        get { return CurrentStep == MissionSteps.Count - 1;  }
	    }

	    public bool IsUpdate
	    {
	        get { return id == UPDATE_NOW_ID; }
	    }

	    #endregion
	}
