using System.Xml;
using Common.Wrappers;

namespace Common.Helpers
{
    /// <summary>
    /// Looks values up in an XML document by a path of element names, starting below the document
    /// element: a string segment names a child element, an Int segment picks the child element at
    /// that position (from 0). The value found is the element's <c>value</c> attribute where it
    /// has one, otherwise its own text, trimmed.
    /// </summary>
    public class XMLTree
    {
        private XmlDocument document;

        public XMLTree(XmlDocument doc)
        {
            document = doc;
        }

        /// <returns>The value at the path, or null where the path leads nowhere.</returns>
        public string GetString(params object[] path)
        {
            XmlElement node = document.DocumentElement;
            foreach (object segment in path)
            {
                if (node == null)
                    return null;
                node = Child(node, segment);
            }
            if (node == null)
                return null;
            if (node.HasAttribute("value"))
                return node.GetAttribute("value");
            string text = "";
            foreach (XmlNode child in node.ChildNodes)
            {
                if (child.NodeType == XmlNodeType.Text || child.NodeType == XmlNodeType.CDATA)
                    text += child.Value;
            }
            return text.Trim();
        }

        private static XmlElement Child(XmlElement parent, object segment)
        {
            Int position = segment as Int;
            int index = 0;
            foreach (XmlNode child in parent.ChildNodes)
            {
                XmlElement element = child as XmlElement;
                if (element == null)
                    continue;
                if (position != null ? index++ == position.Value : element.Name == segment.ToString())
                    return element;
            }
            return null;
        }
    }
}
