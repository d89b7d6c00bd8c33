/*
 * Holds one item's catalogue data and derives live values from game state: its effective type, how
 * many the player owns, and its coin price. A collectable that is used by the current land's
 * missions reports itself as a mission item, and that doubles its price.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class CollectionItem
{
	public string id = string.Empty;
    public string name;
    string _description;
	public string dollars = string.Empty;							// price in dollars
	int _price = -1;       							// price in coins
	public string location_portals = string.Empty;	
	ItemType _type;

	internal string reward;

    public bool hasPrice {
        get {
            return price != PRICE_NONE;
        }
    }

    public string description
    {
        get { return _description; }
        set {
            // Text after a '$' goes to dollars, e.g. "Gem$1.99" gives description "Gem" and
            // dollars "1.99"; any further '$' pieces are dropped.
            var tokens = value.Split('$');
            _description = tokens[0];
            if (tokens.Length > 1) {
                dollars = tokens[1];
            }
        }
    }

    // these consts need to bet consecutive, otherwise the sales screen will look wrong
    public const int PRICE_PURCHASE = -3;
    public const int PRICE_AD = -2;
    public const int PRICE_NONE = -1;

    public ItemType type
	{
		get
        {
			//	see if this is a missionitem
			if (_type == ItemType.collectable && Missions.isItemUsedInCurrentLand(id))
            {
				return ItemType.missionitem;
			}
			return _type;
		}
		set { _type = value; }
	}

	public int InventoryCount 
	{
		get
		{
            int count;

            // Eggs count the hatching slots that hold an id, with -1 marking an empty slot.
            if (type == ItemType.egg) {
                count = 0;
                List<int> hatchingids = Storage.HatchingIds();
                foreach (int hatch in hatchingids) 
                {
					if (hatch != -1) 
					{
						count++;
					}
				}
			} 
            else if (type == ItemType.element) 
			{
				count = Storage.CountElement(id);
			}
			else
			{
				count = Storage.CountInventoryItem(id);
			}
			return count;
		}
	}

	public int MissionInventoryCount 
	{
		get
		{
			return Storage.CountInventoryItem(id, true);
		}
	}

	public int price
	{
		get
        {
			// Price grows with the land, capped at land 10; for a base of 100 at land 3, a
			// collectable costs 250, a mission item 500 and a portal 400. Zero or negative values
			// such as PRICE_AD pass through unchanged.
			int level = Mathf.Min (Storage.CurrentLand, 10);
			if (_price > 0 && type == ItemType.collectable)
            {
				return _price + 50 * level;
			}
			else if (_price > 0 && type == ItemType.missionitem)
            {
				return (_price + 50 * level) * 2;
			}
			else if (_price > 0 && type == ItemType.portal)
            {
				return _price + 100 * level;
			}
			return _price;
		}
		set { _price = value; }
	}
}
