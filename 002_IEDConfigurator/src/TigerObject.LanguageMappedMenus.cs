/*
 * Builds a language-mapped parameter menu for an IED navigator object by pulling the matching
 * function definitions out of an application design XML file and pairing them with language
 * resources. It first splits the IED's FunctionID property into name and revision pairs. It then
 * works out the design file path and a language and standard specific resource folder, falling
 * back to English and to IEC when a folder or file is missing. For each function it rescans the
 * design file, collecting the first matching Name and Node, the matching Menu elements and the
 * enclosing function group. The pieces are joined into one XML document, which PST.MenuBuilder
 * turns into the menu using a file-based ResourceManager over that folder; appdata_version carries
 * the user's design choice between calls, and timing and loop counters accumulate in other fields.
 */
using System;

using System.Windows.Forms;
using System.Text;
using System.Xml;
using System.Resources;
using System.Collections.Generic;
using System.IO;

using DRAVEVIO.PCM.Utility.Exceptions;
using DRAVEVIO.PCM.PCMInterfaces;
using DRAVEVIO.PCM.PCMInterfaces.Data.ParameterDataServer;
using DRAVEVIO.PCM.PCMInterfaces.Tools.IEDUM;
using DRAVEVIO.PCM.PCMInterfaces.Connectivity.MemoryHandling;
using DRAVEVIO.PCM.PCMInterfaces.Communication;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities;


