/*
 * One entry of an inspector list of sprites looked up by key.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class SpriteListItem {
	public string key;
	public Sprite sprite;

	public SpriteListItem() {
	}

	public SpriteListItem(string key, Sprite sprite) {
		this.key = key;
		this.sprite = sprite;
	}

	/// <summary>
	/// The first entry with that key, or null when there is none.
	/// </summary>
	public static Sprite GetSprite(List<SpriteListItem> items, string key) {
		if (items == null) {
			return null;
		}
		foreach (SpriteListItem item in items) {
			if (item != null && item.key == key) {
				return item.sprite;
			}
		}
		return null;
	}
}
