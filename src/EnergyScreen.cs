/*
 * Offers energy purchases and a free half-charge from a rewarded ad before a level starts. Init
 * stores the portal and highlighted item, fills the three shop entries, and shows the panel after
 * a delay. Each purchase callback closes the screen if energy now covers a play, and otherwise
 * refreshes the entries. Closing starts the level through SceneController only when there is
 * enough energy.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;

public class EnergyScreen : MonoBehaviour
{
    public ShopEntryController Entry1, Entry2, Entry3;
    public TextMeshProUGUI QuickChargeAvailable;
    public GameObject QuickChargeButton;

    private System.Action _startGameCallback;
    private int _portalID;
    private string _highlightItem;

    public void Init(int a_portalID, System.Action a_callback, float a_delay, string a_highlightItem)
    {
        _startGameCallback = a_callback;
        _portalID = a_portalID;
        _highlightItem = a_highlightItem;
        reloadShopEntries();

        DOVirtual.DelayedCall(a_delay, () => { gameObject.SetActive(true); });

        TutorialPopup.Inst.show("tutorial_first_no_energy", null);

        GlobalUICanvas.Inst.PanelIsOpen("energyScreen");

        // The quick-charge button is shown only if an ad is ready when Init runs; it is not
        // checked again later.
        if (FGLEnhance.IsRewardedAdReady("NEUTRAL"))
        {
            QuickChargeAvailable.text = Translations.translate("energy_screen_quickcharge_free");
            QuickChargeAvailable.color = Color.white;
            QuickChargeButton.SetActive(true);
        }
        else
        {
            QuickChargeAvailable.text = Translations.translate("energy_screen_quickcharge_unavailable");
            QuickChargeAvailable.color = Color.red;
            QuickChargeButton.SetActive(false);
        }
    }

    private void onButtonClicked()
    {
        if (Storage.Energy >= Storage.EnergyPerPlay)
        {
            OnClose();
        }
        else
        {
            reloadShopEntries();
        }
    }

    public void reloadShopEntries()
    {
        // The same handler serves both callbacks of each entry, so either outcome re-checks
        // energy.
        Entry1.Init(ItemsAndCollections.getItem("energy_50"), "energy_screen", onButtonClicked, onButtonClicked);
        Entry2.Init(ItemsAndCollections.getItem("energy_100"), "energy_screen", onButtonClicked, onButtonClicked);
        Entry3.Init(ItemsAndCollections.getItem("unlimited_energy"), "energy_screen", onButtonClicked, onButtonClicked);
    }

    public void OnClickCharge()
    {
        showRewardedAd();
    }

    public void OnClose()
    {
        var popup = GetComponent<PopupEffect>();
        if (popup != null)
        {
            popup.disable();
        }

        // Closing without enough energy only hides the popup and does not start the level.
        if (Storage.Energy >= Storage.EnergyPerPlay)
        {
            SceneController.Inst.onLevelStart(_portalID, 1, _highlightItem);
        }
    }

    private void showRewardedAd()
    {
        AdHandler.ShowRewardedAd("energy_screen", "NEUTRAL", OnRewardGranted, OnRewardFail, OnRewardFail);
    }

    /// <summary>
    /// Failure and cancel both do nothing, so the screen stays open.
    /// </summary>
    private void OnRewardFail()
    {
    }

    private void OnRewardGranted()
    {
        // Adds half of MaxEnergy, truncated to an int; a max of 25 gives 12.
        Storage.Energy += (int)(Storage.MaxEnergy * 0.5f);
        TopBar.Inst.updateEnergy();
        OnClose();
    }

    private void OnDisable()
    {
        // Reports the panel closed whenever this object is disabled or destroyed.
        GlobalUICanvas.Inst.PanelIsClosed("energyScreen");
    }
}
