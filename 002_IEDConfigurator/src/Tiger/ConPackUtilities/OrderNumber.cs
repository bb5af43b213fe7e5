using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using DRAVEVIO.PCM.PCMInterfaces;
using DRAVEVIO.PCM.Data.EnumTypes;

namespace DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities
{
    /// <summary>
    /// The order-code data of the connectivity package and one order code read against it.
    /// The data lives in "Application Designs/ProductTypeCodes.xml":
    /// <code>
    /// &lt;ProductTypeCodes&gt;
    ///   &lt;OrderCodeVersion letter="C" conPackVersion="3.0" iedVersion="3.0" /&gt;
    ///   &lt;ProductType code="HBF" name="REF615"&gt;
    ///     &lt;OptionSet match="HBF??????????????C" layoutFile="ACTLayout.xml" /&gt;
    ///   &lt;/ProductType&gt;
    /// &lt;/ProductTypeCodes&gt;
    /// </code>
    /// The version letter is character 17 (0-based) of the order code; an option set applies to the
    /// order codes its pattern matches ('?' any character, trailing '*' any rest).
    /// </summary>
    public class OrderNumber
    {
        /// <summary>File name of the order-code data under the application designs folder.</summary>
        public const string PRODUCT_TYPE_CODES_FILE = "ProductTypeCodes.xml";

        private string productTypeCode = "";
        private string productTypeName = "";
        private XmlDocument productTypeCodesDoc = null;
        private Dictionary<string, OrderCodeVersionInfo> versions = null;
        private List<OptionSetConfiguration> optionSets = null;
        private string orderCode = "";

        /// <summary>
        /// Takes the product type of the IED the node belongs to: its ProductTypeCode property
        /// (else the first three characters of its order code) and its object type name.
        /// </summary>
        /// <param name="nso">IED node or a node under it</param>
        public void Init_ProductTypes(IPCMNavigatorStructureObject nso)
        {
            IPCMNavigatorStructureObject iedNso = ConPackUtilities.GetParentNso(nso, DataStructureObjectType.IED);
            if (iedNso == null)
                iedNso = nso;

            productTypeCode = "";
            if (iedNso.Dso.HasProperty("ProductTypeCode") && iedNso.Dso.GetPropertyValue("ProductTypeCode") != null)
                productTypeCode = iedNso.Dso.GetPropertyValue("ProductTypeCode").ToString();
            if (productTypeCode == "" && iedNso.Dso.HasProperty("OrderCode") && iedNso.Dso.GetPropertyValue("OrderCode") != null)
            {
                string code = iedNso.Dso.GetPropertyValue("OrderCode").ToString();
                if (code.Length >= 3)
                    productTypeCode = code.Substring(0, 3);
            }
            productTypeName = iedNso.PCMObjectType != null ? iedNso.PCMObjectType.Name : "";
        }

        /// <summary>
        /// Loads the order-code data of the connectivity package the node's IED belongs to.
        /// </summary>
        /// <param name="nso">IED node or a node under it</param>
        public void Xml_LoadProductTypeCodesDoc(IPCMNavigatorStructureObject nso)
        {
            Xml_LoadProductTypeCodesDoc(Path.Combine(ConPackUtilities.GetDescriptionFileDirectory(nso), PRODUCT_TYPE_CODES_FILE));
        }

        /// <summary>
        /// Loads the order-code data from a file.
        /// </summary>
        /// <param name="file">Path of the order-code data file</param>
        internal void Xml_LoadProductTypeCodesDoc(string file)
        {
            XmlDocument doc = new XmlDocument();
            doc.XmlResolver = null;
            doc.Load(file);
            productTypeCodesDoc = doc;
            versions = null;
            optionSets = null;
        }

        /// <summary>
        /// Reads the order code version letters of the loaded order-code data.
        /// </summary>
        public void Xml_ReadOrderCode_Versions()
        {
            if (productTypeCodesDoc == null)
                throw new InvalidOperationException("The order-code data is not loaded.");

            versions = new Dictionary<string, OrderCodeVersionInfo>(StringComparer.InvariantCultureIgnoreCase);
            foreach (XmlNode node in productTypeCodesDoc.DocumentElement.ChildNodes)
            {
                XmlElement version = node as XmlElement;
                if (version == null || version.LocalName != "OrderCodeVersion")
                    continue;
                string letter = version.GetAttribute("letter");
                if (letter != "" && !versions.ContainsKey(letter))
                    versions.Add(letter, new OrderCodeVersionInfo(version.GetAttribute("conPackVersion"), version.GetAttribute("iedVersion")));
            }
        }

        /// <summary>
        /// Reads the option sets of the IED's product type from the loaded order-code data.
        /// </summary>
        /// <param name="nso">IED node or a node under it</param>
        public void InitOptions(IPCMNavigatorStructureObject nso)
        {
            if (productTypeCodesDoc == null)
                throw new InvalidOperationException("The order-code data is not loaded.");
            if (productTypeCode == "" && productTypeName == "")
                Init_ProductTypes(nso);

            optionSets = new List<OptionSetConfiguration>();
            foreach (XmlNode node in productTypeCodesDoc.DocumentElement.ChildNodes)
            {
                XmlElement productType = node as XmlElement;
                if (productType == null || productType.LocalName != "ProductType")
                    continue;
                bool isThisProduct =
                    (productTypeCode != "" && string.Compare(productType.GetAttribute("code"), productTypeCode, StringComparison.InvariantCultureIgnoreCase) == 0)
                    || (productTypeName != "" && string.Compare(productType.GetAttribute("name"), productTypeName, StringComparison.InvariantCultureIgnoreCase) == 0);
                if (!isThisProduct)
                    continue;
                foreach (XmlNode child in productType.ChildNodes)
                {
                    XmlElement optionSet = child as XmlElement;
                    if (optionSet != null && optionSet.LocalName == "OptionSet")
                        optionSets.Add(new OptionSetConfiguration(optionSet.GetAttribute("match"), optionSet.GetAttribute("layoutFile")));
                }
            }
        }

        /// <summary>
        /// Sets the order code to work on.
        /// </summary>
        /// <param name="orderCode">Order code</param>
        public void Set(string orderCode)
        {
            this.orderCode = orderCode == null ? "" : orderCode.Trim();
        }

        /// <summary>
        /// Gets the order code set last.
        /// </summary>
        /// <returns>Order code</returns>
        public string Get()
        {
            return orderCode;
        }

        /// <summary>
        /// Finds the option set an order code belongs to.
        /// </summary>
        /// <param name="nso">IED node or a node under it (its option sets are read when not read yet)</param>
        /// <param name="orderCode">Order code</param>
        /// <returns>The first option set matching the order code, null when none does</returns>
        public OptionSetConfiguration GetConfiguration_of_OrderCode(IPCMNavigatorStructureObject nso, string orderCode)
        {
            if (optionSets == null)
                InitOptions(nso);
            foreach (OptionSetConfiguration optionSet in optionSets)
            {
                if (optionSet.Matches(orderCode))
                    return optionSet;
            }
            return null;
        }

        /// <summary>
        /// Gets what an order code version letter stands for.
        /// </summary>
        /// <param name="letter">Version letter</param>
        /// <returns>The version info, null when the letter is unknown</returns>
        internal OrderCodeVersionInfo GetVersionInfo(string letter)
        {
            if (versions == null)
                Xml_ReadOrderCode_Versions();
            OrderCodeVersionInfo info;
            if (letter != null && versions.TryGetValue(letter, out info))
                return info;
            return null;
        }
    }
}
