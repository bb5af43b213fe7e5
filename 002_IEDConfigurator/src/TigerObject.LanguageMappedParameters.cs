/*
 * Resolves the language- and standard-specific parameter descriptions for the functions assigned
 * to an application logical node, and caches them per parent IED. The node's FunctionID property
 * is split into function name and revision pairs. The AD parameter file path and the localized
 * resource directory are then resolved, falling back to an application design, EN and IEC folders
 * when needed. If every requested function is already cached for the IED, the cached parameters
 * are returned without reading any file. Otherwise the AD XML is streamed and each Node's
 * Parameter elements become ParameterData objects stored under the enclosing Name. Finally the
 * matching entries are collected into the result.
 */
using System;
using System.Collections.Generic;
using DRAVEVIO.PCM.Data;
using DRAVEVIO.PCM.PCMConfigurationWizard;
using DRAVEVIO.PCM.PCMInterfaces;
using DRAVEVIO.PCM.PCMInterfaces.Connectivity.CDS;
using DRAVEVIO.PCM.PCMInterfaces.Data.ParameterDataServer;
using DRAVEVIO.PCM.Utility.Exceptions;
using DRAVEVIO.PCM.Utility.Logging;
using IO = System.IO;
using ConPackUtilities = DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities;

namespace DRAVEVIO.PCM.ObjectTypes.FI
{
    public partial class TigerObject : GlobalizedObject, IPCMObjectType_v2, IPCMParameterTypeDataBroker, IPCMConfigurationWizardBroker, IPCMParameterForCommunicationBroker, IPCMLanguageMappingBroker, IPCMCDSTypeDataBroker
                    , IPCMGetLanguageMappedParameterDataBroker, IPCMMenuForCommunicationBroker
    {
        /// <summary>
        /// This is an implementation of the Get Language Mapped Parameter Data Broker interface 
        /// which will return the language differentiated parameters
        /// </summary>
        #region IPCMGetLanguageMappedParameterDataBroker Members

        public DRAVEVIO.PCM.PCMInterfaces.Data.ParameterDataServer.IParameterTypeData[] GetLanguageMappedParametersForLNs(DRAVEVIO.PCM.PCMInterfaces.IPCMNavigatorStructureObject nso, out string resourceFileDirectory)
        {
            #region Function Block Structure of AD file
            //<ServicesStoreSA TypeClass="SSA">
            //<Services>
            //            <commonSA:Object Description="" Kind="CSS">
            //                <commonSA:Name>COM600H_2</commonSA:Name>  
            //                <commonSA:Parameters Identifier="Parameters">
            //                   <commonSA:Parameter .../>
            //                   <commonSA:Parameter .../>
            //                   <commonSA:Parameter .../>
            //                   <commonSA:Parameter .../>
            //                   <commonSA:Parameter .../>
            //                </commonSA:Parameters>
            #endregion
            System.Xml.XmlTextReader reader = null;
            // Holds the descriptions from the ad.resources file in the resolved language folder,
            // and is passed to every ParameterData built during parsing.
            System.Resources.ResourceManager rm = null;
            string functionID = "";
            string functionRevision = "";
            string functionNodeName = "";
            string functionName = "";
            string function_Name = "";
            string function_Revision = "";
            // Joins several function entries inside one FunctionID value; each entry itself has
            // the form name_revision.
            string[] seperators = new string[] { "|PSTFilterFBRevSeparatorCOM600|" };
            // Every cache lookup and insert in this method uses the parent IED's Guid as the first
            // key, so logical nodes under the same IED share one set of parsed parameters.
            System.Guid iedNSOGuid = GetParentIEDNso(nso).GuidValue;
            string[] functionArray;
            List<string> functionNameList = new List<string>();
            List<string> functionRevisionList = new List<string>();
            string parametersPath = "";
            string functionBlockDescPath = "";
            // Stays empty unless path resolution reaches the end of its region, so callers get an
            // empty directory on non-APP nodes or on early failures.
            resourceFileDirectory = "";
            // Only application logical nodes carry function parameters; any other object type
            // drops straight to a null return.
            if (nso.PCMObjectType.Type == DRAVEVIO.PCM.Data.EnumTypes.DataStructureObjectType.Logical_node_for_APP)
            {
                try
                {
                    #region AD XML Reading for individual application LNs
                    if (nso.Dso.HasProperty("FunctionID", "DRAVEVIOParameterDataPropertyTable"))
                        functionID = (string)nso.Dso.GetPropertyValue("FunctionID", "DRAVEVIOParameterDataPropertyTable");
                    if (nso.Dso.HasProperty("FunctionRevision", "DRAVEVIOParameterDataPropertyTable"))
                        functionRevision = (string)nso.Dso.GetPropertyValue("FunctionRevision", "DRAVEVIOParameterDataPropertyTable");
                    // With RemoveEmptyEntries, "A_1|PSTFilterFBRevSeparatorCOM600|B_2" gives
                    // ["A_1", "B_2"], and a value with no separator becomes a one-entry array.
                    if (functionID.Contains(seperators[0]))
                    {
                        functionArray = functionID.Split(seperators, StringSplitOptions.RemoveEmptyEntries);
                    }
                    else
                    {
                        functionArray = new string[] { functionID };
                    }
                    functionNodeName = "";
                    // The two lists are filled in step, so index i of the revision list belongs to
                    // index i of the name list; later lookups rebuild "name_revision" from that
                    // pairing.
                    foreach (string fID in functionArray)
                    {
                        functionNodeName = fID;
                        function_Revision = "";
                        // The split uses the last underscore, so "Prot_Dist_3" gives name
                        // "Prot_Dist" and revision "3"; an entry without an underscore keeps its
                        // full text as the name and an empty revision.
                        if (fID.Contains("_"))
                        {
                            function_Revision = fID.Substring(fID.LastIndexOf("_") + 1);
                            functionNodeName = fID.Substring(0, fID.LastIndexOf("_"));
                        }
                        functionNameList.Add(functionNodeName);
                        functionRevisionList.Add(function_Revision);
                    }

                    #region AD COnPack PATH Determination
                    bool defaultingRequired = false;
                    // No order code version info means the ConPack path cannot be trusted, so an
                    // application design folder is used instead.
                    if (ConPackUtilities.ConPackUtilities.GetOrderCodeVersionInfo(nso) == null)
                    {
                        // appdata_version is a field, so the modal selection dialog is shown at
                        // most once while it stays non-empty, and later calls reuse the chosen
                        // design.
                        if (appdata_version == "")
                        {
                            ConPackUtilities.AppDesignSelection designSelection = new ConPackUtilities.AppDesignSelection(nso);
                            designSelection.ShowDialog();
                            appdata_version = designSelection.GetSelectedApplicationDesign();
                            designSelection.Dispose();
                            designSelection = null;
                            // Lets the window under the closed dialog process pending messages
                            // before the lengthy parsing starts.
                            System.Windows.Forms.Application.DoEvents();
                        }
                        defaultingRequired = true;
                    }
                    try
                    {
                        // If the ConPack lookup throws, the AD file is taken as pc00_complete.xml
                        // inside the selected application design folder under the description file
                        // directory.
                        parametersPath = ConPackUtilities.ConPackUtilities.GetADFilePath(nso);
                    }
                    catch
                    {
                        defaultingRequired = true;
                        parametersPath = IO.Path.Combine(IO.Path.Combine(GetDescriptionFileDirectory(nso), appdata_version), "pc00_complete.xml");
                    }
                    ConPackUtilities.OrderCodeVersionInfo orderCodeVersionInfo = null;
                    // Builds <descriptionDir>/<ConPack version or app design>/Language
                    // Support/<language>; the ConPack version is used only when no defaulting was
                    // triggered above.
                    if (!defaultingRequired)
                    {
                        orderCodeVersionInfo = ConPackUtilities.ConPackUtilities.GetOrderCodeVersionInfo(nso);
                        if (orderCodeVersionInfo != null)
                            functionBlockDescPath = IO.Path.Combine(IO.Path.Combine(IO.Path.Combine(GetDescriptionFileDirectory(nso), orderCodeVersionInfo.ConPack_Version), "Language Support"), ConPackUtilities.ConPackUtilities.GetLanguage(nso));
                    }
                    else
                    {
                        functionBlockDescPath = IO.Path.Combine(IO.Path.Combine(IO.Path.Combine(GetDescriptionFileDirectory(nso), appdata_version), "Language Support"), ConPackUtilities.ConPackUtilities.GetLanguage(nso));
                    }
                    // A missing language folder is reported as a warning and swapped for the EN
                    // folder of the same version; when the order code info is null in the
                    // non-defaulting branch, the path is left unchanged.
                    if (!IO.Directory.Exists(functionBlockDescPath))
                    {
                        new PCMToolMessage(resourceManager.GetString("languageNotSupported") + ": " + ConPackUtilities.ConPackUtilities.GetLanguage(nso) + ". " + resourceManager.GetString("defaulting"), Category.WARNING, "", nso.Caption);
                        if (!defaultingRequired)
                        {
                            if (orderCodeVersionInfo != null)
                                functionBlockDescPath = IO.Path.Combine(IO.Path.Combine(IO.Path.Combine(GetDescriptionFileDirectory(nso), orderCodeVersionInfo.ConPack_Version), "Language Support"), "EN");
                        }
                        else
                        {
                            functionBlockDescPath = IO.Path.Combine(IO.Path.Combine(IO.Path.Combine(GetDescriptionFileDirectory(nso), appdata_version), "Language Support"), "EN");
                        }
                    }
                    // The standard becomes the last folder, for example .../Language
                    // Support/DE/ANSI.
                    functionBlockDescPath = IO.Path.Combine(functionBlockDescPath, ConPackUtilities.ConPackUtilities.GetStandard(nso));
                    if (!IO.Directory.Exists(functionBlockDescPath))
                    {
                        new PCMToolMessage(resourceManager.GetString("standardNotSupported") + ": " + ConPackUtilities.ConPackUtilities.GetStandard(nso) + ". " + resourceManager.GetString("defaulting"), Category.WARNING, "", nso.Caption);
                        // Replaces only the last folder, so .../DE/ANSI becomes .../DE/IEC; the
                        // IEC folder itself is not checked here.
                        functionBlockDescPath = IO.Path.Combine(IO.Directory.GetParent(functionBlockDescPath).FullName, "IEC");
                    }
                    // The out parameter receives the final folder, whether or not the language or
                    // standard fallback was applied.
                    resourceFileDirectory = functionBlockDescPath;
                    #endregion

                    #region Return from dictionary if already loaded
                    // Any underscore anywhere in FunctionID allows the cache path; a FunctionID
                    // with no underscore at all returns null here, before any parsing.
                    if (functionID.Contains("_"))
                    {
                        if (collectedParameters.ContainsKey(iedNSOGuid))
                        {
                            List<IParameterTypeData> collectedList = new List<IParameterTypeData>();
                            // Starts at -1 so that the increment at the top of each pass gives 0
                            // for the first name, keeping it aligned with the revision list.
                            int functionCount = -1;
                            bool itemNotFound = true;
                            foreach (string func in functionNameList)
                            {
                                functionName = func;
                                functionCount++;
                                if (collectedParameters[iedNSOGuid].ContainsKey(functionName + "_" + functionRevisionList[functionCount]))
                                {
                                    collectedList.AddRange(collectedParameters[iedNSOGuid][functionName + "_" + functionRevisionList[functionCount]]);
                                }
                                else
                                {
                                    // One missing function clears the IED's whole cache and forces
                                    // a full reparse, so a partial set of cached entries is never
                                    // returned.
                                    collectedParameters[iedNSOGuid].Clear();
                                    itemNotFound = false;
                                    break;
                                }
                            }
                            // The cached result is returned only if every requested name_revision
                            // key was found.
                            if (itemNotFound)
                                return collectedList.ToArray();
                        }
                    }
                    else
                    {
                        return null;
                    }
                    #endregion
                    #endregion

                }
                catch
                {
                    // Any exception from property reading, dialogs or path resolution is reported
                    // but not rethrown; execution continues to the parsing region with whatever
                    // paths were set.
                    new PCMToolMessage(resourceManager.GetString("invalidProperties"), Category.FAIL);
                }

                #region AD Parsing
                // Covers nodes that had no FunctionID property at all, or a failure before it was
                // read.
                if (string.IsNullOrEmpty(functionID))
                    return null;
                // Both the AD XML file and ad.resources in the resolved description folder must
                // exist; otherwise an invalid-path failure is reported and null is returned.
                if (IO.File.Exists(parametersPath) && IO.File.Exists(IO.Path.Combine(functionBlockDescPath, "ad.resources")))
                {
                    try
                    {//Read the XML as text
                        reader = new System.Xml.XmlTextReader(parametersPath);
                        // With no resolver, external DTDs or entities referenced by the AD file
                        // are not fetched while reading.
                        reader.XmlResolver = null;
                    }
                    catch (Exception ex)
                    {//"Invalid XML format: Please check the XML details..."
                        new PCMToolMessage(resourceManager.GetString("invalidXMLFile") + ex.Message, Category.FAIL);
                        return null;
                    }
                    try
                    {//Read the Resource file to get the descriptions from.....
                        // Loads resources whose base name is AD_RES_PATH from the language and
                        // standard folder; with a null usingResourceSet the default ResourceSet
                        // type is used.
                        rm = System.Resources.ResourceManager.CreateFileBasedResourceManager(AD_RES_PATH, functionBlockDescPath, null);
                    }
                    catch (Exception ex)
                    {//"Invalid Resource file:Unable to read the resources..
                        new PCMToolMessage(resourceManager.GetString("invalidResourceFile") + ex.Message, Category.FAIL);
                        return null;
                    }
                    List<IParameterTypeData> paraList = new List<IParameterTypeData>();
                    if (rm != null)
                    {//Read the XML Document object model.....     
                        // The start time is used below to add this parse's elapsed ticks to the
                        // running parameterTypeDataReading total.
                        DateTime dtDatastart = DateTime.Now;
                        try
                        {
                        while (reader.Read())
                        {
                            // Counts every node read by the outer loop across calls, alongside the
                            // inner-loop counter further down.
                            parameterLooperCount++;
                            // Reading stops at the first node whose local name is Services,
                            // compared without regard to case and whether it is a start or end
                            // tag.
                            if (string.Compare(reader.LocalName, "Services", StringComparison.InvariantCultureIgnoreCase) == 0)
                            {
                                break;
                            }
                            // The text node after a commonSA:Name start tag gives the function
                            // name, for example "COM600H_2", that later Node sections are stored
                            // under.
                            if (reader.Prefix.Equals("commonSA") && reader.LocalName.Equals("Name") && reader.NodeType != System.Xml.XmlNodeType.EndElement)
                            {
                                reader.Read();
                                function_Name = reader.Value;
                            }

                            // Recomputed on every node; for "COM600H_2" it gives "2", and for a
                            // name without an underscore LastIndexOf returns -1, so the whole name
                            // is taken.
                            function_Revision = function_Name.Substring(function_Name.LastIndexOf("_") + 1);
                            if (reader.Prefix.Equals("commonSA") && reader.LocalName.Equals("Node") && reader.NodeType != System.Xml.XmlNodeType.EndElement)
                            {
                                // The name attribute is stripped of spaces, parentheses, commas
                                // and slashes, so "Ctrl (A/B), 1" becomes "CtrlAB1".
                                functionName = reader.GetAttribute("name");
                                if (functionName.Contains(" "))
                                {
                                    functionName = functionName.Replace(" ", "");
                                }
                                if (functionName.Contains("("))
                                {
                                    functionName = functionName.Replace("(", "");
                                }
                                if (functionName.Contains(")"))
                                {
                                    functionName = functionName.Replace(")", "");
                                }
                                if (functionName.Contains(","))
                                {
                                    functionName = functionName.Replace(",", "");
                                }
                                if (functionName.Contains("/"))
                                {
                                    functionName = functionName.Replace("/", "");
                                }
                                // The same list object is reused for every Node; the cache below
                                // gets copies of its items through AddRange, so clearing it does
                                // not empty the cached entries.
                                paraList.Clear();
                                bool itemAdded = false;
                                // Consumes the Node's content until the closing Parameters tag,
                                // any commonSA:Object node, or the end of the document.
                                while (true)
                                {
                                    itemAdded = false;
                                    parameterInnerLooperCount++;
                                    if (reader.Prefix.Equals("commonSA") && reader.LocalName.Equals("Parameters") && reader.NodeType == System.Xml.XmlNodeType.EndElement)
                                    {
                                        break;
                                    }
                                    if (reader.Prefix.Equals("commonSA") && reader.LocalName.Equals("Object"))
                                    {
                                        break;
                                    }
                                    /*Changed for handling for multi line description. Read explicit node and create a object*/
                                    if (reader.Prefix.Equals("commonSA") && reader.LocalName.Equals("Parameter") && reader.NodeType != System.Xml.XmlNodeType.EndElement)
                                    {
                                        string cases = reader.GetAttribute("cases");
                                        // ReadOuterXml returns the whole element, multi-line
                                        // descriptions included, and moves the reader past it;
                                        // itemAdded then stops an extra Read, which would
                                        // otherwise skip the following node.
                                        string paramNode = reader.ReadOuterXml();
                                        itemAdded = true;

                                        PST.ParameterData para = new PST.ParameterData(cases, paramNode, rm, nso);
                                        // The IEC 61850 name is set to the native name read from
                                        // the element.
                                        para.IEC61850Name = para.NativeName;
                                        // Parameters that IsIPAddress accepts get a dotted
                                        // four-part format mask.
                                        if (IsIPAddress(para.NativeName))
                                        {
                                            para.Format = "##0.##0.##0.##0";
                                        }
                                        paraList.Add(para);

                                    }
                                    if (!itemAdded)
                                        if (!reader.Read())
                                        {
                                            break;
                                        }
                                }
                                // Parameters are stored under function_Name from the last Name
                                // element, not the cleaned Node name, so each cache key has the
                                // name_revision form used by the lookups.
                                if (paraList.Count > 0)
                                {
                                    if (!collectedParameters.ContainsKey(iedNSOGuid))
                                        collectedParameters.Add(iedNSOGuid, new Dictionary<string, List<IParameterTypeData>>());
                                    if (collectedParameters[iedNSOGuid].ContainsKey(function_Name)) /*Changed from functionName to Function_Name */
                                    {
                                        // Several Node sections under one Name add to the same
                                        // list rather than replacing it.
                                        collectedParameters[iedNSOGuid][function_Name].AddRange(paraList);
                                    }
                                    else
                                    {
                                        collectedParameters[iedNSOGuid].Add(function_Name, new List<IParameterTypeData>()); /*Changed from functionName to Function_Name */
                                        collectedParameters[iedNSOGuid][function_Name].AddRange(paraList);
                                    }
                                }

                            }

                        }
                        }
                        catch (System.Xml.XmlException ex)
                        {
                            // Malformed XML ends the call with null; the finally block still
                            // closes the reader.
                            new PCMToolMessage(resourceManager.GetString("invalidXMLFile") + ex.Message, Category.FAIL);
                            return null;
                        }
                        finally
                        {
                            reader.Close();
                        }
                        // Drops the reference to the resource manager once all ParameterData
                        // objects have been built.
                        rm = null; //To dereference the resourcereader.

                        long ticks = System.DateTime.Now.Ticks;
                        ticks = ticks - dtDatastart.Ticks;
                        parameterTypeDataReading = parameterTypeDataReading + ticks;

                        // Only the functions requested by this node are copied out of the IED
                        // cache, even though the parse may have stored every function in the file.
                        List<IParameterTypeData> collectedList1 = new List<IParameterTypeData>();
                        int functionCount1 = -1;
                        if (collectedParameters.ContainsKey(iedNSOGuid))
                        {
                            foreach (string func in functionNameList)
                            {
                                functionName = func;
                                functionCount1++;
                                if (collectedParameters[iedNSOGuid].ContainsKey(functionName + "_" + functionRevisionList[functionCount1]))
                                {
                                    collectedList1.AddRange(collectedParameters[iedNSOGuid][functionName + "_" + functionRevisionList[functionCount1]]);
                                }
                            }
                        }
                        // When none of the requested name_revision keys were filled by the parse,
                        // control falls through to the null return at the end.
                        if (collectedList1.Count > 0)
                            return collectedList1.ToArray();
                    }
                    else
                    {
                        return null;
                    }
                }
                else
                {
                    new PCMToolMessage(resourceManager.GetString("invalidPath"), Category.FAIL);
                    return null;
                }
                #endregion
            }
            else return null;
            // Reached when parsing succeeded but produced no parameters for the requested
            // functions.
            return null;
        }

        #endregion
    }
}
