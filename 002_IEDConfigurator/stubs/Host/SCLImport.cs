// Stands in for the PCM engineering framework (host): its SCL import tool ("SCLImport") and SCL handler
// ("SCLHandler"). The stand-in imports from an SCL file (.cid/.scd/.icd, IEC 61850-6) the visible part
// and nothing more: the IED's type into the property "SCLIedType" (default property table; created if
// missing) and one child node per logical device of the IED (object type "Logical Device", caption the
// LDevice's inst; a child of that caption that is there already is kept).

using System;
using System.Xml;
using DRAVEVIO.PCM.Data;
using DRAVEVIO.PCM.Data.EnumTypes;
using DRAVEVIO.PCM.PCMInterfaces;
using DRAVEVIO.PCM.PCMInterfaces.Implementations;

namespace SCLImportLib
{
    public interface ISCLImport
    {
        void Import(string sclFileName, string iedName, IPCMNavigatorStructureObject nso);

        void Import(string sclFileName, string iedName, IPCMNavigatorStructureObject nso, bool importCommunication, string logicalDeviceInst);
    }

    public class SCLImportTool : ISCLImport
    {
        /// <summary>Object type name of the logical device nodes the import creates.</summary>
        public const string LOGICAL_DEVICE_TYPE = "Logical Device";

        /// <summary>Imports the IED (the communication section does not matter to the stand-in).</summary>
        public void Import(string sclFileName, string iedName, IPCMNavigatorStructureObject nso)
        {
            Import(sclFileName, iedName, nso, true, null);
        }

        /// <summary>
        /// Imports the IED named iedName of the file into nso; with a logical device inst the IED must have
        /// that logical device.
        /// </summary>
        public void Import(string sclFileName, string iedName, IPCMNavigatorStructureObject nso, bool importCommunication, string logicalDeviceInst)
        {
            XmlDocument scl = new XmlDocument();
            scl.XmlResolver = null;
            scl.Load(sclFileName);

            XmlElement ied = FindElement(scl.DocumentElement, "IED", "name", iedName);
            if (ied == null)
                throw new InvalidOperationException("The SCL file " + sclFileName + " has no IED named '" + iedName + "'.");
            if (logicalDeviceInst != null && FindElement(ied, "LDevice", "inst", logicalDeviceInst) == null)
                throw new InvalidOperationException("The IED '" + iedName + "' has no logical device '" + logicalDeviceInst + "'.");

            Store(nso.Dso, "SCLIedType", ied.GetAttribute("type"));

            PCMNavigatorStructureObject node = (PCMNavigatorStructureObject)nso;
            foreach (XmlNode lDevice in ied.GetElementsByTagName("*"))
            {
                string inst = ((XmlElement)lDevice).GetAttribute("inst");
                if (lDevice.LocalName != "LDevice" || inst == "" || node.Children.Exists(c => c.Caption == inst))
                    continue;
                DataStructureObject logicalDevice = new DataStructureObject(LOGICAL_DEVICE_TYPE, DataStructureObjectType.CONTAINER);
                logicalDevice.Caption = inst;
                node.Structure.Add(logicalDevice, node);
            }
        }

        /// <summary>Name of the first IED of an SCL file, null if it has none.</summary>
        internal static string FirstIedName(string sclFileName)
        {
            XmlDocument scl = new XmlDocument();
            scl.XmlResolver = null;
            scl.Load(sclFileName);
            XmlElement ied = FindElement(scl.DocumentElement, "IED", null, null);
            return ied == null ? null : ied.GetAttribute("name");
        }

        private static void Store(IDataStructureObject dso, string propertyName, string value)
        {
            if (!dso.HasProperty(propertyName))
                dso.CreatePropertySpec(new PropertySpec(propertyName, typeof(string)));
            dso.SetPropertyValue(propertyName, value);
        }

        private static XmlElement FindElement(XmlElement scope, string localName, string attribute, string value)
        {
            foreach (XmlNode node in scope.GetElementsByTagName("*"))
            {
                XmlElement element = node as XmlElement;
                if (element != null && element.LocalName == localName
                    && (attribute == null || element.GetAttribute(attribute) == value))
                    return element;
            }
            return null;
        }
    }
}

namespace DRAVEVIO.PCM.PCMInterfaces.Implementations
{
    /// <summary>The SCL handler: imports an SCL file's (first) IED into a node.</summary>
    public class PCMSCLHandler : IPCMSCLHandler
    {
        private readonly SCLImportLib.SCLImportTool importTool;

        public PCMSCLHandler(SCLImportLib.SCLImportTool importTool)
        {
            this.importTool = importTool;
        }

        public void ImportSCL(IPCMNavigatorStructureObject nso, string sclFileName)
        {
            string iedName = SCLImportLib.SCLImportTool.FirstIedName(sclFileName);
            if (iedName == null)
                throw new InvalidOperationException("The SCL file " + sclFileName + " has no IED.");
            importTool.Import(sclFileName, iedName, nso);
        }
    }
}
