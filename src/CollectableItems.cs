/*
 * Keeps a static lookup from item id to CollectableItem, filled by reading a sprite list from an
 * XML text resource and mapping each entry onto one shared atlas texture. Sprite lookups return
 * null for unknown ids instead of throwing.
 */
using System.Collections.Generic;
using UnityEngine;

// these are the items that you pick up on the map
public static class CollectableItems
{
	static Dictionary<string, CollectableItem> itemsDictionary = new Dictionary<string, CollectableItem>();
	
	public static int ItemCount { get { return itemsDictionary.Count; } }
	
	public static bool spriteExists(string a_id)
	{
		return itemsDictionary.ContainsKey(a_id);
	}
	
    public static Sprite rawSprite(string a_id, bool a_centerPivot = true)
	{
		if ( spriteExists(a_id) )
			return itemsDictionary[a_id].rawSprite(a_centerPivot);
        return null;
	}

	static int _landIndex = -1;
		
	private static void loadItemsFromXML(Texture2D atlas)
	{
		string xmlString = Resources.Load<TextAsset>("items/CollectableItems" + _landIndex).text;
		
		XMLParser xmlParser = new XMLParser();
		XMLNode nodes = xmlParser.Parse(xmlString);
		

		
		XMLNodeList spriteList = nodes.GetNodeList("TextureAtlas>0>sprite");
		int itemCount = spriteList.Count;
		for ( int i=0; i < itemCount; i++ )
		{
			// cut extensions like .png and .jpg away
			string itemID = nodes.GetValue("TextureAtlas>0>sprite>" + i + ">@n");
			// Drops the last four characters, e.g. "coin.png" becomes "coin"; an id shorter than
			// four characters throws.
			itemID = itemID.Substring(0, itemID.Length - 4);
			
			CollectableItem cItem = new CollectableItem();
			cItem.texture = atlas;
			
			Rect r = new Rect();
			r.width = float.Parse( nodes.GetValue("TextureAtlas>0>sprite>" + i + ">@w") );
			r.height = float.Parse( nodes.GetValue("TextureAtlas>0>sprite>" + i + ">@h") );
			r.x = float.Parse( nodes.GetValue("TextureAtlas>0>sprite>" + i + ">@x") );
			// The XML y is measured from the top of the atlas while the Rect y counts from the
			// bottom, so it is flipped: a 20 high sprite at y 10 in a 256 high atlas gets y 226.
			r.y = atlas.height - r.height - float.Parse( nodes.GetValue("TextureAtlas>0>sprite>" + i + ">@y") );
			cItem.atlasRect = r;
			
			cItem.rotated = nodes.GetValue("TextureAtlas>0>sprite>" + i + ">@r") == "y";
			
			// Indexer assignment lets a repeated id overwrite the earlier entry.
			itemsDictionary[itemID] = cItem;
		}
	}
}
