/*
 * Keeps one XML document per player in memory and stores it through UserDataIO under a name built
 * from a per-class file name and the player id. A derived class passes the id to the constructor
 * and then calls Init, which tries Load and falls back to CreateXML. The two virtual hooks let the
 * derived class read its values or seed default nodes at either point. Derived code then edits
 * values through ChangeNodeValue and FindNode, and Save writes the whole document back.
 * ChangePlayerId moves the stored file when the id changes.
 */
using System;
using System.Xml;
using UnityEngine;

public class UserDataFile
{
    // Base class, all data files derive from this add handle primitive data read/write

    // ==============================================================
    // VARIABLES
    // ==============================================================
    private string _playerId; 				// player id this data is for, will be used in the file name

    protected XmlDocument xmlDoc;			// xml file handler
    protected XmlNode rootNode;			// the root node of the xml file

    /// <summary>
    /// Prefix of the stored name until Init replaces it; GetFilename joins it to the id with an
    /// underscore.
    /// </summary>
    private string _fileName = "UserDataFile";

    // ==============================================================
    // CONSTRUCTOR
    // ==============================================================
    protected UserDataFile(string playerId)
    {
        // Only stores the id; xmlDoc and rootNode stay null until Init runs, so a Save before Init
        // writes nothing.
        _playerId = playerId;
    }

    // ==============================================================
    // PROPERTIES
    // ==============================================================
    public string playerId { get { return _playerId; } }

    // ==============================================================
    // PRIVATE/PROTECTED METHODS
    // ==============================================================
    protected void Init(string filename, string rootNodeName)
    {
        // Must be set before Load runs, because Load builds the file name from it.
        _fileName = filename;
        // Load fails on an empty id, an empty or missing file, or unparsable XML; in each of these
        // cases a new document is built instead.
        if (!Load(playerId))
        {
            CreateXML(rootNodeName);
        }
    }

    public void ChangePlayerId(string playerId)
    {
        // Same id means there is nothing to rename.
        if (this._playerId == playerId)
        {
            return;
        }

        string oldPlayerId = this._playerId;
        // The id is switched even when no file exists yet, so the next Save writes under the new
        // name; the in-memory document is kept as it is.
        this._playerId = playerId;

        // Example: with file name Stats, ids a and b give Stats_a and Stats_b.
        string fromFilename = this.GetFilename(oldPlayerId);
        string toFilename = this.GetFilename(playerId);
        if (Ixtefen.FileUtils.IsFileExists(fromFilename))
        {
            UserDataIO.RenameFile(fromFilename, toFilename, true);
        }
    }

    protected void CreateXML(string rootNodeName)
    {
        // Keeps an existing document. Load clears xmlDoc on a parse error, so this guard does not
        // block the fallback from Init.
        if (xmlDoc != null)
            return;

        // Create new xmldoc
        xmlDoc = new XmlDocument();

        // First add the root node
        rootNode = xmlDoc.CreateNode(XmlNodeType.Element, rootNodeName, string.Empty);
        // rootNode becomes the document element, which derived classes add their values under.
        xmlDoc.AppendChild(rootNode);

        // Runs only for a new document, not when a file was loaded.
        OnXmlCreated(rootNode);
    }

    protected virtual void OnXmlCreated(XmlNode rootNode)
    {
    }

    protected bool Load(string playerId)
    {
        if (string.IsNullOrEmpty(playerId))
        {
            return false;
        }

        // Reads the file named from the stored id; the parameter is only checked for being empty.
        string strXml = UserDataIO.LoadFile(this.GetFilename());
        if (string.IsNullOrEmpty(strXml))
        {
            return false;
        }

        xmlDoc = new XmlDocument();
        try
        {
            xmlDoc.LoadXml(strXml);
        }
        catch (Exception e)
        {
            // A corrupt file is logged and treated like a missing one, so Init starts over with an
            // empty document.
            Debug.Log("User Stats XML Parse Error: " + e);
            xmlDoc = null;
            return false;
        }
        
        // Get the root
        rootNode = xmlDoc.DocumentElement;

        // Lets a derived class read its values from the loaded root before Load reports success.
        OnXmlLoaded(rootNode);

        return true;
    }

