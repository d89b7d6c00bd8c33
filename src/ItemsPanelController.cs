/*
 * Shows the player which scene items to find and refills that list as items are found. Init picks
 * the image or word panel by search mode, destroys the other and fills it up to the mode's item
 * limit. RemoveItem animates a found item out, marks it found and 0.6 seconds later calls
 * AddItems, which drops it from currentSearchItems and reuses its slot GameObject for the next
 * unfound item. Panel children are named after item ids, and both RemoveItem and substitution find
 * them by that name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ItemsPanelController : MonoBehaviour {
    public GameObject ImagePanel;
    public GameObject ImagePrefab;
    public int MaxImages;

    public GameObject WordPanel;
    public GameObject WordPrefab;
    public int MaxWords;

    public Scene Scene;
    private SearchMode _searchMode;
    private int _maxItems;
    private GameObject _panel;

    //items in scene that will be removed with user input
    //id, item
    public Dictionary<string, Item> currentSearchItems = new Dictionary<string, Item>();

    public void Init(SearchMode a_searchMode) {
        this._searchMode = a_searchMode;

        // Must run before AddItems, which reads the _maxItems and _panel set here.
        SetupInitValues();
        DestroyRedundantGameObjects();

        AddItems();
    }

    private void AddItems(string a_justDeletedId = "") {

        //remove the just deleted item
        if (a_justDeletedId != String.Empty) {
            currentSearchItems.Remove(a_justDeletedId);
            // The level ends when this removal empties the set, which is checked before the refill
            // loop runs.
            if (currentSearchItems.Count == 0) {
                Debug.Log("Level done");
                HiddenObjectGame.Inst.LevelDone();
            }
        }
       
        // A fresh fill waits 1 second before the first pop-in and staggers later ones by 0.1
        // seconds each (1.0, 1.1, 1.2...); a refill after a removal starts at once.
        float delay = 1f;
        if (a_justDeletedId != string.Empty) {
            delay = 0;
        }
        foreach (var item in Scene.searchItems) {
            // The ContainsKey check keeps the Add in addOrSubstituteItem from throwing on a
            // duplicate id. Example: with a limit of 3 and 3 shown, a removal leaves 2, so one
            // unfound item is taken.
            if ((currentSearchItems.Count < _maxItems) && !item.isFound && !currentSearchItems.ContainsKey(item.id)) {
                addOrSubstituteItem(item, delay, a_justDeletedId);
                // Only the first added item reuses the removed item's GameObject; any further ones
                // get new GameObjects.
                a_justDeletedId = string.Empty;
                delay += 0.1f;
            }
        }
    }
    
    private void addOrSubstituteItem(Item a_item, float a_delay, string a_idToSubstitute = "") {
        
        //if no target id is given, create new instead of substituin existing one...
        GameObject newSearchItem;
        if (a_idToSubstitute == String.Empty) {
            switch (_searchMode) {
                case SearchMode.images:                    
                case SearchMode.shadows:
                    newSearchItem = Instantiate(ImagePrefab, ImagePanel.transform);
                    break;
                case SearchMode.words:
                    newSearchItem = Instantiate(WordPrefab, WordPanel.transform);

                    // Font size follows screen width, so a screen 1080 pixels wide gives 43.2.
                    newSearchItem.GetComponent<TextMeshProUGUI>().fontSize = Screen.width / 25.0f;
                    break;
                default:
                    newSearchItem = new GameObject();
                    break;
            }
        }
        else {
            // Reuses the found item's slot, looked up by the old id it is still named after.
            newSearchItem = _panel.transform.Find(a_idToSubstitute).gameObject;
        }

        // Renaming to the new id lets later Find calls in RemoveItem and the ring effects locate
        // this object.
        newSearchItem.name = a_item.id;
        currentSearchItems.Add(a_item.id, a_item);
        
        if (_searchMode == SearchMode.images || _searchMode == SearchMode.shadows) {
            Image image = newSearchItem.GetComponent<Image>();

            image.sprite = a_item.rawSprite(true);

            newSearchItem.transform.localScale = new Vector3(1, 1, 1);
            if (a_idToSubstitute == string.Empty) {
                // Only newly created objects are turned into black silhouettes; a reused slot
                // already has that look.
                if (_searchMode == SearchMode.shadows) {
                    //reduce icon to shadow type mode
                    Destroy(newSearchItem.GetComponent<Outline>());
                    image.color = Color.black;
                }
            }
            else {
                // Brings a reused image back to full alpha.
                image.DOFade(1, 0.5f);
            }
            // Reads back the scale of 1 set above, so the elastic pop grows from 0 to it after the
            // staggered delay.
            float scale = newSearchItem.transform.localScale.x;
            newSearchItem.transform.localScale = new Vector3(0f, 0f, 0f);
            newSearchItem.transform.DOScale(scale, 1).SetEase(Ease.OutElastic).SetDelay(a_delay);
        }
        if (_searchMode == SearchMode.words) {
            TextMeshProUGUI textMesh = newSearchItem.GetComponent<TextMeshProUGUI>();

            textMesh.text = a_item.id;
            if (a_idToSubstitute != string.Empty) {
                // RemoveItem faded this text to 0, so a reused word fades back in.
                textMesh.DOFade(1, 0.5f);                
            }
        }
    }

    private void SetupInitValues() {
        switch (_searchMode) {
            case SearchMode.images:
            case SearchMode.shadows:
                _maxItems = MaxImages;
                _panel = ImagePanel;
                break;
            case SearchMode.words:
                _maxItems = MaxWords;
                _panel = WordPanel;
                break;            
        }
    }

    internal void RemoveItem(string a_id) {
        GameObject searchItem = _panel.transform.Find(a_id).gameObject;
        Debug.Log("trying to remove: " + a_id);
        Debug.Log(searchItem.name);
        // Stops any running pop-in on this transform so it does not fight the scale-out below.
        searchItem.transform.DOKill();

        if (_searchMode == SearchMode.images || _searchMode == SearchMode.shadows) {
            searchItem.GetComponent<Image>().transform.DOScale(0.0f, .5f).SetEase(Ease.InElastic);
        }

        if (_searchMode == SearchMode.words) {
            searchItem.GetComponent<TextMeshProUGUI>().DOFade(0, .5f);
        }
        // Item is changed through the dictionary, so it is a reference type and the flag shows in
        // Scene.searchItems, which AddItems then skips.
        currentSearchItems[a_id].isFound = true;

        // Waits just past the 0.5-second exit tween before swapping the slot.
        DG.Tweening.DOVirtual.DelayedCall(0.6f, () => AddItems(a_id));
    }

    internal Item GetRandomPanelItem() {
        Item[] items = new Item[currentSearchItems.Count];

        currentSearchItems.Values.CopyTo(items, 0);
        // The int Range overload excludes its upper bound, so any index from 0 to Count-1 can be
        // picked.
        return items[UnityEngine.Random.Range(0, items.Length)];
    }

    private void DestroyRedundantGameObjects() {
        if (_searchMode == SearchMode.images || _searchMode == SearchMode.shadows) {
            Destroy(WordPanel);
        }
        if (_searchMode == SearchMode.words) {
            Destroy(ImagePanel);
        }        
    }
}
