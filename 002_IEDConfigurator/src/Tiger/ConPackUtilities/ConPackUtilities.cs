using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Xml;
using DRAVEVIO.PCM.Data;
using DRAVEVIO.PCM.Data.EnumTypes;
using DRAVEVIO.PCM.PCMInterfaces;
using DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces;
using DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.InstanceData;
using DRAVEVIO.PCM.Utility.Exceptions;
using DRAVEVIO.PCM.Utility.Logging;

namespace DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities
{
    /// <summary>
    /// Helpers of the REF615 connectivity package: where an IED's application design and device
    /// files are, what its order code says, its language and standard, structure walking, and the
    /// work on the IED's configuration data.
    /// IED properties used: ADFilePath, DeviceFilePath (set by SetADFilePath/SetDeviceFilePath),
    /// OrderCode (version letter = character 17), Language (e.g. "EN" or "de-DE"), Standard
    /// ("IEC", "ANSI", "IEC61850"), CRWOngoing.
    /// </summary>
    public class ConPackUtilities
    {
        #region Constants

        /// <summary>IED property holding the application design file of the IED.</summary>
        public const string AD_FILE_PROPERTY = "ADFilePath";
        /// <summary>IED property holding the device (type data) file of the IED.</summary>
        public const string DEVICE_FILE_PROPERTY = "DeviceFilePath";
        /// <summary>Complete application design of a connectivity package version (all its functions).</summary>
        public const string COMPLETE_AD_FILE_NAME = "pc00_complete.xml";
        /// <summary>Default device (type data) file name in an application design folder.</summary>
        public const string DEVICE_FILE_NAME = "device.xml";
        /// <summary>IED property marking a configuration read/write (CRW) in progress.</summary>
        public const string CRW_ONGOING_PROPERTY = "CRWOngoing";
        /// <summary>File of the LHMI display configuration on the IED.</summary>
        public const string LHMI_DISPLAY_FILE = "LHMI/display.xml";
        /// <summary>Index of the version letter in the order code.</summary>
        public const int ORDER_CODE_VERSION_INDEX = 17;

        private const string DEFAULT_LANGUAGE = "EN";
        private const string DEFAULT_STANDARD = "IEC";

        #endregion

        #region Private members

        // Internal language names (folders under Language Support) and their culture names.
        private static readonly string[,] languageMap = new string[,]
        {
            { "EN", "en-US" }, { "DE", "de-DE" }, { "ES", "es-ES" }, { "FR", "fr-FR" }, { "IT", "it-IT" },
            { "PL", "pl-PL" }, { "PT", "pt-PT" }, { "RU", "ru-RU" }, { "SV", "sv-SE" }, { "ZH", "zh-CN" },
            { "CS", "cs-CZ" }, { "FI", "fi-FI" }, { "NL", "nl-NL" }, { "TR", "tr-TR" }, { "JA", "ja-JP" },
            { "HU", "hu-HU" }, { "RO", "ro-RO" }, { "BG", "bg-BG" }, { "SK", "sk-SK" }, { "DA", "da-DK" },
            { "NO", "nb-NO" }, { "KO", "ko-KR" }
        };

        // Order-code data per file, reloaded when the file changes.
        private static Dictionary<string, KeyValuePair<DateTime, OrderNumber>> orderCodeData = new Dictionary<string, KeyValuePair<DateTime, OrderNumber>>();
        // Function GUIDs of an AD file: GUID -> (function Name, Node name), reloaded when the file changes.
        private static Dictionary<string, KeyValuePair<DateTime, Dictionary<Guid, List<string[]>>>> functionGuids = new Dictionary<string, KeyValuePair<DateTime, Dictionary<Guid, List<string[]>>>>();

        private static OrderNumber orderNumber = null;

        #endregion

        #region Static properties

        /// <summary>
        /// The order number the ACT layout verbs work on (created and initialized by them).
        /// </summary>
        public static OrderNumber OrderNumber
        {
            get { return orderNumber; }
            set { orderNumber = value; }
        }

        #endregion

        #region Files of the IED

        /// <summary>
        /// Gets the application design (AD) file of the IED the node belongs to: the IED's ADFilePath
        /// property, else the AD file of the connectivity package version its order code gives
        /// (ad.xml in the version's folder, the version's complete AD pc00_complete.xml when there is none).
        /// </summary>
        /// <param name="nso">IED node or a node under it</param>
        /// <returns>Path of the AD file</returns>
        /// <exception cref="InvalidOperationException">The node has no IED, or neither the property nor the order code gives a file.</exception>
        public static string GetADFilePath(IPCMNavigatorStructureObject nso)
        {
            IPCMNavigatorStructureObject iedNso = GetIedNso(nso);
            string path = GetStringProperty(iedNso, AD_FILE_PROPERTY);
            if (path != "")
                return path;

            OrderCodeVersionInfo info = GetOrderCodeVersionInfo(iedNso);
            if (info == null)
                throw new InvalidOperationException("The application design of " + iedNso.Caption + " is not known: no AD file is set and the order code gives no connectivity package version.");
            string versionDir = Path.Combine(GetDescriptionFileDirectory(iedNso), info.ConPack_Version);
            path = Path.Combine(versionDir, TigerObject.AD_FILE_PATH);
            if (!File.Exists(path))
                path = Path.Combine(versionDir, COMPLETE_AD_FILE_NAME);
            return path;
        }

