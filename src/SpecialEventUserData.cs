/*
 * Stores one limited-time special event as a name, version, optional link, required level stars
 * and start and end times, and converts it to and from XML. One constructor builds a record from
 * values. The other reads it back from the child elements of a stored event element. GetXMLNode
 * writes the record as an element named after the event, with one short-named child per field.
 * Fields that are zero or empty are not written, and the reading constructor leaves missing fields
 * at those same defaults, so a record survives a write and read unchanged.
 */
using System.Xml;

public class SpecialEventUserData
{
	private string _eventName;
	private string _url;
	private int _version;
	private int _requiredLevelStars;
	private long _startTime;
    private long _endTime;

    /// <summary>
    /// Leaves _url null; it can be assigned later through the url property.
    /// </summary>
    public SpecialEventUserData(string eventName, int version, int reqLevelStars, long startTime, long endTime)
    {
        _eventName = eventName;
        _version = version;
        _requiredLevelStars = reqLevelStars;
        _startTime = startTime;
        _endTime = endTime;
    }

    /// <summary>
    /// Expects the children of one event element, such as the ChildNodes of a node produced by
    /// GetXMLNode. Unknown element names and text or whitespace nodes fall through the switch and
    /// are ignored. Numeric fields use int.Parse and long.Parse, so a malformed number throws a
    /// FormatException.
    /// </summary>
    public SpecialEventUserData(XmlNodeList nodeList)
    {
        foreach (XmlNode xmlNode in nodeList)
        {
            string name = xmlNode.Name;
            switch (name)
            {
            case "n":
                _eventName = xmlNode.InnerText;
                break;

            case "v":
                _version = int.Parse(xmlNode.InnerText);
                break;

            case "u":
                _url = xmlNode.InnerText;
                break;

            case "rs":
                _requiredLevelStars = int.Parse(xmlNode.InnerText);
                break;

            case "st":
                _startTime = long.Parse(xmlNode.InnerText);
                break;

            case "et":
                _endTime = long.Parse(xmlNode.InnerText);
                break;
            }
        }
    }

    public string eventName
    {
        get { return _eventName; }
    }

    public int requiredLevelStars
    {
        get { return _requiredLevelStars; }
    }

    public long startTime
    {
        get { return _startTime; }
    }

    public long endTime
    {
        get { return _endTime; }
    }

    public string url
    {
        get { return _url; }
        set { _url = value; }
    }

    public int version
    {
        get { return _version; }
        set { _version = value; }
    }

    public XmlNode GetXMLNode(XmlDocument xmlDoc)
    {
        // The outer element takes the event name as its tag, so several events can sit side by
        // side under one parent. The name is also stored in the "n" child, which is what the
        // reading constructor uses.
        XmlNode xmlNodeEventName = xmlDoc.CreateNode(XmlNodeType.Element, _eventName, string.Empty);

        XmlNode xmlNodeEventNameChild = xmlDoc.CreateNode(XmlNodeType.Element, "n", string.Empty);
        xmlNodeEventNameChild.InnerText = _eventName;
        xmlNodeEventName.AppendChild(xmlNodeEventNameChild);

        XmlNode xmlNode = xmlDoc.CreateNode(XmlNodeType.Element, "v", string.Empty);
        xmlNode.InnerText = _version.ToString();
        xmlNodeEventName.AppendChild(xmlNode);

        // Optional children are written only when they carry a value. Values of zero, or an empty
        // link, are left out and read back as the field defaults.
        if (!string.IsNullOrEmpty(_url))
        {
            XmlNode xmlNodeUrl = xmlDoc.CreateNode(XmlNodeType.Element, "u", string.Empty);
            xmlNodeUrl.InnerText = _url;
            xmlNodeEventName.AppendChild(xmlNodeUrl);
        }

        if (_requiredLevelStars > 0)
        {
            XmlNode xmlNodeRequiredLevelStars = xmlDoc.CreateNode(XmlNodeType.Element, "rs", string.Empty);
            xmlNodeRequiredLevelStars.InnerText = _requiredLevelStars.ToString();
            xmlNodeEventName.AppendChild(xmlNodeRequiredLevelStars);
        }

        if (_startTime > 0)
        {
            XmlNode xmlNodeStartTime = xmlDoc.CreateNode(XmlNodeType.Element, "st", string.Empty);
            xmlNodeStartTime.InnerText = _startTime.ToString();
            xmlNodeEventName.AppendChild(xmlNodeStartTime);
        }

        if (_endTime > 0)
        {
            XmlNode xmlNodeEndTime = xmlDoc.CreateNode(XmlNodeType.Element, "et", string.Empty);
            xmlNodeEndTime.InnerText = _endTime.ToString();
            xmlNodeEventName.AppendChild(xmlNodeEndTime);
        }

        return xmlNodeEventName;
    }
}
