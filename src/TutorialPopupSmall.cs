/*
 * Shows a short translated message that closes itself after a duration, with a timer bar for the
 * remaining time. It also closes when a scene loads, when another panel opens if asked to, and on
 * a single-finger tap when tap-to-close is on.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class TutorialPopupSmall : MonoBehaviour {

	public static TutorialPopupSmall Inst;
	public PopupEffect popupEffect;

	public Image TimerBar;
	public TextMeshProUGUI text;

	private Tween _delayedClose;
	private bool _tapToClose;
	private bool _closeWhenOtherPanelOpens;

	internal void Init() {
		Inst = this;
		GlobalUICanvas.onPanelOpened += GlobalUICanvas_onPanelOpened;
		SceneManager.sceneLoaded += OnSceneLoaded;
    }

	void GlobalUICanvas_onPanelOpened (string panel_id) {
		if ( _closeWhenOtherPanelOpens ) {
			Close();
		}	
	}

	void OnSceneLoaded( UnityEngine.SceneManagement.Scene a_scene, LoadSceneMode a_mode) {
		Close();
	}

	internal void show( string a_translationID, float a_duration = 3f, bool a_tapToClose = true, bool a_closeWhenOtherPanelOpens = true ) {
		_closeWhenOtherPanelOpens = a_closeWhenOtherPanelOpens;
		if ( SceneController.isTestRun ) {
			return;
		}
		_tapToClose = a_tapToClose;
		if ( _tapToClose ) {
			TimerBar.fillAmount = 0;
		}
		// Kills a previous timed close so the new message gets its full duration. A duration of
		// zero or less keeps it open until closed another way.
		cleanDelayedCall();
		if ( gameObject.activeSelf ) {
			popupEffect.forceVisible();
		} else {
			gameObject.SetActive( true );
		}
		text.text = Translations.translate( a_translationID );
		if ( a_duration > 0 ) {
			_delayedClose = DOVirtual.DelayedCall( a_duration, Close );
		}
	}

	void Update () {
		if ( _delayedClose != null ) {
			// Example: one second into a three-second close, the bar shows 1 minus 0.33, about
			// 0.67.
			TimerBar.fillAmount = 1f - _delayedClose.ElapsedPercentage();
		} else {
			TimerBar.fillAmount = 0;
		}
			
		if ( !_tapToClose ) {
			return;
		}
		if ( Input.touchCount == 1 && Input.touches[0].phase == TouchPhase.Began ) {
			Close();		
		}
	}

	internal void Close() {
		cleanDelayedCall();
		popupEffect.disable();
	}
	
	private void cleanDelayedCall() {
		if ( _delayedClose != null ) {
			_delayedClose.Kill();
			_delayedClose = null;
		}
	}
}
