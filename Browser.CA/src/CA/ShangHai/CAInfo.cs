/*
 * Builds a CAInfo from an XML node, taking ID from the text of its XLH child; a null node yields
 * null, and a missing child leaves ID null.
 */
using System.Xml;

namespace Browser.CA.ShangHai
{
    public class CAInfo
    {
        public string ID;

        public static CAInfo Deserialize(XmlNode node)
        {
            CAInfo info = null;
            if (node != null && node.InnerXml != null)
            {
                info = new CAInfo();
                info.ID = DereializeElement(node, "XLH");
            }
            return info;
        }

        public static string DereializeElement(XmlNode xmlnode, string elementstring)
        {
            // SelectSingleNode reads elementstring as an XPath relative to xmlnode.
            XmlNode node = xmlnode.SelectSingleNode(elementstring);
            if (node == null)
            {
                return null;
            }
            return node.InnerText;
        }
    }
}
