/*
 * Handles the retry popup: Retry shows a rewarded ad and reloads the digger minigame only when the
 * reward is granted, while both other ad outcomes close the popup and return to the map scene.
 */
using UnityEngine;

public class RetryPopup : MonoBehaviour {

	public void OnCloseButton()
	{
		this.GetComponent<PopupEffect>().disableWithCallback(()=>
		{
			
			UnityEngine.SceneManagement.SceneManager.LoadScene("map");
		});
	}

	public void OnRetryButton()
	{

		AdHandler.ShowRewardedAd("digger_game_retry","NEUTRAL",()=>OnRewardGranted(), ()=>OnRewardFail(), ()=>OnRewardFail());

	}

	void OnRewardFail()
	{
		OnCloseButton();
	}

	void OnRewardGranted()
	{
		UnityEngine.SceneManagement.SceneManager.LoadScene("minigame_digger");
	}
}
