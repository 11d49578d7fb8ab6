/*
 * Holds one player's gameplay and purchase counters for a level, rebuilt from a saved XML element
 * and flattened into a string-keyed dictionary for reporting. The XML constructor reads each child
 * element by its short tag into the matching field, and any field whose element is absent keeps
 * its default. GetAllDataAsDictionary then copies the fields out under longer key names. It adds
 * the optional values only when they are set, and appends the current energy count read from
 * DataManager at call time.
 */
using System.Collections.Generic;

public class UserLevelStatsData
{
    public int playCount;
    public int completeCount;
    public int quitCount;
    public int totalDamageCount;
    /// <summary>
    /// The nullable counters and times stay null until a value is assigned or loaded, and null
    /// means the key is left out of GetAllDataAsDictionary rather than reported as zero.
    /// </summary>
    public int? damageCountBeforeFinishLevel;
    public int? damageCountBeforeVGoodUse;
    public int? damageCountBeforeHardCoinPurchase;
    public int? damageCountBeforeIAP;
    public int totalFailCount;
    public int? failCountBeforeFinishLevel;
    public int? failCountBeforeVGoodUse;
    public int? failCountBeforeHardCoinPurchase;
    public int? failCountBeforeIAP;
    public long minCompleteTime;
    public long firstCompleteTime;
    public long totalPlayTime;
    public long? totalPlayTimeBeforeFinishLevel;
    public long? totalPlayTimeBeforeVGoodUse;
    public long? totalPlayTimeBeforeHardCoinPurchase;
    public long? totalPlayTimeBeforeIAP;
    public int lastDifficulty;
    /// <summary>
    /// The four dictionaries start empty, so a missing XML element still leaves a non-null map;
    /// loading a present element replaces the instance as a whole rather than merging into it.
    /// </summary>
    public Dictionary<string, int> iaps = new Dictionary<string, int>();
    public Dictionary<string, int> softPurchasedVGoods = new Dictionary<string, int>();
    public Dictionary<string, int> hardPurchasedVGoods = new Dictionary<string, int>();
    public Dictionary<string, int> usedVGoods = new Dictionary<string, int>();

    /// <summary>
    /// Leaves every counter at zero, every nullable field null and every dictionary empty.
    /// </summary>
    public UserLevelStatsData()
    {
    }

    /// <summary>
    /// Each child's InnerText goes through int.Parse or long.Parse, so non-numeric or out-of-range
    /// text throws and stops construction. Elements with unmatched names are skipped, and if a tag
    /// appears twice the later one wins, because each case just assigns.
    /// </summary>
    public UserLevelStatsData(System.Xml.XmlNode node)
    {
        foreach (System.Xml.XmlNode childNode in node.ChildNodes)
        {
            switch (childNode.Name)
            {
                case "pc":
                    this.playCount = int.Parse(childNode.InnerText);
                    break;
                
                case "cc":
                    this.completeCount = int.Parse(childNode.InnerText);
                    break;
                
                case "mct":
                    this.minCompleteTime = long.Parse(childNode.InnerText);
                    break;
                
                case "fct":
                    this.firstCompleteTime = long.Parse(childNode.InnerText);
                    break;
                
                case "tpt":
                    this.totalPlayTime = long.Parse(childNode.InnerText);
                    break;
                
                // Assigning here gives the nullable field a value, so an element such as
                // <tptbf>120</tptbf> makes totalPlayTimeBeforeFinishLevel report as 120 instead of
                // being omitted.
                case "tptbf":
                    this.totalPlayTimeBeforeFinishLevel = long.Parse(childNode.InnerText);
                    break;
                
                case "tptbvg":
                    this.totalPlayTimeBeforeVGoodUse = long.Parse(childNode.InnerText);
                    break;
                
                case "tptbhp":
                    this.totalPlayTimeBeforeHardCoinPurchase = long.Parse(childNode.InnerText);
                    break;
                
                case "tptbiap":
                    this.totalPlayTimeBeforeIAP = long.Parse(childNode.InnerText);
                    break;
                
                case "tdc":
                    this.totalDamageCount = int.Parse(childNode.InnerText);
                    break;
                
                case "dcbf":
                    this.damageCountBeforeFinishLevel = int.Parse(childNode.InnerText);
                    break;
                
                case "dcbvg":
                    this.damageCountBeforeVGoodUse = int.Parse(childNode.InnerText);
                    break;
                
                case "dcbhp":
                    this.damageCountBeforeHardCoinPurchase = int.Parse(childNode.InnerText);
                    break;
                
                case "dcbiap":
                    this.damageCountBeforeIAP = int.Parse(childNode.InnerText);
                    break;
                
                case "tfc":
                    this.totalFailCount = int.Parse(childNode.InnerText);
                    break;
                
                case "fcbf":
                    this.failCountBeforeFinishLevel = int.Parse(childNode.InnerText);
                    break;
                
                case "fcbvg":
                    this.failCountBeforeVGoodUse = int.Parse(childNode.InnerText);
                    break;
                
                case "fcbhp":
                    this.failCountBeforeHardCoinPurchase = int.Parse(childNode.InnerText);
                    break;
                
                case "fcbiap":
                    this.failCountBeforeIAP = int.Parse(childNode.InnerText);
                    break;
                
                case "qc":
                    this.quitCount = int.Parse(childNode.InnerText);
                    break;
                
                case "ld":
                    this.lastDifficulty = int.Parse(childNode.InnerText);
                    break;
                
                // The iap tag uses its own converter, while the three VGood tags share
                // ConvertStringToDictionary; whatever each returns becomes the field directly.
                case "iap":
                    this.iaps = UserStatsTools.ConvertIAPStringToDictionary(childNode.InnerText);
                    break;
                
                case "pvgs":
                    this.softPurchasedVGoods = UserStatsTools.ConvertStringToDictionary(childNode.InnerText);
                    break;
                
                case "pvgh":
                    this.hardPurchasedVGoods = UserStatsTools.ConvertStringToDictionary(childNode.InnerText);
                    break;
                
                case "uvg":
                    this.usedVGoods = UserStatsTools.ConvertStringToDictionary(childNode.InnerText);
                    break;
            }
        }
    }

