/*
 * Represents one stage of a level in a compact XML layout with short tag names, and converts it
 * both ways. The XmlNodeList constructor reads tags in any order into fields, and GetXMLString
 * writes them back in a fixed order inside a "stg" element. Clone produces a deep copy by
 * rebuilding every list from element clones. The stars array and targetPercents share one
 * convention: index 0 serves Casual mode and index 1 the other modes, falling back to index 0 when
 * index 1 is unset. Optional values use sentinels (-1 speeds, 0 counts, null lists) that the
 * writer leaves out.
 */
using System.Collections.Generic;
using System.Xml;
using System.Globalization;

[System.Serializable]
public class LevelStageData
{
    public GameMode gameMode;

    public int slashCount;
    /// <summary>
    /// Index 0 is the Casual target and index 1 the target for other modes; a 0 in index 1 means
    /// none is set, and index 0 is used instead.
    /// </summary>
    public float[] targetPercents = new float[2] { LevelEditorSettings.defaultShapeTargetPercent, 0 };
    /// <summary>
    /// -1 means no per-stage speed. GetXMLString writes only values above 0, so a stored 0 or -1
    /// both reload as -1.
    /// </summary>
    public float ironObstacleSpeed = -1;
    public float ironObstacleRotationSpeed = -1;
    public float flatIronObstacleSpeed = -1;
    public float flatIronObstacleRotationSpeed = -1;
    public float woodObstacleSpeed = -1;
    public float woodObstacleRotationSpeed = -1;

    public LevelShapeData shape;
    public List<LevelBonusData> bonuses = new List<LevelBonusData>();
    /// <summary>
    /// Slot 0 holds Casual stars from "strs" and slot 1 the other modes' stars from "strs_n";
    /// either may be null.
    /// </summary>
    public List<LevelStarData>[] stars = new List<LevelStarData>[2];
    public LevelBossData boss;

    /// <summary>
    /// These lists stay null until their tag is parsed or a clone copies a non-null source; every
    /// reader in this class checks for null first.
    /// </summary>
    public List<LevelObstacleData> obstacles;
    public List<LevelElectricPodData> electricPods;
    public List<LevelFlamethrowerData> flamethrowers;
    public List<LevelWindBladeData> windBlades;
    public List<LevelDeathRingData> deathRings;
    public List<LevelDeathStickData> deathSticks;
    public List<LevelDragonData> dragons;

    /// <summary>
    /// Builds a blank stage with a fresh shape and boss, and one enabled bonus entry, built with
    /// 0.25f, for every BonusType except None; star slots and obstacle lists stay null.
    /// </summary>
    public LevelStageData()
    {
        shape = new LevelShapeData();

        foreach (BonusType type in System.Enum.GetValues(typeof(BonusType)))
        {
            if (type == BonusType.None)
                continue;

            bonuses.Add(new LevelBonusData(type, 0.25f, true));
        }

        boss = new LevelBossData();
    }

