using System;
using System.Collections.Generic;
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
    ///     &lt;commonSA:Node id="..." name="..."&gt;
    ///       &lt;commonSA:Parameters&gt; &lt;commonSA:Parameter name="..." description="..." /&gt; &lt;/commonSA:Parameters&gt;
    ///     &lt;/commonSA:Node&gt;
    ///     &lt;commonSA:Menu id="..." name="..."&gt;
    ///       &lt;commonSA:Menu id="..." name="..."&gt; ... &lt;/commonSA:Menu&gt;
    ///       &lt;commonSA:ParameterRef name="native name" /&gt;
    ///     &lt;/commonSA:Menu&gt;
    ///   &lt;/commonSA:Object&gt;
    ///   &lt;commonSA:Object type="FUNCTIONGROUP"&gt; ... &lt;/commonSA:Object&gt;
    /// &lt;/XMLFrag&gt;
    /// </code>
    /// The root menu stands for the function (the id of its Node) and has no caption: the object type
    /// gives it the caption of the node asked for. It holds a menu for each Menu of the function (the
    /// object type has already wrapped several of them in a menu of the function group), and each
    /// ParameterRef becomes an entry linked to that parameter. Captions are the texts of the menu names
    /// and of the parameters' descriptions (the parameter name when the fragment has no such parameter)
    /// in the resources, or the keys themselves when there are no resources or no text.
    /// </summary>
    public class MenuBuilder
    {
        private const string CommonSANamespace = "commonSA.dravevio.com";

        /// <summary>
        /// Builds the menu tree.
        /// </summary>
        /// <param name="menuDocument">Menu fragment (see the class description)</param>
        /// <param name="resources">Texts (the AD's ad.resources), may be null</param>
        /// <returns>The root menu, with an empty caption; without menus when the fragment has no function</returns>
        public IParameterMenu GetMenu(XmlDocument menuDocument, ResourceManager resources)
        {
            XmlElement fragment = menuDocument.DocumentElement;
            XmlElement function = null;
            if (fragment != null)
            {
                foreach (XmlNode node in fragment.ChildNodes)
                {
                    XmlElement obj = node as XmlElement;
                    if (IsCommonSA(obj, "Object") && string.Compare(obj.GetAttribute("type"), "FUNCTION", StringComparison.InvariantCultureIgnoreCase) == 0)
                    {
                        function = obj;
                        break;
                    }
                }
            }
            if (function == null)
                return new ParameterMenu("");

            XmlElement functionNode = FirstChild(function, "Node");
            ParameterMenu root = new ParameterMenu(functionNode != null ? functionNode.GetAttribute("id") : "");

            // description (text key) of each parameter of the fragment
            Dictionary<string, string> descriptions = new Dictionary<string, string>();
            foreach (XmlElement parameter in fragment.GetElementsByTagName("Parameter", CommonSANamespace))
            {
                if (!descriptions.ContainsKey(parameter.GetAttribute("name")) && parameter.HasAttribute("description"))
                    descriptions.Add(parameter.GetAttribute("name"), parameter.GetAttribute("description"));
            }

            AddMenus(root, function, resources, descriptions);
            return root;
        }

        private static void AddMenus(ParameterMenu parent, XmlElement element, ResourceManager resources, Dictionary<string, string> descriptions)
        {
            foreach (XmlNode node in element.ChildNodes)
            {
                XmlElement child = node as XmlElement;
                if (IsCommonSA(child, "Menu"))
                {
                    ParameterMenu menu = new ParameterMenu(child.GetAttribute("id"));
                    menu.Caption = GetText(resources, child.GetAttribute("name"));
                    menu.Parent = parent;
                    AddMenus(menu, child, resources, descriptions);
                    parent.addMenu(menu);
                }
                else if (IsCommonSA(child, "ParameterRef"))
                {
                    string parameterName = child.GetAttribute("name");
                    string description;
                    if (!descriptions.TryGetValue(parameterName, out description))
                        description = parameterName;
                    ParameterMenu entry = new ParameterMenu(parameterName);
                    entry.Caption = GetText(resources, description);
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
