/*
 * Holds the item catalogue and the item collections loaded from one XML file, and answers queries
 * about which collection items the player already owns in Storage. Init must run before the other
 * methods because it creates the lists they read; it reloads only when the current land changes or
 * a_force is set, and it also hands the parsed document to Missions.Init and registers purchasable
 * items with IAP. loadItemsToPortals then places items into portal rewards for lands that are new
 * since the last run. The collections property and the lookups built on it only see collections of
 * the current land.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Collections.ObjectModel;

using UnityEngine.Purchasing;
using System;

// List of item ID with information about collections.
// There are two lists:
// one for the items and its metadata
// the other is specific for collections.
public static class ItemsAndCollections
{
	public static int land_id = -1;

	private static List<Collection> _collections;
	public static List<CollectionItem> collectionItems;

	public const int ALL_LANDS = -2;

	internal static void loadItemsToPortals()
	{
		// Runs only on first start or when setCount has grown since oldSetCount was last saved at
		// the end of this method.
		if (!Storage.IsFreshPlayerPrefs && Storage.oldSetCount == Storage.setCount)
			return;

		// loop over all the items and fill the portals that have an item to offer up
		foreach ( CollectionItem item in collectionItems )
		{
			if ( item.location_portals != null && item.location_portals != String.Empty )
			{
				// location_portals is a comma list of land-portal pairs, e.g. "2-5,0-1" gives land
				// 2 portal 5 and land 0 portal 1; a pair without a dash throws.
				string[] portal_locations = item.location_portals.Split(new char[] {','});

				foreach ( string portal_location in portal_locations )
				{
					string[] split = portal_location.Split(new char[] {'-'});
					int land = int.Parse(split[0]), portal = int.Parse(split[1]);

					// Only lands in the range oldSetCount to setCount - 1 are filled, so lands set
					// up in an earlier run get no duplicate rewards.
					if (land >= Storage.oldSetCount && land < Storage.setCount)
						Storage.addPortalReward(RewardParser.makeItemReward(item.id), portal, true, land);
				}
			}
		}

		// loop over all the portals so you always have enough filler items
		for (int land = 0; land < Storage.setCount; land++)
		{
			if (land < Storage.oldSetCount)
				continue;

			for ( int portal = 0; portal < Storage.sceneCount; portal ++)
				Storage.addPortalFillerItems(portal, land);
		}

		// First start only: seeds four fire rings, resets coins and clears the flag so this block
		// and the early return above see a non-fresh state next time.
		if (Storage.IsFreshPlayerPrefs)
		{
			Storage.AddInventoryItem("ring_fire");
			Storage.AddInventoryItem("ring_fire");
			Storage.AddInventoryItem("ring_fire");
			Storage.AddInventoryItem("ring_fire");
			Storage.Coins = 0;
			Storage.IsFreshPlayerPrefs = false;
		}

		// Saved last so a repeated call with the same setCount returns early.
		Storage.oldSetCount = Storage.setCount;
		PlayerPrefs.Save();
	}

	internal static List<CollectionItem> getItemsOfType(ItemType a_itemType)
	{
		List<CollectionItem> result = new List<CollectionItem>();

		foreach ( CollectionItem item in collectionItems )
			if ( item.type == a_itemType )
				result.Add(item);

		return result;
	}

	public static List<Collection> collections
	{
	    get
	    {
			List<Collection> result = new List<Collection>();

			foreach (Collection col in _collections)
				if (col.land == Storage.CurrentLand)
					result.Add(col);

			return result;
		}
	}

    /// <summary>
    /// a_land of -1 means the current land and ALL_LANDS counts every land; null item slots are
    /// skipped, and with a_onlyFound only items in the inventory count.
    /// </summary>
    public static int getCollectionItemsCount(bool a_onlyFound, int a_land = -1)
    {
		if (a_land == -1)
			a_land = Storage.CurrentLand;

        int count = 0;

		foreach (Collection col in _collections)
		{
			if (col.land == a_land || a_land == ALL_LANDS)
			{
				foreach (CollectionItem item in col.items)
				{
					if ( item == null )
						continue;
					if ( a_onlyFound == true && Storage.HasInventoryItem(item.id) )
						count ++;
					else if ( a_onlyFound == false )
						count ++;
				}
			}
		}

        return count;
	}

	public static bool Init(bool a_force = false)
	{
  		// Caches by land: a second call for the same land returns false without reloading unless
  		// forced.
  		if (land_id == Storage.CurrentLand && !a_force )
			return false;
		
		land_id = Storage.CurrentLand;

		_collections = new List<Collection>();
		collectionItems = new List<CollectionItem>();

		string xmlString = StreamingAssetLoader.Inst().LoadXML_Sync("ItemsAndCollections", false, false);
		// Unescapes the apostrophe and ampersand entities before parsing.
		xmlString = xmlString.Replace("&apos;", "'");
		xmlString = xmlString.Replace("&amp;", "&");

	    XMLParser xmlParser = new XMLParser();
		XMLNode nodes = xmlParser.Parse(xmlString);
		
		XMLNodeList list = nodes.GetNodeList("data>0>items>0>item");
		int itemCount = list.Count;

		for ( int i=0; i < itemCount; i++ )
		{
			CollectionItem colItem = new CollectionItem();
			colItem.id = nodes.GetValue("data>0>items>0>item>" + i + ">@id");
			colItem.name = nodes.GetValue("data>0>items>0>item>" + i + ">@name");

			// Type names are lowercased before Enum.Parse, and an item whose type does not parse
			// is skipped entirely and never added.
			try
			{
				colItem.type = (ItemType)Enum.Parse(typeof(ItemType), nodes.GetValue("data>0>items>0>item>" + i + ">@type").ToLower() );
			}
			catch ( Exception )
			{
				continue;
			}

			colItem.description = nodes.GetValue("data>0>items>0>item>" + i + ">@description");
			colItem.location_portals = nodes.GetValue("data>0>items>0>item>" + i + ">@portal");

			string price = nodes.GetValue("data>0>items>0>item>" + i + ">@price");
			// Splitting at most once keeps any further colons in the reward, e.g. "ad:item:gem"
			// gives identifier "ad" and reward "item:gem".
			string [] parts = price.Split(new char[] {':'}, 2);

			// if property does not contain :
			if ( parts.Length == 1 )
			{
				// empty parameter is for the old purchase price
				if ( price != String.Empty )
					colItem.price = int.Parse(price);
			}
			else 
			{
				// An unknown identifier leaves price and reward at their defaults but the item is
				// still added.
				switch (parts[0]) // identifier
				{
					case "ad" :
						colItem.reward = parts[1];
						colItem.price = CollectionItem.PRICE_AD;
					break;
					case "iap_consumable" :
						colItem.price = CollectionItem.PRICE_PURCHASE;
						colItem.reward = parts[1];
						
						// The store product id is built from the item id.
						IAP.products.Add(new ProductDefinition(IAP.makeGameSpecificProductID(colItem.id), ProductType.Consumable));
					break;
					case "iap_nonconsumable" :
						colItem.price = CollectionItem.PRICE_PURCHASE;
						colItem.reward = parts[1];
						
						IAP.products.Add(new ProductDefinition(IAP.makeGameSpecificProductID(colItem.id), ProductType.NonConsumable));
					break;
				}
			}

			collectionItems.Add(colItem);
		}
		
		list = nodes.GetNodeList("data>0>collections>0>collection");
		itemCount = list.Count;
		
		for ( int i=0; i < itemCount; i++ )
		{
			Collection col = new Collection();
			col.name = nodes.GetValue("data>0>collections>0>collection>" + i + ">@name");
			
			col.reward = nodes.GetValue("data>0>collections>0>collection>" + i + ">@reward");

			col.land = int.Parse(nodes.GetValue("data>0>collections>0>collection>" + i + ">@land"));

			// Each collection reads exactly five attributes item1 to item5; an id that matches no
			// item adds a null slot, which later loops skip.
			for (int j = 1; j <= 5; j++)
			{
				string item_id = nodes.GetValue("data>0>collections>0>collection>" + i + ">@item" + j);
				CollectionItem item = getItem(item_id);
				col.items.Add(item);

				if ( item == null )
					Debug.Log("<color=red> Fatal ItemsAndCollections error:</color> Item '" + item_id + "' from '" + col.name + "' does not exist.");
			}

			col.reward = nodes.GetValue("data>0>collections>0>collection>" + i + ">@reward");

			_collections.Add(col);
		}

		// Missions are parsed from the same document, so they are reloaded together with the
		// items.
		Missions.Init(nodes);

		return true;
	}
	
	internal static Collection getCollectionWithItem(string a_id)
	{
		foreach ( Collection col in collections )
			foreach (CollectionItem item in col.items)
				if ( item != null && item.id == a_id )
					return col;
		
		return null;
	}

	internal static Collection getCollectionWithReward(string a_reward)
	{
		foreach (Collection col in collections)
			if (col.reward == a_reward)
				return col;

		return null;
	}

	public static CollectionItem getItem(string a_id)
	{
		// Linear search over collectionItems; returns null when no item has the id.
		return collectionItems.Find(delegate(CollectionItem item) {
			return item.id == a_id;
		});	
	}

	// Returns the collection reward and the collection id
	// if the card we just found is the last missing one of its collection
	internal static string CollectionRewardFor(string a_id, out string collection_id, out Collection collection)
	{
		// Matches only when a_id is the single item of a collection still missing from the
		// inventory.
		foreach ( Collection col in collections )
		{
			// complete collection check
			if (lastMissingItemInCollection(col) == a_id)
			{
				// Spaces become underscores, e.g. "Fire Set" gives "Fire_Set".
				collection_id = col.name.Replace(' ','_');
				collection = col;
				return col.reward;
			}
		}

		collection_id = String.Empty;
		collection = null;
		return String.Empty;
	}

	internal static bool doesCollectionRewardExist(string a_reward)
	{
		foreach (Collection col in collections)
			if (col.reward == a_reward)
				return true;

		return false;
	}

	// Checks whether every item of the collection that is not yet in the inventory
	// is offered in a portal that is not locked
	internal static bool areAllItemsInUnlockedPortals(Collection a_collection)
	{
		foreach (CollectionItem item in a_collection.items)
		{
			if (item != null && !Storage.HasInventoryItem(item.id))
			{
				// findRewardInPortals gives -1 when no portal holds the item, which counts as not
				// available.
				int portal = Storage.findRewardInPortals(RewardParser.makeItemReward(item.id));
				if (portal == -1)
					return false;

				if (Storage.isSceneLocked(portal, -1))
					return false;
			}
		}

		return true;
	}

	internal static CollectionItem getItemStillInCollection(Collection a_collection)
	{
		foreach (CollectionItem item in a_collection.items)
			if (item != null && !Storage.HasInventoryItem(item.id))
				return item;

		return null;
	}

	/// <summary>
	/// Returns the id only when exactly one non-null item is missing; zero, two or more missing
	/// items give an empty string.
	/// </summary>
	private static string lastMissingItemInCollection(Collection a_collection)
	{
		string missing_item = String.Empty;

		foreach ( CollectionItem item in a_collection.items )
		{
			if ( item != null && !Storage.HasInventoryItem(item.id))
			{
				if ( missing_item != String.Empty ) // there is another item missing
					return String.Empty;
				missing_item = item.id;
			}
		}

		return missing_item;
	}
}
