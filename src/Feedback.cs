/*
 * Feedback form panel: while enabled, it is registered as open with the global canvas and
 * prefilled with the last saved email. Submitting sends the serialized player prefs, the text and
 * the email through GoogleForms. It then saves the email, closes the panel and shows a
 * confirmation popup.
 */
using UnityEngine;
using UnityEngine.UI;

public class Feedback : MonoBehaviour
{
	public PopupEffect popupEffect;
	public Text TextField;
	public Text Email;
	
    void OnEnable()
    {
        GlobalUICanvas.Inst.PanelIsOpen("feedback");
        Email.text = PlayerPrefs.GetString("email", string.Empty);
    }

    public void OnFeedback()
	{
		string feedback = TextField.text;
		string playerID = SerializePlayerPrefs.PlayerPrefsString;
		string email = Email.text;
		GoogleForms.Inst().Send(playerID, feedback, email);
        PlayerPrefs.SetString("email", email);
		OnClose();
		TutorialPopupSmall.Inst.show("feedback_sent_popup", 3f, true, true);
	}

	public void OnClose()
	{
		popupEffect.disable();
	}

    void OnDisable() {
        GlobalUICanvas.Inst.PanelIsClosed("feedback");
    }
}
