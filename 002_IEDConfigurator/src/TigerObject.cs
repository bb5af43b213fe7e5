/*
 * Registers an IED object type with the host kernel and decides what the user is offered for a
 * selected navigator object: context-menu verbs, the list of tool names, accepted parent kinds and
 * a property handler. Initialize must run before most members, because ObjectTools, ObjectCreate
 * and the project event handlers read the stored kernel; the explicit interface Initialize also
 * creates the property handler. Verb and tool lists are rebuilt on every call from the kernel's
 * product ID, debug mode, frame version and the object's order code. The private helpers walk the
 * navigator tree up to the owning IED or protocol-bearing object, and derive install folders from
 * the assembly location.
 */
using System;
using System.IO;
using System.Text;
using System.CodeDom;
using System.Xml;
using System.Xml.XPath;
using System.Xml.Xsl;
using System.Xml.Schema;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Text.RegularExpressions;
using System.Runtime.InteropServices;

using DRAVEVIO.PCM.Data;
using DRAVEVIO.PCM.PCMInterfaces;
using DRAVEVIO.PCM.PCMInterfaces.Communication;
using DRAVEVIO.PCM.PCMInterfaces.Connectivity;
using DRAVEVIO.PCM.PCMInterfaces.Connectivity.MemoryHandling;
using DRAVEVIO.PCM.PCMInterfaces.Data.ParameterDataServer;
using DRAVEVIO.PCM.PCMInterfaces.Tools;
using DRAVEVIO.PCM.PCMInterfaces.Tools.MonitoringInterfaces;
using DRAVEVIO.PCM.PCMInterfaces.Tools.CRW;
using DRAVEVIO.PCM.PCMInterfaces.Tools.PST;
using DRAVEVIO.PCM.PCMInterfaces.Tools.DRInterfaces;
using DRAVEVIO.PCM.PCMInterfaces.Tools.IEDUM;
using DRAVEVIO.PCM.PCMInterfaces.Tools.SMTInterfaces;
using DRAVEVIO.PCM.PCMConfigurationWizard;
using DRAVEVIO.PCM.Utility;
using DRAVEVIO.PCM.Utility.Exceptions;
using DRAVEVIO.PCM.Utility.Logging;
using DRAVEVIO.PCM.ObjectTypes;

using DRAVEVIO.PCM.PCMInterfaces.CMTInterfaces;
using DRAVEVIO.PCM.Tools.ACTInterfaces;
using DRAVEVIO.PCM.Tools.LCT;

using DRAVEVIO.PCM.PCMInterfaces.Connectivity.CDS;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger;
using DRAVEVIO.FI.FaultRecordTool;
using DRAVEVIO.FI.Tiger.UpdateTool;
using DRAVEVIO.PCM.Tools.ICMInterfaces;
using DRAVEVIO.PCM.PCMInterfaces.Tools.SMTInterfaces.SMTCapability;

