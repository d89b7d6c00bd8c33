using UnityEngine;

//-----------------------------------------------------------------------------
// Click an object to show a settings panel.
//-----------------------------------------------------------------------------
public class SettingsButton : MonoBehaviour {
  //---------------------------------------------------------------------------
  public void onClick() {
    // Relies on the SettingsScreen instance existing when the button is clicked.
    SettingsScreen.Inst.Show();
  }
}