        /// <summary>
        /// Records the application design (AD) file of the IED the node belongs to.
        /// </summary>
        /// <param name="nso">IED node or a node under it</param>
        /// <param name="path">Path of the AD file</param>
        public static void SetADFilePath(IPCMNavigatorStructureObject nso, string path)
        {
            SetProperty(GetIedNso(nso), AD_FILE_PROPERTY, typeof(string), path);
        }

        /// <summary>
        /// Gets the device (type data) file of the IED the node belongs to: the IED's DeviceFilePath
        /// property, else the device file of the connectivity package version its order code gives.
        /// </summary>
        /// <param name="nso">IED node or a node under it</param>
        /// <returns>Path of the device file; empty when none is known</returns>
        public static string GetDeviceFilePath(IPCMNavigatorStructureObject nso)
        {
            IPCMNavigatorStructureObject iedNso = GetIedNso(nso);
            string path = GetStringProperty(iedNso, DEVICE_FILE_PROPERTY);
            if (path != "")
                return path;

            OrderCodeVersionInfo info = GetOrderCodeVersionInfo(iedNso);
            if (info == null)
                return "";
            return Path.Combine(Path.Combine(GetDescriptionFileDirectory(iedNso), info.ConPack_Version), DEVICE_FILE_NAME);
        }

        /// <summary>
        /// Records the device (type data) file of the IED the node belongs to.
        /// </summary>
        /// <param name="nso">IED node or a node under it</param>
        /// <param name="path">Path of the device file</param>
        public static void SetDeviceFilePath(IPCMNavigatorStructureObject nso, string path)
        {
            SetProperty(GetIedNso(nso), DEVICE_FILE_PROPERTY, typeof(string), path);
        }

        /// <summary>
        /// Gets the application designs folder of the connectivity package of the node's IED:
        /// "Application Designs" in the root of the package (two levels above the folder of the
        /// object type's assembly).
        /// </summary>
        /// <param name="nso">Any node</param>
        /// <returns>Path of the application designs folder</returns>
        public static string GetDescriptionFileDirectory(IPCMNavigatorStructureObject nso)
        {
            string assemblyLocation = "";
            try
            {
                IPCMNavigatorStructureObject iedNso = GetParentNso(nso, DataStructureObjectType.IED);
                if (iedNso != null)
                {
                    object objectType = nso.Kernel.GetObjectTypeDescriptorInstance(iedNso.PCMObjectType.Name);
                    if (objectType != null)
                        assemblyLocation = objectType.GetType().Assembly.Location;
                }
            }
            catch
            {
                // the plug-in's own assembly is used below
            }
            if (string.IsNullOrEmpty(assemblyLocation))
                assemblyLocation = typeof(ConPackUtilities).Assembly.Location;

            string conPackRoot = Directory.GetParent(assemblyLocation).Parent.Parent.FullName;
            return Path.Combine(conPackRoot, TigerObject.APPLICATION_DESIGNS_PATH);
        }

        #endregion

        #region Order code

        /// <summary>
        /// Gets the version part of the IED's order code: its last two characters (16 and 17),
        /// e.g. "XA", "XB", "XC".
        /// </summary>
        /// <param name="nso">IED node or a node under it</param>
        /// <returns>Version part of the order code</returns>
        /// <exception cref="InvalidOperationException">The IED has no order code of full length.</exception>
        public static string GetOrderCodeVersion(IPCMNavigatorStructureObject nso)
        {
            string orderCode = GetStringProperty(GetIedNso(nso), "OrderCode");
            if (orderCode.Length <= ORDER_CODE_VERSION_INDEX)
                throw new InvalidOperationException("The order code \"" + orderCode + "\" has no version letter.");
            return orderCode.Substring(ORDER_CODE_VERSION_INDEX - 1, 2);
        }

        /// <summary>
        /// Gets what the version letter of the IED's order code (character 17) stands for.
        /// </summary>
        /// <param name="nso">IED node or a node under it</param>
        /// <returns>The version info; null when the IED has no order code or the letter is unknown</returns>
        public static OrderCodeVersionInfo GetOrderCodeVersionInfo(IPCMNavigatorStructureObject nso)
        {
            IPCMNavigatorStructureObject iedNso = GetParentNso(nso, DataStructureObjectType.IED);
            if (iedNso == null)
                return null;
            string orderCode = GetStringProperty(iedNso, "OrderCode");
            if (orderCode.Length <= ORDER_CODE_VERSION_INDEX)
                return null;
            return GetOrderCodeVersionInfo(iedNso, orderCode.Substring(ORDER_CODE_VERSION_INDEX, 1));
        }

