/*
 * Drives the content update screen. Start either extracts a bundled starter pack for a player who
 * has never used updates, or queues a monster archive plus numbered update archives after the
 * stored version, going straight to the start scene when nothing is left. After the player starts,
 * Update advances one file's state each frame: UpdateServer downloads, DiskUtils unzips and
 * merges, the stored version is raised, then the next file begins. Errors stop the loop and turn
 * the main button into a retry that rebuilds the queue, while CancelHandler dialogs decide whether
 * skipping is allowed.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using ICSharpCode.SharpZipLib.Zip;
using UnityEngine.Networking;
using TMPro;

public class UpdateHandler : MonoBehaviour
{
    public GameObject NextButtonGO;
    public GameObject CancelButtonGO;
    public Image ProgressBar;
    public TextMeshProUGUI Text;
    public TextMeshProUGUI ProgressLabel;
    public TextMeshProUGUI NextButton;
    public CancelHandler CancelHandler;
    public UpdateServer Server;
    private bool _isUpdating = false;
	private Color _textColour;
    /// <summary>
    /// When true the main button rebuilds the file list instead of starting downloads; set by
    /// errors and by an empty first-time list.
    /// </summary>
    private bool _retry = false;
    /// <summary>
    /// Index of the file Update is handling; it only moves forward, one step per DONE state.
    /// </summary>
    private int _downloadFileIndex;
    public static UpdateHandler Inst;
    /// <summary>
    /// A one-element array shared with UpdateServer's coroutine, which writes a 0-100 percent that
    /// Update reads each frame; in DECOMPRESSING it is read against the file's DecompressedSize
    /// instead.
    /// </summary>
    internal int[] Progress = new int[1];
    private List<DownloadFile> _downloadFiles = new List<DownloadFile>();
    public static bool fromMissionButton = false;

	/// <summary>
	/// Highest update number applied, kept in PlayerPrefs; 0 means none, and the next archive
	/// probed is always this plus one.
	/// </summary>
	public static int currentVersion
    {
        get
        {
            return PlayerPrefs.GetInt("updateVersion", 0);
        }
        set
        {
            PlayerPrefs.SetInt("updateVersion", value);
        }
    }

    public bool HasInternet = false;
    public static bool ForceServerUpdate = false;
    /// <summary>
    /// The presence of one known image file is taken as the whole monster archive being installed.
    /// </summary>
    private bool areMonstersAvailable
    {
        get
        {
            return File.Exists(DiskUtils.PersistentDataPath + "dgmons/0_0.png");
        }
    }

    /// <summary>
    /// Counts every file not DONE, including ones in error states.
    /// </summary>
    private int filesLeftToDownload
    {
        get
        {
            int filesLeftToDownload = 0;
            foreach (var downloadFile in _downloadFiles)
            {
                if (downloadFile.State != DownloadFile.FileState.DONE)
                {
                    filesLeftToDownload++;
                }
            }
            return filesLeftToDownload;
        }
    }

    void DoStarterPack()
    {
        // Success goes straight on; failure shows the unzip error with _retry set, so the next
        // press builds a normal download list.
        var success = StarterPack.Extract();
        if (success)
        {
            GotoMap();
            return;
        }

        showError("update_error_unzipping");
    }
    /// <summary>
    /// Sums sizes of WAITING files only, so the shown total covers work not yet started.
    /// </summary>
    private long bytesToDownload
    {
        get
        {
            long bytes = 0;
            foreach (var downloadFile in _downloadFiles)
            {
                if (downloadFile.State == DownloadFile.FileState.WAITING)
                {
                    bytes += downloadFile.Size;
                }
            }
            return bytes;
        }
    }

    /// <summary>
    /// True as soon as one WAITING file is marked mandatory; finished or failed files are ignored.
    /// </summary>
    public bool HasMandatoryFile
    {
        get
        {
            foreach (var downloadFile in _downloadFiles)
            {
                if (downloadFile.State == DownloadFile.FileState.WAITING)
                {
                    if (downloadFile.IsMandatory)
                    {
                        return true;
                    }
                }
            }

            return false;
        }
    }

    void Start()
    {
        gameObject.SetActive(true);
        Inst = this;
        DiskUtils.Init();
        CancelHandler.gameObject.SetActive(false);
        _textColour = Text.color;

        // Any applied update marks the player as an updates user, which rules out the starter pack
        // and can block skipping.
        if (currentVersion > 0)
        {
            PlayerPrefsX.SetBool("playerUsesUpdates", true);
        }

        // The beta flag is consumed once: this run uses beta archive names and the next launch is
        // normal again.
        if (PlayerPrefsX.GetBool("downloadBeta", false))
        {
            UpdateServer.IsBeta = true;
            PlayerPrefsX.SetBool("downloadBeta", false);
        }

        // The starter pack is used only on a fresh install: version 0, no forced or beta update,
        // and never an updates user.
        if ((currentVersion == 0) && (!ForceServerUpdate) && (!UpdateServer.IsBeta) && (PlayerPrefsX.GetBool("playerUsesUpdates", false) == false))
        {
            DoStarterPack();
        }
        else
        {
            GenerateDownloadFileList();

            // Nothing left, such as when no further archive was found and the monster image is
            // present, skips the screen.
            if (filesLeftToDownload == 0)
            {
                GotoMap();
            }
            else
            {
                prepareGuiForDownload();
            }
        }
    }

    void Update()
    {
        if (_isUpdating)
        {
            var currentFile = _downloadFiles[_downloadFileIndex];
            switch (currentFile.State)
            {
                // Download switches the state to DOWNLOADING at once, so the request is started
                // only once.
                case DownloadFile.FileState.WAITING:
                    Server.Download(currentFile);
                    break;

                case DownloadFile.FileState.DOWNLOADING:
                    ProgressLabel.text = "Downloading update " + (_downloadFileIndex + 1) + "/" + _downloadFiles.Count + " - " + Progress[0] + "%";
                    ProgressBar.fillAmount = Progress[0] / 100f;
                    break;

                case DownloadFile.FileState.DOWNLOAD_ERROR:
                    showError("update_error_text");
                    break;

                case DownloadFile.FileState.DOWNLOAD_READY:
                    ProgressLabel.text = "Processing update";
                    DiskUtils.Unzip(currentFile);
                    break;

                case DownloadFile.FileState.DECOMPRESSING:
                    // A ratio of progress to total size; e.g. 2500 of 10000 fills the bar to a
                    // quarter.
                    ProgressBar.fillAmount = (float)Progress[0] / (float)currentFile.DecompressedSize;
                    break;

                case DownloadFile.FileState.DECOMPRESS_ERROR:
                    showError("update_error_text");
                    break;

                case DownloadFile.FileState.DECOMPRESS_READY:
                    // The merge must succeed before the version is saved, so a failed merge leaves
                    // the version as it was and a retry starts from the same archive.
                    var success = DiskUtils.SlipstreamTempFolderToDataFolder();
                    if (success)
                    {
					    Debug.Log("Unzip Success");

                        // Only positive numbers move the stored version; e.g. finishing archive 4
                        // sets it to 4, so the next list starts at 5.
                        if (currentFile.UpdateVersion > 0)
                        {
                            currentVersion = currentFile.UpdateVersion;
							
                        }
                        
                        if (currentFile.UpdateVersion != -1)
                        {
                            PlayerPrefsX.SetBool("playerUsesUpdates", true);
                        }
                        TrackUpdate(true, "");
                        currentFile.State = DownloadFile.FileState.DONE;
                    }
                    else
                    {
                        showError("update_error_unzipping");
                    }
                    break;

                case DownloadFile.FileState.DONE:
                    // The next file is picked up on the following frame; after the last one the
                    // start scene is loaded.
                    _downloadFileIndex++;

                    if (_downloadFileIndex >= _downloadFiles.Count)
                    {
                        GotoMap();
                    }
                    break;
            }
        }
    }

    private void GenerateDownloadFileList()
    {
        // Flagged corrupt data resets the version to 0, so every update archive is fetched again
        // from the first.
        if (PlayerPrefsX.GetBool("corrupt_data", false))
        {
            currentVersion = 0;
        }

        _downloadFiles = new List<DownloadFile>();
        _downloadFileIndex = 0;
        
        // The monster archive is queued first, so it downloads before any numbered update.
        addMonsterFileForDownload();
        addUpdateFilesForDownload();
    }

    private void addUpdateFilesForDownload()
    {
        // Probes numbers upward and stops at the first file not WAITING; e.g. at version 3 with
        // archives 4 and 5 available, 4 and 5 are queued and 6 ends the loop.
        int updateVersion = currentVersion + 1;
        bool fileExists = true;
        
        while(fileExists)
        {
           var downloadFile = new DownloadFile(UpdateServer.UrlForUpdate(updateVersion), DiskUtils.PersistentDataPath + UpdateServer.UpdateFileName(updateVersion));
           downloadFile.UpdateVersion = updateVersion;

           if (downloadFile.State != DownloadFile.FileState.WAITING)
           {
               fileExists = false;
           }
           else
           {
               _downloadFiles.Add(downloadFile);
               updateVersion++;
           }
        }
    }

    private void addMonsterFileForDownload()
    {
        if (!areMonstersAvailable)
        {
            string fileName = "monsters.zip";
            var downloadFile = new DownloadFile("http://cdn.gamestudio.example/uhog/" + fileName, DiskUtils.PersistentDataPath + fileName, true);

            // A server or not-found error here shows the blocking connectivity dialog, yet the
            // file is still queued.
            if (downloadFile.State == DownloadFile.FileState.SERVER_ERROR || downloadFile.State == DownloadFile.FileState.FILE_NOT_FOUND)
            {
                CancelHandler.Show(this, CancelHandler.CancelState.ConnectivityErrorBlock);
            }

            _downloadFiles.Add(downloadFile);
        }
    }

    private void prepareGuiForDownload()
    {
        // A connectivity error reported by UpdateServer replaces the prompt with a dialog that
        // allows skipping only when canSkipUpdate is true.
        if (Server.ConnectivityError)
        {
            var state = CancelHandler.CancelState.ConnectivityErrorAllow;

            if (!canSkipUpdate)
            {
                state = CancelHandler.CancelState.ConnectivityErrorBlock;
            }
            CancelHandler.Show(this, state);
            return;
        }

        // Bytes become decimal megabytes; e.g. 12,500,000 bytes shows as 12.5 MB, and below 1 MB
        // the "#.0" format drops the leading zero.
        var size = (float)bytesToDownload / 1000000f;
        ProgressLabel.text = _downloadFiles.Count + " updates - Total size " + size.ToString("#.0") + " MB";
        ProgressBar.fillAmount = 0f;

        // A missing translations file at version 0 selects the first-install text.
        if (currentVersion == 0 && !StreamingAssetLoader.Inst().doesFileExist("Translations.xml", ""))
        {
            Text.text = Translations.translate("update_first");
			Text.color = _textColour;
        }
        else
        {
            Text.text = Translations.translate("update_next");
			Text.color = _textColour;
        }

        // At version 0 with nothing queued the button becomes a retry, which rebuilds the list
        // when pressed.
        if (currentVersion == 0 && _downloadFiles.Count == 0)
        {
            NextButton.text = Translations.translate("update_button_retry");
            _retry = true;
        }
        else
        {
            NextButton.text = Translations.translate("update_button_update");
            _retry = false;
        }
    }

    /// <summary>
    /// Skipping is refused only when the player already uses updates and the monster image is
    /// missing.
    /// </summary>
    private bool canSkipUpdate
    {
        get
        {
            return !(PlayerPrefsX.GetBool("playerUsesUpdates", false) && !areMonstersAvailable);
        }
    }

    public void StartDownload()
    {
        // In retry mode a press rebuilds the queue and refreshes the screen; a second press starts
        // downloading.
        if (_retry)
        {
            _retry = false;
            GenerateDownloadFileList();
            if (filesLeftToDownload == 0) GotoMap(); else prepareGuiForDownload();
            return;
        }
        
        // Buttons are hidden while updating and Cancel returns early meanwhile, so only an error
        // brings control back.
        if (!_isUpdating)
        {
            _isUpdating = true;
            showButtons(false);
        }
    }

    public void Cancel()
    {
        if (_isUpdating)
        {
            return;
        }

        // Checked first: a missing translations file at version 0 blocks cancelling whatever
        // canSkipUpdate says.
        if (currentVersion == 0 && !StreamingAssetLoader.Inst().doesFileExist("Translations.xml", ""))
        {
            CancelHandler.Show(this, CancelHandler.CancelState.NoStarterPackBlock);
        }
        else if (canSkipUpdate)
        {
            CancelHandler.Show(this, CancelHandler.CancelState.UserCancelAllow);
        }
        else
        {
            CancelHandler.Show(this, CancelHandler.CancelState.UserCancelBlock);
        }
    }

    public void TrackUpdate(bool a_success, string a_error)
    {
        // The mission button source wins when both flags are set, since it is checked last.
        string from = "automatic_update";

        if (ForceServerUpdate)
        {
            from = "map_button";
        }

        if (UpdateHandler.fromMissionButton)
        {
            from = "mission_button";
        }

        string name = "update_result";
        Dictionary<string, object> paramsDic = new Dictionary<string, object>();
        paramsDic.Add("update_version", currentVersion);
        paramsDic.Add("success", a_success);
        paramsDic.Add("from", from);
        paramsDic.Add("error", a_error);
        Track.Event(name, paramsDic);
    }

    private void GotoMap()
    {
        // Cleared here, so a run that reaches the start scene is not treated as corrupt on the
        // next launch.
        PlayerPrefsX.SetBool("corrupt_data", false);
        Translations.importSetTranslations();
        GameController.RefreshAfterUpdate();
        SceneManager.LoadScene("start");
        // Runs after the scene load is requested and starts the background check for the next
        // update.
        Server.SetIsUpdateAvailable();
    }

    public void Skip()
    {
        TrackUpdate(false, "user cancel");
        GotoMap();
    }

    /// <summary>
    /// Stops the Update loop and brings the buttons back with retry set; the rebuilt list then
    /// probes only archives above the saved version.
    /// </summary>
    private void showError(string a_errorText)
    {
        NextButton.text = Translations.translate("update_button_retry");
        ProgressLabel.text = Translations.translate("update_error_msg");
        Text.text = Translations.translate(a_errorText);
		Text.color = Color.red;
        _isUpdating = false;
        showButtons(true);
        _retry = true;
    }

    private void showButtons(bool a_show)
    {
        NextButtonGO.SetActive(a_show);
        CancelButtonGO.SetActive(a_show);
    }
}
