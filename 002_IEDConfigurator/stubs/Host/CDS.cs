// Stands in for the PCM engineering framework (host): the configuration data server (CDS), which keeps the
// instance data of the IEDs and tells the tools when they must resync, and the CDS type data interfaces an
// object type delivers (housings, hardware modules, function blocks).

using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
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
    }
}

namespace DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.InstanceData
{
    /// <summary>Instance data of one IED in the CDS.</summary>
    public interface IIED
    {
        ILHMIDisplay LHMIDisplay { get; }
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
    /// <summary>The in-memory configuration data server: one instance data set per IED.</summary>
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
                ied = new IED();
                ieds.Add(iedNso.GuidValue, ied);
            }
            return ied;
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

            public ILHMIDisplay LHMIDisplay
            {
                get { return display; }
            }
        }

        private class LHMIDisplay : ILHMIDisplay
        {
            public string Configuration { get; set; }
        }
    }
}
