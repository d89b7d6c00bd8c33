/*
 * Builds name-keyed sprite lookups from the arrays assigned in the inspector and answers sprite
 * and texture queries by item id. Full-size and loose sprites share one dictionary, mini sprites
 * have their own, and other scripts reach it through the static Inst.
 */
using UnityEngine;
using System.Collections.Generic;

public class ItemsInAtlas : MonoBehaviour
{
    public Sprite[] items;
    public Sprite[] looseItems;
    public Sprite[] miniItems;
    public static ItemsInAtlas Inst;
    
    private Dictionary<string, Sprite> itemDict;
    private Dictionary<string, Sprite> miniItemDict;

    private void Awake() {
        Inst = this;

        itemDict = new Dictionary<string, Sprite>();
        miniItemDict = new Dictionary<string, Sprite>();

        try
        {

            foreach (Sprite item in items) {
                itemDict[item.name] = item;
            }

            foreach (Sprite loose in looseItems) {
                // Loose sprites are added after full ones, so a loose sprite with the same name
                // replaces it.
                itemDict[loose.name] = loose;
            }


            foreach (Sprite mini in miniItems) {
                miniItemDict[mini.name] = mini;
            }
        }
        catch
        {
            Debug.Log("<color=red>Error: </color> make sure you add all items to GlobalUICanvas/ItemsInAtlas.");
        }
    }

    /// <summary>
    /// A mini request falls back to the full-size sprite when no mini exists; an id in neither
    /// dictionary throws.
    /// </summary>
    public Sprite getItemSprite(string a_id, bool a_isMini = false) 
    {
        if (a_isMini && miniItemDict.ContainsKey(a_id)) return miniItemDict[a_id];

        if (itemDict.ContainsKey(a_id)) return itemDict[a_id];

        throw new System.Exception("Can't find sprite with id: " + a_id);
    }

    internal bool doesSpriteExistInAtlas(string a_id)
    {
        return itemDict.ContainsKey(a_id) && itemDict[a_id] != null;
    }

    public Texture GetTexture(string a_id)
    {
        // An unknown id throws KeyNotFoundException from the dictionary indexer.
        return itemDict[a_id].texture;
    }
}
