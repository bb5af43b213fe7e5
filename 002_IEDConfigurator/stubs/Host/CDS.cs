// Stands in for the PCM engineering framework (host): the configuration data server (CDS), which keeps the
// instance data of the IEDs and tells the tools when they must resync, and the CDS type data interfaces an
// object type delivers (housings, hardware modules, function blocks).

using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Xml;
using DRAVEVIO.PCM.Data;
using DRAVEVIO.PCM.Data.EnumTypes;
using DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces;
using DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.InstanceData;
using DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.TypeData;

namespace DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces
{
    /// <summary>Raised when the tools must resync with the CDS data below the object rootObjectId.</summary>
    public delegate void CDSResyncControlsEventHandler(IPCMTool originatorTool, Guid rootObjectId);

    /// <summary>The configuration data server (service tool "ConfigurationDataServer").</summary>
    public interface IPCMConfigurationDataServer
    {
        event CDSResyncControlsEventHandler CDSResyncControlsEvent;

        /// <summary>The instance data of the IED the node belongs to, null if it belongs to no IED.</summary>
        IIED GetRootIEDObject(IPCMNavigatorStructureObject nso);

        /// <summary>Stores the instance data of an IED into the project.</summary>
        void Store(IIED ied);
    }
}

namespace DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.InstanceData
{
    /// <summary>Instance data of one IED in the CDS: its own application configuration, its display, its hardware.</summary>
    public interface IIED : IApplication
    {
        ILHMIDisplay LHMIDisplay { get; }

        IHardwareModule[] HardwareModules { get; }

        /// <summary>Adds a hardware module (name: the I/O logical node it serves) of a module type.</summary>
        IHardwareModule AddHardwareModule(string name, string typeName);
    }

    /// <summary>A function (function block instance) of an application configuration, with its place on the ACT sheets.</summary>
    public interface IFunction
    {
        /// <summary>Logical node reference of the function, e.g. "LD0.XGGIO120".</summary>
        string Name { get; }

        /// <summary>ACT sheet the function is drawn on, null while it is not placed.</summary>
        string Sheet { get; set; }

        Point Position { get; set; }
    }

    /// <summary>A hardware module of an IED.</summary>
    public interface IHardwareModule
    {
        string Name { get; }

        /// <summary>Internal type name of the module's hardware module type.</summary>
        string TypeName { get; }
    }

    /// <summary>The IED's local HMI display (single line diagram) configuration.</summary>
    public interface ILHMIDisplay
    {
        /// <summary>The display configuration document as text, null while none is set.</summary>
        string Configuration { get; set; }
    }

    /// <summary>An application configuration in the CDS.</summary>
    public interface IApplication
    {
        IFunction[] Functions { get; }

        /// <summary>Adds a function of that name.</summary>
        IFunction AddFunction(string name);
    }
}

namespace DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.TypeData
{
    public enum SignalDirection
    {
        Input,
        Output
    }

    /// <summary>What every CDS type object has.</summary>
    public interface ITypeObject
    {
        Guid TypeObjectId { get; }

        string Name { get; }

        string Description { get; }

        string InternalTypeName { get; }
    }

    public interface IIEDTypeDescriptor
    {
        Bitmap IedBitmap { get; }
    }

    public interface ISlotConfigurationDescriptor
    {
        string HwModuleType { get; }

        int Position { get; }
    }

    public interface IHousingType
    {
        string Name { get; }

        string Description { get; }

        int NumberOfSlots { get; }

        IHardwareModuleType[] ModuleTypes { get; }

        ISlotConfigurationDescriptor[] ValidHousingConfigurations { get; }
    }

    public interface IHardwareModuleFunctionType
    {
        string Name { get; }
    }

    public interface IHardwareModuleType : ITypeObject
    {
        IHardwareModuleFunctionType FunctionType { get; }

        string VariantName { get; }

        string Type { get; }

        Bitmap HwModuleBitmapBinaryInputs { get; }

        Bitmap HwModuleBitmapBinaryOutputs { get; }

        IChannelType[] BinaryInputChannelTypeDescriptors { get; }

        IChannelType[] BinaryOutputChannelTypeDescriptors { get; }
    }

    public interface IChannelType : ITypeObject
    {
        SignalDirection Direction { get; }
    }

    public interface ISignalType : ITypeObject
    {
        SignalDirection Direction { get; }

        bool Visibility { get; }

        int Quantity { get; }
    }

    public interface IFunctionBlockType : ITypeObject
    {
        bool IsSystemFunction { get; }

        bool Visibility { get; }

        string StructurePath { get; }

        string CategoryName { get; }

        string Version { get; }

        ISignalType[] SignalTypeDescriptors { get; }
    }
}

namespace DRAVEVIO.PCM.PCMInterfaces.Connectivity.CDS
{
    /// <summary>The CDS type data of an IED type.</summary>
    public interface IPCMCDSTypeData
    {
        void InitializeTypeData(IPCMNavigatorStructureObject nso);

        IIEDTypeDescriptor IEDTypeDescriptor { get; }

        /// <summary>Housing types (values are IHousingType).</summary>
        IDictionary HousingTypes { get; }

        /// <summary>Hardware module types (values are IHardwareModuleType).</summary>
        IDictionary HardwareModuleTypes { get; }

        /// <summary>Function block types (values are IFunctionBlockType).</summary>
        IDictionary FunctionBlockTypes { get; }
    }
}

