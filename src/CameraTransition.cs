/*
 * Fades a vignette and chromatic aberration filter in and out, half a second each way.
 * TransitionIn enables the filter, raises its intensity to 1 and then runs the callback;
 * TransitionOut lowers the intensity to 0 and disables the filter once done.
 */
using UnityEngine;
using DG.Tweening;
using System;
using UnityStandardAssets.ImageEffects;

public class CameraTransition : MonoBehaviour {

	public VignetteAndChromaticAberration filter;

	private Action _action;

	void Start() {
		filter.intensity = 0.0f;
		filter.enabled = false;
	}

	public void TransitionIn(Action a_callback) {

		filter.enabled = true;

		DOTween.To(()=> filter.intensity, x=> filter.intensity = x, 1.0f, 0.5f).SetEase(Ease.OutSine).OnComplete(()=> {
			a_callback();
		});
	}

	public void TransitionOut() {
		DOTween.To(()=> filter.intensity, x=> filter.intensity = x, 0, 0.5f).SetEase(Ease.InSine).OnComplete(()=> {
			filter.enabled = false;
		});
	}
}
