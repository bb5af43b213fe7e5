/*
 * Part of the TigerObject partial class: it handles project lifecycle hooks and builds the list of
 * documents and helper tools offered for a navigator object. Every project hook here is an empty
 * body except ProjectOpen. In the DEFAULT phase, ProjectOpen subscribes to the configuration data
 * server's resync event. It then updates every project container whose object type carries this
 * plug-in's name. GetDocumentVerbs finds a documentation folder two levels above the plug-in
 * assembly, chosen by the object's language and standard, and adds one verb per manual it finds.
 * It then appends verbs for two helper executables, with command arguments built from the
 * technical manual path or the object's order code. Both methods use the class's kernel,
 * resourceManager and connpackVersion members.
 */
using System;
using System.Windows.Forms;
using DRAVEVIO.PCM.PCMInterfaces;
using DRAVEVIO.PCM.PCMInterfaces.Tools;
using DRAVEVIO.PCM.PCMInterfaces.CMTInterfaces;
using DRAVEVIO.PCM.PCMInterfaces.Data.ParameterDataServer;
using DRAVEVIO.PCM.PCMInterfaces.Tools.CRW;
using DRAVEVIO.PCM.PCMInterfaces.Tools.DRInterfaces;
using DRAVEVIO.PCM.PCMInterfaces.Tools.IEDUM;
using DRAVEVIO.PCM.PCMInterfaces.Tools.MonitoringInterfaces;
using DRAVEVIO.PCM.PCMInterfaces.Tools.PST;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities;
using DRAVEVIO.PCM.Tools.ACTInterfaces;
using DRAVEVIO.PCM.Tools.ICMInterfaces;
using DRAVEVIO.PCM.Tools.LCT;
using DRAVEVIO.PCM.Utility.Exceptions;
using DRAVEVIO.PCM.Utility.Logging;
using DRAVEVIO.PCM.PCMInterfaces.Tools.SMTInterfaces.SMTCapability;

