/*
 * Shows the name of a land on the map with a squash-and-grow caption tween, and slides in an enter
 * button when the land can be travelled to. setLand is the entry point: it decides on the button,
 * fades the panel, and swaps the caption text halfway through the tween. autoSwapLand and the
 * static flashNextButton flag make the next shown button pulse, and clicking the button stores the
 * land and reloads the map scene.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.SceneManagement;
using TMPro;
using UnityEngine.UI;


public class LandNameController : MonoBehaviour
{
    public TextMeshProUGUI label;
    public TextMeshProUGUI label_shadow;

    public Button EnterLandButton;
    public CanvasGroup CanvasGroup;
    /// <summary>
    /// Set by autoSwapLand and cleared by the next showButton, so it pulses one button only.
    /// </summary>
    public static bool flashNextButton = false;

    [Range(0, 10)]
    public float fadeTime;

    private string _caption = string.Empty;
    private int _index = -1;
    private float _enterLandButtonLocalY;
    public static LandNameController Inst;
    private bool isButtonShown;
    private Vector3 _buttonStartScale;

    public void Start()
    {
        Inst = this;
        _enterLandButtonLocalY = EnterLandButton.transform.localPosition.y;
        // Forced to zero duration so the button starts off screen with no visible slide.
        hideButton(true);
        EnterLandButton.onClick.AddListener(onClick);

        _buttonStartScale = EnterLandButton.transform.localScale;
    }

    private void onClick()
    {
        // Game data is reset and the chosen land stored before the map scene loads, so the map
        // builds for that land.
        CoreGameData.LastGameWasWon = false;
        CoreGameData.CurrentScene = -1;
        Storage.CurrentLand = _index;
        SceneManager.LoadScene("map");
    }

    public void setLand(int a_index)
    {
        _caption = $"land_{a_index}".translate();
        _index = a_index;

        // With current land 2 and 4 unlocked, setLand(3) shows the button while setLand(2) hides
        // it and fades the panel out after fadeTime.
        bool show_button = _index >= 0 && _index != Storage.CurrentLand && _index <= Storage.UnlockedLands;
        bool is_unlocking_land = a_index == Storage.CurrentLand;

        if (show_button)
        {
            showButton();
        }
        else
        {
            hideButton();
        }

        if (a_index == -1)
        {
            _caption = string.Empty;
        }

        // Running tweens are killed first so quick calls do not overlap fades and scales.
        CanvasGroup.DOKill();
        var labelTransform = label.transform;
        labelTransform.DOKill();
        CanvasGroup.DOFade(1, 0.2f);

        if (is_unlocking_land)
        {
            CanvasGroup.DOFade(0, 0.5f).SetDelay(fadeTime);
        }
        labelTransform.DOScaleY(0, 0.2f);
        // The text is changed only after the shadow has squashed to zero height, so the new
        // caption grows in without the old one being seen.
        label_shadow.transform.DOScaleY(0, 0.2f).OnComplete(showCaption);
    }

    private void hideButton(bool a_force = false)
    {
        float time = 0.2f;
        if (a_force)time = 0;

        EnterLandButton.transform.DOLocalMoveY(_enterLandButtonLocalY - 300, time);

        // Only the Button component is disabled; the object stays visible while it slides 300
        // units down.
        EnterLandButton.enabled = false;
    }
    private void showButton()
    {
        EnterLandButton.transform.DOLocalMoveY(_enterLandButtonLocalY, 0.2f);
        EnterLandButton.enabled = true;

        EnterLandButton.transform.localScale = _buttonStartScale;

        //Only takes effect when land switches AutoWhenUnlockedCurrentLand
        if (flashNextButton)
        {
            flashNextButton = false;
            DoFlashButton();
        }
    }
    public void DoFlashButton()
    { 
        // Fourteen yoyo loops give seven grow-and-shrink cycles, ending back at the start scale.
        EnterLandButton.transform.DOScale(_buttonStartScale.x * 1.2f, 0.3f).SetLoops(14, LoopType.Yoyo);
    }

    public void autoSwapLand(int a_land)
    {
        MapController.Inst.centerOnPortal(1, true, a_land);
        flashNextButton = true;
    }

    void showCaption()
    {
        label.text = _caption;
        label_shadow.text = _caption;

        label.transform.DOScaleY(1, 0.4f);
        label_shadow.transform.DOScaleY(1, 0.4f);

    }

    void OnDestroy()
    {
        EnterLandButton.onClick.RemoveListener(onClick);
    }
}