        /// <summary>
        /// Gets what an order code version letter stands for in the order-code data of the node's
        /// connectivity package (Application Designs/ProductTypeCodes.xml).
        /// </summary>
        /// <param name="nso">Any node of the IED</param>
        /// <param name="letter">Version letter</param>
        /// <returns>The version info; null when the letter or the order-code data is not there</returns>
        public static OrderCodeVersionInfo GetOrderCodeVersionInfo(IPCMNavigatorStructureObject nso, string letter)
        {
            string file = Path.Combine(GetDescriptionFileDirectory(nso), OrderNumber.PRODUCT_TYPE_CODES_FILE);
            if (!File.Exists(file))
                return null;

            OrderNumber data;
            DateTime stamp = File.GetLastWriteTimeUtc(file);
            lock (orderCodeData)
            {
                KeyValuePair<DateTime, OrderNumber> cached;
                if (orderCodeData.TryGetValue(file, out cached) && cached.Key == stamp)
                {
                    data = cached.Value;
                }
                else
                {
                    data = new OrderNumber();
                    try
                    {
                        data.Xml_LoadProductTypeCodesDoc(file);
                        data.Xml_ReadOrderCode_Versions();
                    }
                    catch (Exception e)
                    {
                        new PCMToolMessage("Invalid order-code data " + file + ": " + e.Message, Category.Warning);
                        return null;
                    }
                    orderCodeData[file] = new KeyValuePair<DateTime, OrderNumber>(stamp, data);
                }
            }
            return data.GetVersionInfo(letter);
        }

        #endregion

        #region Language and standard

        /// <summary>
        /// Gets the language of the IED: its Language property as internal language name
        /// (the folder name under Language Support, e.g. "EN"), "EN" when not set.
        /// </summary>
        /// <param name="nso">IED node or a node under it</param>
        /// <returns>Internal language name</returns>
        public static string GetLanguage(IPCMNavigatorStructureObject nso)
        {
            IPCMNavigatorStructureObject iedNso = GetParentNso(nso, DataStructureObjectType.IED);
            string language = GetStringProperty(iedNso != null ? iedNso : nso, "Language").Trim();
            if (language == "")
                return DEFAULT_LANGUAGE;
            if (language.Contains("-"))
            {
                try
                {
                    return Map_to_InternalLanguageName(CultureInfo.GetCultureInfo(language));
                }
                catch (ArgumentException)
                {
                    language = language.Substring(0, language.IndexOf('-'));
                }
            }
            return language.ToUpperInvariant();
        }

        /// <summary>
        /// Gets the standard (terminology) of the IED: its Standard property as folder name
        /// ("IEC", "ANSI", "IEC61850"), "IEC" when not set.
        /// </summary>
        /// <param name="nso">IED node or a node under it</param>
        /// <returns>Standard folder name</returns>
        public static string GetStandard(IPCMNavigatorStructureObject nso)
        {
            IPCMNavigatorStructureObject iedNso = GetParentNso(nso, DataStructureObjectType.IED);
            string standard = GetStringProperty(iedNso != null ? iedNso : nso, "Standard").Trim();
            if (standard == "")
                return DEFAULT_STANDARD;
            return standard.Replace("_", "").Replace(" ", "").ToUpperInvariant();
        }

        /// <summary>
        /// Maps a language folder name under Language Support (internal name like "en" or a culture
        /// name like "en-us") to a culture info name.
        /// </summary>
        /// <param name="name">Folder name</param>
        /// <returns>Culture info name; the invariant culture's name when the folder names no culture</returns>
        public static string Map_to_CultureInfoName(string name)
        {
            if (string.IsNullOrEmpty(name))
                return CultureInfo.InvariantCulture.Name;
            for (int i = 0; i < languageMap.GetLength(0); i++)
            {
                if (string.Compare(languageMap[i, 0], name, StringComparison.InvariantCultureIgnoreCase) == 0)
                    return languageMap[i, 1];
            }
            try
            {
                return CultureInfo.GetCultureInfo(name).Name;
            }
            catch (ArgumentException)
            {
                return CultureInfo.InvariantCulture.Name;
            }
        }

        /// <summary>
        /// Maps a culture to the internal language name (the folder name under Language Support).
        /// </summary>
        /// <param name="culture">Culture</param>
        /// <returns>Internal language name, e.g. "EN" for en-US; "EN" for the invariant culture</returns>
        public static string Map_to_InternalLanguageName(CultureInfo culture)
        {
            if (culture == null || string.IsNullOrEmpty(culture.Name))
                return DEFAULT_LANGUAGE;
            string isoName = culture.TwoLetterISOLanguageName;
            for (int i = 0; i < languageMap.GetLength(0); i++)
            {
                string mapped = languageMap[i, 1];
                if (string.Compare(mapped.Substring(0, mapped.IndexOf('-')), isoName, StringComparison.InvariantCultureIgnoreCase) == 0)
                    return languageMap[i, 0];
            }
            return isoName.ToUpperInvariant();
        }

        #endregion

        #region Application design contents

