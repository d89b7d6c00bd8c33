/*
 * Keeps the coin globe button in step with stored coins. It greys the button while the globe is
 * locked, and it pulses the alert only when the globe is full and unlocked. It also raises the
 * coin graphic with the fill. Tapping opens the panel, or shows a short popup while locked.
 */
using DG.Tweening;
using UnityEngine;

public class CoinGlobeButton : MonoBehaviour {

	public GameObject CoinGlobe;
	public GameObject CoinAlert;
	public _2dxFX_ColorChange Desaturation1;
	public _2dxFX_ColorChange Desaturation2;
	public float MaxValue;
	public float MinValue;
	public RectTransform Coins;

	private float _startScale;
	/// <summary>
	/// Assigned in Start, so the static Flash needs this object to have started first.
	/// </summary>
	public static CoinGlobeButton Inst;

	private void Start() 
	{
		Inst = this;
		_startScale = CoinAlert.transform.localScale.x;

		updateState();
	}

	public void updateState() {
		bool show = Storage.MaxGlobeCoins == Storage.CoinsInGlobe;
		if (IsCoinGlobeLocked) {
			show = false;
			saturate(0);
		} else {
			saturate(1);
		}
		activateAlert(show);
		Vector2 pos = Coins.anchoredPosition;
		// Example: 20 of 40 coins gives t 0.5, so the graphic sits halfway between MinValue and
		// MaxValue.
		float t = (float)Storage.CoinsInGlobe / Storage.MaxGlobeCoins;
		pos.y = Mathf.Lerp( MinValue, MaxValue, t );
		Coins.anchoredPosition = pos;
	}

	public void openCoinGlobeWindow() {
		if (IsCoinGlobeLocked) {
			TutorialPopupSmall.Inst.show(Translations.translate("coin_globe_locked"));
		} else {
			activateAlert(false);
			CoinGlobe.SetActive(true);
		}
	}

	public void activateAlert( bool a_active ) {
		// Kills any running pulse first, so repeated calls do not stack scale loops.
		CoinAlert.transform.DOKill(false);
		if (a_active) {
			CoinAlert.SetActive( true );
			CoinAlert.transform.localScale = new Vector3(_startScale, _startScale, _startScale);
			CoinAlert.transform.DOScale(_startScale + 0.3f, 0.4f).SetLoops(-1, LoopType.Yoyo).SetEase(Ease.InOutQuad);
		} else {
			CoinAlert.SetActive(false);
		}
	}

	public static bool IsCoinGlobeLocked => Storage.getHighestUnlockedScene() < 9;
	
	public static void Flash()
	{
		Inst.saturate(1);
		Inst.transform.DOScale(0.7f, 0.4f).SetLoops(6, LoopType.Yoyo);
	}
	private void saturate( float a_value = 1 ) {
		Desaturation1._Saturation = a_value;
		Desaturation2._Saturation = a_value;
		Desaturation1.CallUpdate();
		Desaturation2.CallUpdate();
	}
}
