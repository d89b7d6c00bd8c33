/*
 * Drives the coin globe panel. On enable it shows the stored coin count and refreshes it every
 * five seconds, and it drops decorative coins until the globe is full. The count sets both the
 * counter text and the height of the coin image. Collecting restarts the coin timer, tweens the
 * shown count to zero, closes the panel, and pays the coins out one second later. Disabling
 * cancels pending invokes and restores the previous back handler.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class CoinGlobe : MonoBehaviour {

	public Button CollectButton;
	public GameObject CoinGlobeCoinPrefab;
	[Range(0f, 1f)]
	public float amount;
	public float minPos;
	public float maxPos;
	public TextMeshProUGUI CoinCounter;
	public Image CoinImage;

	private RectTransform _rtCoinImage;
	private bool _coinAnim;
	private int _maxCoins;
	private int _shownCoins;

	/// <summary>
	/// True schedules updateCoinAmount every five seconds after a five-second delay; false cancels
	/// it.
	/// </summary>
	private bool autoUpdateCoins {
		set {
			if ( value ) {
				InvokeRepeating("updateCoinAmount", 5f, 5f);
			} else {
				CancelInvoke("updateCoinAmount");
			}
		}
	}

	private void Awake() {
		_rtCoinImage = CoinImage.GetComponent<RectTransform>();
	}

	void OnEnable(){
		GlobalUICanvas.Inst.PanelIsOpen("coinglobe");
		SoftKeys.BackButtonCallback = () => {
			OnClose();
		};
		// Half of the time the coin image is mirrored horizontally.
		if ( UnityEngine.Random.value > 0.5f ) {
			Vector2 s = _rtCoinImage.localScale;
			s.x *= -1;
			_rtCoinImage.localScale = s;
		}
		CollectButton.gameObject.SetActive( false );
		_coinAnim = true;
		_maxCoins = Storage.MaxGlobeCoins;
		autoUpdateCoins = true;

		updateCoinAmount();
		dropCoin();
	}

	private void OnClose() {
		transform.parent.parent.gameObject.GetComponent<PopupEffect>().disable();
	}

	private void updateCoinAmount() {
		int newCoins = Storage.CoinsInGlobe;

		coinAmount = newCoins;
		if (newCoins == _maxCoins) {
			_coinAnim = false;
		}
		if ( newCoins > 0 ) {
			CollectButton.gameObject.SetActive( true );	
		}
	}

	private int coinAmount {
		get {
			return _shownCoins;
		}
		set {
			_shownCoins = value;
			// Example: 30 of 60 coins gives 0.5, placing the image midway between minPos and
			// maxPos.
			float fill = (float)_shownCoins / _maxCoins;
			positionCoins( fill );
			CoinCounter.text = _shownCoins + " / " + _maxCoins;
		}
	}

	private void dropCoin() {
		if ( !_coinAnim ) {
			return;
		}

		GameObject go = Instantiate( CoinGlobeCoinPrefab, CoinImage.transform.parent);
		go.transform.SetAsFirstSibling();
		// Re-schedules itself after a random 1 to 3 seconds until _coinAnim is cleared by a full
		// globe or by disabling.
		this.Invoke( "dropCoin" , UnityEngine.Random.Range( 1f, 3f ) );
	}

	private void positionCoins( float amount ) {

		var pos = _rtCoinImage.anchoredPosition;
		pos.y = Mathf.Lerp( minPos, maxPos, amount );
		_rtCoinImage.anchoredPosition = pos;
	}

	public void OnCollect() {
		// Captured before StartCoinTime, so the delayed reward uses this count.
		int coinsWon = Storage.CoinsInGlobe;

		Storage.StartCoinTime();
		autoUpdateCoins = false;
		DOTween.To( () => coinAmount, x => coinAmount = x, 0, 0.75f )
			.SetEase( Ease.OutQuad)
			.OnComplete( OnClose );
		DOVirtual.DelayedCall( 1f, () => {
			SceneController.ProcessReward(null, RewardParser.makeCoinReward(coinsWon));
        } );
		Track.Event("coinglobe_emptied", new Dictionary<string, object> { { "coins", "" + coinsWon } });
    }

	private void OnDisable() {
		CoinGlobeButton.Inst.updateState();
		GlobalUICanvas.Inst.PanelIsClosed("coinglobe");
		this.CancelInvoke();
		_coinAnim = false;
		SoftKeys.BackButtonCallback = SoftKeys.PreviousBackButtonCallback;
	}
}
