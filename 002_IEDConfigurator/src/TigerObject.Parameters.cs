/*
 * Provides the fault-record window opened from a verb, a factory for parameter dispatchers, and
 * the parameter type data for DNP3 and Modbus function nodes. GetParameters turns a function
 * node's ID into a "group+category" key. When that key is not cached for the node's IED, it reads
 * the IED's AD description file with an XmlTextReader and a file-based ResourceManager, builds
 * ParameterData objects for each parameter category before the Services section, and stores them
 * per IED GUID in collectedParameters, then answers from that cache. oldGetParameters uses a
 * similar file and resource lookup but keeps only the matching category and returns a fresh array
 * without touching the cache. Both add elapsed ticks and loop counts to shared counter fields.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Resources;
using System.Xml;
using System.IO;
using System.Security.Cryptography;
using System.Text;

using PCMI = DRAVEVIO.PCM.PCMInterfaces;
using PT = DRAVEVIO.PCM.PCMInterfaces.Data.ParameterDataServer;
using PCMV = DRAVEVIO.PCM.PCMInterfaces.PCMVerbEventArgs;
using PST = DRAVEVIO.PCM.ObjectTypes.FI.PST;
using COP = DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities;
using LogCategory = DRAVEVIO.PCM.Utility.Logging.Category;
using ToolMessage = DRAVEVIO.PCM.Utility.Exceptions.PCMToolMessage;

using EnumTypes = DRAVEVIO.PCM.Data.EnumTypes;
using DRAVEVIO.FI.Tiger.UpdateTool;
using DRAVEVIO.FI.FaultRecordTool;


namespace DRAVEVIO.PCM.ObjectTypes.FI
{
    public partial class TigerObject : GlobalizedObject
    {
        /// <summary>
        /// Opens a non-modal fault form for the clicked node. Each click creates a new form and
        /// overwrites the fault field. Earlier forms stay open and still release themselves through
        /// fault_FormClosed.
        /// </summary>
        private void faultVerb_Click(object sender, PCMV e)
        {
            string fileName = string.Empty;
            string currentExePath = string.Empty;
            // Starts from the folder that holds this assembly.
            currentExePath = Path.GetDirectoryName(this.GetType().Assembly.Location);
            // Climbs two levels. For an assembly in X\Y\Z\lib.dll, the folder is X\Y\Z, its parent
            // is X\Y, and the result is X, so the file is X\FaultRecords.xml.
            currentExePath = Directory.GetParent(currentExePath).Parent.FullName;
            fileName = Path.Combine(currentExePath, "FaultRecords.xml");

            fault = new faultForm1(e.Nso, fileName);
            // The handler is attached before Show, so every form opened here is unsubscribed and
            // disposed when it closes.
            fault.FormClosed += new FormClosedEventHandler(fault_FormClosed);
            fault.Show();
        }

        /// <summary>
        /// Cleans up whichever fault form closed, which need not be the one the fault field
        /// currently points to.
        /// </summary>
        void fault_FormClosed(object sender, FormClosedEventArgs e)
        {
            faultForm1 closedForm = (faultForm1)sender;
            // Removing the handler drops the form's reference back to this object before the form
            // is disposed.
            closedForm.FormClosed -= new FormClosedEventHandler(fault_FormClosed);
            closedForm.Dispose();
            // The field is cleared only when the closed form is the current one, so closing an
            // older form keeps the reference to a newer, still open form.
            if (fault == closedForm)
                fault = null;
        }

        /// <summary>
        /// Return an Parameter Dispatcher Object.
        /// </summary>
        public PCMI.Tools.PST.IPCMParameterDispatcher GetParameterDispatcher(PCMI.IPCMNavigatorStructureObject nso)
        {
            // A new dispatcher is built for the given node on every call. Nothing is cached here.
            return new ParameterDispatcher.ParameterDispatcher(nso);
        }

        /// <summary>
        /// Returns the parameter type data that describes the parameter set of a
        /// DNP3 or Modbus function node. The parsed categories are cached per IED.
        /// </summary>
        /// <param name="nso">A structure node for which we want to find parameters.</param>
        /// <returns>A parameter type data array that describes the available parameters for a
        /// structure node in the PCM Structure.</returns>
        public PCMI.Data.ParameterDataServer.IParameterTypeData[] GetParameters(PCMI.IPCMNavigatorStructureObject nso)
        {
            XmlTextReader tr = null;
            ResourceManager rm = null;
            string functionid = "";
            string functionRevision = "";
            string groupName = "";
            string objectName = "";
            string catString = "";
            Guid iedguid;
            string langCat = "";
            int numericSuffix = 0;
            // These flags mark the two pairs of literal function IDs handled below. Later, they
            // limit which parameters are kept for those functions.
            bool isFCD507 = false;
            bool isFCD507A = false;

            // The cache is keyed by the parent IED's GUID, so all function nodes under one IED
            // share one parsed set of categories.
            PCMI.IPCMNavigatorStructureObject iednso = GetParentIEDNso(nso);
            iedguid = iednso.GuidValue;

            // Only DNP3 and Modbus function nodes are handled. Any other node type returns null.
            if ((int)nso.PCMObjectType.Type == (int)PCMI.PCMObjectType.DNP3Function || (int)nso.PCMObjectType.Type == (int)PCMI.PCMObjectType.ModbusFunction)
            {
                
                try
                {
                    // A missing FunctionID leaves functionid empty. That text has no "+", so the
                    // method returns null at the else branch below.
                    if (nso.Dso.HasProperty("FunctionID")) functionid = (string)nso.Dso.GetPropertyValue("FunctionID");
                    if (nso.Dso.HasProperty("FunctionRevision")) functionRevision = (string)nso.Dso.GetPropertyValue("FunctionRevision");
                    

                        try
                        {
                            DateTime dtFile = DateTime.Now;
                            // Only an ID containing "-" is treated as a GUID and resolved to a
                            // type name. Any other text is used as the lookup key as it stands.
                            if (functionid.Contains("-"))
                            {
                                // The four literal IDs form two pairs. The first ID of each pair
                                // is replaced by the second and sets isFCD507. The second ID, when
                                // given directly, sets isFCD507A. The comparison ignores case.
                                if (string.Compare(functionid, "fcd50ad1-0a9a-45da-b1fb-d5cb8e45c77b", StringComparison.InvariantCultureIgnoreCase) == 0)
                                {
                                    functionid = "fcd50ad1-0a9a-45da-b1fb-d5cb8e45c77a";
                                    isFCD507 = true;
                                }
                                else if (string.Compare(functionid, "fcd50ad1-0a9a-45da-b1fb-d5cb8e45c77a", StringComparison.InvariantCultureIgnoreCase) == 0)
                                {
                                    isFCD507A = true;
                                }
                                else if (string.Compare(functionid, "c7ee2203-c65b-48e1-af21-051aa98faa5b", StringComparison.InvariantCultureIgnoreCase) == 0)
                                {
                                    functionid = "c7ee2203-c65b-48e1-af21-051aa98faa5c";
                                    isFCD507 = true;
                                }
                                else if (string.Compare(functionid, "c7ee2203-c65b-48e1-af21-051aa98faa5c", StringComparison.InvariantCultureIgnoreCase) == 0)
                                {
                                    isFCD507A = true;
                                }

                                // A malformed GUID throws here and is logged by the catch below.
                                // functionid then keeps its GUID text, which has no "+", so the
                                // method returns null.
                                Guid funGuid = new Guid(functionid);
                                // The type name resolved from the GUID, the parent IED and the
                                // revision becomes the cache key for the rest of the method.
                                langCat = COP.ConPackUtilities.GetTypeNameWithGuid(funGuid, GetParentIEDNso(nso), true, functionRevision);
                                functionid = langCat;
                            }


                            // Elapsed ticks are added to the shared fileReadTime counter. This is
                            // skipped when resolution throws.
                            long fileElapsedTicks = DateTime.Now.Ticks;
                            fileElapsedTicks -= dtFile.Ticks;
                            fileReadTime += fileElapsedTicks;
                        }
                        catch (Exception ex)
                        {
                            new ToolMessage(resourceManager.GetString("invalidProperties") + " " + ex.Message, LogCategory.Error);
                        }
                        // Dots become underscores unless the key contains "DNP3.0". For example,
                        // "A.B+C" becomes "A_B+C", while a key containing "DNP3.0" keeps all its
                        // dots.
                        if (functionid.Contains("."))
                        {
                            if (!functionid.Contains("DNP3.0")) functionid = functionid.Replace(".", "_");
                        }
                        // Only a key containing "+" can be looked up. Keys built while parsing
                        // have the form group+category.
                        if (functionid.Contains("+"))
                        {
                            // On a hit, a new array copied from the cached list is returned. On a
                            // miss, the IED's whole dictionary is cleared before reparsing,
                            // because the parse below appends to existing lists and would
                            // otherwise add each parameter twice.
                            if (collectedParameters.ContainsKey(iedguid))
                            {
                                if (collectedParameters[iedguid].ContainsKey(functionid))
                                {
                                    return collectedParameters[iedguid][functionid].ToArray();
                                }
                                else collectedParameters[iedguid].Clear();
                            }
                        }
                        else
                        {
                            return null;
                        }
                }
                catch
                {
                    // An error reading the properties is logged and not rethrown. The method still
                    // goes on if functionid is non-empty.
                    new ToolMessage(resourceManager.GetString("invalidProperties"), LogCategory.Error);
                }
                if (String.IsNullOrEmpty(functionid)) return null;

                // Locate the AD file for this function.
                string adFileName = "";

                // This is the AD description file that is parsed below.
                adFileName = COP.ConPackUtilities.GetADFilePath(nso);
                string resDir = "";
                COP.OrderCodeVersionInfo versionInfo = COP.ConPackUtilities.GetOrderCodeVersionInfo(nso);
                // The resource folder is the description folder\ConPack version\Language
                // Support\language. If no version info is found, resDir stays empty, fails the
                // existence check and triggers the warning below.
                if (versionInfo != null) resDir = Path.Combine(Path.Combine(Path.Combine(GetDescriptionFileDirectory(nso), versionInfo.ConPack_Version), "Language Support"), COP.ConPackUtilities.GetLanguage(nso));
                if (!Directory.Exists(resDir)) 
                {
                    // An unsupported language is logged as a warning, and the English folder is
                    // used instead when version info exists.
                    new ToolMessage(resourceManager.GetString("languageNotSupported") + ": " + COP.ConPackUtilities.GetLanguage(nso) + ". " + resourceManager.GetString("defaulting"), LogCategory.Warning, "", nso.Caption);
                    if (versionInfo != null) resDir = Path.Combine(Path.Combine(Path.Combine(GetDescriptionFileDirectory(nso),versionInfo.ConPack_Version), "Language Support"), "EN");
                }
                // The standard's subfolder is appended to the language folder.
                resDir = Path.Combine(resDir, COP.ConPackUtilities.GetStandard(nso));
                if (!Directory.Exists(resDir))
                {
                    new ToolMessage(resourceManager.GetString("standardNotSupported") + ": " + COP.ConPackUtilities.GetStandard(nso) + ". " + resourceManager.GetString("defaulting"), LogCategory.Warning, "", nso.Caption);
                    // A missing standard folder is replaced by its sibling "IEC" folder under the
                    // same language folder.
                    resDir = Path.Combine(Directory.GetParent(resDir).FullName, "IEC");
                }
                // Both the AD file and the compiled resource file AD_RES_PATH.resources in resDir
                // must exist. If either is missing, the method logs an error and returns null.
                if (!(File.Exists(adFileName) && System.IO.File.Exists(System.IO.Path.Combine(resDir, AD_RES_PATH + ".resources"))))
                {
                    new ToolMessage(resourceManager.GetString("invalidPath"), LogCategory.Error);
                    return null;
                }
                try
                {
                    tr = new XmlTextReader(adFileName);
                    // With no resolver, the reader does not fetch external resources such as DTDs
                    // referenced by the file.
                    tr.XmlResolver = null;
                }
                catch (Exception ex)
                {
                    new ToolMessage(resourceManager.GetString("invalidXMLFile") + ex.Message, LogCategory.Error);
                    return null;
                }
                try
                {
                    // The resources for ParameterData are read from AD_RES_PATH.resources in
                    // resDir, which was checked to exist above.
                    rm = ResourceManager.CreateFileBasedResourceManager(AD_RES_PATH, resDir, null);
                }
                catch (Exception ex)
                {
                    new ToolMessage(resourceManager.GetString("invalidResourceFile") + ex.Message, LogCategory.Error);
                    return null;
                }
                // This one list is cleared and refilled for each category node. AddRange copies
                // its elements into the cache, so clearing it later does not empty cached lists.
                List<PT.IParameterTypeData> tpda = new List<PT.IParameterTypeData>();
                if (rm == null) return null;
                // The parse time is added to parameterTypeDataReading once the file is closed.
                DateTime dtParam = DateTime.Now;
                
                try
                {
                // Walks the whole file node by node until a Services element or the end of the
                // file. Name elements set the current objectName, and Node elements start a
                // category that is read in the inner loop.
                while (tr.Read())
                {
                    parameterLooperCount++;
                    // If this is the Services section, stop.
                    if (string.Compare(tr.LocalName, "Services", StringComparison.InvariantCultureIgnoreCase) == 0)
                    {
                        break;
                    }
                    else if (tr.Prefix.Equals("commonSA") && tr.LocalName.Equals("Name") && tr.NodeType != XmlNodeType.EndElement)
                    {
                        tr.Read();
                        objectName = tr.Value;
                    }
                    // The category suffix is recomputed on every node from the latest objectName.
                    langCat = string.Empty;
                    numericSuffix = 0;
                    // catString is the text after the last "_", or the whole name when there is no
                    // "_". For "Abc_Settings", it is "Settings".
                    catString = objectName.Substring(objectName.LastIndexOf("_") + 1);
                    // With a numeric suffix, the preceding segment is included. For
                    // "Abc_Settings_2", langCat is "Abc_Settings", its last "_" is at index 3, and
                    // catString becomes objectName from index 4, which is "Settings_2".
                    if (int.TryParse(catString, out numericSuffix) == true)
                    {
                        try
                        {
                            langCat = objectName.Substring(0, objectName.LastIndexOf("_"));
                            catString = objectName.Substring(langCat.LastIndexOf("_") + 1);
                        }
                        catch
                        {
                            // This is reached when a numeric name has no "_", such as "12".
                            // Substring(0, -1) throws, and catString stays "12".
                            new ToolMessage("Problematic category encountered in typedata.", LogCategory.Warning);
                        }

                    }
                    
                    
                    // Each commonSA:Node start element begins one parameter category.
                    if ((tr.Prefix.Equals("commonSA") && tr.LocalName.Equals("Node") && tr.NodeType != XmlNodeType.EndElement))
                    {
                        // Spaces, parentheses, commas and slashes are removed, so "Group (A/B)"
                        // becomes "GroupAB". This forms the first half of the cache key.
                        groupName = tr.GetAttribute("name");
                        if (groupName.Contains(" "))
                        {
                            groupName = groupName.Replace(" ", "");
                        }
                        if (groupName.Contains("("))
                        {
                            groupName = groupName.Replace("(", "");
                        }
                        if (groupName.Contains(")"))
                        {
                            groupName = groupName.Replace(")", "");
                        }
                        if (groupName.Contains(","))
                        {
                            groupName = groupName.Replace(",", "");
                        }
                        if (groupName.Contains("/"))
                        {
                            groupName = groupName.Replace("/", "");
                        }

                        // Read the parameters of this category and add them to the list.
                        tpda.Clear();
                        // This is set when ReadOuterXml has already moved the reader, so the loop
                        // must not call Read again.
                        bool advancenode = false;
                        // Reads parameters until the end of commonSA:Parameters, any
                        // commonSA:Object node, or the end of the file. The node where it stops is
                        // then passed over by the outer Read.
                        while (true)
                        {
                            advancenode = false;
                            parameterInnerLooperCount++;
                            // If this is the end of the parameter section, we're done.
                            if (tr.Prefix.Equals("commonSA") && tr.LocalName.Equals("Parameters") && tr.NodeType == XmlNodeType.EndElement)
                            {
                                break;
                            }
                            if (tr.Prefix.Equals("commonSA") && tr.LocalName.Equals("Object")) break;
                            // If this is a parameter node, add it to the list.
                            if (tr.Prefix.Equals("commonSA") && tr.LocalName.Equals("Parameter") && tr.NodeType != XmlNodeType.EndElement)
                            {
                                // GetAttribute returns null when the attribute is absent, so cases
                                // is null rather than "0" in that case.
                                string cases = "0";
                                cases = tr.GetAttribute("cases");
                                // ReadOuterXml returns the whole element and leaves the reader on
                                // the next node. An extra Read here would skip the following
                                // sibling Parameter.
                                string curText = tr.ReadOuterXml();
                                advancenode = true;

                                string multiText = "";
                                // Only the exact text unit="°C" is matched. The added
                                // unitConversion attribute is then part of the XML passed to
                                // ParameterData.
                                curText = curText.Replace("unit=\"°C\"", "unit=\"°C\" unitConversion=\"absolutetemperature\"");
                                PST.ParameterData ptd = null;
                                ptd = new PST.ParameterData(cases, curText, rm, nso);
                                PST.ParameterData multiData = null;
                                {
                                    // The IEC 61850 name is set from the native name for every
                                    // parameter, including the multi-group copies below.
                                    ptd.IEC61850Name = ptd.NativeName;
                                    // IP address parameters get a dotted four-part display format.
                                    if (IsIPAddress(ptd.NativeName))
                                    {
                                        ptd.Format = "##0.##0.##0.##0";
                                    }
                                    // A multi-group parameter is not added itself. Only numbered
                                    // copies of it are stored.
                                    if (ptd.Category == PT.ParameterFunction.MultiGroup)
                                    {
                                        // 3ksdp00238730 Multiphase task, add dynamic multigroup
                                        int multiLimit = 5;
                                        // Set initial multi group count to 5. This count will increase to 7 if the order code version is D or later
                                        try
                                        {
                                            // The character at index 17 of the IED's order code is
                                            // compared with "D". "D" or any letter after it raises
                                            // the limit to 7. A missing property or a code shorter
                                            // than 18 characters throws, and the limit stays 5.
                                            string versionLetter = ((string)iednso.Dso.GetPropertyValue("OrderCode")).Substring(17, 1);
                                            if (!(versionLetter.CompareTo("D") < 0)) multiLimit = 7;
                                        }
                                        catch { }
                                        // i runs from 1 to multiLimit - 1, which gives 4 copies,
                                        // or 6 for the higher limit.
                                        for (int i = 1; i < multiLimit; i++)
                                        {
                                            multiData = null;
                                            // Every occurrence of the native name gets a suffix.
                                            // For example, "X.Y" becomes "X.Y_SG_2" for i = 2, and
                                            // groupNumber="2" is inserted just before the
                                            // dataCategory= attribute.
                                            multiText = curText.Replace(ptd.NativeName, ptd.NativeName + "_SG_" + i.ToString());
                                            multiText = multiText.Insert(multiText.IndexOf("dataCategory="), "groupNumber=\"" + i.ToString() + "\" ");
                                            DateTime dt = DateTime.Now;
                                            // Building each copy is timed into
                                            // parameterReaderReading.
                                            multiData = new PST.ParameterData(cases, multiText, rm, nso);
                                            long readerElapsedTicks = DateTime.Now.Ticks;
                                            readerElapsedTicks -= dt.Ticks;
                                            parameterReaderReading += readerElapsedTicks;
                                            multiData.IEC61850Name = multiData.NativeName;
                                            tpda.Add(multiData);
                                        }
                                    }
                                    else
                                    {
                                        // For the isFCD507A IDs, only names containing "Ind" are
                                        // kept. For the isFCD507 IDs, only names containing
                                        // "SPCSO" are kept. All other functions keep every
                                        // non-group parameter.
                                        if (isFCD507A)
                                        {
                                            if (ptd.IEC61850Name.Contains("Ind"))
                                                tpda.Add(ptd);
                                        }
                                        else if (isFCD507)
                                        {
                                            if (ptd.IEC61850Name.Contains("SPCSO"))
                                                tpda.Add(ptd);
                                        }
                                        else
                                            tpda.Add(ptd);
                                    }
                                }
                            }
                            // The reader is advanced only when ReadOuterXml did not already do so.
                            // Read returning false ends the loop at the end of the file.
                            if (!advancenode)
                            {
                                if (!tr.Read())
                                {
                                    break;
                                }
                            }
                        }
                        // A category with no kept parameters is not cached.
                        if (tpda.Count > 0)
                        {
                            if (collectedParameters.ContainsKey(iedguid) == false) collectedParameters.Add(iedguid, new Dictionary<string, List<PT.IParameterTypeData>>());
                            // The key is groupName + "+" + catString. For example, node "Main (A)"
                            // under object "Abc_Settings" gives "MainA+Settings", and a later node
                            // with the same key appends to that list.
                            if (collectedParameters[iedguid].ContainsKey(groupName + "+" + catString))
                            {
                                collectedParameters[iedguid][groupName + "+" + catString].AddRange(tpda);
                            }
                            else
                            {
                                collectedParameters[iedguid].Add(groupName + "+" + catString, new List<PT.IParameterTypeData>());
                                collectedParameters[iedguid][groupName + "+" + catString].AddRange(tpda);
                            }

                            // Only objects whose name ends in "_Settings" with no numeric suffix
                            // match. Their parameters are also stored under a second key built
                            // from the object name.
                            if (string.Compare(catString, "Settings", StringComparison.InvariantCultureIgnoreCase) == 0)
                            {
                                string newCategory = "";
                                // For "Abc_Settings", this gives "Abc+Settings". Unlike the group
                                // key, this list is replaced rather than appended to.
                                newCategory = objectName.Substring(0, objectName.LastIndexOf("_")) + "+" + catString;
                                if (collectedParameters.ContainsKey(iedguid) == false) collectedParameters.Add(iedguid, new Dictionary<string, List<PT.IParameterTypeData>>());
                                if (collectedParameters[iedguid].ContainsKey(newCategory))
                                {
                                    collectedParameters[iedguid][newCategory].Clear();
                                    collectedParameters[iedguid][newCategory].AddRange(tpda);
                                }
                                else
                                {
                                    collectedParameters[iedguid].Add(newCategory, new List<PT.IParameterTypeData>());
                                    collectedParameters[iedguid][newCategory].AddRange(tpda);
                                }
                            }
                        }
                        
                    }
                }
                }
                catch (XmlException ex)
                {
                    // A malformed file is logged, the reader is closed, and null is returned.
                    // Lists cached before the error remain.
                    new ToolMessage(resourceManager.GetString("invalidXMLFile") + ex.Message, LogCategory.Error);
                    tr.Close();
                    return null;
                }
                rm = null;

                tr.Close();
                long paramElapsedTicks = DateTime.Now.Ticks;
                paramElapsedTicks -= dtParam.Ticks;
                parameterTypeDataReading += paramElapsedTicks;
                // The requested key is answered from the freshly filled cache. If the file has no
                // such category, the method falls through and returns null.
                if (collectedParameters.ContainsKey(iedguid) && collectedParameters[iedguid].ContainsKey(functionid)) return collectedParameters[iedguid][functionid].ToArray();
            }
            else
            {
                return null;
            }
            return null;
        }

        /// <summary>
        /// Matches six exact, case-sensitive native names. Virtual, so a derived class can change
        /// the set.
        /// </summary>
        public virtual bool IsIPAddress(string nativeName)
        {
            switch (nativeName)
            {
                case "LD0.LLN0.NamPlt.eIp": return true;
                case "LD0.LLN0.NamPlt.eIpSubNet": return true;
                case "LD0.LLN0.NamPlt.eIpFront": return true;
                case "LD0.LLN0.NamPlt.eIpSNTPpri": return true;
                case "LD0.LLN0.NamPlt.eIpSNTPsec": return true;
                case "LD0.LLN0.NamPlt.eIpGateWay": return true;
                default: return false;
            }
        }

        /// <summary>
        /// Returns the parameter type data that describes the parameter set of a
        /// DNP3 or Modbus function node, read directly from the description file
        /// without caching.
        /// </summary>
        /// <param name="nso">A structure node for which we want to find parameters.</param>
        /// <returns>A parameter type data array that describes the available parameters for a
        /// structure node in the PCM Structure.</returns>
        public PCMI.Data.ParameterDataServer.IParameterTypeData[] oldGetParameters(PCMI.IPCMNavigatorStructureObject nso)
        {

            XmlTextReader tr = null;
            ResourceManager rm = null;
            string functionid = "";
            string functionRevision = "";
            string groupName = "";
            string objectName = "";
            string catString = "";

            // Only DNP3 and Modbus function nodes are handled. Other node types return null.
            if ((int)nso.PCMObjectType.Type == (int)PCMI.PCMObjectType.DNP3Function || (int)nso.PCMObjectType.Type == (int)PCMI.PCMObjectType.ModbusFunction)
            {
                
                try
                {
			        if (nso.Dso.HasProperty("FunctionID")) functionid = (string)nso.Dso.GetPropertyValue("FunctionID");
			        if (nso.Dso.HasProperty("FunctionRevision")) functionRevision = (string)nso.Dso.GetPropertyValue("FunctionRevision");

                        try
                        {
                            DateTime dtFile = DateTime.Now;
                            if (functionid.Contains("-"))
                            {
                                // The GUID is resolved without the literal ID remapping or filter
                                // flags used in GetParameters.
                                Guid funGuid = new Guid(functionid);
                                functionid = COP.ConPackUtilities.GetTypeNameWithGuid(funGuid, GetParentIEDNso(nso), true, functionRevision);
                            }


                            long fileElapsedTicks = DateTime.Now.Ticks;
                            fileElapsedTicks -= dtFile.Ticks;
                            fileReadTime += fileElapsedTicks;
                        }
                        catch (Exception ex)
                        {
                            new ToolMessage(resourceManager.GetString("invalidProperties") + " " + ex.Message, LogCategory.Error);
                        }
                        // All dots are replaced here, with no "DNP3.0" exception.
                        if (functionid.Contains(".")) functionid = functionid.Replace(".", "_");
                        // The key is split at its last "+". For example, "Grp+Settings" gives
                        // functionid "Grp" and catString "Settings". Without a "+", catString
                        // stays empty.
                        if (functionid.Contains("+"))
                        {
                            catString = functionid.Substring(functionid.LastIndexOf("+") + 1);
                            functionid = functionid.Substring(0, functionid.LastIndexOf("+"));
                        }
                }
                catch
                {
                    new ToolMessage(resourceManager.GetString("invalidProperties"), LogCategory.Error);
                }
                if (String.IsNullOrEmpty(functionid)) return null;

                // Locate the AD file for this function.
                string adFileName = "";

                adFileName = COP.ConPackUtilities.GetADFilePath(nso);
                string resDir = "";
                // This path has no ConPack version level, unlike the one in GetParameters.
                resDir = Path.Combine(Path.Combine(GetDescriptionFileDirectory(nso), "Language Support"), COP.ConPackUtilities.GetLanguage(nso));
                if (!Directory.Exists(resDir)) 
                {
                    new ToolMessage(resourceManager.GetString("languageNotSupported") + ": " + COP.ConPackUtilities.GetLanguage(nso) + ". " + resourceManager.GetString("defaulting"), LogCategory.Warning, "", nso.Caption);
                    // An unsupported language falls back to the English folder, with a warning.
                    resDir = Path.Combine(Path.Combine(GetDescriptionFileDirectory(nso),"Language Support"), "EN");
                }
                resDir = Path.Combine(resDir, COP.ConPackUtilities.GetStandard(nso));
                if (!Directory.Exists(resDir))
                {
                    new ToolMessage(resourceManager.GetString("standardNotSupported") + ": " + COP.ConPackUtilities.GetStandard(nso) + ". " + resourceManager.GetString("defaulting"), LogCategory.Warning, "", nso.Caption);
                    // A missing standard folder falls back to the sibling "IEC" folder.
                    resDir = Path.Combine(Directory.GetParent(resDir).FullName, "IEC");
                }
                // Both the AD file and AD_RES_PATH.resources must exist. Otherwise the method
                // returns null.
                if (!(File.Exists(adFileName) && System.IO.File.Exists(System.IO.Path.Combine(resDir, AD_RES_PATH + ".resources"))))
                {
                    new ToolMessage(resourceManager.GetString("invalidPath"), LogCategory.Error);
                    return null;
                }
                try
                {
                    tr = new XmlTextReader(adFileName);
                    tr.XmlResolver = null;
                }
                catch (Exception ex)
                {
                    new ToolMessage(resourceManager.GetString("invalidXMLFile") + ex.Message, LogCategory.Error);
                    return null;
                }
                try
                {
                    rm = ResourceManager.CreateFileBasedResourceManager(AD_RES_PATH, resDir, null);
                }
                catch (Exception ex)
                {
                    new ToolMessage(resourceManager.GetString("invalidResourceFile") + ex.Message, LogCategory.Error);
                    return null;
                }
                // Parameters from every matching node accumulate here. The list is never cleared,
                // and nothing is cached.
                ArrayList tpda = new ArrayList();
                if (rm == null) return null;
                DateTime dtParam = DateTime.Now;
                // Reads until a Services element or the end of the file, tracking the current
                // objectName as in GetParameters.
                while (tr.Read())
                {
                    parameterLooperCount++;

                    // If this is the Services section, stop.
                    if (string.Compare(tr.LocalName, "Services", StringComparison.InvariantCultureIgnoreCase) == 0)
                    {
                        break;
                    }
                    else if ((tr.Prefix.Equals("commonSA") && tr.LocalName.Equals("Name") && tr.NodeType != XmlNodeType.EndElement))
                    {
                        tr.Read();
                        objectName = tr.Value;
                    }
                    // With an empty catString, EndsWith always returns true, so only the group or
                    // name test below filters nodes.
                    if (objectName.EndsWith(catString))
                    {

                        if ((tr.Prefix.Equals("commonSA") && tr.LocalName.Equals("Node") && tr.NodeType != XmlNodeType.EndElement))
                        {
                            groupName = tr.GetAttribute("name");
                            if (groupName.Contains(" "))
                            {
                                groupName = groupName.Replace(" ", "");
                            }
                            if (groupName.Contains("("))
                            {
                                groupName = groupName.Replace("(", "");
                            }
                            if (groupName.Contains(")"))
                            {
                                groupName = groupName.Replace(")", "");
                            }
                            if (groupName.Contains(","))
                            {
                                groupName = groupName.Replace(",", "");
                            }
                            if (groupName.Contains("/"))
                            {
                                groupName = groupName.Replace("/", "");
                            }

                            // A node matches when its cleaned name equals functionid, or when
                            // objectName equals functionid + "_" + catString, ignoring case. For
                            // example, key "Grp+Settings" matches a node named "Grp" or an object
                            // named "Grp_Settings".
                            if (string.Compare(groupName, functionid, StringComparison.InvariantCultureIgnoreCase) == 0 || string.Compare(objectName, functionid + "_" + catString, StringComparison.InvariantCultureIgnoreCase) == 0)
                            {
                                // Read the parameters of this category and add them to the list.
                                bool advancenode = false;
                                // Same stop rules as GetParameters: the end of
                                // commonSA:Parameters, any commonSA:Object node, or the end of the
                                // file.
                                while (true)
                                {
                                    advancenode = false;
                                    parameterInnerLooperCount++;
                                    // If this is the end of the parameter section, we're done.
                                    if (tr.Prefix.Equals("commonSA") & tr.LocalName.Equals("Parameters") & tr.NodeType == XmlNodeType.EndElement)
                                    {
                                        break;
                                    }
                                    if (tr.Prefix.Equals("commonSA") & tr.LocalName.Equals("Object")) break;
                                    // If this is a parameter node, add it to the list.
                                    if ((tr.Prefix.Equals("commonSA") && tr.LocalName.Equals("Parameter") && tr.NodeType != XmlNodeType.EndElement))
                                    {
                                        string cases = tr.GetAttribute("cases");
                                        // ReadOuterXml already moves the reader, so advancenode
                                        // stops the extra Read.
                                        string curText = tr.ReadOuterXml();
                                        advancenode = true;

                                        string multiText = "";

                                        PST.ParameterData ptd = null;

                                        // Unlike GetParameters, °C units are not rewritten, and
                                        // parameters are not filtered by function ID.
                                        ptd = new PST.ParameterData(cases, curText, rm, nso);
                                        PST.ParameterData multiData = null;
                                        {
                                            ptd.IEC61850Name = ptd.NativeName;
                                            if (IsIPAddress(ptd.NativeName))
                                            {
                                                ptd.Format = "##0.##0.##0.##0";
                                            }
                                            // The copy count is fixed at four (i = 1 to 4), with
                                            // no order code check.
                                            if (ptd.Category == PT.ParameterFunction.MultiGroup)
                                            {
                                                // 3ksdp00238730 Multiphase task, add dynamic multigroup
                                                for (int i = 1; i < 5; i++)
                                                {
                                                    multiData = null;
                                                    // Copies are renamed with "_SG_" and a number and
                                                    // get a groupNumber attribute, as in GetParameters.
                                                    multiText = curText.Replace(ptd.NativeName, ptd.NativeName + "_SG_" + i.ToString());
                                                    multiText = multiText.Insert(multiText.IndexOf("dataCategory="), "groupNumber=\"" + i.ToString() + "\" ");
                                                    DateTime dt = DateTime.Now;
                                                    multiData = new PST.ParameterData(cases, multiText, rm, nso);
                                                    long readerElapsedTicks = DateTime.Now.Ticks;
                                                    readerElapsedTicks -= dt.Ticks;
                                                    parameterReaderReading += readerElapsedTicks;
                                                    multiData.IEC61850Name = multiData.NativeName;
                                                    tpda.Add(multiData);
                                                }
                                            }
                                            else tpda.Add(ptd);
                                        }
                                    }
                                    if (!advancenode)
                                    {
                                        if (!tr.Read())
                                        {
                                            break;
                                        }
                                    }
                                }

                            }
                        }
                    }
                }
                // The resource manager reference is released before the reader is closed and the
                // parse time is recorded.
                rm = null;

                tr.Close();
                long paramElapsedTicks = DateTime.Now.Ticks;
                paramElapsedTicks -= dtParam.Ticks;
                parameterTypeDataReading += paramElapsedTicks;
                // Returns an empty array, not null, when the file was read but no node matched.
                return (PT.IParameterTypeData[])tpda.ToArray(typeof(PT.IParameterTypeData));
            }
            else
            {
                return null;
            }
        }
    }
}
