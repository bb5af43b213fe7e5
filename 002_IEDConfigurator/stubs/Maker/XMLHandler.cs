// Stands in for DRAVEVIO.FI.ObjectTypeCommon.XMLHandler, the maker's common XML helper of the
// FI object types: XPath selection on application design fragments with the commonSA prefix bound.

using System.Xml;

namespace DRAVEVIO.FI.ObjectTypeCommon
{
    /// <summary>
    /// XML helpers shared by the FI object types.
    /// </summary>
    public static class XMLHandler
    {
        /// <summary>Namespace URI of the commonSA prefix used in application design files.</summary>
        public const string CommonSANamespace = "commonSA.dravevio.com";

        /// <summary>
        /// Selects the nodes of a document matching an XPath expression; the expression may use the
        /// prefix "commonSA" (bound to commonSA.dravevio.com) and any prefix the document element declares.
        /// </summary>
        /// <param name="document">Document to search</param>
        /// <param name="xpath">XPath expression</param>
        /// <returns>The matching nodes (empty list when none match)</returns>
        public static XmlNodeList GetXPathNodes(XmlDocument document, string xpath)
        {
            XmlNamespaceManager nsManager = new XmlNamespaceManager(document.NameTable);
            nsManager.AddNamespace("commonSA", CommonSANamespace);

            XmlElement root = document.DocumentElement;
            if (root != null)
            {
                foreach (XmlAttribute attribute in root.Attributes)
                {
                    if (attribute.Prefix == "xmlns" && attribute.LocalName != "commonSA")
                        nsManager.AddNamespace(attribute.LocalName, attribute.Value);
                }
            }

            return document.SelectNodes(xpath, nsManager);
        }
    }
}
