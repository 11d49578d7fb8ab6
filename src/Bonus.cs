using System;
using UnityEngine;

// An in-level bonus of one BonusType, as EventManager's bonus events carry it.
public class Bonus : MonoBehaviour
{
	public BonusType type;

	// Reads a bonus name (any case, as BonusType.ToString() writes it or the server sends it) or its
	// number; anything else is None.
	public static BonusType GetType(string name)
	{
		if (string.IsNullOrEmpty(name))
			return BonusType.None;

		foreach (BonusType t in Enum.GetValues(typeof(BonusType))) {
			if (string.Equals(t.ToString(), name.Trim(), StringComparison.OrdinalIgnoreCase) || ((int)t).ToString() == name.Trim())
				return t;
		}
		return BonusType.None;
	}
}
