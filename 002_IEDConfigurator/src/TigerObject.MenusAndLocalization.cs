using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using System.ComponentModel;
using System.Globalization;
using System.Resources;
using System.IO;
using System.Resources.Tools;
using System.Xml;
using System.Xml.XPath;
using DRAVEVIO.PCM.Utility;
using DRAVEVIO.PCM.Utility.Logging;
using DRAVEVIO.PCM.Utility.Exceptions;
using DRAVEVIO.PCM.PCMInterfaces;
using DRAVEVIO.PCM.PCMInterfaces.Implementations;
using DRAVEVIO.PCM.PCMInterfaces.Connectivity.MemoryHandling;
using DRAVEVIO.PCM.PCMInterfaces.Connectivity.CDS;
using DRAVEVIO.PCM.PCMInterfaces.Data.ParameterDataServer;
using DRAVEVIO.PCM.Data.EnumTypes;
using DRAVEVIO.PCM.PCMInterfaces.Communication;
using DRAVEVIO.PCM.PCMInterfaces.Tools.IEDUM;
using DRAVEVIO.PCM.PCMInterfaces.Tools.DRInterfaces;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities;
using DRAVEVIO.PCM.PCMConfigurationWizard;
using DRAVEVIO.FI.FaultRecordTool;

namespace DRAVEVIO.PCM.ObjectTypes.FI
{
    public partial class TigerObject : GlobalizedObject,
        IPCMObjectType_v2,
        IPCMObjectType,
        IPCMStructureHooks,
        IDisposable,
        IPCMCDSMemoryHandling,
        IPCMPaDSMemoryHandling,
        PCMInterfaces.Tools.PST.IPCMParameterDispatcherBrokerWithIedNso,
        PCMInterfaces.Data.ParameterDataServer.IPCMParameterTypeDataBroker,
        PCMInterfaces.Data.ParameterDataServer.IPCMParameterTypeDataInterfaceVersionBroker,
        PCMInterfaces.Tools.MonitoringInterfaces.IPCMSignalMonitoringDispatcherBroker,
        PCMInterfaces.Tools.DRInterfaces.IPCMDRDispatcherBroker,
        PCMConfigurationWizard.IPCMConfigurationWizardBroker,
        IPCMParameterForCommunicationBroker,
        IPCMLanguageMappingBroker,
        PCMInterfaces.Tools.PST.IPCMParameterDispatcherInterfaceVersionBroker,
        DRAVEVIO.PCM.Tools.ACTInterfaces.IPCMACTDispatcherBroker,
        PCMInterfaces.Connectivity.CDS.IPCMCDSDispatcherBroker,
        PCMInterfaces.Connectivity.CDS.IPCMCDSTypeDataBroker,
        PCMInterfaces.Communication.IPCMCommunicationMode_v2,
        DRAVEVIO.PCM.Tools.LCT.ILCTDispatcherBroker,
        PCMInterfaces.CMTInterfaces.ICMTBrokers,
        PCMInterfaces.Connectivity.ISCLDispatcherBroker,
        PCMInterfaces.Connectivity.ISCLTypeDataBroker,
        PCMInterfaces.Tools.CRW.IPCMTransactionDispatcherBroker,
        PCMInterfaces.Tools.IEDUM.IIEDUMDispatcherBroker,
        IPCMProjectHooks,
        DRAVEVIO.PCM.Tools.ICMInterfaces.ICMBroker,
        PCMInterfaces.Tools.IPCMDocumentViewer,
        IPCMGetLanguageMappedParameterDataBroker,
        IPCMMenuForCommunicationBroker,
        IPCMLocalization_v3,
        IPCMLocalization_v2,
        IPCMLocalization,
        PCMInterfaces.Tools.SMTInterfaces.SMTCapability.IPCMSMTCapabilityBroker
    {
        // Data structure object type of an IED node.
        private const DataStructureObjectType TigerIedObjectType = DataStructureObjectType.IED;

        #region IPCMMenuForCommunicationBroker Members  

        /// <summary>
        /// Gets menu structure for parameters referring the functions on selected IED extracted from the application design.
        /// </summary>
        /// <param name="nso">IED Node</param>
        /// <param name="resourceFileDirectory">The directory where the resource files for the parameter are located.</param>
        /// <returns> For example the root menu item in Administration Tool</returns>
        public IParameterMenu GetMenusForLNs(PCMInterfaces.IPCMNavigatorStructureObject nso, out string resourceFileDirectory)
        {
            XmlDocument adXmlDoc = new XmlDocument();
         
            XmlTextReader reader=null;

            string functionID = "";
            string functionRevision = "";

            string currentLNodeNode = "";
            string currentLNodeType = "";
            string currentLNodeMenu = "";
            string currentLNodeMenuType = "";
            string currentLNodeMenuName = "";
            string menus = "";
            string currentSubMenu = "";
            int numberOfMenus = 0;

            bool isLNNodeTypeFound = false;
            bool lookForFunctionGroup = false;
            //for FILTER, filter REVERSEBINARY format, we need something special
            //separate each part and separate out the settings to be done for these parameters after
            string unformattedLNFunctionID = ""; 
            string unformattedLNFunctionInstanceID = "";

            //default separator, depicted as the special character, for filter - REVERSEBINARY kind of relationship where the outputs
            //are hardware linked.
            string[] functionSeparator = { "|PSTFilterFBRevSeparatorCOM600|" };

            //place holder for FILTER revBin separator split parts, holder our list of FilterXXXInstanceX/FilterXXXInstanceX_X
            List<string> listLNameWithInstance = new List<string>();
            //place holder for all instance name, useful while processing FILTER revbin such that we pass only INSTANCE names
            List<string> listInstanceName = new List<string>();

            bool menuTypeDataReadingDone = false;
            bool functionNodeAlreadyRead = false;
            bool menuNodeAlreadyRead = false;
            bool startAdd = false;

            // An out parameter must be assigned on every path, including the early null returns.
            resourceFileDirectory = ""; // Need to give an out parameter in case we return null due to problems in the end of the function

            // Check that the nso is an IED for communication.
            if (nso.Dso.DataStructureObjectType == TigerIedObjectType)
            {
                try
                {
                    // Get some data from the IED.

                    if (nso.Dso.HasProperty("FunctionID", "DRAVEVIOParameterDataPropertyTable"))
                        functionID = (string)nso.Dso.GetPropertyValue("FunctionID", "DRAVEVIOParameterDataPropertyTable");

                    if (nso.Dso.HasProperty("FunctionRevision", "DRAVEVIOParameterDataPropertyTable"))
                        functionRevision = (string)nso.Dso.GetPropertyValue("FunctionRevision", "DRAVEVIOParameterDataPropertyTable");

                    //parse the function ID
                    //1. check if the functionID has the special separtor string or not
                    //1.1 if yes, split the string using the separator into individual sub parts.
                    //2.1 if not, the whole function ID is the only part
                    //3. the part after the last "_" is the instance number, the part before it the LN name
                    
                    string[] unformattedFunctionAndInstancesList;

                    //1.
                    if(functionID.Contains(functionSeparator[0]))
                    {
                        // Empty parts from a leading, trailing or doubled separator are dropped.
                        // For example "Filter11_1|PSTFilterFBRevSeparatorCOM600|Filter11_2" gives
                        // the two parts "Filter11_1" and "Filter11_2".
                        unformattedFunctionAndInstancesList = functionID.Split(functionSeparator, StringSplitOptions.RemoveEmptyEntries);
                    }
                    else
                    {
                        //2.
                        functionSeparator[0] = functionID; //hijacked the splitting string to not have a split at all.
                        // The one-element separator array now holds the whole functionID, so the
                        // loop below sees exactly one part, e.g. "GGIO1_1".
                        unformattedFunctionAndInstancesList = functionSeparator;
                    }

                    //3.1 go thru the list and separate out the lname and function instance.
                    foreach (string unsplittectParts in unformattedFunctionAndInstancesList)
                    {
                        unformattedLNFunctionID = unsplittectParts;
                        unformattedLNFunctionInstanceID = "";
                        //3.1.1 if the string has _, the part after the last _ is the instance number
                        if (unsplittectParts.Contains("_"))
                        {
                            // Splits at the last underscore: "Filter11_2" gives instance "2" and
                            // LN name "Filter11". A part with no underscore keeps the whole string
                            // as LN name and an empty instance, and every instance name ends with
                            // "".
                            unformattedLNFunctionInstanceID = unsplittectParts.Substring(unsplittectParts.LastIndexOf("_") + 1);
                            unformattedLNFunctionID = unsplittectParts.Substring(0, unsplittectParts.LastIndexOf("_"));
                        }

                        // Both lists are filled in pairs, so one index always addresses matching
                        // entries in each.
                        listLNameWithInstance.Add(unformattedLNFunctionID);
                        listInstanceName.Add(unformattedLNFunctionInstanceID);
                    }
                }
                catch
                {
                    // A failure here leaves the LN lists holding only the parts read so far, and
                    // processing continues with them.
                    new PCMToolMessage(resourceManager.GetString("invalidProperties"), Category.ToolError);
                }
                string formattedAppDesignVersion = "";
                bool disableAppDesignCopy = false;
                // With no order code info, the application design version is asked from the user
                // only while appdata_version is empty, and it is reused afterwards. Paths are then
                // built from appdata_version instead of the ConPack version.
                if (Tiger.ConPackUtilities.ConPackUtilities.GetOrderCodeVersionInfo(nso) == null)
                {
                    if (appdata_version == "")
                    {
                        AppDesignSelection form = new AppDesignSelection(nso);
                        form.ShowDialog();

                        appdata_version = form.GetSelectedApplicationDesign();
                        form.Dispose();
                        form = null;
                        // Processes pending window messages after the modal dialog has closed.
                        System.Windows.Forms.Application.DoEvents();
                    }
                    disableAppDesignCopy = true;
                }
                
                try
                {
                    formattedAppDesignVersion = Tiger.ConPackUtilities.ConPackUtilities.GetADFilePath(nso);
                }
                catch
                {
                    disableAppDesignCopy = true;
                    // Fallback path: "<description dir>/<appdata_version>/pc00_complete.xml".
                    formattedAppDesignVersion = Path.Combine(Path.Combine(GetDescriptionFileDirectory(nso), appdata_version), "pc00_complete.xml");
                }

                string adResLanguageFile = "";
                OrderCodeVersionInfo orderCodeVersionInfo = null;
                if (!disableAppDesignCopy)
                {
                    orderCodeVersionInfo = Tiger.ConPackUtilities.ConPackUtilities.GetOrderCodeVersionInfo(nso);
                    if (orderCodeVersionInfo != null)
                        adResLanguageFile = Path.Combine(
                            Path.Combine(Path.Combine(GetDescriptionFileDirectory(nso), orderCodeVersionInfo.ConPack_Version), "Language Support"),
                            Tiger.ConPackUtilities.ConPackUtilities.GetLanguage(nso));
                }
                else
                {
                    adResLanguageFile = Path.Combine(Path.Combine(Path.Combine(GetDescriptionFileDirectory(nso), appdata_version), "Language Support"),
                        Tiger.ConPackUtilities.ConPackUtilities.GetLanguage(nso));
                }
                // If the language folder is missing, the EN folder of the same version is used.
                if (!Directory.Exists(adResLanguageFile))
                {
                    new PCMToolMessage(resourceManager.GetString("languageNotSupported") + ": " + Tiger.ConPackUtilities.ConPackUtilities.GetLanguage(nso) + ". " +
                        resourceManager.GetString("defaulting"), Category.Warning, "", nso.Caption);
                    if (!disableAppDesignCopy)
                    {
                        if (orderCodeVersionInfo != null)
                            adResLanguageFile =
                                Path.Combine(
                                    Path.Combine(Path.Combine(GetDescriptionFileDirectory(nso), orderCodeVersionInfo.ConPack_Version), "Language Support"), "EN");
                    }
                    else
                    {
                        adResLanguageFile = Path.Combine(Path.Combine(Path.Combine(GetDescriptionFileDirectory(nso), appdata_version), "Language Support"), "EN");
                    }
                }
                // Adds the terminology folder below the language folder, e.g. ".../Language
                // Support/EN/ANSI".
                adResLanguageFile = Path.Combine(adResLanguageFile, Tiger.ConPackUtilities.ConPackUtilities.GetStandard(nso));
                
                if (!File.Exists(Path.Combine(adResLanguageFile, "ad.resources")))
                {
                    new PCMToolMessage(resourceManager.GetString("standardNotSupported") + ": " + Tiger.ConPackUtilities.ConPackUtilities.GetStandard(nso) + ". " +
                        resourceManager.GetString("defaulting"), Category.Warning, "", nso.Caption);
                    // Falls back to the IEC sibling folder, e.g. ".../EN/ANSI" becomes
                    // ".../EN/IEC". The existence of that folder is checked later.
                    adResLanguageFile = Path.Combine(Directory.GetParent(adResLanguageFile).FullName, "IEC");
                }

                // Set even when the method later returns null.
                resourceFileDirectory = adResLanguageFile;  // Setting the out parameter

                // An empty functionID leads to a null menu.
                if (!string.IsNullOrEmpty(functionID))
                {
                 
                    if (File.Exists(formattedAppDesignVersion) &&
                        File.Exists(Path.Combine(adResLanguageFile, "ad.resources")))
                    {

                        //for FILTER revbin and filter HWlinked Reversebin, we have multiple FILTER functions in one ad file
                        //Find the function node of each instance and collect its menus

                        string menuXml = "";
                        // Reset before the LN loop so the LN node and function group can be found
                        // again in this call.
                        isLNNodeTypeFound = false;
                        startAdd = false;
                        string instanceName = "";
                        XmlTextReader functionInstanceReader = null;
                        DateTime readStart = DateTime.Now;

                        //for filter only will have a list of functionid i.e Filter11_1 and Filter11_2 but for others we would just have one
                        int currentListIndex = -1;
                        foreach (string lname in listLNameWithInstance)
                        {
                            try
                            {
                                // Kept in step with the foreach, so
                                // listInstanceName[currentListIndex] belongs to the current lname.
                                currentListIndex++;
                                XmlParserContext context = new XmlParserContext(null, null, null, XmlSpace.None);

                                functionInstanceReader = null;
                                // The file is opened again for each LN part, so every search
                                // starts at the top of the application design.
                                reader = new XmlTextReader(formattedAppDesignVersion);
                                //Get the function node
                                instanceName = "";
                                menuTypeDataReadingDone = false;
                                // ReadOuterXml has already moved the reader to the node after the
                                // element it read, so while the flag is set the loop checks that
                                // current node instead of calling Read(), which would skip it.
                                while (menuTypeDataReadingDone || reader.Read())
                                {
                                    menuTypeDataReadingDone = false;
                                    menuLooperCount++;
                                    // The search stops at the first Services element; functions
                                    // after it are never looked at.
                                    if (String.Compare(reader.LocalName, "Services",
                                        StringComparison.InvariantCultureIgnoreCase) == 0)
                                    {
                                        break;
                                    }

                                    // Matches only start tags of Object elements with type
                                    // FUNCTION, any letter case. The prefix is compared literally,
                                    // so the file must use the prefix commonSA.
                                    if (reader.Prefix.Equals("commonSA") && reader.LocalName.Equals("Object") && reader.NodeType != XmlNodeType.EndElement && String.Compare(reader.GetAttribute("type"), "FUNCTION", StringComparison.InvariantCultureIgnoreCase) == 0)
                                    {

                                        currentLNodeType = "";
                                        currentLNodeType = reader.ReadOuterXml();
                                        menuTypeDataReadingDone = true;//means this has been already read and we can move ahead to read next node.

                                        //lets load these things in the divide and conquer system, this one searches for what we need
                                        functionInstanceReader = new XmlTextReader(currentLNodeType, XmlNodeType.Element, context);

                                        functionNodeAlreadyRead = false;
                                        // Same pattern as the outer loop: a node reached by
                                        // ReadOuterXml is examined before the next Read().
                                        while (functionNodeAlreadyRead || functionInstanceReader.Read())
                                        {
                                            functionNodeAlreadyRead = false;
                                            menuInnerLooperCount++;
                                            if (functionInstanceReader.Prefix.Equals("commonSA") && functionInstanceReader.LocalName.Equals("Name") && functionInstanceReader.NodeType != XmlNodeType.EndElement)
                                            {
                                                // Until the first LN node is taken, the whole Name
                                                // element is kept in currentLNodeNode for the final
                                                // menu XML. After that, only its text is read.
                                                if (!isLNNodeTypeFound)
                                                {
                                                    //the instance name is the text of the Name element
                                                    currentLNodeNode = functionInstanceReader.ReadOuterXml();
                                                    functionNodeAlreadyRead = true;
                                                    // Takes the text between the first '>' and the last
                                                    // '<'. For
                                                    // "<commonSA:Name>Filter11_1</commonSA:Name>" this
                                                    // gives "Filter11_1".
                                                    instanceName = currentLNodeNode.Substring(currentLNodeNode.IndexOf(">") + 1, currentLNodeNode.LastIndexOf("<") - currentLNodeNode.IndexOf(">") - 1);
                                                }
                                                else
                                                {
                                                    functionInstanceReader.Read();
                                                    instanceName = functionInstanceReader.Value; //since we have past the entire <name>NAME_1</name> element, value is NAME_1
                                                }
                                            }

                                            //only if the function instance number equals to what we want then only continue else go for next function - instance combination
                                            //so The formatted FunctionID is by default LNnameInstanceNumber i.e GGIO1_1/Filter1_2 etc, the name atleast will be Filter_2, so it is suitable to compare the last string
                                            if (instanceName.EndsWith(listInstanceName[currentListIndex]))
                                            {
                                                //we want the name of the LN node, which is a different node name for each node class type
                                                if (functionInstanceReader.Prefix.Equals("commonSA") && functionInstanceReader.LocalName.Equals("Node") && functionInstanceReader.NodeType != XmlNodeType.EndElement)
                                                {
                                                    if (!isLNNodeTypeFound) currentLNodeMenu = functionInstanceReader.GetAttribute("name");
                                                    else currentLNodeMenu = functionInstanceReader.GetAttribute("name");
                                                    // Strips spaces, brackets, commas and slashes so a
                                                    // node name can match the LN name. For example
                                                    // "Filter (1/2)" becomes "Filter12".
                                                    if (currentLNodeMenu.Contains(" "))
                                                    {
                                                        currentLNodeMenu = currentLNodeMenu.Replace(" ", "");
                                                    }
                                                    if (currentLNodeMenu.Contains("("))
                                                    {
                                                        currentLNodeMenu = currentLNodeMenu.Replace("(", "");
                                                    }
                                                    if (currentLNodeMenu.Contains(")"))
                                                    {
                                                        currentLNodeMenu = currentLNodeMenu.Replace(")", "");
                                                    }
                                                    if (currentLNodeMenu.Contains(","))
                                                    {
                                                        currentLNodeMenu = currentLNodeMenu.Replace(",", "");
                                                    }
                                                    if (currentLNodeMenu.Contains("/"))
                                                    {
                                                        currentLNodeMenu = currentLNodeMenu.Replace("/", "");
                                                    }

                                                    // Either the cleaned node name equals the LN name,
                                                    // or the full instance name equals
                                                    // "<LN>_<instance>". Both comparisons ignore case.
                                                    if (String.Compare(currentLNodeMenu, lname, StringComparison.InvariantCultureIgnoreCase) == 0 ||
                                                        String.Compare(instanceName, lname + "_" + listInstanceName[currentListIndex], StringComparison.InvariantCultureIgnoreCase) == 0)
                                                    {
                                                        //finally, we actually found the name for this LNode node, so collect the menus and add to the menu to be return for that particular LN node

                                                        //so iterate thru the LNType node again to get the menus for that LN class type
                                                        while (true)
                                                        {
                                                            // Walks to the end of this function's Object
                                                            // element. It collects every Menu there and, once
                                                            // per call, the first Node.
                                                            menuNodeAlreadyRead = false;
                                                            if (functionInstanceReader.NodeType == XmlNodeType.EndElement &&
                                                                functionInstanceReader.LocalName.Equals("Object"))
                                                                break;

                                                            if (functionInstanceReader.NodeType != XmlNodeType.EndElement &&
                                                                functionInstanceReader.NodeType != XmlNodeType.Comment)
                                                            {

                                                                //we want the LN node itself, it is only taken the first time it is found
                                                                if (!isLNNodeTypeFound)
                                                                {
                                                                    // isLNNodeTypeFound is never reset inside the lname
                                                                    // loop, so only the first matching function gives
                                                                    // the Node element. Later instances add only their
                                                                    // menus.
                                                                    if (functionInstanceReader.Prefix.Equals("commonSA") &&
                                                                        functionInstanceReader.LocalName.Equals("Node") &&
                                                                        functionInstanceReader.NodeType !=
                                                                        XmlNodeType.EndElement)
                                                                    {
                                                                        currentLNodeMenuType = functionInstanceReader.ReadOuterXml();
                                                                        menuNodeAlreadyRead = true;
                                                                        isLNNodeTypeFound = true;
                                                                        // A function group is searched only after an LN node
                                                                        // has been found. In the current pass, only groups
                                                                        // that come after the function in the file are
                                                                        // considered.
                                                                        lookForFunctionGroup = true; //the function group holding this function is searched next
                                                                    }
                                                                }


                                                                if (functionInstanceReader.Prefix.Equals("commonSA") && functionInstanceReader.LocalName.Equals("Menu") && functionInstanceReader.NodeType != XmlNodeType.EndElement)
                                                                {
                                                                    // Menus from all matching instances are concatenated
                                                                    // into one string. The count decides later whether
                                                                    // they get a common parent Menu.
                                                                    menus = menus + functionInstanceReader.ReadOuterXml();
                                                                    menuNodeAlreadyRead = true;//means this has been already read and we can move ahead to read next node.
                                                                    numberOfMenus++;//we need to know if there is only one menu or more than 1 menu, in which case change the prefix and readd id ans name again.
                                                                }

                                                            }
                                                            // Read() is called only when nothing consumed the
                                                            // current node with ReadOuterXml; otherwise the
                                                            // reader already sits on the next node.
                                                            if (!menuNodeAlreadyRead)
                                                            {
                                                                if (!functionInstanceReader.Read()) break; //keep on read in the function level till you get what you want
                                                            }                                    
                                                        }
                                                                             
                                                    }
                                                    // Ends this function after its first Node element,
                                                    // whether or not the name matched.
                                                    break;//no matter what we don't need to read anymore in this lname inside the function node
                                                }
                                            
                                                // Keeps scanning the same function while the
                                                // instance still matches and no Node element has
                                                // been reached yet.
                                                continue;//this menu node is not the one we are looking for so keep looking for the one in this while loop
                                            
                                            }                                            
                                            else
                                            {
                                                // Once a Name has been read and does not end with
                                                // the wanted instance, this function is skipped.
                                                // Before any Name is read, instanceName is empty,
                                                // and the loop keeps reading.
                                                if (!string.IsNullOrEmpty(instanceName))
                                                {
                                                    instanceName = "";
                                                    break; //check for next functionNode
                                                }
                                            }                                           
                                        }

                                    } 
                                    else if (lookForFunctionGroup && !startAdd && reader.Prefix.Equals("commonSA") && reader.LocalName.Equals("Object") && reader.NodeType != XmlNodeType.EndElement && String.Compare(reader.GetAttribute("type"), "FUNCTIONGROUP", StringComparison.InvariantCultureIgnoreCase) == 0)
                                    {

                                        //means the functionGroup node section is                                 
                                        currentLNodeType = "";
                                        // The whole function group XML is kept and appended after
                                        // the function object in the final fragment.
                                        currentLNodeType = reader.ReadOuterXml();
                                        menuTypeDataReadingDone = true;//means this has been already read and we can move ahead to read next node.

                                        functionInstanceReader = new XmlTextReader(currentLNodeType, XmlNodeType.Element, context);

                                        while (functionInstanceReader.Read())
                                        {
                                            if ((functionInstanceReader.Prefix.Equals("commonSA") && functionInstanceReader.LocalName.Equals("Name") && functionInstanceReader.NodeType != XmlNodeType.EndElement))
                                            {
                                                functionInstanceReader.Read();
                                                currentLNodeMenu = functionInstanceReader.Value; //since we have past the entire <name>NAME_1</name> element, value is NAME_1
                                                
                                                if (String.Compare(currentLNodeMenu, lname,StringComparison.InvariantCultureIgnoreCase) == 0 ||
                                                    String.Compare(instanceName, lname + "_"+listInstanceName[currentListIndex], StringComparison.InvariantCultureIgnoreCase) ==0)
                                                {
                                                   //finally, we actually found the function group, so collect it for the App design element

                                                    currentLNodeMenuName = currentLNodeType;
                                                    // startAdd stops any further function group from
                                                    // being taken, so at most one group is collected per
                                                    // call.
                                                    startAdd = true;

                                                    lookForFunctionGroup = false;
                                                    do
                                                    {
                                                        // The first Node in the group supplies the id and
                                                        // name of the parent Menu. That Menu wraps the
                                                        // collected menus only when there is more than one.
                                                        if (functionInstanceReader.Prefix.Equals("commonSA") && functionInstanceReader.LocalName.Equals("Node") && functionInstanceReader.NodeType != XmlNodeType.EndElement)
                                                        {
                                                            currentSubMenu = "<commonSA:Menu id=\"" +
                                                                             functionInstanceReader.GetAttribute("id") + "\" name=\"" +
                                                                             functionInstanceReader.GetAttribute("name") + "\">";
                                                            break;
                                                        }
                                                    } while (functionInstanceReader.Read());
                                                    break; //we have done what we need
                                                }

                                                // Only the first Name of a function group is
                                                // compared. A group whose first Name does not match
                                                // is dropped.
                                                break;
                                            }
                                        }
                                    }
                                }                                    
                                reader.Close();
                            }
                            catch
                            {
                                new PCMToolMessage(resourceManager.GetString("invalidXMLFile"), Category.ToolError);
                                if (reader != null) reader.Close();
                                // Any parse error in any LN pass abandons the whole menu. No
                                // partial menu is returned.
                                return null;
                            }
                        }

                        try
                        {
                            // Elapsed time in 100 ns ticks is added to the running total in
                            // menuTypeDataReading.
                            long readingTicks = DateTime.Now.Ticks;
                            readingTicks -= readStart.Ticks;
                            menuTypeDataReading = menuTypeDataReading + readingTicks;

                            //so, now combine the menus and the childmenu available in the function within a Node tag and draw appropriate structure and from that onwards load the menu into the parameter menu.

                            if (!string.IsNullOrEmpty(currentLNodeMenuName) && !string.IsNullOrEmpty(menus) && !string.IsNullOrEmpty(currentLNodeNode) && !string.IsNullOrEmpty(currentLNodeMenuType))
                            {
                                // Fragment order: function Name, LN Node, optional parent Menu
                                // start tag, all Menus, parent Menu end tag. This is then wrapped
                                // in a Function object, and the function group follows as a
                                // sibling.
                                menuXml = currentLNodeNode + "\n";
                                menuXml = menuXml + currentLNodeMenuType + "\n";
                                if (numberOfMenus > 1) menuXml = menuXml + currentSubMenu + "\n";
                                menuXml += menus;
                                if (numberOfMenus > 1) menuXml += "</commonSA:Menu>";

                                menuXml = menuXml.Insert(0, "<commonSA:Object type=\"Function\">");
                                menuXml += "</commonSA:Object>\n";
                                menuXml += currentLNodeMenuName;                                                               
                            }

                            // All three parts must be present: assembled XML, an LN node and a
                            // function group. Otherwise no menu is built.
                            if (menuXml != "" && isLNNodeTypeFound != false && startAdd == true)
                            {
                                // LoadXml needs a single root element, and the commonSA prefix has
                                // to be declared there because the fragments use it without a
                                // declaration.
                                menuXml = menuXml.Insert(0, "<XMLFrag xmlns:commonSA=\"commonSA.dravevio.com\">");
                                menuXml += "</XMLFrag>";

                                adXmlDoc.LoadXml(menuXml);
                               
                                FixMultipleMenus(ref adXmlDoc);
                            }
                            else
                            {
                                return null;
                            }

                            //clean ups
                            reader.Close();//close when done
                            functionInstanceReader.Close(); //we are done with readers
                        }
                        catch
                        {

                            new PCMToolMessage(resourceManager.GetString("invalidXMLFile"), Category.ToolError);
                            return null;

                        }
                    }
                    else
                    {
                        new PCMToolMessage(resourceManager.GetString("invalidPath"), Category.ToolError);
                        return null;
                    }

                    IParameterMenu menu;

                    //build the menu dynamically
                    PST.MenuBuilder menuBuilder = new PST.MenuBuilder();
                    DateTime buildStart = DateTime.Now;
                    // adXmlDoc holds the assembled fragment at this point; on every path that did
                    // not assemble it, the method has already returned.
                    menu = menuBuilder.GetMenu(adXmlDoc, null);
                    long buildTicks = DateTime.Now.Ticks;
                    buildTicks -= buildStart.Ticks;
                    menuBuilding = menuBuilding + buildTicks;

                    //if caption is not available then add the caption here
                    if (((PST.ParameterMenu)menu).Caption != null && ((PST.ParameterMenu)menu).Caption == "")
                        ((PST.ParameterMenu)menu).Caption = nso.Caption;
                    
                    adXmlDoc = null;
                    return menu;

                }
                return null;
            }
            else
            {
                // Non-IED nodes get a warning and no menu.
                new PCMToolMessage("Tried to get parameter menu from wrong kind of nso (not IED)", Category.Warning);
                return null;
            }
        }

        #endregion

        #region IPCMLocalization Members

        /// <summary>
        /// This function will return the list of supported cultures of the default ConPack version.
        /// </summary>
        /// <returns>the cultures which the ConPack supports and in Object Type is defined</returns>
        public List<PCMInterfaces.PCMCultureInfo> GetSupportedCultures()
        {
            List<PCMInterfaces.PCMCultureInfo> retValue = new List<PCMInterfaces.PCMCultureInfo>();

            // Read according to the latest ConPack version when this object type was written
            string languageSupportPath = Path.Combine(Path.Combine(Path.Combine(GetConPackRootDirectory(), APPLICATION_DESIGNS_PATH), "3.0"), "Language Support");

                //eg. Application Designs\2.0.4 SP2\Language Support\... can be en-us, de-de, bg-bg etc
                string[] dirs = Directory.GetDirectories(languageSupportPath, "*", SearchOption.TopDirectoryOnly);

                //eg. Application Designs\2.0.4 SP2\Language Support\en-US\...
                string[] names;
                string name;
                string cultureInfoName;
                string[] subDirs;
                foreach (string dir in dirs)
                {
                    // The last name element in 'dir' is the culture info.
                    names = dir.Split(Path.DirectorySeparatorChar);
                    // Folder names are lowercased before mapping, so "EN" and "en" map alike.
                    name = names[names.Length - 1].ToLowerInvariant();
                    cultureInfoName = Tiger.ConPackUtilities.ConPackUtilities.Map_to_CultureInfoName(name);

                    subDirs = Directory.GetDirectories(dir, "*", SearchOption.TopDirectoryOnly);
                    foreach (string subDir in subDirs)
                    {
                        // The last name element in 'subDir' is the terminology.
                        names = subDir.Split(Path.DirectorySeparatorChar);
                        // Terminology folder names are uppercased. Unknown names are reported as
                        // IEC, so one culture can be listed more than once with IEC.
                        name = names[names.Length - 1].ToUpperInvariant();
                        switch (name)
                        {
                            case "ANSI":
                                // CultureInfo.GetCultureInfo throws for a name it does not
                                // recognise, and that ends the whole listing.
                                retValue.Add(new PCMInterfaces.PCMCultureInfo(PCMInterfaces.Terminology.ANSI, CultureInfo.GetCultureInfo(cultureInfoName)));
                                break;
                            case "IEC":
                                retValue.Add(new PCMInterfaces.PCMCultureInfo(PCMInterfaces.Terminology.IEC, CultureInfo.GetCultureInfo(cultureInfoName)));
                                break;
                            case "IEC61850":
                                retValue.Add(new PCMInterfaces.PCMCultureInfo(PCMInterfaces.Terminology.IEC_61850, CultureInfo.GetCultureInfo(cultureInfoName)));
                                break;
                            default:
                                retValue.Add(new PCMInterfaces.PCMCultureInfo(PCMInterfaces.Terminology.IEC, CultureInfo.GetCultureInfo(cultureInfoName)));
                                break;
                        }
                    }
                }
            return retValue;
        }

        /// <summary>
        /// This function will fatch the localized Ad resources and sends back to localized user interface.
        /// Checks the Current Culture and then performs fallback in the cultures and then in Terminology.
        /// Localization to be done in the following steps:
        ///		Search the resource file for name, using the specified currentCulture and symbolStandard.
        ///		If the language is not found, fall back to EN.
        ///		If the terminology is not found, fall back to IEC.
        ///		If name not found, the name itself is returned.
        /// </summary>
        /// <returns>Translated AD strings</returns>		
        public string GetString(string name, CultureInfo currentCulture, PCMInterfaces.Terminology symbolStandard, PCMInterfaces.IPCMNavigatorStructureObject iedNso)
        {
            string resourceFile = "";
            ResourceManager resMan;
            string conPackVersion = "3.0";

            // If ConPack version is 1.3 or 1.4, set them to 1.2
            conPackVersion = this.propertyHandler.ConPackRevision;
            // ConPack 1.3 and 1.4 use the 1.2 resource folders, and 2.1 and 2.5 use 2.0.
            if (string.Compare(conPackVersion, "1.3", StringComparison.InvariantCultureIgnoreCase) == 0 ||
                string.Compare(conPackVersion, "1.4", StringComparison.InvariantCultureIgnoreCase) == 0)
                conPackVersion = "1.2";
            // If ConPack version is 2.1 or 2.5, set them to 2.0
            if (string.Compare(conPackVersion, "2.1", StringComparison.InvariantCultureIgnoreCase) == 0)
                conPackVersion = "2.0";
            if (string.Compare(conPackVersion, "2.5", StringComparison.InvariantCultureIgnoreCase) == 0)
                conPackVersion = "2.0";
            OrderCodeVersionInfo orderCodeVersionInfo = null;
            if(iedNso != null)
                orderCodeVersionInfo = Tiger.ConPackUtilities.ConPackUtilities.GetOrderCodeVersionInfo(iedNso);
            // An order code version from the IED overrides the mapped revision.
            if (orderCodeVersionInfo != null)
                conPackVersion = orderCodeVersionInfo.ConPack_Version;

            string language = Tiger.ConPackUtilities.ConPackUtilities.Map_to_InternalLanguageName(currentCulture);

            // If the mapped language folder is missing, the first two letters of the culture name
            // are tried, e.g. "de-DE" becomes "de".
            if (!Directory.Exists(Path.Combine(Path.Combine(Path.Combine(GetThisDescriptionFileDirectory(), conPackVersion), "Language Support"), language)) && currentCulture != null && currentCulture.Name.Length > 1) language = currentCulture.Name.Substring(0, 2);
            // Without a culture or a language of at least two characters, no lookup is done and
            // the key is returned.
            if (currentCulture != null && currentCulture.Name != null && language.Length > 1)
                resourceFile = Path.Combine(Path.Combine(Path.Combine(GetThisDescriptionFileDirectory(), conPackVersion),"Language Support"), language);
            else
            {
                new PCMToolMessage("CurrentCulture argument in IPCMLocalization.GetString() was null or empty.", Category.Warning);
                return name;
            }

            // Language fallback: the EN folder of the same ConPack version.
            if (!Directory.Exists(resourceFile))
            {
                new PCMToolMessage(resourceManager.GetString("languageNotSupported") + ": " + currentCulture.Name + ". " + 
                    resourceManager.GetString("defaulting"), Category.Warning);
                resourceFile = Path.Combine(Path.Combine(Path.Combine(GetThisDescriptionFileDirectory(), conPackVersion), "Language Support"), "EN");
            }

            switch (symbolStandard)
            {
                case PCMInterfaces.Terminology.ANSI:
                    resourceFile = Path.Combine(resourceFile, "ANSI");
                    break;
                case PCMInterfaces.Terminology.IEC:
                    resourceFile = Path.Combine(resourceFile, "IEC");
                    break;
                case PCMInterfaces.Terminology.IEC_61850:
                    resourceFile = Path.Combine(resourceFile, "IEC61850");
                    break;
                default:
                    resourceFile = Path.Combine(resourceFile, "IEC");
                    break;
            }

            if (!Directory.Exists(resourceFile))
            {
                new PCMToolMessage(resourceManager.GetString("standardNotSupported") + ": " + symbolStandard + ". " +
                    resourceManager.GetString("defaulting"), Category.Warning);
                 // Terminology fallback: the IEC sibling of the chosen language folder.
                 resourceFile = Path.Combine(Directory.GetParent(resourceFile).FullName, "IEC");
            }

            if (File.Exists(Path.Combine(resourceFile, "ad.resources")))
            {
                try
                {
                    // The base name AD_RES_PATH is looked up as a .resources file in resourceFile.
                    // If creation fails, the key is returned.
                    resMan = ResourceManager.CreateFileBasedResourceManager(AD_RES_PATH, resourceFile, null);
                }
                catch(Exception e)
                {
                    new PCMToolMessage(resourceManager.GetString("invalidResourceFile") + e.Message, Category.ToolError);
                    return name;
                }

                string localizedString;
                try
                {
                    // A missing or empty translation gives back the key itself.
                    localizedString = name;
                    if (resMan != null)
                        if (!string.IsNullOrEmpty(localizedString = resMan.GetString(name)))
                            return localizedString;
                        else return name;
                }
                catch
                {
                }
                finally
                {
                    // Releases the loaded resource sets, so the file-based manager does not keep
                    // the resources file open between calls.
                    resMan.ReleaseAllResources();
                }
            }
            // Reached when no ad.resources file exists or the lookup threw. The key is returned
            // unchanged.
            return name;
        }

        /// <summary>
        /// This function will return the list of supported cultures depending on the application design attached to a IED or not.
        /// </summary>
        /// <returns>application design language set</returns>
        public List<PCMCultureInfo> GetSupportedCultures(PCMInterfaces.IPCMNavigatorStructureObject iedNso)
        {
            List<PCMInterfaces.PCMCultureInfo> retValue = new List<PCMInterfaces.PCMCultureInfo>();

            // Read according to ConPack version
            string conPackVersion = "3.0";  // Latest version when this object type was written

            try
            {
                object conPackVersionObj = null;
                // The revision comes from the parent IED. If the property is missing or reading it
                // fails, a warning is logged and "3.0" is kept.
                if (GetParentIEDNso(iedNso).Dso.HasProperty("ConPackRevision"))
                {
                    conPackVersionObj = GetParentIEDNso(iedNso).Dso.GetPropertyValue("ConPackRevision");
                    conPackVersion = conPackVersionObj.ToString();
                }
                else
                    new PCMToolMessage("Could not find ConnPack version for " + iedNso.Caption, Category.Warning);
            }
            catch (Exception e)
            {
                new PCMToolMessage("Getting ConnPack version for " + iedNso.Caption + " failed. " + e.Message, Category.Warning);
            }

            // If ConPack version is 1.3 or 1.4, set them to 1.2
            if (string.Compare(conPackVersion, "1.3", StringComparison.InvariantCultureIgnoreCase) == 0 ||
                string.Compare(conPackVersion, "1.4", StringComparison.InvariantCultureIgnoreCase) == 0)
                conPackVersion = "1.2";
            // If ConPack version is 2.1 or 2.5, set them to 2.0
            OrderCodeVersionInfo orderCodeVersionInfo = null;
            try
            {
                if (string.Compare(conPackVersion, "2.1", StringComparison.InvariantCultureIgnoreCase) == 0)
                    conPackVersion = "2.0";
                if (string.Compare(conPackVersion, "2.5", StringComparison.InvariantCultureIgnoreCase) == 0)
                    conPackVersion = "2.0";

                // If no order code info is returned, the dereference below throws and is caught,
                // so the version read from the IED stays in effect.
                orderCodeVersionInfo = Tiger.ConPackUtilities.ConPackUtilities.GetOrderCodeVersionInfo(iedNso);
                conPackVersion = orderCodeVersionInfo.ConPack_Version;
            }
            catch
            {
                // Keep the version read from the IED
            }

            // Unlike the parameterless overload, this path follows the IED's ConPack version.
            string languageSupportPath = Path.Combine(Path.Combine(Path.Combine(GetConPackRootDirectory(), APPLICATION_DESIGNS_PATH), conPackVersion), "Language Support");

            //eg. Application Designs\2.0.4 SP2\Language Support\... can be en-us, de-de, bg-bg etc
            string[] dirs = Directory.GetDirectories(languageSupportPath, "*", SearchOption.TopDirectoryOnly);

            //eg. Application Designs\2.0.4 SP2\Language Support\en-US\...
            string[] names;
            string name;
            string cultureInfoName;
            string[] subDirs;
            foreach (string dir in dirs)
            {
                // The last name element in 'dir' is the culture info.
                names = dir.Split(Path.DirectorySeparatorChar);
                name = names[names.Length - 1].ToLowerInvariant();
                cultureInfoName = Tiger.ConPackUtilities.ConPackUtilities.Map_to_CultureInfoName(name);

                subDirs = Directory.GetDirectories(dir, "*", SearchOption.TopDirectoryOnly);
                foreach (string subDir in subDirs)
                {
                    // The last name element in 'subDir' is the terminology.
                    names = subDir.Split(Path.DirectorySeparatorChar);
                    name = names[names.Length - 1].ToUpperInvariant();
                    switch (name)
                    {
                        case "ANSI":
                            retValue.Add(new PCMInterfaces.PCMCultureInfo(PCMInterfaces.Terminology.ANSI, CultureInfo.GetCultureInfo(cultureInfoName)));
                            break;
                        case "IEC":
                            retValue.Add(new PCMInterfaces.PCMCultureInfo(PCMInterfaces.Terminology.IEC, CultureInfo.GetCultureInfo(cultureInfoName)));
                            break;
                        case "IEC61850":
                            retValue.Add(new PCMInterfaces.PCMCultureInfo(PCMInterfaces.Terminology.IEC_61850, CultureInfo.GetCultureInfo(cultureInfoName)));
                            break;
                        default:
                            retValue.Add(new PCMInterfaces.PCMCultureInfo(PCMInterfaces.Terminology.IEC, CultureInfo.GetCultureInfo(cultureInfoName)));
                            break;
                    }
                }
            }
            return retValue;
        }
        #endregion

        #region ICMBroker Members


        public DRAVEVIO.PCM.Tools.ICMInterfaces.IIEDConfigurationMigration GetIEDConfigurationMigration()
        {
            // A new dispatcher is created on every call.
            return new DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ICM.ICMDispatcher();
        }

        #endregion

        #region IPCMSMTCapabilityBroker Members

        /// <summary>
        /// Return this object type's PCMMT capability.
        /// </summary>
        /// <returns>Latest capability instance</returns>
        public DRAVEVIO.PCM.PCMInterfaces.Tools.SMTInterfaces.SMTCapability.IPCMSMTCapability PCMCapability()
        {
            // Requires PCM frame 2.8 or later: 2.8 and 3.0 pass, 2.7 gets null, and so does a
            // missing version.
            Version pcmFrameVersion = this.kernel.PCMFrameVersion;
            // Capability only from PCM2.8 and upwards
            if (pcmFrameVersion != null && ((pcmFrameVersion.Major > 2) || (pcmFrameVersion.Major >= 2 && pcmFrameVersion.Minor >= 8)))
                return new DRAVEVIO.PCM.ObjectTypes.FI.Tiger.SMTCapability.SMTCapability();
            else
                return null;
        }

        #endregion

        #region IPCMProjectHooks Members

        public void ReleaseTypedataReferences(PCMInterfaces.IPCMNavigatorStructureObject nso)
        {
            // Collected parameters are keyed by the parent IED's Guid, so any node below an IED
            // releases that IED's entry.
            PCMInterfaces.IPCMNavigatorStructureObject iedNso = GetParentIEDNso(nso);

            // Nothing happens when the IED has no collected parameters.
            if (collectedParameters.ContainsKey(iedNso.GuidValue))
            {
                collectedParameters[iedNso.GuidValue].Clear();
                collectedParameters.Remove(iedNso.GuidValue);
            }
        }

        #endregion
    }
}
