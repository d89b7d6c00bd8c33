using System;
using System.Net;
using System.Net.Http;
using UnityEngine;

/// <summary>
/// One file of an update download. The constructor asks the server for the file's size (HEAD), so
/// the caller knows at once whether it can be fetched: WAITING with Size when the server has it,
/// FILE_NOT_FOUND when it does not, SERVER_ERROR when the server cannot be reached.
/// </summary>
public class DownloadFile
{
    public enum FileState
    {
        WAITING,
        DOWNLOADING,
        DOWNLOAD_ERROR,
        DOWNLOAD_READY,
        DECOMPRESSING,
        DECOMPRESS_ERROR,
        DECOMPRESS_READY,
        DONE,
        SERVER_ERROR,
        FILE_NOT_FOUND
    }

    private static readonly HttpClient _client = new HttpClient { Timeout = TimeSpan.FromSeconds(15) };

    public FileState State;
    public string URL { get; private set; }
    public string TargetFile { get; private set; }
    public long Size { get; private set; }
    public bool IsMandatory { get; private set; }
    // Sum of the unpacked sizes of the zip's entries; set by DiskUtils.Unzip, the unit of Progress[0] while decompressing.
    public long DecompressedSize;
    // The update number this file brings; -1 for files that are not numbered updates (the creature pack).
    public int UpdateVersion = -1;

    public DownloadFile(string a_url, string a_targetFile, bool a_isMandatory = false)
    {
        URL = a_url;
        TargetFile = a_targetFile;
        IsMandatory = a_isMandatory;
        probeServer();
    }

    private void probeServer()
    {
        try
        {
            using (var request = new HttpRequestMessage(HttpMethod.Head, URL))
            using (var response = _client.Send(request))
            {
                if (response.IsSuccessStatusCode)
                {
                    Size = response.Content.Headers.ContentLength ?? 0;
                    State = FileState.WAITING;
                }
                // The CDN answers 403 for a missing file, a plain web server 404.
                else if (response.StatusCode == HttpStatusCode.NotFound || response.StatusCode == HttpStatusCode.Forbidden)
                {
                    State = FileState.FILE_NOT_FOUND;
                }
                else
                {
                    State = FileState.SERVER_ERROR;
                }
            }
        }
        catch (Exception e)
        {
            Debug.Log("DownloadFile: " + URL + " unreachable: " + e.Message);
            State = FileState.SERVER_ERROR;
        }

        // The last probe tells the update screen whether the server could be reached.
        if (UpdateHandler.Inst != null && UpdateHandler.Inst.Server != null)
        {
            UpdateHandler.Inst.Server.ConnectivityError = State == FileState.SERVER_ERROR;
        }
        Debug.Log("DownloadFile: " + URL + " " + State + (State == FileState.WAITING ? " (" + Size + " bytes)" : ""));
    }
}
