/*
 * Runs the game's startup setup. The first Init counts a session and does the one-time setup of
 * storage, translations, item placement, mission characters and the ad-free offer handler. Item
 * data loading, card data and clearing open panels run on every call. RefreshAfterUpdate reloads
 * the data-driven parts, and does nothing until Init has run once.
 */
using UnityEngine;

public class GameController
{
    private static bool firstRun = true;

    public static void Init()
    {
        // just in case Init is called when the first scene starts
        if( firstRun ){
            Storage.Sessions++;
        }

        if (firstRun)
        {
            Storage.TryInit();
        }

        if (firstRun)
        {
            Translations.InitTranslations();
        }

		bool refreshAfterUpdate = ItemsAndCollections.Init();
		// The treasure chest item is added only when item loading reports a refresh.
		if(refreshAfterUpdate)
		{
			addSpecialItems();
		}

        if (firstRun)
        {
            ItemsAndCollections.loadItemsToPortals();
        }
        if (firstRun)
        {
            MissionCharactersConfig.Init();
        }

        if (firstRun) {
            AdJoeHandler.Init();
        }

		CardDatas.Init();

		GlobalUICanvas.Inst.ClearAllOpenPanels();

        firstRun = false;
    }

    public static void RefreshAfterUpdate ()
	{
		Storage.Log ("RefreshAfterUpdate()");
        if (firstRun) return;

        Translations.InitTranslations(true);
        Storage.setCount = SetCounter.getSetCount();

		ItemsAndCollections.Init(true);
		addSpecialItems();
		ItemsAndCollections.loadItemsToPortals();
		MissionCharactersConfig.Init();
	}

	static void addSpecialItems() {
		CollectionItem chest = new CollectionItem ();
		chest.id = "treasure_chest";
		chest.name = "Treasure Chest";
		ItemsAndCollections.collectionItems.Add (chest);
    }
}
