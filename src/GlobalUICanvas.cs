/*
 * Tracks which UI panels are open by ID in a static list, locks map panning and zooming while at
 * least one is open, and raises static events on each open and close. Panels report themselves
 * through PanelIsOpen and PanelIsClosed, as MiniCoinShop does.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class GlobalUICanvas : MonoBehaviour {

	public static GlobalUICanvas Inst;

	public ItemDetail ItemDetail;

	void Awake()
	{
		GlobalUICanvas.Inst = this;
		ItemDetail.Init();
	}
	
	
	public delegate void PanelEventHandler(string panel_id);
	public static event PanelEventHandler onPanelOpened;
	public static event PanelEventHandler onPanelClosed;

	public void PanelIsOpen(string a_panelID)
	{
		if(!_openPanels.Contains(a_panelID))
		{
			_openPanels.Add(a_panelID);
		}
		_anyOpenPanelsCache = true;
		MapPanAndZoom.locked =true;
		
		if(onPanelOpened!=null) {onPanelOpened(a_panelID);}
	}

	public void PanelIsClosed(string a_panelID)
	{
		_openPanels.Remove(a_panelID);
		// Recomputed from the list, so the map unlocks only after the last open panel closes;
		// closing an unknown ID leaves the count unchanged.
		_anyOpenPanelsCache = _openPanels.Count > 0;
		
		if(!_anyOpenPanelsCache)
			MapPanAndZoom.locked =false;
		
		if(onPanelClosed!=null) {onPanelClosed(a_panelID);}
	}
	
	
	
	public bool AnyPanelsOpen
	{
		get
		{
			return _anyOpenPanelsCache;
		}
	}

	public bool IsPanelOpen(string a_panelID)
	{
		return _openPanels.Contains(a_panelID);
	}
	
	public void ClearAllOpenPanels()
	{
		// Leaves MapPanAndZoom.locked as it was and raises no onPanelClosed events.
		_openPanels.Clear();
		_anyOpenPanelsCache = false;
	}
	
	
	private static List<string> _openPanels = new List<string>();
	
	private static bool _anyOpenPanelsCache = false;
}
