// Stands in for the PCM engineering framework (host): the kernel an object type plug-in is initialized
// with, the object type interfaces and hooks a plug-in implements, and the in-memory kernel of the
// stand-in. Object types are registered on the kernel by name; the kernel calls an object type's hooks
// when a property of an object in a structure is set (SetProperty, IDataStructureObject.SetPropertyValue)
// or an object is created (IPCMNavigatorStructure.CreateObject).

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using DRAVEVIO.PCM.Data;
using DRAVEVIO.PCM.Data.EnumTypes;
using DRAVEVIO.PCM.Utility.Exceptions;
using SCLImportLib;

namespace DRAVEVIO.PCM.PCMInterfaces
{
    public enum HookPhase
    {
        PreDoWork,
        PostDoWork,
        DEFAULT
    }

    /// <summary>
    /// Object type ids of the parameterized function kinds. They share the numbering of
    /// DataStructureObjectType (the plug-in compares (int)IPCMObjectType.Type with them): a DNP3
    /// function is a Function node, a Modbus function an ApplicationFunction node.
    /// </summary>
    public enum PCMObjectType
    {
        DNP3Function = (int)DataStructureObjectType.Function,
        ModbusFunction = (int)DataStructureObjectType.ApplicationFunction
    }

    /// <summary>The framework as an object type plug-in sees it.</summary>
    public interface IPCMKernel
    {
        string ProductID { get; }

        bool DebugModeEnabled { get; }

        Version PCMFrameVersion { get; }

        /// <summary>Folder of the framework's data (imported files etc.).</summary>
        string PCMDataLocation { get; }

        /// <summary>The project data server (a DRAVEVIO.PCM.Data.ProjectDataServer).</summary>
        object ProjectDataServer { get; }

        IPCMNavigator Navigator { get; }

        /// <summary>A tool of the framework by name ("UMS", "SCLImport", "SCLHandler"), null if unknown.</summary>
        object GetToolDescriptorInstance(string toolName);

        /// <summary>A service tool by name ("ConfigurationDataServer"), null if unknown.</summary>
        object GetServiceTool(string serviceName);

        /// <summary>The registered object type of that name, null if none.</summary>
        IPCMObjectType GetObjectTypeDescriptorInstance(string objectTypeName);
    }

    /// <summary>The user management tool ("UMS").</summary>
    public interface IPCMUserManagement
    {
        /// <summary>Whether configuration wizards are shown when objects are created.</summary>
        bool ShowWizards { get; }
    }

    /// <summary>The framework's SCL handler ("SCLHandler").</summary>
    public interface IPCMSCLHandler
    {
        void ImportSCL(IPCMNavigatorStructureObject nso, string sclFileName);
    }

    /// <summary>A tool of the framework.</summary>
    public interface IPCMTool
    {
        string Name { get; }
    }

    /// <summary>An object type plug-in.</summary>
    public interface IPCMObjectType
    {
        string Name { get; }

        DataStructureObjectType Type { get; }

        string Caption { get; }

        string Description { get; }

        string Group { get; }

        bool Visible { get; }

        Image Icon { get; }

        void Initialize(IPCMKernel kernel);

        PCMVerbCollection GetVerbs(IPCMNavigatorStructureObject nso);

        PropertyDescriptorCollection GetProperties(IPCMNavigatorStructureObject nso);
    }

    /// <summary>An object type plug-in, second version.</summary>
    public interface IPCMObjectType_v2 : IPCMObjectType
    {
        /// <summary>Data servers the object type uses, null for all.</summary>
        string[] DataServers { get; }

        /// <summary>Tools offered on objects of the type.</summary>
        string[] ObjectTools { get; }

        bool ParentControlByTypeEnabled { get; }

        bool ParentControlByNameEnabled { get; }

        DataStructureObjectType[] GetAcceptedParentsByType(DataStructureType structureType);

        string[] GetAcceptedParentsByName(DataStructureType structureType);

        string GetMemberObjectType(IPCMNavigatorStructureObject nso);

        /// <summary>The object behind the property grid of an object.</summary>
        new object GetProperties(IPCMNavigatorStructureObject nso);

        void InitializePropertyAttributes(IDataStructureObject dso, IPCMObjectType objectType);
    }

    /// <summary>Hooks the framework calls on the object type of the objects concerned.</summary>
    public interface IPCMStructureHooks
    {
        void ObjectCaptionChange(IPCMNavigatorStructureObject selectedNso, string currentCaption, string newCaption);

        void PropertyChange(string tableName, string propertyName, object oldPropertyValue, object newPropertyValue, IPCMNavigatorStructureObject selectedNso);

        void ObjectDelete(IPCMNavigatorStructureObject parentNso, IPCMNavigatorStructureObject sentencedToDeathNso, HookPhase phase);

