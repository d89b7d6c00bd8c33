/*
 * Drives one item slot's image, label and click behaviour from the item's current state.
 * UpdateState looks up whether the item is owned, is some collection's reward, sits in an unlocked
 * portal, or is the reward of an active mission. From that it picks one of three looks: full
 * colour, a dark silhouette, or a faint question mark with the label hidden. Clicking opens the
 * item detail only while the label is visible, so unknown items stay hidden.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class CollectionItemController : MonoBehaviour
{
	public Image itemImage;
	public TextMeshProUGUI label;
	public Button button;
	public Sprite QuestionMark;
	
	private string _id;
    public string id { get { return _id; } }
	CollectionScreen _collectionScreen;
	internal bool inInventory;
	internal bool isLocatedInUnlockedPortal;
	internal bool isLocatedInActiveMission;
    internal bool isCollectionReward;
    bool _isMini;

    internal void Init(CollectionItem a_item, CollectionScreen a_collectionScreen, bool a_isMini = false)
	{
		_id = a_item.id;
		_collectionScreen = a_collectionScreen;
        _isMini = a_isMini;

        label.text = a_item.name;
        UpdateState();

        // Slots built without a screen are display-only, so their button is disabled instead of
        // wired.
        if (_collectionScreen != null) {
            button.onClick.AddListener(OnClick);
        }
        else {
            button.enabled = false;
        }
	}
    

    internal void UpdateState(bool a_forceSilhouette = false)
	{
		inInventory = Storage.HasInventoryItem(_id);

        Collection col = ItemsAndCollections.getCollectionWithReward(RewardParser.makeItemReward( _id ));
        isCollectionReward = col != null;
        

        isLocatedInUnlockedPortal = false;
		int portalId = Storage.findRewardInPortals(RewardParser.makeItemReward(_id));
		if (portalId != -1 && !Storage.isSceneLocked(portalId))
		{
			isLocatedInUnlockedPortal = true;
		}

		isLocatedInActiveMission = false;
		Mission mission = Missions.getActiveMissionWithReward(RewardParser.makeItemReward( _id ));
        if (mission != null) {
			isLocatedInActiveMission = true;
		}

		if (inInventory)
		{
			itemImage.color = new Color (1f, 1f, 1f, 1f);
			itemImage.sprite = ItemsInAtlas.Inst.getItemSprite (_id, _isMini);

            label.gameObject.SetActive(true);
		}
		else if (isLocatedInUnlockedPortal || isLocatedInActiveMission || isCollectionReward || a_forceSilhouette )
		{
			// Known but not owned: shows a 60% opaque black silhouette of the real sprite;
			// a_forceSilhouette lets callers show it even when the item has no known source.
			itemImage.color = new Color(0f, 0f, 0f, 0.6f);        
			itemImage.sprite = ItemsInAtlas.Inst.getItemSprite(_id, _isMini);
            
            label.gameObject.SetActive(true);
        }
		else
		{
			itemImage.sprite = QuestionMark;
			itemImage.color = new Color(0f, 0f, 0f, 0.25f);

            label.gameObject.SetActive(false);
        }
	}

    void OnClick()
    {
        if (label.gameObject.activeSelf) {
            _collectionScreen.showItemDetail(_id);
        }
    }
}
