/*
 * Runs the top bar. It shows the energy count, which is kept in step with Storage through a
 * callback. It also slides between an open and a closed position to reveal the collection screen.
 * Toggle flips the state. Close and Open call it only when needed, and UserToggle marks
 * user-initiated toggles so only those log collection stats. Init must run before any toggle,
 * since it measures both positions and registers the callback and panel event that OnDestroy
 * removes.
 */
using System.Collections.Generic;
using DG.Tweening;
using TMPro;
using UnityEngine;

public class TopBar : MonoBehaviour
{
    public TextMeshProUGUI energy_value;
    /// <summary>
    /// The setter rewrites the label with the maximum at half size. For example, 7 energy with a
    /// maximum of 10 becomes "7&lt;size=50%&gt;/10".
    /// </summary>
    public int DisplayedEnergy
    {
        get
        {
            return _displayedEnergy;
        }
        set
        {
            _displayedEnergy = value;
            energy_value.text = string.Empty + _displayedEnergy + "<size=50%>/" + Storage.MaxEnergy;
        }
    }
    public CollectionScreen collectionScreen;
    public GameObject collectionButton;
    public GameObject unlimitedIcon;
    private RectTransform rectTransform;

    public  bool    isPanelOpen;
    private float   _closeY;
    private float   _openY;
    private int     _displayedEnergy;
    public static  TopBar Inst;

    private bool _toggledByUser;

    /// <summary>
    /// Static counters sent by LogCollectionData, then reset to zero.
    /// </summary>
    public static int itemsViewed;
    public static int itemsFound;
    public static int itemsBought;
    /// <summary>
    /// The pending call that closes the collection screen after the slide-out. Opening again kills
    /// it, so the screen is not closed while visible.
    /// </summary>
    private Tween _delayedCloseCall;
    
    public void updateEnergy()
    {
        DisplayedEnergy = Storage.Energy;
    }

    public void Init()
    {
        Inst = this;
        Storage.EnergyUpdateCallback = updateEnergy;
        DisplayedEnergy = Storage.Energy;
        rectTransform  = GetComponent<RectTransform>();
        // The bar's own height is read before it is stretched to the canvas height. The open Y is
        // its starting position. The closed Y is found by anchoring it at canvasHeight -
        // topBarHeight, e.g. 1920 - 200 = 1720.
        var topBarHeight = rectTransform.rect.height;
        var canvasHeight = transform.root.GetComponentInChildren<Canvas>().GetComponent<RectTransform>().rect.height;
        var size = rectTransform.sizeDelta;
        size.y = canvasHeight;
        rectTransform.sizeDelta = size;
        _openY = rectTransform.localPosition.y;
        var position = rectTransform.anchoredPosition;
        position.y = canvasHeight - topBarHeight; 
        rectTransform.anchoredPosition = position;
        _closeY = rectTransform.localPosition.y;
        
        collectionScreen.Init();

        GlobalUICanvas.onPanelOpened += GlobalUICanvas_onPanelOpened;
        
        setUnlimitedMode();
    }

    public void setUnlimitedMode()
    {
        if(Storage.HasUnlimitedEnergy)
        {
            // Returns early when the icon is already active, so the pulse is not restarted.
            if(unlimitedIcon.activeSelf)
            {
                return;
            }
            unlimitedIcon.SetActive(true);
            energy_value.gameObject.SetActive(false);
            // Four yoyo loops shrink the icon to 0.8 and back twice.
            unlimitedIcon.transform.DOScale(0.8f, 0.4f).SetLoops(4, LoopType.Yoyo);
        }
    }

    public void TryFlashCollectionIcon()
    {
        if (!SceneController.isTestRun && !Storage.hasTutorialBeenShown("tutorial_first_collection_open"))
        {
            // Pulses with no end. Opening the panel completes and kills this tween and resets the
            // scale to 1.
            collectionButton.transform.DOScale(1.2f, 0.4f).SetLoops(-1, LoopType.Yoyo);
        }
    }
    
    private void GlobalUICanvas_onPanelOpened(string panel_id)
    {
        // Opening any panel other than these three closes the collection panel.
        if (panel_id != "collection" && panel_id != "details" && panel_id != "minicoinshop")
        {
            Close();
        }
    }

