using System;
using System.Collections;
using System.IO;
using ICSharpCode.SharpZipLib.Zip;
using UnityEngine;

/// <summary>
/// The update's file work: a downloaded zip is unpacked into a temp folder inside the data folder,
/// and only when that worked are the files slipped into the data folder, replacing older ones.
/// </summary>
public static class DiskUtils
{
    private const string TEMP_FOLDER = "_updatetemp/";
    // Bytes unpacked per frame, so the progress bar moves while a large zip unpacks.
    private const long BYTES_PER_FRAME = 4 * 1024 * 1024;

    public static string PersistentDataPath
    {
        get { return Application.persistentDataPath + "/"; }
    }

    private static string tempPath
    {
        get { return PersistentDataPath + TEMP_FOLDER; }
    }

    /// <summary>
    /// Makes sure the data folder exists and drops what an interrupted update left in the temp folder.
    /// </summary>
    public static void Init()
    {
        Directory.CreateDirectory(PersistentDataPath);
        CleanTempFolder();
    }

    public static void CleanTempFolder()
    {
        if (Directory.Exists(tempPath))
        {
            Directory.Delete(tempPath, true);
        }
        Directory.CreateDirectory(tempPath);
    }

    /// <summary>
    /// Sets DECOMPRESSING at once and unpacks over the next frames; UpdateHandler.Progress[0] counts
    /// the bytes unpacked out of DecompressedSize. Ends in DECOMPRESS_READY (the zip is deleted) or
    /// DECOMPRESS_ERROR.
    /// </summary>
    public static void Unzip(DownloadFile a_file)
    {
        a_file.State = DownloadFile.FileState.DECOMPRESSING;
        UpdateHandler.Inst.Progress[0] = 0;
        UpdateHandler.Inst.StartCoroutine(unzipEntries(a_file));
    }

    private static IEnumerator unzipEntries(DownloadFile a_file)
    {
        ZipFile zip = openZip(a_file);
        if (zip == null)
        {
            a_file.State = DownloadFile.FileState.DECOMPRESS_ERROR;
            yield break;
        }

        bool success = true;
        long unpacked = 0, unpackedThisFrame = 0;
        for (int i = 0; i < zip.Count; i++)
        {
            ZipEntry entry = zip[i];
            if (!extractEntry(zip, entry))
            {
                success = false;
                break;
            }
            unpacked += Math.Max(entry.Size, 0);
            unpackedThisFrame += Math.Max(entry.Size, 0);
            UpdateHandler.Inst.Progress[0] = (int)unpacked;
            if (unpackedThisFrame >= BYTES_PER_FRAME)
            {
                unpackedThisFrame = 0;
                yield return null;
            }
        }
        zip.Close();

        if (success)
        {
            File.Delete(a_file.TargetFile);
            a_file.State = DownloadFile.FileState.DECOMPRESS_READY;
        }
        else
        {
            a_file.State = DownloadFile.FileState.DECOMPRESS_ERROR;
        }
    }

    private static ZipFile openZip(DownloadFile a_file)
    {
        try
        {
            ZipFile zip = new ZipFile(a_file.TargetFile);
            long size = 0;
            foreach (ZipEntry entry in zip)
            {
                size += Math.Max(entry.Size, 0);
            }
            a_file.DecompressedSize = size;
            return zip;
        }
        catch (Exception e)
        {
            Debug.Log("Unzip: cannot open " + a_file.TargetFile + ": " + e.Message);
            return null;
        }
    }

    private static bool extractEntry(ZipFile a_zip, ZipEntry a_entry)
    {
        try
        {
            string root = Path.GetFullPath(tempPath);
            string target = Path.GetFullPath(Path.Combine(root, a_entry.Name));
            // An entry naming a place outside the temp folder is a broken zip.
            if (!target.StartsWith(root))
            {
                throw new IOException("entry outside the zip's folder");
            }
            if (a_entry.IsDirectory)
            {
                Directory.CreateDirectory(target);
                return true;
            }
            if (!a_entry.IsFile)
            {
                return true;
            }
            Directory.CreateDirectory(Path.GetDirectoryName(target));
            using (Stream input = a_zip.GetInputStream(a_entry))
            using (FileStream output = File.Create(target))
            {
                input.CopyTo(output);
            }
            return true;
        }
        catch (Exception e)
        {
            Debug.Log("Unzip: " + a_entry.Name + ": " + e.Message);
            return false;
        }
    }

    /// <summary>
    /// Moves every unpacked file into the same place under the data folder, overwriting, and empties
    /// the temp folder. False when a file could not be moved.
    /// </summary>
    public static bool SlipstreamTempFolderToDataFolder()
    {
        try
        {
            foreach (string file in Directory.GetFiles(tempPath, "*", SearchOption.AllDirectories))
            {
                string target = PersistentDataPath + Path.GetRelativePath(tempPath, file);
                Directory.CreateDirectory(Path.GetDirectoryName(target));
                File.Move(file, target, true);
            }
            CleanTempFolder();
            return true;
        }
        catch (Exception e)
        {
            Debug.Log("Slipstream failed: " + e.Message);
            return false;
        }
    }
}