    /// <summary>
    /// Builds a new dictionary on every call; location and prepareForLevelFail only change the
    /// reported playCount and whether a location key exists.
    /// </summary>
    public Dictionary<string, object> GetAllDataAsDictionary(string location = null, bool prepareForLevelFail = false)
    {
        var data = new Dictionary<string, object>();
        // When prepareForLevelFail is true the reported playCount is one higher than stored, for
        // example a stored 4 is sent as 5, while the field itself is left unchanged.
        data["playCount"] = prepareForLevelFail ? playCount + 1 : playCount;
        data["completeCount"] = completeCount;
        data["quitCount"] = quitCount;
        data["totalDamage"] = totalDamageCount;
        
        // Each optional value is added only if it has a value, so the set of keys differs between
        // calls and readers must check that a key is present.
        if (damageCountBeforeFinishLevel.HasValue)
            data["damageBeforeFinishLevel"] = damageCountBeforeFinishLevel.Value;
        if (damageCountBeforeVGoodUse.HasValue)
            data["damageBeforeVGoodUse"] = damageCountBeforeVGoodUse.Value;
        if (damageCountBeforeHardCoinPurchase.HasValue)
            data["damageBeforeHardCoinPurchase"] = damageCountBeforeHardCoinPurchase.Value;
        if (damageCountBeforeIAP.HasValue)
            data["damageBeforeIAP"] = damageCountBeforeIAP.Value;
        
        data["totalFail"] = totalFailCount;
        
        if (failCountBeforeFinishLevel.HasValue)
            data["failBeforeLevel"] = failCountBeforeFinishLevel.Value;
        if (failCountBeforeVGoodUse.HasValue)
            data["failBeforeVGoodUse"] = failCountBeforeVGoodUse.Value;
        if (failCountBeforeHardCoinPurchase.HasValue)
            data["failBeforeHardCoinPurchase"] = failCountBeforeHardCoinPurchase.Value;
        if (failCountBeforeIAP.HasValue)
            data["failBeforeIAP"] = failCountBeforeIAP.Value;
        
        data["minCompleteTime"] = minCompleteTime;
        data["firstCompleteTime"] = firstCompleteTime;
        data["totalPlayTime"] = totalPlayTime;
        
        if (totalPlayTimeBeforeFinishLevel.HasValue)
            data["totalPlayTimeBeforeFinishLevel"] = totalPlayTimeBeforeFinishLevel.Value;
        if (totalPlayTimeBeforeVGoodUse.HasValue)
            data["totalPlayTimeBeforeVGoodUse"] = totalPlayTimeBeforeVGoodUse.Value;
        if (totalPlayTimeBeforeHardCoinPurchase.HasValue)
            data["totalPlayTimeBeforeHardCoinPurchase"] = totalPlayTimeBeforeHardCoinPurchase.Value;
        if (totalPlayTimeBeforeIAP.HasValue)
            data["totalPlayTimeBeforeIAP"] = totalPlayTimeBeforeIAP.Value;
        
        // The maps are copied with the Dictionary copy constructor, so later changes to these
        // fields do not alter a dictionary already returned, and changes to the returned maps do
        // not reach the fields.
        data["iaps"] = new Dictionary<string, int>(iaps);
        data["softPurchasedVGoods"] = new Dictionary<string, int>(softPurchasedVGoods);
        data["hardPurchasedVGoods"] = new Dictionary<string, int>(hardPurchasedVGoods);
        data["usedVGoods"] = new Dictionary<string, int>(usedVGoods);
        // Read from the DataManager singleton when this method runs rather than stored here, so
        // two calls on the same stats can report different counts.
        data["energyCount"] = DataManager.Instance.energyItem.count;
        
        data["lastDifficulty"] = lastDifficulty;
        // A null or empty location adds no location key at all.
        if (!string.IsNullOrEmpty(location))
            data["location"] = location;
        return data;
    }
}
