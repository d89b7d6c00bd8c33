using System;
using System.IO;
using UnityEngine;

/// <summary>
/// The data a first launch needs (items, lands, translations, creatures), shipped in
/// StreamingAssets/starterpack laid out as the persistent data folder. Extract copies the files that
/// the data folder does not hold yet, so a later launch leaves the data untouched.
/// </summary>
public static class StarterPack
{
    private const string FOLDER = "starterpack";

    public static bool Extract()
    {
        string source = Application.streamingAssetsPath + "/" + FOLDER;
        try
        {
            if (!Directory.Exists(source) || Directory.GetFiles(source, "*", SearchOption.AllDirectories).Length == 0)
            {
                Debug.Log("StarterPack: missing at " + source);
                return false;
            }

            int copied = 0;
            foreach (string file in Directory.GetFiles(source, "*", SearchOption.AllDirectories))
            {
                string target = DiskUtils.PersistentDataPath + Path.GetRelativePath(source, file);
                if (File.Exists(target))
                {
                    continue;
                }
                Directory.CreateDirectory(Path.GetDirectoryName(target));
                File.Copy(file, target);
                copied++;
            }
            Debug.Log(copied > 0 ? "StarterPack: extracted " + copied + " files" : "StarterPack: already in place");
            return true;
        }
        catch (Exception e)
        {
            Debug.Log("StarterPack: extract failed: " + e.Message);
            return false;
        }
    }
}
