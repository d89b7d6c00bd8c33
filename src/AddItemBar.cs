/*
 * Plays the animation for adding an item to a collection. The bar grows out of the collection
 * button to its start position, and the item image flies onto its slot. The slot then pulses, and
 * after two seconds the bar shrinks back into the button and hides. Each step starts from the
 * previous tween's completion callback, so addItem, FlyItem, showItemInPlace, closeThis and
 * onComplete run in that order. The inventory item and portal reward updates happen at once, even
 * in a test run that skips the animation.
 */
using DG.Tweening;
using UnityEngine;

public class AddItemBar : MonoBehaviour {
	public CollectionController collectionController;

	private Vector2 startPos;
	private GameObject _imageObject;
	private string _itemID;
	private Collection _collection;
	private CollectionItemController _collectionItemController;
	private RectTransform RectTransform;

	/// <summary>
	/// Must run before addItem: it captures the position the bar flies back to and caches the
	/// RectTransform used by every later tween.
	/// </summary>
	public void Init() {
		startPos = GetComponent<RectTransform>().position;
		RectTransform = GetComponent<RectTransform>();
		gameObject.SetActive(false);
	}

	internal  void addItem( string a_id, GameObject a_imageObject, bool itemCompletesCollection ) {
		_itemID = a_id;
		_imageObject = a_imageObject;

		if (!SceneController.isTestRun) {
			_collection = ItemsAndCollections.getCollectionWithItem(a_id);
			collectionController.Init(_collection, null);
			_collectionItemController = collectionController.getItemController(a_id);
			_collectionItemController.UpdateState(true);
            
            gameObject.SetActive(true);
			RectTransform.localScale = new Vector2(0.2f, 0.2f);
			RectTransform.position = CollectionScreen.Inst.CollectionButtonRectTransform.position;
			RectTransform.DOScale(1, 0.4f).SetEase(Ease.Linear);
			RectTransform.DOMove(startPos, 0.4f).SetEase(Ease.InExpo).OnComplete( () => {
				FlyItem();
			} );
		}
	    Storage.AddInventoryItem(a_id);
	    Storage.removeRewardFromAllPortals( RewardParser.makeItemReward(a_id) );
    }

	private void FlyItem() {
		_imageObject.transform.SetParent(transform);
		_imageObject.transform.DOMove(_collectionItemController.transform.position, 0.7f).SetEase(Ease.InExpo);
		_imageObject.transform.DOScale(1, 0.7f).SetEase(Ease.InCirc).OnComplete( () => {
			showItemInPlace( _itemID );
		});
		// The image is destroyed at 0.75 seconds, just after the 0.7-second move and scale end.
		// Clearing the field means no later step touches it.
		Destroy(_imageObject, 0.75f);
		_imageObject = null;
	}

	private void showItemInPlace(string a_id)
	{
		collectionController.UpdateState();
		var item = _collectionItemController.transform.Find("Item");
		item.DOScale(1.5f, 0.3f).SetEase(Ease.OutCirc).SetLoops(6, LoopType.Yoyo);

		DOVirtual.DelayedCall(2, closeThis);
	}

	private void closeThis() {
		RectTransform.DOScale(0.1f, 0.4f).SetEase(Ease.Linear).OnComplete(onComplete);
		RectTransform.DOMove(CollectionScreen.Inst.CollectionButtonRectTransform.position, 0.4f).SetEase(Ease.InExpo);
		TopBar.Inst.TryFlashCollectionIcon();
	}

	private void onComplete() {
		CollectionScreen.Inst.CollectionButton.Bulge();
		gameObject.SetActive(false);
		// Restores full scale because closeThis leaves the bar at 0.1.
		RectTransform.localScale = new Vector3(1, 1, 1);
	}
}
