using System;
using DG.Tweening;
using UnityEngine;

/// <summary>
/// Pops its popup in from StartScale each time the object is enabled, and on disable() or
/// disableWithCallback() shrinks it back and then deactivates it (the callback runs after that).
/// </summary>
public class PopupEffect : MonoBehaviour
{
	public static Vector3 StartScale = new Vector3(0.1f, 0.1f, 1f);

	public float InDuration = 0.3f;
	public float OutDuration = 0.2f;

	private Vector3 _scale = Vector3.one;
	private bool _scaleKnown;
	private bool _closing;

	void Awake()
	{
		rememberScale();
	}

	void OnEnable()
	{
		rememberScale();
		_closing = false;
		transform.DOKill();
		transform.localScale = StartScale;
		transform.DOScale(_scale, InDuration).SetEase(Ease.OutBack);
	}

	public void disable()
	{
		disableWithCallback(null);
	}

	public void disableWithCallback(Action a_callback)
	{
		if (!gameObject.activeInHierarchy)
		{
			gameObject.SetActive(false);
			if (a_callback != null)
				a_callback();
			return;
		}
		if (_closing)
			return;
		_closing = true;
		transform.DOKill();
		transform.DOScale(StartScale, OutDuration).SetEase(Ease.InBack).OnComplete(() =>
		{
			_closing = false;
			gameObject.SetActive(false);
			transform.localScale = _scale;
			if (a_callback != null)
				a_callback();
		});
	}

	/// <summary>
	/// Stops any running pop in or out and shows the popup at its full scale.
	/// </summary>
	public void forceVisible()
	{
		transform.DOKill();
		_closing = false;
		gameObject.SetActive(true);
		transform.localScale = _scale;
	}

	private void rememberScale()
	{
		if (_scaleKnown)
			return;
		_scaleKnown = true;
		_scale = transform.localScale;
		// An object saved mid-animation (or set to StartScale by its owner) still opens at full size.
		if (_scale == StartScale || _scale == Vector3.zero)
			_scale = Vector3.one;
	}
}
