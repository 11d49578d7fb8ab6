/*
 * Describes parsed markup tags: their units, their value kinds, and start index, length and hash
 * code spans locating each name or value.
 */
using UnityEngine.Serialization;
using UnityEngine;


namespace TMPro
{
    public enum TagUnits { Pixels = 0, FontUnits = 1, Percentage = 2 }
    /// <summary>
    /// The non-zero values 1, 2 and 4 are distinct powers of two, with None as zero.
    /// </summary>
    public enum TagType { None = 0, NumericalValue = 1, StringValue = 2, ColorValue = 4 }
    public struct TagAttribute
    {
        public int startIndex;
        public int length;
        public int hashCode;
    }
    public struct XML_TagAttribute
    {
        public int nameHashCode;
        public TagType valueType;
        public int valueStartIndex;
        public int valueLength;
        public int valueHashCode;
    }
}
