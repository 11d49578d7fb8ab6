/*
 * Holds the difficulty settings for one level: set name, mode, level number, a difficulty value, a
 * connection flag and three per-stage lists of shape multipliers, bonus modifiers and physics
 * modifiers. One constructor copies these from GSManager start parameters, converting bonus keys
 * with Bonus.GetType and dropping those that map to BonusType.None. Another rebuilds them from an
 * XML node by parsing its short child names and comma-separated values. The three getters pick the
 * entry for a stage, reuse the last entry for later stages, and return defaults when a list is
 * null or empty.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml;
using UnityEngine;

public class UserLevelDifficultyData
{
    public string levelSetName;
    public LevelMode levelMode;
    /// <summary>
    /// -1 is kept when the parameterless constructor is used or the XML has no l node.
    /// </summary>
    public int level = -1;

    public int difficulty;
    public bool keepUsingIfNoConnection;
    /// <summary>
    /// Each of the three lists is indexed by level stage; null means no per-stage data, and the
    /// getters then return defaults.
    /// </summary>
    public List<float> shapePercentageMults;
    public List<PhysicsModifier> physicsModifiers;
    /// <summary>
    /// One dictionary per stage, keyed by bonus type.
    /// </summary>
    public List<Dictionary<BonusType, BonusModifier>> bonusModifiers;

    /// <summary>
    /// Per-bonus values for one stage; the multipliers and cap are stored as given and not applied
    /// here.
    /// </summary>
    public struct BonusModifier
    {
        public float thresholdMultiplier;
        public float weightMultiplier;
        public long cap;

        public BonusModifier(float thresholdMultiplier, float weightMultiplier, long cap)
        {
            this.thresholdMultiplier = thresholdMultiplier;
            this.weightMultiplier = weightMultiplier;
            this.cap = cap;
        }
    }

    public struct PhysicsModifier
    {
        public float haMult;
        public float sMult;

        public PhysicsModifier(float haMult, float sMult)
        {
            this.haMult = haMult;
            this.sMult = sMult;
        }
    }

    public UserLevelDifficultyData()
    {

    }

    /// <summary>
    /// Source lists are copied into new lists, so later changes to parms do not alter this object;
    /// a null source leaves the matching field null.
    /// </summary>
    public UserLevelDifficultyData(string levelSetName, LevelMode levelMode, int level, GSManager.LevelStartParameters parms)
    {
        this.levelSetName = levelSetName;
        this.levelMode = levelMode;
        this.level = level;        
        this.difficulty = parms.difficulty;
        this.keepUsingIfNoConnection = parms.keepUsingIfNoConnection;

        this.shapePercentageMults = parms.spem != null ? new List<float>(parms.spem) : null;

        var bonusModifiers = parms.sbm;
        if (bonusModifiers != null)
        {
            // Each stage from spm's sibling sbm becomes one dictionary, even if all its keys are
            // dropped, so stage indexes stay aligned with the source list.
            this.bonusModifiers = new List<Dictionary<BonusType, BonusModifier>>(bonusModifiers.Count);

            foreach (var serverBonusModifiers in bonusModifiers)
            {
                var bonusModifiersPerStage = new Dictionary<BonusType, BonusModifier>(serverBonusModifiers.Count);

                foreach (var serverBonusModifier in serverBonusModifiers)
                {
                    var bonusType = Bonus.GetType(serverBonusModifier.Key);
                    // Keys that Bonus.GetType maps to None are skipped; if two keys map to the
                    // same type, the later one overwrites the earlier.
                    if (bonusType == BonusType.None)
                    {
                        continue;
                    }

                    var serverBonusModifierValue = serverBonusModifier.Value;
                    bonusModifiersPerStage[bonusType] = new BonusModifier(
                        serverBonusModifierValue.thresholdMultiplier,
                        serverBonusModifierValue.weightMultiplier,
                        serverBonusModifierValue.cap);
                }
                
                this.bonusModifiers.Add(bonusModifiersPerStage);
            }
        }

        var physicsModifiers = parms.spm;
        if (physicsModifiers != null)
        {
            this.physicsModifiers = new List<PhysicsModifier>(physicsModifiers.Count);

            foreach (var physicsModifier in physicsModifiers)
            {
                this.physicsModifiers.Add(new PhysicsModifier(physicsModifier.haMult, physicsModifier.sMult));
            }
        }

    }

    /// <summary>
    /// Reads the child names lsn, lm, l, d, kuic, spd, bm and pm in any order and ignores all
    /// others; exceptions from int.Parse, long.Parse and float.Parse are not caught here.
    /// </summary>
    public UserLevelDifficultyData(XmlNode node)
    {
        foreach (XmlNode n in node.ChildNodes)
        {
            switch (n.Name)
            {
                case "lsn":
                    this.levelSetName = n.InnerText;
                    break;
                case "lm":
                    // The mode is stored as its integer value.
                    this.levelMode = (LevelMode)int.Parse(n.InnerText);
                    break;
                case "l":
                    this.level = int.Parse(n.InnerText);
                    break;
                case "d":
                    this.difficulty = int.Parse(n.InnerText);
                    break;
                case "kuic":
                    // Only the exact text 1 reads as true; anything else, including the word true,
                    // reads as false.
                    this.keepUsingIfNoConnection = n.InnerText == "1" ? true : false;
                    break;
                case "spd":
                    {
                        var text = n.InnerText;
                        if (!string.IsNullOrEmpty(text))
                        {
                            // Example: the text 1.2,0.8 gives the list 1.2 then 0.8; the invariant
                            // culture makes the dot the decimal mark on every device.
                            var parsedText = text.Split(',');
                            this.shapePercentageMults = new List<float>(parsedText.Length);
                            for (int i = 0; i < parsedText.Length; i++)
                            {
                                this.shapePercentageMults.Add(float.Parse(parsedText[i], CultureInfo.InvariantCulture));
                            }
                        }
                    }
                    break;
                case "bm":
                    {
                        // A bm node replaces the list even if it ends up empty, and
                        // GetBonusModifiers then returns null.
                        this.bonusModifiers = new List<Dictionary<BonusType, BonusModifier>>();

                        foreach (XmlNode nch in n.ChildNodes)
                        {
                            var text = nch.InnerText;
                            if (!string.IsNullOrEmpty(text))
                            {
                                var parsedText = text.Split(',');

                                // Each child holds groups of four values: type name, threshold
                                // multiplier, weight multiplier and cap, as in name,1.5,2,100. A
                                // child that is empty or whose count is not a multiple of four is
                                // dropped whole, so later stages move down one index.
                                if(parsedText.Length % 4 == 0)
                                {
                                    var bonusModifiersPerStage = new Dictionary<BonusType, BonusModifier>(parsedText.Length);
                                    for (int i = 0; i < parsedText.Length; i += 4)
                                    {
                                        var bonusType = Bonus.GetType(parsedText[i]);
                                        if (bonusType == BonusType.None)
                                        {
                                            continue;
                                        }

                                        bonusModifiersPerStage[bonusType] = new BonusModifier(
                                            float.Parse(parsedText[i + 1], CultureInfo.InvariantCulture),
                                            float.Parse(parsedText[i + 2], CultureInfo.InvariantCulture),
                                            long.Parse(parsedText[i + 3]));
                                    }

                                    this.bonusModifiers.Add(bonusModifiersPerStage);
                                }
                            }                            
                        }
                    }
                    break;
                case "pm":
                    {
                        this.physicsModifiers = new List<PhysicsModifier>();

                        foreach (XmlNode nch in n.ChildNodes)
                        {
                            var text = nch.InnerText;
                            if (!string.IsNullOrEmpty(text))
                            {
                                var parsedText = text.Split(',');
                                // Each child holds haMult then sMult; values past the second are
                                // ignored, and a child with fewer than two is dropped.
                                if (parsedText.Length >= 2)
                                {
                                    this.physicsModifiers.Add(new PhysicsModifier(
                                        float.Parse(parsedText[0], CultureInfo.InvariantCulture),
                                        float.Parse(parsedText[1], CultureInfo.InvariantCulture)));
                                }
                            }
                        }
                    }
                    break;
            }
        }
    }

    public float GetShapePercentageDelta(int levelStage)
    {
        // Example with three entries: stage 1 returns index 1, while stage 5 returns index 2, the
        // last entry. With no entries the multiplier is 1.
        if (this.shapePercentageMults != null && this.shapePercentageMults.Count > 0)
        {
            return this.shapePercentageMults[this.shapePercentageMults.Count - 1 >= levelStage ? levelStage : this.shapePercentageMults.Count - 1];
        }

        return 1f;
    }

    public Dictionary<BonusType, BonusModifier> GetBonusModifiers(int levelStage)
    {
        if (this.bonusModifiers != null && this.bonusModifiers.Count > 0)
        {
            return this.bonusModifiers[this.bonusModifiers.Count - 1 >= levelStage ? levelStage : this.bonusModifiers.Count - 1];
        }

        // Callers get null, not an empty dictionary, when there is no bonus data.
        return null;
    }

    public PhysicsModifier GetPhysicsModifiers(int levelStage)
    {
        if (this.physicsModifiers != null && this.physicsModifiers.Count > 0)
        {
            return this.physicsModifiers[this.physicsModifiers.Count - 1 >= levelStage ? levelStage : this.physicsModifiers.Count - 1];
        }

        // Both multipliers are 1 when there is no physics data.
        return new PhysicsModifier(1f, 1f);
    }
}
