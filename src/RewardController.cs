/*
 * Displays one reward as an image and label resolved through the scene's RewardParser, optionally
 * clickable to open item details or notify a callback. Init must run first, because it caches the
 * RectTransform that the position properties write to. Highlight runs a looping scale pulse on the
 * image.
 */
using DG.Tweening;
using System;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class RewardController : MonoBehaviour
{
	public Image itemImage;
	public TextMeshProUGUI label;
	public GameObject completeBanner;
	public Button button;

	private RewardParser _rewardParser;
	private Vector3 _anchoredPosition;
	private RectTransform _rectTransform;
	private CollectionScreen _collectionScreen;
	private bool _canClickForDetails;
	private string _id;
	private bool _highlighting;

	private Action<string> _callback;

	internal GameObject GetImageObject()
	{
		return itemImage.gameObject;
	}

	internal void Init(string a_reward, CollectionScreen a_collectionScreen = null, bool a_isMini = false, Action<string> a_callback = null)
	{
		_collectionScreen = a_collectionScreen;
		_callback = a_callback;

		// The parser is found by object name once and reused on later Init calls.
		if (_rewardParser == null) {
			_rewardParser = GameObject.Find("RewardParser").GetComponent<RewardParser>();
		}
		label.text = _rewardParser.GetLabelForReward(a_reward);
		itemImage.sprite = _rewardParser.GetSpriteForReward(a_reward, a_isMini);
		itemImage.gameObject.SetActive(true);
		_rectTransform = GetComponent<RectTransform>();

		_id = RewardParser.getIdForReward(a_reward);
		// The reward is clickable only when a detail target exists and the reward resolves to a
		// known item; coins, energy and unknown ids all yield an empty id.
		if(_collectionScreen != null || _callback != null){
			//it only makes sense to make it clickable if we're supposed to show details and if the
			//reward is a collectible:
			if (_id != string.Empty)
			{
				_canClickForDetails = true;
			}
		}
		if (_canClickForDetails)
		{
			button.onClick.AddListener(OnClick);
		}
		else if (button != null)
		{
			button.enabled = false;
		}
	}

    internal void SetComplete(bool a_complete)
    {
		completeBanner.SetActive(a_complete);
    }

    /// <summary>
    /// The cached vector starts at zero and is never read back from the RectTransform, so setting
    /// only X also writes the cached Y and Z.
    /// </summary>
    public float AnchoredPositionX
	{
		get => _anchoredPosition.x;
		set
		{
			_anchoredPosition.x = value;
			_rectTransform.anchoredPosition = _anchoredPosition;
		}
	}

	public float AnchoredPositionY
	{
		get => _anchoredPosition.y;
		set
		{
			_anchoredPosition.y = value;
			_rectTransform.anchoredPosition = _anchoredPosition;
		}
	}

	public Vector3 AnchoredPosition
	{
		get => _anchoredPosition;
		set
		{
			_anchoredPosition = value;
			_rectTransform.anchoredPosition = _anchoredPosition;
		}
	}

	internal Color LabelColor
	{
		get => label.color;
		set
		{
			label.color = value;
		}
	}

	internal void showLabel()
	{
		label.gameObject.SetActive(true);
	}

	internal void hideLabel()
	{
		label.gameObject.SetActive(false);

	}
	internal void fadeAway()
	{
		// The final argument makes the fade ignore Time.timeScale.
		itemImage.CrossFadeAlpha(0, 0.5f, true);
	}
	/// <summary>
	/// When both a collection screen and a callback were given, both fire.
	/// </summary>
	private void OnClick()
	{
		if(_collectionScreen != null)
        {
			_collectionScreen.showItemDetail(_id);

		}
		if(_callback != null)
        {
			_callback(_id);
        }
	}

	internal void fadeIn()
	{
		itemImage.CrossFadeAlpha(1, 0.5f, true);
	}
	internal bool Highlight
	{
		get => _highlighting;
		set
		{
			// Ignoring a repeated value keeps a second scale tween from stacking on the first.
			if (_highlighting == value)
				return;

			_highlighting = value;

			if (_highlighting == false)
			{
				itemImage.transform.DOKill();
				itemImage.transform.localScale = new Vector3(1, 1, 1);
			}
			else
			{
				itemImage.transform.localScale = new Vector3(1, 1, 1);
				// Resetting the scale first makes each pulse run between 1 and 1.2, half a second
				// each way, until Highlight is turned off.
				itemImage.transform.DOScale(1.2f, 0.5f).SetLoops(-1, LoopType.Yoyo).SetEase(Ease.InOutQuad);
			}
		}
	}
}
