/// <summary>
/// Static holder for results passed between the core game and other screens; AddItem raises
/// ItemAdded, which starts with an empty handler so it can be raised with no subscribers.
/// </summary>
internal class CoreGameData
{
	public static int CurrentScene;
	public static bool LastGameWasWon;
	public static bool SkipCoreGame;
    public static bool CoreSkipNextClick;
    public static bool StarAdded;
    public static int CoinsWon;

	public static bool DidShowAdLastGame;


	// item stuff
    public static event System.Action<CollectionItem, UnityEngine.GameObject> ItemAdded = (CollectionItem a_item, UnityEngine.GameObject a_gameobject) => { };
    public static void AddItem(CollectionItem a_item, UnityEngine.GameObject a_gameobject) {
        ItemAdded(a_item, a_gameobject);
    }

}
