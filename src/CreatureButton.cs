/*
 * Runs the creature cards button. It is removed when the creature game is off, greyed while cards
 * are locked, and pulses its alert while any hatching egg is ready. Tapping loads the cards scene
 * once, or shows a short popup while locked. addItem turns a reward into a hatch card and flies
 * its image into the button.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class CreatureButton : MonoBehaviour {

	public GameObject CoinAlert;
	public _2dxFX_ColorChange Desaturation1;

	private float _startScale;
	private bool _hasBeenTapped;
	public static CreatureButton Inst;

	private void Start() 
	{
		if (!ReleaseConfig.UseCreatureGame)
		{
			Destroy(gameObject);
		}
		Inst = this;
		_startScale = CoinAlert.transform.localScale.x;
        
		
		updateState();
	}

	public void updateState() {
		
		
		if (CardsInfo.IsCreatureCardsLocked)
		{
			saturate(0);
		} else {
			saturate(1);
		}

		bool show = false;
		// Slots holding -1 are skipped; one ready egg is enough to show the alert.
		foreach (int e in Storage.HatchingIds()) {
			if ( e != -1 && new Egg( e ).IsReadyHatching ) {
				show = true;
			}
		}
		activateAlert(show);
	}

	public void onClick()
	{
		// Ignores further taps once the cards scene load has been started.
		if ( _hasBeenTapped ) {
			return;
		}

		if (CardsInfo.IsCreatureCardsLocked)
		{
			TutorialPopupSmall.Inst.show(Translations.translate("creatures_locked"));
		}
		else
		{
			_hasBeenTapped = true;
			activateAlert(false);
			Transition.LoadScene("cards");
		}

	}


	public void activateAlert( bool a_active ) {
		CoinAlert.transform.DOKill(false);
		if (a_active) {
			CoinAlert.SetActive( true );
			CoinAlert.transform.localScale = new Vector3(_startScale, _startScale, _startScale);
			CoinAlert.transform.DOScale(_startScale + 0.3f, 0.4f).SetLoops(-1, LoopType.Yoyo).SetEase(Ease.InOutQuad);
		} else {
			CoinAlert.SetActive(false);
		}
	}

	public static void Flash()
	{
		Inst.saturate(1);
		Inst.transform.DOScale(0.7f, 0.4f).SetLoops(6, LoopType.Yoyo);
	}

	internal void addItem(CollectionItem a_item, GameObject a_imageObject)
	{
		int newId = CardsInfo.GenerateRandomNewCardIndex();
		// The first card is given id 26 rather than a random one.
		if ( CardsInfo.IsFirstCard ) {
			newId = 26;
			CardsInfo.AddElementsNeeded(newId);
		}
		// For -1 the code stores no hatch card and only tracks an exception event.
		if ( newId == -1 ) {
			Track.Event( "exception", new Dictionary<string, object> { { "logString", "CreatureButton.addItem can't find an egg id to assign to hatch card" } } );
		} else {
			Storage.AddHatchCard( newId );
		}

		// The test run hands rewards over without an image.
		if ( a_imageObject == null ) return;
		a_imageObject.transform.DOMove(this.transform.position, 0.7f).SetEase(Ease.InExpo);
		a_imageObject.transform.DOScale(0.5f, 0.7f).SetEase(Ease.InCirc).OnComplete( () => {
			onMoveDone(a_imageObject);
		});
	}

	void onMoveDone(GameObject a_imageObject) {
		Destroy(a_imageObject);
		// Completes any running tween on the button before the bulge so scales do not stack.
		transform.DOKill(true);
		transform.DOScale( 0.6f, 0.15f ).SetEase(Ease.InOutCirc).SetLoops(2, LoopType.Yoyo);
	}

	private void saturate( float a_value = 1 ) {
		Desaturation1._Saturation = a_value;
		Desaturation1.CallUpdate();
	}


}