        /// <summary>
        /// Gets the function name of a function GUID from the IED's application design: the FUNCTION
        /// object whose "guid" attribute is the GUID (of several, the one whose Name ends with
        /// "_" + revision). The result is the object's Node name without blanks, brackets, commas
        /// and slashes, followed by "+" and the category part of its Name when asked for
        /// (Name "&lt;group&gt;_&lt;Category&gt;[_n]").
        /// </summary>
        /// <param name="functionGuid">Function GUID</param>
        /// <param name="iedNso">IED node or a node under it</param>
        /// <param name="withCategory">true to append "+" and the category</param>
        /// <param name="revision">Function revision, may be empty</param>
        /// <returns>Function name</returns>
        /// <exception cref="ArgumentException">The application design has no function with the GUID.</exception>
        public static string GetTypeNameWithGuid(Guid functionGuid, IPCMNavigatorStructureObject iedNso, bool withCategory, string revision)
        {
            string adFile = GetADFilePath(iedNso);
            Dictionary<Guid, List<string[]>> functions = ReadFunctionGuids(adFile);

            List<string[]> candidates;
            if (!functions.TryGetValue(functionGuid, out candidates) || candidates.Count == 0)
                throw new ArgumentException("The application design " + adFile + " has no function " + functionGuid + ".");

            string[] function = candidates[0];
            if (!string.IsNullOrEmpty(revision))
            {
                foreach (string[] candidate in candidates)
                {
                    if (candidate[0].EndsWith("_" + revision, StringComparison.InvariantCultureIgnoreCase))
                    {
                        function = candidate;
                        break;
                    }
                }
            }

            string typeName = function[1].Replace(" ", "").Replace("(", "").Replace(")", "").Replace(",", "").Replace("/", "");
            if (withCategory)
                typeName = typeName + "+" + GetCategory(function[0]);
            return typeName;
        }

        /// <summary>
        /// Gets the category part of a function Name "&lt;group&gt;_&lt;Category&gt;[_n]".
        /// </summary>
        private static string GetCategory(string functionName)
        {
            string category = functionName.Substring(functionName.LastIndexOf("_") + 1);
            int number;
            if (int.TryParse(category, out number) && functionName.LastIndexOf("_") > 0)
            {
                string rest = functionName.Substring(0, functionName.LastIndexOf("_"));
                category = rest.Substring(rest.LastIndexOf("_") + 1);
            }
            return category;
        }

        /// <summary>
        /// Reads the GUIDs of the FUNCTION objects of an AD file (up to its Services section).
        /// </summary>
        private static Dictionary<Guid, List<string[]>> ReadFunctionGuids(string adFile)
        {
            DateTime stamp = File.GetLastWriteTimeUtc(adFile);
            lock (functionGuids)
            {
                KeyValuePair<DateTime, Dictionary<Guid, List<string[]>>> cached;
                if (functionGuids.TryGetValue(adFile, out cached) && cached.Key == stamp)
                    return cached.Value;

                Dictionary<Guid, List<string[]>> result = new Dictionary<Guid, List<string[]>>();
                XmlReaderSettings settings = new XmlReaderSettings();
                settings.XmlResolver = null;
                settings.DtdProcessing = DtdProcessing.Ignore;
                using (XmlReader reader = XmlReader.Create(adFile, settings))
                {
                    while (reader.Read())
                    {
                        if (reader.NodeType != XmlNodeType.Element)
                            continue;
                        if (string.Compare(reader.LocalName, "Services", StringComparison.InvariantCultureIgnoreCase) == 0)
                            break;
                        if (reader.Prefix != "commonSA" || reader.LocalName != "Object"
                            || string.Compare(reader.GetAttribute("type"), "FUNCTION", StringComparison.InvariantCultureIgnoreCase) != 0)
                            continue;

                        string guidText = reader.GetAttribute("guid");
                        string name = null;
                        string nodeName = null;
                        using (XmlReader function = reader.ReadSubtree())
                        {
                            function.Read();
                            while (!function.EOF)
                            {
                                bool isCommonSA = function.NodeType == XmlNodeType.Element && function.Prefix == "commonSA";
                                if (isCommonSA && name == null && function.LocalName == "Name")
                                {
                                    name = function.ReadElementContentAsString();
                                    continue;
                                }
                                if (isCommonSA && nodeName == null && function.LocalName == "Node")
                                    nodeName = function.GetAttribute("name");
                                function.Read();
                            }
                        }

                        Guid guid;
                        if (string.IsNullOrEmpty(guidText) || name == null || nodeName == null || !TryParseGuid(guidText, out guid))
                            continue;
                        if (!result.ContainsKey(guid))
                            result.Add(guid, new List<string[]>());
                        result[guid].Add(new string[] { name, nodeName });
                    }
                }
                functionGuids[adFile] = new KeyValuePair<DateTime, Dictionary<Guid, List<string[]>>>(stamp, result);
                return result;
            }
        }

        private static bool TryParseGuid(string text, out Guid guid)
        {
            try
            {
                guid = new Guid(text);
                return true;
            }
            catch (FormatException)
            {
                guid = Guid.Empty;
                return false;
            }
        }