        void ObjectCreate(IPCMNavigatorStructureObject parentNso, IPCMNavigatorStructureObject newNso, HookPhase phase);

        void ObjectCopy(IPCMNavigatorStructureObject sourceNso, IPCMNavigatorStructureObject newParentNso, IPCMNavigatorStructureObject newNso, HookPhase phase);

        void ObjectMove(IPCMNavigatorStructureObject toBeMovedNso, IPCMNavigatorStructureObject sourceParentNso, IPCMNavigatorStructureObject targetParentNso, HookPhase phase);

        void ObjectInsert(IPCMNavigatorStructureObject toBeMovedNso, IPCMNavigatorStructureObject sourceParentNso, IPCMNavigatorStructureObject targetParentNso, HookPhase phase);

        bool AcceptChildDelete(IPCMNavigatorStructureObject nso);

        bool AcceptChildCaptionChange(IPCMNavigatorStructureObject nso);

        bool AcceptChildMove(IPCMNavigatorStructureObject nso);

        bool AcceptChildCopy(IPCMNavigatorStructureObject nso);
    }

    /// <summary>Project hooks the framework calls on the object types.</summary>
    public interface IPCMProjectHooks
    {
        void ProjectCreate(string serverName, string projectName, string projectGuidValue, HookPhase phase);

        void ProjectOpen(string serverName, string projectName, string projectGuidValue, HookPhase phase);

        void ProjectClose(string serverName, string projectName, string projectGuidValue, HookPhase phase);

        void ProjectDelete(string serverName, string projectName, string projectGuidValue, HookPhase phase);

        void ProjectCopy(string sourceServerName, string sourceProjectName, string sourceProjectGuidValue, string targetServerName, string targetProjectName, string targetProjectGuidValue, HookPhase phase);

        void ProjectMove(string sourceServerName, string targetServerName, string projectName, string projectGuidValue, HookPhase phase);

        void ProjectExport(string dataLocation, string serverName, string projectName, string projectGuidValue);

        void ProjectImport(string dataLocation, string serverName, string projectName, string projectGuidValue);
    }

    /// <summary>Marks a property whose value the framework appends to (instead of replacing) across types.</summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class PCMPropertyAppendContentAttribute : Attribute
    {
        public PCMPropertyAppendContentAttribute(bool appendContent)
        {
            AppendContent = appendContent;
        }

        public bool AppendContent { get; private set; }
    }
}

namespace DRAVEVIO.PCM.PCMInterfaces.Implementations
{
    /// <summary>The in-memory kernel of the stand-in host.</summary>
    public class PCMKernel : IPCMKernel
    {
        private readonly Dictionary<string, IPCMObjectType> objectTypes = new Dictionary<string, IPCMObjectType>();
        private readonly Dictionary<string, List<KeyValuePair<string, PropertySpec>>> propertyTemplates =
            new Dictionary<string, List<KeyValuePair<string, PropertySpec>>>();
        private readonly DRAVEVIO.PCM.Data.ProjectDataServer projectDataServer;
        private readonly PCMNavigator navigator;
        private readonly PCMUserManagement userManagement = new PCMUserManagement();
        private readonly PCMConfigurationDataServer configurationDataServer = new PCMConfigurationDataServer();
        private readonly SCLImportTool sclImport = new SCLImportTool();
        private readonly PCMSCLHandler sclHandler;

        public PCMKernel(string productId, bool debugModeEnabled, Version frameVersion, string dataLocation, string projectName)
        {
            ProductID = productId;
            DebugModeEnabled = debugModeEnabled;
            PCMFrameVersion = frameVersion;
            PCMDataLocation = dataLocation;
            projectDataServer = new DRAVEVIO.PCM.Data.ProjectDataServer(projectName);
            navigator = new PCMNavigator(this);
            sclHandler = new PCMSCLHandler(sclImport);
        }

        public string ProductID { get; private set; }

        public bool DebugModeEnabled { get; private set; }

        public Version PCMFrameVersion { get; private set; }

        public string PCMDataLocation { get; private set; }

        public object ProjectDataServer
        {
            get { return projectDataServer; }
        }

        public IPCMNavigator Navigator
        {
            get { return navigator; }
        }

        public object GetToolDescriptorInstance(string toolName)
        {
            switch (toolName)
            {
                case "UMS":
                    return userManagement;
                case "SCLImport":
                    return sclImport;
                case "SCLHandler":
                    return sclHandler;
                default:
                    return null;
            }
        }

        public object GetServiceTool(string serviceName)
        {
            return serviceName == "ConfigurationDataServer" ? configurationDataServer : null;
        }

