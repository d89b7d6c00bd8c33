/*
 * Handles the settings popup. Showing it raises the pause event with true, and the restore
 * purchases button appears only on iOS. While enabled, the sliders change the music and sfx group
 * volumes live. Closing saves both values to PlayerPrefs, raises the pause event with false, and
 * sets the next core click to be skipped.
 */
using UnityEngine;
using UnityEngine.UI;

public class SettingsScreen : MonoBehaviour {

	public GameObject RestorePurchases;

	public Slider Music;
	public Slider Sfx;

	public Button Close;

	public PopupEffect popupEffect;

	public delegate void SetPause(bool a_state);
	public static event SetPause Event_SetPause;
	public static SettingsScreen Inst;

	public GameObject FeedBackScreen;

	internal void Init() {
		Inst = this;
	}

	public void Show(){
		gameObject.SetActive(true);
		RestorePurchases.SetActive( ReleaseConfig.IsIos );
		if(Event_SetPause != null){
			Event_SetPause(true);
		}
	}

	public void MoreGames(){
		if( ReleaseConfig.IsAmazon ){
			Application.OpenURL( Translations.translate("settings_more_games_link_amazon") );
		} else if( ReleaseConfig.IsIos) {
			Application.OpenURL( Translations.translate("settings_more_games_link_ios") );
		} else {
			Application.OpenURL( Translations.translate("settings_more_games_link_google") );
		}
		onClose();
	}

	void OnEnable() {
		// Each value is set before its listener is added, so loading the stored volume does not
		// call the change handlers. Listeners are removed in OnDisable, so each showing wires them
		// once.
		Sfx.value = StoredSfxVolume;
		Sfx.onValueChanged.AddListener(onSfxVolumeChanged);
		Music.value = StoredMusicVolume;
		Music.onValueChanged.AddListener(onMusicVolumeChanged);
		Close.onClick.AddListener(onClose);
		GlobalUICanvas.Inst.PanelIsOpen("settings");
	}

	private void onMusicVolumeChanged(float a_volume) {
		SoundController.SetGroupVolume("music", a_volume);
	}

	private void onSfxVolumeChanged(float a_volume) {
		SoundController.SetGroupVolume("sfx", a_volume);
	}

	public void onSfxReleased() {
		
		SoundController.playSound("coin",1, -1f, 0f, 0, 1f);
	}

	private void onClose() {
		PlayerPrefs.SetFloat("sfxVolume", Sfx.value);
		PlayerPrefs.SetFloat("musicVolume", Music.value);
		SoundController.playSound("click",1, -1f, 0f, 0, 1f);
		popupEffect.disable();
		if(Event_SetPause != null){
			Event_SetPause(false);
		}
		GlobalUICanvas.Inst.PanelIsClosed("settings");
		CoreGameData.CoreSkipNextClick = true;
	}

	public void OnFeedback(){
		// Closes settings first, so the pause event ends before the feedback screen opens.
		onClose();
		FeedBackScreen.SetActive(true);
	}

	public static float StoredMusicVolume {
		get {
			// Falls back to the current group volume when nothing has been saved yet.
			return PlayerPrefs.GetFloat("musicVolume", SoundController.GetGroupVolume("music"));
		}
	}

	public static float StoredSfxVolume {
		get {
			return PlayerPrefs.GetFloat("sfxVolume", SoundController.GetGroupVolume("sfx"));
		}
	}

	public void RestorePurchasesIos(){

		IAP.RestorePurchases();

	}

	void OnDisable() {
		Music.onValueChanged.RemoveListener(onMusicVolumeChanged);
		Sfx.onValueChanged.RemoveListener(onSfxVolumeChanged);
		Close.onClick.RemoveListener(onClose);
	}
}
