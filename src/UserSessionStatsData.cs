/*
 * Tracks one play session's timing, completed levels, failures, ad impressions and purchase
 * counts, and converts it to and from storage formats. A session is created either from an id with
 * start and last-active times, or by reading a saved XML element child by child into its fields.
 * GetAllDataAsDictionary flattens it into a reporting dictionary of copied collections plus the
 * energy count from DataManager at call time.
 */
using System.Collections.Generic;

public class UserSessionStatsData
{
    /// <summary>
    /// Stored as its integer value in the lpls element, so declaration order is part of the saved
    /// format: 0 None, 1 Started, 2 Completed, 3 Failed, 4 Quited. Reordering the members would
    /// misread saved sessions.
    /// </summary>
    public enum LevelStatus
    {
        None,
        Started,
        Completed,
        Failed,
        Quited
    }
    
    public string id;
    public long startTime;
    public long lastActiveTime;
    public long sessionLength;
    public long totalPlayTime;
    public List<string> completedLevels = new List<string>();
    public int totalFailCount;
    public Dictionary<string, int> iaps = new Dictionary<string, int>();
    public Dictionary<string, int> softPurchasedVGoods = new Dictionary<string, int>();
    public Dictionary<string, int> hardPurchasedVGoods = new Dictionary<string, int>();
    public Dictionary<string, int> usedVGoods = new Dictionary<string, int>();
    public string lastPlayedLevelId;
    public LevelStatus lastPlayedLevelStatus;
    public int interstitialAdImpression;
    public int rewardedVideoImpression;

    public UserSessionStatsData()
    {
    }

    /// <summary>
    /// Sets only the identity and the two times; durations, counts and collections keep their
    /// defaults.
    /// </summary>
    public UserSessionStatsData(string id, long startTime, long lastActiveTime)
    {
        this.id = id;
        this.startTime = startTime;
        this.lastActiveTime = lastActiveTime;
    }

    /// <summary>
    /// Unmatched tags are ignored. A repeated tag overwrites the earlier value, and numeric parsing
    /// throws on text that is not a valid number.
    /// </summary>
    public UserSessionStatsData(System.Xml.XmlNode node)
    {
        foreach (System.Xml.XmlNode childNode in node.ChildNodes)
        {
            switch (childNode.Name)
            {
                case "id":
                    this.id = childNode.InnerText;
                    break;
                
                case "st":
                    this.startTime = long.Parse(childNode.InnerText);
                    break;
                
                case "lat":
                    this.lastActiveTime = long.Parse(childNode.InnerText);
                    break;
                
                case "sl":
                    this.sessionLength = long.Parse(childNode.InnerText);
                    break;
                
                case "tpt":
                    this.totalPlayTime = long.Parse(childNode.InnerText);
                    break;
                
                case "cls":
                    // Splitting with RemoveEmptyEntries drops blanks, so "L1,,L2," yields L1 and
                    // L2. An empty or all-comma string yields nothing, and the default empty list
                    // is kept.
                    string[] completedLevels = childNode.InnerText.Split(new char[] { ',' }, System.StringSplitOptions.RemoveEmptyEntries);
                    if (completedLevels.Length > 0)
                        this.completedLevels = new List<string>(completedLevels);
                    break;
                
                case "tfc":
                    this.totalFailCount = int.Parse(childNode.InnerText);
                    break;

                case "lpli":
                    this.lastPlayedLevelId = childNode.InnerText;
                    break;
                
                case "lpls":
                    // The stored integer is cast straight to the enum, for example "2" becomes
                    // Completed.
                    this.lastPlayedLevelStatus = (LevelStatus)int.Parse(childNode.InnerText);
                    break;
                
                case "iai":
                    this.interstitialAdImpression = int.Parse(childNode.InnerText);
                    break;
                
                case "rvi":
                    this.rewardedVideoImpression = int.Parse(childNode.InnerText);
                    break;
                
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
    /// Leaves out id, lastPlayedLevelId and lastPlayedLevelStatus. The list and dictionaries are
    /// copied, so the result does not change when this object changes later.
    /// </summary>
    public Dictionary<string, object> GetAllDataAsDictionary()
    {
        return new Dictionary<string, object>
        {
            {"startTime", startTime},
            {"lastActiveTime", lastActiveTime},
            {"sessionLength", sessionLength},
            {"totalPlayTime", totalPlayTime},
            {"completedLevels", new List<string>(completedLevels)},
            {"totalFail", totalFailCount},
            {"interstitialAdImpression", interstitialAdImpression},
            {"rewardedVideoImpression", rewardedVideoImpression},
            {"iaps", new Dictionary<string, int>(iaps)},
            {"softPurchasedVGoods", new Dictionary<string, int>(softPurchasedVGoods)},
            {"hardPurchasedVGoods", new Dictionary<string, int>(hardPurchasedVGoods)},
            {"usedVGoods", new Dictionary<string, int>(usedVGoods)},
            {"energyCount", DataManager.Instance.energyItem.count}
        };
    }
}