    public void LogCollectionData()
    {
        Track.Event("collection_panel_closed", new Dictionary<string, object>
        {
            {"items_viewed", itemsViewed },
            {"items_found", itemsFound },
            {"items_bought", itemsBought },
            {"games_played", Storage.ScenesStarted }
        });
        itemsViewed = 0;
        itemsFound = 0;
        itemsBought = 0;
    }
    
    public void UserToggle()
    {
        _toggledByUser = true;
        Toggle();
    }

    public void Toggle()
    {
        if (isPanelOpen)
        {
            rectTransform.DOLocalMoveY(_closeY, 0.5f).SetEase(Ease.InOutExpo);
            MapController.setBackButton();
            if (_delayedCloseCall != null)
            {
                DOTween.Kill(_delayedCloseCall);
            }
            // onClosed runs after the 0.5 s slide, so the collection screen closes only once it is
            // off screen.
            _delayedCloseCall = DOVirtual.DelayedCall(0.5f, onClosed);
            if (_toggledByUser)
            {
                LogCollectionData();
            }
            GlobalUICanvas.Inst.PanelIsClosed("collection");
        }
        else
        {
            Debug.Log("collection open");
            GlobalUICanvas.Inst.PanelIsOpen("collection");
            SoftKeys.BackButtonCallback = () =>
            {
                Close();
            };
            if (_delayedCloseCall != null)
            {
                DOTween.Kill(_delayedCloseCall);
                _delayedCloseCall = null;
            }
            collectionScreen.open();
            rectTransform.DOLocalMoveY(_openY, 0.5f).SetEase(Ease.InOutExpo);
            collectionButton.transform.DOKill(true);
            collectionButton.transform.localScale = new Vector3(1,1,1);
        }

        // The flag flips after either branch, so each branch reads the state from before the
        // toggle.
        isPanelOpen = !isPanelOpen;
    }

    private void onClosed()
    {
        // Returns when a reopen has already cleared the handle.
        if(_delayedCloseCall == null)
        {
            return;
        }
        _delayedCloseCall = null;
        collectionScreen.close();
    }

    public void Close()
    {
        if(isPanelOpen)
        {
            _toggledByUser = false;
            Toggle();
        }
    }

    public void Open()
    {
        if(!isPanelOpen)
        {
            _toggledByUser = false;
            Toggle();
        }
    }

    internal void addEnergy(int a_amount, GameObject a_imageObject = null)
    {
        Storage.Energy += a_amount;
        // A test run writes the plain number with no tween and no maximum.
        if (SceneController.isTestRun)
        {
            energy_value.text = string.Empty + Storage.Energy;
        }
        else
        {
            matchDisplayedEnergy();
        }
        if(a_imageObject != null)
        {
            a_imageObject.transform.DOMove(energy_value.transform.position, 0.7f).SetEase(Ease.InExpo);
            // The image flies to the label and shrinks over 0.7 s, then is destroyed at 0.75 s,
            // just after both tweens end.
            a_imageObject.transform.DOScale(0.2f, 0.7f).SetEase(Ease.InCirc).OnComplete(setUnlimitedMode);
            Destroy(a_imageObject, 0.75f);
            SoundController.playSound("energy_charge", 1, -1f, 0f, 0f, 1f);
        }
    }

    public void matchDisplayedEnergy()
    {
        // Counts the displayed value to the stored energy over 1 second, updating the label
        // through the setter.
        DOTween.To(() => DisplayedEnergy, x => DisplayedEnergy = x, Storage.Energy, 1);
    }

    private void OnDestroy()
    {
        Storage.EnergyUpdateCallback = null;
        GlobalUICanvas.onPanelOpened -= GlobalUICanvas_onPanelOpened;
    }

    internal void activateUnlimitedEnergy(GameObject a_imageObject)
    {
        // The flag is set first, so the setUnlimitedMode calls below find it true.
        Storage.HasUnlimitedEnergy = true;
        if(a_imageObject != null)
        {
            a_imageObject.transform.DOMove(energy_value.transform.position, 0.7f).SetEase(Ease.InExpo);
            a_imageObject.transform.DOScale(0.2f, 0.7f).SetEase(Ease.InCirc).OnComplete(setUnlimitedMode);
            Destroy(a_imageObject, 0.75f);
            SoundController.playSound("energy_charge", 1, -1f, 0f, 0f, 1f);
        }
        else
        {
            setUnlimitedMode();
        }
    }
}
