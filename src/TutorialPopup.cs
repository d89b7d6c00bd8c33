/*
 * Shows a tutorial message as pages built from a translation id, or from all its variations if it
 * has any. Pages are taken from the front of the list. The button reads next while pages remain
 * and close on the last. Closing runs the optional callback. An id is recorded as shown before its
 * first page appears.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class TutorialPopup : MonoBehaviour {

	public static TutorialPopup Inst;
	public PopupEffect popupEffect;

	public UnityEngine.UI.Button next;
	public UnityEngine.UI.Button skip;
	public TextMeshProUGUI text;
    public TextMeshProUGUI NextButton;

    private List<string> pages;
	private Action _callback;

	internal void Init() {
		Inst = this;
	}

	private void Awake() {
		skip.onClick.AddListener(close);
		next.onClick.AddListener(onNext);
    }

    /// <summary>
    /// Returns false without showing anything in a test run, or when showOnlyOnce is set and the id
    /// was already shown.
    /// </summary>
    internal bool show(string a_translationID, Action a_callback = null, bool showOnlyOnce = true) {

        if (SceneController.isTestRun)
        {
            return false;
        }

        if (showOnlyOnce && Storage.hasTutorialBeenShown(a_translationID))
        {
            return false;
        }

        GlobalUICanvas.Inst.PanelIsOpen( "tutorialpopup");
		pages = new List<string>();
		_callback = a_callback;

		bool hasVariations = Translations.hasVariations(a_translationID);

		if (hasVariations) {
			int count = Translations.variationCount(a_translationID);
			for (int i = 0; i < count; i++) {
				pages.Add(Translations.getTranslateVariation(a_translationID, i));
			}
		} else {
			pages.Add( Translations.translate(a_translationID ) );
		}

		gameObject.SetActive( true );

		Storage.tutorialShown( a_translationID );
		showNextPage();

		return true;
	}

	private void showNextPage() {
		if ( pages.Count == 0 ) {
			close();
		} else {
			text.text =  pages[0] ;
			pages.RemoveAt(0);
			// Skip is offered only while more pages remain.
			skip.gameObject.SetActive( pages.Count > 0);
			if ( pages.Count > 0 ) {
                NextButton.text = Translations.translate("tutorial_screen_next_button");
            } else {
                NextButton.text = Translations.translate("tutorial_screen_close_button");
            }
		}
	}

	private void onNext() {
		SoundController.playSound("click", 1, -1f, 0f, 0, 1f);
		showNextPage();
	}

	private void close() {
		SoundController.playSound("click", 1, -1f, 0f, 0, 1f);
		GlobalUICanvas.Inst.PanelIsClosed( "tutorialpopup");
		popupEffect.disable();
		if ( _callback != null ) {
			_callback();
		}
	}
}
