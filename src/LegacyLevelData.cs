/*
 * Holds one level read from an older XML layout, in which each child node of the level is matched
 * by tag name and passed to the matching data class's XmlNodeList constructor. The default
 * constructor builds an empty level with fresh settings, shape and boss, plus one bonus entry per
 * bonus type. The XML constructor fills only what the nodes supply, so any field whose tag is
 * absent stays null or at its default. Nothing here writes the layout back.
 */
using System.Collections.Generic;
using System.Xml;
using System.Globalization;

public class LegacyLevelData
{
    public string name = null;

    public int setId;

    public LevelSettings settings;
    public LevelShapeData shape;
    public List<LevelBonusData> bonuses = new List<LevelBonusData>();
    /// <summary>
    /// Slot 0 holds the stars from the "stars" node and slot 1 those from "stars_n"; both stay null
    /// until such a node is read.
    /// </summary>
    public List<LevelStarData>[] stars = new List<LevelStarData>[ 2 ];
    public LevelBossData boss;

    /// <summary>
    /// Each of these lists stays null unless its node appears in the XML; the default constructor
    /// leaves all of them null.
    /// </summary>
    public List<LevelObstacleData> obstacles;
    public List<LevelElectricPodData> electricPods;
    public List<LevelFlamethrowerData> flamethrowers;
    public List<LevelWindBladeData> windBlades;
    public List<LevelDeathRingData> deathRings;

    public bool isDisabled;

    public LegacyLevelData()
    {
        name = null;
        settings = new LevelSettings();
        shape = new LevelShapeData();

        // Adds one entry per BonusType value except None, each built with 0.25f and true, so a new
        // level starts with every bonus type listed.
        foreach (BonusType type in System.Enum.GetValues(typeof(BonusType)))
        {
            if (type == BonusType.None)
                continue;

            bonuses.Add(new LevelBonusData(type, 0.25f, true));
        }

        boss = new LevelBossData();
    }

    public LegacyLevelData(XmlNodeList xmlNodes)
    {
        foreach (XmlNode xmlNode in xmlNodes)
        {
            string paramName = xmlNode.Name;

            // This check stands apart from the chain below, so a "name" node matches none of the
            // later branches and is otherwise ignored.
            if (paramName == "name")
                name = xmlNode.InnerText;

            // The mere presence of a "disabled" node marks the level disabled; its text is not
            // read.
            if (paramName == "disabled")
                isDisabled = true;
            else if (paramName == "sId")
                setId = int.Parse(xmlNode.InnerText);
            else if (paramName == "settings")
                settings = new LevelSettings(xmlNode.ChildNodes);
            else if (paramName == "shape")
                shape = new LevelShapeData(xmlNode.ChildNodes);
            else if (paramName == "stars")
            {
                // The list is created only once, so several "stars" nodes append into the same
                // list, though the numbering restarts at "Star 1" for each node.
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
            else if (paramName == "stars_n")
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
                // Unlike the star lists, each obstacle list is replaced whenever its node is met,
                // so a second "obs" node discards the first one's entries. Items are named by
                // their 1-based position, such as "Obstacle 3".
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
            else if (paramName == "boss")
                boss = new LevelBossData(xmlNode.ChildNodes);
            else if (paramName == "bonus")
            {
                // The text is read as alternating pairs of integer bonus type and
                // invariant-culture float, each added enabled. For "2,0.5,4,0.25", i takes 0 and
                // 2, giving two entries. The list starts empty in this constructor, so only the
                // listed bonuses exist.
                string[] bonusesList = xmlNode.InnerText.Split(',');

                for (int i = 0; i < bonusesList.Length; i += 2)
                    bonuses.Add(new LevelBonusData((BonusType)int.Parse(bonusesList[i]), float.Parse(bonusesList[i + 1], CultureInfo.InvariantCulture), true));
            }
        }
    }
}
