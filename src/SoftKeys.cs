/*
 * Runs the current back-button callback when Escape is pressed, remembering the callback it
 * replaced, and can send the Android activity to the background.
 */
using UnityEngine;
using System;

public class SoftKeys : MonoBehaviour {
  static public Action BackButtonCallback {
    set {
      // Only one level of history is kept.
      PreviousBackButtonCallback = _backButtonCallback;
      _backButtonCallback = value;
    }
  }

  static public Action PreviousBackButtonCallback;
  static Action _backButtonCallback;

  void Update() {
    if (Input.GetKeyDown(KeyCode.Escape)) {
      if (_backButtonCallback != null) {
        _backButtonCallback();
      }
    }
  }

  static public void MoveTaskToBack(){
    AndroidJavaObject activity = new AndroidJavaClass("com.unity3d.player.UnityPlayer").GetStatic<AndroidJavaObject>("currentActivity");
    activity.Call<bool>("moveTaskToBack", true);
  }
}