namespace DRAVEVIO.PCM.ObjectTypes.FI
{
    public partial class TigerObject : GlobalizedObject, DRAVEVIO.PCM.PCMInterfaces.IPCMObjectType_v2, DRAVEVIO.PCM.PCMInterfaces.IPCMObjectType, DRAVEVIO.PCM.PCMInterfaces.IPCMStructureHooks, System.IDisposable, DRAVEVIO.PCM.PCMInterfaces.Connectivity.MemoryHandling.IPCMCDSMemoryHandling, DRAVEVIO.PCM.PCMInterfaces.Connectivity.MemoryHandling.IPCMPaDSMemoryHandling, DRAVEVIO.PCM.PCMInterfaces.Tools.PST.IPCMParameterDispatcherBrokerWithIedNso, DRAVEVIO.PCM.PCMInterfaces.Data.ParameterDataServer.IPCMParameterTypeDataBroker, DRAVEVIO.PCM.PCMInterfaces.Data.ParameterDataServer.IPCMParameterTypeDataInterfaceVersionBroker, DRAVEVIO.PCM.PCMInterfaces.Tools.MonitoringInterfaces.IPCMSignalMonitoringDispatcherBroker, DRAVEVIO.PCM.PCMInterfaces.Tools.DRInterfaces.IPCMDRDispatcherBroker, DRAVEVIO.PCM.PCMConfigurationWizard.IPCMConfigurationWizardBroker, DRAVEVIO.PCM.ObjectTypes.IPCMParameterForCommunicationBroker, DRAVEVIO.PCM.ObjectTypes.IPCMLanguageMappingBroker, DRAVEVIO.PCM.PCMInterfaces.Tools.PST.IPCMParameterDispatcherInterfaceVersionBroker, DRAVEVIO.PCM.Tools.ACTInterfaces.IPCMACTDispatcherBroker, DRAVEVIO.PCM.PCMInterfaces.Connectivity.CDS.IPCMCDSDispatcherBroker, DRAVEVIO.PCM.PCMInterfaces.Connectivity.CDS.IPCMCDSTypeDataBroker, DRAVEVIO.PCM.PCMInterfaces.Communication.IPCMCommunicationMode_v2, DRAVEVIO.PCM.Tools.LCT.ILCTDispatcherBroker, DRAVEVIO.PCM.PCMInterfaces.CMTInterfaces.ICMTBrokers, DRAVEVIO.PCM.PCMInterfaces.Connectivity.ISCLDispatcherBroker, DRAVEVIO.PCM.PCMInterfaces.Connectivity.ISCLTypeDataBroker, DRAVEVIO.PCM.PCMInterfaces.Tools.CRW.IPCMTransactionDispatcherBroker, DRAVEVIO.PCM.PCMInterfaces.Tools.IEDUM.IIEDUMDispatcherBroker, DRAVEVIO.PCM.PCMInterfaces.IPCMProjectHooks, DRAVEVIO.PCM.Tools.ICMInterfaces.ICMBroker, DRAVEVIO.PCM.PCMInterfaces.Tools.IPCMDocumentViewer, DRAVEVIO.PCM.ObjectTypes.IPCMGetLanguageMappedParameterDataBroker, DRAVEVIO.PCM.ObjectTypes.IPCMMenuForCommunicationBroker, DRAVEVIO.PCM.PCMInterfaces.IPCMLocalization_v3, DRAVEVIO.PCM.PCMInterfaces.IPCMLocalization_v2, DRAVEVIO.PCM.PCMInterfaces.IPCMLocalization, DRAVEVIO.PCM.PCMInterfaces.Tools.SMTInterfaces.SMTCapability.IPCMSMTCapabilityBroker
    {
        /// <summary>
        /// Gets the language mapped parameter menu for the functions of an IED.
        /// </summary>
        /// <param name="nso">The IED navigator structure object.</param>
        /// <param name="resourceFileDirectory">The directory of the language specific resource files.</param>
        /// <returns>The parameter menu, or null if it could not be built.</returns>
        public DRAVEVIO.PCM.PCMInterfaces.Data.ParameterDataServer.IParameterMenu GetLanguageMappedMenusForLNs(DRAVEVIO.PCM.PCMInterfaces.IPCMNavigatorStructureObject nso, out string resourceFileDirectory)
        {
            // Receives the assembled function fragment; it stays empty unless the design file and
            // ad.resources both exist and assembly succeeds, and the MenuBuilder call is only
            // reached after it has been loaded.
            System.Xml.XmlDocument tempDoc = new System.Xml.XmlDocument();
            System.Resources.ResourceManager pstResourceManager = null;
            DRAVEVIO.PCM.PCMInterfaces.Data.ParameterDataServer.IParameterMenu pMenu = null;
            System.Xml.XmlTextReader objReader = null;
            // These strings and flags carry state across every function in the loop below, so
            // results from earlier functions shape how later ones are read.
            string compFunctions = "";
            string functionID = "";
            string functionRevisionProperty = "";
            string functionNames = "";
            string functionMenu = "";
            string groupMenuStart = "";
            string functionRef = "";
            string functionNode = "";
            string allMenus = "";
            string functionRevision = "";
            int menuCounter = 0;
            bool done = false;
            bool readerAdvanced = false;
            string multipleVersions = "";
            // FunctionID can hold several function instances joined by this separator; splitting
            // on it yields one entry per instance.
            string[] delimFBName = { "|PSTFilterFBRevSeparatorCOM600|" };
            string[] functionInstances;
            string tempName;
            // Parallel lists: index i in functionNameList and functionRevisionList describes the
            // same function instance, and functionIndex in the read loop walks both together.
            List<string> functionNameList = new List<string>();
            List<string> functionRevisionList = new List<string>();

            //! Initialize output param
            resourceFileDirectory = "";

            //! Work on this nso
            if (nso.Dso.DataStructureObjectType != DRAVEVIO.PCM.Data.EnumTypes.DataStructureObjectType.IED)
            {
                //Note:
                //Exception handling description: Log this issue especially in release, as it is an issue of the tool,
                //not of the user that this method was called the wrong way, from the IED nso. 
                PCMToolMessage LogMessage = new PCMToolMessage("Tried to get parameter menu from wrong kind of nso (not IED)", DRAVEVIO.PCM.Utility.Logging.Category.Error);
                // Returning here leaves resourceFileDirectory as the empty string set above.
                return null;
            }

            // use original AD 
            try
            {
                // Each property is read only when HasProperty reports it, so a missing property
                // leaves the empty default; a non-string value makes the cast throw, which the
                // catch below absorbs.
                if (nso.Dso.HasProperty("FunctionID", "DRAVEVIOParameterDataPropertyTable"))
                    functionID = (string)nso.Dso.GetPropertyValue("FunctionID", "DRAVEVIOParameterDataPropertyTable");
                if (nso.Dso.HasProperty("FunctionRevision", "DRAVEVIOParameterDataPropertyTable"))
                    functionRevisionProperty = (string)nso.Dso.GetPropertyValue("FunctionRevision", "DRAVEVIOParameterDataPropertyTable");
                // Without the separator, the whole FunctionID is treated as a single instance.
                if (functionID.Contains(delimFBName[0]))
                {
                    functionInstances = functionID.Split(delimFBName, StringSplitOptions.RemoveEmptyEntries);
                }
                else
                {
                    functionInstances = new string[] { functionID };
                }


                tempName = "";
                foreach (string tempFunction in functionInstances)
                {
                    tempName = tempFunction;
                    functionRevision = "";
                    if (tempFunction.Contains("_"))
                    {
                        // The text after the last underscore is taken as the revision and the text
                        // before it as the name, for example "PHPTOC_2_3" gives name "PHPTOC_2"
                        // and revision "3"; a value with no underscore keeps its full name and an
                        // empty revision.
                        functionRevision = tempFunction.Substring(tempFunction.LastIndexOf("_") + 1); // Look for functions with same prefix and different suffix (i.e. I_1, I_2)
                        tempName = tempFunction.Substring(0, tempFunction.LastIndexOf("_")); //Extract function names
                    }
                    functionNameList.Add(tempName);
                    functionRevisionList.Add(functionRevision);
                }
            }
            catch
            {
                // Any failure while reading the properties is only logged; the lists may then be
                // partly filled, and an empty functionID makes the method return null further
                // down.
                PCMToolMessage LogMessage = new PCMToolMessage(resourceManager.GetString("invalidProperties"), DRAVEVIO.PCM.Utility.Logging.Category.Warning);
            }
                           

               // Load the proper application design file
            string path = "";
            // Set when the design version comes from appdata_version rather than from the order
            // code information, and used below to pick the matching resource folder root.
            bool UseDefaultVersion = false;

            

            // When no order code version information exists, the user is asked to pick an
            // application design, but only while appdata_version is still empty, so the choice is
            // reused on later calls.
            if (ConPackUtilities.GetOrderCodeVersionInfo(nso) == null)
            {
                if (appdata_version == "")
                {
                    AppDesignSelection ADS = new AppDesignSelection(nso);
                    // ShowDialog blocks until the user closes the selection window, so
                    // GetSelectedApplicationDesign reads the final choice.
                    ADS.ShowDialog();
                    appdata_version = ADS.GetSelectedApplicationDesign();
                    ADS.Dispose();
                    ADS = null;
                    // Lets the UI process pending messages, such as repainting the area the closed
                    // dialog covered, before the long file scan starts.
                    Application.DoEvents();
                }
                UseDefaultVersion = true;
            }

            try
            {
                // If the design file path cannot be resolved, the fallback is the fixed file
                // pc00_complete.xml under the description directory and appdata_version, and the
                // resource folder switches to that version too.
                path = ConPackUtilities.GetADFilePath(nso);
            }
            catch
            {
                UseDefaultVersion = true;
                path = Path.Combine(Path.Combine(GetDescriptionFileDirectory(nso), appdata_version), "pc00_complete.xml"); 
            }


            // Set the path of the folder where the language specific resx files are stored.
            string resx_versionpath = "";
            // Kept outside the branch so the English fallback below can rebuild the path from the
            // same ConPack_Version.
            OrderCodeVersionInfo orderCodeVersionInfo = null;
            if (UseDefaultVersion == false)
            {
                orderCodeVersionInfo = ConPackUtilities.GetOrderCodeVersionInfo(nso);
                // The folder layout is description directory, version, "Language Support", then
                // the language code returned for this nso.
                if (orderCodeVersionInfo != null)
                    resx_versionpath = Path.Combine(Path.Combine(Path.Combine(GetDescriptionFileDirectory(nso), orderCodeVersionInfo.ConPack_Version), "Language Support"), ConPackUtilities.GetLanguage(nso));
            }
            else
                resx_versionpath = Path.Combine(Path.Combine(Path.Combine(GetDescriptionFileDirectory(nso), appdata_version), "Language Support"), ConPackUtilities.GetLanguage(nso));

            // A missing language folder is logged and replaced by the "EN" folder under the same
            // version; the English folder itself is not checked for existence here.
            if (!Directory.Exists(resx_versionpath))
            {
                PCMToolMessage LogMessage = new PCMToolMessage(resourceManager.GetString("languageNotSupported") + ": " + ConPackUtilities.GetLanguage(nso) + ". " + resourceManager.GetString("defaulting"), DRAVEVIO.PCM.Utility.Logging.Category.Error, "", nso.Caption);
                if (UseDefaultVersion == false)
                {
                    if (orderCodeVersionInfo != null)
                        resx_versionpath = Path.Combine(Path.Combine(Path.Combine(GetDescriptionFileDirectory(nso), orderCodeVersionInfo.ConPack_Version), "Language Support"), "EN");
                }
                else
                    resx_versionpath = Path.Combine(Path.Combine(Path.Combine(GetDescriptionFileDirectory(nso), appdata_version), "Language Support"), "EN");
            }

            // The standard name adds one more folder level below the language folder.
            resx_versionpath = Path.Combine(resx_versionpath, ConPackUtilities.GetStandard(nso));

            // ad.resources is the file whose presence decides whether this standard folder is
            // usable.
            if (!File.Exists(Path.Combine(resx_versionpath, "ad.resources")))
            {
                PCMToolMessage LogMessage = new PCMToolMessage(resourceManager.GetString("standardNotSupported") + ": " + ConPackUtilities.GetStandard(nso) + ". " + resourceManager.GetString("defaulting"), DRAVEVIO.PCM.Utility.Logging.Category.Error, "", nso.Caption);
                // Swaps the last folder for IEC beside it, for example ".../Language
                // Support/DE/ANSI" becomes ".../Language Support/DE/IEC"; the check at 175 decides
                // whether that one exists.
                resx_versionpath = Path.Combine(Directory.GetParent(resx_versionpath).FullName, "IEC");
 
            }

            // The resource directory is reported to the caller even when the method goes on to
            // return null.
            resourceFileDirectory = resx_versionpath;

            // With no function identifier there is nothing to look up in the design file.
            if (string.IsNullOrEmpty(functionID))
                return null;

            // Both the design file and the resource file must exist; otherwise the warning in the
            // else branch is logged and pstResourceManager stays null, so the method returns null.
            if (File.Exists(path) && File.Exists(Path.Combine(resx_versionpath, "ad.resources")))
            {
                functionMenu = "";
                // nodeRead turns true once the first matching function's Node has been captured
                // and stays true for the remaining functions, which then only add their Menu
                // elements.
                bool nodeRead = false;
                // Only one function group is ever captured, since this flag is never cleared
                // inside the loop.
                bool groupFound = false;
                string objectName = "";
                XmlTextReader temp = null;
                DateTime readStart = DateTime.Now;
                // Starts at -1 because it is incremented at the top of each pass, so the first
                // function uses index 0 of the revision list.
                int functionIndex = -1;
                XmlParserContext context;
                foreach (string functionName in functionNameList)
                {
                    try
                    {
                        functionIndex++;
                        // An empty parser context lets each captured outer-XML string be read as a
                        // standalone element fragment.
                        context = new XmlParserContext(null, null, null, XmlSpace.None);
                        temp = null;
                        // The design file is opened afresh for every function name, so each search
                        // starts from its beginning.
                        objReader = new XmlTextReader(path);
                        // A null resolver keeps the reader from fetching external resources
                        // referenced by the file.
                        objReader.XmlResolver = null;
                        objectName = "";
                        bool skipOuterRead = false;

                        while (true)
                        {
                            // ReadOuterXml already moves the reader past the element it returns;
                            // skipOuterRead stops an extra Read from jumping over the node right
                            // after it, such as a second Object that directly follows the first.
                            if (!skipOuterRead && !objReader.Read())
                                break;
                            skipOuterRead = false;
                            menuLooperCount++;
                            // Reaching an element named Services, in any letter case, ends the
                            // scan for this function.
                            if (string.Compare(objReader.LocalName, "Services", StringComparison.InvariantCultureIgnoreCase) == 0)
                                break;

                            // Only start tags of commonSA:Object whose type attribute is FUNCTION,
                            // compared case-insensitively, are examined as candidate functions.
                            if (objReader.Prefix.Equals("commonSA") && objReader.LocalName.Equals("Object") && objReader.NodeType != XmlNodeType.EndElement && String.Compare(objReader.GetAttribute("type"), "FUNCTION", StringComparison.InvariantCultureIgnoreCase) == 0)
                            {
                                // The whole Object is copied out and read through a second reader,
                                // so the outer reader is free to continue with the next sibling.
                                compFunctions = objReader.ReadOuterXml();
                                skipOuterRead = true;
                                temp = new XmlTextReader(compFunctions, XmlNodeType.Element, context);
                                // Same purpose as skipOuterRead: avoids an extra Read after
                                // ReadOuterXml on the inner reader.
                                bool skipInnerRead = false;

                                while (true)
                                {
                                    if (!skipInnerRead && !temp.Read())
                                        break;
                                    skipInnerRead = false;
                                    menuInnerLooperCount++;
                                    if (temp.Prefix.Equals("commonSA") && temp.LocalName.Equals("Name") && temp.NodeType != XmlNodeType.EndElement)
                                    {
                                        // For the first function the complete Name element is kept
                                        // for the output document; later functions only need the
                                        // name text.
                                        if (!nodeRead)
                                        {
                                            functionNames = temp.ReadOuterXml();
                                            skipInnerRead = true;
                                            // Takes the text between the first ">" and the last
                                            // "<", for example
                                            // "<commonSA:Name>I_1</commonSA:Name>" gives "I_1".
                                            objectName = functionNames.Substring(functionNames.IndexOf(">") + 1, functionNames.LastIndexOf("<") - functionNames.IndexOf(">") - 1);
                                        }
                                        else
                                        {
                                            // The reader sits on the Name start tag, so one Read
                                            // moves to its text node and Value returns the name.
                                            temp.Read();
                                            objectName = temp.Value;
                                        }
                                    }

                                    // An empty revision matches every name, because any string
                                    // ends with the empty string.
                                    if (objectName.EndsWith(functionRevisionList[functionIndex]))
                                    {
                                        if (temp.Prefix.Equals("commonSA") && temp.LocalName.Equals("Node") && temp.NodeType != XmlNodeType.EndElement)
                                        {
                                            if (!nodeRead)
                                            {
                                                // Both branches read the same attribute, so the
                                                // Node's name is used the same way whether or not a
                                                // Node was captured before.
                                                functionRef = temp.GetAttribute("name");
                                            }
                                            else
                                            {
                                                functionRef = temp.GetAttribute("name");
                                            }

                                            // Spaces, brackets, commas and slashes are removed
                                            // before comparison, for example "Three-phase (I>)"
                                            // becomes "Three-phaseI>".
                                            if (functionRef.Contains(" "))
                                            {
                                                functionRef = functionRef.Replace(" ", "");
                                            }

                                            if (functionRef.Contains("("))
                                            {
                                                functionRef = functionRef.Replace("(", "");
                                            }

                                            if (functionRef.Contains(")"))
                                            {
                                                functionRef = functionRef.Replace(")", "");
                                            }

                                            if (functionRef.Contains(","))
                                            {
                                                functionRef = functionRef.Replace(",", "");
                                            }

                                            if (functionRef.Contains("/"))
                                            {
                                                functionRef = functionRef.Replace("/", "");
                                            }

                                            // A function matches when its cleaned Node name equals
                                            // the function name, or when the object's Name equals
                                            // name plus underscore plus revision; both comparisons
                                            // ignore case.
                                            if (String.Compare(functionRef, functionName, StringComparison.InvariantCultureIgnoreCase) == 0
                                                || String.Compare(objectName, functionName + '_' + functionRevisionList[functionIndex], StringComparison.InvariantCultureIgnoreCase) == 0)
                                            {
                                                readerAdvanced = false;
                                                // Collects content from the current Node until the
                                                // end of the Object; readerAdvanced marks that
                                                // ReadOuterXml has already moved the reader, so no
                                                // extra Read is made.
                                                while (true)
                                                {
                                                    readerAdvanced = false;
                                                    // The end tag of the copied Object is the last node
                                                    // of the fragment, which ends collection for this
                                                    // function.
                                                    if (temp.NodeType == XmlNodeType.EndElement && temp.LocalName.Equals("Object"))
                                                        break;

                                                    if (temp.NodeType != XmlNodeType.EndElement && temp.NodeType != XmlNodeType.Comment)
                                                    {
                                                        if (!nodeRead)
                                                        {
                                                            // Only the first Node of the first matching function
                                                            // is kept, and done then enables the group search in
                                                            // the outer loop.
                                                            if (temp.Prefix.Equals("commonSA") && temp.LocalName.Equals("Node") && temp.NodeType != XmlNodeType.EndElement)
                                                            {
                                                                functionNode = temp.ReadOuterXml();
                                                                readerAdvanced = true;
                                                                nodeRead = true;
                                                                done = true;
                                                            }
                                                        }
                                                        if (temp.Prefix.Equals("commonSA") && temp.LocalName.Equals("Menu") && temp.NodeType != XmlNodeType.EndElement)
                                                        {
                                                            // Every Menu of the matched object is appended in
                                                            // document order, and menuCounter decides later
                                                            // whether they get a wrapping Menu element.
                                                            allMenus += temp.ReadOuterXml();
                                                            readerAdvanced = true;
                                                            menuCounter++;
                                                        }
                                                    }
                                                    if (!readerAdvanced)
                                                    {
                                                        if (!temp.Read())
                                                            break;
                                                    }
                                                }
                                            }
                                            // The inner search stops after the first Node of a
                                            // revision-matching object, whether or not it matched,
                                            // so the rest of that object is not searched again.
                                            break;
                                        }
                                    }
                                    else if (!String.IsNullOrEmpty(objectName))
                                    {
                                        // An object whose Name does not end with the wanted
                                        // revision is abandoned as soon as the name is known, and
                                        // objectName is cleared for the next object.
                                        objectName = "";
                                        break;
                                    }
                                }
                            }
                            else if (done && !groupFound && objReader.Prefix.Equals("commonSA") && objReader.LocalName.Equals("Object") && objReader.NodeType != XmlNodeType.EndElement && string.Compare(objReader.GetAttribute("type"), "FUNCTIONGROUP", StringComparison.InvariantCultureIgnoreCase) == 0)
                            {
                                compFunctions = objReader.ReadOuterXml();
                                skipOuterRead = true;
                                temp = new XmlTextReader(compFunctions, XmlNodeType.Element, context);

                                // The group fragment is read through its own reader; only its
                                // first Name element is compared, because both paths after the
                                // comparison break out.
                                while (temp.Read())
                                {
                                    if (temp.Prefix.Equals("commonSA") && temp.LocalName.Equals("Name") && temp.NodeType != XmlNodeType.EndElement)
                                    {
                                        temp.Read();
                                        functionRef = temp.Value;
                                        // The group matches when its Name equals the matched
                                        // function's Name, or when that Name equals name plus
                                        // underscore plus revision.
                                        if (string.Compare(functionRef, objectName, StringComparison.InvariantCultureIgnoreCase) == 0
                                            || String.Compare(objectName, functionName + '_' + functionRevisionList[functionIndex], StringComparison.InvariantCultureIgnoreCase) == 0)
                                        {
                                            // The whole group XML is kept and appended after the
                                            // function Object in the final document.
                                            multipleVersions = compFunctions;
                                            groupFound = true;
                                            // Clearing done together with setting groupFound keeps
                                            // this branch from running again.
                                            done = false;
                                            do
                                            {
                                                if (temp.Prefix.Equals("commonSA") && temp.LocalName.Equals("Node") && temp.NodeType != XmlNodeType.EndElement)
                                                {
                                                    // The opening tag reuses the id and name of the
                                                    // group's first Node; it is only used when more than
                                                    // one Menu was collected.
                                                    groupMenuStart = "<commonSA:Menu id=\"" + temp.GetAttribute("id") + "\" name=\"" + temp.GetAttribute("name") + "\">";
                                                    break;
                                                }
                                            } while (temp.Read());
                                            break;
                                        }
                                        break;
                                    }
                                }
                            }
                        }
                        // The outer reader is closed at the end of each pass, since a new one is
                        // opened for the next function.
                        objReader.Close();
                    }
                    catch
                    {
                        //Logging invalid XML file and return
                        PCMToolMessage LogMessage = new PCMToolMessage(resourceManager.GetString("invalidXMLFile"), DRAVEVIO.PCM.Utility.Logging.Category.Warning);
                        // Any exception while reading the design file aborts the whole menu, not
                        // only the current function.
                        if (objReader != null) objReader.Close();
                        return null;
                    }
                }

                // The elapsed ticks of the read loop are added to menuTypeDataReading, so the
                // field totals read time across calls.
                long readDiff = DateTime.Now.Ticks;
                readDiff -= readStart.Ticks;
                menuTypeDataReading += readDiff;

                try
                {
                    // All four pieces are required; with two menus the result is Object(Name,
                    // Node, Menu(group id and name, Menu, Menu)) followed by the group XML.
                    if (!String.IsNullOrEmpty(multipleVersions) && !String.IsNullOrEmpty(allMenus) && !String.IsNullOrEmpty(functionNames) && !String.IsNullOrEmpty(functionNode))
                    {
                        functionMenu = functionNames + "\n";
                        functionMenu += functionNode + "\n";
                        if (menuCounter > 1)
                            functionMenu += groupMenuStart + "\n";
                        functionMenu += allMenus;
                        if (menuCounter > 1)
                            functionMenu += "</commonSA:Menu>";
                        functionMenu = functionMenu.Insert(0, "<commonSA:Object type=\"Function\">");
                        functionMenu += "</commonSA:Object>\n";
                        functionMenu += multipleVersions;
                    }

                    // Without an assembled fragment, a captured Node and a found group, no menu is
                    // built.
                    if (functionMenu != "" && nodeRead != false && groupFound)
                    {
                        // A single root element is needed for LoadXml to accept two top-level
                        // elements, and the xmlns attribute declares the commonSA prefix used
                        // throughout the fragment.
                        functionMenu = functionMenu.Insert(0, "<XMLFrag xmlns:commonSA=\"commonSA.dravevio.com\">");
                        functionMenu += "</XMLFrag>";
                        tempDoc.XmlResolver = null;
                        tempDoc.LoadXml(functionMenu);
                        // The loaded document is passed by reference, so FixMultipleMenus may
                        // change or replace it before the menu is built.
                        FixMultipleMenus(ref tempDoc);
                    }
                    else
                    {
                        // Returning here also skips the resource manager, so the caller only
                        // receives the resource directory.
                        return null;
                    }
                    functionMenu = "";
                    objReader.Close();
                    // temp holds the last fragment reader opened during the scan.
                    temp.Close();
                }
                catch
                {
                    //Logging and return
                    PCMToolMessage LogMessage = new PCMToolMessage(resourceManager.GetString("invalidXMLFile"), DRAVEVIO.PCM.Utility.Logging.Category.Warning);
                    return null;
                }

                try
                {
                    // A file-based ResourceManager looks up compiled .resources files with the
                    // base name AD_RES_PATH in the chosen resource directory.
                    pstResourceManager = System.Resources.ResourceManager.CreateFileBasedResourceManager(AD_RES_PATH, resx_versionpath, null);
                       
                }
                catch
                {
                    //Logging and return
                    PCMToolMessage LogMessage = new PCMToolMessage(resourceManager.GetString("invalidResourceFile"), DRAVEVIO.PCM.Utility.Logging.Category.Warning);
                    return null;
                }
            }
            else
            {
                //Logging invalid path string
                PCMToolMessage LogMessage = new PCMToolMessage(resourceManager.GetString("invalidPath"), DRAVEVIO.PCM.Utility.Logging.Category.Warning);
            }

            // Null here means one of the earlier file checks failed, since every other failure
            // already returned.
            if (pstResourceManager == null)
                return null;
            else
            {
                PST.MenuBuilder myBuilder = new PST.MenuBuilder();
                DateTime before = DateTime.Now;
                // Build time is added to menuBuilding in the same way as read time above.
                pMenu = myBuilder.GetMenu(tempDoc, pstResourceManager);
                long diff = DateTime.Now.Ticks;
                diff -= before.Ticks;
                menuBuilding += diff;
                PST.ParameterMenu parameterMenu = (PST.ParameterMenu)pMenu;
                // Only an empty caption, not a null one, is replaced by the navigator object's
                // caption.
                if (parameterMenu.Caption != null && parameterMenu.Caption == "")
                    parameterMenu.Caption = nso.Caption;
                // The local references are cleared once the menu exists, so only pMenu is kept.
                pstResourceManager = null;
                tempDoc = null;
                return pMenu;
            }
        }
    }
}
