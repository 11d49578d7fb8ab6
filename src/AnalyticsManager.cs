// Game analytics: every event is written to the log.
using UnityEngine;

public static class AnalyticsManager
{
    /// <summary>
    /// The currency a gain or loss moves; its name is written into the log line.
    /// </summary>
    public enum ResourceCurrency
    {
        HardCoin,
        SoftCoin,
        Energy
    }

    public enum ResourceItemType
    {
        Continuity,
        Gift,
        SoftCoin
    }

    /// <summary>
    /// Writes only the name, after the "[Analytics]" prefix.
    /// </summary>
    public static void LogEvent(string eventName)
    {
        Debug.Log("[Analytics] " + eventName);
    }

    public static void LogEvent(string eventName, int value)
    {
        Debug.Log("[Analytics] " + eventName + " = " + value);
    }

    /// <summary>
    /// The level is written with "d4", padded to four digits: level 7 of Ninja mode in set "A" with
    /// 1200 points logs "LevelComplete:A:Ninja:Level0007 score 1200".
    /// </summary>
    public static void LevelCompleted(string levelSetName, LevelMode levelMode, int level, int totalScore)
    {
        Debug.Log("[Analytics] LevelComplete:" + levelSetName + ":" + levelMode + ":Level" + level.ToString("d4") + " score " + totalScore);
    }

    public static void GainResource(ResourceCurrency currency, int amount, ResourceItemType itemType, string itemId)
    {
        Debug.Log("[Analytics] Gain " + currency + " " + amount + " " + itemType + ":" + itemId);
    }

    /// <summary>
    /// Differs from GainResource only in the word "Lose"; the amount is logged as given, with no
    /// change of sign.
    /// </summary>
    public static void LoseResource(ResourceCurrency currency, int amount, ResourceItemType itemType, string itemId)
    {
        Debug.Log("[Analytics] Lose " + currency + " " + amount + " " + itemType + ":" + itemId);
    }
}
