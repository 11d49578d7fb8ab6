/*
 * Replaces each Segment element in an XML tree with the content of one child picked by its type
 * attribute, and checks that trees have that shape. SegmentDocument stores the category map in
 * static fields. HandleNode then walks the tree, recording each Segment beside its replacement.
 * The swaps happen only after the walk, and then the shared state is cleared.
 */
using System.Collections.Generic;
using System.Xml;

public static class Segmentation
{
    static readonly string defaultSegment = "Default";

    static Dictionary<string, string> segments = null;

    static List<XmlNode> olds = new List<XmlNode>(5);
    static List<XmlNode> news = new List<XmlNode>(5);


    public static bool VerifySegmentation(XmlDocument doc)
    {
        return VerifyNodeSegmentation(doc);
    }

    /// <summary>
    /// A Segment passes only if it has a type attribute, a Default child element, and exactly one
    /// child node under each of its children; the walk still visits every other subtree after a
    /// failure.
    /// </summary>
    public static bool VerifyNodeSegmentation(XmlNode node)
    {
        bool ret = true;
        if (node.Name == "Segment")
        {
            XmlAttributeCollection attrs = node.Attributes;
            if (attrs["type"] != null)
            {
                if (node[defaultSegment] == null)
                    return false;

                foreach (XmlNode child in node.ChildNodes)
                {
                    if (child.ChildNodes.Count != 1)
                        return false;
                }
            }
            else
                return false;
        }

        foreach (XmlNode child in node.ChildNodes)
        {
            if (!VerifyNodeSegmentation(child))
                ret = false;
        }

        return ret;
    }

    public static void SegmentDocument(XmlDocument doc, Dictionary<string, string> segmentData)
    {
        segments = segmentData;
        olds.Clear();
        news.Clear();

        HandleNode(doc);
        
        // Swaps wait until the walk ends because replacing nodes inside the recursive foreach
        // would change the ChildNodes lists being enumerated.
        int count = olds.Count;
        for (int i = 0; i < count; i++)
        {
            olds[i].ParentNode.ReplaceChild(news[i], olds[i]);
        }

        olds.Clear();
        news.Clear();
        segments = null;
    }

    private static void HandleNode(XmlNode node)
    {
        if (node.Name == "Segment")
        {
            XmlAttributeCollection attrs = node.Attributes;
            XmlAttribute at = attrs["type"];
            if (at != null)
            {
                string category = at.InnerText;
                // For example, type="platform" with segments["platform"]="Mobile" picks the Mobile
                // child; an unmapped category or a missing element falls back to Default.
                string type = segments.ContainsKey(category) ? segments[category] : defaultSegment;
                XmlNode rNode = node[type];

                if (rNode == null)
                    rNode = node[defaultSegment];

                if (rNode != null)
                {
                    rNode = rNode.FirstChild;
                    olds.Add(node);
                    news.Add(rNode);
                    // The walk continues into the replacement, so nested Segments inside it are
                    // resolved too.
                    node = rNode;
                }
            }
        }

        foreach (XmlNode child in node.ChildNodes)
        {
            HandleNode(child);
        }
    }
}
