/*
 * Sends named analytics events, queuing them until InitDone is called and then replaying the queue
 * in order.
 */
using System;
using System.Collections.Generic;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.Analytics;


class Track
{
    private static bool _initDone = false;

    private struct EventHolder
    {
        public string name;
        public Dictionary<string, object> data;
    }

    private static List<EventHolder> _storedEvents = new List<EventHolder>();

    public static void Event(string a_name, [CanBeNull] Dictionary<string, object> a_data = null)
    {
        if (!_initDone)
        {
            StoreEvent(a_name, a_data);
            return;
        }
		
		string full_name = a_name;
        if (a_data != null)
        {
            foreach (var item in a_data)
            {
                // Builds a flat string for the log call; for example, asset_not_found with
                // filename bg becomes "asset_not_found filename:bg".
                full_name += " ";
                full_name += item.Key;
                full_name += ":";
                full_name += Convert.ToString(item.Value);
            }
			
        }
		
		// This check runs at send time, so events queued before init are also dropped here when
		// flushed for cheaters or in the editor.
		if(Storage.IsCheat || Application.isEditor)
			return ;
		
		FGLEnhance.LogEvent(full_name);
		
		Analytics.CustomEvent(a_name, a_data);
    }

    private static void StoreEvent(string a_name, [CanBeNull] Dictionary<string, object> a_data = null)
    {
        EventHolder e;
        e = new EventHolder();
        e.name = a_name;
        e.data = a_data;

        _storedEvents.Add(e);
    }

    private static void FlushEvents()
    {
        while (_storedEvents.Count > 0)
        {
            // _initDone is already true here, so Event sends directly instead of queuing again;
            // removing index 0 after each send keeps the original order.
            Event(_storedEvents[0].name, _storedEvents[0].data);
            _storedEvents.RemoveAt(0);
        }
    }

    public static void InitDone()
    {
        _initDone = true;

        FlushEvents();
    }
}
