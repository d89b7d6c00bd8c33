/*
 * Builds and runs the scrolling card collection screen. On start it lays out a divider and a
 * row-wrapped grid of hatcher slots, then a divider and grid per card group, all as children of
 * Content2, using a running cursor (_offX, _offY) that moves down as items are added. Every
 * instantiated object goes into _cards, which Update scans every other frame to hide objects
 * outside the screen plus a tenth of its height above and below. Taps go through onScreenTapped,
 * which zooms in one ICard and locks scrolling until ZoomOutCurrentCard or DestroyHatcher releases
 * it; hatchers call back through the static Inst.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using TMPro;
using static System.Math;
using static UnityEngine.Random;
using static UnityEngine.Screen;
using static UnityEngine.GameObject;
using static UnityEngine.Debug;
using static Track;
using static CardDatas;

public class CardScreen : MonoBehaviour
{
  public GameObject Card;
  public GameObject HatchCard;
  public GameObject Divider;
  public ScrollRect  ScrollRect;
  public TextMeshProUGUI ProgressLabel;
  public CantHatchPopup CantHatchPopup;
  public HatchNotYetReadyPopup HatchNotYetReadyPopup;
  public GameObject Content2;
  public MiniCardShop MiniCardShop;
  public GameObject UpButton;

  private Vector2 _contentSizeDelta;
  private ICard _zoomedInCard;
  private bool _alternate;
  private bool _hasCloseBeenTapped;
  private List<GameObject> _cards = new List<GameObject>();
  private Dictionary<int, Card> _cardsDict = new Dictionary<int, Card>();
  private Dictionary<int, CardHatch> _hatcherDict = new Dictionary<int, CardHatch>();
  /// <summary>
  /// Vertical layout cursor in Content2's local space; it only ever decreases as dividers and rows
  /// are added.
  /// </summary>
  private float _offY = -170;
  private float _offX;
  private int _horizontalMaxCards = 3;
  private float _leftBorder;
  private float _rightBorder;
  private float _stepSize;
  public static CardScreen Inst;

  void Start()
  {
    Inst = this;
    GameController.Init();
    GlobalUICanvas.Inst.ClearAllOpenPanels();
    SoftKeys.BackButtonCallback = () => onClose();
    CantHatchPopup.Init();
    HatchNotYetReadyPopup.Init();
    // With three cards per row across 800 units, the left border is 800/3/2 ≈ 133.3, the step is
    // 800/3 = 266 by integer division, and the right border is ≈ 666.7.
    _leftBorder = 800f/_horizontalMaxCards/2f;
    _rightBorder = 800f - _leftBorder;
    _stepSize = 800/_horizontalMaxCards;
    // Hatchers are laid out before cards because both sections advance the same _offY cursor.
    LoadHatchers();
    LoadCards();
    updateCompletion();
    TutorialPopup.Inst.show("card_screen_tutorial");
    Track.Event("open_card_screen", new Dictionary<string, object>{{"cards_collected", CardsInfo.CardsCollected}});
  }

  public void updateCompletion()
  {
    ProgressLabel.text = Translations.translate("card_screen_completed", new string[] {CardsInfo.CardsCollected + "", CardsInfo.TotalCards + ""});
  }

  void Update()
  {
    // Visibility culling runs only on every second frame.
    _alternate = !_alternate;
    if (_alternate)
      return;

    float areaHeight = Screen.height * 0.1f;
    // The visible band reaches 10% of screen height past each edge; a 1080 px screen gives −108 to
    // 1188.
    float minY = -areaHeight;
    float maxY = Screen.height + areaHeight;
    UpdateFromController(minY, maxY);
  }

  private void LoadHatchers()
  {
    var ids = Storage.HatchingIds();
    addDivider(Translations.translate("hatch_header"));
    _offX = _leftBorder;
    for (int i =0; i < CardsInfo.MAX_HATCHERS; i++)
    {
      var cur = Instantiate(HatchCard, Content2.transform);
      var rt = cur.GetComponent<RectTransform>();
      rt.localPosition = new Vector2(_offX, _offY);
      rt.localScale = new Vector3(1.2f, 1.2f, 1.2f);

      _contentSizeDelta.y = Abs(-_offY + rt.sizeDelta.y * 0.5f);
      Egg egg;
      // An id of −1 marks an empty slot; HatchingIds must return at least MAX_HATCHERS entries or
      // this indexing throws.
      if (ids[i] == -1)
        egg = null;
      else
        egg = new Egg(ids[i]);
      cur.GetComponent<CardHatch>().Init(egg);
      _cards.Add(cur);
      if (egg != null)
        _hatcherDict[ids[i]] = cur.GetComponent<CardHatch>();

      // The last item never starts a new row; the section instead ends with the fixed 200-unit gap
      // below.
      calcOffsetToNextCard(rt.sizeDelta.y, i == CardsInfo.MAX_HATCHERS - 1);
    }
    _offY -= 200;
  }

  private void LoadCards()
  {
    // The content size is read again here, and its height is recomputed from each card's bottom
    // edge, so the final value covers the last card plus 100 units.
    _contentSizeDelta = Content2.GetComponent<RectTransform>().sizeDelta;
    CardDatas.Init();
    foreach (var kvp in CardDatas.CardDict)
    {
      // Each group's caption comes from its first card; CardDict never holds an empty list,
      // because a list is created only when a card is added to it.
      addDivider(kvp.Value[0].group_name);
      _offX = _leftBorder;
      int count = kvp.Value.Count;
      for (int index = 0; index < count; ++index)
      {
        var cardData = kvp.Value[index];
        var cur = Instantiate(Card, Content2.transform);
        var rt = cur.GetComponent<RectTransform>();
        rt.localPosition = new Vector2(_offX, _offY);
        rt.localScale = new Vector3(1.2f, 1.2f, 1.2f);

        _contentSizeDelta.y = Abs(-_offY + rt.sizeDelta.y * 0.5f);
        cur.GetComponent<Card>().Init(cardData, kvp.Value[index].file);
        // Cards start inactive; the next culling pass in Update activates those on screen.
        cur.SetActive(false);
        _cards.Add(cur);
        _cardsDict[cardData.index] = cur.GetComponent<Card>();

        calcOffsetToNextCard(rt.sizeDelta.y, index == count-1);
      }
      _offY -= 200;
    }
    _contentSizeDelta.y += 100;
    Content2.GetComponent<RectTransform>().sizeDelta = _contentSizeDelta;
    Log(_contentSizeDelta.y);
  }

  public void DestroyHatcher(int a_id)
  {
    // Throws KeyNotFoundException if the id has no registered hatcher. The slot stays in _cards as
    // a disabled card; only its registration and the zoom lock are cleared.
    _hatcherDict[a_id].Disable();
    _hatcherDict[a_id].ZoomOut();
    _hatcherDict.Remove(a_id);
    _zoomedInCard = null;
    ScrollRect.vertical = true;
  }

  public void updateHatcherCards()
  {
    foreach (var kvp in _hatcherDict)
      kvp.Value.UpdateValues();
  }

  internal void ActivateCard(int a_index)
  {
    Log("hatched " + a_index);
    SnapTo(_cardsDict[a_index].GetComponent<RectTransform>());
    // The card activates after one second, the same time the SnapTo scroll takes.
    DOVirtual.DelayedCall(1, _cardsDict[a_index].Activate);
  }

  void SnapTo(RectTransform target, bool a_fromButton = false)
  {
    // Layout is forced first so that the anchored positions read below are current.
    Canvas.ForceUpdateCanvases();

    RectTransform content2 = Content2.GetComponent<RectTransform>();
    Vector2 valuePosition = content2.anchoredPosition;
    RectTransform rTransScroll = ScrollRect.GetComponent<RectTransform>();
    float scrollViewOffset = rTransScroll.rect.height / 2;
    // Find the postion of target card in the scroll view
    float posY = target.anchoredPosition.y;

    // The target content y is the negated card y minus half the viewport: a card at −1500 in a
    // 1000-high view gives 1500 − 500 = 1000.
    valuePosition.y = -posY - scrollViewOffset;

    if (a_fromButton)
    {
      if (valuePosition.y - content2.anchoredPosition.y > -400)
        content2.anchoredPosition = valuePosition;
      else
        content2.DOAnchorPosY(valuePosition.y, 1);
    }
    else
      content2.DOAnchorPosY(valuePosition.y, 1);
  }

  private void calcOffsetToNextCard(float a_cardHeight, bool a_isLastCard)
  {
    // Advances one column and wraps to the left border, 1.4 card heights lower, once x passes the
    // right border. For example, x goes 133.3 → 399.3 → 665.3 with no wrap, then 931.3 wraps,
    // giving three per row.
    _offX += _stepSize;
    if (_offX > _rightBorder && !a_isLastCard)
    {
      _offX = _leftBorder;
      _offY -= a_cardHeight * 1.4f;
    }
  }

  private void addDivider(string a_caption)
  {
    var divider = Instantiate(Divider, Content2.transform);
    var rt = divider.GetComponent<RectTransform>();
    // The divider is centred on the cursor after a half-height move; the cursor then passes its
    // other half plus a 220-unit gap before the first row.
    _offY -= rt.sizeDelta.y * 0.5f;
    rt.localPosition = new Vector2(35, _offY);
    _offY -= rt.sizeDelta.y * 0.5f;
    _offY -= 220;

    divider.transform.Find("Caption").GetComponent<TextMeshProUGUI>().text = a_caption;
    _cards.Add(divider);
  }

  public void ZoomOutCurrentCard()
  {
    if (_zoomedInCard != null)
    {
      _zoomedInCard.ZoomOut();
      _zoomedInCard = null;
      ScrollRect.vertical = true;
      UpButton.SetActive(true);
    }
  }

  public void onScreenTapped(BaseEventData a_data)
  {
    // While a card is zoomed in, any tap only zooms it out.
    if (_zoomedInCard != null)
    {
      ZoomOutCurrentCard();
      return;
    }

    if (GlobalUICanvas.Inst.AnyPanelsOpen)
      return;

    PointerEventData cursor = a_data as PointerEventData;
    List<RaycastResult> results = new List<RaycastResult>();
    GraphicRaycaster raycaster = GameObject.Find("Canvas").GetComponent<GraphicRaycaster> ();
    raycaster.Raycast(cursor, results);
    foreach (RaycastResult result in results)
    {
      ICard icard = null;
      // Walks up from the hit object to the nearest ICard; the loop stops before the root
      // transform, so an ICard on a root object is never found.
      for (var parent = result.gameObject.transform; parent.parent != null; parent = parent.parent.transform)
      {
        icard = parent.GetComponent<ICard>();
        if (icard != null)
          break;
      }
      // The first hit that belongs to a tappable card wins; scrolling is frozen and its velocity
      // cleared so the list stays still under the zoomed card.
      if (icard != null && icard.canTap)
      {
        _zoomedInCard = icard;
        icard.ZoomIn();
        ScrollRect.vertical = false;
        ScrollRect.velocity = new Vector2();
        UpButton.SetActive(false);
        break;
      }
    }
  }

  public void UpdateFromController(float minY,float maxY)
  {
    var count = _cards.Count;
    for (int index = 0;index<count;index++)
    {
		  var gameObject = _cards[index];
      // Null entries are skipped, and SetActive is called only when the state actually changes.
      if(gameObject != null){
        var posY = gameObject.transform.position.y;
        var active = ! (posY < minY || posY > maxY);
        if (active && !gameObject.activeSelf)
          gameObject.SetActive(active);
        if (!active && gameObject.activeSelf)
          gameObject.SetActive(active);
      }
    }
  }

  public void onClose()
  {
    // Stops a repeated close, by button or back key, from loading the map scene twice.
    if (_hasCloseBeenTapped)
      return;
    _hasCloseBeenTapped = true;
    SoundController.playSound("click");
    Transition.LoadScene ("map");
  }

  public void onUp()
  {
    // Ignored while zoomed in; _cards[0] is the hatcher divider, the first object added.
    if (_zoomedInCard == null)
    {
      SnapTo(_cards[0].transform.GetComponent<RectTransform>());
      SoundController.playSound("click");
    }
  }
}
