/*
 * Holds power-up tuning values read once from XML: the constructor walks the node list and fills
 * the field whose name matches each node's element name, and read-only properties expose them.
 * Element names not listed are ignored, and a missing element leaves its field at zero. Malformed
 * or overflowing text makes the constructor throw.
 */
using System;
using System.Xml;
using System.Globalization;

public class PowerUpSettings {
	
	private int _bonusMissCountForTouchReminder;
	private int _bonusMissCountForResetTouchTutorial;
	private int _bonusTouchReminderLevelLimit;
	private int _bonusTouchReminderMaxStartCountForNewUnlockedBonus;
	private int _bonusTutorialMaxRestartCountForNewUnlockedBonus;

	private int _bombBoosterMaxUseCountInLevel;
	private int _bombBoosterNeededMinStarCount;

	private int _shieldBoosterMaxUseCountSameTime;

	private int _buddhaBonusExtendedDurationMaxUseCount;
	private float _buddhaBonusShapeSlicePercentFactor;
	private float _buddhaBonusMaxGainedTimeWhenSlice;
	private float _buddhaBonusGainTimeToStartZenMode;
	private float _buddhaBonusZenModeDuration;

	// Constructor
	public PowerUpSettings(XmlNodeList nodeList) {
		// Node order does not matter; if a name repeats, the last value wins.
		foreach (XmlNode node in nodeList) {
			switch (node.Name) {
			case "bonusMissCountForTouchReminder":
				// Int32.Parse accepts surrounding whitespace but throws on decimals such as 2.5.
				_bonusMissCountForTouchReminder = Int32.Parse(node.InnerText);
				break;
			case "bonusMissCountForResetTouchTutorial":
				_bonusMissCountForResetTouchTutorial = Int32.Parse(node.InnerText);
				break;
			case "bonusTouchReminderLevelLimit":
				_bonusTouchReminderLevelLimit = Int32.Parse(node.InnerText);
				break;
			case "bonusTouchReminderMaxStartCountForNewUnlockedBonus":
				_bonusTouchReminderMaxStartCountForNewUnlockedBonus = Int32.Parse(node.InnerText);
				break;
			case "bonusTutorialMaxRestartCountForNewUnlockedBonus":
				_bonusTutorialMaxRestartCountForNewUnlockedBonus = Int32.Parse(node.InnerText);
				break;
			
			case "bombBoosterMaxUseCountInLevel":
				_bombBoosterMaxUseCountInLevel = Int32.Parse(node.InnerText);
				break;
			case "bombBoosterNeededMinStarCount":
				_bombBoosterNeededMinStarCount = Int32.Parse(node.InnerText);
				break;

			case "shieldBoosterMaxUseCountSameTime":
				_shieldBoosterMaxUseCountSameTime = Int32.Parse(node.InnerText);
				break;

			case "buddhaBonusExtendedDurationMaxUseCount":
				_buddhaBonusExtendedDurationMaxUseCount = Int32.Parse(node.InnerText);
				break;
			case "buddhaBonusShapeSlicePercentFactor":
				// Invariant culture makes 0.5 parse the same on any device locale; a comma counts
				// as a thousands separator, so 0,5 is read as 5.
				_buddhaBonusShapeSlicePercentFactor = Single.Parse(node.InnerText, CultureInfo.InvariantCulture);
				break;
			case "buddhaBonusMaxGainedTimeWhenSlice":
				_buddhaBonusMaxGainedTimeWhenSlice = Single.Parse(node.InnerText, CultureInfo.InvariantCulture);
				break;
			case "buddhaBonusGainTimeToStartZenMode":
				_buddhaBonusGainTimeToStartZenMode = Single.Parse(node.InnerText, CultureInfo.InvariantCulture);
				break;
			case "buddhaBonusZenModeDuration":
				_buddhaBonusZenModeDuration = Single.Parse(node.InnerText, CultureInfo.InvariantCulture);
				break;
			}
		}
	}

	// General
	public int bonusMissCountForTouchReminder { get { return _bonusMissCountForTouchReminder; }}
	public int bonusMissCountForResetTouchTutorial { get { return _bonusMissCountForResetTouchTutorial; }}
	public int bonusTouchReminderLevelLimit { get { return _bonusTouchReminderLevelLimit; }}
	public int bonusTouchReminderMaxStartCountForNewUnlockedBonus { get { return _bonusTouchReminderMaxStartCountForNewUnlockedBonus; }}
	public int bonusTutorialMaxRestartCountForNewUnlockedBonus { get { return _bonusTutorialMaxRestartCountForNewUnlockedBonus; }}

	// Bomb Bonus
	public int bombBoosterMaxUseCountInLevel { get { return _bombBoosterMaxUseCountInLevel; }}
	public int bombBoosterNeededMinStarCount { get { return _bombBoosterNeededMinStarCount; }}

	// Shield Booster
	public int shieldBoosterMaxUseCountSameTime { get { return _shieldBoosterMaxUseCountSameTime; }}

	// Buddha Bonus
	public int buddhaBonusExtendedDurationMaxUseCount { get { return _buddhaBonusExtendedDurationMaxUseCount; }}
	public float buddhaBonusShapeSlicePercentFactor { get { return _buddhaBonusShapeSlicePercentFactor; }}
	public float buddhaBonusMaxGainedTimeWhenSlice { get { return _buddhaBonusMaxGainedTimeWhenSlice; }}
	public float buddhaBonusGainTimeToStartZenMode { get { return _buddhaBonusGainTimeToStartZenMode; }}
	public float buddhaBonusZenModeDuration { get { return _buddhaBonusZenModeDuration; }}
}
