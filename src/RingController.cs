/*
 * Starts one of four ring power effects by id and allows only one at a time through the static
 * occupied flag. The effect scripts set that flag when they start and clear it when they end. Each
 * case logs a "ring" analytics event, tagged with land, scene and effect type, before starting its
 * effect.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class RingController : MonoBehaviour {
    public GameObject Rocks;
    public GameObject Tornado;
    public GameObject ringFireLow;
    public GameObject ringWaterMedium;

    public static RingController Inst;
    /// <summary>
    /// Static so effect scripts can set and clear it without a reference to this controller.
    /// </summary>
    public static bool occupied = false;

    private void Awake() {
        Inst = this;
    }

    public bool ClickRing(string a_id) {
        if (occupied) {
            // Returns false while an effect is still running, so the caller can tell the click was
            // refused. Any other id, known or not, returns true.
            return false;
        }

        switch (a_id) {
            case "ring_wind":
                {
                    //Analytics!
                    string ringEvent = "ring";
                    Dictionary<string, object> param = new Dictionary<string, object>();
                    // The portal value joins land and scene with a hyphen.
                    param.Add("portal", Storage.CurrentLand + "-" + CoreGameData.CurrentScene);
                    param.Add("type", "tornado");
                    Track.Event(ringEvent, param);
                    Action action = () => Instantiate(Tornado);
                    // When the tutorial popup is not shown, show returns false and the effect
                    // starts at once; otherwise the action is handed to the popup.
                    if (!TutorialPopup.Inst.show("ring_wind_tut", action)) {
                        action();
                    }
                }
                break;
            case "ring_earth":
                {
                    //Analytics!
                    string ringEvent = "ring";
                    Dictionary<string, object> param = new Dictionary<string, object>();
                    param.Add("portal", Storage.CurrentLand + "-" + CoreGameData.CurrentScene);
                    param.Add("type", "earthquake");
                    Track.Event(ringEvent, param);
                    Action action = () => Rocks.GetComponent<Rocks>().Init();
                    if (!TutorialPopup.Inst.show("ring_earth_tut", action)) {
                        action();
                    }
                }
                break;
            case "ring_fire":
                {
                    //Analytics!
                    string ringEvent = "ring";
                    Dictionary<string, object> param = new Dictionary<string, object>();
                    param.Add("portal", Storage.CurrentLand + "-" + CoreGameData.CurrentScene);
                    param.Add("type", "fire");
                    Track.Event(ringEvent, param);

                    // Fire starts directly, with no tutorial step.
                    ringFireLow.GetComponent<RingFireLow>().Init();
                }
                break;
            case "ring_water":
                {
                    //Analytics!
                    string ringEvent = "ring";
                    Dictionary<string, object> param = new Dictionary<string, object>();
                    param.Add("portal", Storage.CurrentLand + "-" + CoreGameData.CurrentScene);
                    param.Add("type", "water");
                    Track.Event(ringEvent, param);

                    Action action = () => ringWaterMedium.GetComponent<RingWaterMedium>().Init();
                    if (!TutorialPopup.Inst.show("ring_water_tut", action)) {
                        action();
                    }
                }
                break;
        }
        return true;
    }
}
