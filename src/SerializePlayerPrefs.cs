/*
 * Converts the saved PlayerPrefs values to a portable text string and back. Reading
 * PlayerPrefsString copies each listed key into a fresh StorageData, turns it into JSON, gzips the
 * UTF-8 bytes with lzip and Base64-encodes them. loadPlayerPref undoes those steps in reverse and
 * writes each field back under the same key. Both directions pass through the static _sd field, so
 * the two key lists must stay in step.
 */
using System;
using System.Text;
using UnityEngine;

public class SerializePlayerPrefs {
  /// <summary>
  /// Working snapshot shared by both directions; each export and each import assigns a new object
  /// here before the copy helpers fill or read it.
  /// </summary>
  static StorageData _sd;

  static public string PlayerPrefsString {
    get {
      // A fresh object is needed because PlayerPrefsToStorageData appends to portalrewards;
      // reusing the last snapshot would stack old entries onto the new ones.
      _sd = new StorageData();
      PlayerPrefsToStorageData();

      string jsonString = JsonUtility.ToJson(_sd);

      byte[] toZip = System.Text.Encoding.UTF8.GetBytes(jsonString);

      // The output buffer is the input length plus 18 bytes; lzip.gzip returns how many bytes it
      // wrote, and only that many are encoded below.
      byte[] compressed = new byte[toZip.Length + 18];

      int len = lzip.gzip(toZip, compressed, 9, true, true);

      // The export format is Base64 of gzip of UTF-8 JSON, which loadPlayerPref expects in exactly
      // that nesting.
      jsonString = Convert.ToBase64String(compressed, 0, len);

      return jsonString;
    }
  }

  public static void loadPlayerPref(string a_zippedBase64) {
    // Throws FormatException on text that is not valid Base64, before any PlayerPrefs key is
    // touched.
    byte[] fromString = Convert.FromBase64String(a_zippedBase64);

    // lzip reports the uncompressed length, which sizes the buffer exactly so the UTF-8 decode
    // sees no trailing zero bytes.
    int uncompressedSize = lzip.gzipUncompressedSize(fromString);

    byte[] uncompressed = new byte[uncompressedSize];

    lzip.unGzip(fromString, uncompressed, true, true);

    string jsonString = System.Text.Encoding.UTF8.GetString(uncompressed);
    // Fields absent from the JSON keep StorageData's defaults and are then written to PlayerPrefs
    // as those defaults.
    _sd = JsonUtility.FromJson<StorageData>(jsonString);

    StorageDataToPlayerPrefs();
    Debug.Log(jsonString);
  }

  /// <summary>
  /// Writes each snapshot field back under the key it was read from, using PlayerPrefsX for bools,
  /// arrays and dates.
  /// </summary>
  static void StorageDataToPlayerPrefs() {
    PlayerPrefs.SetInt("dailyquestdate", _sd.dailyquestdate);
    PlayerPrefs.SetInt("version", _sd.version);
    PlayerPrefs.SetInt("sessioncount", _sd.sessioncount);
    PlayerPrefs.SetString("lastEnergyUpdate", _sd.lastEnergyUpdate);
    PlayerPrefs.SetInt("scenesStarted", _sd.scenesStarted);
    PlayerPrefs.SetInt("coins", _sd.coins);
    PlayerPrefs.SetInt("spent", _sd.spent);
    PlayerPrefs.SetInt("energy", _sd.energy);
    PlayerPrefs.SetInt("currentLand", _sd.currentLand);
    PlayerPrefs.SetInt("unlockedLands", _sd.unlockedLands);

    // One key per list entry, portalrewards0, portalrewards1 and so on; an empty list writes none.
    for (int i = 0; i < _sd.portalrewards.Count; ++i) {
      PlayerPrefs.SetString("portalrewards" + i, _sd.portalrewards[i]);
    }

    PlayerPrefs.SetInt("dailyquestprogress", _sd.dailyquestprogress);
    PlayerPrefs.SetInt("eggquestprogress", _sd.eggquestprogress);

    PlayerPrefs.SetFloat("sfxVolume", _sd.sfxVolume);
    PlayerPrefs.SetFloat("musicVolume", _sd.musicVolume);

    PlayerPrefs.SetInt("StreakDays", _sd.StreakDays);
    PlayerPrefs.SetInt("updateVersion", _sd.updateVersion);

    PlayerPrefsX.SetBool("rateNever", _sd.rateNever);
    PlayerPrefsX.SetBool("hasRateBeenClicked", _sd.hasRateBeenClicked);

    PlayerPrefsX.SetBool("corrupt_data", _sd.corrupt_data);

    PlayerPrefsX.SetBool("hasUnlimitedEnergy", _sd.hasUnlimitedEnergy);
    PlayerPrefsX.SetBool("hasNoAds", _sd.hasNoAds);

    PlayerPrefsX.SetStringArray("activepotions", _sd.activepotions);

    PlayerPrefsX.SetBool("isFresh", _sd.isFresh);
    PlayerPrefsX.SetBool("isCheat", _sd.isCheat);
    PlayerPrefsX.SetIntArray("unlockedScenes", _sd.unlockedScenes);
    PlayerPrefsX.SetIntArray("scenePlays", _sd.scenePlays);
    PlayerPrefsX.SetStringArray("playerinventory", _sd.playerinventory);
    PlayerPrefsX.SetStringArray("completedCollections", _sd.completedCollections);
    PlayerPrefsX.SetStringArray("tutorialsshown", _sd.tutorialsshown);
    PlayerPrefsX.SetStringArray("missionprogress", _sd.missionprogress);

    // Badge icon notfications
    PlayerPrefsX.SetBool("notificationsEnabled", _sd.notificationsEnabled);

    PlayerPrefsX.SetDate("coinGlobeStart", _sd.coinGlobeStart);

    PlayerPrefsX.SetIntArray("elementInventory", _sd.elementInventory);
    PlayerPrefsX.SetIntArray("cardsCollected", _sd.cardsCollected);
    PlayerPrefsX.SetStringArray("hatchingCards", _sd.hatchingCards);

    PlayerPrefsX.SetDate("LastPlayDate", _sd.LastPlayDate);

    PlayerPrefsX.SetBool("downloadBeta", _sd.downloadBeta);
    PlayerPrefsX.SetBool("auto_optin", _sd.auto_optin);
    PlayerPrefsX.SetBool("playerUsesUpdates", _sd.playerUsesUpdates);

    // Persists all the Set calls above in one step.
    PlayerPrefs.Save();
  }

