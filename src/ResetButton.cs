/*
 * On click, clears all stored data, reinitializes the game controller and reloads the map scene.
 */
using UnityEngine.SceneManagement;

public class ResetButton : UnityEngine.MonoBehaviour
{
    public void onClick()
    {
        Storage.ClearAll(string.Empty);
        GameController.Init();
        SceneManager.LoadScene("map");
    }
}
