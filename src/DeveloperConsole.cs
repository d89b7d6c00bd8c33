/*
 * Drives a debug menu whose buttons set cheat flags, clear progress, import preferences from a
 * pasted code, or return to the map. Most unlock and test actions also set Storage.IsCheat and
 * refresh the notification, so the cheat banner stays current. On start it checks the expected
 * streaming-asset files for each land and scene. TestFile gathers the names of any that are
 * missing in _missingFiles, and their count is shown.
 */
using System.Collections.Generic;
using System.IO;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class DeveloperConsole : MonoBehaviour
{
    public GameObject Notification;
    public TextMeshProUGUI MissingFiles;
    public Toggle CardsComplete;
    public GameObject CodeInputScreen;
    public Text CodeText;

    private List<string> _missingFiles;

    private void Start()
    {
        CodeInputScreen.SetActive(false);
        Track.Event("dev_menu_open");
        setCheatNotification();
        setFilesMissing();
        // The toggle mirrors the current card flag; onCardsComplete writes it back without setting
        // Storage.IsCheat.
        CardsComplete.isOn = CardsInfo.IsCheat;
    }

    private void setCheatNotification()
    {
        Notification.SetActive(Storage.IsCheat);
    }

    public void onClearProgress()
    {
        Storage.ClearAll();
        Application.Quit();
    }

    public void onUnlockAllPortals()
    {
        Storage.unlockScene(19, -1);
        Storage.IsCheat = true;
        setCheatNotification();
    }

    public void onUnlockAllLands()
    {
        Storage.UnlockLand(Storage.setCount - 1);
        Storage.IsCheat = true;
        setCheatNotification();
    }

    public void onRemoveAds()
    {
        Storage.HasNoAds = true;
        Storage.IsCheat = true;
        setCheatNotification();
    }

    public void onSkipHO()
    {
       CoreGameData.SkipCoreGame = true;
        Storage.IsCheat = true;
        setCheatNotification();
    }

    public void onQuestTestMode()
    {
        MissionQueueController.TestMode = true;
        Storage.IsCheat = true;
        setCheatNotification();
    }

    public void onDiggerTestMode()
    {
        MissionQueueController.DiggerTestMode = true;
        Storage.IsCheat = true;
        setCheatNotification();
    }

    public void ShowAdjoeOfferWall()
    {
        AdJoeHandler.Show();
    }

    public void onPlayThisLand()
    {
        SceneController.isTestRun = true;
        Storage.IsCheat = true;
        setCheatNotification();
    }

    public void onDownloadBeta()
    {
        PlayerPrefsX.SetBool("downloadBeta", true);
        Storage.IsCheat = true;
        setCheatNotification();
        Application.Quit();
    }

    public void onCardsComplete(Toggle a_toggle)
    {
        CardsInfo.IsCheat = a_toggle.isOn;
    }

    public void onClose()
    {
        SceneManager.LoadScene("map");
    }

    public void OnApply()
    {
        // Hands the typed text to SerializePlayerPrefs, then quits the app.
        SerializePlayerPrefs.loadPlayerPref(CodeText.text);
        Application.Quit();
    }

    public void OnCodeInput()
    {
        CodeInputScreen.SetActive(true);
    }

    private void setFilesMissing()
    {
        // Recreated on each call, so the count shown reflects only this check; TestFile needs it
        // to exist.
        _missingFiles = new List<string>();

        TestFile("ItemsAndCollections.xml");
        var transFileExists = TestFile("Translations.xml");

        // ii reads the set count once. Each land is checked for music and map, and then four files
        // per scene index; 2 lands with 20 scenes make 2 × (2 + 80) = 164 checks.
        for (int i = 0, ii = SetCounter.getSetCount(); i < ii; i++)
        {
            TestFile("land" + i + "/music.mp3");
            TestFile("land" + i + "/map.png");

            for (int j = 0; j < Storage.sceneCount; j++)
            {
                TestFile("land" + i + "/" + j + ".xml");
                TestFile("land" + i + "/bg" + j + ".jpg");
                TestFile("land" + i + "/Scene" + j + ".png");
                TestFile("land" + i + "/Scene" + j + ".xml");
            }
        }

        var questCharExists = TestFile("questcharacters/QuestCharacters.xml");

        // Character images are checked only when the config file exists, and only for characters
        // whose LoadFromStreamingAssets is false.
        if (questCharExists)
        {
            foreach (var character in MissionCharactersConfig.Characters)
            {
                if (!character.LoadFromStreamingAssets)
                {
                    TestFile("questcharacters/" + character.File + ".png");
                }
            }
        }

        MissingFiles.text = "Missing Data Files: " + _missingFiles.Count;

        // Red marks any shortfall; the color is not set back when nothing is missing.
        if (_missingFiles.Count > 0)
        {
            MissingFiles.color = Color.red;
        }
    }

    /// <summary>
    /// Returns whether the file exists, and records and logs a missing one in _missingFiles.
    /// </summary>
    private bool TestFile(string a_fileName)
    {
        bool exists = StreamingAssetLoader.Inst().doesFileExist(a_fileName);

        if (!exists)
        {
            _missingFiles.Add(a_fileName);
            Debug.Log("<color=red>Missing file: " + a_fileName + "</color>");
        }

        return exists;
    }
}
