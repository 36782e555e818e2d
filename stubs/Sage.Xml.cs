// Stand-in for the shell's Sage.Xml library: attribute reading and writing, and unescaping.
using System.Xml;
using System.Xml.XPath;

namespace Sage.Xml
{
    public static class XPathHelper
    {
        public static bool AttributeExists(XPathNodeIterator iterator, string name)
        {
            return iterator.Current.Clone().MoveToAttribute(name, string.Empty);
        }

        public static string GetRequiredAttribute(XPathNodeIterator iterator, string name)
        {
            if (!AttributeExists(iterator, name))
                throw new XmlException(string.Format("The element '{0}' has no attribute '{1}'.", iterator.Current.Name, name));
            return iterator.Current.GetAttribute(name, string.Empty);
        }
    }

    public class XmlAttributeWriter
    {
        private readonly XmlDocument _document = new XmlDocument();

        public XmlAttributeWriter(string xml)
        {
            _document.LoadXml(xml);
        }

        public void WriteAttribute(string xpath, string name, string value)
        {
            ((XmlElement)_document.SelectSingleNode(xpath)).SetAttribute(name, value);
        }

        public override string ToString()
        {
            return _document.OuterXml;
        }
    }

    public static class XmlStringEscape
    {
        public static string UnEscape(string text)
        {
            return text.Replace("&lt;", "<").Replace("&gt;", ">").Replace("&quot;", "\"").Replace("&apos;", "'").Replace("&amp;", "&");
        }
    }
}
