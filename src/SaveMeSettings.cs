/*
 * Reads one settings XML element into private fields in the constructor, then exposes them through
 * read-only properties with no setters, so values are fixed after construction. The constructor
 * walks the element's children. A "general" child holds the "maxPercentage", "modifiers" and
 * "caps" groups, and a "rewardVideo" child holds four rewarded-video values. Unknown element names
 * at every level are skipped, and any value whose element is absent keeps its default of zero,
 * false or a null array. Floats are parsed with the invariant culture so "0.5" reads the same
 * under every device locale, and a malformed number throws out of the constructor.
 */
using UnityEngine;
using GameSparks.Core;
using System.Xml;
using System.Globalization;

    public class SaveMeSettings
    {
        public SaveMeSettings(XmlNode node)
        {
            // A null node still yields a usable object: it returns early with every field at its
            // default, so isEnabled is false.
            if (node == null)
            {
                Debug.LogWarning("Settings XML is wrong");
                return;
            }

            XmlNode enabledNode = node.Attributes.GetNamedItem ("enabled");
            // Only the exact string "1" enables the system; "true", "yes" or a missing attribute
            // all leave it false.
            _isEnabled = (enabledNode != null) ? (enabledNode.Value == "1") : false;

            // A repeated child name is parsed again and overwrites the earlier value, so the last
            // occurrence wins.
            foreach (XmlNode s in node.ChildNodes)
            {
                string name = s.Name;
                switch (name)
                {
                    case "general":
                        // Enumerating an XmlNode walks its child nodes, so each d is a direct
                        // child of "general".
                        foreach (XmlNode d in s)
                        {
                            string dataName = d.Name;
                            switch (dataName)
                            {
                                case "maxPercentage":
                                    foreach (XmlNode p in d)
                                    {
                                        switch (p.Name)
                                        {
                                            case "base":
                                                {
                                                    _maxLeftPercentageToOffer = float.Parse(p.InnerText, CultureInfo.InvariantCulture);
                                                    break;
                                                }
                                                
                                            case "boosterUsed":
                                                _maxLeftPercentageToOfferIfBoosterUsed = float.Parse(p.InnerText, CultureInfo.InvariantCulture);
                                                break;
                                            case "spendTime":
                                                {
                                                    // Each child of "spendTime" is read as one entry
                                                    // whatever its element name, so the count here fixes
                                                    // the length of both arrays.
                                                    int timedPercentageCount = p.ChildNodes.Count;
                                                    // With no children both arrays stay null, and
                                                    // callers reading
                                                    // maxLeftPercentagesToOfferIfTimeSpends or
                                                    // levelTimesToOffer must handle that.
                                                    if (timedPercentageCount > 0)
                                                    {
                                                        // Both arrays get the same length and share
                                                        // timeIndex, which keeps them paired by index:
                                                        // children with text 0.5, 0.6, 0.7 and minTime 30,
                                                        // 60, 90 give slot 1 the pair 0.6 and 60.
                                                        _maxLeftPercentagesToOfferIfTimeSpends = new float[timedPercentageCount];
                                                        _levelTimesToOffers = new float[timedPercentageCount];
                                                        int timeIndex = 0;
                                                        foreach (XmlNode timed in p)
                                                        {
                                                            _maxLeftPercentagesToOfferIfTimeSpends[timeIndex] = float.Parse(timed.InnerText, CultureInfo.InvariantCulture);
                                                            XmlNode levelTimeAttribute = timed.Attributes.GetNamedItem("minTime");
                                                            // The minTime attribute is optional; when it is
                                                            // missing that slot of _levelTimesToOffers stays 0
                                                            // while its percentage is still stored.
                                                            if (levelTimeAttribute != null)
                                                            {
                                                                _levelTimesToOffers[timeIndex] = float.Parse(levelTimeAttribute.Value, CultureInfo.InvariantCulture);
                                                            }
                                                            timeIndex++;
                                                        }
                                                    }
                                                    break;
                                                }
                                        }
                                    }
                                    break;

                                case "modifiers":
                                    foreach (XmlNode m in d)
                                    {
                                        switch(m.Name)
                                        {
                                            case "levelFailByCollideCount":
                                                _levelFailByCollideCountModifier = float.Parse(m.InnerText, CultureInfo.InvariantCulture);
                                                // The fail-count threshold is a separate optional
                                                // attribute on the same element; without it the
                                                // threshold stays 0.
                                                XmlNode failCountAttr = m.Attributes.GetNamedItem("minFailCount");
                                                if (failCountAttr != null)
                                                {
                                                    // Integers are parsed with the current culture
                                                    // rather than the invariant one, so only plain
                                                    // digits are expected here.
                                                    _minFailByCollideCountToModifyPercentage = int.Parse(failCountAttr.Value);
                                                }
                                                break;

                                            case "hasEnoughCoin":
                                                _hasEnoughCoinModifier = float.Parse(m.InnerText, CultureInfo.InvariantCulture);
                                                break;
                                        }
                                    }
                                    break;
                                case "caps":
                                {
                                    foreach (XmlNode c in d)
                                    {
                                        switch (c.Name)
                                        {
                                            // "dismiss" is the only cap read; other children of
                                            // "caps" are ignored.
                                            case "dismiss":
                                            {
                                                _capDismissCount = int.Parse(c.InnerText);
                                                break;
                                            }
                                        }
                                    }

                                    break;
                                }
                            }
                        }
                        break;
                    case "rewardVideo":
                    {
                        // Same pattern as "general": each recognised child sets one field, and
                        // unknown names are skipped.
                        foreach (XmlNode p in s)
                        {
                            switch (p.Name)
                            {
                                case "minNeededPercentageToShow":
                                {

                                    _rewardedVideoMinNeededPercentageToShow = float.Parse(p.InnerText, CultureInfo.InvariantCulture);
                                    break;
                                }
                                case "offerAppearChance":
                                {
                                    _rewardedVideoOfferAppearChance = float.Parse(p.InnerText, CultureInfo.InvariantCulture);
                                    break;
                                }
                                case "dailyCap":
                                {
                                    // Daily and per-level caps are whole numbers, so a value such
                                    // as "3.5" makes int.Parse throw and aborts construction.
                                    _rewardedVideoDailyCap = int.Parse(p.InnerText);
                                    break;
                                }
                                case "failBeforeLevelCap":
                                {
                                    _rewardedVideoFailBeforeLevelCap = int.Parse(p.InnerText);
                                    break;
                                }
                            }
                        }

                        break;
                    }

                }
            }
        }

        //Configs
        private bool _isEnabled;                               //Is system enabled on server?

		private float _maxLeftPercentageToOffer;              //Base prerequisite for offering
		private float _maxLeftPercentageToOfferIfBoosterUsed;  //Prerequisite if booster is used
		/// <summary>
		/// Entries are only meaningful together with the same index in _levelTimesToOffers.
		/// </summary>
		private float[] _maxLeftPercentagesToOfferIfTimeSpends; //Prerequisite if level is failed after spending time
		private float[] _levelTimesToOffers;                   //Prerequisite time. This variable paired with _maxLeftPercentagesToOfferIfTimeSpends.
		/// <summary>
		/// Stays 0 when the minFailCount attribute is absent.
		/// </summary>
		private int _minFailByCollideCountToModifyPercentage;           //Minimum fails by collision before the modifier applies
		private float _levelFailByCollideCountModifier;        //Modifier amount for slashing _maxLeftPercentageToOffer
		private float _hasEnoughCoinModifier;                  //if player has enough coin, we slash the odd
		/// <summary>
		/// Stays 0 when "caps" or its "dismiss" child is missing.
		/// </summary>
		private int _capDismissCount;                          //How many times player is allowed to dismiss the offer

        //Rewarded video
		private float _rewardedVideoOfferAppearChance;         //What is the chance a video appears?
		private float _rewardedVideoMinNeededPercentageToShow; //Minimum completed percentage of the level before a rewarded video is offered
		/// <summary>
		/// Stays 0 when the "dailyCap" element is missing.
		/// </summary>
		private int _rewardedVideoDailyCap;                    //How many times you can see reward video in a day.
		private int _rewardedVideoFailBeforeLevelCap;          //How many fails are allowed before a level

		/// <summary>
		/// False when the node was null, the attribute was missing or its value was anything but
		/// "1".
		/// </summary>
		public bool isEnabled
		{
			get
			{
				return _isEnabled;
			}
		}

		public float maxLeftPercentageToOffer
		{
			get
			{
				return _maxLeftPercentageToOffer;
			}
		}

		public float maxLeftPercentageToOfferIfBoosterUsed
		{
			get
			{
				return _maxLeftPercentageToOfferIfBoosterUsed;
			}
		}

		/// <summary>
		/// Returns the stored array itself, not a copy, so a caller writing into it changes what
		/// every other reader sees. It is null when "spendTime" was absent or had no children.
		/// </summary>
		public float[] maxLeftPercentagesToOfferIfTimeSpends
		{
			get
			{
				return _maxLeftPercentagesToOfferIfTimeSpends;
			}
		}
        
		/// <summary>
		/// Index-paired with maxLeftPercentagesToOfferIfTimeSpends; when both are non-null they
		/// have equal length, so one loop bound serves both.
		/// </summary>
		public float[] levelTimesToOffer
		{
			get
			{
				return _levelTimesToOffers;
			}
		}

		/// <summary>
		/// Zero when the minFailCount attribute was missing, even if the modifier itself was given.
		/// </summary>
		public int minFailByCollideCountToModifyPercentage
		{
			get
			{
				return _minFailByCollideCountToModifyPercentage;
			}
		}
        
        public float levelFailByCollideCountModifier
		{
			get
			{
				return _levelFailByCollideCountModifier;
			}
		}  

        public float hasEnoughCoinModifier 
        {
        	get
        	{
        		return _hasEnoughCoinModifier;
        	}
        }

        public int capDismissCount
        {
        	get
        	{
        		return _capDismissCount;
        	}
        }

        /// <summary>
        /// Whatever float the XML held is returned unchanged; the parser applies no range check.
        /// </summary>
        public float rewardedVideoOfferAppearChance
        {
			get
			{
				return _rewardedVideoOfferAppearChance;
        	}
        }

        /// <summary>
        /// Stored exactly as written in the XML; no conversion or clamping is applied.
        /// </summary>
        public float rewardedVideoMinNeededPercentageToShow
        {
			get
			{
				return _rewardedVideoMinNeededPercentageToShow;
        	}
        }

        /// <summary>
        /// Zero when the "dailyCap" element was missing, since the field is never assigned
        /// otherwise.
        /// </summary>
        public int rewardedVideoDailyCap
        {
        	get
        	{
        		return _rewardedVideoDailyCap;
        	}
        }

        /// <summary>
        /// Zero when the "failBeforeLevelCap" element was missing.
        /// </summary>
        public int rewardedVideoFailBeforeLevelCap
        {
			get
			{
				return _rewardedVideoFailBeforeLevelCap;
			}
        }
    }
