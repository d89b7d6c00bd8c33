/*
 * Storage keeps the player's saved progress in static fields and writes each change straight back
 * to PlayerPrefs under a fixed key, so callers never need a separate save step. ForceInit runs
 * from the static constructor and again from ClearAll. It reads every key into memory, rebuilds
 * one PortalInventory per land from "portalrewards" keys, grants energy for the time the app was
 * closed, starts a looping DOTween call that keeps refilling energy, and migrates older save
 * versions. Scene play counts sit in one flat array indexed by land * sceneCount + scene. Unlocked
 * scenes hold one highest-unlocked scene index per land.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Linq;
using DG.Tweening;

public static class Storage
{

    /// <summary>
    /// Scenes (portals) per land. It is the loop bound for per-land scans and the stride of the
    /// flat scene-play array: land 2, scene 3 maps to index 43.
    /// </summary>
    public const int sceneCount = 20;
    /// <summary>
    /// Set in ForceInit from SetCounter.getSetCount(). It decides how many PortalInventory entries
    /// are built and how many "portalrewards" keys are read.
    /// </summary>
    public static int setCount = 0;

    /// <summary>
    /// Counts how many of the "portalrewards" keys already existed in PlayerPrefs when ForceInit
    /// last ran.
    /// </summary>
    public static int oldSetCount = 0;

    #region LAND PROPERTIES

    /// <summary>
    /// Exposed read-only through EnergyPerPlay; nothing in this class subtracts it.
    /// </summary>
    static int  _energyCostPerPlay = 10;

    #region UNLOCKED SCENES & PLAYS
    /// <summary>
    /// One entry per land holding that land's highest unlocked scene index. Scenes at or below it
    /// count as unlocked. checkUnlockedScenesArray grows it on demand, and getHighestUnlockedScene
    /// reads a missing land as 0.
    /// </summary>
    private static int[] _unlockedScenes;
    /// <summary>
    /// Play counts for all lands in one array, indexed by land * sceneCount + scene. addScenePlay
    /// grows it one whole land at a time.
    /// </summary>
    private static int[] _scenePlays;

    #endregion
    

    #region PROPERTIES
    private static int _coins;
    private static int _energy;
    private static int _maxEnergy;
    private static int _unlockedLands;
    private static int _currentLand;

    /// <summary>
    /// Item ids owned by the player, duplicates allowed. Mission items are stored with a "_mission"
    /// suffix so they never match a normal item of the same id.
    /// </summary>
    private static List<string> _playerInventory;

    //list of portalrewards- index position in list corresponds to the land of the portal rewards held by the 
    //PortalInventory; to be taken care of when a new land is added
    private static List<PortalInventory> _portalRewards;

    //the COMPLETE collections names that the player has beaten
    private static List<string> _completedCollections;

    /// <summary>
    /// These inline lists are replaced by ForceInit, which the static constructor runs, so their
    /// contents always come from PlayerPrefs.
    /// </summary>
    private static List<string> _tutorialsShown = new List<string>();
    private static List<string> _missionProgress = new List<string>();

    #endregion

    #endregion

    #region ENERGY

    /// <summary>
    /// Seconds between looping calls to updateEnergy. Energy itself is granted per whole
    /// SECONDS_PER_UPDATE, so most calls add nothing.
    /// </summary>
    public const int ENERGY_REFRESH_INTERVAL = 5;
    public const int SECONDS_PER_UPDATE = 60;
    public const int NORMAL_ENERGY_PER_UPDATE = 1;
    public const int POTION_ENERGY_PER_UPDATE = 9;
    /// <summary>
    /// Most potions that can be active at once, enforced by canAddPotion.
    /// </summary>
    public const int POTION_SLOTS = 3;

    #endregion

    #region PROPERTIES

    /// <summary>
    /// Written to the "version" key at the end of every ForceInit. checkVersion compares the
    /// previously stored value against it to pick a migration.
    /// </summary>
    public const int version = 6;
    private static int _moneySpent = 0;
    private static int _scenesStarted;
    private static bool _isFreshPlayerPrefs;
    private static bool _isCheat;
    /// <summary>
    /// The "version" key as it was read at load, or -1 when the key did not exist, which marks a
    /// save with no previous version.
    /// </summary>
    private static int _previousPrefsVersion;

    private static bool _isInitDone = false;
    /// <summary>
    /// Kept so that a later ForceInit, for example after ClearAll, does not start a second looping
    /// energy tween.
    /// </summary>
    private static Tween _updateEnergyCall;
    /// <summary>
    /// The point in time up to which energy has already been granted. It moves on only by whole
    /// minutes and is saved as a DateTime.ToBinary string.
    /// </summary>
    private static DateTime _lastEnergyUpdate;
    /// <summary>
    /// Invoked at the end of updateEnergy, but only on a pass that passes the full, unlimited and
    /// under-one-minute checks.
    /// </summary>
    public static Action EnergyUpdateCallback;
    private static bool _notificationsEnabled = true;
    public static List<Potion> ActivePotions = new List<Potion>();
    /// <summary>
    /// Starts at load time, so canPlayInterstitial cannot allow an ad until
    /// SecondsBetweenInterstitialAds have passed since startup.
    /// </summary>
    internal static DateTime lastTimeAdSeen = DateTime.Now;

    #endregion

    #region BALANCING

        /// <summary>
        /// Play counts needed for one, two and three stars on a scene; see getStarsForPortal.
        /// </summary>
        public static int[] StarPoints = new int[]{ 10, 20, 30 };
    
    #endregion

    /// <summary>
    /// Runs ForceInit the first time any member of Storage is touched, so every field is loaded
    /// before use.
    /// </summary>
    static Storage()
    {ForceInit();}

    public static void TryInit()
    {if(!_isInitDone) ForceInit();}

    /// <summary>
    /// The order of steps matters. setCount must be known before the portal reward loop;
    /// CurrentLand goes through its setter so the land's music loads; updateEnergy runs before the
    /// timer starts so time spent away is granted at once; checkVersion reads _previousPrefsVersion
    /// before the new version is written.
    /// </summary>
    public static void ForceInit()
    {
        _notificationsEnabled = PlayerPrefsX.GetBool("notificationsEnabled", true);

        _isInitDone = true;
        setCount = SetCounter.getSetCount();
        _previousPrefsVersion = PlayerPrefs.GetInt("version", -1);
        _moneySpent = PlayerPrefs.GetInt("spent", 0);
        // The last two arguments give the fill value and the length used when nothing is stored,
        // so a new save has play counts for land 0 only.
        _scenePlays = PlayerPrefsX.GetIntArray("scenePlays", 0, sceneCount);
        // A new save starts with an empty array. checkUnlockedScenesArray adds entries when a land
        // is first used.
        _unlockedScenes = PlayerPrefsX.GetIntArray("unlockedScenes", 0, 0);
        _coins = PlayerPrefs.GetInt("coins", 0);
        _scenesStarted = PlayerPrefs.GetInt("scenesStarted", 0);
        _maxEnergy = PlayerPrefs.GetInt( "maxEnergy", 100);
        // Energy defaults to the loaded maximum, so a new save starts full.
        _energy = PlayerPrefs.GetInt("energy", _maxEnergy);
        _hasUnlimitedEnergy = PlayerPrefsX.GetBool("hasUnlimitedEnergy", false);
        _hasNoAds = PlayerPrefsX.GetBool("hasNoAds", false);

        _sessions = PlayerPrefs.GetInt("sessioncount", 0);

        _cardsCollected = new List<int>(PlayerPrefsX.GetIntArray("cardsCollected", 0, 0));
        _elementInventory = PlayerPrefsX.GetIntArray("elementInventory", 0, 5);
        _hatchingCards = new List<string>(PlayerPrefsX.GetStringArray("hatchingCards", string.Empty, 0));

        // The getter falls back to now when the key is missing. The HasKey check then writes a
        // start time, so the coin globe starts filling from the first launch.
        _CoinGlobeStartTime = PlayerPrefsX.GetDate("coinGlobeStart", DateTime.Now);
        if(!PlayerPrefs.HasKey("coinGlobeStart"))
            StartCoinTime();

        // An empty string means no timestamp was ever saved, so energy counting starts from now
        // instead of granting time since an arbitrary date.
        if (PlayerPrefs.GetString("lastEnergyUpdate") == string.Empty)
            _lastEnergyUpdate = DateTime.Now;
        else
            _lastEnergyUpdate = DateTime.FromBinary(Convert.ToInt64(PlayerPrefs.GetString("lastEnergyUpdate")));

        CurrentLand = PlayerPrefs.GetInt("currentLand", 0);

        _unlockedLands = PlayerPrefs.GetInt("unlockedLands", 0);

        _tutorialsShown = new List<string>(PlayerPrefsX.GetStringArray("tutorialsshown", string.Empty,0));
        _missionProgress = new List<string>(PlayerPrefsX.GetStringArray("missionprogress",string.Empty,0));
        _playerInventory = new List<string>(PlayerPrefsX.GetStringArray("playerinventory",string.Empty,0));
        _completedCollections = new List<string>(PlayerPrefsX.GetStringArray("completedCollections", string.Empty, 0));
        
        string[] potionStrings = PlayerPrefsX.GetStringArray("activepotions", string.Empty,0);
        // Cleared before reloading because ForceInit can run again after ClearAll, and the list
        // would otherwise hold duplicates.
        ActivePotions.Clear();
        foreach( string potionString in potionStrings)
            ActivePotions.Add(Potion.CreateFromStorageString(potionString));
        
        #region READ PORTAL REWARDS
        oldSetCount = 0;
        _portalRewards = new List<PortalInventory>();
        // List position equals land index. Each set gets an inventory even when its key is
        // missing, and it is filled from an empty string in that case.
        for (int k = 0; k < setCount; k++)
        {
            _portalRewards.Add(new PortalInventory());
            string key = "portalrewards" + k;
            if(PlayerPrefs.HasKey(key))
                oldSetCount++;
            string data = PlayerPrefs.GetString(key, string.Empty);
            _portalRewards[k].Data = data;
        }
        #endregion

        // Defaults to today and is written straight back. GetMissionProgress can then reset the
        // daily progress on the first day that differs.
        DailyQuestDayOfYear = PlayerPrefs.GetInt("dailyquestdate", DateTime.Now.DayOfYear);
        DailyQuestProgress = PlayerPrefs.GetInt("dailyquestprogress", 0);
        PlayerPrefs.SetInt("dailyquestdate", DailyQuestDayOfYear);

        EggQuestProgress = PlayerPrefs.GetInt("eggquestprogress", 0);
        
        updateEnergy();
        // The false argument makes the delay follow Unity's time scale. SetLoops(-1) repeats the
        // call forever.
        if(_updateEnergyCall == null)
            _updateEnergyCall = DOVirtual.DelayedCall(ENERGY_REFRESH_INTERVAL, () => 
                {
                    updateEnergy();
                },false).SetLoops(-1);

        _isFreshPlayerPrefs = PlayerPrefsX.GetBool("isFresh", true);
        _isCheat = PlayerPrefsX.GetBool("isCheat",false);
        // Must run before the "version" key is overwritten below, since it decides what to do from
        // the old value.
        checkVersion();

        PlayerPrefs.SetInt("version", version);

        Track.InitDone();
    }

    private static int _sessions;
    public static int Sessions
    {
        get{
            return _sessions;
        }
        set{
            _sessions++;
            PlayerPrefs.SetInt("sessioncount", _sessions);
        }
    }

    #region UNLIMITED ENERGY
    private static bool _hasUnlimitedEnergy;
    /// <summary>
    /// Turning this on sets energy to the maximum straight away. Turning it off leaves the current
    /// energy as it is.
    /// </summary>
    public static bool HasUnlimitedEnergy
    {
        get{
            return _hasUnlimitedEnergy;
        }
        set{
            _hasUnlimitedEnergy = value;
            if (_hasUnlimitedEnergy)
                Energy = MaxEnergy;
            
            PlayerPrefsX.SetBool("hasUnlimitedEnergy", value);
        }
    }
    static bool _hasNoAds;
    /// <summary>
    /// canPlayInterstitial checks this first, so buying no-ads stops interstitials regardless of
    /// any other rule.
    /// </summary>
    public static bool HasNoAds
    {
        get{
            return _hasNoAds;
        }
        set{
            _hasNoAds = value;
            PlayerPrefsX.SetBool("hasNoAds",value);
        }
    }
    #endregion

    /// <summary>
    /// Grants one point per whole minute since the last update, plus POTION_ENERGY_PER_UPDATE per
    /// whole minute an energy potion was active. Example: 150 s elapsed gives 2 points, and with an
    /// energy potion active the whole time another 18, for 20 before clamping to max.
    /// </summary>
    private static void updateEnergy()
    {
        // While energy is full the timestamp follows now, so time spent full is never refilled.
        if (IsEnergyFull)
        {
            _lastEnergyUpdate = DateTime.Now;
            PlayerPrefs.SetString("lastEnergyUpdate", _lastEnergyUpdate.ToBinary().ToString());
            return;
        }
        // With unlimited energy, energy is held at the maximum and the timestamp is left alone.
        if (_hasUnlimitedEnergy)
        {
            Energy = _maxEnergy;
            return;
        }

        int pointsToAdd = 0;

        DateTime now = DateTime.Now;
        TimeSpan timeSinceLastUpdate = now.Subtract(_lastEnergyUpdate);

        // Under one minute returns without touching the timestamp, so partial minutes build up
        // across the 5-second calls until a whole minute is reached.
        if (timeSinceLastUpdate.TotalSeconds < SECONDS_PER_UPDATE) return;

        pointsToAdd += NORMAL_ENERGY_PER_UPDATE * (int)(timeSinceLastUpdate.TotalSeconds / SECONDS_PER_UPDATE);

        #region ENERGY POTIONS

        // Loops backwards so removeActivePotion does not shift entries that have not been checked yet.
        for( int i = ActivePotions.Count - 1; i >= 0; i--)
        {
            Potion currentPotion = ActivePotions[i];
            if (currentPotion.hasExpired())
            {
                removeActivePotion(currentPotion);
                continue;
            }

            if (currentPotion.type == PotionType.energy)
            {
                // Potion time runs from the last update to whichever comes first, now or the
                // potion's expiry. Example: last update 10:00:00, expiry 10:03:30, now 10:05:00
                // gives 210 s, so 3 whole minutes and 27 extra points.
                DateTime realExpire = DateTime.Now;
                if( realExpire > currentPotion.expirationDate)
                    realExpire = currentPotion.expirationDate;

                TimeSpan potionActiveTime = realExpire.Subtract(_lastEnergyUpdate);
                pointsToAdd += POTION_ENERGY_PER_UPDATE * (int)(potionActiveTime.TotalSeconds / SECONDS_PER_UPDATE);
            }
        }

        #endregion
        
        // The Energy setter clamps the sum to the range 0 to MaxEnergy and saves it.
        Energy += pointsToAdd;
        // Moving on by whole minutes keeps the leftover partial minute; for example 90 s grants 1
        // point and the remaining 30 s count towards the next.
        _lastEnergyUpdate = _lastEnergyUpdate.AddSeconds(SECONDS_PER_UPDATE * (int)(timeSinceLastUpdate.TotalSeconds / SECONDS_PER_UPDATE));
        PlayerPrefs.SetString("lastEnergyUpdate", _lastEnergyUpdate.ToBinary().ToString());

        if (EnergyUpdateCallback != null)
            EnergyUpdateCallback();
    }

    public static int EnergyPerPlay { get { return _energyCostPerPlay; } }

    /// <summary>
    /// Expired potions still in the list are ignored, so this is true only for a live potion of
    /// that type.
    /// </summary>
    public static bool hasPotionOfType(PotionType a_type)
    {
        return ActivePotions.Exists((Potion p) =>
        {
            return p.type == a_type && !p.hasExpired();
        }
        );
    }
    /// <summary>
    /// Drops expired potions first and saves the list only if one was removed. It then refuses when
    /// all POTION_SLOTS are taken or a live potion of the same type is already active. Example: two
    /// live potions, one of them energy, so a second energy potion is refused.
    /// </summary>
    public static bool canAddPotion(string a_potion)
    {
        bool flagSaveActivePotions = false;
        for(int i = ActivePotions.Count-1; i >= 0; i--)
            if (ActivePotions[i].hasExpired())
            {
                ActivePotions.RemoveAt(i);
                flagSaveActivePotions = true;
            }

        if (flagSaveActivePotions) saveActivePotions();

        if (ActivePotions.Count >= POTION_SLOTS)
            return false;

        if (hasPotionOfType(Potion.GetPotionTypeFromID(a_potion)))
            return false;

        return true;
    }

    /// <summary>
    /// Removes the first entry equal to a_potion and saves the shortened list.
    /// </summary>
    public static void removeActivePotion( Potion a_potion)
    {
        ActivePotions.Remove(a_potion);
        saveActivePotions();
    }

    /// <summary>
    /// Returns null for an index at or past the end of the list.
    /// </summary>
    public static Potion getActivePotion(int a_index)
    {
        if (a_index >= ActivePotions.Count)
            return null;
        return ActivePotions[a_index];    
    }

    /// <summary>
    /// Does not check slots or types itself; canAddPotion is where those limits are checked.
    /// </summary>
    public static Potion addActivePotion( Potion a_potion)
    {
        ActivePotions.Add(a_potion);
        saveActivePotions();
        return a_potion;
    }

    /// <summary>
    /// Rewrites the whole list under "activepotions", one Potion.getStorageString entry per potion,
    /// in list order.
    /// </summary>
    static void saveActivePotions()
    {
        string[] potionStrings = new string[ActivePotions.Count];
        for( int i =0; i < ActivePotions.Count; i++)
            potionStrings[i] = ActivePotions[i].getStorageString();

        PlayerPrefsX.SetStringArray("activepotions", potionStrings);
    }
    
    /// <summary>
    /// A save that is current, newer, or has no stored version (-1) is left alone. Versions 0 and 1
    /// are wiped through ClearAll; its ForceInit then finds no version key and returns here at
    /// once. Versions 2 to 5 drop old filler rewards from every portal of every land and top off
    /// each portal that still holds something.
    /// </summary>
    private static void checkVersion()
    {
        if( _previousPrefsVersion >= version || _previousPrefsVersion == -1)
            return;
        
            
        if( _previousPrefsVersion == 0 || _previousPrefsVersion == 1)
        {
            ClearAll(string.Empty);
            return;
        }

        if (_previousPrefsVersion < 6)
        {
            //removes "filler" rewards, coins, rings, etc
            for (int i = 0; i < setCount; i++)
                for( int k = 0; k < sceneCount; k++)
                {
                    removeOLDFillerRewardsFromPortal(k, i); 
                    if (!IsPortalEmpty(k, i))
                        addPortalFillerItems(k, i);
                }

            _previousPrefsVersion = version;
        }
    }

    /// <summary>
    /// Calls PlayerPrefs.Save before and after DeleteAll. With a non-empty code,
    /// SerializePlayerPrefs.loadPlayerPref loads a save from it; otherwise
    /// ItemsAndCollections.land_id is reset to -1. ForceInit then reloads every field from whatever
    /// PlayerPrefs now holds.
    /// </summary>
    public static void ClearAll(string a_code = "")
    {
        PlayerPrefs.Save();

        PlayerPrefs.DeleteAll();
        PlayerPrefs.Save();

        if (a_code != string.Empty)
            SerializePlayerPrefs.loadPlayerPref(a_code);
        else
            ItemsAndCollections.land_id = -1;
        ForceInit();
    }

    /// <summary>
    /// Reads true when the "isFresh" key was never written.
    /// </summary>
    public static bool IsFreshPlayerPrefs {
        get
        {
            return _isFreshPlayerPrefs;
        }

        set
        {
            _isFreshPlayerPrefs = value;
            PlayerPrefsX.SetBool("isFresh", _isFreshPlayerPrefs);
        }
    }

    /// <summary>
    /// Each of these blocks an interstitial: the no-ads purchase, fewer scenes started than
    /// ReleaseConfig.NoInterstitialsFirstPlays, the daily ad-free reward having been reached, or
    /// less than SecondsBetweenInterstitialAds since lastTimeAdSeen. Only when none applies is the
    /// result true.
    /// </summary>
    public static bool canPlayInterstitial 
    {
        get
        {
            if (_hasNoAds)
                return false;

            if( ScenesStarted < ReleaseConfig.NoInterstitialsFirstPlays)
                return false;

            if (AdJoeHandler.HasReachedDailyAdFreeReward)
                return false;

            if (DateTime.Compare(DateTime.Now, lastTimeAdSeen.AddSeconds(ReleaseConfig.SecondsBetweenInterstitialAds)) < 0)
                return false;

            return true;
        }
    }

    public static bool IsCheat {
        get
        {
            return _isCheat;
        }

        set
        {
            _isCheat = value;
            PlayerPrefsX.SetBool("isCheat", _isCheat);
        }
    }

    /// <summary>
    /// A scene is locked only when its index is above the land's highest unlocked index, so scene 0
    /// is always open. The array is grown first so that any land index can be read.
    /// </summary>
    public static bool isSceneLocked(int a_index, int a_land = -1)
    {
        if (a_land == -1)
            a_land = _currentLand;

        checkUnlockedScenesArray(a_land);
        
		return a_index > _unlockedScenes[a_land];
	}
    
    /// <summary>
    /// Sums getStarsForPortal over the land's scenes, so one land gives at most 3 * 20 = 60 stars.
    /// </summary>
    static public int StarsForLand(int a_land = -1)
    {
        if (a_land == -1)
            a_land = _currentLand;

        int total = 0;
        for (int i = 0; i < sceneCount; i++)
        {
            total += getStarsForPortal(i, a_land);
        }
        return total;
    }

    /// <summary>
    /// Also sets the coin globe cap through MaxGlobeCoins.
    /// </summary>
    static public int TotalStars
    {
        get
        {
            int total =0;
            // Counts lands 0 up to UnlockedLands, as getUnlockedSceneCount does.
            for( int i = 0; i <= UnlockedLands; i++)
                for(int k = 0; k < sceneCount; k++)
                    total+=getStarsForPortal(k, i);
            return total;
        }
    }

    /// <summary>
    /// Takes the highest threshold reached. Example: 25 plays passes 10 and 20 but not 30, giving 2
    /// stars; 9 plays gives 0.
    /// </summary>
    public static int getStarsForPortal(int a_index, int a_land = -1)
    {
        if (a_land == -1)
            a_land = _currentLand;

        int plays = getScenePlays(a_index, a_land);
        int stars = 0;
        if (plays >= StarPoints[0])
            stars = 1;
        if (plays >= StarPoints[1])
            stars = 2;
        if (plays >= StarPoints[2])
            stars = 3;

        return stars;
    }
		
	/// <summary>
	/// Only moves a land's highest unlocked scene forward. It returns false past the last scene
	/// (index 19) or when the scene is already unlocked. On success it saves, then logs two Track
	/// events; the coins value is rounded down to hundreds, so 1,234 is sent as 1200.
	/// </summary>
	public static bool unlockScene(int a_index, int a_land = -1)
    {
        if (a_land == -1)
            a_land = _currentLand;

        checkUnlockedScenesArray(a_land);
        if( a_index > (sceneCount-1))
            return false;
        
        if (_unlockedScenes[a_land] >= a_index)
            return false;
        
        _unlockedScenes[a_land] = a_index;

        PlayerPrefsX.SetIntArray ("unlockedScenes", _unlockedScenes);

        Track.Event("unlock_portal", new Dictionary<string, object>() 
        {{"portal", a_land + "-" + getHighestUnlockedScene(a_land)},{"plays_since", ScenesStarted } });

        Track.Event("currency_on_portal_unlock", new Dictionary<string, object>() 
        { 
            {"portal", a_land + "-" + getHighestUnlockedScene(a_land)}, 
            {"coins", Math.Floor(Coins/100f) * 100}
        });

        SendInfluenceUnlockScene( a_index, a_land);

        return true;
    }

    /// <summary>
    /// The tag uses Portal.RealPortalNumber of the land's current highest unlocked scene.
    /// </summary>
    public static void SendInfluenceUnlockScene( int a_portal, int a_land)
    {
        InfluenceMedia.Inst().PostAdvertisingIDStuff("LEVEL_UNLOCKED_" + Portal.RealPortalNumber(getHighestUnlockedScene(a_land), a_land));
    }
 
    /// <summary>
    /// True once the land's highest unlocked index is the last scene, 19.
    /// </summary>
    internal static bool areAllPortalsUnlocked( int a_land = -1)
    {
        return getHighestUnlockedScene(a_land) == (sceneCount-1);
    }
    
    /// <summary>
    /// Returns 0 for a land with no entry yet and, unlike isSceneLocked, does not grow the array.
    /// </summary>
    internal static int getHighestUnlockedScene(int a_land = -1)
    {
        if (a_land == -1)
            a_land = _currentLand;
        if (_unlockedScenes.Length <= a_land)
            return 0;

        return _unlockedScenes[a_land];
    }

    /// <summary>
    /// Adds highest index + 1 for each land below setCount and up to UnlockedLands. Example: land 0
    /// highest 4, land 1 highest 0, UnlockedLands 1 gives 5 + 1 = 6.
    /// </summary>
    internal static int getUnlockedSceneCount()
    {
        int total = 0;
        for( int i = 0; i < setCount; i++)
        {
            if(i <= UnlockedLands)
                total += getHighestUnlockedScene(i)+1;
        }

        return total;
    }

    /// <summary>
    /// Array.Resize fills new slots with 0, so a land newly added here starts with scene 0
    /// unlocked. The grown array is saved at once.
    /// </summary>
    static void checkUnlockedScenesArray(int a_land)
    {
        if( _unlockedScenes.Length < (a_land +1)  )
        {
            Array.Resize<int>(ref _unlockedScenes, a_land +1 );
            PlayerPrefsX.SetIntArray ("unlockedScenes", _unlockedScenes);
        }
            

    }
	
    /// <summary>
    /// The index is turned into the flat land * sceneCount + scene form before use. Example: land
    /// 2, scene 3 becomes 43, and an array shorter than that is grown to 60 entries so all of land
    /// 2 fits.
    /// </summary>
    public static void addScenePlay(int a_index, int a_land = -1)
    {
        if (a_land == -1)
            a_land = _currentLand;
        
        a_index += (a_land*sceneCount);

		if (a_index >= _scenePlays.Length)
            Array.Resize<int>(ref _scenePlays, (a_land+1) * sceneCount);	
		
		_scenePlays[a_index]++;

		PlayerPrefsX.SetIntArray ("scenePlays", _scenePlays);
		
        // a_index has already been offset by land, so scene 0 of the land is at a_land*sceneCount.
        if( a_index == a_land*sceneCount && _scenePlays[a_index] == 1 )
        {
            // Sends the unlock tag the first time the first scene of a land is played.
            SendInfluenceUnlockScene(a_index, a_land);       
        }
	}
	
    /// <summary>
    /// Uses the same flat index as addScenePlay and reads 0 for any land or scene never played.
    /// </summary>
    public static int getScenePlays(int a_index , int a_land = -1)
    {
        if (a_land == -1)
            a_land = _currentLand;
            
        a_index += (a_land*sceneCount);

        if (a_index >= _scenePlays.Length)
            return 0;
        
        return _scenePlays[a_index];
    }

    public static int getScenePlaysInLand(int a_land = -1)
    {
        if (a_land == -1)
            a_land = _currentLand;

        int kount = 0;
        for( int i = 0; i < sceneCount; i ++)
            kount += getScenePlays(i , a_land);
        
        return kount;
    }

    /// <summary>
    /// Also gates interstitials through ReleaseConfig.NoInterstitialsFirstPlays.
    /// </summary>
    public static int ScenesStarted {
        get
        {
            return _scenesStarted;
        }

        set
        {
            _scenesStarted = value;
            PlayerPrefs.SetInt("scenesStarted", _scenesStarted);
        }
    }

    /// <summary>
    /// Coins never go below zero. The setter clamps and saves, and the getter sends a negative
    /// loaded value back through the setter so 0 is stored.
    /// </summary>
    public static int Coins {
        get
        {
            if (_coins < 0)
                Coins = 0;

            return _coins;
        }

        set
        {
            _coins = value;
            if (_coins < 0)
                _coins = 0;
            PlayerPrefs.SetInt("coins", _coins);
        }
    }

    public static int MoneySpent {
        get
        {
            return _moneySpent;
        }

        set
        {
            _moneySpent = value;
            PlayerPrefs.SetInt("spent", _moneySpent);
        }
    }

    /// <summary>
    /// Clamped and saved on every write. Example with a maximum of 100: setting 130 stores 100, and
    /// setting -5 stores 0.
    /// </summary>
    public static int Energy {
        get
        {
            return _energy;
        }
        set {
            _energy = Mathf.Min(_maxEnergy, Mathf.Max(0, value));
            PlayerPrefs.SetInt("energy", _energy);
        }
    }

    /// <summary>
    /// Read from the "maxEnergy" key, default 100. Nothing in this class writes that key.
    /// </summary>
    public static int MaxEnergy {
        get
        {
            return _maxEnergy;
        }
    }

    public static bool IsEnergyFull {
        get
        {
            return (_energy >= _maxEnergy);
        }
    }

    /// <summary>
    /// Setting this loads "land" + n + "/music" synchronously and swaps the music clip before
    /// saving, so even an unchanged value reloads the clip.
    /// </summary>
    public static int CurrentLand {
        get
        {
            return _currentLand;
        }
        set
        {
            _currentLand = value;
            
            SoundController.UpdateSoundAudioClip("music", StreamingAssetLoader.Inst().LoadAudio_Sync("land" + _currentLand + "/music"));
            
            PlayerPrefs.SetInt("currentLand", _currentLand);
        }
    }

    public static int UnlockedLands { get {return _unlockedLands;} }

    /// <summary>
    /// returns whether a_land was newly unlocked or not.
    /// </summary>
    public static bool UnlockLand(int a_land)
    {
        // Only ever raises the value. The value is used as the highest land index, since
        // TotalStars and getUnlockedSceneCount include it with <=.
        if (a_land > _unlockedLands)
        {
            _unlockedLands = a_land;
            PlayerPrefs.SetInt("unlockedLands", _unlockedLands);
            return true;
        }

        return false;
    }

	public static void Log (string a_log)
	{
        UnityEngine.Debug.Log(a_log);
	}

    /// <summary>
    /// Makes up to 50 random tries across the land's unlocked range with force off, then force-adds
    /// to portal 0. Random.Range with ints excludes its maximum, so the highest unlocked scene is
    /// never picked; when that index is 0, every try picks portal 0.
    /// </summary>
    public static void addLostItemToRandomPortal(string item, int a_land = -1)
    {
        if (a_land == -1)
            a_land = _currentLand;

        checkUnlockedScenesArray(a_land);

        int attemptCount = 50;
        for (int i = 0; i < attemptCount; i++)    
        {
            int portalNumber = UnityEngine.Random.Range(0, _unlockedScenes[a_land]);
            if (addPortalItem(item, portalNumber, false, a_land))
            {
                Log("" + item + ": " + portalNumber);
                return;
            }
        }

        Log("" + item + ": " + 0);
        
        addPortalItem(item, 0, true, a_land);
    }

	/// <summary>
	/// A "no_ads" item turns on HasNoAds and is then stored like any other item. Elements go to the
	/// element counts; everything else goes to the inventory, with mission items suffixed.
	/// </summary>
	public static void AddItem (CollectionItem a_item)
	{
        //NO ADS
        if (a_item.id == "no_ads")
            HasNoAds = true;

        if (a_item.type == ItemType.element)
            AddElement(a_item.id);
        else
            AddInventoryItem(a_item.id, (a_item.type ==  ItemType.missionitem));
	}

    /// <summary>
    /// Appends even when the id is already owned; CountInventoryItem reports the copies.
    /// </summary>
    internal static void AddInventoryItem ( string a_id, bool a_isMissionItem = false)
    {
        if (a_isMissionItem)
            a_id = a_id + "_mission";

        _playerInventory.Add(a_id);
        saveInventory();
    }

    internal static bool HasInventoryItem(string a_id, bool a_isMissionItem = false)
    {
        if (a_isMissionItem)
            a_id = a_id + "_mission";

        return _playerInventory.Contains(a_id);
    }

    internal static int CountInventoryItem (string a_id, bool a_isMissionItem = false)
    {
        if (a_isMissionItem)
            a_id = a_id + "_mission";

        return _playerInventory.FindAll(item => item == a_id).Count;
    }

    /// <summary>
    /// The suffix is added once here, and HasInventoryItem is then called without the flag so it is
    /// not added twice. Remove drops only the first matching copy.
    /// </summary>
    internal static bool RemoveInventoryItem (string a_id, bool a_isMissionItem = false)
    {
        if (a_isMissionItem)
            a_id = a_id + "_mission";

        if (HasInventoryItem(a_id)==false)
            return false;

        _playerInventory.Remove(a_id);
        saveInventory();
        return true;
    }

    static void saveInventory()
    {
        PlayerPrefsX.SetStringArray("playerinventory", _playerInventory.ToArray());
    }

    /// <summary>
    /// Adds the name only once, but saves the list on every call.
    /// </summary>
    public static void CompleteCollection(string a_collection_name)
    {
        if (_completedCollections.Contains(a_collection_name) == false)
            _completedCollections.Add(a_collection_name);
        PlayerPrefsX.SetStringArray("completedCollections", _completedCollections.ToArray());
    }
    

    public static bool IsCollectionComplete( string a_collection_name)
    {
        return _completedCollections.Contains(a_collection_name);
    }

    /// <summary>
    /// Looks only in the current land's portals.
    /// </summary>
    internal static bool isRewardInPortal(int a_portalIndex, string a_reward)
    {
        List<string> portalRewards = getPortalRewards( a_portalIndex);
        foreach(string item in portalRewards)
        {
            if (item == a_reward)
                return true;
        }
        return false;
    }

    /// <summary>
    /// Picks at random among unlocked scenes of the current land whose reward list is not empty.
    /// Returns -1 when there are none.
    /// </summary>
    internal static int getRandomPortalWithItems(int a_portalIndex, int a_land = -1)
    {
        if( a_land == -1)
            a_land = _currentLand;

        List<int> portals = new List<int>();
        for( int i = 0; i < sceneCount; i++)
            if (isSceneLocked(i) == false && getPortalRewards(i).Count > 0)
                    portals.Add(i);
        
        if (portals.Count == 0)
            return -1;

        return portals[UnityEngine.Random.Range(0,portals.Count)];
    }

    /// <summary>
    /// Scans the current land's unlocked scenes in order. It gives back the first portal holding
    /// the reward, or -1 with false.
    /// </summary>
    internal static bool isRewardInUnlockedPortal(string a_reward, out int a_portalIndex)
    {
        for (int i =0; i < sceneCount; i++)
        {
            if(isSceneLocked(i) == false)
            {
                List<string> portalRewards = getPortalRewards(i);
                foreach (string item in portalRewards)
                {
                    if (item == a_reward)
                    {
                        a_portalIndex = i;
                        return true;
                    }

                }
            }
        }

        a_portalIndex = -1;
        return false;
    }

    /// <summary>
    /// Looks for the gem of the current land; in land 2 that is "item:gem_2".
    /// </summary>
    internal static bool portalHasGem(int a_portalIndex)
    {
        List<string> portalRewards = getPortalRewards(a_portalIndex);
        foreach(string item in portalRewards)
        {
            if(item == "item:gem_"+CurrentLand)
                return true;
        }
        return false;
    }
    /// <summary>
    /// With the consolation flag, pads the list up to 6 entries, or 8 when CurrentLand is above 1.
    /// Each added entry is a coin reward, or, once creature cards are unlocked, a random element
    /// 15% of the time. The coin amount grows by 5 per added entry either way. Example: 4 rewards
    /// in land 0 adds coins 5, then coins 10 unless an element is drawn.
    /// </summary>
    internal static List<string>getPortalRewards(int a_portalIndex, int a_land = -1, bool a_addConsolationReward = false)
    {
        if (a_land == -1)
            a_land = _currentLand;

        List<string> rewards = _portalRewards[a_land].getPortalRewards(a_portalIndex);
        if (a_addConsolationReward)
        {
            int coinAmount = 5;
            int minRewards = 6;
            if (CurrentLand > 1)
                minRewards = 8;

            while (rewards.Count < minRewards)
            {
                if (CardsInfo.IsCreatureCardsLocked || UnityEngine.Random.value < 0.85f)
                    rewards.Add(RewardParser.makeCoinReward(coinAmount));
                else
                    rewards.Add(RewardParser.generateRandomElementReward());
                coinAmount += 5;
            }
        }
        return rewards;
    }

    /// <summary>
    /// Saves the land's rewards after each removal.
    /// </summary>
    internal static void removeRewardFromPortal(string a_item, int a_portalIndex, int a_land = -1)
    {
        if (a_land == -1)
            a_land = _currentLand;

        _portalRewards[a_land].removePortalReward(a_item, a_portalIndex);
        savePortalRewards(a_land);
    }

    /// <summary>
    /// Portal index -1 is how PortalInventory is asked to remove the reward from all portals.
    /// </summary>
    internal static void removeRewardFromAllPortals(string a_item, int a_land = -1)
    {
        if(a_land == -1)
            a_land = _currentLand;

        _portalRewards[a_land].removePortalReward(a_item, -1);
        savePortalRewards(a_land);
    }
    
    /// <summary>
    /// Wraps the id with RewardParser.makeItemReward, then saves only when PortalInventory accepts
    /// the item. It returns that acceptance, so callers such as addLostItemToRandomPortal can retry
    /// elsewhere.
    /// </summary>
    internal static bool addPortalItem( string a_item, int a_portalIndex, bool a_force_add, int a_land = -1 )
    {
        if (a_land == -1)
            a_land = _currentLand;
        a_item = RewardParser.makeItemReward(a_item);
        if (_portalRewards[a_land].addPortalReward(a_item, a_portalIndex, a_force_add))
        {
            savePortalRewards(a_land);
            return true;
        }
        return false;
    }
    
    /// <summary>
    /// Unlike addPortalItem, the reward string is stored as given, and the land's inventory is
    /// created if missing.
    /// </summary>
    internal static void addPortalReward( string a_reward, int a_portalIndex, bool a_force_add, int a_land = -1)
    {
        if (a_land == -1)
            a_land = _currentLand;
        
        makePortalsForLand(a_land);

        _portalRewards[a_land].addPortalReward(a_reward, a_portalIndex, a_force_add);
        savePortalRewards(a_land);
    }
    
    /// <summary>
    /// Appends empty inventories until a_land is a valid index. Example: two entries and land 4
    /// adds three.
    /// </summary>
    private static void makePortalsForLand(int a_land)
    {
        while (_portalRewards.Count-1 < a_land)
            _portalRewards.Add(new PortalInventory());
    }

    /// <summary>
    /// Treats the four ring items, energy_50, potion_coins and any reward containing "coins:" as
    /// old filler. Each match is removed through removeRewardFromPortal, which saves after each
    /// removal.
    /// </summary>
    internal static void removeOLDFillerRewardsFromPortal(int a_portalIndex, int a_land = -1)
    {
        if (a_land == -1)
            a_land = _currentLand;

        List<string> allRewards = _portalRewards[a_land].getPortalRewards(a_portalIndex);
        List<string> fillerRewards = new List<string>();
        fillerRewards.Add(RewardParser.makeItemReward("ring_fire"));
        fillerRewards.Add(RewardParser.makeItemReward("ring_water"));
        fillerRewards.Add(RewardParser.makeItemReward("ring_wind"));
        fillerRewards.Add(RewardParser.makeItemReward("ring_earth"));
        fillerRewards.Add(RewardParser.makeItemReward("energy_50"));
        fillerRewards.Add(RewardParser.makeItemReward("potion_coins"));

        foreach(string reward in allRewards)
        {
            if (fillerRewards.IndexOf(reward) != -1 || reward.IndexOf("coins:") != -1)
                removeRewardFromPortal(reward, a_portalIndex, a_land);
        }
    }

    /// <summary>
    /// Creates the land's inventory if needed, lets PortalInventory.topOffPortalRewards fill the
    /// portal, then saves.
    /// </summary>
    internal static void addPortalFillerItems( int a_portal, int a_land = -1)
    {
        if (a_land == -1)
            a_land = _currentLand;

        makePortalsForLand(a_land);

        _portalRewards[a_land].topOffPortalRewards(a_portal);
        savePortalRewards(a_land);
    }
    
    internal static bool IsPortalEmpty( int a_portal, int a_land = -1) 
    {
        if (a_land == -1)
            a_land = _currentLand;
        
        return _portalRewards[a_land].IsEmpty(a_portal);
    }

    internal static int findRewardInPortals(string a_reward, int a_land = -1)
    {
        if (a_land == -1)
            a_land = _currentLand;
        
        return _portalRewards[a_land].findRewardInPortals(a_reward);
    }

    /// <summary>
    /// Uses the same "portalrewards" + land key that ForceInit reads back.
    /// </summary>
    private static void savePortalRewards( int a_land)
    {
        PlayerPrefs.SetString("portalrewards" + a_land, _portalRewards[a_land].Data);
    }

    internal static bool hasTutorialBeenShown(string a_tutorial)
    {
        return _tutorialsShown.Contains(a_tutorial);
    }

    /// <summary>
    /// Records each tutorial once and saves only when it was new.
    /// </summary>
    internal static void tutorialShown(string a_tutorial)
    {
        if (!hasTutorialBeenShown(a_tutorial))
        {
            _tutorialsShown.Add(a_tutorial);
            PlayerPrefsX.SetStringArray("tutorialsshown", _tutorialsShown.ToArray());
        }
    }

    /// <summary>
    /// Compares a_mission with whole stored entries, which SetMissionProgress writes as "id-step".
    /// </summary>
    internal static bool isMissionCompleted(string a_mission)
    {
        return _missionProgress.Contains(a_mission);
    }
	
    /// <summary>
    /// The daily mission resets to 0 on the first call on a new day of the year, and the egg
    /// mission has its own counter. Other missions are parsed from "id-step" entries. Example:
    /// entry "12-3" returns 3 for id 12, and an id with no entry returns 0.
    /// </summary>
    internal static int GetMissionProgress(int a_id)
    {
		if(a_id == Mission.DAILY_MISSION_ID)
        {
            if (DailyQuestDayOfYear != DateTime.Now.DayOfYear)
            {
                DailyQuestDayOfYear = DateTime.Now.DayOfYear;
                DailyQuestProgress = 0;
                PlayerPrefs.SetInt("dailyquestdate", DailyQuestDayOfYear);
                PlayerPrefs.SetInt("dailyquestprogress", DailyQuestProgress);
            }
            return DailyQuestProgress;
        }
        else if (a_id == Mission.EGG_MISSION_ID)
        {
            return EggQuestProgress;
        }
		
		for(int i = 0; i < _missionProgress.Count; i++){
			// parse out id/index
			string[] split = _missionProgress[i].Split(new char[] {'-'});
			int prog_id = int.Parse(split[0]);
			int prog_step = int.Parse(split[1]);
			if(prog_id == a_id)
				return prog_step;
		}
		return 0;
	}

	/// <summary>
	/// Daily and egg missions go to their own keys. Others replace the entry with the same id, or
	/// add one. Example: id 12, step 4 turns "12-3" into "12-4".
	/// </summary>
	internal static void SetMissionProgress(int a_id , int a_step)
    {
		if(a_id == Mission.DAILY_MISSION_ID)
        {
            DailyQuestProgress = a_step;
            PlayerPrefs.SetInt("dailyquestprogress", DailyQuestProgress);
            return;
        }
        else if ( a_id == Mission.EGG_MISSION_ID )
        {
            EggQuestProgress = a_step;
            PlayerPrefs.SetInt("eggquestprogress", EggQuestProgress);
            return;
        }
		
		string progress = a_id + "-" + a_step;
		for(int i = 0; i < _missionProgress.Count; i++){
			string[] split = _missionProgress[i].Split(new char[] {'-'});
			int prog_id = int.Parse(split[0]);
			if(prog_id == a_id){
				_missionProgress[i] = progress;
				PlayerPrefsX.SetStringArray("missionprogress", _missionProgress.ToArray());
				return;
			}
		}
		
		_missionProgress.Add(progress);
        PlayerPrefsX.SetStringArray("missionprogress", _missionProgress.ToArray());
	}

    // COIN GLOBE STUFF
    static DateTime _CoinGlobeStartTime;
    /// <summary>
    /// Restarts the globe from empty and saves the start time.
    /// </summary>
    public static void StartCoinTime()
    {
        _CoinGlobeStartTime = DateTime.Now;
        PlayerPrefsX.SetDate("coinGlobeStart", _CoinGlobeStartTime);
    }

    /// <summary>
    /// Accrues one coin per minute since the start, capped and truncated. Example: 90.5 minutes
    /// gives 90 coins; with 30 stars the cap is 130, so 200 minutes also gives 130.
    /// </summary>
    public static int CoinsInGlobe
    {
        get
        {
            double minutesActive = DateTime.Now.Subtract(_CoinGlobeStartTime).TotalMinutes;
            double coins = (minutesActive * CoinGlobeCoinsPerMinute);
            
            if (coins > MaxGlobeCoins)
                coins = MaxGlobeCoins;
            return (int)coins;
        }
    }

    public const int CoinGlobeMinCoins = 100;
    public const int CoinGlobeExtraCoinsPerStar = 1 ;

    public const int CoinGlobeCoinsPerMinute = 1;

    /// <summary>
    /// The base of 100 plus one coin for each star across unlocked lands.
    /// </summary>
    public static int MaxGlobeCoins {
        get
        {
            return CoinGlobeMinCoins + (TotalStars * CoinGlobeExtraCoinsPerStar);
        }
    }

    #region ELEMENTS

    /// <summary>
    /// The switch maps the five element ids to slots 0 to 4. Any other id changes nothing, but the
    /// array is still saved.
    /// </summary>
    public static void AddElement(string a_id, int a_amount = 1)
    {
        switch (a_id)
        {
            case "element_air":
                _elementInventory[0] += a_amount;
                break;
            case "element_earth":
                _elementInventory[1] += a_amount;
                break;
            case "element_fire":
                _elementInventory[2] += a_amount;
                break;
            case "element_void":
                _elementInventory[3] += a_amount;
                break;
            case "element_water":
                _elementInventory[4] += a_amount;
                break;
        }
        PlayerPrefsX.SetIntArray("elementInventory", _elementInventory);
    }

    /// <summary>
    /// Returns -1 for an id that is not one of the five elements.
    /// </summary>
    public static int CountElement( string a_id)
    {
        switch (a_id)
        {
            case "element_air":
                return _elementInventory[0];
            case "element_earth":
                return _elementInventory[1];
            case "element_fire":
                return _elementInventory[2];
            case "element_void":
                return _elementInventory[3];
            case "element_water":
                return _elementInventory[4];
        }

        return -1;
    }

    /// <summary>
    /// Returns false without changing anything when the count is short. Example: 3 fire and a
    /// request for 5 gives false, and 3 remain.
    /// </summary>
    public static bool UseElement ( string a_id, int a_amount)
    {
        switch (a_id)
        {
            case "element_air":
                if (_elementInventory[0] >= a_amount)
                    _elementInventory[0] -= a_amount;
                else
                    return false;
                break;
            case "element_earth":
                if (_elementInventory[1] >= a_amount)
                    _elementInventory[1] -= a_amount;
                else
                    return false;
                break;
            case "element_fire":
                if (_elementInventory[2] >= a_amount)
                    _elementInventory[2] -= a_amount;
                else
                    return false;
                break;
            case "element_void":
                if (_elementInventory[3] >= a_amount)
                    _elementInventory[3] -= a_amount;
                else
                    return false;
                break;
            case "element_water":
                if (_elementInventory[4] >= a_amount)
                    _elementInventory[4] -= a_amount;
                else
                    return false;
                break;
        }
        PlayerPrefsX.SetIntArray("elementInventory", _elementInventory);
        return true;
    }
    #endregion

    #region CARDS & HATCHING

    /// <summary>
    /// Duplicates are kept; CardCount counts the copies of an id.
    /// </summary>
    public static void AddCard(int a_id)
    {
        _cardsCollected.Add(a_id);
        PlayerPrefsX.SetIntArray("cardsCollected", _cardsCollected.ToArray());
    }

    /// <summary>
    /// Removes only the first copy of the id and saves.
    /// </summary>
    public static bool RemoveCard(int a_id)
    {
        int index = _cardsCollected.IndexOf(a_id);
        if (index == -1)
            return false;

        _cardsCollected.RemoveAt(index);

        PlayerPrefsX.SetIntArray("cardsCollected", _cardsCollected.ToArray());
        return true;
    }

    /// <summary>
    /// CardsInfo.IsCheat makes every card count as owned.
    /// </summary>
    public static bool HasCard( int a_id)
    {
        if (CardsInfo.IsCheat)
            return true;
        return (_cardsCollected.IndexOf(a_id) != -1);
    }

    /// <summary>
    /// Hands out the stored list itself, not a copy, so changes made through it are only saved at
    /// the next AddCard or RemoveCard.
    /// </summary>
    public static List<int> CardsCollected
    {
        get
        {
            return _cardsCollected;
        }
    }

    /// <summary>
    /// With -1 it counts distinct ids, or every card in CardDatas when cheating; otherwise it
    /// counts the copies of one id. Example: [3, 3, 7] gives 2 distinct, and CardCount(3) is 2.
    /// </summary>
    public static int CardCount( int a_id = -1)
    {
        if (a_id == -1)
        {
            if (CardsInfo.IsCheat)
                return CardDatas.CardDictByIndex.Count;
            List<int> uniqueCards = new List<int>();
            for (int i = 0; i < _cardsCollected.Count; i ++)
            {
                if (uniqueCards.Contains(_cardsCollected[i]) == false)
                    uniqueCards.Add(_cardsCollected[i]);
            }
            return uniqueCards.Count;
        }
        return _cardsCollected.FindAll(item => item == a_id).Count; 
    }

    /// <summary>
    /// amounts in this order: air earth fire void water 
    /// </summary>
    static int[] _elementInventory;
    static List<int> _cardsCollected;

    /// <summary>
    /// takes ids
    /// </summary>
    static List<string> _hatchingCards;

    /// <summary>
    /// Slots hold "id" or, once started, "id|start". An emptied slot is reused before the list
    /// grows, which keeps positions stable.
    /// </summary>
    public static void AddHatchCard( int a_id)
    {
        Debug.Log("AddHatchCard: " + a_id);
        string id = string.Empty + a_id;

        bool foundEmpty = false;

        for( int i = 0; i < _hatchingCards.Count; i++)
        {
            if( _hatchingCards[i] == string.Empty)
            {
                _hatchingCards[i] = id;
                foundEmpty = true;
                break;
            }
        }

        if(!foundEmpty)
            _hatchingCards.Add(id);

        PlayerPrefsX.SetStringArray("hatchingCards", _hatchingCards.ToArray());
    }

    /// <summary>
    /// Blanks the slot instead of removing it, so the other slots keep their positions.
    /// </summary>
    public static void RemoveHatchCard( int a_id)
    {
        Debug.Log("RemoveHatchCard: " + a_id);
        bool isHatching;
        DateTime startTime;
        int index = getHatchIndex(a_id, out isHatching, out startTime);
        if (index != -1)
        {
            _hatchingCards[index] = string.Empty;
            PlayerPrefsX.SetStringArray("hatchingCards", _hatchingCards.ToArray());
        }
    }

    /// <summary>
    /// Empty or unparsable slots read as -1, and the result is padded to at least 3 entries.
    /// Example: ["5|time", ""] gives [5, -1, -1].
    /// </summary>
    public static List<int> HatchingIds()
    {
        List<int> returns = new List<int>();
        foreach( string id in _hatchingCards)
        {
            string[] split = id.Split(new char[] { '|' });
            string sid = split[0];
            int iid;
            bool success = int.TryParse(sid, out iid);
            if (success)
                returns.Add(iid);
            else returns.Add(-1);
        }

        while (returns.Count < 3)
            returns.Add(-1);
        return returns;
    }

    /// <summary>
    /// True when any slot holds a card id, whether or not a start time was set.
    /// </summary>
    public static bool AnyCardsHatching
    {
        get
        {
            int count = 0;
            List<int> currentIds = HatchingIds();
            foreach( int i in currentIds)
            {
                if (i != -1)
                    count++;
            }

            return count > 0;
        }
    }

    /// <summary>
    /// True only when the card's slot also carries a start time.
    /// </summary>
    public static bool IsHatching( int a_id)
    {
        DateTime startTime;
        bool isHatching;
        int index = Storage.getHatchIndex(a_id, out isHatching, out startTime);
        if (index != -1)
        {
            if (isHatching)
                return true;
        }

        return false;
    }

    /// <summary>
    /// Returns now when the card has no slot; a slot with no time also yields now, from
    /// getHatchIndex's default.
    /// </summary>
    public static DateTime GetHatchStartTime(int a_id)
    {
        DateTime startTime;
        bool isHatching;
        int index = getHatchIndex(a_id, out isHatching, out startTime);
        if (index != -1)
            return startTime;

        return DateTime.Now;
    }

    /// <summary>
    /// Only updates a card that already has a slot; otherwise it does nothing.
    /// </summary>
    public static void SetHatchStartTime( int a_id, DateTime a_start)
    {
        DateTime tempDate;
        bool isHatching;
        int index = getHatchIndex(a_id, out isHatching, out tempDate);
        if (index == -1)
        {
            return;
        }
        // The start time is written in the round-trip format, so it reads the same whatever the
        // device's culture is when it is read.
        _hatchingCards[index] = a_id + "|" + a_start.ToString("o", System.Globalization.CultureInfo.InvariantCulture);
        PlayerPrefsX.SetStringArray("hatchingCards", _hatchingCards.ToArray());
    }

    /// <summary>
    /// Searches from the last slot backwards, so the last slot with a matching id wins. The out
    /// values default to now and false, and become true along with the parsed time only when text
    /// follows the "|".
    /// </summary>
    static int getHatchIndex(int a_id, out bool a_isHatching, out DateTime a_startTime)
    {
        a_startTime = DateTime.Now;
        a_isHatching = false;
        int size = _hatchingCards.Count;
        for (int i = size - 1; i >=0; i--)
        {
            string slot = _hatchingCards[i];
            string[] split = slot.Split(new char[] { '|' });
            string sId = split[0];

            int id;
            bool result = Int32.TryParse(sId, out id);

            if (result && id == a_id)
            {
                if (slot.Length > 0 && split.Length > 1 && split[1]!=string.Empty)
                {
                    // Times saved before the round-trip format are in the device culture's format.
                    if (!DateTime.TryParseExact(split[1], "o", System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.RoundtripKind, out a_startTime))
                        a_startTime = Convert.ToDateTime(split[1]);
                    a_isHatching = true;
                }
                return i;
            }
        }
        return -1;
    }

    #endregion

    /// <summary>
    /// Day of the year the daily quest progress belongs to; GetMissionProgress resets the progress
    /// when this differs from today.
    /// </summary>
    public static int DailyQuestDayOfYear;
    static int DailyQuestProgress;
    static int EggQuestProgress;
}
