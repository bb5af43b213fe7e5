// Stands in for the PCM engineering framework (host): the broker interfaces an object type implements so
// that the framework's tools can get their dispatchers and type data from it, and the dispatcher interfaces
// those brokers return (the framework's tools call into them; the plug-in only constructs and returns them).

using System.Collections;
using System.Globalization;
using DRAVEVIO.PCM.PCMInterfaces;
using DRAVEVIO.PCM.PCMInterfaces.Data.ParameterDataServer;

namespace DRAVEVIO.PCM.ObjectTypes
{
    /// <summary>Parameters of an IED's logical nodes for the communication tools.</summary>
    public interface IPCMParameterForCommunicationBroker
    {
        IParameterTypeData[] GetParametersForLNs(IPCMNavigatorStructureObject nso, out string resourceFileDirectory);
    }

    /// <summary>Parameter menus of an IED's logical nodes for the communication tools.</summary>
    public interface IPCMMenuForCommunicationBroker
    {
        IParameterMenu GetMenusForLNs(IPCMNavigatorStructureObject nso, out string resourceFileDirectory);
    }

    /// <summary>Language mapped parameters and menus.</summary>
    public interface IPCMGetLanguageMappedParameterDataBroker
    {
        IParameterTypeData[] GetLanguageMappedParametersForLNs(IPCMNavigatorStructureObject nso, out string resourceFileDirectory);

        IParameterMenu GetLanguageMappedMenusForLNs(IPCMNavigatorStructureObject nso, out string resourceFileDirectory);
    }

    /// <summary>Localized descriptions for the framework's tools.</summary>
    public interface IPCMLanguageMappingBroker
    {
        Hashtable GetACTDescriptions(CultureInfo culture, string standard);

        Hashtable GetCommunicationEventDescriptions(CultureInfo culture, string standard);

        Hashtable GetEventListDescriptions(CultureInfo culture, string standard);

        Hashtable GetGDEDescriptions(CultureInfo culture, string standard);

        Hashtable GetParameterDescriptions(CultureInfo culture, string standard);

        Hashtable GetSMTDescriptions(CultureInfo culture, string standard);

        Hashtable GetSignalMonitoringDescriptions(CultureInfo culture, string standard);

        ArrayList GetSupportedCultures();
    }
}

namespace DRAVEVIO.PCM.PCMInterfaces.Connectivity.MemoryHandling
{
    /// <summary>The configuration data server asks the object type to release its type data of an IED.</summary>
    public interface IPCMCDSMemoryHandling
    {
        void ReleaseTypedataReferences(IPCMNavigatorStructureObject nso);
    }

    /// <summary>The parameter data server asks the object type to release its type data of an IED.</summary>
    public interface IPCMPaDSMemoryHandling
    {
        void ReleaseTypedataReferences(IPCMNavigatorStructureObject nso);
    }
}

namespace DRAVEVIO.PCM.PCMInterfaces.Connectivity
{
    /// <summary>Dispatcher of the SCL tools.</summary>
    public interface ISCLDispatcher
    {
    }

    /// <summary>SCL type data of an IED.</summary>
    public interface ISCLTypeData
    {
    }

    public interface ISCLDispatcherBroker
    {
        ISCLDispatcher GetDispatcher();
    }

    public interface ISCLTypeDataBroker
    {
        ISCLTypeData GetSCLTypeData(IPCMNavigatorStructureObject nso);
    }
}

namespace DRAVEVIO.PCM.PCMInterfaces.Connectivity.CDS
{
    /// <summary>Dispatcher of the configuration data server.</summary>
    public interface IPCMConfigurationDispatcher
    {
    }

    public interface IPCMCDSDispatcherBroker
    {
        IPCMConfigurationDispatcher GetPCMConfigurationDispatcher(IPCMNavigatorStructureObject nso);
    }

    public interface IPCMCDSTypeDataBroker
    {
        IPCMCDSTypeData GetCDSTypeData(IPCMNavigatorStructureObject nso);
    }
}

namespace DRAVEVIO.PCM.PCMInterfaces.Tools.MonitoringInterfaces
{
    /// <summary>Dispatcher of the signal monitoring tool.</summary>
    public interface IPCMSignalMonitoringDispatcher
    {
    }

    public interface IPCMSignalMonitoringDispatcherBroker
    {
        IPCMSignalMonitoringDispatcher GetSignalMonitoringDispatcher();
    }
}

namespace DRAVEVIO.PCM.PCMInterfaces.Tools.DRInterfaces
{
    /// <summary>Dispatcher of the disturbance recorder tool.</summary>
    public interface IPCMDRDispatcher
    {
    }

    public interface IPCMDRDispatcherBroker
    {
        IPCMDRDispatcher GetDRDispatcher();
    }
}

namespace DRAVEVIO.PCM.PCMInterfaces.Tools.CRW
{
    /// <summary>Dispatcher of the configuration read/write transactions.</summary>
    public interface ITransactionDispatcher
    {
    }

    public interface IPCMTransactionDispatcherBroker
    {
        ITransactionDispatcher GetTransactionDispatcher(IPCMNavigatorStructureObject nso);
    }
}

namespace DRAVEVIO.PCM.PCMInterfaces.Tools.IEDUM
{
    /// <summary>Dispatcher of the IED user management tool.</summary>
    public interface IIEDUMDispatcher
    {
    }

    /// <summary>Type data of the IED user management tool.</summary>
    public interface IIEDUMTypeDataBroker
    {
    }

    public interface IIEDUMDispatcherBroker
    {
        IIEDUMDispatcher GetIEDUMDispatcher();

        IIEDUMTypeDataBroker GetIEDUMTypeDataBroker();
    }
}

namespace DRAVEVIO.PCM.PCMInterfaces.Tools.SMTInterfaces.SMTCapability
{
    /// <summary>What the signal matrix tool may do with an IED.</summary>
    public interface IPCMSMTCapability
    {
    }

    public interface IPCMSMTCapabilityBroker
    {
        IPCMSMTCapability PCMCapability();
    }
}

namespace DRAVEVIO.PCM.PCMInterfaces.CMTInterfaces
{
    /// <summary>Dispatcher of the communication management tool.</summary>
    public interface ICMTDispatcher
    {
    }

    /// <summary>Type data of the communication management tool.</summary>
    public interface ICMTTypeDataBroker
    {
    }

    public interface ICMTBrokers
    {
        ICMTDispatcher GetDispatcherBroker();

        ICMTTypeDataBroker GetTypeDataBroker();
    }
}

namespace DRAVEVIO.PCM.Tools.ACTInterfaces
{
    /// <summary>Dispatcher of the application configuration tool.</summary>
    public interface IPCMACTDispatcher
    {
    }

    public interface IPCMACTDispatcherBroker
    {
        IPCMACTDispatcher GetPCMACTDispatcher(IPCMNavigatorStructureObject nso);
    }
}

namespace DRAVEVIO.PCM.Tools.LCT
{
    /// <summary>Dispatcher of the LHMI configuration tool.</summary>
    public interface ILCTDispatcher
    {
    }

    public interface ILCTDispatcherBroker
    {
        ILCTDispatcher GetLCTDispatcher();
    }
}

namespace DRAVEVIO.PCM.Tools.ICMInterfaces
{
    /// <summary>Migrates an IED configuration between versions.</summary>
    public interface IIEDConfigurationMigration
    {
    }

    public interface ICMBroker
    {
        IIEDConfigurationMigration GetIEDConfigurationMigration();
    }
}