        public IPCMObjectType GetObjectTypeDescriptorInstance(string objectTypeName)
        {
            IPCMObjectType objectType;
            return objectTypeName != null && objectTypes.TryGetValue(objectTypeName, out objectType) ? objectType : null;
        }

        /// <summary>
        /// Registers (or replaces) the object type of that name. The caller initializes the object type
        /// (IPCMObjectType.Initialize) as a framework does after loading the plug-in.
        /// </summary>
        public void RegisterObjectType(string objectTypeName, IPCMObjectType objectType)
        {
            objectTypes[objectTypeName] = objectType;
        }

        /// <summary>
        /// Sets a property of the default table as the framework's property grid does: the value is set
        /// through the data object, which calls the object type's IPCMStructureHooks.PropertyChange.
        /// </summary>
        public void SetProperty(IPCMNavigatorStructureObject nso, string propertyName, object value)
        {
            SetProperty(nso, propertyName, DataStructureObject.DefaultTable, value);
        }

        /// <summary>Sets a property of a table (the PropertyChange hook runs).</summary>
        public void SetProperty(IPCMNavigatorStructureObject nso, string propertyName, string tableName, object value)
        {
            nso.Dso.SetPropertyValue(propertyName, DataStructureObject.Normalize(tableName), value);
        }

        /// <summary>
        /// A value of a data object in a structure has been set (by the property grid, a tool or an object
        /// type): as the framework does, the object type's IPCMStructureHooks.PropertyChange is called with
        /// the object's node in the active structure, else in the first structure holding it. A hook that
        /// sets a value itself is called again for that value; a hook that fails is logged (PCMToolException).
        /// </summary>
        internal void PropertyValueSet(DataStructureObject dso, string tableName, string propertyName, object oldValue, object newValue)
        {
            IPCMNavigatorStructureObject nso = navigator.ActiveStructure.GetObject(dso);
            foreach (IPCMNavigatorStructure structure in navigator.GetStructures())
            {
                if (nso != null)
                    break;
                nso = structure.GetObject(dso);
            }
            IPCMStructureHooks hooks = nso != null ? nso.PCMObjectType as IPCMStructureHooks : null;
            if (hooks == null)
                return;
            try
            {
                hooks.PropertyChange(tableName, propertyName, oldValue, newValue, nso);
            }
            catch (Exception e)
            {
                new PCMToolException(e);
            }
        }

        /// <summary>Declares a property every new object of the type gets (CreateObject).</summary>
        internal void DefineProperty(string objectTypeName, string tableName, PropertySpec spec)
        {
            List<KeyValuePair<string, PropertySpec>> templates;
            if (!propertyTemplates.TryGetValue(objectTypeName, out templates))
            {
                templates = new List<KeyValuePair<string, PropertySpec>>();
                propertyTemplates.Add(objectTypeName, templates);
            }
            templates.Add(new KeyValuePair<string, PropertySpec>(tableName, spec));
        }

        internal void AddDefinedProperties(DataStructureObject dso)
        {
            List<KeyValuePair<string, PropertySpec>> templates;
            if (propertyTemplates.TryGetValue(dso.ObjectTypeName, out templates))
            {
                foreach (KeyValuePair<string, PropertySpec> template in templates)
                    dso.CreatePropertySpec(template.Value.Copy(), template.Key);
            }
        }
    }

    /// <summary>
    /// An object type that only has a name and a kind: the framework's own types (bays, subnetworks,
    /// structure roots ...) and the types of objects whose plug-in is not registered.
    /// </summary>
    public class PlainObjectType : IPCMObjectType
    {
        public PlainObjectType(string name, DataStructureObjectType type)
        {
            Name = name;
            Type = type;
        }

        public string Name { get; private set; }

        public DataStructureObjectType Type { get; private set; }

        public string Caption
        {
            get { return Name; }
        }

        public string Description
        {
            get { return Name; }
        }

        public string Group
        {
            get { return Type.ToString(); }
        }

        public bool Visible
        {
            get { return true; }
        }

        public Image Icon
        {
            get { return null; }
        }

        public void Initialize(IPCMKernel kernel)
        {
        }

        public PCMVerbCollection GetVerbs(IPCMNavigatorStructureObject nso)
        {
            return new PCMVerbCollection();
        }

        public PropertyDescriptorCollection GetProperties(IPCMNavigatorStructureObject nso)
        {
            return PropertyDescriptorCollection.Empty;
        }
    }

    /// <summary>The user management tool.</summary>
    public class PCMUserManagement : IPCMUserManagement
    {
        public bool ShowWizards { get; set; }
    }

    /// <summary>A tool (e.g. the originator of a CDS resync).</summary>
    public class PCMTool : IPCMTool
    {
        public PCMTool(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }
    }
}
