/*
 * Plain data holder pairing message, button and reward text with an optional callback.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class MissionMessage {
    /// <summary>
    /// Left null unless assigned.
    /// </summary>
    public System.Action action;
    /// <summary>
    /// These strings default to empty rather than null.
    /// </summary>
    public string message=string.Empty;
    internal string button=string.Empty;
    internal string reward=string.Empty;
}
