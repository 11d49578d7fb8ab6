/*
 * Coin purchase offers are built from XML elements. The base constructor reads an "id" attribute
 * and the name, sprite, amount and cost child elements into read-only properties. The two
 * subclasses add only a lookup by id over an array of their own type.
 */
using UnityEngine;
using System;
using System.Xml;

public class HardCoinPurchaseSettings : CoinPurchaseSettings {
	#region INIT
	public HardCoinPurchaseSettings(XmlNode xmlNode) : base(xmlNode) { }
	#endregion

	#region STATIC
	/// <summary>
	/// Scans in order and returns the first entry whose id equals key, or null when none matches.
	/// </summary>
	public static HardCoinPurchaseSettings GetCoinSettings(HardCoinPurchaseSettings[] settings, string key) {
		foreach(HardCoinPurchaseSettings s in settings) {
			if (s.id == key) return s;
		}

		return null;
	}

	#endregion
}
public class SoftCoinPurchaseSettings : CoinPurchaseSettings {
	#region INIT
	public SoftCoinPurchaseSettings(XmlNode xmlNode) : base(xmlNode) { }
	#endregion

	#region STATIC
	public static SoftCoinPurchaseSettings GetCoinSettings(SoftCoinPurchaseSettings[] settings, string key) {
		foreach(SoftCoinPurchaseSettings s in settings) {
			if (s.id == key) return s;
		}
		
		return null;
	}
	
	#endregion
}


public class CoinPurchaseSettings {
	#region PRIVATE-members
	protected string _id;
	protected string _name;
	protected string _spriteName;
	protected int _amount;
	protected int _cost;
	#endregion

	#region INIT
	/// <summary>
	/// If the "id" attribute is absent, GetNamedItem yields null and reading Value throws. Unknown
	/// child elements are ignored, and a missing child leaves its field null or 0. Non-integer
	/// amount or cost text makes Int32.Parse throw.
	/// </summary>
	public CoinPurchaseSettings(XmlNode xmlNode) {
		_id = xmlNode.Attributes.GetNamedItem("id").Value;

		foreach(XmlNode node in xmlNode.ChildNodes) {
			switch(node.Name) {
			case "name":		_name = node.InnerText; break;
			case "sprite":		_spriteName = node.InnerText; break;
			case "amount":		_amount = Int32.Parse(node.InnerText); break;
			case "cost":		_cost = Int32.Parse(node.InnerText); break;
			}
		}
	}
	#endregion

	#region PROPERTIES
	public string id {
		get {
			return _id;
		}
	}
	
	public string name {
		get {
			return _name;
		}
	}
	
	public string spriteName {
		get {
			return _spriteName;
		}
	}

	public int amount {
		get {
			return _amount;
		}
	}
	
	public int cost {
		get {
			return _cost;
		}
	}
	#endregion
}