        #endregion

        #region Structure

        /// <summary>
        /// Gets the nearest node of a data structure object type at or above a node.
        /// </summary>
        /// <param name="nso">Start node</param>
        /// <param name="type">Wanted data structure object type</param>
        /// <returns>The node, null when there is none up to the root</returns>
        public static IPCMNavigatorStructureObject GetParentNso(IPCMNavigatorStructureObject nso, DataStructureObjectType type)
        {
            IPCMNavigatorStructureObject current = nso;
            while (current != null)
            {
                if (current.Dso != null && current.Dso.DataStructureObjectType == type)
                    return current;
                current = current.GetParent();
            }
            return null;
        }

        /// <summary>
        /// Gets all nodes of a data structure object type below a node (at any depth).
        /// </summary>
        /// <param name="nso">Start node</param>
        /// <param name="type">Wanted data structure object type</param>
        /// <returns>The nodes, in structure order</returns>
        public static List<IPCMNavigatorStructureObject> GetChildNsos(IPCMNavigatorStructureObject nso, DataStructureObjectType type)
        {
            List<IPCMNavigatorStructureObject> result = new List<IPCMNavigatorStructureObject>();
            CollectChildNsos(nso, type, result);
            return result;
        }

        private static void CollectChildNsos(IPCMNavigatorStructureObject nso, DataStructureObjectType type, List<IPCMNavigatorStructureObject> result)
        {
            if (nso == null)
                return;
            IPCMNavigatorStructureObject[] children = nso.GetAllNodesOnObject();
            if (children == null)
                return;
            foreach (IPCMNavigatorStructureObject child in children)
            {
                if (child.Dso != null && child.Dso.DataStructureObjectType == type)
                    result.Add(child);
                CollectChildNsos(child, type, result);
            }
        }

        /// <summary>
        /// Sets or clears the mark that a configuration read/write (CRW) of the IED is going on.
        /// </summary>
        /// <param name="nso">IED node or a node under it</param>
        /// <param name="ongoing">true to set the mark, false to clear it</param>
        public static void SetCRWOngoing(IPCMNavigatorStructureObject nso, bool ongoing)
        {
            IPCMNavigatorStructureObject iedNso = GetParentNso(nso, DataStructureObjectType.IED);
            if (iedNso == null)
                iedNso = nso;
            if (!ongoing && !iedNso.Dso.HasProperty(CRW_ONGOING_PROPERTY))
                return;
            SetProperty(iedNso, CRW_ONGOING_PROPERTY, typeof(bool), ongoing);
        }

        #endregion

        #region Files

        /// <summary>
        /// Unzips a gzip file into the temporary folder.
        /// </summary>
        /// <param name="file">The .gz file</param>
        /// <param name="unzippedFile">The unzipped file (the name without .gz); empty on failure</param>
        /// <returns>true when the file was unzipped</returns>
        public static bool GZipDecompress(string file, out string unzippedFile)
        {
            unzippedFile = "";
            string name = Path.GetFileName(file);
            if (name.EndsWith(".gz", StringComparison.InvariantCultureIgnoreCase))
                name = name.Substring(0, name.Length - 3);
            else
                name = name + ".unzipped";
            string target = Path.Combine(Path.GetTempPath(), name);

            try
            {
                using (FileStream input = File.OpenRead(file))
                using (GZipStream zip = new GZipStream(input, CompressionMode.Decompress))
                using (FileStream output = File.Create(target))
                {
                    zip.CopyTo(output);
                }
            }
            catch (Exception e)
            {
                new PCMToolMessage("Unzipping " + file + " failed: " + e.Message, Category.Warning);
                try
                {
                    if (File.Exists(target))
                        File.Delete(target);
                }
                catch (IOException)
                {
                }
                return false;
            }
            unzippedFile = target;
            return true;
        }

        /// <summary>
        /// Removes the SubNetwork elements (the Communication section's subnetworks) from an SCL file
        /// before it is imported into the IED; the file is rewritten only when it had some.
        /// </summary>
        /// <param name="nso">IED node the file is imported into</param>
        /// <param name="sclFile">SCL file</param>
        public static void RemoveSubNetworks(IPCMNavigatorStructureObject nso, string sclFile)
        {
            XmlDocument scl = new XmlDocument();
            scl.XmlResolver = null;
            scl.PreserveWhitespace = true;
            scl.Load(sclFile);

            List<XmlNode> subNetworks = new List<XmlNode>();
            foreach (XmlNode node in scl.GetElementsByTagName("*"))
            {
                if (node.LocalName == "SubNetwork")
                    subNetworks.Add(node);
            }
            if (subNetworks.Count == 0)
                return;

            foreach (XmlNode subNetwork in subNetworks)
            {
                if (subNetwork.ParentNode != null)
                    subNetwork.ParentNode.RemoveChild(subNetwork);
            }
            scl.Save(sclFile);
            new PCMToolMessage("Removed " + subNetworks.Count + " subnetwork(s) from " + sclFile + " before importing it into " + nso.Caption + ".", Category.Information);
        }