    /// <summary>
    /// Unlike the default constructor, this leaves bonuses empty until a "bns" tag adds entries,
    /// and sets shape and boss only when "shp" or "boss" tags appear.
    /// </summary>
    public LevelStageData(XmlNodeList xmlNodes)
    {
        foreach (XmlNode xmlNode in xmlNodes)
        {
            string paramName = xmlNode.Name;

            if (paramName == "m")
            {
                // Only "0" and "1" are mapped; any other text leaves gameMode unchanged.
                switch (xmlNode.InnerText)
                {
                    case "0":
                        gameMode = GameMode.Standard;
                        break;
                    case "1":
                        gameMode = GameMode.Boss;
                        break;
                }
            }
            else if (paramName == "sc_n")
                slashCount = int.Parse(xmlNode.InnerText);
            else if (paramName == "p" && gameMode == GameMode.Standard)
                targetPercents[0] = float.Parse(xmlNode.InnerText, CultureInfo.InvariantCulture);
            else if (paramName == "p_n" && gameMode == GameMode.Standard)
                targetPercents[1] = float.Parse(xmlNode.InnerText, CultureInfo.InvariantCulture);
            else if (paramName == "os_i")
                ironObstacleSpeed = float.Parse(xmlNode.InnerText, CultureInfo.InvariantCulture);
            else if (paramName == "ors_i")
                ironObstacleRotationSpeed = float.Parse(xmlNode.InnerText, CultureInfo.InvariantCulture);
            else if (paramName == "os_f")
                flatIronObstacleSpeed = float.Parse(xmlNode.InnerText, CultureInfo.InvariantCulture);
            else if (paramName == "ors_f")
                flatIronObstacleRotationSpeed = float.Parse(xmlNode.InnerText, CultureInfo.InvariantCulture);
            else if (paramName == "os_w")
                woodObstacleSpeed = float.Parse(xmlNode.InnerText, CultureInfo.InvariantCulture);
            else if (paramName == "ors_w")
                woodObstacleRotationSpeed = float.Parse(xmlNode.InnerText, CultureInfo.InvariantCulture);
            else if (paramName == "shp")
                shape = new LevelShapeData(xmlNode.ChildNodes);
            else if (paramName == "boss")
                boss = new LevelBossData(xmlNode.ChildNodes);
            else if (paramName == "strs")
            {
                // Created once and then appended to, so repeated "strs" nodes accumulate, with
                // names restarting at "Star 1" for each node.
                if (stars[0] == null)
                    stars[0] = new List<LevelStarData>();

                int index = 0;
                foreach (XmlNode n in xmlNode.ChildNodes)
                {
                    LevelStarData star = new LevelStarData(n.ChildNodes);
                    star.name = "Star " + ++index;
                    stars[0].Add(star);
                }
            }
            else if (paramName == "strs_n")
            {
                if (stars[1] == null)
                    stars[1] = new List<LevelStarData>();

                int index = 0;
                foreach (XmlNode n in xmlNode.ChildNodes)
                {
                    LevelStarData star = new LevelStarData(n.ChildNodes);
                    star.name = "Star " + ++index;
                    stars[1].Add(star);
                }
            }
            else if (paramName == "obs")
            {
                // Each obstacle-type tag replaces its list, so only the last such tag's items
                // survive; items are named by 1-based position, such as "Dragon 2".
                obstacles = new List<LevelObstacleData>();

                int index = 0;
                foreach (XmlNode n in xmlNode.ChildNodes)
                {
                    LevelObstacleData obstacle = new LevelObstacleData(n.ChildNodes);
                    obstacle.name = "Obstacle " + ++index;
                    obstacles.Add(obstacle);
                }
            }
            else if (paramName == "epods")
            {
                electricPods = new List<LevelElectricPodData>();

                int index = 0;
                foreach (XmlNode n in xmlNode.ChildNodes)
                {
                    LevelElectricPodData obstacle = new LevelElectricPodData(n.ChildNodes);
                    obstacle.name = "Pod " + ++index;
                    electricPods.Add(obstacle);
                }
            }
            else if (paramName == "fts")
            {
                flamethrowers = new List<LevelFlamethrowerData>();

                int index = 0;
                foreach (XmlNode n in xmlNode.ChildNodes)
                {
                    LevelFlamethrowerData obstacle = new LevelFlamethrowerData(n.ChildNodes);
                    obstacle.name = "Flamethrower " + ++index;
                    flamethrowers.Add(obstacle);
                }
            }
            else if (paramName == "wnds")
            {
                windBlades = new List<LevelWindBladeData>();

                int index = 0;
                foreach (XmlNode n in xmlNode.ChildNodes)
                {
                    LevelWindBladeData obstacle = new LevelWindBladeData(n.ChildNodes);
                    obstacle.name = "Wind Blade " + ++index;
                    windBlades.Add(obstacle);
                }
            }
            else if (paramName == "drs")
            {
                deathRings = new List<LevelDeathRingData>();

                int index = 0;
                foreach (XmlNode n in xmlNode.ChildNodes)
                {
                    LevelDeathRingData obstacle = new LevelDeathRingData(n.ChildNodes);
                    obstacle.name = "Death Ring " + ++index;
                    deathRings.Add(obstacle);
                }
            }
            else if (paramName == "dss")
            {
                deathSticks = new List<LevelDeathStickData>();

                int index = 0;
                foreach (XmlNode n in xmlNode.ChildNodes)
                {
                    LevelDeathStickData obstacle = new LevelDeathStickData(n.ChildNodes);
                    obstacle.name = "Death Stick " + ++index;
                    deathSticks.Add(obstacle);
                }
            }
            else if (paramName == "drgs")
            {
                dragons = new List<LevelDragonData>();

                int index = 0;
                foreach (XmlNode n in xmlNode.ChildNodes)
                {
                    LevelDragonData obstacle = new LevelDragonData(n.ChildNodes);
                    obstacle.name = "Dragon " + ++index;
                    dragons.Add(obstacle);
                }
            }
            else if (paramName == "bns")
            {
                // Read as alternating integer BonusType and invariant-culture float, each added
                // enabled; "1,0.5,3,0.25" yields two entries.
                string[] bonusesList = xmlNode.InnerText.Split(',');

                for (int i = 0; i < bonusesList.Length; i += 2)
                    bonuses.Add(new LevelBonusData((BonusType)int.Parse(bonusesList[i]), float.Parse(bonusesList[i + 1], CultureInfo.InvariantCulture), true));
            }
        }
    }

