/*
 * Shows one potion slot on the potion shelf. IsActive shows or hides the timer and icon and slides
 * the slot between ActiveY and PassiveY. Init binds a potion and starts a one-second repeating
 * refresh that updates the remaining time and, once the potion expires, frees the slot through
 * PotionsController.remove. Swing sets an angle that Update decays into a wobble.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class PotionController : MonoBehaviour
{
    public float ActiveY;
    public float PassiveY;
    public bool IsActive
    {
        get => _isActive;
        set
        {
            _isActive = value;
            Time.enabled = _isActive;
            Image.enabled = _isActive;
            Outline.enabled = !_isActive;
            Background.fillAmount = _isActive ? 1f : 0.75f;
            // Kills any running slide so quick toggles don't leave two tweens pulling the slot.
            GetComponent<RectTransform>().DOKill();
            GetComponent<RectTransform>().DOAnchorPosY(_isActive ? ActiveY : PassiveY, 0.5f).SetEase(Ease.OutQuad);
        }
    }
    public Potion Potion;
    /// <summary>
    /// World position taken in Start and used as the landing point for a flying potion icon.
    /// </summary>
    public Vector3 OpenPosition => _initialPos;

    public TextMeshProUGUI Time;
    public Image Image;
    public Image Outline;
    public Image Background;

    private bool _isActive;
    private Tween _refresh;
    private Vector3 _initialPos;
    private RectTransform _rectTransform;
    private float _swingingAngle = 0f;

    private void Start()
    {
        _initialPos = transform.position;
        _rectTransform = GetComponent<RectTransform>();
    }
    internal void Init(Potion a_potion)
    {
        this.Potion = a_potion;
        // Taken at once, so a potion added during the icon's flight picks another slot;
        // DoAddingAnimation shows it.
        _isActive = true;
        Image.sprite = ItemsInAtlas.Inst.getItemSprite(this.Potion.id);
        refresh();
        // Refreshes every second with no end. A reused slot's earlier loop is killed first, and
        // the loop is killed in OnDestroy.
        if (_refresh != null)
        {
            _refresh.Kill();
        }
        _refresh = DOVirtual.DelayedCall(1f, refresh).SetLoops(-1);
    }

    public void onClick()
    {
        // Clicks act only with no panel open or with the shop open: an active slot shows the
        // potion's details, and an empty one opens the shop and flashes potions.
        if (!GlobalUICanvas.Inst.AnyPanelsOpen || GlobalUICanvas.Inst.IsPanelOpen("shop"))
        {
            if (_isActive)
            {
                ItemDetail.Inst.Show(Potion.id, false, false, false);
            }
            else
            {
                ShopController.Inst.Open("energy");
                ShopController.Inst.Flash("potion");
            }
        }
    }

    private void refresh()
    {
        Time.text = Potion.FormattedTimeRemaining;
        if (Potion.hasExpired())
        {
            PotionsController.remove(this);
        }
    }

    internal void DoAddingAnimation()
    {
        IsActive = true;
        Image.transform.DOScale(1.2f, 0.15f).SetEase(Ease.InOutCirc).SetLoops(2, LoopType.Yoyo);
    }

    private void OnDestroy()
    {
        if (_refresh != null)
        {
            _refresh.Kill();
        }
    }

    // Update is called once per frame
    void Update()
    {
        if (_swingingAngle > 0)
        {
            // Wobbles around -180 degrees with a size that falls along with the angle, which drops
            // 10 per second, so a start of 20 settles in 2 seconds.
            float changeValue = Mathf.Cos(_swingingAngle) * _swingingAngle;
            _swingingAngle -= UnityEngine.Time.deltaTime * 10;
            _rectTransform.localEulerAngles = new Vector3(0, 0, -180 + changeValue);
        } else
        {
            _rectTransform.localEulerAngles = new Vector3(0, 0, -180);
        }
    }

    internal void Swing()
    {
        _swingingAngle = Random.Range(10f, 25f);
    }
}
