/*
 * One entry of an inspector list of booster icons.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class BoosterSpriteItem {
	public BoosterType type;
	public Sprite sprite;

	public BoosterSpriteItem() {
	}

	public BoosterSpriteItem(BoosterType type, Sprite sprite) {
		this.type = type;
		this.sprite = sprite;
	}

	/// <summary>
	/// The icon of the first entry of that type, or null when there is none.
	/// </summary>
	public static Sprite GetSprite(List<BoosterSpriteItem> items, BoosterType type) {
		if (items == null) {
			return null;
		}
		foreach (BoosterSpriteItem item in items) {
			if (item != null && item.type == type) {
				return item.sprite;
			}
		}
		return null;
	}
}
