using System.Resources;
using System.Xml;
using DRAVEVIO.PCM.PCMInterfaces.Data.ParameterDataServer;

namespace DRAVEVIO.PCM.ObjectTypes.FI.PST
{
    /// <summary>
    /// Builds the parameter menu tree of a function from the menu fragment the object type puts
    /// together from the application design:
    /// <code>
    /// &lt;XMLFrag xmlns:commonSA="commonSA.dravevio.com"&gt;
    ///   &lt;commonSA:Object type="Function"&gt;
    ///     &lt;commonSA:Name&gt;...&lt;/commonSA:Name&gt;
    ///     &lt;commonSA:Node id="..." name="..."&gt;...&lt;/commonSA:Node&gt;
    ///     &lt;commonSA:Menu id="..." name="..."&gt;
    ///       &lt;commonSA:Menu id="..." name="..."&gt; ... &lt;/commonSA:Menu&gt;
    ///       &lt;commonSA:ParameterRef name="native name" /&gt;
    ///     &lt;/commonSA:Menu&gt;
    ///   &lt;/commonSA:Object&gt;
    ///   &lt;commonSA:Object type="FUNCTIONGROUP"&gt;
    ///     &lt;commonSA:Name&gt;...&lt;/commonSA:Name&gt;
    ///     &lt;commonSA:Node id="..." name="..." /&gt;
    ///   &lt;/commonSA:Object&gt;
    /// &lt;/XMLFrag&gt;
    /// </code>
    /// The root menu is the function group (its Node id and name); it holds a menu for each Menu of
    /// the function, and each ParameterRef becomes an entry linked to that parameter. Captions are
    /// the texts of the menu names (the parameter names for entries) in the resources, or the names
    /// themselves when there are no resources or no text.
    /// </summary>
    public class MenuBuilder
    {
        private const string CommonSANamespace = "commonSA.dravevio.com";

        /// <summary>
        /// Builds the menu tree.
        /// </summary>
        /// <param name="menuDocument">Menu fragment (see the class description)</param>
        /// <param name="resources">Texts (the AD's ad.resources), may be null</param>
        /// <returns>The root menu; its caption is empty when the fragment has no function group</returns>
        public IParameterMenu GetMenu(XmlDocument menuDocument, ResourceManager resources)
        {
            ParameterMenu root = new ParameterMenu("");
            XmlElement fragment = menuDocument.DocumentElement;
            if (fragment == null)
                return root;

            XmlElement function = null;
            foreach (XmlNode node in fragment.ChildNodes)
            {
                XmlElement obj = node as XmlElement;
                if (!IsCommonSA(obj, "Object"))
                    continue;
                string type = obj.GetAttribute("type").ToUpperInvariant();
                if (type == "FUNCTION" && function == null)
                {
                    function = obj;
                }
                else if (type == "FUNCTIONGROUP" && root.Name == "")
                {
                    XmlElement groupNode = FirstChild(obj, "Node");
                    if (groupNode != null)
                    {
                        root = new ParameterMenu(groupNode.GetAttribute("id"));
                        root.Caption = GetText(resources, groupNode.GetAttribute("name"));
                    }
                }
            }

            if (function != null)
                AddMenus(root, function, resources);
            return root;
        }

        private static void AddMenus(ParameterMenu parent, XmlElement element, ResourceManager resources)
        {
            foreach (XmlNode node in element.ChildNodes)
            {
                XmlElement child = node as XmlElement;
                if (IsCommonSA(child, "Menu"))
                {
                    ParameterMenu menu = new ParameterMenu(child.GetAttribute("id"));
                    menu.Caption = GetText(resources, child.GetAttribute("name"));
                    menu.Parent = parent;
                    AddMenus(menu, child, resources);
                    parent.addMenu(menu);
                }
                else if (IsCommonSA(child, "ParameterRef"))
                {
                    string parameterName = child.GetAttribute("name");
                    ParameterMenu entry = new ParameterMenu(parameterName);
                    entry.Caption = GetText(resources, parameterName);
                    entry.LinkedParameter = parameterName;
                    entry.Parent = parent;
                    parent.addMenu(entry);
                }
            }
        }

        private static bool IsCommonSA(XmlElement element, string localName)
        {
            return element != null && element.LocalName == localName
                && (element.NamespaceURI == CommonSANamespace || element.Prefix == "commonSA");
        }

        private static XmlElement FirstChild(XmlElement element, string localName)
        {
            foreach (XmlNode node in element.ChildNodes)
            {
                XmlElement child = node as XmlElement;
                if (IsCommonSA(child, localName))
                    return child;
            }
            return null;
        }

        private static string GetText(ResourceManager resources, string key)
        {
            if (resources == null || string.IsNullOrEmpty(key))
                return key;
            try
            {
                string text = resources.GetString(key);
                return string.IsNullOrEmpty(text) ? key : text;
            }
            catch (MissingManifestResourceException)
            {
                return key;
            }
        }
    }
}
