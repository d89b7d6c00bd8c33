/*
 * Builds one collection row: five item slots laid out left to right and a reward icon after them,
 * all parented to a throwaway container so that re-running Init replaces the previous row.
 * UpdateState refreshes each slot and marks the reward complete when every item is owned. It also
 * computes runeAvailable, which the collection screen reads to decide whether to highlight its
 * button.
 */
using System.Collections.Generic;
using UnityEngine;
using TMPro;

public class CollectionController : MonoBehaviour
{
	public TextMeshProUGUI Caption;
	public GameObject CollectionItemPrefab;
	public GameObject RewardPrefab;
	RewardController rewardController;
	List<CollectionItemController> _collectionItemControllers = new List<CollectionItemController>();
	GameObject _items;
	
	/// <summary>
	/// True only when the collection is unfinished, its reward is a rune or gem, and each missing
	/// item sits in an unlocked portal.
	/// </summary>
	internal bool runeAvailable;

	Collection _collection;

	internal void Init(Collection a_collection, CollectionScreen a_collectionScreen = null)
	{
        _collection = a_collection;

		cleanUp();

		Caption.text = a_collection.name;

		int numItems = 6;

		float totalWidth = 520f;
		// Spreads the five slots over 520 units: 520 / 5 = 104, giving x = -260, -156, -52, 52 and
		// 156, with the reward placed after them.
		float deltaWidth = totalWidth / (numItems - 1);
		Vector3 pos = new Vector3(-totalWidth * 0.5f, 7.7f, 0f);

		bool complete = true;

        //We don't show the last icon because it is a reward
        for (int i = 0; i < (numItems - 1); ++i)
        {
			GameObject item = Instantiate(CollectionItemPrefab, this.transform);
			CollectionItemController itemC = item.GetComponent<CollectionItemController>();

			item.transform.localPosition = pos;
            item.transform.localScale = new Vector3(1f, 1f, 1f);

			pos.x += deltaWidth;

            if (a_collection.items[i] != null) {
				item.name = a_collection.items[i].id;
				itemC.Init(a_collection.items[i], a_collectionScreen, true);
			}
			_collectionItemControllers.Add(itemC);

			// A slot left uninitialized because its item is null keeps inInventory false, so the
			// collection counts as incomplete.
			if (!itemC.inInventory) {
				complete = false;
			}

			item.transform.SetParent(_items.transform);
		}
        
		// the rune
        {

            // render the reward at the last position
            pos.y = -10.0f;
            // After the loop x is 260, so the reward sits at x = 270, y = -10.
            pos.x += 10;

            GameObject rune = Instantiate(RewardPrefab, this.transform);

            rune.transform.localPosition = pos;
            rune.transform.localScale = new Vector3(1f, 1f, 1f);
            pos.x += deltaWidth;
            rune.name = a_collection.reward;

            rewardController = rune.GetComponent<RewardController>();
            rewardController.Init ( a_collection.reward, a_collectionScreen );
			rewardController.SetComplete(complete);

            rewardController.transform.SetParent(_items.transform);

        }
	}

    /// <summary>
    /// Destroying the old container also removes every slot and reward created by a previous Init.
    /// </summary>
    void cleanUp() {
        _collectionItemControllers.Clear();
        if (_items != null) {
            Destroy(_items);
        }
        _items = new GameObject();
        _items.transform.SetParent(this.transform);
        _items.transform.localPosition = Vector3.zero;
        

    }

    internal CollectionItemController getItemController(string a_id) {
        foreach (CollectionItemController c in _collectionItemControllers) {
           if( c.id == a_id ){
                return c;
            }
        }
        return null;

    }

	internal void UpdateState()
	{
		bool complete = true;
		runeAvailable = true;

		foreach (CollectionItemController itemController in _collectionItemControllers)
		{
			itemController.UpdateState();
			if (!itemController.inInventory)
			{
				complete = false;
			}

			if (!itemController.isLocatedInUnlockedPortal && !itemController.inInventory)
			{
				runeAvailable = false;
			}
		}

		rewardController.SetComplete(complete);

		if(complete)
		{
			runeAvailable = false;
		}

        if (!RewardParser.isRuneOrGem(_collection.reward)) {
            runeAvailable = false;
        }

        rewardController.Highlight = runeAvailable;
	}
}
