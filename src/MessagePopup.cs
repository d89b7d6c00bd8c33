/*
 * Shows a translated caption and text in a popup; when the next button is pressed, it plays a
 * click, hides the popup and runs the optional callback.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class MessagePopup : MonoBehaviour {

	public static MessagePopup Inst;
	public PopupEffect popupEffect;
	public Button next;
	public TextMeshProUGUI text;
	public TextMeshProUGUI caption;
	private Action _callback;

	private void Awake()
	{
		
		next.onClick.AddListener(close);
	}
	
	internal void Init()
	{
		Inst = this;
	}

	internal void show(string a_caption_translationID, string a_text_translationID, Action a_callback = null)
	{
		// A new show replaces any callback still pending from an earlier one.
		_callback = a_callback;
		gameObject.SetActive(true);
		text.text = Translations.translate(a_text_translationID);
		caption.text = Translations.translate(a_caption_translationID);
	}
	
	private void close()
	{
		SoundController.playSound("click");
		popupEffect.disable();
		if(_callback != null)
		{
			_callback();
		}
	}
}