namespace DRAVEVIO.PCM.ObjectTypes.FI
{
    #region TigerObject
    public partial class TigerObject :
        GlobalizedObject,
        IPCMObjectType_v2,
        IPCMParameterForCommunicationBroker,
        IPCMLanguageMappingBroker,
        IPCMCDSTypeDataBroker,
        IPCMCDSDispatcherBroker,
        IPCMParameterDispatcherBrokerWithIedNso,
        IPCMParameterTypeDataBroker,
        IPCMSignalMonitoringDispatcherBroker,
        IPCMDRDispatcherBroker,
        IPCMConfigurationWizardBroker,
        IPCMGetLanguageMappedParameterDataBroker,
        IPCMMenuForCommunicationBroker,
        IPCMCommunicationMode_v2,
        IPCMLocalization_v3,
        IPCMPaDSMemoryHandling,
        IPCMCDSMemoryHandling,
        IPCMParameterTypeDataInterfaceVersionBroker,
        IPCMParameterDispatcherInterfaceVersionBroker,
        IPCMSMTCapabilityBroker,
        ILCTDispatcherBroker,
        ICMTBrokers,
        ISCLDispatcherBroker,
        ISCLTypeDataBroker,
        ICMBroker,
        IPCMTransactionDispatcherBroker,
        IIEDUMDispatcherBroker,
        IPCMProjectHooks,
        IPCMDocumentViewer,
        IPCMACTDispatcherBroker
    {
        /// <summary>
        /// Folder and file names for application-design data; APPLICATION_DESIGNS_PATH is appended
        /// by both description-directory helpers below to a folder found three levels above an
        /// assembly file.
        /// </summary>
        public const string
            APPLICATION_DESIGNS_PATH = "Application Designs",
            AD_FILE_PATH = "ad.xml",
            AD_RES_PATH = "ad";

        /// <summary>
        /// Number of setting groups, fixed at 5.
        /// </summary>
        private const int SETTINGGROUPCOUNT = 5;
        private const string DEFAULT_IED_NAME = "TIGER";
        private const string DEFAULT_IED_NAME2 = "BAY1";

        #region Private members

        /// <summary>
        /// Default IED type and revision, used until a property change or import replaces them.
        /// </summary>
        private Tiger.PropertyDescriptorsTiger.TigerType tigType = Tiger.PropertyDescriptorsTiger.TigerType.VER_A1;
        private Tiger.PropertyDescriptorsTiger.TigerRevision revisionTig =  Tiger.PropertyDescriptorsTiger.TigerRevision.VERSION_20;
        private string productTypeCodeTiger = "";
        private string orderCodeTiger = "";
        /// <summary>
        /// One importer instance, created with the object and shared by all calls on it.
        /// </summary>
        private Tiger.Import import = new Tiger.Import();

        /// <summary>
        /// Set by Initialize and overwritten in ObjectCreate's PreDoWork phase from the parent
        /// object's kernel; members that read it return null or fail while it is still null.
        /// </summary>
        private IPCMKernel kernel = null;
                
        /// <summary>
        /// Outer key is a navigator object Guid, inner key a second Guid mapped to a flag.
        /// </summary>
        private Dictionary<Guid, Dictionary<Guid, bool>> nsosWithSGs = new Dictionary<Guid, Dictionary<Guid, bool>>();
        //<IED, <LogicDevice, <Parameters>>>
        private Dictionary<Guid, Dictionary<string, List<IParameterTypeData>>> collectedParameters = new Dictionary<Guid, Dictionary<string, List<IParameterTypeData>>>();
        //<PcmKey, <SG nr> values
        private Hashtable activeSGParameters = new Hashtable();

        /// <summary>
        /// A Windows Forms timer raises its Tick on the UI thread, so anything it drives may touch
        /// navigator objects and dialogs directly.
        /// </summary>
        private System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer();

        /// <summary>
        /// Navigator objects kept between calls: one for the timer and one for the wizard that is
        /// currently active.
        /// </summary>
        private IPCMNavigatorStructureObject timerNso = null;
        private IPCMNavigatorStructureObject activeWizNso = null;

        /// <summary>
        /// Starts true.
        /// </summary>
        bool _isFinishClick = true; 
              
        /// <summary>
        /// Connectivity-package version text plus application-data version and build text; GetVerbs
        /// and ObjectTools clear appdata_version to an empty string on each call.
        /// </summary>
        private string connpackVersion = "3.0";
        private string appdata_version = "";
        private string connpackBuild = "";
        
        
        /// <summary>
        /// Starts with the report header, so any missing names appended later follow it on new
        /// lines.
        /// </summary>
        private string missingLocalizations = "\n**********\nFollowing stuff is missing from localization file: \n";
        /// <summary>
        /// Timing and loop counters, all starting at zero.
        /// </summary>
        private long fileReadTime = 0;
        private long extraMenuBuilding = 0;
        private long parameterTypeDataReading = 0;
        private long menuTypeDataReading = 0;
        private long parameterReaderReading = 0;
        private long menuBuilding = 0;
        private long parameterLooperCount = 0;
        private long parameterInnerLooperCount = 0;
        private long menuLooperCount = 0;
        private long menuInnerLooperCount = 0;
                
        /// <summary>
        /// Names of setting-group parameters, empty at start.
        /// </summary>
        private List<string> sgParameterNames = new List<string>();

        /// <summary>
        /// Two caches of application-design type data: an untyped Hashtable and a map from a Guid
        /// to a loaded XmlDocument.
        /// </summary>
        private Hashtable ht_ad_type_data = new Hashtable();

        /// <summary>
        /// Wizard, property collection and fault-record form are created lazily and start null.
        /// </summary>
        DRAVEVIO.PCM.PCMConfigurationWizard.PCMConfigurationWizard configWizard = null;
        private PropertyDescriptorCollection properties = null;
        /// <summary>
        /// Created only in the explicit IPCMObjectType.Initialize; the public GetProperties(nso)
        /// returns it, so it is null if only the public Initialize ran.
        /// </summary>
        private PropertyHandler propertyHandler = null;
        private DRAVEVIO.FI.FaultRecordTool.faultForm1 fault = null;
        private Dictionary<Guid, XmlDocument> ad_type_data_documents = new Dictionary<Guid, XmlDocument>();


        #endregion

        #region Constructor

        /// <summary>
        /// resourceManager must be static, because a base-constructor argument cannot refer to
        /// instance members; the base class uses it for the localized property labels.
        /// </summary>
        public TigerObject():base(resourceManager)
        {
        }
        #endregion

        #region IPCMObjectType Members

        #region Methods

        /// <summary>Initializes the object type plug-in.</summary>
        /// <param name="ker">PCM kernel.</param>
        public void Initialize(IPCMKernel ker)
        {
            // The kernel is stored first, since the cleanup call and the event subscriptions that
            // follow both depend on it.
            kernel = ker;
            this.RemoveOnce_PossiblePreviousSubTypeConfigurations();

            // The as-cast yields null unless the kernel's data server is the concrete
            // ProjectDataServer class, so the subscriptions require that class.
            ProjectDataServer pds = kernel.ProjectDataServer as ProjectDataServer;
            // Handlers run after a project is opened or closed, letting per-project state be
            // rebuilt or dropped.
            pds.OpenProjectPostEvent += pds_OpenProjectPostEvent;
            pds.CloseProjectPostEvent += pds_CloseProjectPostEvent;
        }
        #endregion

        #region Misc properties

        /// <summary>List of data servers this object type can use, if null all available</summary>
        [System.ComponentModel.Browsable(false)]
        public string[] DataServers
        {
            get { return null; }
        }

		#region Description
		/// <summary>Localization Strings Description</summary>
		[GlobalizedProperty("PrLbl_Description", Table = "Dyn_TigerObject.resx")]
		[LocalizableCategory("CaLbl_Appearance")]
        public string Description
        {
            get { return resourceManager.GetString("description"); }
        }
		#endregion

		#region Visible
        [System.ComponentModel.Browsable(false)]
        public bool Visible
        {
            get { return true; }
        }
		#endregion

		#region Caption
		/// <summary>Localization Strings Caption</summary>
		[LocalizableCategory("CaLbl_Appearance")]
		[GlobalizedProperty("PrLbl_Caption", Table = "Dyn_TigerObject.resx")]
        public string Caption
        {
            get { return resourceManager.GetString("caption"); }
        }

        #endregion

		#endregion

		#region Verbs

        //Properties' grid
        PropertyDescriptorCollection IPCMObjectType.GetProperties(IPCMNavigatorStructureObject nso)
        {
            // Caches the base class's property descriptors in the properties field on each call
            // and returns that same collection.
            this.properties = base.GetProperties();
            return properties; 
        }

        #region GetVerbs
        /// <summary>
        /// Builds a fresh verb collection per call. The wizard verb appears only in debug mode for
        /// the two product IDs tested here, but always for any other product. Every debug-only verb
        /// comes after the wizard and IED-name verbs, and the update and fault-record verbs depend
        /// on product, frame version and order code.
        /// </summary>
        public PCMVerbCollection GetVerbs(IPCMNavigatorStructureObject nso)
        {
            PCMVerbCollection vc = new PCMVerbCollection();
            // Cleared on each menu build, as ObjectTools also does.
            this.appdata_version = "";
            PCMVerb wizard;


            if (nso.Kernel.ProductID == "PCM600" || nso.Kernel.ProductID == "PCMFRAME")
            {
                if (nso.Kernel.DebugModeEnabled)
                {
                    wizard = new PCMVerb(resourceManager.GetString("wizardname"));
                    wizard.Click += new PCMVerbEventHandler(wizard_Click);
                    vc.Add(wizard);
                }
            }
            else
            {
                wizard = new PCMVerb(resourceManager.GetString("wizardname"));
                wizard.Click += new PCMVerbEventHandler(wizard_Click);
                vc.Add(wizard);

            }
            if (nso.Kernel.DebugModeEnabled)
            {

                PCMVerb collector = new PCMVerb("Populate CDS");
                collector.Click += new PCMVerbEventHandler(addHWModules_Click);
                vc.Add(collector);
            }

            if (nso.Kernel.DebugModeEnabled)
            {
                PCMVerb debugCDSTypeData = new PCMVerb("Get CDS typedata");
                debugCDSTypeData.Click += new PCMVerbEventHandler(getProps_Click);
                vc.Add(debugCDSTypeData);
            }


            
            // The IED-name verb is offered for every product except the one whose ID matches this
            // string, compared without regard to case.
            if(string.Compare(nso.Kernel.ProductID, "COM600", StringComparison.InvariantCultureIgnoreCase) != 0)
            {
            PCMVerb setSCLTechnicalKey=new PCMVerb(resourceManager.GetString("mnuSetIEDName"));
                setSCLTechnicalKey.Click+=new PCMVerbEventHandler(setSCLTechnicalKey_Click);
                vc.Add(setSCLTechnicalKey);
            }

            if (nso.Kernel.ProductID == "PCM600" || nso.Kernel.ProductID == "PCMFRAME")
            {
                // True for any major version above 2, and for 2.x with minor at least 2: 2.1 gives
                // false, 2.2 and 3.0 give true. A major version of 1 is always false.
                if (nso.Kernel.PCMFrameVersion.Major > 2 || (nso.Kernel.PCMFrameVersion.Major >=2 && nso.Kernel.PCMFrameVersion.Minor >= 2))
                {
                    PCMVerb updateVerb = new PCMVerb(resourceManager.GetString("mnuUpdateIED"));
                    updateVerb.Click += new PCMVerbEventHandler(updateVerb_Click);
                    vc.Add(updateVerb);
                }

                // The fault-record verb needs an OrderCode property with a non-null value; the
                // value is cast to string.
                if (nso.Dso.HasProperty("OrderCode") && nso.Dso.GetPropertyValue("OrderCode") != null)
                {
                    string orderCode = (string)nso.Dso.GetPropertyValue("OrderCode");
                    string ordercode23ch = "";
                    // Reads the single character at index 17, the eighteenth; codes of 17
                    // characters or fewer leave it empty, so no fault verb is added.
                    if (orderCode.Length > 17)
                    {
                        ordercode23ch = orderCode.Substring(17, 1);
                    }
                    // Only the letter D at that position, together with frame version 2.2 or
                    // later, adds the fault-record tool.
                    if (ordercode23ch.Equals("D"))
                    {
                        if (nso.Kernel.PCMFrameVersion.Major > 2 || (nso.Kernel.PCMFrameVersion.Major >= 2 && nso.Kernel.PCMFrameVersion.Minor >= 2))
                        {
                            PCMVerb faultVerb = new PCMVerb("Fault Record Tool");
                            faultVerb.Click += new PCMVerbEventHandler(faultVerb_Click);
                            vc.Add(faultVerb);
                        }
                    }
                }
            }

            // The remaining verbs (type-data import, read and write tests, layout load and save)
            // are added only in debug mode.
            if (nso.Kernel.DebugModeEnabled)
            {
                PCMVerb typeDataImporter = new PCMVerb("Add Type Data");
                typeDataImporter.Click += new PCMVerbEventHandler(typeDataImporter_Click);
                vc.Add(typeDataImporter);
            }

            if (nso.Kernel.DebugModeEnabled)
            {
                PCMVerb gdeverb_in = new PCMVerb("GDE Read Test");
                gdeverb_in.Click += new PCMVerbEventHandler(gde_debugger_Click);
                vc.Add(gdeverb_in);


                PCMVerb gdeverb_out = new PCMVerb("GDE Write Test");
                gdeverb_out.Click += new PCMVerbEventHandler(gde_debugger2_Click);
                vc.Add(gdeverb_out);
            }

            if (nso.Kernel.DebugModeEnabled)
            {
                PCMVerb load_layout = new PCMVerb("Load ACT layout..");
                load_layout.Click += new PCMVerbEventHandler(act_layout_load_Click);
                vc.Add(load_layout);

                PCMVerb save_layout = new PCMVerb("Save ACT layout..");
                save_layout.Click += new PCMVerbEventHandler(act_layout_save_Click);
                vc.Add(save_layout);
            }            
           
            return vc;
        }

        #endregion
        #endregion
        #region IPCMObjectType Members

        [System.ComponentModel.Browsable(false)]
        public string Name
        {
            get { return "REF615"; }
        }

        [System.ComponentModel.Browsable(false)]
        [PCMPropertyAppendContent(true)]
        public string[] ObjectTools
        {
            // Returns tool names for the active structure: only the LN wizard for the LN
            // structure, a list keyed by order-code version for the IED structure, and null for
            // any other structure or when no kernel is stored yet. Note that reading this property
            // also clears appdata_version.
            get 
            {
                this.appdata_version = "";
                if (this.kernel != null)
                {
                    if (this.kernel.Navigator.ActiveStructure.StructureType == DRAVEVIO.PCM.Data.EnumTypes.DataStructureType.PCMLN)
                    {
                        return new string[1]{"LNWizard"}; 
                    }
                    else if (this.kernel.Navigator.ActiveStructure.StructureType == DRAVEVIO.PCM.Data.EnumTypes.DataStructureType.PCMIED)
                    {

                        string ordercode = "";
                        // If the order code cannot be read, ordercode stays empty and the
                        // catch-all branch below is taken.
                        try
                        {
                            ordercode = Tiger.ConPackUtilities.ConPackUtilities.GetOrderCodeVersion(kernel.Navigator.ActiveStructure.SelectedObject);
                        }
                        catch{}

                        Version kernelVersion = this.kernel.PCMFrameVersion;
                        // Code XA gets the same seven tools whether or not debug mode is on.
                        if (ordercode == "XA")
                        {
                            return new string[7]{"PST", "Signal Monitoring", "DRHToolPCM600", "SMT","CommunicationManagmentTool","IedUmConfigurationTool", "CMTFor61850"};
                        }
                        else if (ordercode == "XB")
                        {
                            // For XB, debug mode adds ICM; outside debug mode both frame-version
                            // branches give the same seven tools.
                            if (this.kernel.DebugModeEnabled)
                            {
                                return new string[] { "PST", "Signal Monitoring", "DRHToolPCM600", "ICM", "SMT", "CommunicationManagmentTool", "IedUmConfigurationTool", "CMTFor61850" };
                            }
                            else
                            {
                                if (kernelVersion.Major > 2 || (kernelVersion.Major >= 2 && kernelVersion.Minor >= 8))
                                {
                                    return new string[] { "PST", "Signal Monitoring", "DRHToolPCM600", "SMT", "CommunicationManagmentTool", "IedUmConfigurationTool", "CMTFor61850" };
                                }
                                else
                                {
                                    return new string[] { "PST", "Signal Monitoring", "DRHToolPCM600", "SMT", "CommunicationManagmentTool", "IedUmConfigurationTool", "CMTFor61850" };
                                }
                            }
                        }
                        else if (ordercode == "XC")
                        {
                            // For XC, debug mode adds ICM and ACTMain to the seven base tools;
                            // outside debug mode both version branches give the base seven.
                            if (this.kernel.DebugModeEnabled)
                            {
                                return new string[] { "PST", "Signal Monitoring", "DRHToolPCM600", "ICM", "ACTMain", "SMT", "CommunicationManagmentTool", "IedUmConfigurationTool", "CMTFor61850" };
                            }
                            else
                            {
                                if (kernelVersion.Major > 2 || (kernelVersion.Major >= 2 && kernelVersion.Minor >= 8))
                                {
                                    return new string[] { "PST", "Signal Monitoring", "DRHToolPCM600", "SMT", "CommunicationManagmentTool", "IedUmConfigurationTool", "CMTFor61850" };
                                }
                                else
                                {
                                    return new string[] { "PST", "Signal Monitoring", "DRHToolPCM600", "SMT", "CommunicationManagmentTool", "IedUmConfigurationTool", "CMTFor61850" };
                                }
                            }
                        }
                        else
                        {
                            // Any other code: debug mode gives all ten tools. Without debug mode,
                            // frame 2.8 or later adds ACTMain and GDE to the base seven, while 2.7
                            // or any 1.x gets only the base seven.
                            if (this.kernel.DebugModeEnabled)
                            {
                                return new string[] { "PST", "Signal Monitoring", "DRHToolPCM600", "ICM", "ACTMain", "SMT", "GDE", "CommunicationManagmentTool", "IedUmConfigurationTool", "CMTFor61850" };
                            }
                            else
                            {
                                // Same check as before with a minor threshold of 8: 2.8 and 3.0
                                // pass, 2.7 does not.
                                if (kernelVersion.Major > 2 || (kernelVersion.Major >= 2 && kernelVersion.Minor >= 8))
                                {
                                    return new string[] { "PST", "Signal Monitoring", "DRHToolPCM600", "ACTMain", "SMT", "GDE", "CommunicationManagmentTool", "IedUmConfigurationTool", "CMTFor61850" };
                                }
                                else
                                {
                                    return new string[] { "PST", "Signal Monitoring", "DRHToolPCM600", "SMT", "CommunicationManagmentTool", "IedUmConfigurationTool", "CMTFor61850" };
                                }
                            }                            
                        }                        
                    }
                    else return null;
                }
                else return null;
            }
        }

        [System.ComponentModel.Browsable(false)]
        public DRAVEVIO.PCM.Data.EnumTypes.DataStructureObjectType Type
        {
            // Objects of this type always sit in the tree as IED objects.
            get { return DRAVEVIO.PCM.Data.EnumTypes.DataStructureObjectType.IED; }
        }

        public string GetMemberObjectType(IPCMNavigatorStructureObject nso)
        {
            //SGs for CDS are created directly to IED nso
            return "IED";
        }        

        [System.ComponentModel.Browsable(false)]
        public bool ParentControlByTypeEnabled
        {
            get
            {
                // Both parent-control flags are constant true, so parent checks by type and by
                // name stay enabled.
                return true;
            }
        }

        [System.ComponentModel.Browsable(false)]
        public bool ParentControlByNameEnabled
        {
            get
            {
                return true;
            }
        }

        [System.ComponentModel.Browsable(false)]
        public string Group
        {
            get { return resourceManager.GetString("group"); }
        }

        [System.ComponentModel.Browsable(false)]
        public System.Drawing.Image Icon
        {
            get
            {
                // Takes the assembly's folder and goes up two more levels: for C:\A\B\C\x.dll the
                // folder is C:\A\B\C, its parent is C:\A\B and that parent's parent is C:\A, so
                // the icon is read from C:\A\Tiger.ico. Image.FromFile throws if the file is
                // absent.
                string pcmFrame = Directory.GetParent(Path.GetDirectoryName(this.GetType().Assembly.Location)).Parent.FullName;
                return Image.FromFile(Path.Combine(pcmFrame, "Tiger.ico"));
            }
        }

        public DRAVEVIO.PCM.Data.EnumTypes.DataStructureObjectType[] GetAcceptedParentsByType(DRAVEVIO.PCM.Data.EnumTypes.DataStructureType dst)
        {
            // In the LN structure only a Substation can be a parent; in the IED structure a Bay or
            // a VoltageLevel can. Any other structure gets null.
            if (dst.Equals(DRAVEVIO.PCM.Data.EnumTypes.DataStructureType.PCMLN))
            {
                return new DRAVEVIO.PCM.Data.EnumTypes.DataStructureObjectType[1] { DRAVEVIO.PCM.Data.EnumTypes.DataStructureObjectType.Substation };
            }
            else if (dst.Equals(DRAVEVIO.PCM.Data.EnumTypes.DataStructureType.PCMIED))
            {
                return new DRAVEVIO.PCM.Data.EnumTypes.DataStructureObjectType[2] { DRAVEVIO.PCM.Data.EnumTypes.DataStructureObjectType.Bay, DRAVEVIO.PCM.Data.EnumTypes.DataStructureObjectType.VoltageLevel  };
            }
            else return null;            
        }

        public string[] GetAcceptedParentsByName(DRAVEVIO.PCM.Data.EnumTypes.DataStructureType dst)
        {
            // The same three parent names are returned whatever structure type is passed.
            return new string[]{"IEC61850 Subnetwork", "Bay", "IEDGroup"};
        }

        #endregion

        #endregion

        #region IPCMStructureHooks Members

        void IPCMObjectType.Initialize(IPCMKernel kernel)
        {
            // The public Initialize runs first, so the kernel is set and the project events are
            // hooked before the property handler is built from the same kernel.
            this.Initialize(kernel);
            this.propertyHandler = new PropertyHandler(kernel);
        }

        public object GetProperties(IPCMNavigatorStructureObject nso)
        {
            // Returns the shared handler, not a collection built per object; the nso argument is
            // ignored.
            return this.propertyHandler;
        }

        public void ObjectCaptionChange(IPCMNavigatorStructureObject selectedNso, string currentCaption, string newCaption)
        {
        }

        ////<summary>This method handles the propertyChange event.</summary>
        public void PropertyChange(string tableName, string propertyName, object oldPropertyValue, object newPropertyValue, IPCMNavigatorStructureObject selectedNso)
        {



            // Only IEDType changes are handled. A value that is not yet the enum type, for example
            // the string "ver_a1", is matched against the enum names without regard to case,
            // parsed, and written back as a typed enum value. An enum-typed value is instead
            // mirrored as text into SCLIedType.
            if (propertyName == "IEDType")
            {
                if (newPropertyValue.GetType() != typeof(Tiger.PropertyDescriptorsTiger.TigerType))
                {
                    object tigerType = null;
                    bool isvalid = false;

                    // Stops at the first name that matches, so the parse call below always gets a
                    // valid name.
                    foreach (string tigertype in System.Enum.GetNames(typeof(Tiger.PropertyDescriptorsTiger.TigerType)))
                    {
                        if (tigertype.ToUpperInvariant().Equals(newPropertyValue.ToString().ToUpperInvariant()))
                        {
                            tigerType = System.Enum.Parse(typeof(Tiger.PropertyDescriptorsTiger.TigerType), tigertype, true);
                            isvalid = true;
                            break;
                        }
                    }
                    if(isvalid)
                    {
                        selectedNso.Dso.SetPropertyValue(propertyName, tableName, tigerType);
                    }
                    else
                    {
                        // An unmatched value builds an error message from the value and two
                        // localized strings, then resets the property to the default value from
                        // its spec.
                        new PCMToolException(newPropertyValue.ToString() + resourceManager.GetString("isNotValidPropertyFor") + resourceManager.GetString("IEDType"),Category.Error);
                        // Any failure during the reset, such as a missing spec, is swallowed,
                        // leaving the property as it was.
                        try
                        {
                            selectedNso.Dso.SetPropertyValue(propertyName, tableName, selectedNso.Dso.GetPropertySpec(propertyName).DefaultValue);
                        }
                        catch
                        {
                        }
                    }

                }
                else
                {
                    // The property is written only when the object already has SCLIedType; nothing
                    // is added otherwise.
                    if (selectedNso.Dso.HasProperty("SCLIedType"))
                        selectedNso.Dso.SetPropertyValue("SCLIedType", newPropertyValue.ToString());
                }
            }
        }

        public void ObjectDelete(IPCMNavigatorStructureObject parentNso, IPCMNavigatorStructureObject sentencedToDeathNso, HookPhase phase)
        {

        }
        public void ObjectCreate(IPCMNavigatorStructureObject parentNso, IPCMNavigatorStructureObject newNso, HookPhase phase)
        {
            // PreDoWork caches the parent's kernel so that PostDoWork can use it even if
            // Initialize never ran on this instance.
            if (phase == HookPhase.PreDoWork)
            {
                this.kernel = parentNso.Kernel;
            }
            else if (phase == HookPhase.PostDoWork)
            {
                // The tool looked up under the name UMS is cast to the user-management interface;
                // its ShowWizards flag decides whether the wizard opens on its own.
                IPCMUserManagement umg = (IPCMUserManagement)(this.kernel.GetToolDescriptorInstance("UMS"));

                if (umg.ShowWizards)
                {
                    if (string.Compare(parentNso.Kernel.ProductID, "COM600", StringComparison.InvariantCultureIgnoreCase) != 0)
                    {
                        // The wizard is launched directly for the new object with a null sender,
                        // just as if its verb had been clicked; the same product-ID exclusion
                        // applies as for the IED-name verb.
                        wizard_Click(null, new PCMVerbEventArgs(newNso));
                    }
                }
            }           
        }
        public void ObjectCopy(IPCMNavigatorStructureObject sourceNso, IPCMNavigatorStructureObject newParentNso, IPCMNavigatorStructureObject newNso, HookPhase phase)
        {

        }
        public void ObjectMove(IPCMNavigatorStructureObject toBeMovedNso, IPCMNavigatorStructureObject sourceParentNso, IPCMNavigatorStructureObject targetParentNso, HookPhase phase)
        {

        }
        public void ObjectInsert(IPCMNavigatorStructureObject toBeMovedNso, IPCMNavigatorStructureObject sourceParentNso, IPCMNavigatorStructureObject targetParentNso, HookPhase phase)
        {

        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Sets the browsable attribute
        /// </summary>
        /// <param name="ps">any</param>
        /// <param name="yes">any</param>
        private static void SetBrowsableAttribute(PropertySpec ps, bool yes)
        {
            // Replaces only the first BrowsableAttribute in the spec's attribute array with the
            // shared Yes or No instance; if the array holds none, nothing is added and visibility
            // stays unchanged.
            for(int i = 0; i < ps.Attributes.Length; i++)
            {
                if (ps.Attributes[i].GetType() == typeof(BrowsableAttribute))
                {
                    ps.Attributes[i] = yes ? BrowsableAttribute.Yes : BrowsableAttribute.No;
                    break;
                }
            }
        }

        /// <summary>
        /// Reads ObjectTools twice, and each read re-queries the kernel and clears appdata_version.
        /// Returns true when any name equals ACTMain ignoring case, and false when the list is
        /// null.
        /// </summary>
        private bool CheckACTAvailabilityInTools()
        {
            string actName = "ACTMain";
            if (ObjectTools != null)
            {
                foreach (string temp in ObjectTools)
                {
                    if (temp.Equals(actName, StringComparison.InvariantCultureIgnoreCase))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Resolves the installed assembly of the owning IED's object type and returns the
        /// Application Designs folder three levels above the assembly file. Any failure, including
        /// a selection with no parent IED, yields an empty string rather than an exception.
        /// </summary>
        private string GetDescriptionFileDirectory(IPCMNavigatorStructureObject nso)
        {
            string fileDirectory = "";
            string descFilePath = "";

            try
            {
                //get the full path of the ied database directory
                fileDirectory = nso.Kernel.GetObjectTypeDescriptorInstance(GetParentIEDNso(nso).PCMObjectType.Name).GetType().Assembly.Location.ToString();
                // GetParent of the file path gives its folder; two more Parent steps go up two
                // levels. For C:\A\B\C\x.dll the result is C:\A.
                fileDirectory = Directory.GetParent(fileDirectory).Parent.Parent.FullName;
                descFilePath = Path.Combine(fileDirectory, APPLICATION_DESIGNS_PATH);

            }
            catch
            {
            }

            return descFilePath;            
        }

        /// <summary>
        /// Same derivation as GetDescriptionFileDirectory but from this class's own assembly, with
        /// no navigator lookup; it also returns an empty string on failure.
        /// </summary>
        private string GetThisDescriptionFileDirectory()
        {
            string fileDirectory = "";
            string descFilePath = "";

            try
            {
                //get the full path of the ied database directory
                fileDirectory = this.GetType().Assembly.Location.ToString();
                fileDirectory = Directory.GetParent(fileDirectory).Parent.Parent.FullName;
                descFilePath = Path.Combine(fileDirectory, APPLICATION_DESIGNS_PATH);

            }
            catch
            {
            }

            return descFilePath;
        }


        /// <summary>
        /// Walks up from the selection until an IED object is found, returning the selection itself
        /// if it is an IED. Returns null when the walk runs out of parents or reaches the
        /// plant-structure root, and also on any exception thrown by the navigator.
        /// </summary>
        private IPCMNavigatorStructureObject GetParentIEDNso(IPCMNavigatorStructureObject selectedNso)
        {
            IPCMNavigatorStructureObject nso = selectedNso;

            try
            {
                while (!((int)nso.Dso.DataStructureObjectType == (int)DRAVEVIO.PCM.Data.EnumTypes.DataStructureObjectType.IED))
                {
                    nso = nso.GetParent();

                    // The plant-structure root marks the top of the walk, so an IED is never
                    // looked for above it.
                    if (nso == null || nso.Dso.DataStructureObjectType == DRAVEVIO.PCM.Data.EnumTypes.DataStructureObjectType.PlantStructure)
                    {
                        nso = null;
                        break;
                    }
                }
            }
            catch 
            {
                nso = null;
            }

            return nso;
        }

        /// <summary>
        /// Finds the protocol name for an object. Outside the LN structure the object is first
        /// mapped into the first LN structure found; if its data object is not valid for that
        /// structure, or the mapping throws, IEC61850 is returned. The walk then goes up to the
        /// first object holding ProtocolName, and gives an empty string on reaching the plant
        /// structure or the top.
        /// </summary>
        private string GetProtocol(IPCMNavigatorStructureObject nso)
        {
            IPCMNavigatorStructureObject parent = null;
            string pro = "";
           
            if (!nso.Kernel.Navigator.ActiveStructure.StructureType.Equals(DRAVEVIO.PCM.Data.EnumTypes.DataStructureType.PCMLN))
            {
                // Searches every navigator structure and keeps the first LN one; if there is none,
                // ied_str stays null and the GetObject call below throws into the catch.
                IPCMNavigatorStructure[] str = nso.Kernel.Navigator.GetStructures();              
                IPCMNavigatorStructure ied_str = null;
                foreach (IPCMNavigatorStructure structure in str)
                {
                    if (structure.StructureType.Equals(DRAVEVIO.PCM.Data.EnumTypes.DataStructureType.PCMLN))
                    {
                        ied_str = structure;
                        break;
                    }
                }
                try
                {
                    //check that datasource is valid for the structure
                    if (((DRAVEVIO.PCM.Data.DataStructureObject)nso.Dso).DataStructureTypeCollection.Contains(DRAVEVIO.PCM.Data.EnumTypes.DataStructureType.PCMLN))
                    {
                        // Finds the same data object's node inside the LN structure, so the
                        // protocol walk uses that structure's parent chain.
                        parent = ied_str.GetObject(nso.Dso);
                    }
                    else
                        return "IEC61850";

                }
                catch
                {
                    return "IEC61850";
                }
            }
            else
                parent = nso;

            while (parent!=null)
            {
                if (parent.Dso.DataStructureObjectType.Equals(DRAVEVIO.PCM.Data.EnumTypes.DataStructureObjectType.PlantStructure))
                {
                    break;
                }
                // The nearest ancestor wins: the first object found with the property ends the
                // walk even if its value is null.
                if (parent.Dso.HasProperty("ProtocolName"))
                {
                    pro = (string)parent.Dso.GetPropertyValue("ProtocolName");
                    break;
                }
                parent = parent.GetParent();
            }
            return pro;
        }      

        /// <summary>
        /// Returns the folder holding this assembly, or the folder two levels above it when its
        /// parent folder is named PCMFrame (ignoring case). For example, C:\X\PCMFrame\Bin\x.dll
        /// gives C:\X, while C:\X\Bin\x.dll gives C:\X\Bin.
        /// </summary>
        private string GetConPackRootDirectory()
        {
            string rootpath = "";
            //get root path first            
            rootpath = Path.GetDirectoryName(this.GetType().Assembly.Location);
            if(String.Compare(Directory.GetParent(rootpath).Name, "PCMFrame",StringComparison.InvariantCultureIgnoreCase)==0)
                rootpath = Directory.GetParent(rootpath).Parent.FullName;

            return rootpath;
        }
        #endregion
    }
    #endregion
}
