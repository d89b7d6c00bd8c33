/*
 * Drives one hatcher slot on the card screen for a single Egg. Init fills the element counters
 * from Storage, starts a once-a-second timer refresh and, for an egg already hatching, jumps
 * straight to the hatching layout. onActionButton sends a tap to opening, a not-ready popup,
 * starting the hatch or the mini card shop, depending on the egg's state, and calls back into
 * CardScreen.Inst to refresh the other hatchers, zoom out or swap the slot for the hatched card.
 * updateButtons is the shared refresh after each state change; it reads _isZoomedIn, set by ZoomIn
 * and ZoomOut, to choose between the caption message and the action buttons.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using TMPro;
using static System.Math;
using static UnityEngine.Random;
using static UnityEngine.Screen;
using static UnityEngine.GameObject;
using static UnityEngine.Color;
using static Track;

public class CardHatch : MonoBehaviour, ICard
{
  public TextMeshProUGUI Element_Air;
  public TextMeshProUGUI Element_Fire ;
  public TextMeshProUGUI Element_Void ;
  public TextMeshProUGUI Element_Water;
  public TextMeshProUGUI Element_Earth;
  public TextMeshProUGUI Element_Time ;
  public TextMeshProUGUI Message ;
  public GameObject Button;
  public GameObject HalveTimeGameObject;
  public GameObject BuyButton;
  public CanvasGroup panel;
  public GameObject enabledCard;
  public GameObject disabledCard;
  public TextMeshProUGUI HatchNowPrice;
  public GameObject ArrowEffect;
  public Image EggImage;
  public _2dxFX_LightningBolt ReadyEffect;
  private Vector3 _basePosition;
  private int _id;
  private Egg _egg;
  private bool _isZoomedIn;
  private bool _wobble;
  private Tween _wobbleCall;
  /// <summary>
  /// Coin cost of finishing a hatch at once; it fills the price label, and the buy button is shown
  /// only if Storage.Coins covers it when Init runs.
  /// </summary>
  private const int hatchPrice = 200;

  #region UI
  internal void Init(Egg a_egg)
  {
    _egg = a_egg;

    HatchNowPrice.text = "" + hatchPrice;
    BuyButton.SetActive(Storage.Coins >= hatchPrice);
    // A null egg leaves the slot disabled before the timer starts, so DoUpdate never runs without
    // an egg; the price label and buy button are still set.
    if (_egg == null)
    {
      Disable();
      return;
    }

    disabledCard.SetActive(false);
    enabledCard.SetActive(true);

    _id = a_egg.Index;

    // Remembered so ZoomOut can return the card to the position the screen gave it before Init.
    _basePosition = transform.localPosition;
    UpdateValues();
    HalveTimeGameObject.SetActive(false);
    // Element rows the egg does not need at all are hidden; the time row always stays visible.
    Element_Air  .transform.parent.gameObject.SetActive(_egg.Element_air_needed  != 0);
    Element_Earth.transform.parent.gameObject.SetActive(_egg.Element_earth_needed != 0);
    Element_Fire .transform.parent.gameObject.SetActive(_egg.Element_fire_needed  != 0);
    Element_Void .transform.parent.gameObject.SetActive(_egg.Element_void_needed  != 0);
    Element_Water.transform.parent.gameObject.SetActive(_egg.Element_water_needed != 0);
    // Refreshes the remaining-time label every second, starting at once.
    InvokeRepeating("DoUpdate", 0, 1);
    if (_egg.IsHatching)
      goIntoHatchMode(true);
    Button.SetActive(false);
  }

  public void UpdateValues()
  {
    Element_Air.text   = Storage.CountElement("element_air"  ) + "/" + _egg.Element_air_needed  ;
    Element_Earth.text = Storage.CountElement("element_earth") + "/" + _egg.Element_earth_needed;
    Element_Fire.text  = Storage.CountElement("element_fire" ) + "/" + _egg.Element_fire_needed ;
    Element_Void.text  = Storage.CountElement("element_void" ) + "/" + _egg.Element_void_needed ;
    Element_Water.text = Storage.CountElement("element_water") + "/" + _egg.Element_water_needed;
    // Red marks an element the player has fewer of than the egg needs: 2 owned of 5 needed shows
    // "2/5" in red, while 5 of 5 is white.
    Element_Air  .color = Storage.CountElement("element_air"  ) < _egg.Element_air_needed   ? red : white;
    Element_Earth.color = Storage.CountElement("element_earth") < _egg.Element_earth_needed ? red : white;
    Element_Fire .color = Storage.CountElement("element_fire" ) < _egg.Element_fire_needed  ? red : white;
    Element_Void .color = Storage.CountElement("element_void" ) < _egg.Element_void_needed  ? red : white;
    Element_Water.color = Storage.CountElement("element_water") < _egg.Element_water_needed ? red : white;
    updateButtons();
  }

  private void goIntoHatchMode(bool a_force = false)
  {
    float duration = 0.5f;
    if (a_force)
      duration = 0;
    // The element panel fades first; the time label and egg then move and scale after the same
    // delay, so the two phases run one after the other. The egg pulse loops forever with a random
    // start delay of up to 0.3 s, so several hatchers do not pulse in step.
    panel.DOFade(0, duration);
    Element_Time.transform.parent.GetComponent<RectTransform>().DOAnchorPosY(30, duration).SetDelay(duration);
    Element_Time.transform.parent.GetComponent<RectTransform>().DOScale(0.3f, duration).SetDelay(duration);
    EggImage.transform.GetComponent<RectTransform>().DOAnchorPosY(0, duration).SetDelay(duration);
    EggImage.transform.DOScale(1.1f, 0.8f).SetLoops(-1, LoopType.Yoyo).SetDelay(Random.RandomRange(0,0.3f));
  }

  private void DoUpdate()
  {
    var timeLeft = _egg.TimeLeft;
    // A null TimeLeft counts as finished: the label shows the ready text, and the buttons are
    // refreshed on each tick from then on.
    if (timeLeft == null)
    {
      timeLeft = Translations.translate("card_screen_card_ready");
      updateButtons();
    }
    Element_Time.text = timeLeft;
  }

  public void onActionButton()
  {
    SoundController.playSound("click");
    // A hatching egg is either opened or shown the not-ready popup; otherwise starting is tried
    // before falling back to the mini card shop.
    if (_egg.IsHatching)
    {
      if (_egg.IsReadyHatching)
      {
        _egg.Open();
        HatchCard();
      }
      else
      {
        HatchNotYetReadyPopup.Inst.Show(_egg);
      }
    }
    else if (_egg.CanStartHatching)
    {
      _egg.StartHatching();
      goIntoHatchMode();
      // The other hatchers are refreshed because their counters and buttons read the same Storage
      // element counts.
      CardScreen.Inst.updateHatcherCards();
      CardScreen.Inst.ZoomOutCurrentCard();
    }
    else
    {
      CardScreen.Inst.MiniCardShop.Init(_egg);
    }
  }

  private void HatchCard()
  {
    // ActivateCard scrolls to and reveals the card; DestroyHatcher then disables and zooms out
    // this slot and clears the screen's zoom lock.
    CardScreen.Inst.ActivateCard(_egg.Index);
    CardScreen.Inst.DestroyHatcher(_egg.Index);
    CardScreen.Inst.updateCompletion();
  }

  public void ZoomIn()
  {
    _isZoomedIn = true;
    updateButtons();
    // Moving to the last sibling draws the zoomed card above its neighbours while it grows to
    // three times its size at the screen centre over 0.3 s.
    transform.gameObject.transform.SetAsLastSibling();
    transform.DOScale(3, 0.3f);
    Vector3 pos = new Vector3(Screen.width * 0.5f, Screen.height * 0.5f, 0);
    GetComponent<RectTransform>().DOMove(pos, 0.3f);
    // Wobble runs only while ReadyEffect is on, and updateButtons has just set that from
    // IsReadyHatching.
    wobble(ReadyEffect.enabled);
    SoundController.playSound("woosh", pitch: 1.5f);
    Message.gameObject.SetActive(false);
  }

  internal void Disable()
  {
    disabledCard.SetActive(true);
    enabledCard.SetActive(false);
  }

  public void ZoomOut()
  {
    _isZoomedIn = false;
    updateButtons();
    // Returns to the 1.2 scale and position set at load, and stops any wobble chain.
    transform.DOScale(1.2f, 0.2f);
    transform.DOLocalMove(_basePosition, 0.2f);
    wobble(false);
    SoundController.playSound("woosh", pitch: 1.5f);
  }

  private void updateMessage()
  {
    if (!_isZoomedIn)
    {
      var message = Translations.translate("card_message_start");
      // Later checks override earlier ones, so when an egg is both hatching and ready the open
      // message wins.
      if (_egg.IsHatching)
        message = Translations.translate("card_message_speed");
      if (_egg.IsReadyHatching)
        message = Translations.translate("card_message_open");
      Message.text = message;
      Message.gameObject.SetActive(true);
    }
    else
    {
      Message.gameObject.SetActive(false);
    }
  }

    private void updateButtons()
  {
    updateMessage();
    // While zoomed in, an empty caption hides the action button; that happens for a hatching egg
    // that is not ready, where the halve-time controls show instead.
    if (_isZoomedIn)
    {
      string text = "";
      if (_egg.IsHatching)
      {
        if (!_egg.IsReadyHatching)
        {
          HalveTimeGameObject.SetActive(true);
        }
        else
        {
          text = Translations.translate("open_button");
          HalveTimeGameObject.SetActive(false);
        }
      }
      else if (_egg.CanStartHatching)
      {
        text = Translations.translate("hatch_button");
      }
      else
      {
        text = Translations.translate("element_shop_button");
      }
      Button.transform.GetComponentInChildren<TextMeshProUGUI>().text = text;
      Button.SetActive(text != string.Empty);
    }
    else
    {
      Button.SetActive(false);
      HalveTimeGameObject.SetActive(false);
    }
    // These two effects update whether or not the card is zoomed in.
    ArrowEffect.SetActive(_egg.CanStartHatching);
    ReadyEffect.enabled = _egg.IsReadyHatching;
  }

  private void wobble(bool enabled)
  {
    // Drops a pending step, so turning wobble off and on again runs one chain, not two.
    _wobbleCall.Kill();
    _wobble = enabled;
    if (enabled)
      doWobble();
  }

  private void doWobble()
  {
    // Each step plays one wobble sound at a random volume of 0.4–1 and pitch of 0.8–1.2, then
    // schedules the next step after 0.1–0.8 s. Clearing _wobble ends the chain at its next step.
    if (!_wobble)
      return;
    var volumeScale = Random.Range(0.4f, 1);
    SoundController.playSound("wobble", 1, volumeScale, 0, 0, Random.Range(0.8f, 1.2f));
    _wobbleCall = DOVirtual.DelayedCall(Random.Range(0.1f, 0.8f), doWobble);
  }

  #endregion

#region IHatch

public bool canTap {
  get {
    // An empty slot (no egg, or its egg opened) shows the disabled face and takes no tap.
    return enabledCard.activeSelf;
  }
}

#endregion

  public void OnHatchNowButtonBuy()
  {
    SoundController.playSound("coin");
    Storage.Coins-= hatchPrice;
    // The buttons are refreshed afterwards so they match the egg's new state.
    _egg.HatchNow();
    updateButtons();
  }

  public void OnHatchNowButtonAd()
  {
    // Both failure callbacks do nothing, so only a granted reward changes the egg.
    AdHandler.ShowRewardedAd("HatchCard_halve_time", "NEUTRAL", OnRewardGranted, OnRewardFail, OnRewardFail);
    SoundController.playSound("click");
  }

  void OnRewardFail()
  {
  }

  /// <summary>
  /// Same effect on the egg as the coin purchase, with no coin cost or coin sound.
  /// </summary>
  void OnRewardGranted()
  {
    _egg.HatchNow();
    updateButtons();
  }
}
