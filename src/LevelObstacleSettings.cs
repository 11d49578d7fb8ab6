/*
 * Holds a level's fire obstacle timing and converts it to and from a small XML set. Settings
 * written by GetXMLString can be rebuilt by passing the set's child nodes to the XML constructor.
 * Clone copies all four fields into a new instance.
 */
using UnityEngine;
using System.Xml;
using System.Globalization;

[System.Serializable]
public class LevelObstacleSettings {
	
	public bool fireModeEnabled;
	public float fireModeInterval;
	public float fireModeDelay;
	public bool fireModeOn = true;
	
	
	
	public LevelObstacleSettings () {
	}
	
	public LevelObstacleSettings (bool aFireModeEnabled, float aFireModeInterval, float aFireModeDelay, bool aFireModeOn) {
		fireModeEnabled = aFireModeEnabled;
		fireModeInterval = aFireModeInterval;
		fireModeDelay = aFireModeDelay;
		fireModeOn = aFireModeOn;
	}

	
	/// <summary>
	/// Unknown tags are skipped, and missing tags keep their defaults, so fireModeOn stays true. A
	/// flag is set only by the exact text 1.
	/// </summary>
	public LevelObstacleSettings (XmlNodeList xmlNodes) {
	
		foreach (XmlNode node in xmlNodes) {
			string nodeName = node.Name;
			
			if (nodeName == "fe") {
				fireModeEnabled = node.InnerText == "1";
			}
			else if (nodeName == "fi") {
				fireModeInterval = float.Parse(node.InnerText, CultureInfo.InvariantCulture);
			}
			else if (nodeName == "fd") {
				fireModeDelay = float.Parse(node.InnerText, CultureInfo.InvariantCulture);
			}
			else if (nodeName == "fo") {
				fireModeOn = node.InnerText == "1";
			}
		}
	}
	
	
	public string GetXMLString () {
		
		string xmlText = "<set>";
		
		
		// ---------- Fire Mode
		
		xmlText += "<fe>" + (fireModeEnabled ? "1" : "0") + "</fe>";
		// A disabled set writes only fe, for example <set><fe>0</fe></set>.
		if (fireModeEnabled) {
			xmlText += "<fi>" + fireModeInterval.ToString(CultureInfo.InvariantCulture) + "</fi>";
			xmlText += "<fd>" + fireModeDelay.ToString(CultureInfo.InvariantCulture) + "</fd>";
			xmlText += "<fo>" + (fireModeOn ? "1" : "0") + "</fo>";
		}
		
		// ----------
		
		xmlText += "</set>";
		
		
		return xmlText;
	}
	
	
	public LevelObstacleSettings Clone () {
		return new LevelObstacleSettings(fireModeEnabled, fireModeInterval, fireModeDelay, fireModeOn);
	}
}
