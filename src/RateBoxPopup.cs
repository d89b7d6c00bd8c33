/*
 * Shows a rating prompt once Storage.getHighestUnlockedScene(0) reaches 10. Persisted flags
 * suppress it for good after the player rates or chooses "never", and a static flag suppresses it
 * for the rest of the session after "later". Init must run before Show so the persisted flags are
 * loaded.
 */
using UnityEngine;
using UnityEngine.UI;

public class RateBoxPopup : MonoBehaviour
{
	private bool _hasRateBeenClicked;
	private bool _rateNever;
	/// <summary>
	/// This flag is static, so it survives the popup being recreated within a session.
	/// </summary>
	private static bool _notAgainThisSession = false;
	public static RateBoxPopup Inst = null;
	private int _sessionTimeBeforeAsking = 1200;

	public void Init()
	{
		Inst = this;
		_hasRateBeenClicked = PlayerPrefsX.GetBool("hasRateBeenClicked",false);
		_rateNever = PlayerPrefsX.GetBool("rateNever", false);
	}
	public void Show()
	{
		if (_notAgainThisSession) { return; }
		if (Storage.getHighestUnlockedScene(0) < 10) { return; }
		if (_hasRateBeenClicked) { return; }
		if (_rateNever) { return; }
		
		
		GlobalUICanvas.Inst.PanelIsOpen("ratebox");
		gameObject.SetActive(true);
	}
	public void onLater()
	{
		_notAgainThisSession = true;
		Hide();
	}
	public void onNever()
	{
		_rateNever = true;
		PlayerPrefsX.SetBool("rateNever", _rateNever);
		Hide();
	}
	public void onRate()
	{
		// Builds whose identifier ends in ".amazon" open the Amazon store page; all others open
		// the Android market link.
		if (Application.identifier.EndsWith(".amazon"))
		{
			Application.OpenURL("http://www.amazon.com/gp/mas/dl/android?p=" + Application.identifier);		
		}
		else
		{
			Application.OpenURL("market://details?id=" + Application.identifier);
		}
		_hasRateBeenClicked = true;
		PlayerPrefsX.SetBool("hasRateBeenClicked", _hasRateBeenClicked);
		Hide();
	}
	public void Hide()
	{
		GetComponent<PopupEffect>().disable();
	}
	/// <summary>
	/// Reporting the close here covers every path that deactivates the popup, not only Hide.
	/// </summary>
	public void OnDisable()
	{
		// Tell the global ui nav that we're done here  
		GlobalUICanvas.Inst.PanelIsClosed("ratebox");
	}
}