namespace DRAVEVIO.PCM.ObjectTypes.FI
{
    /// <summary>
    /// This is the the TigerObjectTypeServer of the plug-in.
    /// </summary>
    public partial class TigerObject : GlobalizedObject, IPCMObjectType_v2,
        DRAVEVIO.PCM.PCMInterfaces.IPCMObjectType,
        DRAVEVIO.PCM.PCMInterfaces.IPCMStructureHooks,
        System.IDisposable,
        DRAVEVIO.PCM.PCMInterfaces.Connectivity.MemoryHandling.IPCMCDSMemoryHandling,
        DRAVEVIO.PCM.PCMInterfaces.Connectivity.MemoryHandling.IPCMPaDSMemoryHandling,
        DRAVEVIO.PCM.PCMInterfaces.Tools.PST.IPCMParameterDispatcherBrokerWithIedNso,
        DRAVEVIO.PCM.PCMInterfaces.Data.ParameterDataServer.IPCMParameterTypeDataBroker,
        DRAVEVIO.PCM.PCMInterfaces.Data.ParameterDataServer.IPCMParameterTypeDataInterfaceVersionBroker,
        DRAVEVIO.PCM.PCMInterfaces.Tools.MonitoringInterfaces.IPCMSignalMonitoringDispatcherBroker,
        DRAVEVIO.PCM.PCMInterfaces.Tools.DRInterfaces.IPCMDRDispatcherBroker,
        DRAVEVIO.PCM.PCMConfigurationWizard.IPCMConfigurationWizardBroker,
        DRAVEVIO.PCM.ObjectTypes.IPCMParameterForCommunicationBroker,
        DRAVEVIO.PCM.ObjectTypes.IPCMLanguageMappingBroker,
        DRAVEVIO.PCM.PCMInterfaces.Tools.PST.IPCMParameterDispatcherInterfaceVersionBroker,
        DRAVEVIO.PCM.Tools.ACTInterfaces.IPCMACTDispatcherBroker,
        DRAVEVIO.PCM.PCMInterfaces.Connectivity.CDS.IPCMCDSDispatcherBroker,
        DRAVEVIO.PCM.PCMInterfaces.Connectivity.CDS.IPCMCDSTypeDataBroker,
        DRAVEVIO.PCM.PCMInterfaces.Communication.IPCMCommunicationMode_v2,
        DRAVEVIO.PCM.Tools.LCT.ILCTDispatcherBroker,
        DRAVEVIO.PCM.PCMInterfaces.CMTInterfaces.ICMTBrokers,
        DRAVEVIO.PCM.PCMInterfaces.Connectivity.ISCLDispatcherBroker,
        DRAVEVIO.PCM.PCMInterfaces.Connectivity.ISCLTypeDataBroker,
        DRAVEVIO.PCM.PCMInterfaces.Tools.CRW.IPCMTransactionDispatcherBroker,
        DRAVEVIO.PCM.PCMInterfaces.Tools.IEDUM.IIEDUMDispatcherBroker,
        DRAVEVIO.PCM.PCMInterfaces.IPCMProjectHooks,
        DRAVEVIO.PCM.Tools.ICMInterfaces.ICMBroker,
        DRAVEVIO.PCM.PCMInterfaces.Tools.IPCMDocumentViewer,
        DRAVEVIO.PCM.ObjectTypes.IPCMGetLanguageMappedParameterDataBroker,
        DRAVEVIO.PCM.ObjectTypes.IPCMMenuForCommunicationBroker,
        DRAVEVIO.PCM.PCMInterfaces.IPCMLocalization_v3,
        DRAVEVIO.PCM.PCMInterfaces.IPCMLocalization_v2,
        DRAVEVIO.PCM.PCMInterfaces.IPCMLocalization,
        DRAVEVIO.PCM.PCMInterfaces.Tools.SMTInterfaces.SMTCapability.IPCMSMTCapabilityBroker
    {
        #region Operations

        /// <summary>
        /// Occurs when an project copy is executed in relation to the type.
        /// </summary>
        /// <param name="sourceServerName">Name of the source server.</param>
        /// <param name="sourceProjectName">Name of the source project.</param>
        /// <param name="sourceProjectGuidValue">The source project unique identifier.</param>
        /// <param name="targetServerName">Name of the target server.</param>
        /// <param name="targetProjectName">Name of the target project.</param>
        /// <param name="targetProjectGuidValue">The target project unique identifier.</param>
        /// <param name="phase">execution phase.</param>
        public void ProjectCopy(string sourceServerName, string sourceProjectName, string sourceProjectGuidValue, string targetServerName, string targetProjectName,
            string targetProjectGuidValue, DRAVEVIO.PCM.PCMInterfaces.HookPhase phase)
        {
        }

        /// <summary>
        /// Occurs when an project created in relation to the type.
        /// </summary>
        /// <param name="serverName">Name of the server.</param>
        /// <param name="projectName">Name of the project.</param>
        /// <param name="projectGuidValue">The project unique identifier.</param>
        /// <param name="phase">execution phase.</param>
        public void ProjectCreate(string serverName, string projectName, string projectGuidValue, DRAVEVIO.PCM.PCMInterfaces.HookPhase phase)
        {
        }

        /// <summary>
        /// Occurs when a project delete is executed in relation to the type.
        /// </summary>
        /// <param name="serverName">Name of the server.</param>
        /// <param name="projectName">Name of the project.</param>
        /// <param name="projectGuidValue">The project unique identifier.</param>
        /// <param name="phase">execution phase.</param>
        public void ProjectDelete(string serverName, string projectName, string projectGuidValue, DRAVEVIO.PCM.PCMInterfaces.HookPhase phase)
        {
        }

        /// <summary>
        /// Occurs when a project export is executed in relation to the type.
        /// </summary>
        /// <param name="dataLocation">The data location.</param>
        /// <param name="serverName">Name of the server.</param>
        /// <param name="projectName">Name of the project.</param>
        /// <param name="projectGuidValue">The project unique identifier.</param>
        public void ProjectExport(string dataLocation, string serverName, string projectName, string projectGuidValue)
        {
        }

        /// <summary>
        /// Occurs when a project import is executed in relation to the type.
        /// </summary>
        /// <param name="dataLocation">The data location.</param>
        /// <param name="serverName">Name of the server.</param>
        /// <param name="projectName">Name of the project.</param>
        /// <param name="projectGuidValue">The project unique identifier.</param>
        public void ProjectImport(string dataLocation, string serverName, string projectName, string projectGuidValue)
        {
        }

        /// <summary>
        /// Occurs when a project move is executed in relation to the type.
        /// </summary>
        /// <param name="sourceServerName">Name of the source server.</param>
        /// <param name="targetServerName">Name of the target server.</param>
        /// <param name="projectName">Name of the project.</param>
        /// <param name="projectGuidValue">The project unique identifier.</param>
        /// <param name="phase">execution phase.</param>
        public void ProjectMove(string sourceServerName, string targetServerName, string projectName, string projectGuidValue, DRAVEVIO.PCM.PCMInterfaces.HookPhase phase)
        {
        }

        /// <summary>
        /// Occurs when a project open is executed in relation to the type.
        /// </summary>
        /// <param name="serverName">Name of the server.</param>
        /// <param name="projectName">Name of the project.</param>
        /// <param name="projectGuidValue">The project unique identifier.</param>
        /// <param name="phase">execution phase.</param>
        public void ProjectOpen(string serverName, string projectName, string projectGuidValue, DRAVEVIO.PCM.PCMInterfaces.HookPhase phase)
        {
            // All work happens in the DEFAULT phase only, so any other HookPhase value passed by
            // the host returns without subscribing or touching any container.
            if (phase == HookPhase.DEFAULT)
            {
                IPCMNavigatorStructureObject connUnitRootNso = null;
                System.Collections.Generic.List<IPCMNavigatorStructureObject> connUnitInstNsos = new System.Collections.Generic.List<IPCMNavigatorStructureObject>();

                // The configuration data server is looked up by its service name and cast
                // directly, so the cast fails with an exception if the kernel returns an object of
                // another type.
                DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.IPCMConfigurationDataServer cds = (DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.IPCMConfigurationDataServer)kernel.GetServiceTool("ConfigurationDataServer");
                // The handler is attached before the containers are updated, so resync events
                // raised while the loop below runs already reach cds_CDSResyncControlsEvent.
                cds.CDSResyncControlsEvent += new DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.CDSResyncControlsEventHandler(cds_CDSResyncControlsEvent);

                // The search starts at the root of the PROJECT data structure, and only CONTAINER
                // objects returned by ConPackUtilities.GetChildNsos are examined.
                connUnitRootNso = kernel.Navigator.GetStructure(DRAVEVIO.PCM.Data.EnumTypes.DataStructureType.PROJECT).GetRoot();
                // This replaces the empty list created above with the container objects found
                // under the project root.
                connUnitInstNsos = ConPackUtilities.GetChildNsos(connUnitRootNso, DRAVEVIO.PCM.Data.EnumTypes.DataStructureObjectType.CONTAINER);

                // A project can hold containers of many object types, so each one is filtered by
                // type name before anything is written.
                foreach (IPCMNavigatorStructureObject connUnitInstNso in connUnitInstNsos)
                {
                    // Matching is by the object type's Name compared with this plug-in's Name,
                    // using ordinal string equality. Containers owned by other plug-ins are left
                    // unchanged.
                    if (connUnitInstNso.PCMObjectType.Name == this.Name)
                    {
                        // The CRW-ongoing flag of each matching container is set to false every
                        // time the project is opened.
                        ConPackUtilities.SetCRWOngoing(connUnitInstNso, false);
                        // The revision is written only where the data object already defines a
                        // ConPackRevision property, so containers without it keep their properties
                        // unchanged. The value written is this plug-in's connpackVersion.
                        if (connUnitInstNso.Dso.HasProperty("ConPackRevision"))
                            connUnitInstNso.Dso.SetPropertyValue("ConPackRevision", this.connpackVersion);
                    }
                }
            }
        }

        // Builds the documents offered for nso. Each manual appears at most once, taken from the
        // language/standard folder when present there and otherwise from the fixed English IEC
        // folder. The AR helper and label printing verbs come last, in that order.
        public DRAVEVIO.PCM.PCMInterfaces.Tools.PCMDocumentVerbCollection GetDocumentVerbs(DRAVEVIO.PCM.PCMInterfaces.IPCMNavigatorStructureObject nso)
        {
            DRAVEVIO.PCM.PCMInterfaces.Tools.PCMDocumentVerbCollection documents = new DRAVEVIO.PCM.PCMInterfaces.Tools.PCMDocumentVerbCollection();

            string currentDir = "";                                                          // plugin instance directory
            string instructionsDir = "Documents";                                           // relative path of the instruction file folder under the plug-in instance directory
            string fixedInstructionsDir = "Documents";                                       // relative path of the fixed generic documentation folder under the plug-in instance directory
            string arHelperPath = "";                                                       // path of the AR helper executable
            string labelGeneratorPath = "";                                                 // path of the label generator executable
            string technicalManualPath = "";                                                // technical manual file handed to the AR helper
            string dnpPointListPath = "";                                                   // DNP3 point list file to use
            string pointsLists = "";                                                        //Point list Modbus, 103
            string engineeringGuide = "";                                                   //Engineering Manual file to use 
            string parameterListPath = "";                                                  //parameter list file to use  

            string arHelperVariablesString = "154";                                          // variables given to the AR Helper executable
            string toBeCharSplitted = "\\";
            char[] charSplitter = toBeCharSplitted.ToCharArray();
            string[] currentDirParts = null;

            // Starts from the folder that contains this plug-in's assembly file.
            currentDir = System.IO.Path.GetDirectoryName(this.GetType().Assembly.Location);

            // Moves up two folder levels. For example, an assembly in <root>\A\B gives <root>\A
            // from GetParent and then <root> from Parent. The Documents folder is expected under
            // that result.
            currentDir = System.IO.Directory.GetParent(currentDir).Parent.FullName;
            
            currentDirParts = currentDir.Split(charSplitter);
            // The fixed fallback folder is always <root>\Documents\EN\IEC, whatever the object's
            // language or standard.
            fixedInstructionsDir = System.IO.Path.Combine(System.IO.Path.Combine(System.IO.Path.Combine(currentDir, instructionsDir), "EN"), "IEC");
            
            // The preferred folder is <root>\Documents\<language>\<standard>, with both parts read
            // from nso through ConPackUtilities. For example, language EN and standard IEC give
            // <root>\Documents\EN\IEC, which is the same folder as the fallback.
            instructionsDir = System.IO.Path.Combine(System.IO.Path.Combine(System.IO.Path.Combine(currentDir, instructionsDir),ConPackUtilities.GetLanguage(nso)),ConPackUtilities.GetStandard(nso));
            

            // Fallback chain: first the language folder with IEC as the standard, then the fixed
            // EN\IEC folder. The last step does not check whether the fixed folder exists, so a
            // missing fixed folder surfaces as an exception further down.
            if (!System.IO.Directory.Exists(instructionsDir))
            {
                instructionsDir = System.IO.Path.Combine(System.IO.Path.Combine(System.IO.Path.Combine(currentDir, "Documents"), ConPackUtilities.GetLanguage(nso)), "IEC");
                if (!System.IO.Directory.Exists(instructionsDir)) instructionsDir = fixedInstructionsDir;
            }

            try //check if the AR HELPER exists
            {
                // Directory.GetFiles throws when the folder does not exist. In that case the catch
                // below runs and both executable paths stay empty.
                string[] files = System.IO.Directory.GetFiles(instructionsDir);

                // Every file is checked against both executable patterns in one pass. If several
                // files match a pattern, the later one overwrites the earlier, and GetFiles does
                // not promise any order.
                for (int i = 0; i < files.Length; i++)
                {
                    string fileName = files[i];
                    // The name prefix is compared case-sensitively, while the extension is
                    // compared without regard to case. For example, AutoReclosingHelp.EXE matches,
                    // but AutoReclosingHelp.txt and autoreclosinghelp.exe do not.
                    if (System.IO.Path.GetFileName(fileName).StartsWith("AutoReclosingHelp") &&
                        string.Compare(System.IO.Path.GetExtension(fileName), ".exe", StringComparison.InvariantCultureIgnoreCase) == 0) arHelperPath = fileName;

                    // The label printing executable follows the same prefix and extension rule,
                    // under its own prefix.
                    if (System.IO.Path.GetFileName(fileName).StartsWith("LabelPrint") &&
                        string.Compare(System.IO.Path.GetExtension(fileName), ".exe", StringComparison.InvariantCultureIgnoreCase) == 0) labelGeneratorPath = fileName;
                }

                // The fixed folder is searched only when the language/standard folder held no AR
                // helper. A helper found in the preferred folder therefore takes priority.
                if (arHelperPath == "") //search within fixed documentation too
                {
                    // This scan can also throw when the fixed folder is missing. A throw here
                    // leaves labelGeneratorPath as found by the first scan.
                    files = System.IO.Directory.GetFiles(fixedInstructionsDir);

                    for (int i = 0; i < files.Length; i++)
                    {
                        string fileName = files[i];
                        if (System.IO.Path.GetFileName(fileName).StartsWith("AutoReclosingHelp") &&
                            string.Compare(System.IO.Path.GetExtension(fileName), ".exe", StringComparison.InvariantCultureIgnoreCase) == 0) arHelperPath = fileName;
                    }
                }

                // The label printing executable gets its own fallback scan, independent of whether
                // the AR helper was found.
                if (labelGeneratorPath == "") //search within fixed documentation too
                {
                    files = System.IO.Directory.GetFiles(fixedInstructionsDir);

                    for (int i = 0; i < files.Length; i++)
                    {
                        string fileName = files[i];
                      if (System.IO.Path.GetFileName(fileName).StartsWith("LabelPrint") &&
                            string.Compare(System.IO.Path.GetExtension(fileName), ".exe", StringComparison.InvariantCultureIgnoreCase) == 0) labelGeneratorPath = fileName;
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure while locating the executables creates a PCMToolMessage in the Error
                // category that holds the exception message. The method then goes on to add the
                // manuals.
                new PCMToolMessage("Getting AR Helper path failed. " + ex.Message, Category.Error);
            }

            // adding document verbs
            try
            {
                //#607719(SCT#1657): handling an exception resources, if english manuals does not exist
                if (System.IO.File.Exists(System.IO.Path.Combine(instructionsDir, "615 Series Installation Manual_G.pdf")))
                    documents.Add(new PCMDocumentVerb(resourceManager.GetString("installationManual"), System.IO.Path.Combine(instructionsDir, "615 Series Installation Manual_G.pdf")));
                else if (System.IO.File.Exists(System.IO.Path.Combine(fixedInstructionsDir, "615 Series Installation Manual_G.pdf")))
                    documents.Add(new PCMDocumentVerb(resourceManager.GetString("installationManual"), System.IO.Path.Combine(fixedInstructionsDir, "615 Series Installation Manual_G.pdf")));

                // Like the installation manual block above, each block tries the language/standard
                // folder first and the fixed folder second, and adds nothing when neither has the
                // file. The display text comes from resourceManager by key. An exception anywhere
                // in this try ends it silently, and the verbs added before the failure are kept.
                if (System.IO.File.Exists(System.IO.Path.Combine(instructionsDir, "615 Series DNP 3.0 Communication Protocol Manual_C.pdf")))
                    documents.Add(new PCMDocumentVerb(resourceManager.GetString("dnpManual"), System.IO.Path.Combine(instructionsDir, "615 Series DNP 3.0 Communication Protocol Manual_C.pdf")));
                else if (System.IO.File.Exists(System.IO.Path.Combine(fixedInstructionsDir, "615 Series DNP 3.0 Communication Protocol Manual_C.pdf")))
                    documents.Add(new PCMDocumentVerb(resourceManager.GetString("dnpManual"), System.IO.Path.Combine(fixedInstructionsDir, "615 Series DNP 3.0 Communication Protocol Manual_C.pdf")));

                if (System.IO.File.Exists(System.IO.Path.Combine(instructionsDir, "615 Series IEC 60870-5-103 Communication Protocol Manual_C.pdf")))
                    documents.Add(new PCMDocumentVerb(resourceManager.GetString("iec103Manual"), System.IO.Path.Combine(instructionsDir, "615 Series IEC 60870-5-103 Communication Protocol Manual_C.pdf")));
                else if (System.IO.File.Exists(System.IO.Path.Combine(fixedInstructionsDir, "615 Series IEC 60870-5-103 Communication Protocol Manual_C.pdf")))
                    documents.Add(new PCMDocumentVerb(resourceManager.GetString("iec103Manual"), System.IO.Path.Combine(fixedInstructionsDir, "615 Series IEC 60870-5-103 Communication Protocol Manual_C.pdf")));

                if (System.IO.File.Exists(System.IO.Path.Combine(instructionsDir, "615 Series Modbus Communication Protocol Manual_H.pdf")))
                    documents.Add(new PCMDocumentVerb(resourceManager.GetString("modbusManual"), System.IO.Path.Combine(instructionsDir, "615 Series Modbus Communication Protocol Manual_H.pdf")));
                else if (System.IO.File.Exists(System.IO.Path.Combine(fixedInstructionsDir, "615 Series Modbus Communication Protocol Manual_H.pdf")))
                    documents.Add(new PCMDocumentVerb(resourceManager.GetString("modbusManual"), System.IO.Path.Combine(fixedInstructionsDir, "615 Series Modbus Communication Protocol Manual_H.pdf")));

                if (System.IO.File.Exists(System.IO.Path.Combine(instructionsDir, "615 Series Operation Manual_E.pdf")))
                    documents.Add(new PCMDocumentVerb(resourceManager.GetString("operationManual"), System.IO.Path.Combine(instructionsDir, "615 Series Operation Manual_E.pdf")));
                else if (System.IO.File.Exists(System.IO.Path.Combine(fixedInstructionsDir, "615 Series Operation Manual_E.pdf")))
                    documents.Add(new PCMDocumentVerb(resourceManager.GetString("operationManual"), System.IO.Path.Combine(fixedInstructionsDir, "615 Series Operation Manual_E.pdf")));

                if (System.IO.File.Exists(System.IO.Path.Combine(instructionsDir, "REF615 3.0 IEC Application Manual_H.pdf")))
                    documents.Add(new PCMDocumentVerb(resourceManager.GetString("applicationManual"), System.IO.Path.Combine(instructionsDir, "REF615 3.0 IEC Application Manual_H.pdf")));
                else if (System.IO.File.Exists(System.IO.Path.Combine(fixedInstructionsDir, "REF615 3.0 IEC Application Manual_H.pdf")))
                    documents.Add(new PCMDocumentVerb(resourceManager.GetString("applicationManual"), System.IO.Path.Combine(fixedInstructionsDir, "REF615 3.0 IEC Application Manual_H.pdf")));

                // The technical manual path is kept in a variable as well as added as a verb,
                // because the AR helper verb below passes it as an argument.
                if (System.IO.File.Exists(System.IO.Path.Combine(instructionsDir, "615 Series Technical Manual_E.pdf")))
                {
                    technicalManualPath = System.IO.Path.Combine(instructionsDir, "615 Series Technical Manual_E.pdf");
                    documents.Add(new PCMDocumentVerb(resourceManager.GetString("technicalManual"), technicalManualPath));
                }
                else if (System.IO.File.Exists(System.IO.Path.Combine(fixedInstructionsDir, "615 Series Technical Manual_E.pdf")))
                {
                    technicalManualPath = System.IO.Path.Combine(fixedInstructionsDir, "615 Series Technical Manual_E.pdf"); documents.Add(new PCMDocumentVerb(resourceManager.GetString("technicalManual"), technicalManualPath));
                }

                // The DNP3 point list follows the same two-folder lookup. Its path is stored in
                // dnpPointListPath when it is found.
                if (System.IO.File.Exists(System.IO.Path.Combine(instructionsDir, "REF615 3.0 IEC DNP3 Point List Manual_C.pdf")))
                {
                    dnpPointListPath = System.IO.Path.Combine(instructionsDir, "REF615 3.0 IEC DNP3 Point List Manual_C.pdf"); documents.Add(new PCMDocumentVerb(resourceManager.GetString("dnpPointList"), dnpPointListPath));
                }
                else if (System.IO.File.Exists(System.IO.Path.Combine(fixedInstructionsDir, "REF615 3.0 IEC DNP3 Point List Manual_C.pdf")))
                {
                    dnpPointListPath = System.IO.Path.Combine(fixedInstructionsDir, "REF615 3.0 IEC DNP3 Point List Manual_C.pdf"); documents.Add(new PCMDocumentVerb(resourceManager.GetString("dnpPointList"), dnpPointListPath));
                }

                // The IEC 60870-5-103 point list, the Modbus point list and the IEC 61850 guide
                // below all store their paths in pointsLists just before adding the verb.
                if (System.IO.File.Exists(System.IO.Path.Combine(instructionsDir, "REF615 3.0 IEC 60870-5-103 Point List Manual_C.pdf")))
                {
                    pointsLists = System.IO.Path.Combine(instructionsDir, "REF615 3.0 IEC 60870-5-103 Point List Manual_C.pdf"); documents.Add(new PCMDocumentVerb(resourceManager.GetString("iec103PointList"), pointsLists));
                }
                else if (System.IO.File.Exists(System.IO.Path.Combine(fixedInstructionsDir, "REF615 3.0 IEC 60870-5-103 Point List Manual_C.pdf")))
                {
                    pointsLists = System.IO.Path.Combine(fixedInstructionsDir, "REF615 3.0 IEC 60870-5-103 Point List Manual_C.pdf"); documents.Add(new PCMDocumentVerb(resourceManager.GetString("iec103PointList"), pointsLists));
                }

                if (System.IO.File.Exists(System.IO.Path.Combine(instructionsDir, "REF615 3.0 IEC Modbus Point List Manual_D.pdf")))
                {
                    pointsLists = System.IO.Path.Combine(instructionsDir, "REF615 3.0 IEC Modbus Point List Manual_D.pdf"); documents.Add(new PCMDocumentVerb(resourceManager.GetString("modbusPointList"), pointsLists));
                }
                else if (System.IO.File.Exists(System.IO.Path.Combine(fixedInstructionsDir, "REF615 3.0 IEC Modbus Point List Manual_D.pdf")))
                {
                    pointsLists = System.IO.Path.Combine(fixedInstructionsDir, "REF615 3.0 IEC Modbus Point List Manual_D.pdf"); documents.Add(new PCMDocumentVerb(resourceManager.GetString("modbusPointList"), pointsLists));
                }

                if (System.IO.File.Exists(System.IO.Path.Combine(instructionsDir, "615 Series IEC 61850 Engineering Guide_F.pdf")))
                {
                    pointsLists = System.IO.Path.Combine(instructionsDir, "615 Series IEC 61850 Engineering Guide_F.pdf"); documents.Add(new PCMDocumentVerb(resourceManager.GetString("iec61850EngineeringGuide"), pointsLists));
                }
                else if (System.IO.File.Exists(System.IO.Path.Combine(fixedInstructionsDir, "615 Series IEC 61850 Engineering Guide_F.pdf")))
                {
                    pointsLists = System.IO.Path.Combine(fixedInstructionsDir, "615 Series IEC 61850 Engineering Guide_F.pdf"); documents.Add(new PCMDocumentVerb(resourceManager.GetString("iec61850EngineeringGuide"), pointsLists));
                }


                // The engineering manual path is stored in engineeringGuide when found in either
                // folder.
                if (System.IO.File.Exists(System.IO.Path.Combine(instructionsDir, "615 Series Engineering Manual_B.pdf")))
                {
                    engineeringGuide = System.IO.Path.Combine(instructionsDir, "615 Series Engineering Manual_B.pdf"); documents.Add(new PCMDocumentVerb(resourceManager.GetString("iecEngineeringManual"), engineeringGuide));
                }
                else if (System.IO.File.Exists(System.IO.Path.Combine(fixedInstructionsDir, "615 Series Engineering Manual_B.pdf")))
                {
                    engineeringGuide = System.IO.Path.Combine(fixedInstructionsDir, "615 Series Engineering Manual_B.pdf"); documents.Add(new PCMDocumentVerb(resourceManager.GetString("iecEngineeringManual"), engineeringGuide));
                }


                // The parameter list is an HTML file but uses the same lookup. When it is found it
                // is the last manual added.
                if (System.IO.File.Exists(System.IO.Path.Combine(instructionsDir, "RE_615 Parameters_1MRS756606E.htm")))
                {
                    parameterListPath = System.IO.Path.Combine(instructionsDir, "RE_615 Parameters_1MRS756606E.htm"); documents.Add(new PCMDocumentVerb(resourceManager.GetString("parameterList"), parameterListPath));
                }
                else if (System.IO.File.Exists(System.IO.Path.Combine(fixedInstructionsDir, "RE_615 Parameters_1MRS756606E.htm")))
                {
                    parameterListPath = System.IO.Path.Combine(fixedInstructionsDir, "RE_615 Parameters_1MRS756606E.htm"); documents.Add(new PCMDocumentVerb(resourceManager.GetString("parameterList"), parameterListPath));
                }
            }
            catch { }

            // File.Exists returns false for an empty path, so no AR helper verb is added when
            // neither scan found the executable or the scan failed.
            if (System.IO.File.Exists(arHelperPath))
            {
                PCMDocumentVerb doc = new PCMDocumentVerb(resourceManager.GetString("arHelper"), arHelperPath);

                // When a technical manual was found, the verb target becomes the executable path,
                // then ?, the quoted manual path, a space and arHelperVariablesString. For
                // example, <dir>\AutoReclosingHelp.exe with <dir>\Tech.pdf gives
                // <dir>\AutoReclosingHelp.exe?"<dir>\Tech.pdf" 154. Without a manual, the plain
                // executable path from the previous line is kept.
                if (!string.IsNullOrEmpty(technicalManualPath))
                    doc = new PCMDocumentVerb(resourceManager.GetString("arHelper"), arHelperPath + "?\"" + technicalManualPath + "\" " + arHelperVariablesString);

                documents.Add(doc);
            }

            // The label printing verb is added only when the executable exists. Its argument
            // always names a location inside the executable's own folder.
            if (System.IO.File.Exists(labelGeneratorPath))
            {
                string orderCode;
                string parameters = "";
                try
                {
                    // The order code is used only when the property exists, is not null and is
                    // longer than 14 characters. A code of 14 characters or fewer falls to the
                    // else branch and uses default.
                    if (nso.Dso.HasProperty("OrderCode") && nso.Dso.GetPropertyValue("OrderCode") != null && nso.Dso.GetPropertyValue("OrderCode").ToString().Length > 14)
                    {
                        orderCode = nso.Dso.GetPropertyValue("OrderCode").ToString();
                        if (orderCode.Length > 14)
                        {
                            parameters += "?\"";
                            parameters += System.IO.Path.GetDirectoryName(labelGeneratorPath) + System.IO.Path.DirectorySeparatorChar;
                            // Only the characters at index 3 and 13 are taken. For example, order
                            // code ABCDEFGHIJKLMNO (15 characters) gives D and N, so parameters
                            // becomes ?"<labelDir>\DN".
                            parameters += orderCode.Substring(3, 1);
                            parameters += orderCode.Substring(13, 1);
                            parameters += "\"";                       
                        }
                    }
                    else
                    {
                        // With no usable order code, the argument is ?"<labelDir>\default".
                        parameters += "?\"";
                        parameters += System.IO.Path.GetDirectoryName(labelGeneratorPath) + System.IO.Path.DirectorySeparatorChar;
                        parameters += "default";
                        parameters += "\"";
                    }
                }
                catch
                {
                    // If reading the order code throws, the same default argument is built.
                    // Because parameters is reset to empty only before the try, a throw after the
                    // opening ?" has already been appended would leave that partial text in front
                    // of the default argument.
                    parameters += "?\"";
                    parameters += System.IO.Path.GetDirectoryName(labelGeneratorPath) + System.IO.Path.DirectorySeparatorChar;
                    parameters += "default";
                    parameters += "\"";
                }
                // The label printing verb's target is the executable path joined directly to the
                // quoted argument, with no space in between.
                documents.Add(new PCMDocumentVerb(resourceManager.GetString("labelPrinting"), labelGeneratorPath + parameters));
            }

            // The collection may be empty when no documentation folder or file was found. It is
            // returned either way and never null.
            return documents;
        }

        #endregion Operations
    }
}
