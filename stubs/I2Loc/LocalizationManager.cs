// Stand-in for I2 Localization's LocalizationManager (headless): terms translate through Resources/Localization/English.xml,
// which holds the terms whose text carries a value; any other term translates to itself.
using System.Collections.Generic;
using System.Xml;
using UnityEngine;

namespace I2.Loc
{
    public static class LocalizationManager
    {
        static Dictionary<string, string> terms;

        public static string GetTermTranslation(string Term)
        {
            if (terms == null) {
                terms = new Dictionary<string, string>();
                TextAsset source = Resources.Load<TextAsset>("Localization/English");
                if (source != null) {
                    var doc = new XmlDocument();
                    doc.LoadXml(source.text);
                    foreach (XmlElement term in doc.DocumentElement.ChildNodes)
                        terms[term.GetAttribute("name")] = term.InnerText;
                }
            }
            string text;
            return Term != null && terms.TryGetValue(Term, out text) ? text : Term;
        }

        public static string GetTermTranslation(string Term, bool FixForRTL, int maxLineLengthForRTL)
        {
            return GetTermTranslation(Term);
        }
    }
}
