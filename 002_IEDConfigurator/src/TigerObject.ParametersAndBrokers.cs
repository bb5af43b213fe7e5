/*
 * Resolves and caches parameter type data and localized resource files for IED objects, and hands
 * out the dispatcher and type-data objects the framework asks for through its broker interfaces.
 * Resource folders are found the same way each time: description directory, ConPack version,
 * "Language Support", language, then standard, with "EN" and "IEC" as fallbacks. Parsed parameters
 * stay in collectedParameters, keyed by parent IED guid and then by logical-node name, so later
 * calls for the same IED skip the XML pass. Each object's application design document is cached in
 * ad_type_data_documents. GetTransactionDispatcher clears that cached document so the next
 * GetSCLTypeData reloads it from disk, and each reload also replaces the temporary-folder list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Xml;
using System.IO;
using System.ComponentModel;
using System.Xml.Serialization;
using System.Resources;
using System.IO.Ports;
using DRAVEVIO.PCM.PCMInterfaces;
using DRAVEVIO.PCM.PCMInterfaces.Connectivity;
using DRAVEVIO.PCM.PCMInterfaces.Connectivity.CDS;
using DRAVEVIO.PCM.PCMInterfaces.Connectivity.MemoryHandling;
using DRAVEVIO.PCM.PCMInterfaces.Data.ParameterDataServer;
using DRAVEVIO.PCM.PCMInterfaces.Tools.CRW;
using DRAVEVIO.PCM.PCMInterfaces.Tools.DRInterfaces;
using DRAVEVIO.PCM.PCMInterfaces.Tools.IEDUM;
using DRAVEVIO.PCM.PCMInterfaces.Tools.MonitoringInterfaces;
using DRAVEVIO.PCM.PCMInterfaces.Tools.PST;
using DRAVEVIO.PCM.PCMConfigurationWizard;
using DRAVEVIO.PCM.Tools.ACTInterfaces;
using DRAVEVIO.PCM.Tools.ICMInterfaces;
using DRAVEVIO.PCM.Tools.LCT;
using DRAVEVIO.PCM.Data.EnumTypes;
using DRAVEVIO.PCM.Utility.Exceptions;
using DRAVEVIO.PCM.Utility.Logging;
using System.Drawing.Drawing2D;
using System.Globalization;
using Microsoft.Win32;
using System.Security;
using DRAVEVIO.PCM.PCMInterfaces.Tools.SMTInterfaces;
using DRAVEVIO.PCM.PCMInterfaces.CMTInterfaces;

using ConPackUtilities = DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities;

namespace DRAVEVIO.PCM.ObjectTypes.FI
{
    /// <summary>
    /// Represents a Tiger global object
    /// </summary>
    public partial class TigerObject : GlobalizedObject, DRAVEVIO.PCM.PCMInterfaces.IPCMObjectType_v2, DRAVEVIO.PCM.PCMInterfaces.IPCMObjectType, DRAVEVIO.PCM.PCMInterfaces.IPCMStructureHooks, System.IDisposable, DRAVEVIO.PCM.PCMInterfaces.Connectivity.MemoryHandling.IPCMCDSMemoryHandling, DRAVEVIO.PCM.PCMInterfaces.Connectivity.MemoryHandling.IPCMPaDSMemoryHandling, DRAVEVIO.PCM.PCMInterfaces.Tools.PST.IPCMParameterDispatcherBrokerWithIedNso, DRAVEVIO.PCM.PCMInterfaces.Data.ParameterDataServer.IPCMParameterTypeDataBroker, DRAVEVIO.PCM.PCMInterfaces.Data.ParameterDataServer.IPCMParameterTypeDataInterfaceVersionBroker, DRAVEVIO.PCM.PCMInterfaces.Tools.MonitoringInterfaces.IPCMSignalMonitoringDispatcherBroker, DRAVEVIO.PCM.PCMInterfaces.Tools.DRInterfaces.IPCMDRDispatcherBroker, DRAVEVIO.PCM.PCMConfigurationWizard.IPCMConfigurationWizardBroker, IPCMParameterForCommunicationBroker, IPCMLanguageMappingBroker, DRAVEVIO.PCM.PCMInterfaces.Tools.PST.IPCMParameterDispatcherInterfaceVersionBroker, DRAVEVIO.PCM.Tools.ACTInterfaces.IPCMACTDispatcherBroker, DRAVEVIO.PCM.PCMInterfaces.Connectivity.CDS.IPCMCDSDispatcherBroker, DRAVEVIO.PCM.PCMInterfaces.Connectivity.CDS.IPCMCDSTypeDataBroker, DRAVEVIO.PCM.PCMInterfaces.Communication.IPCMCommunicationMode_v2, DRAVEVIO.PCM.Tools.LCT.ILCTDispatcherBroker, DRAVEVIO.PCM.PCMInterfaces.CMTInterfaces.ICMTBrokers, DRAVEVIO.PCM.PCMInterfaces.Connectivity.ISCLDispatcherBroker, DRAVEVIO.PCM.PCMInterfaces.Connectivity.ISCLTypeDataBroker, DRAVEVIO.PCM.PCMInterfaces.Tools.CRW.IPCMTransactionDispatcherBroker, DRAVEVIO.PCM.PCMInterfaces.Tools.IEDUM.IIEDUMDispatcherBroker, DRAVEVIO.PCM.PCMInterfaces.IPCMProjectHooks, DRAVEVIO.PCM.Tools.ICMInterfaces.ICMBroker, DRAVEVIO.PCM.PCMInterfaces.Tools.IPCMDocumentViewer, DRAVEVIO.PCM.ObjectTypes.IPCMGetLanguageMappedParameterDataBroker, DRAVEVIO.PCM.ObjectTypes.IPCMMenuForCommunicationBroker, DRAVEVIO.PCM.PCMInterfaces.IPCMLocalization_v3, DRAVEVIO.PCM.PCMInterfaces.IPCMLocalization_v2, IPCMLocalization, DRAVEVIO.PCM.PCMInterfaces.Tools.SMTInterfaces.SMTCapability.IPCMSMTCapabilityBroker
    {
        #region Private Methods
        /// <summary>
        /// Returns parameters per IED type
        /// </summary>
        /// <param name="nso">Navigator structure object</param>
        /// <param name="resourceFileDirectory">Resources directory</param>
        /// <returns>An array of parameter type data</returns>
        public IParameterTypeData[] GetParametersForLNs(IPCMNavigatorStructureObject nso, out string resourceFileDirectory)
        {
            // Resets the out parameter first, so every early return leaves it as an empty string
            // unless a language folder was resolved further down.
            XmlTextReader xmlReader = null;
            string functionId = "";
            string functionRevision = "";
            string nativeName = "";
            string typStr = "";
            string languageMappingFilename = "";
            string tempSourceFile = "";

            // Splits the FunctionID property when it holds several function ids joined by this
            // literal separator; the empty entries are dropped.
            string[] delimitStr = { "|PSTFilterFBRevSeparatorCOM600|" };
            string[] functionIds;
            // These two lists are parallel: entry i of each belongs to the same function id part,
            // and the cache lookups below join them again by index.
            List<string> functionIdsList = new List<string>();
            List<string> functionRevisionsList = new List<string>();
            bool fromarray = false;
            bool fromarraytopath = false;
            string lnFileName = "";
            string languageResourcesDirectory = "";

            resourceFileDirectory = "";

            // The parent IED's guid is the first-level key of collectedParameters, so all logical
            // nodes of one IED share one cache entry.
            Guid iedGuid = GetParentIEDNso(nso).GuidValue;
            // Only logical-node objects are handled; any other object type gets null without
            // touching files or the cache.
            if (nso.PCMObjectType.Type == DataStructureObjectType.mftLN)
            {
                try
                {
                    //Get relevants parts of data structure object.
                    if (nso.Dso.HasProperty("FunctionID", "DRAVEVIOParameterDataPropertyTable"))
                        functionId = (string)nso.Dso.GetPropertyValue("FunctionID", "DRAVEVIOParameterDataPropertyTable");
                    // A missing property leaves the matching string empty rather than failing; the
                    // revision read here is overwritten for each part in the loop below.
                    if (nso.Dso.HasProperty("FunctionRevision", "DRAVEVIOParameterDataPropertyTable"))
                        functionRevision = (string)nso.Dso.GetPropertyValue("FunctionRevision", "DRAVEVIOParameterDataPropertyTable");
                    // Without the separator the whole id, even an empty one, becomes a single
                    // part, so the loop below always runs at least once.
                    if (functionId.Contains(delimitStr[0]))
                        functionIds = functionId.Split(delimitStr, StringSplitOptions.RemoveEmptyEntries);
                    else
                        functionIds = new string[] { functionId };
                    nativeName = "";
                    // Each part is cut at its last underscore, so "ABC_X_3" gives native name
                    // "ABC_X" and revision "3"; a part with no underscore keeps its full text as
                    // name and gets an empty revision.
                    foreach (string functionIdPart in functionIds)
                    {
                        nativeName = functionIdPart;
                        functionRevision = "";
                        if (functionIdPart.Contains("_"))
                        {
                            functionRevision = functionIdPart.Substring(functionIdPart.LastIndexOf("_") + 1);
                            nativeName = functionIdPart.Substring(0, functionIdPart.LastIndexOf("_"));
                        }
                        functionIdsList.Add(nativeName);
                        functionRevisionsList.Add(functionRevision);
                    }

                    /* First try to evaluate the version number. */

                    bool useSelectedAppDesign = false;
                    // When no order-code version info exists, the application design version is
                    // taken from the appdata_version field instead; the user is asked for it only
                    // while the field is still empty, so the modal dialog appears at most once per
                    // instance until the field is cleared.
                    if( ConPackUtilities.ConPackUtilities.GetOrderCodeVersionInfo( nso) == null )
                    {
                        if( this.appdata_version == "" )
                        {
                            ConPackUtilities.AppDesignSelection appLibSelection = new ConPackUtilities.AppDesignSelection( nso );
                            appLibSelection.ShowDialog();
                            appdata_version = appLibSelection.GetSelectedApplicationDesign();
                            appLibSelection = null;
                            // Lets pending window messages be handled after the modal dialog
                            // closes, before the file work continues.
                            System.Windows.Forms.Application.DoEvents();
                        }
                        useSelectedAppDesign = true;
                    }

                    // If the AD file path can't be resolved, the code switches to the
                    // selected-design mode and builds the path as description directory, then
                    // appdata_version, then "pc00_complete.xml"; this also changes which version
                    // folder the language lookup below uses.
                    try
                    {
                        tempSourceFile = ConPackUtilities.ConPackUtilities.GetADFilePath(nso);
                    }
                    catch
                    {
                        useSelectedAppDesign = true;
                        tempSourceFile = Path.Combine(
                            Path.Combine( GetDescriptionFileDirectory(nso), appdata_version ),
                            "pc00_complete.xml" );
                    }

                    ConPackUtilities.OrderCodeVersionInfo active_OrderCodeVersionInfo = null;
                    
                    /* Set languageResourcesDirectory. */
                    if( useSelectedAppDesign == false )
                    {
                        // Builds description directory\version\Language Support\language; with
                        // directory "D", version "3.0" and language "DE" this gives
                        // "D\3.0\Language Support\DE". If the version info is null the path stays
                        // empty.
                        active_OrderCodeVersionInfo = ConPackUtilities.ConPackUtilities.GetOrderCodeVersionInfo( nso );
                        if( active_OrderCodeVersionInfo != null )
                            languageResourcesDirectory = Path.Combine(
                                Path.Combine(
                                    Path.Combine(
                                        GetDescriptionFileDirectory(nso),
                                        active_OrderCodeVersionInfo.ConPack_Version ),
                                "Language Support" ),
                            ConPackUtilities.ConPackUtilities.GetLanguage(nso) );
                    }
                    else
                    {
                        languageResourcesDirectory = Path.Combine(
                            Path.Combine(
                                Path.Combine( 
                                    GetDescriptionFileDirectory(nso),
                                    appdata_version ), 
                                "Language Support" ), 
                        ConPackUtilities.ConPackUtilities.GetLanguage(nso) );
                    }

                    // A missing language folder is reported to the user and replaced by the "EN"
                    // folder under the same version; the "EN" folder itself is not checked.
                    if( Directory.Exists( languageResourcesDirectory ) == false )
                    {
                        new PCMToolMessage(resourceManager.GetString("languageNotSupported") + ": "
                            + ConPackUtilities.ConPackUtilities.GetLanguage(nso) + ". "
                            + resourceManager.GetString("defaulting"), Category.ErrorNormalUser, "",
                            nso.Caption);

                        if (useSelectedAppDesign == false)
                        {
                            if( active_OrderCodeVersionInfo != null )
                                languageResourcesDirectory = Path.Combine(
                                    Path.Combine(
                                        Path.Combine(
                                            GetDescriptionFileDirectory(nso),
                                            active_OrderCodeVersionInfo.ConPack_Version ),
                                        "Language Support" ),
                                    "EN" );
                        }
                        else
                        {
                            languageResourcesDirectory = Path.Combine(
                                Path.Combine(
                                    Path.Combine(
                                        GetDescriptionFileDirectory(nso),
                                        appdata_version ),
                                    "Language Support" ),
                                "EN" );
                        }
                    }
                    // The terminology standard is the last path level; if that folder is missing,
                    // the sibling "IEC" folder is used, e.g. "...\EN\X" becomes "...\EN\IEC".
                    languageResourcesDirectory = Path.Combine(
				        languageResourcesDirectory,
				        ConPackUtilities.ConPackUtilities.GetStandard(nso) );
                    if (Directory.Exists(languageResourcesDirectory) == false)
                    {
                        new PCMToolMessage(resourceManager.GetString("standardNotSupported") + ": "
                            + ConPackUtilities.ConPackUtilities.GetStandard(nso) + ". "
                            + resourceManager.GetString("defaulting"), Category.ErrorNormalUser, "",
                            nso.Caption);
                        languageResourcesDirectory = Path.Combine( 
				            Directory.GetParent(languageResourcesDirectory).FullName,
				            "IEC" );
                    }

                    // The out value is set before the cache check, so a cache hit also returns the
                    // resolved resource folder to the caller.
                    resourceFileDirectory = languageResourcesDirectory;

                    // This tests the raw FunctionID text: with no underscore anywhere there is no
                    // revision to build a cache key from, and the method returns null.
                    if (functionId.Contains("_"))
                    {
                        /* Time for checking if it has been already loaded. */
                        if (collectedParameters.ContainsKey(iedGuid))
                        {
                            /* Get the parameters for each function - should be only 1 */
                            List<IParameterTypeData> tempRes = new List<IParameterTypeData>();
                            int index = -1;
                            bool itemsFound = true;
                            // A hit needs every part present under the key name + "_" + revision,
                            // which rebuilds the original part text.
                            foreach (string fctId in functionIdsList)
                            {
                                index++;
                                if (collectedParameters[iedGuid].ContainsKey(
                                    fctId + "_" + functionRevisionsList[index]))
                                    tempRes.AddRange(
                                    collectedParameters[iedGuid][fctId
                                        + "_" + functionRevisionsList[index]]);
                                else
                                {
                                    // On the first missing part the whole cache of this IED is
                                    // emptied and the method goes on to parse the file again, so
                                    // partial hits are never returned.
                                    collectedParameters[iedGuid].Clear();
                                    itemsFound = false;
                                    break;
                                }
                            }
                            if (itemsFound)
                                return tempRes.ToArray();
                        }
                    }
                    else
                        return null;
                }
                catch
                {
                    // Any exception in the block above is only reported, and the method goes on
                    // with whatever paths and ids were set before it.
                    new PCMToolMessage(resourceManager.GetString("invalidProperties"), Category.ErrorDeveloper);
                }

                // An empty function id yields null here, even after an exception above.
                if (String.IsNullOrEmpty(functionId))
                    return null;

                //Evaluate that the file exists
                if ((File.Exists(tempSourceFile) &&
                    (File.Exists(Path.Combine( 
				        languageResourcesDirectory, 
				        "ad.resources" )))))
                {

                    try
                    {
                        xmlReader = new XmlTextReader(tempSourceFile);
                        // With no resolver, external DTDs and entities referenced by the file are
                        // not fetched.
                        xmlReader.XmlResolver = null;
                    }
                    catch (Exception e)
                    {
                        new PCMToolMessage(resourceManager.GetString("invalidXMLFile") + e.Message, Category.ErrorDeveloper);
                        return null;
                    }

                    List<IParameterTypeData> tempParameterInParameterList = new List<IParameterTypeData>();
                    // Wall-clock time of the parse is added, in ticks, to the
                    // parameterTypeDataReading field after the reader closes.
                    DateTime executionSWStart = DateTime.Now;

                    try
                    {
                    while (xmlReader.Read())
                    {
                        // The scan runs over the whole file until the first node named "Services",
                        // whatever its prefix or case, so all logical-node types in the file are
                        // parsed, not only the requested ones.
                        parameterLooperCount++;

                        //Get ALL the Logical Node Types (from ANY IED) and finish when services begin, this, to avoid looping all casesets in the file.
                        if (string.Compare(xmlReader.LocalName, "Services", StringComparison.InvariantCultureIgnoreCase) == 0)
                            break;

                        //Get the logical node type name from the file
                        if (xmlReader.Prefix.Equals("commonSA") && xmlReader.LocalName.Equals("Name") && xmlReader.NodeType != XmlNodeType.EndElement)
                        {
                            // Moves onto the text node of the Name element; that text becomes
                            // lnFileName, the cache key for the parameters of the nodes that
                            // follow it.
                            xmlReader.Read();
                            lnFileName = xmlReader.Value;
                        }
                        functionRevision = lnFileName.Substring(lnFileName.LastIndexOf("_") + 1);

                        //Get node information
                        if (xmlReader.Prefix.Equals("commonSA") && xmlReader.LocalName.Equals("Node") && xmlReader.NodeType != XmlNodeType.EndElement)
                        {
                            typStr = xmlReader.GetAttribute("name");

                            //Acording to IEC61850 LN types cannot include invalid chars so ) ( , and / are prevented by the AD editor.
                            if (typStr.Contains(" "))
                                typStr = typStr.Replace(" ", "");
                            if (typStr.Contains("("))
                                typStr = typStr.Replace("(", "");
                            if (typStr.Contains(")"))
                                typStr = typStr.Replace(")", "");
                            if (typStr.Contains(","))
                                typStr = typStr.Replace(",", "");
                            if (typStr.Contains("/"))
                                typStr = typStr.Replace("/", "");

                            // The list is reused for each Node; its items are copied into the
                            // cache with AddRange, so clearing it here doesn't affect entries
                            // already cached.
                            tempParameterInParameterList.Clear();

                            bool skipReadCall = false;
                            // Walks forward from the Node start until the closing
                            // commonSA:Parameters tag, any commonSA:Object node, or the end of the
                            // file.
                            while (true)
                            {
                                skipReadCall = false;
                                parameterInnerLooperCount++;
                                //On parameters end
                                if (xmlReader.Prefix.Equals("commonSA") && xmlReader.LocalName.Equals("Parameters") && xmlReader.NodeType == XmlNodeType.EndElement)
                                    break;

                                //On object end
                                if (xmlReader.Prefix.Equals("commonSA") && xmlReader.LocalName.Equals("Object"))
                                    break;

                                //Pick parameter
                                if (xmlReader.Prefix.Equals("commonSA") && xmlReader.LocalName.Equals("Parameter") && xmlReader.NodeType != XmlNodeType.EndElement)
                                {
                                    string cases = xmlReader.GetAttribute("cases");
                                    // ReadOuterXml consumes the whole Parameter element and leaves
                                    // the reader on the node after it; skipReadCall stops the
                                    // extra Read below from jumping over that node.
                                    string xmlString = xmlReader.ReadOuterXml();
                                    skipReadCall = true;

                                    string initialValue = "";
                                    DRAVEVIO.PCM.ObjectTypes.FI.PST.ParameterData templateParameter = new DRAVEVIO.PCM.ObjectTypes.FI.PST.ParameterData(
                                        cases, xmlString, null, nso);

                                    PST.ParameterData templateParameter2 = null;

                                    // The IEC 61850 name starts out equal to the native name taken
                                    // from the parameter XML.
                                    templateParameter.IEC61850Name = templateParameter.NativeName;

                                    if (IsIPAddress(templateParameter.NativeName))
                                    {
                                        // Parameters whose native name IsIPAddress accepts get a
                                        // dotted four-group display format.
                                        templateParameter.Format = "##0.##0.##0.##0";
                                    }

                                    tempParameterInParameterList.Add(templateParameter);
                                }

                                if (!skipReadCall)
                                {
                                    if (!xmlReader.Read())
                                        break;
                                }
                            }

                            if (tempParameterInParameterList.Count > 0)
                            {
                                // Nodes that share an LN name add to one list, so several Node
                                // elements after the same Name end up in a single cache entry.
                                if (!collectedParameters.ContainsKey(iedGuid))
                                    collectedParameters.Add(iedGuid,
                                        new Dictionary<string, List<IParameterTypeData>>());

                                if (collectedParameters[iedGuid].ContainsKey(lnFileName))
                                {
                                    collectedParameters[iedGuid][lnFileName].AddRange(
                                        tempParameterInParameterList);
                                }
                                else
                                {
                                    collectedParameters[iedGuid].Add(lnFileName,
                                        new List<IParameterTypeData>());
                                    collectedParameters[iedGuid][lnFileName].AddRange(
                                        tempParameterInParameterList);
                                }
                            }
                        }
                    }
                    }
                    catch (XmlException ex)
                    {
                        // A malformed file is reported and yields null; the finally block closes
                        // the reader on this path and on every other path out of the try.
                        new PCMToolMessage(resourceManager.GetString("invalidXMLFile") + ex.Message, Category.ErrorDeveloper);
                        return null;
                    }
                    finally
                    {
                        xmlReader.Close();
                    }

                    // Elapsed ticks are measured from executionSWStart and added to
                    // parameterTypeDataReading.
                    long timeDif = DateTime.Now.Ticks;
                    timeDif -= executionSWStart.Ticks;
                    parameterTypeDataReading += timeDif;

                    /* Time for checking if it has been already loaded. */
                    List<IParameterTypeData> paramResult = new List<IParameterTypeData>();

                    int parameterResultIndex = -1;
                    // Unlike the cache check above, parts with no cached entry are skipped here,
                    // so a partial result can be returned.
                    if (collectedParameters.ContainsKey(iedGuid))
                    {
                        /* Get the parameters for each function - should be only 1 */
                        foreach (string fctId in functionIdsList)
                        {
                            parameterResultIndex++;
                            if (collectedParameters[iedGuid].ContainsKey(
                                fctId + "_" + functionRevisionsList[parameterResultIndex]))
                                paramResult.AddRange(
                                    collectedParameters[iedGuid][fctId
                                        + "_" + functionRevisionsList[parameterResultIndex]]);
                        }
                    }
                    // When no part matched any parsed LN name, control falls through to the final
                    // return null.
                    if (paramResult.Count > 0)
                        return paramResult.ToArray();
                    /* End of checking of if it has been already loaded. */
                }
                else
                {
                    // Reached when the AD file or the "ad.resources" file is missing.
                    new PCMToolMessage(resourceManager.GetString("invalidPath"), Category.ErrorDeveloper);
                    return null;
                }
            }
            else
            {
                return null;
            }

            return null;
        }
        #endregion

        #region Public methods
        #region To be implemented
        /// <summary>
        /// This method has not been implemented
        /// </summary>
        /// <param name="culture">Culture</param>
        /// <param name="standard">Standard</param>
        public System.Collections.Hashtable GetACTDescriptions(System.Globalization.CultureInfo culture, string standard)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        /// <summary>
        /// Returns all mappings for CommunicationEvents
        /// </summary>
        /// <param name="culture">Culture to get for</param>
        /// <param name="standard">Terminology</param>
        /// <returns>List of CommunicationEvent mappings</returns>
        public System.Collections.Hashtable GetCommunicationEventDescriptions(System.Globalization.CultureInfo culture, string standard)
        {
            //New Hashtable for events
            Hashtable commEvObj = new Hashtable();

            //Get resource file for Event descriptions
            System.Globalization.CultureInfo tempCulture = culture;
            string tempStandard = standard;
            string confpackVersionStr = "3.0";

            // The stored ConPack revision picks the resource version folder; revisions "1.3",
            // "2.1" and "2.5" share the folders of "1.2" and "2.0", so they are mapped to those.
            confpackVersionStr = this.propertyHandler.ConPackRevision;
            if (string.Compare(confpackVersionStr, "1.3", StringComparison.InvariantCultureIgnoreCase) == 0)
                confpackVersionStr = "1.2";
            if (string.Compare(confpackVersionStr, "2.1", StringComparison.InvariantCultureIgnoreCase) == 0)
                confpackVersionStr = "2.0";
            if (string.Compare(confpackVersionStr, "2.5", StringComparison.InvariantCultureIgnoreCase) == 0)
                confpackVersionStr = "2.0";
            // When a wizard object is active and has order-code version info, its ConPack version
            // replaces the revision chosen above.
            ConPackUtilities.OrderCodeVersionInfo active_OrderCodeVersionInfo = null;
            if (this.activeWizNso != null)
                active_OrderCodeVersionInfo = ConPackUtilities.ConPackUtilities.GetOrderCodeVersionInfo(this.activeWizNso);
            if (active_OrderCodeVersionInfo != null)
                confpackVersionStr = active_OrderCodeVersionInfo.ConPack_Version;

            string resourceDirectoryPath = "";
            // Tries the two-letter upper-case language first, e.g. "de-DE" gives "DE", then the
            // full culture name "de-DE", then "EN".
            resourceDirectoryPath = Path.Combine(Path.Combine(Path.Combine(GetThisDescriptionFileDirectory(),
                confpackVersionStr), "Language Support"), tempCulture.Name.Substring(0, 2).ToUpperInvariant());
            if (!Directory.Exists(resourceDirectoryPath))
                resourceDirectoryPath = Path.Combine(Path.Combine(Path.Combine(GetThisDescriptionFileDirectory(),
                    confpackVersionStr), "Language Support"), tempCulture.Name);

            if (!Directory.Exists(resourceDirectoryPath))
            {
                new PCMToolMessage(resourceManager.GetString("languageNotSupported") + ": " + tempCulture.Name.Substring(0, 2) + ". " + resourceManager.GetString("defaulting"), Category.ErrorNormalUser, "", this.Caption);
                resourceDirectoryPath = Path.Combine(Path.Combine(Path.Combine(GetThisDescriptionFileDirectory(),
                    confpackVersionStr), "Language Support"), "EN");
            }

            // The standard argument is used as the folder name as given; if that folder is
            // missing, the sibling "IEC" folder is taken without being checked.
            resourceDirectoryPath = Path.Combine(resourceDirectoryPath, tempStandard);
            if (!Directory.Exists(resourceDirectoryPath))
            {
                new PCMToolMessage(resourceManager.GetString("standardNotSupported") + ": " + tempStandard + ". " + resourceManager.GetString("defaulting"), Category.ErrorNormalUser, "", this.Caption);
                resourceDirectoryPath = Path.Combine(Directory.GetParent(resourceDirectoryPath).FullName, "IEC");
            }

            // Without "ad.resources" in the resolved folder, an empty table is returned.
            if (File.Exists(Path.Combine(resourceDirectoryPath, "ad.resources")))
            {
                try
                {
                    //Load the detailed descriptions
                    IResourceReader rd = new ResourceReader(Path.Combine(resourceDirectoryPath, "ad.resources"));
                    IDictionaryEnumerator ide = rd.GetEnumerator();
                    // Every entry of the resource file is copied; when a key is already in the
                    // table, the first value is kept.
                    while (ide.MoveNext())
                    {
                        if (!commEvObj.Contains(ide.Key))
                            commEvObj.Add(ide.Key, ide.Value);
                    }
                    rd.Close();
                }
                catch (Exception ex)
                {
                    // Read errors are rethrown as a general exception that carries the original
                    // message.
                    throw new Exception("Error while getting language mappings.\n" + ex.Message);
                }
            }
            return commEvObj;
        }

        /// <summary>
        /// This method has not been implemented
        /// </summary>
        /// <param name="culture">Culture</param>
        /// <param name="standard">Standard</param>
        public System.Collections.Hashtable GetEventListDescriptions(System.Globalization.CultureInfo culture, string standard)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        /// <summary>
        /// This method has not been implemented
        /// </summary>
        /// <param name="culture">Culture</param>
        /// <param name="standard">Standard</param>
        public System.Collections.Hashtable GetGDEDescriptions(System.Globalization.CultureInfo culture, string standard)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        /// <summary>
        /// This method has not been implemented.
        /// </summary>
        /// <param name="culture">Culture</param>
        /// <param name="standard">Standard</param>
        public System.Collections.Hashtable GetParameterDescriptions(System.Globalization.CultureInfo culture, string standard)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        /// <summary>
        /// This method has not been implemented.
        /// </summary>
        /// <param name="culture">Culture</param>
        /// <param name="standard">Standard</param>
        public System.Collections.Hashtable GetSMTDescriptions(System.Globalization.CultureInfo culture, string standard)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        /// <summary>
        /// This method has not been implemented.
        /// </summary>
        /// <param name="culture">Culture</param>
        /// <param name="standard">Standard</param>
        public System.Collections.Hashtable GetSignalMonitoringDescriptions(System.Globalization.CultureInfo culture, string standard)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        /// <summary>
        /// This method has not been implemented.
        /// </summary>
        System.Collections.ArrayList IPCMLanguageMappingBroker.GetSupportedCultures()
        {
            throw new Exception("The method or operation is not implemented.");
        }
        #endregion

        #region To be overridden by more specific type

        /// <summary>
        /// Returns a PCMACTDispatcher instance
        /// </summary>
        /// <param name="nso">Structure navigator object</param>
        /// <returns>PCMACTDispatcher</returns>
        public IPCMACTDispatcher GetPCMACTDispatcher(IPCMNavigatorStructureObject nso)
        {
            // Each call returns a new dispatcher; the navigator object is not used.
            return new Tiger.ACT.ACTDispatcher();
        }

        /// <summary>
        /// Returns a PCMConfigurationDispatcher instance
        /// </summary>
        /// <param name="nso">Structure navigator object</param>
        /// <returns>PCMConfigurationDispatcher</returns>
        public IPCMConfigurationDispatcher GetPCMConfigurationDispatcher(IPCMNavigatorStructureObject nso)
        {
            return new DRAVEVIO.PCM.ObjectTypes.FI.Tiger.CDS.CDSDispatcher();
        }

        /// <summary>
        /// Returns a PCMCDSTypeData instance
        /// </summary>
        /// <returns></returns>
        public IPCMCDSTypeData GetCDSTypeData(IPCMNavigatorStructureObject nso)
        {
            // Frame versions from 2.4 upward get the v3 type data: 2.3 gives the older dispatcher,
            // while 2.4, 2.10 and 3.0 give v3.
            if (nso.Kernel.PCMFrameVersion.Major > 2
                || (nso.Kernel.PCMFrameVersion.Major >= 2 && nso.Kernel.PCMFrameVersion.Minor >= 4))
            {
                return GetCDSTypeData_v3(nso);
            }
            return new DRAVEVIO.PCM.ObjectTypes.FI.Tiger.CDS.CDSTypeDataDispatcher();
        }

        private IPCMCDSTypeData GetCDSTypeData_v3(IPCMNavigatorStructureObject nso)
        {
            return new Tiger.CDS.CDSTypeDataDispatcher_v3();
        }

        /// <summary>
        /// Returns a PCMLCTDispatcher instance
        /// </summary>
        /// <returns>PCMLCTDispatcher</returns>
        public ILCTDispatcher GetLCTDispatcher()
        {
            return new DRAVEVIO.PCM.ObjectTypes.FI.Tiger.LCTDispatcher();
        }

        /// <summary>
        /// Returns a PCMCMTDispatcher instance
        /// </summary>
        /// <returns>PCMCMTDispatcher</returns>
        public ICMTDispatcher GetDispatcherBroker()
        {
            // The dispatcher receives this object's kernel.
            return new Tiger.CMT.CMTDispatcher(this.kernel);
        }

        /// <summary>
        /// Returns a PCMCMTTypeData instance
        /// </summary>
        /// <returns></returns>
        public ICMTTypeDataBroker GetTypeDataBroker()
        {
            return new Tiger.CMT.CMTTypeDataBroker();
        }

        /// <summary>
        /// Returns a string from the Tiger resource file.
        /// </summary>
        /// <param name="name">The key name.</param>
        /// <param name="currentCulture">The current cultur (used to get the correct translation).</param>
        /// <param name="symbolStandard">Symbol standard.</param>
        /// <returns>The sought after string (or the name param if something goes wrong).</returns>
        public string GetString(string name, CultureInfo currentCulture, Terminology symbolStandard)
        {
            string resourceDirPath = "";

            System.Resources.ResourceManager tempRM;
            string localized = "";
            string confpackVersionStr = "3.0";
            // Same version mapping as in GetCommunicationEventDescriptions: "1.3" becomes "1.2",
            // "2.1" and "2.5" become "2.0", and an active wizard object's order-code version
            // overrides them.
            confpackVersionStr = this.propertyHandler.ConPackRevision;
            if( string.Compare( confpackVersionStr, "1.3", StringComparison.InvariantCultureIgnoreCase ) == 0 )
                confpackVersionStr = "1.2";
            if( string.Compare( confpackVersionStr, "2.1", StringComparison.InvariantCultureIgnoreCase ) == 0 )
                confpackVersionStr = "2.0";
            if (string.Compare(confpackVersionStr, "2.5", StringComparison.InvariantCultureIgnoreCase) == 0)
                confpackVersionStr = "2.0";
            ConPackUtilities.OrderCodeVersionInfo active_OrderCodeVersionInfo = null;
            if( this.activeWizNso != null )
                active_OrderCodeVersionInfo = ConPackUtilities.ConPackUtilities.GetOrderCodeVersionInfo( this.activeWizNso );
            if( active_OrderCodeVersionInfo != null )
                confpackVersionStr = active_OrderCodeVersionInfo.ConPack_Version;

            // A null culture leaves localized empty, which leads to the error message and the name
            // being returned unchanged below.
            if (currentCulture != null)
                localized = currentCulture.Name;
            // The full culture name is used when a folder with that name exists; otherwise the
            // first two letters in upper case are used, so "fi-FI" without its own folder becomes
            // "FI".
            if (!Directory.Exists(Path.Combine(Path.Combine(Path.Combine(GetThisDescriptionFileDirectory(), confpackVersionStr), "Language Support"), localized))
                && localized.Length > 1)
                localized = localized.Substring(0, 2).ToUpperInvariant();

            if ((currentCulture != null) && (currentCulture.Name != null) && (localized.Length > 1))
                resourceDirPath = Path.Combine(Path.Combine(Path.Combine(GetThisDescriptionFileDirectory(), confpackVersionStr), "Language Support"), localized);
            else
            {
                new PCMToolMessage("CurrentCulture argument in IPCMLocalization.GetString() was null or empty.", Category.ErrorNormalUser);
                return name;
            }

            if (!Directory.Exists(resourceDirPath))
            {
                new PCMToolMessage(resourceManager.GetString("languageNotSupported") + ": "
                    + currentCulture.Name + ". " + resourceManager.GetString("defaulting"), Category.ErrorNormalUser);
                resourceDirPath = Path.Combine(Path.Combine(Path.Combine(GetThisDescriptionFileDirectory(),
                    confpackVersionStr), "Language Support"), "EN");
            }

            // IEC_61850 maps to the folder "IEC61850"; any other terminology uses its enum name,
            // with "IEC" as the fallback folder.
            resourceDirPath = Path.Combine(resourceDirPath, symbolStandard == Terminology.IEC_61850 ? "IEC61850" : symbolStandard.ToString());
            if (!Directory.Exists(resourceDirPath))
            {
                new PCMToolMessage(resourceManager.GetString("standardNotSupported") + ": "
                    + symbolStandard.ToString() + ". " + resourceManager.GetString("defaulting"), Category.ErrorNormalUser);
                resourceDirPath = Path.Combine(Directory.GetParent(resourceDirPath).FullName, "IEC");
            }

            // Existence is checked for "ad.resources", but the manager below is created from the
            // AD_RES_PATH base name in the same folder.
            if (File.Exists(Path.Combine(resourceDirPath, "ad.resources")))
            {
                try
                {
                    // A file-based ResourceManager reads resources straight from the folder rather
                    // than from a satellite assembly.
                    tempRM = ResourceManager.CreateFileBasedResourceManager(AD_RES_PATH, resourceDirPath, null);
                }
                catch (Exception e)
                {
                    new PCMToolMessage(resourceManager.GetString("invalidResourceFile") + e.Message, Category.ErrorDeveloper);
                    return name;
                }

                try
                {
                    string tempStr = name;

                    if (tempRM != null)
                    {
                        // A null or empty lookup result returns the key itself, so callers always
                        // get a non-empty string when the key is non-empty.
                        if (!String.IsNullOrEmpty(tempStr = tempRM.GetString(name)))
                            return tempStr;
                        else
                            return name;
                    }
                }
                catch
                {
                }
                finally
                {
                    // Releases the resource files the manager opened, on every path after it was
                    // created.
                    tempRM.ReleaseAllResources();
                }
            }
            return name;
        }

        /// <summary>
        /// Creates and returns an instance of the a SCLDispatcher
        /// </summary>
        /// <returns>Instance of the SCLDispatcher</returns>
        public ISCLDispatcher GetDispatcher()
        {
            return new DRAVEVIO.PCM.ObjectTypes.FI.Tiger.SCL.SCLDispatcher();
        }

        /// <summary>
        /// Creates and returns an instance of the a SCLTypeData
        /// </summary>
        /// <returns>Instance of the SCLTypeData</returns>
        public ISCLTypeData GetSCLTypeData(IPCMNavigatorStructureObject nso)
        {
            /* Get the device file path */
            string deviceFilePath = "";
            try
            {
                // Errors from the device-file lookup are ignored; an empty or missing path falls
                // back to the parent IED's AD file path.
                deviceFilePath = ConPackUtilities.ConPackUtilities.GetDeviceFilePath(GetParentIEDNso(nso));
            }
            catch
            {
            }
            if (String.IsNullOrEmpty(deviceFilePath) || !File.Exists(deviceFilePath))
                deviceFilePath = ConPackUtilities.ConPackUtilities.GetADFilePath(GetParentIEDNso(nso));

            /* Check and act if the type data dictionary is to big */
            if (!ht_ad_type_data.ContainsKey(nso.GuidValue))
                HandleTypeDataDictionaryMemoryUsage(nso);

            /* Make sure the ad type data dictionary holds an entry for this object */
            if (ad_type_data_documents == null)
                this.ad_type_data_documents = new Dictionary<Guid, XmlDocument>();
            // An entry is added with a null document so the load step below fills it for a new
            // object.
            if (!this.ad_type_data_documents.ContainsKey(nso.GuidValue))
                this.ad_type_data_documents.Add(nso.GuidValue, null);


            /* Get the AD file path */
            string adFilePath = ConPackUtilities.ConPackUtilities.GetADFilePath(GetParentIEDNso(nso));


            /* Check if the ad document should be reloaded */
            if (this.ad_type_data_documents[nso.GuidValue] != null)
            {
                // Only file names are compared, upper-cased and trimmed: the last '/' part of the
                // cached document's BaseURI against the last directory-separator part of the
                // current AD path. The same file name in another folder therefore keeps the cached
                // document.
                string[] splitArr = this.ad_type_data_documents[nso.GuidValue].BaseURI.Split('/');
                string adBaseUri = "t_conf_1";
                string adUri = "t_conf_2";
                if (splitArr.Length > 0)
                    adBaseUri = splitArr[splitArr.Length - 1].ToUpperInvariant().Trim();
                splitArr = adFilePath.Split(Path.DirectorySeparatorChar);
                if (splitArr.Length > 0)
                    adUri = splitArr[splitArr.Length - 1].ToUpperInvariant().Trim();
                if (adBaseUri != adUri)
                {
                    this.ad_type_data_documents[nso.GuidValue] = null;
                }
            }

            /* Load ad document to dictionary if it doesn't exist */
            if (this.ad_type_data_documents[nso.GuidValue] == null)
            {
                // The document is loaded without whitespace nodes and without an XmlResolver, so
                // external references in the file are not fetched.
                this.ad_type_data_documents[nso.GuidValue] = new XmlDocument();
                this.ad_type_data_documents[nso.GuidValue].PreserveWhitespace = false;
                this.ad_type_data_documents[nso.GuidValue].XmlResolver = null;
                this.ad_type_data_documents[nso.GuidValue].Load(adFilePath);

                // Each fresh load deletes the temporary folders recorded so far and starts a new
                // list, which is passed by ref to the type-data object created below.
                this.DeleteSCLDispatcherTempFiles();
                l_SclDispTempFolders = new List<string>();
            }

            //Check if it is a version 4 compliant application
            if ((nso.Kernel.PCMFrameVersion != null)
                && ((nso.Kernel.PCMFrameVersion.Major == 2) && (nso.Kernel.PCMFrameVersion.Minor == 4)
                   || (
                   (nso.Kernel.PCMFrameVersion.Major > 2)
                   || ((nso.Kernel.PCMFrameVersion.Major == 2) && (nso.Kernel.PCMFrameVersion.Minor >= 8))
                   )))
            {
                //new version
                return this.GetV4SCLTypeData(nso);
            }
            else if ((nso.Kernel.PCMFrameVersion != null)
                && ((nso.Kernel.PCMFrameVersion.Major != 2) || (nso.Kernel.PCMFrameVersion.Minor != 0)))
            {
                //version in-between
                return this.GetV2SCLTypeData(nso);
            }
            else
                return new Tiger.SCL.SCLTypeData(nso, ref l_SclDispTempFolders, this.ad_type_data_documents[nso.GuidValue]);
        }

        // GetSCLTypeData uses this variant for frame versions other than 2.0 that are not 2.4, not
        // 2.8 or later and not above major 2, e.g. 2.1, 2.6 or 1.x. It uses the V4 variant for
        // 2.4, 2.8 or later and any major above 2, and the original type for 2.0 or a null
        // version.
        private ISCLTypeData GetV2SCLTypeData(IPCMNavigatorStructureObject nso)
        {
            return new Tiger.SCL.SCLTypeData_2(nso, ref l_SclDispTempFolders,
                        this.ad_type_data_documents[nso.GuidValue]);
        }

        private ISCLTypeData GetV4SCLTypeData(IPCMNavigatorStructureObject nso)
        {
            return new Tiger.SCL.SCLTypeData_4(nso, ref l_SclDispTempFolders,
                        this.ad_type_data_documents[nso.GuidValue]);
        }


        // Deletes each recorded folder with its contents; the first error ends the loop silently.
        // The list is then set to null, so callers assign a new list right after, as
        // GetSCLTypeData and GetTransactionDispatcher do.
        private void DeleteSCLDispatcherTempFiles()
        {
            try
            {
                foreach (string tempFolder in l_SclDispTempFolders)
                {
                    if (Directory.Exists(tempFolder))
                        Directory.Delete(tempFolder, true);
                }
            }
            catch
            {
            }
            l_SclDispTempFolders = null;
        }

        /// <summary>
        /// This is the last method to be excecuted in order to 
        /// support unloading of ad_documents.
        /// </summary>
        /// <param name="nso">
        /// Null if Unload() will be called by the last TigerObject
        /// </param>
        public void Unload_ad_documents(IPCMNavigatorStructureObject nso)
        {
            // A non-null object removes only its own cached document; null drops the whole
            // dictionary, which GetSCLTypeData creates again on its next call.
            if (nso != null)
            {
                ad_type_data_documents[nso.GuidValue] = null;
                ad_type_data_documents.Remove(nso.GuidValue);
            }
            else
            {
                ad_type_data_documents = null;
            }
        }

        /// <summary>
        /// Creates and returns an instance of the a TransactionDispatcher
        /// </summary>
        /// <returns>Instance of the TransactionDispatcher</returns>
        public ITransactionDispatcher GetTransactionDispatcher(IPCMNavigatorStructureObject nso)
        {
            // Starts a new temporary-folder list and clears this object's cached AD document, so
            // the next GetSCLTypeData call reloads the file from disk.
            DeleteSCLDispatcherTempFiles();
            l_SclDispTempFolders = new List<string>();

            //Reset the AD document - since the SCL had to be modified this time.
            if (ad_type_data_documents != null)
                if (ad_type_data_documents.ContainsKey(nso.GuidValue))
                    ad_type_data_documents[nso.GuidValue] = null;

            return new DRAVEVIO.PCM.ObjectTypes.FI.Tiger.CRW.TransactionDispatcher();
        }

        /// <summary>
        /// Creates and returns an instance of the a DRAVEVIO.PCM.ObjectTypes.FI.Tiger.IEDUM.IEDUMDispatcher
        /// </summary>
        /// <returns>Instance of the DRAVEVIO.PCM.ObjectTypes.FI.Tiger.IEDUM.IEDUMDispatcher</returns>
        public IIEDUMDispatcher GetIEDUMDispatcher()
        {
            return new DRAVEVIO.PCM.ObjectTypes.FI.Tiger.IEDUM.IEDUMDispatcher();
        }

        ///<summary>
        ///Creates and returns an instance of the a DRAVEVIO.PCM.ObjectTypes.FI.Tiger.IEDUM.IEDUMTypeData
        ///</summary>
        ///<returns>Instance of the DRAVEVIO.PCM.ObjectTypes.FI.Tiger.IEDUM.IEDUMTypeData</returns>
        public IIEDUMTypeDataBroker GetIEDUMTypeDataBroker()
        {
            return new DRAVEVIO.PCM.ObjectTypes.FI.Tiger.IEDUM.IEDUMTypeDataBroker();
        }
        
        #endregion

        #region Implementation

        ///<summary>
        ///Project close hook; nothing is done here.
        ///</summary>
        public void ProjectClose(string serverName, string projectName, string projectGuidValue, HookPhase phase)
        {
        }
        #endregion
        #endregion
    }
}
