/*
 * Hosts the scrollable list of collection rows and routes the player to where an item can be
 * found. Init sets the static Inst, then builds one CollectionController per collection once and
 * refreshes them; later calls only refresh Inst and the cached transform. UpdateState asks every
 * row to refresh and lights the collection button when any row has a rune available. locateItem
 * and showItemDetail both base their choices on the same lookups: the active mission offering the
 * item, the portal holding it, and whether it is some collection's reward.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class CollectionScreen : MonoBehaviour
{
	
	public GameObject collectionPrefab;
	public RectTransform CollectionRectTransform;
	public RectTransform TopBarRectTransform;
	public MapController mapController;
	public ScrollRect scrollRect;
    public ScrollViewEx ScrollViewEx;
    public CollectionButtonController CollectionButtonController;

    public RectTransform CollectionButtonRectTransform
    {
        get { return CollectionButtonController.GetComponent<RectTransform>(); }
    }

    public CollectionButtonController CollectionButton {
        get {
            return CollectionButtonController;
        }
    }
    
    public static CollectionScreen Inst;

	bool _isInitDone;
	RectTransform _rectTransform;
	List<CollectionController> _collectionControllers = new List<CollectionController>();

	internal void Init()
	{
		Inst = this;
		_rectTransform = GetComponent<RectTransform>();

		// Rows are built only on the first call, so open() can call Init every time without
		// duplicating them.
		if (!_isInitDone)
		{

			// align self
			Vector3 itemPos = _rectTransform.localPosition;
			itemPos.x = 0;
			_rectTransform.localPosition = itemPos;

			GameObject item;

			Vector2 sizeDelta = _rectTransform.sizeDelta;

			foreach (Collection col in ItemsAndCollections.collections)
			{
				item = Instantiate(collectionPrefab, this.transform);
				CollectionController controller = item.GetComponent<CollectionController>();
                item.transform.localScale = new Vector3(1f, 1f, 1f);
                controller.Init(col, this);

				sizeDelta.y = item.GetComponent<RectTransform>().localPosition.y + item.GetComponent<RectTransform>().sizeDelta.y * 0.5f;

				_collectionControllers.Add(controller);
			}

            Vector2 d = this.CollectionRectTransform.sizeDelta;
            // The list height follows the top bar's height minus 300 units.
            d.y = this.TopBarRectTransform.sizeDelta.y - 300;
            this.CollectionRectTransform.sizeDelta = d;


            UpdateState();
			_isInitDone = true;
		}


	}

	/// <summary>
	/// Try to locate the item. This means either open the portal/mission where it is located, or
	/// showing the detail if it's in inventory, or redirecting to the shop if we can buy it.
	/// </summary>
	/// <param name="a_id"></param>
	public void locateItem(string a_id, bool a_autoShowPortalsAndMissions = true)
	{

		CollectionItem collectionitem = ItemsAndCollections.getItem(a_id);
        Mission mission = Missions.getActiveMissionWithReward(RewardParser.makeItemReward(collectionitem.id));

		string rewardString = RewardParser.makeItemReward(a_id);
		int portalId = Storage.findRewardInPortals(rewardString);

        // An active mission takes priority over a portal; only when neither holds the item does
        // the screen scroll to its slot.
        if (mission != null) {
            MissionQueueController.Inst.Highlight(mission);

            if (a_autoShowPortalsAndMissions) {
                MissionPopup.Inst.show(mission);
            }
        }
        else if (portalId != -1)
		{
            

			this.TopBarRectTransform.GetComponent<TopBar>().Close();
			mapController.HighLightPortal(portalId, true);

			if (a_autoShowPortalsAndMissions)
			{
				// Starts the portal's level straight away, passing along the item's reward string.
				SceneController.Inst.onLevelStart(portalId, 1, rewardString);
			}
			
		}
		else
		{
			this.TopBarRectTransform.GetComponent<TopBar>().Open();

            // Collection slots are named by the bare item id.
            GameObject target = GameObject.Find(a_id);
            Transform t = target.transform;
			// The slot's parent is the row's item container, whose parent is the
			// CollectionController row itself.
			RectTransform collectionRect = t.parent.parent.GetComponent<RectTransform>();
			// Maps the row's y offset to a scroll position: with a list height of 2000 and a row
			// at y = -500, InverseLerp gives 0.25 and the view scrolls to 0.75.
			float vp = 1.0f-Mathf.InverseLerp(0, -_rectTransform.sizeDelta.y, collectionRect.anchoredPosition.y);
			scrollRect.verticalNormalizedPosition = vp;


			Transform itemTransform = target.transform.Find ("Item");
			// Fourteen yoyo loops pulse the icon seven times and leave it at its original scale.
			itemTransform.DOScale (1.5f, 0.3f).SetEase (Ease.OutCirc).SetLoops (14, LoopType.Yoyo);

            this.ScrollViewEx.SnapTo(collectionRect.GetComponent<RectTransform>());

        }		
	}

	internal void UpdateState()
	{
        bool rune = false;
        foreach (CollectionController controller in _collectionControllers)
		{
			controller.UpdateState();
            if (controller.runeAvailable)
            {
                rune = true;
            }
        }
        CollectionButtonController.Init(rune);
	}

    internal void showItemDetail(string a_id, bool a_force_no_buy = false, bool a_force_return_to_map = false, Mission a_return_to_mission = null, bool a_is_collection_reward = false, int a_portalId = -1)
    {
        CollectionItem item = ItemsAndCollections.getItem(a_id);

        bool showGetTo = false;


        bool collectionRewardExists = ItemsAndCollections.doesCollectionRewardExist( RewardParser.makeItemReward( a_id ) );

        int portalId = Storage.findRewardInPortals( RewardParser.makeItemReward(a_id) );
        
        // The go-to option shows for collection rewards and for items in an unlocked portal; an
        // item in a locked portal, or in none, gets no go-to option.
        if (collectionRewardExists) {
            showGetTo = true;
        }
        else if (portalId == -1) {
            showGetTo = false;
        }
        else if (!Storage.isSceneLocked(portalId)) {
            showGetTo = true;
        }

        bool showBackToPortal = showGetTo;
        if (collectionRewardExists) {
            showBackToPortal = false;
        }

        bool showBuy = true;
        if (a_force_return_to_map) {
            showBuy = false;
        }

        if (a_force_no_buy) {
            showBackToPortal = false;
        }

        
        // The mission and collection-reward overrides come last, so they win over the portal-based
        // choices above; a_is_collection_reward clears both options.
        Mission mission = Missions.getActiveMissionWithReward(RewardParser.makeItemReward(item.id));
        if (mission != null)
        {
            showGetTo = true;
            showBackToPortal = false; 
        }

        if (a_is_collection_reward) {
            showGetTo = false;
            showBackToPortal = false;
        }



       
        ItemDetail.Inst.Show(a_id, showBuy, showGetTo, showBackToPortal, a_return_to_mission, a_is_collection_reward, a_portalId);
    }

	internal void open() {
		Init ();
		CollectionRectTransform.gameObject.SetActive( true );
		TutorialPopup.Inst.show("tutorial_first_collection_open",null,true);

		// The second tutorial is offered only after more than three started scenes and once the
		// first tutorial has been shown.
		if( Storage.ScenesStarted > 3 && Storage.hasTutorialBeenShown( "tutorial_first_collection_open" ) ){
			TutorialPopup.Inst.show("tutorial_second_collection_open",null,true);
		}
	}
    
	internal void close() {
		CollectionRectTransform.gameObject.SetActive( false );
    }


    


}
