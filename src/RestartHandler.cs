/*
 * Shows a restart popup after persisting a "corrupt_data" flag; on confirmation it closes the
 * popup and quits the application.
 */
using UnityEngine;
using UnityEngine.UI;


public class RestartHandler : MonoBehaviour
{
	public static RestartHandler Inst;
	internal void Init()
	{
		Inst = this;
	}

	public void Show()
	{
		PlayerPrefsX.SetBool("corrupt_data", true); 
		gameObject.SetActive(true);
	}
	public void onRestart()
	{
		GetComponent<PopupEffect>().disable();
		Destroy(gameObject);
		Application.Quit();
	}

}