    /// <summary>
    /// Builds the stage XML by string concatenation in a fixed order: mode, slash count, targets,
    /// speeds, bonuses, boss, star lists, obstacle lists, then shape. Optional parts are omitted
    /// when zero, negative, null or empty, so the reading constructor falls back to its defaults
    /// for them. The flag is passed unchanged to every child's writer.
    /// </summary>
    public string GetXMLString(bool forLevelEditor)
    {
        string xmlStr = "<stg>";

        // The mode is written as its integer value, which the reader maps back only for 0 and 1.
        xmlStr += "<m>" + (int)gameMode + "</m>";

        if (slashCount > 0)
            xmlStr += "<sc_n>" + slashCount + "</sc_n>";

        // The Casual target is always written; the other-mode target only when positive, since 0
        // already means fall back to index 0.
        xmlStr += "<p>" + targetPercents[0].ToString(CultureInfo.InvariantCulture) + "</p>";

        if (targetPercents[1] > 0)
            xmlStr += "<p_n>" + targetPercents[1].ToString(CultureInfo.InvariantCulture) + "</p_n>";

        if (ironObstacleSpeed > 0)
            xmlStr += "<os_i>" + ironObstacleSpeed.ToString(CultureInfo.InvariantCulture) + "</os_i>";

        if (ironObstacleRotationSpeed > 0)
            xmlStr += "<ors_i>" + ironObstacleRotationSpeed.ToString(CultureInfo.InvariantCulture) + "</ors_i>";

        if (flatIronObstacleSpeed > 0)
            xmlStr += "<os_f>" + flatIronObstacleSpeed.ToString(CultureInfo.InvariantCulture) + "</os_f>";

        if (flatIronObstacleRotationSpeed > 0)
            xmlStr += "<ors_f>" + flatIronObstacleRotationSpeed.ToString(CultureInfo.InvariantCulture) + "</ors_f>";

        if (woodObstacleSpeed > 0)
            xmlStr += "<os_w>" + woodObstacleSpeed.ToString(CultureInfo.InvariantCulture) + "</os_w>";

        if (woodObstacleRotationSpeed > 0)
            xmlStr += "<ors_w>" + woodObstacleRotationSpeed.ToString(CultureInfo.InvariantCulture) + "</ors_w>";

        // Counting first avoids writing an empty "bns" element when no bonus is enabled.
        int enabledBonusesCount = 0;

        for (int i = 0; i < bonuses.Count; i++)
        {
            if (bonuses[i].enabled)
                enabledBonusesCount++;
        }

        if (enabledBonusesCount > 0)
        {
            int numBonusesIterator = 0;
            xmlStr += "<bns>";
            for (int i = 0; i < bonuses.Count; i++)
            {
                if (bonuses[i].enabled)
                {
                    // Commas go only between enabled entries, so three enabled bonuses get two
                    // commas. Disabled bonuses are dropped entirely, so a reloaded stage lists
                    // only the enabled ones.
                    if (numBonusesIterator > 0)
                        xmlStr += ",";

                    xmlStr += bonuses[i].GetXMLString(forLevelEditor);
                    numBonusesIterator++;
                }
            }

            xmlStr += "</bns>";
        }

        // The boss block is written only in Boss mode, so a Standard stage's boss settings are not
        // saved.
        if (gameMode == GameMode.Boss)
            xmlStr += boss.GetXMLString(forLevelEditor);

        if (stars[0] != null && stars[0].Count > 0)
        {
            xmlStr += "<strs>";

            for (int i = 0; i < stars[0].Count; i++)
                xmlStr += stars[0][i].GetXMLString(forLevelEditor);

            xmlStr += "</strs>";
        }

        if (stars[1] != null && stars[1].Count > 0)
        {
            xmlStr += "<strs_n>";

            for (int i = 0; i < stars[1].Count; i++)
                xmlStr += stars[1][i].GetXMLString(forLevelEditor);

            xmlStr += "</strs_n>";
        }

        if (obstacles != null && obstacles.Count > 0)
        {
            xmlStr += "<obs>";

            for (int i = 0; i < obstacles.Count; i++)
                xmlStr += obstacles[i].GetXMLString(forLevelEditor);

            xmlStr += "</obs>";
        }

        if (electricPods != null && electricPods.Count > 0)
        {
            xmlStr += "<epods>";

            for (int i = 0; i < electricPods.Count; i++)
                xmlStr += electricPods[i].GetXMLString(forLevelEditor);

            xmlStr += "</epods>";
        }

        if (flamethrowers != null && flamethrowers.Count > 0)
        {
            xmlStr += "<fts>";

            for (int i = 0; i < flamethrowers.Count; i++)
                xmlStr += flamethrowers[i].GetXMLString(forLevelEditor);

            xmlStr += "</fts>";
        }

        if (windBlades != null && windBlades.Count > 0)
        {
            xmlStr += "<wnds>";

            for (int i = 0; i < windBlades.Count; i++)
                xmlStr += windBlades[i].GetXMLString(forLevelEditor);

            xmlStr += "</wnds>";
        }

        if (deathRings != null && deathRings.Count > 0)
        {
            xmlStr += "<drs>";

            for (int i = 0; i < deathRings.Count; i++)
                xmlStr += deathRings[i].GetXMLString(forLevelEditor);

            xmlStr += "</drs>";
        }

        if (deathSticks != null && deathSticks.Count > 0)
        {
            xmlStr += "<dss>";

            for (int i = 0; i < deathSticks.Count; i++)
                xmlStr += deathSticks[i].GetXMLString(forLevelEditor);

            xmlStr += "</dss>";
        }

        if (dragons != null && dragons.Count > 0)
        {
            xmlStr += "<drgs>";

            for (int i = 0; i < dragons.Count; i++)
                xmlStr += dragons[i].GetXMLString(forLevelEditor);

            xmlStr += "</drgs>";
        }

        // Shape is appended last and unconditionally, so this requires a non-null shape.
        xmlStr += shape.GetXMLString(forLevelEditor);

        xmlStr += "</stg>";

        return xmlStr;
    }

