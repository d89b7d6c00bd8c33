using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Changes scene behind the camera's fade: when the scene has a CameraTransition the new scene is
/// loaded once its fade-in is done, otherwise at once. A second request during the fade is dropped.
/// </summary>
public static class Transition
{
	private static bool _loading;
	private static string _sceneAtRequest;

	public static void LoadScene(string a_scene)
	{
		string active = SceneManager.GetActiveScene().name;
		if (_loading && _sceneAtRequest == active)
			return;

		CameraTransition cameraTransition = Object.FindObjectOfType<CameraTransition>();
		if (cameraTransition == null)
		{
			SceneManager.LoadScene(a_scene);
			return;
		}
		_loading = true;
		_sceneAtRequest = active;
		cameraTransition.TransitionIn(() =>
		{
			_loading = false;
			SceneManager.LoadScene(a_scene);
		});
	}
}