        #endregion

        #region Configuration data of the IED

        /// <summary>
        /// Puts a pre-configuration into the IED's configuration data (the configuration data server's
        /// instance data of the IED): a function for each logical node of the list (e.g. "LD0.XGGIO120",
        /// "CSWI1") and, when a pre-configuration SCL file is given, for each logical node of its logical
        /// devices; a function already there is kept. Optionally creates the hardware modules of the I/O
        /// nodes and stores the data.
        /// </summary>
        /// <param name="nso">IED node or a node under it</param>
        /// <param name="logicalNodes">Logical nodes to put in</param>
        /// <param name="iedTypeName">Object type name the IED must have (e.g. "REF615")</param>
        /// <param name="preConfigurationFile">SCL file with further logical nodes; null or empty for none</param>
        /// <param name="application">Application the functions go into; null for the IED's own</param>
        /// <param name="createHWModules">true to create the hardware modules of the I/O nodes</param>
        /// <param name="storeCDS">true to store the configuration data afterwards</param>
        /// <returns>true when the pre-configuration was put in</returns>
        public bool PopulateCDSWithPreConfiguration(IPCMNavigatorStructureObject nso, List<string> logicalNodes, string iedTypeName,
            string preConfigurationFile, IApplication application, bool createHWModules, bool storeCDS)
        {
            IPCMNavigatorStructureObject iedNso = GetParentNso(nso, DataStructureObjectType.IED);
            if (iedNso == null || string.Compare(iedNso.PCMObjectType.Name, iedTypeName, StringComparison.InvariantCultureIgnoreCase) != 0)
            {
                new PCMToolMessage("Populating the configuration data failed: " + (nso != null ? nso.Caption : "(null)") + " is no " + iedTypeName + " IED.", Category.Error);
                return false;
            }

            List<string> nodes = new List<string>(logicalNodes);
            try
            {
                if (!string.IsNullOrEmpty(preConfigurationFile))
                    nodes.AddRange(ReadLogicalNodesFromSCL(preConfigurationFile));

                IApplication target = application != null ? application : GetIEDData(iedNso);
                List<string> present = new List<string>();
                foreach (IFunction function in target.Functions)
                    present.Add(function.Name);
                foreach (string node in nodes)
                {
                    if (present.Contains(node))
                        continue;
                    target.AddFunction(node);
                    present.Add(node);
                }

                if (createHWModules)
                    CreateHWModules(iedNso, nodes, iedTypeName);
                if (storeCDS)
                    StoreCDS(iedNso);
            }
            catch (Exception e)
            {
                new PCMToolMessage("Populating the configuration data of " + iedNso.Caption + " failed: " + e.Message, Category.Error);
                return false;
            }
            new PCMToolMessage("Configuration data of " + iedNso.Caption + " populated with " + nodes.Count + " logical node(s).", Category.Information);
            return true;
        }

        /// <summary>
        /// Creates the hardware modules of the I/O logical nodes of a list in the IED's configuration data:
        /// each node whose logical node (the part after the logical device) a hardware module type of the
        /// IED's type data names (logicalNode attribute) gets a module of that type, named after the node;
        /// a module already there is kept.
        /// </summary>
        /// <param name="nso">IED node or a node under it</param>
        /// <param name="logicalNodes">Logical nodes, e.g. "LD0.XGGIO120"</param>
        /// <param name="iedTypeName">Object type name the IED must have</param>
        /// <exception cref="InvalidOperationException">The node belongs to no IED of that type.</exception>
        /// <exception cref="FileNotFoundException">The IED has no device type data.</exception>
        public void CreateHWModules(IPCMNavigatorStructureObject nso, List<string> logicalNodes, string iedTypeName)
        {
            IPCMNavigatorStructureObject iedNso = GetIedNso(nso);
            if (string.Compare(iedNso.PCMObjectType.Name, iedTypeName, StringComparison.InvariantCultureIgnoreCase) != 0)
                throw new InvalidOperationException(iedNso.Caption + " is no " + iedTypeName + " IED.");

            CDS.CDSTypeDataDispatcher typeData = new CDS.CDSTypeDataDispatcher();
            typeData.InitializeTypeData(iedNso);

            IIED ied = GetIEDData(iedNso);
            List<string> present = new List<string>();
            foreach (IHardwareModule module in ied.HardwareModules)
                present.Add(module.Name);
            foreach (string logicalNode in logicalNodes)
            {
                string lnName = logicalNode.Substring(logicalNode.LastIndexOf('.') + 1);
                if (present.Contains(logicalNode))
                    continue;
                foreach (CDS.HardwareModuleType moduleType in typeData.HardwareModuleTypes.Values)
                {
                    if (string.Compare(moduleType.LogicalNode, lnName, StringComparison.InvariantCultureIgnoreCase) != 0)
                        continue;
                    ied.AddHardwareModule(logicalNode, moduleType.InternalTypeName);
                    present.Add(logicalNode);
                    break;
                }
            }
        }

