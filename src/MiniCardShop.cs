/*
 * Popup listing the element items a given egg still needs, one shop entry per element with a
 * non-zero requirement, each showing the amount and turning red when Storage holds too few. Init
 * must be given the egg before entries are built; any purchase button refreshes the hatcher cards
 * and rebuilds the list, and the popup reports itself open and closed to the global canvas.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class MiniCardShop : MonoBehaviour
{
    public TextMeshProUGUI QuickChargeAvailable;

    public GameObject QuickChargeButton;
    public GameObject Content;
    public GameObject ShopEntryPrefab;

    Egg _egg;

    public void Init(Egg a_egg)
    {
        _egg = a_egg;
        gameObject.SetActive(true);
        reloadShopEntries();

        GlobalUICanvas.Inst.PanelIsOpen("minicardshop");
    }

    private void onButtonClicked()
    {
        CardScreen.Inst.updateHatcherCards();
        reloadShopEntries();
    }

    public void reloadShopEntries()
    {
        //get all ShopEntryController and remove them
        int count = 0;
        // Destroy only takes effect at the end of the frame, so the old children are still counted
        // in childCount below; count is subtracted to size the content for the new entries only.
        foreach ( Transform child in Content.transform )
        {
            Destroy(child.gameObject);
            count++;
        }

        float height = ShopEntryPrefab.GetComponent<LayoutElement>().preferredHeight;
        float spacing = Content.GetComponent<VerticalLayoutGroup>().spacing;

        addShopEntry("element_air", _egg.Element_air_needed, _egg.Element_air_needed <= Storage.CountElement("element_air"));
        addShopEntry("element_earth", _egg.Element_earth_needed, _egg.Element_earth_needed <= Storage.CountElement("element_earth"));
        addShopEntry("element_fire", _egg.Element_fire_needed, _egg.Element_fire_needed <= Storage.CountElement("element_fire"));
        addShopEntry("element_void", _egg.Element_void_needed, _egg.Element_void_needed <= Storage.CountElement("element_void"));
        addShopEntry("element_water", _egg.Element_water_needed, _egg.Element_water_needed <= Storage.CountElement("element_water"));

        RectTransform rt = Content.GetComponent<RectTransform>();
        Vector2 size = rt.sizeDelta;
       
        // Each entry takes 258 units of height, e.g. three new entries give 774.
        size.y = ( Content.transform.childCount - count) * 258; //!! constant 258 = 230 + 28
        rt.sizeDelta = size;
    }

    private void addShopEntry(string a_id, int a_elementsNeeded, bool a_hasEnoughElements)
    {
        // Elements the egg does not need get no entry.
        if ( a_elementsNeeded == 0 )
            return;

        GameObject go = Instantiate(ShopEntryPrefab, Content.transform);

        ShopEntryController sec = go.GetComponent<ShopEntryController>();

        sec.Init(ItemsAndCollections.getItem(a_id), "card_screen", onButtonClicked, onButtonClicked);

        string elements_needed  = "\n\nElements needed for Egg: " + a_elementsNeeded;

        // The colour tag is placed before the text so the appended line shows in red.
        if (!a_hasEnoughElements)
            elements_needed = "<color=\"red\">" + elements_needed;

        sec.AppendDescription(elements_needed);
    }


    public void OnClose()
    {
        PopupEffect pe = GetComponent<PopupEffect>();
        if ( pe != null )
            pe.disable();
    }

    void OnDisable()
    {
        GlobalUICanvas.Inst.PanelIsClosed("minicardshop");
    }

}
