// Stands in for the PCM engineering framework (host): the parameter data server's interfaces
// (parameter type data and parameter menus that object types deliver to the parameter setting tool).

using System;
using System.Collections.Generic;
using DRAVEVIO.PCM.PCMInterfaces;

namespace DRAVEVIO.PCM.PCMInterfaces.Data.ParameterDataServer
{
    /// <summary>What a parameter is used for.</summary>
    public enum ParameterFunction
    {
        Normal,
        MultiGroup,
        SettingGroup_Control
    }

    /// <summary>Version of the parameter type data interface an object type delivers.</summary>
    public enum ParameterTypeDataInterfaceVersion
    {
        InterfaceVersion1,
        InterfaceVersion2,
        InterfaceVersion3
    }

    /// <summary>Description of one parameter.</summary>
    public interface IParameterTypeData
    {
        string NativeName { get; }
    }

    /// <summary>Parameter description with the parameter's function.</summary>
    public interface IParameterTypeData_v11 : IParameterTypeData
    {
        ParameterFunction Category { get; }
    }

    /// <summary>A menu (tree node) of the parameter setting tool.</summary>
    public interface IParameterMenu
    {
        string Name { get; }

        string Caption { get; }

        /// <summary>Native name of the parameter the menu shows, null for a menu holding menus.</summary>
        string LinkedParameter { get; }

        IParameterMenu Parent { get; }

        IParameterMenu[] Menus { get; }
    }

    public interface IPCMParameterTypeDataBroker
    {
        IParameterTypeData[] GetParameters(IPCMNavigatorStructureObject nso);

        IParameterMenu GetMenu(IPCMNavigatorStructureObject nso);

        Dictionary<Guid, Dictionary<Guid, bool>> GetNsosWithSettingGroups(IPCMNavigatorStructureObject nso);
    }

    public interface IPCMParameterTypeDataInterfaceVersionBroker
    {
        ParameterTypeDataInterfaceVersion GetSelectedInterfaceVersion(IPCMNavigatorStructureObject nso);
    }
}

namespace DRAVEVIO.PCM.PCMInterfaces.Tools.PST
{
    /// <summary>Version of the parameter dispatcher interface an object type delivers.</summary>
    public enum IPCMParameterDispatcherInterfaceVersion
    {
        InterfaceVersion1,
        InterfaceVersion2,
        InterfaceVersion3
    }

    /// <summary>Reads and writes an IED's parameters for the parameter setting tool.</summary>
    public interface IPCMParameterDispatcher
    {
    }

    public interface IPCMParameterDispatcherBrokerWithIedNso
    {
        IPCMParameterDispatcher GetParameterDispatcher(IPCMNavigatorStructureObject nso);
    }

    public interface IPCMParameterDispatcherInterfaceVersionBroker
    {
        IPCMParameterDispatcherInterfaceVersion GetSelectedIPCMParameterDispatcherInterfaceVersion();
    }
}
