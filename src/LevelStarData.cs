/*
 * Describes a star placed in a level: its type, its position and an angle setting chosen by
 * angleType. It is written to and read from a str XML element and cloned for editing. IsEqual
 * compares two stars, and which angles it checks depends on the angle type.
 */
using System;
using System.Xml;
using System.Globalization;
using UnityEngine;

[System.Serializable]
public class LevelStarData : LevelObjectData
{
    public Star.StarType type = Star.StarType.Gold;
    public Star.StarAngleType angleType = Star.StarAngleType.None;
    /// <summary>
    /// IsEqual reads this only when angleType is Range. It is serialized under the a2 tag.
    /// </summary>
    public float angleStart;
    /// <summary>
    /// Serialized under the a1 tag. IsEqual compares it for the Particular and Range angle types.
    /// </summary>
    public float angle = 0;

    public LevelStarData()
    { }

    public LevelStarData(string name, Star.StarType aType, Vector2 position)
        : base(name, position)
    {
        type = aType;
    }
    public LevelStarData(XmlNodeList xmlNodes)
        : base(xmlNodes)
    {
        foreach (XmlNode node in xmlNodes)
        {
            switch (node.Name)
            {
                case "t":
                    // Type and angle type arrive as integer enum values and are cast without
                    // checking that the number is a defined member.
                    type = (Star.StarType)int.Parse(node.InnerText);
                    break;
                case "at":
                    angleType = (Star.StarAngleType)int.Parse(node.InnerText);
                    break;
                case "a1":
                    angle = float.Parse(node.InnerText, CultureInfo.InvariantCulture);
                    break;
                case "a2":
                    angleStart = float.Parse(node.InnerText, CultureInfo.InvariantCulture);
                    break;
            }
        }
    }

    public string GetXMLString(bool forLevelEditor)
    {
        string res = "<str>";
        // Unlike the other classes here, the type tag comes before the inherited object fields.
        // Every star field is always written, including zero angles.
        res += "<t>" + (int)type + "</t>";
        res += GetXMLString(false, forLevelEditor);
        res += "<at>" + (int)angleType + "</at>";
        res += "<a1>" + angle.ToString(CultureInfo.InvariantCulture) + "</a1>";
        res += "<a2>" + angleStart.ToString(CultureInfo.InvariantCulture) + "</a2>";
        res += "</str>";
        return res;
    }

    public LevelStarData Clone()
    {
        LevelStarData copy = new LevelStarData();

        copy.name = _name;
        copy.position = _position;
        copy.unbinded = _unbinded;
        if (_pathData != null)
        {
            copy.pathData = _pathData.Clone();
        }
        copy.type = type;
        copy.angleType = angleType;
        copy.angleStart = angleStart;
        copy.angle = angle;

        return copy;
    }

    public bool IsEqual(LevelStarData starData)
    {
        // Position and angles are compared with exact float equality. For example, two Particular
        // stars at the same position with angle 30 match, while under None the angles are ignored.
        // Any angleType other than the three listed gives false.
        return (starData.type == type
            && starData.position.x == position.x
            && starData.position.y == position.y
            && starData.angleType == angleType
            && ((angleType == Star.StarAngleType.None)
                || (angleType == Star.StarAngleType.Particular && starData.angle == angle)
                || (angleType == Star.StarAngleType.Range && starData.angle == angle && starData.angleStart == angleStart))
        );
    }
}
