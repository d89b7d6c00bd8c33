/*
 * Pulses the rune alert when Init gets true and hides it otherwise. Bulge gives the button a short
 * scale-up and back.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class CollectionButtonController : MonoBehaviour {

	public GameObject RuneAlert;

	private float _startScale;
	
	private void Start() {
		_startScale = RuneAlert.transform.localScale.x;
	}

	public void Init(bool a_active )
	{
		// Kills any running pulse so repeated Init calls do not stack loops.
		RuneAlert.transform.DOKill(false);
		if (a_active) {
			RuneAlert.SetActive( true );
			RuneAlert.transform.localScale = new Vector3(_startScale, _startScale, _startScale);
			RuneAlert.transform.DOScale(_startScale + 0.2f, 0.4f).SetLoops(-1, LoopType.Yoyo).SetEase(Ease.InOutQuad);
		} else {
			RuneAlert.SetActive(false);
		}
    }

	public void Bulge()
	{
		transform.DOScale(1.2f, 0.15f).SetEase(Ease.InOutCirc).SetLoops(2, LoopType.Yoyo);
	}
}