namespace DRAVEVIO.PCM.PCMInterfaces.Implementations
{
    /// <summary>
    /// The in-memory configuration data server: one instance data set per IED, made when first asked for
    /// from what the project holds (a function per Function node under the IED, named by its FunctionID,
    /// else its caption). Store writes an IED's data to &lt;PCMDataLocation&gt;/CDS/&lt;IED guid&gt;.xml (the stand-in's project database).
    /// </summary>
    public class PCMConfigurationDataServer : IPCMConfigurationDataServer
    {
        private readonly Dictionary<Guid, IED> ieds = new Dictionary<Guid, IED>();

        public event CDSResyncControlsEventHandler CDSResyncControlsEvent;

        public IIED GetRootIEDObject(IPCMNavigatorStructureObject nso)
        {
            IPCMNavigatorStructureObject iedNso = nso;
            while (iedNso != null && iedNso.Dso.DataStructureObjectType != DataStructureObjectType.IED)
                iedNso = iedNso.GetParent();
            if (iedNso == null)
                return null;

            IED ied;
            if (!ieds.TryGetValue(iedNso.GuidValue, out ied))
            {
                ied = new IED(Path.Combine(Path.Combine(iedNso.Kernel.PCMDataLocation, "CDS"), iedNso.GuidValue + ".xml"));
                foreach (IPCMNavigatorStructureObject child in iedNso.GetAllNodesOnObject())
                {
                    if (child.Dso.DataStructureObjectType == DataStructureObjectType.Function)
                        ied.AddFunction(FunctionName(child.Dso, child.Caption));
                }
                ieds.Add(iedNso.GuidValue, ied);
            }
            return ied;
        }

        public void Store(IIED ied)
        {
            IED data = (IED)ied;
            XmlDocument document = new XmlDocument();
            XmlElement root = (XmlElement)document.AppendChild(document.CreateElement("IED"));
            foreach (IFunction function in data.Functions)
            {
                XmlElement element = (XmlElement)root.AppendChild(document.CreateElement("Function"));
                element.SetAttribute("name", function.Name);
                if (function.Sheet != null)
                {
                    element.SetAttribute("sheet", function.Sheet);
                    element.SetAttribute("x", XmlConvert.ToString(function.Position.X));
                    element.SetAttribute("y", XmlConvert.ToString(function.Position.Y));
                }
            }
            foreach (IHardwareModule module in data.HardwareModules)
            {
                XmlElement element = (XmlElement)root.AppendChild(document.CreateElement("HardwareModule"));
                element.SetAttribute("name", module.Name);
                element.SetAttribute("type", module.TypeName);
            }
            if (data.LHMIDisplay.Configuration != null)
                root.AppendChild(document.CreateElement("LHMIDisplay")).InnerText = data.LHMIDisplay.Configuration;
            Directory.CreateDirectory(Path.GetDirectoryName(data.StoreFile));
            document.Save(data.StoreFile);
        }

        private static string FunctionName(IDataStructureObject dso, string caption)
        {
            foreach (string table in new[] { "Default", "DRAVEVIOParameterDataPropertyTable" })
            {
                if (dso.HasPropertyTable(table) && dso.HasProperty("FunctionID", table) && dso.GetPropertyValue("FunctionID", table) != null)
                    return dso.GetPropertyValue("FunctionID", table).ToString();
            }
            return caption;
        }

        /// <summary>The handlers subscribed to CDSResyncControlsEvent ("Class.Method"), in the order they were added.</summary>
        public string[] ResyncSubscribers
        {
            get
            {
                CDSResyncControlsEventHandler handler = CDSResyncControlsEvent;
                if (handler == null)
                    return new string[0];
                return Array.ConvertAll(handler.GetInvocationList(), d => d.Method.DeclaringType.Name + "." + d.Method.Name);
            }
        }

        /// <summary>Tells the subscribed tools to resync with the data below rootObjectId.</summary>
        public void RaiseCDSResyncControls(IPCMTool originatorTool, Guid rootObjectId)
        {
            CDSResyncControlsEventHandler handler = CDSResyncControlsEvent;
            if (handler != null)
                handler(originatorTool, rootObjectId);
        }

        private class IED : IIED
        {
            private readonly LHMIDisplay display = new LHMIDisplay();
            private readonly List<IFunction> functions = new List<IFunction>();
            private readonly List<IHardwareModule> modules = new List<IHardwareModule>();

            public IED(string storeFile)
            {
                StoreFile = storeFile;
            }

            public string StoreFile { get; private set; }

            public ILHMIDisplay LHMIDisplay
            {
                get { return display; }
            }

            public IFunction[] Functions
            {
                get { return functions.ToArray(); }
            }

            public IHardwareModule[] HardwareModules
            {
                get { return modules.ToArray(); }
            }

            public IFunction AddFunction(string name)
            {
                Function function = new Function { Name = name };
                functions.Add(function);
                return function;
            }

            public IHardwareModule AddHardwareModule(string name, string typeName)
            {
                HardwareModule module = new HardwareModule { Name = name, TypeName = typeName };
                modules.Add(module);
                return module;
            }
        }

        private class LHMIDisplay : ILHMIDisplay
        {
            public string Configuration { get; set; }
        }

        private class Function : IFunction
        {
            public string Name { get; set; }

            public string Sheet { get; set; }

            public Point Position { get; set; }
        }

        private class HardwareModule : IHardwareModule
        {
            public string Name { get; set; }

            public string TypeName { get; set; }
        }
    }
}
