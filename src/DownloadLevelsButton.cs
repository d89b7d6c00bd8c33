/*
 * Responds to a click on this object's collider by logging an analytics event with the highest
 * unlocked scene, forcing a server update, and loading the update scene.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class DownloadLevelsButton : MonoBehaviour
{
    private void OnMouseDown()
    {
        string evtName = "map_update_button_clicked";
        Dictionary<string, object> evtParams = new Dictionary<string, object> { 
            { "highestUnlockedPortal", Storage.getHighestUnlockedScene() }
        };
        Track.Event(evtName, evtParams);

        UpdateHandler.ForceServerUpdate = true;
        SceneManager.LoadScene("update");
    }
}