    /// <summary>
    /// Copies value fields directly and rebuilds every reference field from element Clone calls, so
    /// editing the copy's lists or items leaves the source untouched.
    /// </summary>
    public LevelStageData Clone()
    {
        // The default constructor already fills bonuses and creates a boss; the steps below
        // replace them.
        LevelStageData stageData = new LevelStageData();

        stageData.gameMode = gameMode;

        stageData.slashCount = slashCount;
        stageData.targetPercents = (float[])targetPercents.Clone();
        stageData.ironObstacleSpeed = ironObstacleSpeed;
        stageData.ironObstacleRotationSpeed = ironObstacleRotationSpeed;
        stageData.flatIronObstacleSpeed = flatIronObstacleSpeed;
        stageData.flatIronObstacleRotationSpeed = flatIronObstacleRotationSpeed;
        stageData.woodObstacleSpeed = woodObstacleSpeed;
        stageData.woodObstacleRotationSpeed = woodObstacleRotationSpeed;

        stageData.shape = shape.Clone();

        // When the source boss is null, the copy keeps the fresh default boss from its constructor
        // instead of null.
        if (boss != null)
            stageData.boss = boss.Clone();

        // Cleared first because the default constructor already added one bonus per type; without
        // this, the copy would hold those defaults plus the source's bonuses.
        stageData.bonuses.Clear();
        foreach (LevelBonusData bonus in bonuses)
            stageData.bonuses.Add(bonus.Clone());

        // Null slots stay null in the copy, while an empty source list becomes a new empty list,
        // so GetStars treats the copy the same way as the source.
        for (int i = 0; i < stars.Length; i++)
        {
            if (stars[i] != null)
            {
                stageData.stars[i] = new List<LevelStarData>();

                foreach (LevelStarData star in stars[i])
                    stageData.stars[i].Add(star.Clone());
            }
        }

        // Each list is copied only if non-null, so null stays null and the serializer's null
        // checks behave the same on the copy.
        if (obstacles != null)
        {
            stageData.obstacles = new List<LevelObstacleData>();

            foreach (LevelObstacleData data in obstacles)
                stageData.obstacles.Add(data.Clone());
        }

        if (electricPods != null)
        {
            stageData.electricPods = new List<LevelElectricPodData>();

            foreach (LevelElectricPodData data in electricPods)
                stageData.electricPods.Add(data.Clone());
        }

        if (flamethrowers != null)
        {
            stageData.flamethrowers = new List<LevelFlamethrowerData>();

            foreach (LevelFlamethrowerData data in flamethrowers)
                stageData.flamethrowers.Add(data.Clone());
        }

        if (windBlades != null)
        {
            stageData.windBlades = new List<LevelWindBladeData>();

            foreach (LevelWindBladeData data in windBlades)
                stageData.windBlades.Add(data.Clone());
        }

        if (deathRings != null)
        {
            stageData.deathRings = new List<LevelDeathRingData>();

            foreach (LevelDeathRingData data in deathRings)
                stageData.deathRings.Add(data.Clone());
        }

        if (deathSticks != null)
        {
            stageData.deathSticks = new List<LevelDeathStickData>();

            foreach (LevelDeathStickData data in deathSticks)
                stageData.deathSticks.Add(data.Clone());
        }

        if (dragons != null)
        {
            stageData.dragons = new List<LevelDragonData>();

            foreach (LevelDragonData data in dragons)
                stageData.dragons.Add(data.Clone());
        }

        return stageData;
    }

