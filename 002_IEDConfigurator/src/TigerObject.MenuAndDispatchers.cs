/*
 * Builds the parameter menu for a function node of a device and answers the object type's other
 * broker calls. GetMenu resolves the node's function ID to a type name and finds the language- and
 * standard-specific resource folder. It then streams the description XML to copy out the matching
 * FUNCTION object and the FUNCTIONGROUP after it. These are wrapped into one fragment and handed,
 * with a file-based resource set, to a menu builder, and setting-group menus are layered on last.
 * GetNsosWithSettingGroups reuses GetMenu on every function descendant when the shared nsosWithSGs
 * cache has no entry. The timing fields are running tick totals that accumulate across calls.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Resources;
using System.Xml;

using DRAVEVIO.FI.SignalMonitoringDispatcher;
using DRAVEVIO.FI.ConfigurationWizardTiger;
using DRAVEVIO.FI.ObjectTypeCommon;
using DRAVEVIO.PCM.Data;
using DRAVEVIO.PCM.Data.EnumTypes;
using DRAVEVIO.PCM.Data.Events;
using DRAVEVIO.PCM.PCMConfigurationWizard;
using DRAVEVIO.PCM.PCMInterfaces;
using DRAVEVIO.PCM.PCMInterfaces.CMTInterfaces;
using DRAVEVIO.PCM.PCMInterfaces.Communication;
using DRAVEVIO.PCM.PCMInterfaces.Connectivity;
using DRAVEVIO.PCM.PCMInterfaces.Connectivity.CDS;
using DRAVEVIO.PCM.PCMInterfaces.Connectivity.MemoryHandling;
using DRAVEVIO.PCM.PCMInterfaces.Data.ParameterDataServer;
using DRAVEVIO.PCM.PCMInterfaces.Tools;
using DRAVEVIO.PCM.PCMInterfaces.Tools.CRW;
using DRAVEVIO.PCM.PCMInterfaces.Tools.DRInterfaces;
using DRAVEVIO.PCM.PCMInterfaces.Tools.IEDUM;
using DRAVEVIO.PCM.PCMInterfaces.Tools.MonitoringInterfaces;
using DRAVEVIO.PCM.PCMInterfaces.Tools.PST;
using DRAVEVIO.PCM.PCMInterfaces.Tools.SMTInterfaces.SMTCapability;
using DRAVEVIO.PCM.Tools.ACTInterfaces;
using DRAVEVIO.PCM.Tools.ICMInterfaces;
using DRAVEVIO.PCM.Tools.LCT;
using DRAVEVIO.PCM.Utility.Exceptions;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities;
using LogCat = DRAVEVIO.PCM.Utility.Logging.Category;
using IDataStructureObject = DRAVEVIO.PCM.Data.IDataStructureObject;
using ProjectDataServer = DRAVEVIO.PCM.Data.ProjectDataServer;

namespace DRAVEVIO.PCM.ObjectTypes.FI
{
    public partial class TigerObject : GlobalizedObject, IPCMObjectType_v2, IPCMCDSMemoryHandling, IPCMPaDSMemoryHandling, IPCMParameterDispatcherBrokerWithIedNso, IPCMParameterDispatcherInterfaceVersionBroker, IPCMParameterForCommunicationBroker, IPCMMenuForCommunicationBroker, IPCMLanguageMappingBroker, IPCMParameterTypeDataBroker, IPCMParameterTypeDataInterfaceVersionBroker, IPCMSignalMonitoringDispatcherBroker, IPCMDRDispatcherBroker, IPCMConfigurationWizardBroker, IPCMACTDispatcherBroker, IPCMCDSDispatcherBroker, IPCMCDSTypeDataBroker, IPCMCommunicationMode_v2, ILCTDispatcherBroker, ICMTBrokers, ISCLDispatcherBroker, ISCLTypeDataBroker, IPCMTransactionDispatcherBroker, IIEDUMDispatcherBroker, IPCMProjectHooks, ICMBroker, IPCMDocumentViewer, IPCMGetLanguageMappedParameterDataBroker, IPCMSMTCapabilityBroker, IPCMLocalization_v3
    {
        #region Initialization

        #region IPCMParameterDispatcherBroker Interface Methodes
        /// <summary>
        /// Returns null for a node that is not a function, for an empty function name, for missing
        /// files, or for unreadable XML or resources. It also returns null when no matching
        /// function and function group are found. Otherwise it returns the built menu, or the
        /// setting-group variant when adding that succeeds.
        /// </summary>
        public IParameterMenu GetMenu(IPCMNavigatorStructureObject nso)
        {
            // Overwritten with DateTime.Now before the lookup it times, so this initial value is
            // never measured.
            System.DateTime startTime = new DateTime();

            // Receives the assembled XMLFrag fragment that MenuBuilder turns into the parameter
            // menu.
            XmlDocument outMenu = new XmlDocument();
            ResourceManager tmpResMan = null;
            XmlTextReader reader = null;
            string revision = "";
            // Holds the part of the type name after the last '+', which selects one named function
            // among several in the description file.
            string recievedFunctionName = "";
            string funcName = "";
            string functionGroupTag = null;

            // Concatenation buffer for the fragment; it stays empty unless all four collected XML
            // pieces are present.
            string determinedMenu = "";
            // Counts the Menu elements copied from the matched function; more than one makes the
            // fragment wrap them in an extra Menu element.
            int menuCount = 0;
            bool functionGroupFound = false;
            // Set when the function ID is remapped, so the shared menu loses its binary input
            // section; the partner ID sets the output flag instead.
            bool removeBinaryInputs = false;
            bool removeBinaryOutputs = false;

            // Any other node type is only logged at Information level, so callers must handle a
            // null menu.
            if (nso.PCMObjectType.Type != DataStructureObjectType.Function && nso.PCMObjectType.Type != DataStructureObjectType.ApplicationFunction)
            {
                new PCMToolMessage("Tried to get parameter menu from wrong kind of nso (not IED)", LogCat.Information);
                return null;
            }

            try
            {
                // Missing properties leave empty strings. A failed cast lands in the outer catch,
                // which logs a warning and continues with whatever funcName already holds.
                if (nso.Dso.HasProperty("FunctionID"))
                    funcName = (string)nso.Dso.GetPropertyValue("FunctionID");
                if (nso.Dso.HasProperty("FunctionRevision"))
                    revision = (string)nso.Dso.GetPropertyValue("FunctionRevision");

                // Failures in GUID parsing or type lookup are swallowed here, so funcName keeps
                // its raw or remapped GUID text and processing continues with it.
                try
                {
                    startTime = DateTime.Now;
                    // A hyphen is taken to mean the ID is a GUID that still has to be resolved to
                    // a type name.
                    if (funcName.Contains("-"))
                    {
                        // Each GUID pair shares one description entry. The first ID is rewritten
                        // to its partner and loses its binary inputs, while the partner itself
                        // keeps its ID and loses its binary outputs.
                        if (string.Compare(funcName, "fcd50ad1-0a9a-45da-b1fb-d5cb8e45c77b", StringComparison.InvariantCultureIgnoreCase) == 0)
                        {
                            funcName = "fcd50ad1-0a9a-45da-b1fb-d5cb8e45c77a";
                            removeBinaryInputs = true;
                        }
                        else if (string.Compare(funcName, "fcd50ad1-0a9a-45da-b1fb-d5cb8e45c77a", StringComparison.InvariantCultureIgnoreCase) == 0)
                        {
                            removeBinaryOutputs = true;
                        }
                        else if (string.Compare(funcName, "c7ee2203-c65b-48e1-af21-051aa98faa5b", StringComparison.InvariantCultureIgnoreCase) == 0)
                        {
                            funcName = "c7ee2203-c65b-48e1-af21-051aa98faa5c";
                            removeBinaryInputs = true;
                        }
                        else if (string.Compare(funcName, "c7ee2203-c65b-48e1-af21-051aa98faa5c", StringComparison.InvariantCultureIgnoreCase) == 0)
                        {
                            removeBinaryOutputs = true;
                        }
                        // Resolved against the parent IED node and revision, so the same function
                        // GUID can give different type names on different devices.
                        funcName = ConPackUtilities.GetTypeNameWithGuid(new Guid(funcName), GetParentIEDNso(nso), true, revision);
                    }
                    // Only the GUID resolution is timed; the tick difference is added to the
                    // shared fileReadTime total.
                    long elapseFileRead = DateTime.Now.Ticks;
                    elapseFileRead -= startTime.Ticks;
                    fileReadTime += elapseFileRead;
                }
                catch
                {
                }

                // Dots become underscores except in names containing "DNP3.0", e.g. "A.B" becomes
                // "A_B" while "DNP3.0_X" is left as is.
                if (funcName.Contains("."))
                {
                    if (!funcName.Contains("DNP3.0"))
                    { funcName = funcName.Replace(".", "_"); }
                }

                // Splits at the last '+', e.g. "X+Y" gives funcName "X" and recievedFunctionName
                // "Y", and "A+B+C" gives "A+B" and "C".
                if (funcName.Contains("+"))
                {
                    recievedFunctionName = funcName.Substring(funcName.LastIndexOf("+") + 1);
                    funcName = funcName.Substring(0, funcName.LastIndexOf("+"));
                }
            }
            catch
            {
                new PCMToolMessage(resourceManager.GetString("invalidProperties"), LogCat.Warning);
            }

            if (string.IsNullOrEmpty(funcName)) return null;

            // Path of the description XML that is scanned below; it must exist together with the
            // resource file, or no menu is built.
            string adPath = ConPackUtilities.GetADFilePath(nso);
            string resourceFileDir = "";
            // The folder is built as description directory, ConPack version, "Language Support",
            // then the language. Without version info it stays empty, which fails the existence
            // check and also skips the EN fallback.
            OrderCodeVersionInfo orderCodeVersionInfo = ConPackUtilities.GetOrderCodeVersionInfo(nso);
            if (orderCodeVersionInfo != null)
                resourceFileDir = System.IO.Path.Combine(System.IO.Path.Combine(System.IO.Path.Combine(GetDescriptionFileDirectory(nso), orderCodeVersionInfo.ConPack_Version), "Language Support"), ConPackUtilities.GetLanguage(nso));

            // An unsupported language is reported at Information level and the EN folder is used
            // instead.
            if (!Directory.Exists(resourceFileDir))
            {
                string defaulting = resourceManager.GetString("defaulting");
                string not_supported = resourceManager.GetString("languageNotSupported");
                string notSupportedMessage = (not_supported + ": " + ConPackUtilities.GetLanguage(nso) + ". " + defaulting);
                new PCMToolMessage(notSupportedMessage, LogCat.Information, "", nso.Caption);
                if (orderCodeVersionInfo != null)
                    resourceFileDir = System.IO.Path.Combine(System.IO.Path.Combine(System.IO.Path.Combine(GetDescriptionFileDirectory(nso), orderCodeVersionInfo.ConPack_Version), "Language Support"), "EN");
            }

            // The standard name is appended as a subfolder under the language folder.
            resourceFileDir = System.IO.Path.Combine(resourceFileDir, ConPackUtilities.GetStandard(nso));

            // When the standard has no resource file, the sibling "IEC" folder is used, e.g.
            // ".../Language Support/EN/X" becomes ".../Language Support/EN/IEC".
            if (!File.Exists(System.IO.Path.Combine(resourceFileDir, (AD_RES_PATH + ".resources"))))
            {
                string defaulting = resourceManager.GetString("defaulting");
                string not_supported = resourceManager.GetString("standardNotSupported");
                string notSupportedMessage = (not_supported + ": " + ConPackUtilities.GetStandard(nso) + ". " + defaulting);
                new PCMToolMessage(notSupportedMessage, LogCat.Information, "", nso.Caption);
                resourceFileDir = System.IO.Path.Combine(System.IO.Directory.GetParent(resourceFileDir).FullName, "IEC");
            }

            // Both the description file and the resource file are required. Otherwise only
            // invalidPath is logged, tmpResMan stays null and the method returns null after this
            // block.
            if (File.Exists(adPath) && File.Exists(System.IO.Path.Combine(resourceFileDir, (AD_RES_PATH + ".resources"))))
            {
                try
                {

                    // Lets the copied outer XML of single elements be parsed as fragments by a
                    // second reader.
                    XmlParserContext context = new XmlParserContext(null, null, null, XmlSpace.None);
                    XmlTextReader innerReader = null;
                    reader = new XmlTextReader(adPath);

                    string menu = "";
                    bool functionFound = false;
                    string namevalue = "";
                    string name = "";
                    string functionMenu = "";
                    string onlyXmlMenu = "";
                    string functionXml = "";
                    string tagName = "";
                    string menuTagNew = "";
                    string menuTag = "";
                    // ReadOuterXml already moves the reader past the element. The flag stops the
                    // loop from calling Read again, which would skip the following node.
                    bool readAlready = false;
                    bool cpfFunctionNameMatch = false;

                    DateTime startMenuXmlTime = DateTime.Now;
                    bool innerReadAlready = false;
                    // The loop ends at end of file or at the Services element, whichever comes
                    // first.
                    while (true)
                    {
                        if (!readAlready && !reader.Read())
                        {
                            break;
                        }
                        readAlready = false;

                        #region debugging
                        // Debug counter of outer-loop iterations, kept in a field across calls.
                        menuLooperCount++;
                        
                        #endregion

                        //if we reach this tag, we are pretty done reading.
                        if (String.Compare(reader.LocalName, "Services", StringComparison.InvariantCultureIgnoreCase) == 0)
                        {
                            break;
                        }

                        // Each FUNCTION object is copied out whole and re-read by innerReader, so
                        // the outer reader continues from the node after it.
                        if (reader.Prefix.Equals("commonSA") && reader.LocalName.Equals("Object") && reader.NodeType != XmlNodeType.EndElement && string.Compare(reader.GetAttribute("type"), "FUNCTION", StringComparison.InvariantCultureIgnoreCase) == 0)
                        {
                            //important to clean up the strings, since this is a string property. Have to get a fresh read.
                            functionMenu = "";
                            functionMenu = reader.ReadOuterXml();
                            readAlready = true;
                            innerReader = new XmlTextReader(functionMenu, XmlNodeType.Element, context);
                            innerReadAlready = false;
                            // The same read-ahead pattern as the outer loop, tracked by
                            // innerReadAlready.
                            while (true)
                            {
                                if (!innerReadAlready && !innerReader.Read())
                                {
                                    break;
                                }
                                innerReadAlready = false;

                                #region debugging
                                menuInnerLooperCount++;
                                
                                #endregion

                                // Before a match, the whole Name element is kept in namevalue for
                                // the output, and its text is cut between the first '>' and the
                                // last '<', e.g. "<commonSA:Name>Foo</commonSA:Name>" gives "Foo".
                                // After a match, Read steps onto the text node instead.
                                if (innerReader.Prefix.Equals("commonSA") && innerReader.LocalName.Equals("Name") && innerReader.NodeType != XmlNodeType.EndElement)
                                {
                                    if (!functionFound)
                                    {
                                        namevalue = innerReader.ReadOuterXml();
                                        innerReadAlready = true;
                                        name = namevalue.Substring(namevalue.IndexOf(">") + 1, namevalue.LastIndexOf("<") - namevalue.IndexOf(">") - 1);
                                    }
                                    else
                                    {
                                        innerReader.Read();
                                        name = innerReader.Value;
                                    }
                                }

                                // With no '+' suffix, recievedFunctionName is empty and
                                // EndsWith("") is true, so every name passes this filter.
                                if (name.EndsWith(recievedFunctionName))
                                {
                                    // The node name is normalised by stripping spaces,
                                    // parentheses, commas and slashes before comparing, e.g.
                                    // "Earth fault (1/2)" becomes "Earthfault12".
                                    if (innerReader.Prefix.Equals("commonSA") && innerReader.LocalName.Equals("Node") && innerReader.NodeType != XmlNodeType.EndElement)
                                    {
                                        if (!functionFound)
                                        {
                                            tagName = innerReader.GetAttribute("name");
                                        }
                                        else
                                        {
                                            tagName = (innerReader.GetAttribute("name"));
                                        }
                                        if (tagName.Contains(" "))
                                        {
                                            tagName = tagName.Replace(" ", "");
                                        }
                                        if (tagName.Contains("("))
                                        {
                                            tagName = tagName.Replace("(", "");
                                        }
                                        if (tagName.Contains(")"))
                                        {
                                            tagName = tagName.Replace(")", "");
                                        }
                                        if (tagName.Contains(","))
                                        {
                                            tagName = tagName.Replace(",", "");
                                        }
                                        if (tagName.Contains("/"))
                                        {
                                            tagName = tagName.Replace("/", "");
                                        }
                                        // Either the normalised node name equals the type name
                                        // (ignoring case), or the function's Name equals type
                                        // name, underscore and suffix.
                                        if (string.Compare(tagName, funcName, StringComparison.InvariantCultureIgnoreCase) == 0 || string.Compare(name, funcName + "_" + recievedFunctionName, StringComparison.InvariantCultureIgnoreCase) == 0)
                                        {
                                            // Walks the rest of the FUNCTION object. The first
                                            // Node becomes onlyXmlMenu and marks the match, and
                                            // every Menu element is appended to menu and counted.
                                            bool innerReadAlreadyAgain = false;
                                            while (true)
                                            {
                                                innerReadAlreadyAgain = false;
                                                if (innerReader.NodeType == XmlNodeType.EndElement && innerReader.LocalName.Equals("Object"))
                                                {
                                                    break;
                                                }
                                                if (innerReader.NodeType != XmlNodeType.EndElement && innerReader.NodeType != XmlNodeType.Comment)
                                                {
                                                    if (!functionFound)
                                                    {
                                                        if (innerReader.Prefix.Equals("commonSA") && innerReader.LocalName.Equals("Node") && innerReader.NodeType != XmlNodeType.EndElement)
                                                        {
                                                            onlyXmlMenu = innerReader.ReadOuterXml();
                                                            innerReadAlreadyAgain = true;
                                                            functionFound = true;
                                                            cpfFunctionNameMatch = true;
                                                        }
                                                    }
                                                    if (innerReader.Prefix.Equals("commonSA") && innerReader.LocalName.Equals("Menu") && innerReader.NodeType != XmlNodeType.EndElement)
                                                    {
                                                        menuTag = menu;
                                                        menu += innerReader.ReadOuterXml();
                                                        innerReadAlreadyAgain = true;
                                                        menuCount++;
                                                    }
                                                }

                                                if (!innerReadAlreadyAgain)
                                                {
                                                    if (!innerReader.Read())
                                                    {
                                                        break;
                                                    }
                                                }
                                            }
                                        }
                                        // Only the first Node of a FUNCTION object is examined;
                                        // matched or not, the inner loop ends here.
                                        break;
                                    }
                                }
                                else if (!string.IsNullOrEmpty(name))
                                {
                                    name = "";
                                    break;
                                }
                            }
                        }
                        else if (cpfFunctionNameMatch && !functionGroupFound)
                        {
                                if (reader.Prefix.Equals("commonSA") && reader.LocalName.Equals("Object") && reader.NodeType != XmlNodeType.EndElement && string.Compare(reader.GetAttribute("type"), "FUNCTIONGROUP", StringComparison.InvariantCultureIgnoreCase) == 0)
                                {
                                    functionGroupTag = reader.ReadOuterXml();
                                    readAlready = true;
                                    innerReader = new XmlTextReader(functionGroupTag, XmlNodeType.Element, context);
                                    while (innerReader.Read())
                                    {
                                        if (innerReader.Prefix.Equals("commonSA") && innerReader.LocalName.Equals("Name") && innerReader.NodeType != XmlNodeType.EndElement)
                                        {
                                            innerReader.Read();
                                            tagName = innerReader.Value;
                                            if (string.Compare(tagName, name, StringComparison.InvariantCultureIgnoreCase) == 0 || string.Compare(name, funcName + "_" + recievedFunctionName, StringComparison.InvariantCultureIgnoreCase) == 0)
                                            {
                                                functionXml = functionGroupTag;
                                                functionGroupFound = true;
                                                cpfFunctionNameMatch = false;
                                                do
                                                {
                                                    if (innerReader.Prefix.Equals("commonSA") && innerReader.LocalName.Equals("Node") && innerReader.NodeType != XmlNodeType.EndElement)
                                                    {
                                                        // An opening Menu tag is built from the group's
                                                        // first Node id and name. It is used only when
                                                        // several menus need a common parent.
                                                        menuTagNew = "<commonSA:Menu id=\"" + innerReader.GetAttribute("id") + "\" name=\"" + innerReader.GetAttribute("name") + "\">";
                                                        break;
                                                    }
                                                } while (innerReader.Read());
                                                break;
                                            }
                                            else
                                            {
                                                break;
                                            }
                                        }
                                    }
                                }
                        }
                    }

                    // The tick total of the XML scan is added to menuTypeDataReading.
                    long elapseMenuTyepData = DateTime.Now.Ticks;
                    elapseMenuTyepData -= startMenuXmlTime.Ticks;
                    menuTypeDataReading += elapseMenuTyepData;

                    // Gives Object(type Function) holding Name, Node, optional Menu wrapper and
                    // the menus, followed by the whole function group XML. With menuCount 1 no
                    // wrapper is added.
                    if (!String.IsNullOrEmpty(functionXml) && !String.IsNullOrEmpty(menu) && !String.IsNullOrEmpty(namevalue) && !String.IsNullOrEmpty(onlyXmlMenu))
                    {
                        determinedMenu = namevalue + "\n";

                        determinedMenu = determinedMenu + onlyXmlMenu + "\n";

                        if (menuCount > 1)
                            determinedMenu = determinedMenu + menuTagNew + "\n";

                        determinedMenu = determinedMenu + menu;

                        if (menuCount > 1)
                            determinedMenu = determinedMenu + "</commonSA:Menu>";

                        determinedMenu = determinedMenu.Insert(0, "<commonSA:Object type=\"Function\">");
                        determinedMenu = determinedMenu + "</commonSA:Object>\n";
                        determinedMenu = determinedMenu + functionXml;

                    }
                    // The XMLFrag root declares the commonSA prefix so the fragment loads as one
                    // document with a single root.
                    if (determinedMenu != "" && functionFound && functionGroupFound)
                    {
                        determinedMenu = determinedMenu.Insert(0, "<XMLFrag xmlns:commonSA=\"commonSA.dravevio.com\">");
                        determinedMenu = determinedMenu + "</XMLFrag>";
                        outMenu.LoadXml(determinedMenu);
                        FixMultipleMenus(ref outMenu);
                        // Only the first Menu with the given id is removed; further matches stay.
                        if (removeBinaryInputs)
                        {
                            XmlNodeList nodeList = XMLHandler.GetXPathNodes(outMenu, "//commonSA:Menu[@id = 'STD_Binary_input_values']");
                            if (nodeList.Count > 0)
                            {
                                nodeList[0].ParentNode.RemoveChild(nodeList[0]);
                            }
                        }
                        if (removeBinaryOutputs)
                        {
                            XmlNodeList nodeList = XMLHandler.GetXPathNodes(outMenu, "//commonSA:Menu[@id = 'STD_Binary_output_values']");
                            if (nodeList.Count > 0)
                            {
                                nodeList[0].ParentNode.RemoveChild(nodeList[0]);
                            }
                        }
                    }
                    else
                    {
                        // if no function menu can be generated...
                        reader.Close();
                        // No function or group match means no menu, so the reader is closed and
                        // null returned.
                        return null;
                    }

                    //cleanup
                    determinedMenu = "";
                    reader.Close();
                    innerReader.Close();

                }
                catch
                {
                    // Any parse or lookup failure in the scan is reported as an invalid XML file,
                    // and no partial menu is returned.
                    new PCMToolMessage(resourceManager.GetString("invalidXMLFile"), LogCat.Warning);
                    if (reader != null) reader.Close();
                    return null;
                }

                try
                {
                    // Reads the same AD_RES_PATH resource file whose existence was checked above,
                    // from the chosen language and standard folder.
                    tmpResMan = ResourceManager.CreateFileBasedResourceManager(AD_RES_PATH, resourceFileDir, null);
                }
                catch
                {
                    new PCMToolMessage(resourceManager.GetString("invalidResourceFile"), LogCat.Warning);
                    return null;
                }
            }
            else
            {
                new PCMToolMessage(resourceManager.GetString("invalidPath"), LogCat.Warning);
            }
            // Covers the missing-files branch, where no resource set was created.
            if (tmpResMan == null) return null;

            PST.MenuBuilder menuBuilder = new PST.MenuBuilder();

            DateTime startMenuBuilderTime = DateTime.Now;

            // MenuBuilder combines the fragment with the resource set to produce the menu tree.
            IParameterMenu tmpMenu = menuBuilder.GetMenu(outMenu, tmpResMan);

            long elapseMenuBuilder = DateTime.Now.Ticks;
            elapseMenuBuilder -= startMenuBuilderTime.Ticks;
            // Build time is added to the shared menuBuilding total.
            menuBuilding += elapseMenuBuilder;

            // An empty caption is replaced by the node's caption; a null caption is left
            // unchanged.
            if (((PST.ParameterMenu)tmpMenu).Caption != null && ((PST.ParameterMenu)tmpMenu).Caption == "")
                ((PST.ParameterMenu)tmpMenu).Caption = nso.Caption;

            // Drops the references to the resource set and the fragment.
            tmpResMan = null;
            outMenu = null;
            // get settingGroup parameters in an extra loop.
            bool settingGroupsAdded = true;
            IParameterMenu settingGroupMenu = null;
            try
            {
                // The type name is rejoined with '+' when a suffix was split off, e.g. "X" and "Y"
                // are passed as "X+Y".
                if (String.IsNullOrEmpty(recievedFunctionName))
                    settingGroupMenu = AddSettingGroupParameterMenus(tmpMenu, nso, funcName, revision, GetParentIEDNso(nso).GuidValue);
                else
                    settingGroupMenu = AddSettingGroupParameterMenus(tmpMenu, nso, funcName + "+" + recievedFunctionName, revision, GetParentIEDNso(nso).GuidValue);
            }
            catch
            {
                // On failure the plain menu is returned. On success, the setting-group call's
                // result is returned as is, even if it is null.
                settingGroupsAdded = false;
            }
            if (settingGroupsAdded) return settingGroupMenu;
            else return tmpMenu;
        }
        #endregion

        #endregion Initialization
        #region IPCMObjectType implemented interface
        /// <summary>
        /// Gets the supported protocols of a device of this object type.
        /// </summary>
        /// <returns>Returns an object holding protocol data at successfull retrieval.</returns>
        [Browsable(false)]
        public PCMProtocolDefinition_v2[] SupportedProtocols
        {
            // Builds a fresh definition on every get: one IEC61850 protocol with a front port and
            // a rear port, in that order.
            get
            {
                List<PCMCommunicationPortDefinition_v2> communicationPorts = new List<PCMCommunicationPortDefinition_v2>();
                PCMIEC61850CommunicationPortDefinition_v2 iec61850ComPortFront = new PCMIEC61850CommunicationPortDefinition_v2(resourceManager.GetString("frontPort"), true, "192.168.0.254", true, resourceManager.GetString("frontPort"), true, "LD0.LLN0.NamPlt.eIpFront");
                PCMIEC61850CommunicationPortDefinition_v2 iec61850ComPortRear = new PCMIEC61850CommunicationPortDefinition_v2(resourceManager.GetString("rearPort1"), false, "192.168.2.10", true, resourceManager.GetString("rearPort1"), false, "LD0.LLN0.NamPlt.eIp");
                communicationPorts.Add(iec61850ComPortFront);
                communicationPorts.Add(iec61850ComPortRear);
                PCMProtocolDefinition_v2 iec61850 = new PCMProtocolDefinition_v2("IEC61850", 100, "V203", FileTransferType.CPF, ParameterAccessType.BROWSING, communicationPorts.ToArray(), true, 0);
                return new DRAVEVIO.PCM.PCMInterfaces.Communication.PCMProtocolDefinition_v2[] { iec61850 };
            }
        }

        /// <summary>
        /// Unsubscribes the project events, releases references, deletes SCL temp files and unloads
        /// the description documents. Removing the handlers needs this same instance's methods, as
        /// subscribed.
        /// </summary>
        public void Dispose()
        {
            if (kernel != null)
            {
                ProjectDataServer pds = kernel.ProjectDataServer as ProjectDataServer;
                if (pds != null)
                {
                    pds.OpenProjectPostEvent -= new ProjectOpenedPostEventHandler(pds_OpenProjectPostEvent);
                    pds.CloseProjectPostEvent -= new ProjectClosedPostEventHandler(pds_CloseProjectPostEvent);
                }
            }
            import = null;
            kernel = null;
            nsosWithSGs = null;
            DeleteSCLDispatcherTempFiles();
            collectedParameters = null;
            Unload_ad_documents(null);

        }

        /// <summary>
        /// Delete and caption change of child nodes are always accepted, while move and copy are
        /// always refused.
        /// </summary>
        public bool AcceptChildDelete(IPCMNavigatorStructureObject nso)
        {
            return true;
        }

        public bool AcceptChildCaptionChange(IPCMNavigatorStructureObject nso)
        {
            return true;
        }

        public bool AcceptChildMove(IPCMNavigatorStructureObject nso)
        {
            return false;
        }

        public bool AcceptChildCopy(IPCMNavigatorStructureObject nso)
        {
            return false;
        }
        #endregion

        #region IPCMParameterDispatcherBrokerAdvanced Interface Methodes

        /// <summary>
        /// Version 3 of the parameter dispatcher interface is always reported.
        /// </summary>
        public IPCMParameterDispatcherInterfaceVersion GetSelectedIPCMParameterDispatcherInterfaceVersion()
        {
            return IPCMParameterDispatcherInterfaceVersion.InterfaceVersion3;
        }

        #endregion

        #region IPCMFirmwareProperties Interface Methodes

        /// <summary>
        /// Shows only the Revision property that matches the device type. With IEDType "abc",
        /// "RevisionABC" stays browsable and "RevisionXYZ" is hidden. Names shorter than eight
        /// characters are skipped, which keeps Substring(0, 8) in range.
        /// </summary>
        public void InitializePropertyAttributes(IDataStructureObject dso, IPCMObjectType objectType)
        {
            #region Set browsable attribute for Revision parameters
            if (dso.HasProperty("IEDType"))
            {
                string IedType = dso.GetPropertyValue(("IEDType")).ToString().ToUpperInvariant();
                foreach (PropertySpec prop in ((PropertyBag)dso.GetPropertyTable()).Properties)
                {
                    //Check if the property is  Revision
                    if (prop.Name.Length > 7 && prop.Name.ToUpperInvariant().Substring(0, 8) == "REVISION")
                    {
                        if (IedType == prop.Name.ToUpperInvariant().Substring(8))
                            SetBrowsableAttribute(prop, true);
                        else
                            SetBrowsableAttribute(prop, false);
                    }
                }
            }
            #endregion Set browsable attribute for Revision parameters
        }

        #endregion

        #region Setting group handling

        /// <summary>
        /// The cache is keyed by IED GUID, then node GUID. A miss for either rebuilds the menus of
        /// every function node under nso. Errors are wrapped in PCMToolException and the shared
        /// dictionary is still returned.
        /// </summary>
        public Dictionary<Guid, Dictionary<Guid, bool>> GetNsosWithSettingGroups(IPCMNavigatorStructureObject nso)
        {
            try
            {
                Guid iedGuid = GetParentIEDNso(nso).GuidValue;
                if (!nsosWithSGs.ContainsKey(iedGuid) || !nsosWithSGs[iedGuid].ContainsKey(nso.GuidValue))
                {
                    new PCMToolMessage("Tiger object: The SGHash was not initialized yet!! Have to do some XML reading ", LogCat.Information, "", nso.Caption);
                    ArrayList functionNsos = new ArrayList();
                    functionNsos.AddRange(GetFunctionChilds(nso));

                    DateTime startExtraMenuTime = DateTime.Now;
                    // Each GetMenu result is discarded; the call is made only for its side
                    // effects.
                    foreach (IPCMNavigatorStructureObject functionNso in functionNsos)
                    {
                        // building the menu fills the setting group cache
                        GetMenu(functionNso);
                    }
                    long elapseExtraMenu = DateTime.Now.Ticks;
                    elapseExtraMenu -= startExtraMenuTime.Ticks;
                    // Time for this rebuild is added to the shared extraMenuBuilding total.
                    extraMenuBuilding += elapseExtraMenu;
                }
            }
            catch (Exception ex)
            {
                new PCMToolException(ex);
            }
            return nsosWithSGs;
        }

        /// <summary>
        /// Depth-first collection of function nodes. A node counts as a function by its data object
        /// type or as an application function by its object type, and function nodes are not
        /// searched further down.
        /// </summary>
        private ArrayList GetFunctionChilds(IPCMNavigatorStructureObject nso)
        {
            ArrayList functionNsos = new ArrayList();
            if (nso.Dso.DataStructureObjectType == DataStructureObjectType.Function || nso.PCMObjectType.Type == DataStructureObjectType.ApplicationFunction)
            {
                functionNsos.Add(nso);
            }
            else if (nso.GetAllNodesOnObject().Length > 0)
            {
                foreach (IPCMNavigatorStructureObject child in nso.GetAllNodesOnObject())
                {
                    functionNsos.AddRange(GetFunctionChilds(child));
                }
            }
            return functionNsos;
        }

        #endregion

        #region IPCMParameterTypeDataInterfaceVersionBroker Interface Methodes

        /// <summary>
        /// Version 3 of the parameter type data interface is reported for every node.
        /// </summary>
        public ParameterTypeDataInterfaceVersion GetSelectedInterfaceVersion(IPCMNavigatorStructureObject nso)
        {
            return ParameterTypeDataInterfaceVersion.InterfaceVersion3;
        }

        #endregion

        #region IPCMSignalMonitoringDispatcher Interface Methodes

        public IPCMSignalMonitoringDispatcher GetSignalMonitoringDispatcher()
        {
            // A new dispatcher instance is created on each call.
            return new SignalMonitoringDispatcherTiger();
        }

        #endregion

        #region IPCMDRCommDispatcher Interface Methodes

        /// <summary>
        /// Returns the IPCMDRDispatcher matching the version of the running frame.
        /// </summary>
        /// <returns>A dispatcher that implements IPCMDRDispatcher.</returns>
        public IPCMDRDispatcher GetDRDispatcher()
        {
            // Exactly frame version 2.0, or an unknown (null) version, gets the original
            // dispatcher. Any other version, e.g. 2.1 or 3.0, gets the _2 variant.
            Version ver = kernel.PCMFrameVersion;
            if (ver != null && (ver.Major != 2 || ver.Minor != 0))
            {
                return GetV2DRDispatcher();
            }

            return new DRCommDispatcherTiger.DRCommDispatcherTiger();
        }

        private IPCMDRDispatcher GetV2DRDispatcher()
        {
            return new DRCommDispatcherTiger.DRCommDispatcherTiger_2();
        }

        #endregion

        #region IPCMConfigurationWizard Interface Methodes

        public IPCMConfigurationWizard GetConfigurationWizard()
        {
            // A new wizard instance is created on each call.
            return new ConfigurationWizardTiger();
        }

        public void ImportConfigurationFromWizard(IPCMNavigatorStructureObject nso, String fileName)
        {
            // Clears the finish flag before importing, then imports the file into nso with both
            // options set to false.
            _isFinishClick = false;
            import.ImportPreConfiguration(nso, false, false, fileName);
        }

        #endregion

    }
}
