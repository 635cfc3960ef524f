/*
 * Reads values from XML. One method converts a child node's text to the requested type, and
 * returns default(T) when the parent, the node or its text is missing. The other maps each element
 * child's name to its text.
 */
using System.Collections.Generic;
using System.Xml;

public static class XmlUtils
{
    public static T SafeSelectSingleNode<T>(XmlNode parentNode, string nodeName)
    {
        XmlNode node = parentNode == null ? null : parentNode.SelectSingleNode(nodeName);

        if (node == null || string.IsNullOrEmpty(node.InnerText))
        {
            return default(T);
        }

        return ConvertUtils.StringTo<T>(node.InnerText);
    }

    public static Dictionary<string, string> GenerateNameAndValueDictionary(XmlNode node)
    {
        var data = new Dictionary<string, string>();

        foreach (XmlNode child in node.ChildNodes)
        {
            if (child.NodeType == XmlNodeType.Element)
            {
                // A later element with the same name overwrites the text stored for an earlier
                // one.
                data[child.Name] = child.InnerText;
            }
        }

        return data;
    }
}