    protected virtual void OnXmlLoaded(XmlNode rootNode)
    {
    }

    public void Save()
    {
        if (xmlDoc == null)
            return;

        // Writes the whole document as one string under the current id's file name.
        UserDataIO.SaveFile(xmlDoc.InnerXml, this.GetFilename(), false);
    }

    // ========================================================================================
    // APPEND FUNCTIONS
    // Adds a node to the parent with the given value
    // ========================================================================================
    private XmlNode AppendValueToParent(XmlNode parentNode, string nodeName, string value)
    {
        XmlNode node = this.xmlDoc.CreateNode(XmlNodeType.Element, nodeName, string.Empty);
        node.InnerText = value;
        parentNode.AppendChild(node);

        return node;
    }

    private XmlNode AppendValueToParent(XmlNode parentNode, string nodeName, int value)
    {
        XmlNode node = this.xmlDoc.CreateNode(XmlNodeType.Element, nodeName, string.Empty);
        node.InnerText = value.ToString();
        parentNode.AppendChild(node);

        return node;
    }

    private XmlNode AppendValueToParent(XmlNode parentNode, string nodeName, long value)
    {
        XmlNode node = this.xmlDoc.CreateNode(XmlNodeType.Element, nodeName, string.Empty);
        node.InnerText = value.ToString();
        parentNode.AppendChild(node);

        return node;
    }

    private XmlNode AppendValueToParent(XmlNode parentNode, string nodeName, bool value)
    {
        XmlNode node = this.xmlDoc.CreateNode(XmlNodeType.Element, nodeName, string.Empty);
        // Booleans are written as 1 or 0 rather than true or false.
        node.InnerText = value ? "1" : "0";
        parentNode.AppendChild(node);

        return node;
    }

    // ========================================================================================
    // CHANGE FUNCTIONS
    // Changes the values of a node
    // ========================================================================================
    protected void ChangeNodeValue(XmlNode parentNode, string nodeName, string value)
    {
        // Updates the first direct child with this name, or appends one when none exists, so
        // repeated calls add no second node of that name.
        XmlNode node = this.FindNode(parentNode, nodeName);
        if (node != null)
        {
            node.InnerText = value;
        }
        else
        {
            this.AppendValueToParent(parentNode, nodeName, value);
        }
    }

    protected void ChangeNodeValue(XmlNode parentNode, string nodeName, int value)
    {
        XmlNode node = this.FindNode(parentNode, nodeName);
        if (node != null)
        {
            node.InnerText = value.ToString();
        }
        else
        {
            this.AppendValueToParent(parentNode, nodeName, value);
        }
    }

    protected void ChangeNodeValue(XmlNode parentNode, string nodeName, long value)
    {
        XmlNode node = this.FindNode(parentNode, nodeName);
        if (node != null)
        {
            node.InnerText = value.ToString();
        }
        else
        {
            this.AppendValueToParent(parentNode, nodeName, value);
        }
    }

    protected void ChangeNodeValue(XmlNode parentNode, string nodeName, bool value)
    {
        XmlNode node = this.FindNode(parentNode, nodeName);
        if (node != null)
        {
            node.InnerText = value ? "1" : "0";
        }
        else
        {
            this.AppendValueToParent(parentNode, nodeName, value);
        }        
    }

    protected XmlNode FindNode(XmlNode parentNode, string nodeName)
    {
        // Scans only direct children in document order, matching the exact node name; returns null
        // when none matches.
        foreach (XmlNode n in parentNode)
        {
            if (n.Name == nodeName)
            {
                return n;
            }
        }
        return null;
    }

    private string GetFilename(string playerId = null)
    {
        // A null argument means the current id; any other value is used as given.
        return _fileName + "_" + (playerId == null ? _playerId : playerId);
    }
}