    /// <summary>
    /// In Standard mode returns the shape target for the level mode. Otherwise it derives the value
    /// from the boss HP for that mode as 1 minus the HP divided by 100, which requires a non-null
    /// boss.
    /// </summary>
    public float GetTargetPercent(LevelMode levelMode)
    {
        if (gameMode == GameMode.Standard)
            return GetShapeTargetPercentage(levelMode);
        else
            return 1 - boss.GetBossHp(levelMode) / 100;
    }

    /// <summary>
    /// Casual uses index 0; any other mode uses index 1 when it is positive and index 0 otherwise.
    /// Targets of 0.7 and 0 give 0.7 in both modes, while 0.7 and 0.85 give 0.85 outside Casual.
    /// </summary>
    float GetShapeTargetPercentage(LevelMode levelMode)
    {
        if (levelMode == LevelMode.Casual)
            return targetPercents[0];
        else
            return targetPercents[1] > 0 ? targetPercents[1] : targetPercents[0];
    }

    /// <summary>
    /// Casual returns slot 0 as is, possibly null. Other modes use slot 1 only when it has at least
    /// one star, so a null or empty slot 1 falls back to slot 0.
    /// </summary>
    public List<LevelStarData> GetStars(LevelMode levelMode)
    {
        if (levelMode == LevelMode.Casual)
            return stars[0];
        else
            return stars[1] != null && stars[1].Count > 0 ? stars[1] : stars[0];
    }

    /// <summary>
    /// Returns true on the first Fire action found in the shape's iron edge settings, obstacles,
    /// death rings or death sticks; electric pods, flamethrowers, wind blades and dragons are not
    /// inspected. Null lists count as having no match.
    /// </summary>
    public bool HasFireObstacle()
    {
        var ironEdgeSettings = shape.ironEdgeSettings;
        if (ironEdgeSettings != null && ironEdgeSettings.Find(x => x.actionMode == LevelObjectActionSettings.ActionMode.Fire) != null)
            return true;

        if (obstacles != null && obstacles.Find(x => x.settings.actionMode == LevelObjectActionSettings.ActionMode.Fire) != null)
            return true;

        if (deathRings != null && deathRings.Find(x => x.settings.actionMode == LevelObjectActionSettings.ActionMode.Fire) != null)
            return true;

        if (deathSticks != null && deathSticks.Find(x => x.settings.actionMode == LevelObjectActionSettings.ActionMode.Fire) != null)
            return true;

        return false;
    }
}