        /// <summary>
        /// Stores the IED's configuration data through the configuration data server.
        /// </summary>
        /// <param name="nso">IED node or a node under it</param>
        public void StoreCDS(IPCMNavigatorStructureObject nso)
        {
            IPCMNavigatorStructureObject iedNso = GetIedNso(nso);
            GetConfigurationDataServer(iedNso).Store(GetIEDData(iedNso));
        }

        /// <summary>
        /// Brings the function nodes under the IED in its structure in line with the functions of its
        /// configuration data: a function without node gets one (the object type of the existing function
        /// nodes, else "Function", with the FunctionID property), a function node whose FunctionID the
        /// configuration data no longer has is removed. Nothing changes while the IED has no functions in
        /// its configuration data.
        /// </summary>
        /// <param name="nso">IED node</param>
        /// <returns>true when the functions are in line with the configuration data</returns>
        public bool SynchronizeFunctions(IPCMNavigatorStructureObject nso)
        {
            IPCMNavigatorStructureObject iedNso = GetParentNso(nso, DataStructureObjectType.IED);
            if (iedNso == null)
                return false;
            List<string> logicalNodes = new List<string>();
            foreach (IFunction function in GetIEDData(iedNso).Functions)
                logicalNodes.Add(function.Name);
            if (logicalNodes.Count == 0)
                return true;

            IPCMNavigatorStructure structure = iedNso.Kernel.Navigator.GetStructure(iedNso.StructureType);
            string functionTypeName = "Function";
            List<string> present = new List<string>();
            bool inLine = true;
            foreach (IPCMNavigatorStructureObject child in iedNso.GetAllNodesOnObject())
            {
                if (child.Dso.DataStructureObjectType != DataStructureObjectType.Function)
                    continue;
                functionTypeName = child.PCMObjectType.Name;
                string functionId = GetFunctionId(child);
                if (logicalNodes.Contains(functionId))
                {
                    present.Add(functionId);
                    continue;
                }
                try
                {
                    structure.DeleteObject(child);
                }
                catch (Exception e)
                {
                    new PCMToolMessage("Removing function " + child.Caption + " of " + iedNso.Caption + " failed: " + e.Message, Category.Error);
                    inLine = false;
                }
            }

            foreach (string logicalNode in logicalNodes)
            {
                if (present.Contains(logicalNode))
                    continue;
                try
                {
                    IPCMNavigatorStructureObject function = structure.CreateObject(iedNso, functionTypeName);
                    SetProperty(function, "FunctionID", typeof(string), logicalNode);
                }
                catch (Exception e)
                {
                    new PCMToolMessage("Creating function " + logicalNode + " of " + iedNso.Caption + " failed: " + e.Message, Category.Error);
                    inLine = false;
                }
            }
            return inLine;
        }

        /// <summary>
        /// Reads a display configuration file (XML) into the IED's LHMI display.
        /// </summary>
        /// <param name="nso">IED node</param>
        /// <param name="display">LHMI display to fill; null for the IED's own</param>
        /// <param name="ied">Configuration data of the IED</param>
        /// <param name="file">Display configuration file</param>
        /// <returns>true when the display configuration was read</returns>
        public bool ReadDisplayConfigurationFromFile(IPCMNavigatorStructureObject nso, ILHMIDisplay display, IIED ied, string file)
        {
            if (display == null && ied != null)
                display = ied.LHMIDisplay;
            if (display == null || string.IsNullOrEmpty(file) || !File.Exists(file))
            {
                new PCMToolMessage("No display configuration read for " + nso.Caption + ": " + (display == null ? "the IED has no LHMI display." : "file " + file + " not found."), Category.Error);
                return false;
            }

            XmlDocument doc = new XmlDocument();
            doc.XmlResolver = null;
            try
            {
                doc.Load(file);
            }
            catch (XmlException e)
            {
                new PCMToolMessage(Dyn_TigerObject.invalidXMLFile + file + ": " + e.Message, Category.Error);
                return false;
            }
            display.Configuration = doc.OuterXml;
            new PCMToolMessage("Display configuration of " + nso.Caption + " read from " + file + ".", Category.Information);
            return true;
        }

