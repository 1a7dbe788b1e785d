using System.Xml;

/// <summary>
/// Reads the version file: the text of the first element with a given tag.
/// </summary>
public class XmlItem
{
    private XmlDocument m_Doc = new XmlDocument();

    public XmlItem(string xmlText)
    {
        m_Doc.LoadXml(xmlText);
    }

    /// <summary>
    /// Null when no element has that tag.
    /// </summary>
    public string FindTextWithTag(string tag)
    {
        XmlNodeList list = m_Doc.GetElementsByTagName(tag);
        return list.Count > 0 ? list[0].InnerText : null;
    }
}
