using UnityEngine;

/// <summary>
/// The player's overall completion, from 0 to 1: the mean of the share of portals unlocked, of
/// stars earned (3 per portal) and of collection items found, over every land of the game.
/// </summary>
public class ProgressController : MonoBehaviour
{
	public float TotalProgress { get; private set; }

	public void Init()
	{
		int lands = Mathf.Max(1, Storage.setCount);
		int portals = lands * Storage.sceneCount;

		int unlocked = 0, stars = 0;
		for (int land = 0; land < lands; land++)
		{
			if (land <= Storage.UnlockedLands)
				unlocked += Storage.getHighestUnlockedScene(land) + 1;
			stars += Storage.StarsForLand(land);
		}
		float portalProgress = Mathf.Clamp01(unlocked / (float)portals);
		float starProgress = Mathf.Clamp01(stars / (portals * 3f));

		int items = ItemsAndCollections.getCollectionItemsCount(false, ItemsAndCollections.ALL_LANDS);
		float collectionProgress = items == 0 ? 0f : Mathf.Clamp01(ItemsAndCollections.getCollectionItemsCount(true, ItemsAndCollections.ALL_LANDS) / (float)items);

		TotalProgress = (portalProgress + starProgress + collectionProgress) / 3f;
	}
}
