using UnityEngine;
using UnityEngine.UI;
using TMPro;

/// <summary>
/// The update screen's dialog for a cancel request or a connection error. Block states don't let
/// the player go on without the download (update or quit), Allow states let them skip it.
/// </summary>
public class CancelHandler : MonoBehaviour
{
    public enum CancelState
    {
        ConnectivityErrorBlock,
        ConnectivityErrorAllow,
        NoStarterPackBlock,
        UserCancelAllow,
        UserCancelBlock
    }

    // Text ids in CancelState order.
    private static readonly string[] _textIds =
    {
        "update_cancel_connectivity_block",
        "update_cancel_connectivity_allow",
        "update_cancel_no_starterpack",
        "update_cancel_user_allow",
        "update_cancel_user_block"
    };

    public TextMeshProUGUI Text;
    public Button UpdateButton;
    public Button SkipButton;
    public Button QuitButton;
    private UpdateHandler _updateHandler;

    public void Show(UpdateHandler a_updateHandler, CancelState a_state)
    {
        _updateHandler = a_updateHandler;
        bool block = a_state == CancelState.ConnectivityErrorBlock || a_state == CancelState.NoStarterPackBlock || a_state == CancelState.UserCancelBlock;
        bool noConnection = a_state == CancelState.ConnectivityErrorBlock || a_state == CancelState.ConnectivityErrorAllow;

        Text.text = Translations.translate(_textIds[(int)a_state]);
        // Without a connection the download can't start; the player skips it or has to quit.
        setButton(UpdateButton, !noConnection, onUpdate);
        setButton(SkipButton, !block, onSkip);
        setButton(QuitButton, block, onQuit);
        gameObject.SetActive(true);
    }

    private void setButton(Button a_button, bool a_show, UnityEngine.Events.UnityAction a_action)
    {
        a_button.onClick.RemoveAllListeners();
        a_button.onClick.AddListener(a_action);
        a_button.gameObject.SetActive(a_show);
    }

    private void onUpdate()
    {
        gameObject.SetActive(false);
        _updateHandler.StartDownload();
    }

    private void onSkip()
    {
        gameObject.SetActive(false);
        _updateHandler.Skip();
    }

    private void onQuit()
    {
        Application.Quit();
    }
}