  /// <summary>
  /// Unity's PlayerPrefs.GetInt and GetFloat return 0 for keys never set, so missing values export
  /// as zeros.
  /// </summary>
  static void PlayerPrefsToStorageData() {
    _sd.dailyquestdate = PlayerPrefs.GetInt("dailyquestdate");
    _sd.version = PlayerPrefs.GetInt("version");
    _sd.sessioncount = PlayerPrefs.GetInt("sessioncount");
    _sd.lastEnergyUpdate = PlayerPrefs.GetString("lastEnergyUpdate");
    _sd.scenesStarted = PlayerPrefs.GetInt("scenesStarted");
    _sd.coins = PlayerPrefs.GetInt("coins");
    _sd.spent = PlayerPrefs.GetInt("spent");
    _sd.energy = PlayerPrefs.GetInt("energy");
    _sd.currentLand = PlayerPrefs.GetInt("currentLand");
    _sd.unlockedLands = PlayerPrefs.GetInt("unlockedLands");

    // Reads indexed keys until the first gap: with portalrewards0, portalrewards1 and
    // portalrewards3 present, only two are added, because HasKey("portalrewards2") is false.
    for (int i = 0; PlayerPrefs.HasKey("portalrewards" + i); ++i) {
      _sd.portalrewards.Add(PlayerPrefs.GetString("portalrewards" + i));
    }

    _sd.dailyquestprogress = PlayerPrefs.GetInt("dailyquestprogress");
    _sd.eggquestprogress = PlayerPrefs.GetInt("eggquestprogress");

    _sd.sfxVolume = PlayerPrefs.GetFloat("sfxVolume");
    _sd.musicVolume = PlayerPrefs.GetFloat("musicVolume");

    _sd.StreakDays = PlayerPrefs.GetInt("StreakDays");
    _sd.updateVersion = PlayerPrefs.GetInt("updateVersion");

    _sd.rateNever = PlayerPrefsX.GetBool("rateNever");
    _sd.hasRateBeenClicked = PlayerPrefsX.GetBool("hasRateBeenClicked");

    _sd.corrupt_data = PlayerPrefsX.GetBool("corrupt_data");

    _sd.hasUnlimitedEnergy = PlayerPrefsX.GetBool("hasUnlimitedEnergy");
    _sd.hasNoAds = PlayerPrefsX.GetBool("hasNoAds");

    _sd.activepotions = PlayerPrefsX.GetStringArray("activepotions");

    _sd.isFresh = PlayerPrefsX.GetBool("isFresh");
    _sd.isCheat = PlayerPrefsX.GetBool("isCheat");
    _sd.unlockedScenes = PlayerPrefsX.GetIntArray("unlockedScenes");
    _sd.scenePlays = PlayerPrefsX.GetIntArray("scenePlays");
    _sd.playerinventory = PlayerPrefsX.GetStringArray("playerinventory");
    _sd.completedCollections = PlayerPrefsX.GetStringArray("completedCollections");
    _sd.tutorialsshown = PlayerPrefsX.GetStringArray("tutorialsshown");
    _sd.missionprogress = PlayerPrefsX.GetStringArray("missionprogress");

    // Badge icon notfications
    _sd.notificationsEnabled = PlayerPrefsX.GetBool("notificationsEnabled");

    _sd.coinGlobeStart = PlayerPrefsX.GetDate("coinGlobeStart");

    _sd.elementInventory = PlayerPrefsX.GetIntArray("elementInventory");
    _sd.cardsCollected = PlayerPrefsX.GetIntArray("cardsCollected");
    _sd.hatchingCards = PlayerPrefsX.GetStringArray("hatchingCards");

    _sd.LastPlayDate = PlayerPrefsX.GetDate("LastPlayDate");

    _sd.downloadBeta = PlayerPrefsX.GetBool("downloadBeta");

    _sd.auto_optin = PlayerPrefsX.GetBool("auto_optin");

    _sd.playerUsesUpdates = PlayerPrefsX.GetBool("playerUsesUpdates");
  }
}
