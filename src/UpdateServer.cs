/*
 * Talks to the content server for updates. Static helpers build archive names and URLs from the
 * app identifier, a beta prefix and a random query; GetFileSize sends an HTTP HEAD request, either
 * blocking and returning the length or asynchronously through a callback. Downloader is a
 * coroutine that fetches a file, reports percent into UpdateHandler.Progress and moves the file to
 * DOWNLOAD_READY or DOWNLOAD_ERROR. SetIsUpdateAvailable uses the async check on the next version
 * to set a static flag.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using ICSharpCode.SharpZipLib.Zip;
using System.Net;
using UnityEngine.Networking;
using System.IO;

public class UpdateServer : MonoBehaviour
{
    /// <summary>
    /// Reset by each GetFileSize call and set only on the blocking path, when no response or a
    /// non-403 error comes back.
    /// </summary>
    internal bool ConnectivityError = false;
    /// <summary>
    /// One static request and one callback field are shared with OnWebRequestReady, so only one
    /// async check can be in progress at a time.
    /// </summary>
    private static HttpWebRequest webRequest;
    private Action<long> callback;
    public static bool IsUpdateAvailable = false;

    public static bool IsBeta = false;
    public const string BASEURL = "http://cdn.gamestudio.example/uhog/";

    /// <summary>
    /// Word search builds use their own subfolder under the base URL.
    /// </summary>
    private static string ServerURL
    {
        get
        {
            if (ReleaseConfig.IsWordSearch)
            {
                return BASEURL + "_wordsearch/" + gameName + "/";
            }
            return BASEURL + gameName + "/";
        }
    }

    /// <summary>
    /// The sixth dot-separated part of the lowercased app identifier names the game folder, e.g.
    /// "a.b.c.d.e.game" gives "game", except for one listed identifier; fewer than six parts
    /// throws.
    /// </summary>
    private static string gameName
    {
        get
        {
            string identifier = Application.identifier;
            identifier = identifier.ToLower();

            if (identifier == "air.com.gamestudio.hohauntedplacesdemo")
            {
                return "hauntedplaces";
            }

            var parts = identifier.Split('.');
            identifier = parts[5];

            return identifier;
        }
    }

    /// <summary>
    /// Beta archives carry a leading underscore, e.g. _update_7.zip instead of update_7.zip.
    /// </summary>
    private static string updateBaseFileName
    {
        get
        {
            string prefix = "update_";
            if (IsBeta)
            {
                prefix = "_" + prefix;
            }
            return prefix;
        }
    }

    private static string updateExtension = ".zip";

    /// <summary>
    /// A new random value on every call, e.g. ?test0.4213, so two URLs for the same archive differ.
    /// </summary>
    private static string updateFileRandomizer
    {
        get
        {
            return "?test" + UnityEngine.Random.value;
        }
    }

    /// <summary>
    /// Only the URL gets the random suffix; UpdateFileName alone is used for the local path.
    /// </summary>
    public static string UrlForUpdate(int a_updateVersion)
    {
        return ServerURL + UpdateFileName(a_updateVersion) + updateFileRandomizer;
    }

    public static string UpdateFileName(int a_updateVersion)
    {
        return updateBaseFileName + a_updateVersion + updateExtension;
    }

    // Returns -1 if HEAD request is loading
    public long GetFileSize(string a_url, Action<long> a_callback = null)
    {
        long fileSize = 0;
        ConnectivityError = false;
        callback = a_callback;
        HttpWebResponse response = null;

        webRequest = (HttpWebRequest)WebRequest.Create(a_url);
        webRequest.Method = "HEAD";

        // With a callback the request runs asynchronously and the size arrives later through
        // OnWebRequestReady.
        if (a_callback != null)
        {
            webRequest.BeginGetResponse(new AsyncCallback(OnWebRequestReady), null);
            return -1;
        }
        else
        {

            try
            {
                response = (HttpWebResponse)webRequest.GetResponse();
            }
            catch (WebException ex)
            {
                // No response at all means the server was not reached.
                if (ex.Response == null)
                {
                    ConnectivityError = true;
                    return -1;
                }

                HttpStatusCode status = ((HttpWebResponse)ex.Response).StatusCode;

                // A 403 is not a connectivity error: it falls through with response still null and
                // the method returns 0.
                if (status != HttpStatusCode.Forbidden)
                {
                    ConnectivityError = true;
                    return -1;
                }
            }
            finally
            {
                // Only a successful response gives a length, its Content-Length, which is -1 when
                // the server sends none.
                if (response != null)
                {
                    fileSize = response.ContentLength;
                    response.Close();
                }

                webRequest = null;
            }
        }
        return fileSize;
    }

    private void OnWebRequestReady(IAsyncResult a_result)
    {
        WebResponse response = null;
        try
        {
            response = webRequest.EndGetResponse(a_result);
        }
        catch (WebException)
        {
            // Not found or no connection: the check is answered with -1.
        }
        // Any failure leaves -1, which OnGetFileSizeAsyncReady reports as no update.
        long result = -1;

        if (response != null)
        {
            result = response.ContentLength;
            response.Close();
        }

        if (callback != null)
        {
            callback(result);
        }

        // Clearing callback and request lets the next GetFileSize start fresh.
        callback = null;
        webRequest = null;
        response = null;
    }

    internal void Download(DownloadFile a_downloadFile)
    {
        // The state changes before the coroutine starts, so UpdateHandler does not call Download
        // again on the next frame.
        a_downloadFile.State = DownloadFile.FileState.DOWNLOADING;

        StartCoroutine(Downloader(a_downloadFile));
    }

    IEnumerator Downloader(DownloadFile a_downloadFile)
    {
        // The temp folder is emptied and progress reset before each new file.
        DiskUtils.CleanTempFolder();
        UpdateHandler.Inst.Progress[0] = 0;

        var www = new WWW(a_downloadFile.URL);

        while (!www.isDone)
        {
            // Progress from 0 to 1 becomes a whole percent, e.g. 0.437 becomes 43.
            UpdateHandler.Inst.Progress[0] = (int)(www.progress * 100);
            yield return null;
        }

        if (string.IsNullOrEmpty(www.error))
        {
            // The whole body is written before the state becomes DOWNLOAD_READY, so the unzip step
            // sees a complete file.
            File.WriteAllBytes(a_downloadFile.TargetFile, www.bytes);
            www.Dispose();
            UpdateHandler.Inst.Progress[0] = 100;
            a_downloadFile.State = DownloadFile.FileState.DOWNLOAD_READY;
        }
        else
        {
            Debug.Log(www.error);
            UpdateHandler.Inst.TrackUpdate(false, "download error: " + www.error);
            // This state makes UpdateHandler show the retry screen on its next frame.
            a_downloadFile.State = DownloadFile.FileState.DOWNLOAD_ERROR;
            www.Dispose();
        }
    }

    public void SetIsUpdateAvailable()
    {
        // Cleared first, so the flag stays false for non-update players and until the async answer
        // arrives.
        IsUpdateAvailable = false;

        if (PlayerPrefsX.GetBool("playerUsesUpdates", false))
        {
            // Saved here on the main thread: the answer comes on a worker thread, where PlayerPrefs can't be used.
            PlayerPrefsX.SetDate("lastUpdateCheck", DateTime.Now);
            // Only the next version is checked; e.g. stored version 4 checks archive 5.
            string url = UrlForUpdate(UpdateHandler.currentVersion + 1);
            GetFileSize(url, OnGetFileSizeAsyncReady);
        }
    }

    private static void OnGetFileSizeAsyncReady(long a_size)
    {
        // Both -1 from a failure and 0 from a 403 count as no update.
        IsUpdateAvailable = a_size > 0;
        Debug.Log("IsUpdateAvailable: " + IsUpdateAvailable);
    }
}
