/*
 * Creates the global UI canvas from a Resources prefab at startup, initialises its child popups,
 * and keeps the canvas alive across scene loads.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;


public class GlobalUICanvasLoader : MonoBehaviour 
{

	[RuntimeInitializeOnLoadMethod]
	public static void Init()
	{
		Debug.Log("Init Global UI Canvas Loader");

		// The Init calls below set each popup's static Inst; if a child named here is missing,
		// Find returns null and GetComponent throws.
		var globalUICanvasPrefab = (GameObject)Instantiate( Resources.Load("Prefabs/GlobalUICanvas"));
		
		globalUICanvasPrefab.transform.Find("TutorialPopup").GetComponent<TutorialPopup>().Init();
		globalUICanvasPrefab.transform.Find("Restart").GetComponent<RestartHandler>().Init();
		globalUICanvasPrefab.transform.Find("TutorialPopupSmall").GetComponent<TutorialPopupSmall>().Init();
		globalUICanvasPrefab.transform.Find("MessagePopup").GetComponent<MessagePopup>().Init();
		globalUICanvasPrefab.transform.Find("Settings").GetComponent<SettingsScreen>().Init();
		globalUICanvasPrefab.transform.Find("MiniCoinShop").GetComponent<MiniCoinShop>().Init();
		
		DontDestroyOnLoad(globalUICanvasPrefab);
	}
}
