/*
 * Loads one scene's item data synchronously whenever Scene is set. The scene XML lists each item's
 * name, position and type, with background-type entries kept apart; the atlas PNG and its XML then
 * give each known item its texture rectangle and rotation. Backgrounds are linked to their items
 * through the "_back" suffix, and the regular items become the items list, largest first. Land
 * must be set before Scene, since every path is built from it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class SceneLoader
{
    public List<Item> items = new List<Item>();
    /// <summary>
    /// Regular items by id; background entries live in backgroundItems.
    /// </summary>
    private Dictionary<string, Item> itemsDictionary;
    private Dictionary<string, Item> backgroundItems;

    internal bool _isMirror;

    private Action _callback;
    private int _scene = -1;
    private Texture2D _atlas;

    internal int Land;

    public int Scene
    {
        get { return _scene; }
        // Order matters: the dictionaries are rebuilt before buildItemDictionaryForCurrentScene
        // fills them, and loadSceneItems can only match atlas sprites after that.
        set {

            _scene = value;
            items.Clear();

            if (itemsDictionary != null)
            {
                itemsDictionary.Clear();
            }

            if (backgroundItems != null)
            {
                backgroundItems.Clear();
            }
            // Frees assets no longer referenced, such as a previous scene's atlas.
            Resources.UnloadUnusedAssets();

            itemsDictionary = new Dictionary<string, Item>();
            backgroundItems = new Dictionary<string, Item>();

			Texture2D atlas = StreamingAssetLoader.Inst().LoadPNG_Sync("land" + Land + "/Scene" + _scene,false,false);

            buildItemDictionaryForCurrentScene();
            loadSceneItems(atlas);
        }
    }

    /// <summary>
    /// Counts regular items only; before any Scene assignment the dictionary is null and this
    /// throws.
    /// </summary>
    public int ItemCount {
        get {
            return this.itemsDictionary.Count;
        }
    }

	private void loadSceneItems(Texture2D a_atlas)
    {
        _atlas = a_atlas;

        var xmlString = StreamingAssetLoader.Inst().LoadXML_Sync("land" + Land + "/Scene" + _scene, false, false);
        XMLParser parser = new XMLParser();
        XMLNode parsedResult = parser.Parse(xmlString);

        int nodeCount = parsedResult.GetNodeList("TextureAtlas>0>sprite").Count;
        for (int i = 0; i < nodeCount; i++)
        {
            // The name minus its last four characters becomes the item key; a name shorter than
            // four characters makes Substring throw.
            string name = parsedResult.GetValue("TextureAtlas>0>sprite>" + i + ">@n");

            //removing extension txt
            name = name.Substring(0, name.Length-4);

            Item item;
            // Regular items are tried first, then backgrounds.
            if ((itemsDictionary.TryGetValue(name, out item) == true) || (backgroundItems.TryGetValue(name, out item) == true))
            {
                item.texture = _atlas;

                Rect rect;

                rect = new Rect(0, 0, 0, 0);
                rect.width= float.Parse(parsedResult.GetValue("TextureAtlas>0>sprite>" + i + ">@w"));
                rect.height = float.Parse(parsedResult.GetValue("TextureAtlas>0>sprite>" + i + ">@h"));
                rect.x = float.Parse(parsedResult.GetValue("TextureAtlas>0>sprite>" + i + ">@x"));
                // Converts a y measured from the atlas top into Unity's bottom-origin texture
                // coordinates, e.g. a 100-high sprite at y 0 in a 2048-high atlas gets rect.y
                // 1948.
                rect.y = _atlas.height - rect.height - float.Parse(parsedResult.GetValue("TextureAtlas>0>sprite>" + i + ">@y"));
                
                item.atlasRect = rect;

                // Only the exact value "y" marks a rotated sprite.
                item.rotated = parsedResult.GetValue("TextureAtlas>0>sprite>" + i + ">@r") == "y";

                item.Mirror(_isMirror);
            }
            else
            {
                // Atlas sprites with no matching item are only logged.
                UnityEngine.Debug.Log(name + " not found");
            }

        }

        copyBackgroundItemsToDictionary();

        foreach (var item in itemsDictionary.Values)
        {
            items.Add(item);
        }

        sortItemsBySize();
    }

	private void sortItemsBySize()
    {
        // Compares b to a, so the largest item comes first.
        items.Sort(delegate (Item a, Item b) 
        {
            return b.size().CompareTo(a.size());
        });
    }

	/// <summary>
	/// Strips "_back" to find the parent, e.g. "Lamp_back" attaches to "Lamp"; backgrounds without
	/// a parent stay only in backgroundItems.
	/// </summary>
	private void copyBackgroundItemsToDictionary()
	{
        foreach (var backgroundItem in backgroundItems.Values)
        {
            Item parentItem;
            if (itemsDictionary.TryGetValue(backgroundItem.id.Replace("_back", string.Empty), out parentItem))
            {
                parentItem.backgroundItem = backgroundItem;
            }
        }
	}

	/// <summary>
	/// Returns the background entry "Foreground_back", or null if the scene has none.
	/// </summary>
	public Item Foreground
	{
        get {
            if (backgroundItems.ContainsKey("Foreground_back"))
            {
                return backgroundItems["Foreground_back"];
            }

            return null;
        }
	}

    //PARSES THE SCENE XML FILE AND CREATES A LIST OF ITEMS
	private void buildItemDictionaryForCurrentScene()
    {
        var xmlString = StreamingAssetLoader.Inst().LoadXML_Sync("land" +Land+ "/" + _scene, false, false);
        XMLParser parser = new XMLParser();
        XMLNode parsedResult = parser.Parse(xmlString); 

        var nodeName = "scene>0"; 

        int nodeCount = parsedResult.GetNodeList(nodeName + ">item").Count;
        for (int i = 0; i < nodeCount; i++)
        {
            var item = new Item();
            item.id = parsedResult.GetValue(nodeName + ">item>" + i + ">@name");
            // int.Parse throws on a missing or non-integer coordinate.
            item.x = int.Parse(parsedResult.GetValue(nodeName + ">item>" + i + ">@x"));
            item.y = int.Parse(parsedResult.GetValue(nodeName + ">item>" + i + ">@y"));
            item.type = parsedResult.GetValue(nodeName + ">item>" + i + ">@type");
            
            if (item.type == "background")
            {
                // Normalises any casing of the foreground id so Foreground finds it.
                if (item.id.ToLower() == "foreground_back")
                {
                    item.id = "Foreground_back";
                }

                // A repeated id overwrites the earlier entry.
                backgroundItems[item.id] = item;
            }
            else
            {
                itemsDictionary[item.id] = item;
            }
        }
    }
}
