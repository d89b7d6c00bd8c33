/*
 * Groups items under one collection and reports completion by checking each item's id against
 * Storage.
 */
using System.Collections.Generic;
using UnityEngine;

public class Collection {
	public string id, name, reward;
	internal int land;

	public List<CollectionItem> items = new List<CollectionItem>();

	public bool isComplete {
		// An empty item list counts as complete.
		get {
			foreach (CollectionItem item in items) {
				if (!Storage.HasInventoryItem(item.id, false))
					return false;
			}

			return true;
		}
	}
}
