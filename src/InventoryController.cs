using DG.Tweening;
using UnityEngine;

/// <summary>
/// The map's inventory: takes in the items the player wins. A potion goes to the potion shelf,
/// which stores and activates it; any other item is stored at once while its image flies to the
/// inventory and is then destroyed.
/// </summary>
public class InventoryController : MonoBehaviour
{
	public static InventoryController Inst;

	public PotionsController potionsController;

	void Awake()
	{
		Inst = this;
	}

	void OnDestroy()
	{
		if (Inst == this)
			Inst = null;
	}

	internal void addItem(CollectionItem a_item, GameObject a_imageObject)
	{
		if (a_item.type == ItemType.potion && potionsController != null)
		{
			potionsController.addItem(a_item, a_imageObject);
			return;
		}

		Storage.AddItem(a_item);
		if (a_imageObject == null)
			return;
		a_imageObject.transform.DOKill();
		a_imageObject.transform.DOMove(transform.position, 0.7f).SetEase(Ease.InExpo);
		a_imageObject.transform.DOScale(0.3f, 0.7f).SetEase(Ease.InCirc).OnComplete(() => Destroy(a_imageObject));
	}
}
