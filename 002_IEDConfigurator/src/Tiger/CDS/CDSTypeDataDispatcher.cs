using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Resources;
using System.Xml;
using DRAVEVIO.PCM.PCMInterfaces;
using DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.TypeData;
using DRAVEVIO.PCM.PCMInterfaces.Connectivity.CDS;

namespace DRAVEVIO.PCM.ObjectTypes.FI.Tiger.CDS
{
    /// <summary>
    /// CDS type data of a REF615 IED, read from the IED's device type data file
    /// (ConPackUtilities.GetDeviceFilePath):
    /// <code>
    /// &lt;DeviceTypeData&gt;
    ///   &lt;IEDType bitmap="REF615.png" /&gt;
    ///   &lt;HardwareModuleType ...&gt; &lt;Channel ... /&gt; &lt;/HardwareModuleType&gt;
    ///   &lt;HousingType ...&gt; &lt;Slot ... /&gt; &lt;/HousingType&gt;
    ///   &lt;FunctionBlockType ...&gt; &lt;Signal ... /&gt; &lt;/FunctionBlockType&gt;
    /// &lt;/DeviceTypeData&gt;
    /// </code>
    /// The function block descriptions are the texts of their names in the AD's resources
    /// (Language Support/&lt;language&gt;/&lt;standard&gt;/ad.resources beside the type data file, falling back
    /// to EN and IEC); missingFBDescs names the function blocks without a text.
    /// </summary>
    public class CDSTypeDataDispatcher : IPCMCDSTypeData
    {
        /// <summary>Function blocks whose description the AD texts lack (filled by InitializeTypeData).</summary>
        public readonly List<string> missingFBDescs = new List<string>();

        private IIEDTypeDescriptor iedTypeDescriptor = new IEDTypeDescriptor(null);
        private readonly Hashtable housingTypes = new Hashtable();
        private readonly Hashtable hardwareModuleTypes = new Hashtable();
        private readonly Hashtable functionBlockTypes = new Hashtable();

        /// <summary>
        /// Loads the type data of the node's IED.
        /// </summary>
        /// <param name="nso">IED node or a node under it</param>
        /// <exception cref="FileNotFoundException">The IED has no device type data file.</exception>
        public void InitializeTypeData(IPCMNavigatorStructureObject nso)
        {
            string file = ConPackUtilities.ConPackUtilities.GetDeviceFilePath(nso);
            if (string.IsNullOrEmpty(file) || !File.Exists(file))
                throw new FileNotFoundException("The device type data file of " + nso.Caption + " was not found.", file);

            XmlDocument doc = new XmlDocument();
            doc.XmlResolver = null;
            doc.Load(file);
            string directory = Path.GetDirectoryName(file);

            housingTypes.Clear();
            hardwareModuleTypes.Clear();
            functionBlockTypes.Clear();
            missingFBDescs.Clear();
            iedTypeDescriptor = new IEDTypeDescriptor(null);

            ResourceManager texts = GetADTexts(nso, directory);
            try
            {
                // Hardware modules first: the housings refer to them.
                foreach (XmlElement element in ChildElements(doc.DocumentElement, "HardwareModuleType"))
                {
                    HardwareModuleType module = new HardwareModuleType(element, directory);
                    hardwareModuleTypes[module.InternalTypeName] = module;
                }
                foreach (XmlElement element in ChildElements(doc.DocumentElement, "HousingType"))
                {
                    HousingType housing = new HousingType(element, hardwareModuleTypes);
                    housingTypes[housing.Name] = housing;
                }
                foreach (XmlElement element in ChildElements(doc.DocumentElement, "FunctionBlockType"))
                {
                    string name = element.GetAttribute("name");
                    string description = GetText(texts, name);
                    if (description == null)
                    {
                        missingFBDescs.Add(name);
                        description = element.HasAttribute("description") ? element.GetAttribute("description") : name;
                    }
                    FunctionBlockType functionBlock = new FunctionBlockType(element, description);
                    functionBlockTypes[functionBlock.InternalTypeName] = functionBlock;
                }
                foreach (XmlElement element in ChildElements(doc.DocumentElement, "IEDType"))
                {
                    iedTypeDescriptor = new IEDTypeDescriptor(LoadBitmap(directory, element.GetAttribute("bitmap")));
                    break;
                }
            }
            finally
            {
                if (texts != null)
                    texts.ReleaseAllResources();
            }
        }

        /// <summary>Description of the IED type.</summary>
        public IIEDTypeDescriptor IEDTypeDescriptor
        {
            get { return iedTypeDescriptor; }
        }

        /// <summary>Housing types by name (values are IHousingType).</summary>
        public IDictionary HousingTypes
        {
            get { return housingTypes; }
        }

        /// <summary>Hardware module types by internal type name (values are IHardwareModuleType).</summary>
        public IDictionary HardwareModuleTypes
        {
            get { return hardwareModuleTypes; }
        }

        /// <summary>Function block types by internal type name (values are IFunctionBlockType).</summary>
        public IDictionary FunctionBlockTypes
        {
            get { return functionBlockTypes; }
        }

        /// <summary>
        /// Loads a bitmap file relative to a folder into memory (the file is not kept open).
        /// </summary>
        /// <param name="directory">Folder the file name is relative to</param>
        /// <param name="fileName">File name; empty for none</param>
        /// <returns>The bitmap, null when there is no such file</returns>
        internal static Bitmap LoadBitmap(string directory, string fileName)
        {
            if (string.IsNullOrEmpty(fileName))
                return null;
            string path = Path.Combine(directory, fileName);
            if (!File.Exists(path))
                return null;
            using (MemoryStream stream = new MemoryStream(File.ReadAllBytes(path)))
            using (Image image = Image.FromStream(stream))
            {
                return new Bitmap(image);
            }
        }

        private static IEnumerable<XmlElement> ChildElements(XmlElement parent, string localName)
        {
            foreach (XmlNode node in parent.ChildNodes)
            {
                XmlElement element = node as XmlElement;
                if (element != null && element.LocalName == localName)
                    yield return element;
            }
        }

        /// <summary>
        /// Opens the AD texts for the IED's language and standard beside the type data file.
        /// </summary>
        private static ResourceManager GetADTexts(IPCMNavigatorStructureObject nso, string directory)
        {
            string languageDir = Path.Combine(Path.Combine(directory, "Language Support"), ConPackUtilities.ConPackUtilities.GetLanguage(nso));
            if (!Directory.Exists(languageDir))
                languageDir = Path.Combine(Path.Combine(directory, "Language Support"), "EN");
            string resourceDir = Path.Combine(languageDir, ConPackUtilities.ConPackUtilities.GetStandard(nso));
            if (!File.Exists(Path.Combine(resourceDir, TigerObject.AD_RES_PATH + ".resources")))
                resourceDir = Path.Combine(languageDir, "IEC");
            if (!File.Exists(Path.Combine(resourceDir, TigerObject.AD_RES_PATH + ".resources")))
                return null;
            return ResourceManager.CreateFileBasedResourceManager(TigerObject.AD_RES_PATH, resourceDir, null);
        }

        private static string GetText(ResourceManager texts, string key)
        {
            if (texts == null || string.IsNullOrEmpty(key))
                return null;
            try
            {
                string text = texts.GetString(key);
                return string.IsNullOrEmpty(text) ? null : text;
            }
            catch (MissingManifestResourceException)
            {
                return null;
            }
        }
    }
}
