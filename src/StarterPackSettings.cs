/*
 * Reads the coin starter pack and starter pack settings from the child nodes of an XML element
 * into read-only properties. Each constructor walks the node list once and switches on element
 * names: unknown names are ignored, and an absent element leaves its field at the default of null,
 * 0 or a null array. Numbers go through int, long and float Parse, so malformed text throws from
 * the constructor, and float.Parse reads the invariant culture (a point before the decimals).
 */
using System;
using System.Xml;
using System.Globalization;
using UnityEngine;

[Serializable]
public class CoinStarterPackSettings {

    string _title;

	public string title {
		get {
			return _title;
		}
	}
	
	string _buttonTitle;

	public string buttonTitle {
		get {
			return _buttonTitle;
		}
	}
	
	int _hardCoinCount;

	public int hardCoinCount {
		get {
			return _hardCoinCount;
		}
	}
	
	int _softCoinCount;

	public int softCoinCount {
		get {
			return _softCoinCount;
		}
	}
	
	/// <summary>
	/// Compared by OfferManager with the player's highest main level before the coin pack is
	/// offered.
	/// </summary>
	int _minLevel;

	public int minLevel {
		get {
			return _minLevel;
		}
	}
	
	int _badgeMinLevel;
	public int badgeMinLevel {
		get {
			return _badgeMinLevel;
		}
	}

	int _badgeMaxLevel;
	public int badgeMaxLevel {
		get {
			return _badgeMaxLevel;
		}
	}

	/// <summary>
	/// Shown on the store button: above 0 as a percentage, 0 as "%", below 0 the tag is hidden.
	/// </summary>
	float _discountPercent;

	public float discountPercent {
		get {
			return _discountPercent;
		}
	}

	string _realPriceIAPKey;

	public string realPriceIAPKey {
		get {
			return _realPriceIAPKey;
		}
	}

    public CoinStarterPackSettings(XmlNodeList xmlNodes) {
        foreach (XmlNode node in xmlNodes) {
            string nodeName = node.Name;
            switch (nodeName) {
                case "title": {
                        _title = node.InnerText;
                        break;
                    }
                case "buttonTitle": {
                        _buttonTitle = node.InnerText;
                        break;
                    }
				// Only hardCoins and softCoins children are read here; others are skipped.
				case "items": {
						foreach (XmlNode subNode in node.ChildNodes) {
							string subNodeName = subNode.Name;

							switch (subNodeName) {									
								case "hardCoins": {
										_hardCoinCount = int.Parse(subNode.InnerText);
										break;
									}
								case "softCoins": {
										_softCoinCount = int.Parse(subNode.InnerText);
										break;
									}
							}
						}
						break;
					}
				case "minLevel": {
						_minLevel = int.Parse(node.InnerText);
						break;
					}
				case "badgeMinLevel": {
						_badgeMinLevel = int.Parse(node.InnerText);
						break;
					}
				case "badgeMaxLevel": {
						_badgeMaxLevel = int.Parse(node.InnerText);
						break;
					}
                case "discountPercent": {
                        _discountPercent = float.Parse(node.InnerText, CultureInfo.InvariantCulture);
                        break;
                    }
                case "realPriceIAPKey": {
                        _realPriceIAPKey = node.InnerText;
                        break;
                    }
            }
        }

    }
}

[Serializable]
public class StarterPackSettings {

    string _title;

    public string title {
		get {
			return _title;
		}
	}
	
	string _buttonTitle;

	public string buttonTitle {
		get {
			return _buttonTitle;
		}
	}
	
	/// <summary>
	/// Entry i is the highest level needed before pack id i is offered; its length also caps how
	/// many packs exist.
	/// </summary>
	int[] _offerLevels;

	public int[] offerLevels {
		get {
			return _offerLevels;
		}
	}
	
	/// <summary>
	/// Added to start times and compared with Ixtefen.Utils.GetGMTInSeconds, so it is in the same
	/// unit.
	/// </summary>
	long _lifetime;

	public long lifetime {
		get {
			return _lifetime;
		}
	}
	
	/// <summary>
	/// Extra wait after one offer expires before the next may start.
	/// </summary>
	long _minTimeBetweenOffers;
    public long minTimeBetweenOffers {
		get {
			return _minTimeBetweenOffers;
		}
	}

	int _hardCoinCount;

	public int hardCoinCount {
		get {
			return _hardCoinCount;
		}
	}
	
	/// <summary>
	/// Parallel to _boosters: the same index gives a booster type and its count.
	/// </summary>
	int[] _boosterCounts;

	public int[] boosterCounts {
		get {
			return _boosterCounts;
		}
	}
	
	BoosterType[] _boosters;

	public BoosterType[] boosters {
		get {
			return _boosters;
		}
	}
	
	/// <summary>
	/// One discount per pack id, read through OfferManager.currentStarterPackId.
	/// </summary>
	float[] _discountPercents;

	public float[] discountPercents {
		get {
			return _discountPercents;
		}
	}

	string _realPriceIAPKey;

	public string realPriceIAPKey {
		get {
			return _realPriceIAPKey;
		}
	}

    public StarterPackSettings(XmlNodeList xmlNodes) {

        foreach (XmlNode node in xmlNodes) {
            string nodeName = node.Name;
            switch (nodeName) {
                case "title": { 
                        _title = node.InnerText;
                        break;
                    }
                case "buttonTitle": {
                        _buttonTitle = node.InnerText;
                        break;
                    }
                case "offerLevels": { 
                        // "5,20" gives [5, 20]; int.Parse accepts surrounding spaces but an empty
                        // entry throws.
                        string[] levels = node.InnerText.Split(','); 

                        _offerLevels = new int[levels.Length];
                        for(int i = 0; i < levels.Length; i++) {
                            _offerLevels[i] = int.Parse(levels[i]);
                        }
                        break;
                    }
                case "lifetime": {
                        _lifetime = long.Parse(node.InnerText);
                        break;
                    }
                case "minTimeBetweenOffers": { 
                        _minTimeBetweenOffers = long.Parse(node.InnerText);
                        break;
                    }				
				case "items": { 
						foreach (XmlNode subNode in node.ChildNodes) {
							string subNodeName = subNode.Name;

							switch (subNodeName) {									
								case "coins":  {
										_hardCoinCount = int.Parse(subNode.InnerText);
										break;
									}
								// Pairs of count then type: "3,0,2,1" gives count 3 of type 0 and
								// count 2 of type 1; an odd-length list throws when reading
								// values[i + 1] for the last pair.
								case "boosters": { 							
										string[] values = subNode.InnerText.Split(',');	
										int arraySize = values.Length / 2;

										_boosterCounts = new int[arraySize];
										_boosters = new BoosterType[arraySize];									

										// Compares against the number of enum values, not the
										// values themselves.
										int boosterTypeCount = Enum.GetValues(typeof(BoosterType)).Length;
										int j = 0;
										for (int i = 0; i < values.Length; i += 2) {
											int boosterType = int.Parse(values[i + 1]);

											// Skipped pairs do not advance j, so the arrays keep
											// their full size with trailing slots left at count 0
											// and the default booster type.
											if (boosterType < boosterTypeCount) {																																
												_boosterCounts[j] = int.Parse(values[i]);
												_boosters[j] = (BoosterType)boosterType;
												j++;
											}
										}      								
										break;
									}
							}
						}
						break;
					}
                case "discountPercent": {                         
                        _discountPercents = Ixtefen.Utils.ConvertToFloatArray(node.InnerText);                        
						break;
					}
				case "realPriceIAPKey": {
						_realPriceIAPKey = node.InnerText;
						break;
					}
            }
        }


    }
}
