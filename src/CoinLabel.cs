/*
 * Animates the on-screen coin count whenever Storage.Coins changes, polling it every frame against
 * a cached value.
 */
using UnityEngine;
using TMPro;
using DG.Tweening;

public class CoinLabel : MonoBehaviour
{
	public TextMeshProUGUI coin_value;
	private int _displayedCoins;
	private int _cachedCoins;

	/// <summary>
	/// One-shot handoff: code that awards coins can set an image here to fly into the label, and
	/// the next detected change uses it and clears it.
	/// </summary>
	public static GameObject imageObject = null;

	// Use this for initialization
	void Start ()
	{
		DisplayedCoins = Storage.Coins;
		_cachedCoins = Storage.Coins;
	}
	
	// Update is called once per frame
	void Update ()
	{
		if (Storage.Coins != _cachedCoins)
		{
            addCoins(Storage.Coins - _cachedCoins, imageObject);
            imageObject = null;
            _cachedCoins = Storage.Coins;
		}
	}

	private void addCoins(int a_amount, GameObject a_imageObject = null) {
		if (SceneController.isTestRun) {
			coin_value.text = string.Empty + Storage.Coins;
		} else {
			if( a_imageObject == null ){
				DOTween.To (() => DisplayedCoins, x => DisplayedCoins = x, Storage.Coins, 1.0f);
				SoundController.playSound("coin");
			}
			else{
				// The image flies to the label in 0.7 s. Its completion re-enters addCoins without
				// an image to count up, e.g. 100 to 130 over one second, and the image is
				// destroyed at 0.75 s, just after it arrives.
				a_imageObject.transform.DOMove(coin_value.transform.position, 0.7f).SetEase(Ease.InBack);
				a_imageObject.transform.DOScale(0.2f, 0.7f).SetEase(Ease.OutCirc).OnComplete(()=>{
					addCoins(a_amount);
				});
				Destroy(a_imageObject, 0.75f);
			}
		}
	}

	public int DisplayedCoins
	{
		get { return _displayedCoins; }
		set
		{
			_displayedCoins = value;
			coin_value.text = string.Empty + _displayedCoins;
		}
	}
}
