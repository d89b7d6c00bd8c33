/*
 * Makes the object pulse endlessly between its scale and TargetScale, each leg taking TimePerBulge
 * seconds.
 */
using UnityEngine;
using DG.Tweening;

public class Bulge : MonoBehaviour
{
	public float TargetScale;
	public float TimePerBulge;
	
	void Start()
	{
		this.transform.DOScale(TargetScale, TimePerBulge).SetEase(Ease.InOutQuad).SetLoops(-1, LoopType.Yoyo);
	}
}