        /// <summary>
        /// Writes the IED's LHMI display configuration to the IED (file LHMI_DISPLAY_FILE, gzipped when asked),
        /// as the IED's FTP user (IED properties FTPUser and FTPPassword; anonymous when not set).
        /// </summary>
        /// <param name="nso">IED node</param>
        /// <param name="display">LHMI display to write; null for the IED's own</param>
        /// <param name="ied">Configuration data of the IED</param>
        /// <param name="compress">true to send the configuration gzipped</param>
        /// <returns>true when the IED received the configuration</returns>
        public bool DoWriteDisplayConfigurationToIED(IPCMNavigatorStructureObject nso, ILHMIDisplay display, IIED ied, bool compress)
        {
            if (display == null && ied != null)
                display = ied.LHMIDisplay;
            if (display == null || string.IsNullOrEmpty(display.Configuration))
            {
                new PCMToolMessage(nso.Caption + " has no display configuration to write.", Category.Error);
                return false;
            }

            string remoteFile = LHMI_DISPLAY_FILE + (compress ? ".gz" : "");
            string localFile = Path.Combine(Path.GetTempPath(), nso.GuidValue.ToString("N") + "_" + Path.GetFileName(remoteFile));
            try
            {
                byte[] content = System.Text.Encoding.UTF8.GetBytes(display.Configuration);
                using (FileStream output = File.Create(localFile))
                {
                    if (compress)
                    {
                        using (GZipStream zip = new GZipStream(output, CompressionMode.Compress))
                            zip.Write(content, 0, content.Length);
                    }
                    else
                    {
                        output.Write(content, 0, content.Length);
                    }
                }

                IPCMNavigatorStructureObject iedNso = GetParentNso(nso, DataStructureObjectType.IED);
                string user = GetStringProperty(iedNso != null ? iedNso : nso, "FTPUser");
                string password = GetStringProperty(iedNso != null ? iedNso : nso, "FTPPassword");
                Communication.CommunicationHelper helper = new Communication.CommunicationHelper();
                return helper.WriteFileToIED(nso, remoteFile, localFile, user == "" ? "anonymous" : user, password, true);
            }
            finally
            {
                if (File.Exists(localFile))
                    File.Delete(localFile);
            }
        }

        /// <summary>
        /// Gets the configuration data server of the framework.
        /// </summary>
        /// <exception cref="InvalidOperationException">The framework has none.</exception>
        internal static IPCMConfigurationDataServer GetConfigurationDataServer(IPCMNavigatorStructureObject nso)
        {
            IPCMConfigurationDataServer cds = nso.Kernel.GetServiceTool("ConfigurationDataServer") as IPCMConfigurationDataServer;
            if (cds == null)
                throw new InvalidOperationException("The framework has no configuration data server.");
            return cds;
        }

        /// <summary>
        /// Gets the configuration data (instance data in the configuration data server) of the node's IED.
        /// </summary>
        /// <exception cref="InvalidOperationException">The node belongs to no IED or there is no configuration data server.</exception>
        internal static IIED GetIEDData(IPCMNavigatorStructureObject nso)
        {
            IPCMNavigatorStructureObject iedNso = GetIedNso(nso);
            IIED ied = GetConfigurationDataServer(iedNso).GetRootIEDObject(iedNso);
            if (ied == null)
                throw new InvalidOperationException("The configuration data server has no data of " + iedNso.Caption + ".");
            return ied;
        }

        private static string GetFunctionId(IPCMNavigatorStructureObject function)
        {
            if (function.Dso.HasProperty("FunctionID"))
                return GetStringProperty(function, "FunctionID");
            if (function.Dso.HasProperty("FunctionID", "DRAVEVIOParameterDataPropertyTable"))
            {
                object value = function.Dso.GetPropertyValue("FunctionID", "DRAVEVIOParameterDataPropertyTable");
                return value == null ? "" : value.ToString();
            }
            return function.Caption;
        }

        private static List<string> ReadLogicalNodesFromSCL(string sclFile)
        {
            List<string> nodes = new List<string>();
            XmlDocument scl = new XmlDocument();
            scl.XmlResolver = null;
            scl.Load(sclFile);
            foreach (XmlNode node in scl.GetElementsByTagName("*"))
            {
                XmlElement ln = node as XmlElement;
                if (ln == null || (ln.LocalName != "LN" && ln.LocalName != "LN0"))
                    continue;
                XmlElement lDevice = ln.ParentNode as XmlElement;
                string name = ln.GetAttribute("prefix") + ln.GetAttribute("lnClass") + ln.GetAttribute("inst");
                if (lDevice != null && lDevice.LocalName == "LDevice" && lDevice.GetAttribute("inst") != "")
                    name = lDevice.GetAttribute("inst") + "." + name;
                if (!nodes.Contains(name))
                    nodes.Add(name);
            }
            return nodes;
        }

        #endregion

        #region Property helpers

        private static IPCMNavigatorStructureObject GetIedNso(IPCMNavigatorStructureObject nso)
        {
            IPCMNavigatorStructureObject iedNso = GetParentNso(nso, DataStructureObjectType.IED);
            if (iedNso == null)
                throw new InvalidOperationException("The node " + (nso != null ? nso.Caption : "(null)") + " belongs to no IED.");
            return iedNso;
        }

        private static string GetStringProperty(IPCMNavigatorStructureObject nso, string name)
        {
            if (nso == null || nso.Dso == null || !nso.Dso.HasProperty(name))
                return "";
            object value = nso.Dso.GetPropertyValue(name);
            return value == null ? "" : value.ToString();
        }

        private static void SetProperty(IPCMNavigatorStructureObject nso, string name, Type type, object value)
        {
            if (!nso.Dso.HasProperty(name))
                nso.Dso.CreatePropertySpec(new PropertySpec(name, type));
            nso.Dso.SetPropertyValue(name, value);
        }

        #endregion
    }
}
