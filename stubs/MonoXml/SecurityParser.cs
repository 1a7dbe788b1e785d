// Stand-in for Mono's Mono.Xml.SecurityParser: parses XML with System.Xml into a System.Security.SecurityElement tree.
using System.Security;
using System.Xml;

namespace Mono.Xml
{
    public class SecurityParser
    {
        SecurityElement m_Root;

        /// <summary>
        /// Parsing goes through System.Xml's XmlDocument, so malformed input throws XmlException,
        /// where Mono's own parser throws its SmallXmlParserException.
        /// </summary>
        public void LoadXml(string xml)
        {
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(xml);
            m_Root = Convert(doc.DocumentElement);
        }

        public SecurityElement ToXml() { return m_Root; }

        static SecurityElement Convert(XmlElement e)
        {
            SecurityElement s = new SecurityElement(e.Name);
            foreach (XmlAttribute a in e.Attributes) s.AddAttribute(a.Name, SecurityElement.Escape(a.Value));
            foreach (XmlNode n in e.ChildNodes)
            {
                if (n is XmlElement) s.AddChild(Convert((XmlElement)n));
                else if (n is XmlText || n is XmlCDataSection) s.Text = SecurityElement.Escape((s.Text ?? "") + n.Value);
            }
            return s;
        }
    }
}
