using System;
using System.Collections.Generic;

/// <summary>
/// Plain data holder with no logic. On a new instance the arrays are null, ints and floats are 0
/// and bools are false. Only portalrewards starts as an empty list.
/// </summary>
public class StorageData {
	//Automatic Settings
	public int   version;
	public int   updateVersion;				//version of the game when repack had not been unlocked

	//Player Stats
	public int   sessioncount;				//how many sessions has the player started
	public string lastEnergyUpdate;
	public int   scenesStarted;				//how many scenes/excursions did he started?
	//Items
	public int   coins;						//How many coins does the player have
	public int   spent;						//How many coins has he already spent?
	public int   energy;					//How many energy does the player have
	public int[] unlockedScenes;			//which levels are unlocked
	public int[] scenePlays;				//how many times/plays of each level
	public string[] activepotions;			//active potions
	public string[] playerinventory;		//How many items does he have
	public string[] hatchingCards;			//Hatching Cards

	//Card Collections
	public int   currentLand;				//which land is he in?
	public int   unlockedLands;				//Which lands are unlocked (+1)
	public int[] cardsCollected;			//Which cards has he collected
	public string[] completedCollections;	//Which collections are completed

	//Other Settings
	public bool  rateNever;					//did he press never? -> don't show the rate again
	public bool  hasRateBeenClicked;		//has the user ever clicked on the rate the game dialog

	public bool hasUnlimitedEnergy;
	public bool hasNoAds;
	public bool isFresh;
	public bool isCheat;							//show in UI that hes a cheater
	public bool notificationsEnabled;

	public bool downloadBeta;
	public bool auto_optin; //the user has been auto opted in to the beta
	public bool playerUsesUpdates;
	public int  dailyquestdate;				//day of the dailyquest
	public int  dailyquestprogress;			//progress of the dailyquest
	public int  eggquestprogress;			//progress of the eggquest

	/// <summary>
	/// The default is DateTime.MinValue, which is always earlier than Now, so a fresh save can
	/// start a new CoinGlobe.
	/// </summary>
	public DateTime coinGlobeStart; 	//if >Now the CoinGlobe is active - otherwise you can start a new one
	public int[] elementInventory;
	public List<string> portalrewards = new List<string>();
	public int StreakDays;
	public bool corrupt_data;
	public DateTime LastPlayDate;
	/// <summary>
	/// Both volumes are 0 on a new instance unless something sets them.
	/// </summary>
	public float sfxVolume;
	public float musicVolume;
	public string[] missionprogress;
	public string[] tutorialsshown;

	public int LastDig;
}
