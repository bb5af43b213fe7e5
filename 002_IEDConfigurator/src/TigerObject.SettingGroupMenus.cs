/*
 * Extends the partial TigerObject class with menu shaping for device parameters, an XML menu
 * reshaping step, a file cleanup gated by a marker file, and two import handlers.
 * AddSettingGroupParameterMenus asks GetSettingGroupParameterNames for the base names of
 * setting-group control parameters. That lookup reads the per-IED parameter cache
 * collectedParameters, filling it through GetParameters on a miss, and records in nsosWithSGs
 * whether the object has any such parameters. AddChildSGMenus then rebuilds the menu tree, turning
 * each child linked to one of those names into numbered copies grouped under one menu per setting
 * group, with the group count taken from the parent IED's order code. FixMultipleMenus merges
 * sibling Menu elements with equal id and name, hands deeper levels to RecursiveMenuFixer, and
 * then wraps the children of a FUNCTION object's menu in an extra level.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Text;
using System.Text.RegularExpressions;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities;
using DRAVEVIO.PCM.Utility.Exceptions;
using DRAVEVIO.PCM.PCMInterfaces;

using DRAVEVIO.PCM.Tools.LCT;
using PCM = DRAVEVIO.PCM.PCMInterfaces;
using PARAM = DRAVEVIO.PCM.PCMInterfaces.Data.ParameterDataServer;
using DRAVEVIO.PCM.Tools.ACTInterfaces;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger;
using System.Windows.Forms;
using System.IO;
using System.Xml;
using DRAVEVIO.PCM.Utility.Logging;
using DRAVEVIO.PCM.PCMInterfaces.Connectivity;

using CDS = DRAVEVIO.PCM.PCMInterfaces.Connectivity;

using CMTDispatcher = DRAVEVIO.PCM.ObjectTypes.FI.Tiger;
using ICMDispatcherTiger = DRAVEVIO.PCM.ObjectTypes.FI.Tiger;

using DRAVEVIO.PCM.Tools.ICMInterfaces;

namespace DRAVEVIO.PCM.ObjectTypes.FI
{
    public partial class TigerObject : GlobalizedObject,
       DRAVEVIO.PCM.PCMInterfaces.IPCMObjectType_v2,
       DRAVEVIO.PCM.PCMInterfaces.IPCMObjectType,
       DRAVEVIO.PCM.PCMInterfaces.IPCMStructureHooks,
       IDisposable,
       DRAVEVIO.PCM.PCMInterfaces.Connectivity.MemoryHandling.IPCMCDSMemoryHandling,
       DRAVEVIO.PCM.PCMInterfaces.Connectivity.MemoryHandling.IPCMPaDSMemoryHandling,
       DRAVEVIO.PCM.PCMInterfaces.Tools.PST.IPCMParameterDispatcherBrokerWithIedNso,
       DRAVEVIO.PCM.PCMInterfaces.Data.ParameterDataServer.IPCMParameterTypeDataBroker,
       DRAVEVIO.PCM.PCMInterfaces.Data.ParameterDataServer.IPCMParameterTypeDataInterfaceVersionBroker,
       DRAVEVIO.PCM.PCMInterfaces.Tools.MonitoringInterfaces.IPCMSignalMonitoringDispatcherBroker,
       DRAVEVIO.PCM.PCMInterfaces.Tools.DRInterfaces.IPCMDRDispatcherBroker, PCMConfigurationWizard.IPCMConfigurationWizardBroker, IPCMParameterForCommunicationBroker, IPCMLanguageMappingBroker,
       DRAVEVIO.PCM.PCMInterfaces.Tools.PST.IPCMParameterDispatcherInterfaceVersionBroker,
       DRAVEVIO.PCM.Tools.ACTInterfaces.IPCMACTDispatcherBroker,
       DRAVEVIO.PCM.PCMInterfaces.Connectivity.CDS.IPCMCDSDispatcherBroker,
       DRAVEVIO.PCM.PCMInterfaces.Connectivity.CDS.IPCMCDSTypeDataBroker,
       DRAVEVIO.PCM.PCMInterfaces.Communication.IPCMCommunicationMode_v2,
       DRAVEVIO.PCM.Tools.LCT.ILCTDispatcherBroker,
       DRAVEVIO.PCM.PCMInterfaces.CMTInterfaces.ICMTBrokers,
       DRAVEVIO.PCM.PCMInterfaces.Connectivity.ISCLDispatcherBroker, DRAVEVIO.PCM.PCMInterfaces.Connectivity.ISCLTypeDataBroker,
       DRAVEVIO.PCM.PCMInterfaces.Tools.CRW.IPCMTransactionDispatcherBroker,
       DRAVEVIO.PCM.PCMInterfaces.Tools.IEDUM.IIEDUMDispatcherBroker,
       DRAVEVIO.PCM.PCMInterfaces.IPCMProjectHooks, DRAVEVIO.PCM.Tools.ICMInterfaces.ICMBroker,
       DRAVEVIO.PCM.PCMInterfaces.Tools.IPCMDocumentViewer,
       IPCMGetLanguageMappedParameterDataBroker,
       IPCMMenuForCommunicationBroker,
       DRAVEVIO.PCM.PCMInterfaces.IPCMLocalization_v3,
       DRAVEVIO.PCM.PCMInterfaces.IPCMLocalization_v2,
       DRAVEVIO.PCM.PCMInterfaces.IPCMLocalization,
       DRAVEVIO.PCM.PCMInterfaces.Tools.SMTInterfaces.SMTCapability.IPCMSMTCapabilityBroker
    {
        /// <summary>
        /// gets all parameters for nso and returns all settings group names
        /// </summary>
        /// <param name="funcID">Function Class Name (Function ID)</param>
        /// <param name="revID">Revision ID</param>
        /// <param name="nso">nso from which to get all parameters from</param>
        /// <returns>Names of settings groups</returns>
        private List<string> GetSettingGroupParameterNames(string funcID, string revID, IPCMNavigatorStructureObject nso, Guid IEDNsoGuid)
        {
            // Collects one base name per setting-group control parameter found. On any failure
            // below, the list is returned as filled so far, so callers get an empty or partial
            // list rather than an exception.
            List<string> resp = new List<string>();

            // Declared outside the try so the lookup block below, and its error texts, can use the
            // function ID.
            string devApp = "";
            try
            {
                devApp = funcID;

                // Registers the object under its IED with false before any lookup, so nsosWithSGs
                // has an entry even when no setting-group parameter is found; the flag is raised
                // to true only in the loops below. Any exception here is swallowed so the lookup
                // still runs.
                if (!nsosWithSGs.ContainsKey(IEDNsoGuid)) nsosWithSGs.Add(IEDNsoGuid, new Dictionary<Guid, bool>());
                if (!nsosWithSGs[IEDNsoGuid].ContainsKey(nso.GuidValue))
                {
                    nsosWithSGs[IEDNsoGuid].Add(nso.GuidValue, false);
                }//if
            }
            catch { }

            try
            {
                // The marker the function ID must contain depends on the product: a '+' for
                // products other than COM600 (case-insensitive compare), an underscore for COM600.
                // When the marker is missing, neither branch runs and the empty list is returned.
                if (string.Compare(nso.Kernel.ProductID, "COM600", StringComparison.InvariantCultureIgnoreCase) != 0)
                {
                    if (devApp.Contains("+"))
                    {
                        // collectedParameters is keyed by IED guid and then by function ID. On a
                        // miss GetParameters(nso) is called and the cache is checked again; a
                        // second miss leads to the exception below.
                        if (!collectedParameters.ContainsKey(IEDNsoGuid) || !collectedParameters[IEDNsoGuid].ContainsKey(devApp))
                        {
                            GetParameters(nso);
                        }//if
                        if (collectedParameters.ContainsKey(IEDNsoGuid) && collectedParameters[IEDNsoGuid].ContainsKey(devApp))
                        {
                            string str = "";
                            foreach (DRAVEVIO.PCM.PCMInterfaces.Data.ParameterDataServer.IParameterTypeData par in collectedParameters[IEDNsoGuid][devApp])
                            {
                                // The explicit cast to IParameterTypeData_v11 throws
                                // InvalidCastException for parameter objects that do not implement
                                // it, which ends the loop through the outer catch with the names
                                // gathered so far.
                                if (((DRAVEVIO.PCM.PCMInterfaces.Data.ParameterDataServer.IParameterTypeData_v11)par).Category == DRAVEVIO.PCM.PCMInterfaces.Data.ParameterDataServer.ParameterFunction.SettingGroup_Control)
                                {
                                    str = "";
                                    str = par.NativeName;
                                    // Two cuts at the last underscore drop the last two name
                                    // segments, e.g. NativeName A_B_C gives A_B and then A. A name
                                    // with fewer than two underscores makes LastIndexOf return -1
                                    // and Substring throw, which also ends the loop through the
                                    // outer catch.
                                    str = str.Substring(0, str.LastIndexOf("_"));
                                    str = str.Substring(0, str.LastIndexOf("_"));
                                    resp.Add(str);

                                    try
                                    {
                                        // Marks this object as having setting groups; the
                                        // add-or-set form also covers an entry that the
                                        // registration at the top failed to create.
                                        if (!nsosWithSGs.ContainsKey(IEDNsoGuid)) nsosWithSGs.Add(IEDNsoGuid, new Dictionary<Guid, bool>());
                                        if (!nsosWithSGs[IEDNsoGuid].ContainsKey(nso.GuidValue))
                                        {
                                            nsosWithSGs[IEDNsoGuid].Add(nso.GuidValue, true);
                                        }
                                        else nsosWithSGs[IEDNsoGuid][nso.GuidValue] = true;
                                    }
                                    catch { }
                                }//if
                            }//foreach

                            // Names are not de-duplicated, so a base name appears once per
                            // matching parameter.
                            return resp;

                        }
                        else
                        {
                            PCMToolMessage errorMessage = new PCMToolMessage("Could not find parameters for wanted nso: " + nso.Caption + " with FunctionID: " + devApp, Category.Exception);
                            // This throw is caught by the catch at the end of this method, so the
                            // caller receives the empty list rather than the exception.
                            throw new Exception("Could not find parameters for wanted nso: " + nso.Caption);
                        }
                    }
                }
                else
                {
                    // Same lookup as the branch above; only the function ID marker differs, and
                    // the same trimming, flagging and error handling apply.
                    if (devApp.Contains("_"))
                    {
                        if (!collectedParameters.ContainsKey(IEDNsoGuid) || !collectedParameters[IEDNsoGuid].ContainsKey(devApp))
                        {
                            GetParameters(nso);
                        }//if
                        if (collectedParameters.ContainsKey(IEDNsoGuid) && collectedParameters[IEDNsoGuid].ContainsKey(devApp))
                        {
                            string str = "";
                            foreach (DRAVEVIO.PCM.PCMInterfaces.Data.ParameterDataServer.IParameterTypeData par in collectedParameters[IEDNsoGuid][devApp])
                            {
                                if (((DRAVEVIO.PCM.PCMInterfaces.Data.ParameterDataServer.IParameterTypeData_v11)par).Category == DRAVEVIO.PCM.PCMInterfaces.Data.ParameterDataServer.ParameterFunction.SettingGroup_Control)
                                {
                                    str = "";
                                    str = par.NativeName;
                                    str = str.Substring(0, str.LastIndexOf("_"));
                                    str = str.Substring(0, str.LastIndexOf("_"));
                                    resp.Add(str);

                                    try
                                    {
                                        if (!nsosWithSGs.ContainsKey(IEDNsoGuid)) nsosWithSGs.Add(IEDNsoGuid, new Dictionary<Guid, bool>());
                                        if (!nsosWithSGs[IEDNsoGuid].ContainsKey(nso.GuidValue))
                                        {
                                            nsosWithSGs[IEDNsoGuid].Add(nso.GuidValue, true);
                                        }
                                        else nsosWithSGs[IEDNsoGuid][nso.GuidValue] = true;
                                    }
                                    catch { }
                                }//if
                            }//foreach

                            return resp;

                        }
                        else
                        {
                            PCMToolMessage errorMessage = new PCMToolMessage("Could not find parameters for wanted nso: " + nso.Caption + " with FunctionID: " + devApp, Category.Exception);
                            throw new Exception("Could not find parameters for wanted nso: " + nso.Caption);
                        }
                    }
                }
            }
            catch
            {
                // Every exception from either branch lands here, including the deliberate throws
                // above; control then falls through to return whatever resp holds.
                PCMToolMessage errorMessage = new PCMToolMessage(resourceManager.GetString("invalidProperties"), Category.Informational);
            }
            PCMToolMessage invalidNSOError = new PCMToolMessage("Could not find parameters for wanted nso: " + nso.Caption + " with FunctionID: " + devApp, Category.Exception);
            return resp;
        }//GetSettingGroupParameterNames

        /// <summary>
        /// Takes source menu and adds Setting Group menus to it and returns them. Creates new instances,
        /// so the source menu is not modified.
        /// </summary>
        /// <param name="menu">Source menu</param>
        /// <param name="nso">nso from which we can get the russian doll</param>
        /// <param name="funcID">Function Class Name (Function ID)</param>
        /// <param name="revID">Revision ID</param>
        /// <returns>Menu which contains the given menu and setting group triple menus</returns>
        private DRAVEVIO.PCM.PCMInterfaces.Data.ParameterDataServer.IParameterMenu AddSettingGroupParameterMenus(DRAVEVIO.PCM.PCMInterfaces.Data.ParameterDataServer.IParameterMenu menu, IPCMNavigatorStructureObject nso, string funcID, string revID, Guid IEDNsoGuid)
        {
            // The names are matched against each child menu's LinkedParameter in AddChildSGMenus.
            // The parent IED object is passed because the setting-group count is read from its
            // order code, not from this object.
            List<string> sgParameters = GetSettingGroupParameterNames(funcID, revID, nso, IEDNsoGuid);

            return AddChildSGMenus(menu, sgParameters, GetParentIEDNso(nso));
        }//AddSettingGroupParameterMenus

        // Builds a copy of menu whose children are kept as they are, rebuilt by recursion (no
        // linked parameter) or expanded into per-setting-group copies (linked to a name in
        // sgNames). Each recursion level gets its own set of setting-group menus, appended after
        // that level's other children.
        private DRAVEVIO.PCM.PCMInterfaces.Data.ParameterDataServer.IParameterMenu AddChildSGMenus(DRAVEVIO.PCM.PCMInterfaces.Data.ParameterDataServer.IParameterMenu menu, List<string> sgNames, IPCMNavigatorStructureObject iedNso)
        {
            List<PST.ParameterMenu> retList = new List<PST.ParameterMenu>();
            // Only Name, Caption, LinkedParameter and Parent are copied from the source; child
            // menus are added by the loop below.
            PST.ParameterMenu menuClone = new PST.ParameterMenu(menu.Name);
            menuClone.Caption = menu.Caption;
            menuClone.LinkedParameter = menu.LinkedParameter;
            menuClone.Parent = menu.Parent;

            #region add SGRP-settingGroups to new menus and return them
            // newSettings only gathers the setting group N menus while the children are scanned;
            // it is not returned itself, and its children are moved into menuClone at the end.
            PST.ParameterMenu newSettings = new PST.ParameterMenu(menu.Name);
            newSettings.Caption = menuClone.Caption;
            newSettings.LinkedParameter = menuClone.LinkedParameter;
            newSettings.Parent = menuClone.Parent;
            // Loop bound for the copies below: the default of 5 yields groups 1 to 4, and 7 yields
            // groups 1 to 6.
            int setGroups = 5;
            try
            {
                // Takes the character at zero-based index 17 of the IED's OrderCode property and
                // compares it as a string with D; D or anything sorting after it selects 7. A
                // missing, non-string or too short order code throws and is ignored, leaving the
                // default.
                string sgValue = ((string)iedNso.Dso.GetPropertyValue("OrderCode")).Substring(17, 1);
                if (sgValue.CompareTo("D") >= 0) setGroups = 7;
            }
            catch { }
            foreach (DRAVEVIO.PCM.PCMInterfaces.Data.ParameterDataServer.IParameterMenu tempMenuClone in menu.Menus)
            {
                // A child whose linked parameter is a setting-group base name is not kept as is.
                // For each group number i it becomes a clone named Name_i linked to
                // parameter_SG_i; with 5, linked parameter P yields P_SG_1 to P_SG_4, each placed
                // in the matching group menu.
                if (tempMenuClone.LinkedParameter != null && sgNames.Contains(tempMenuClone.LinkedParameter)) //SGRP-settingGroup gets modified here
                {
                    for (int i = 1; i < setGroups; i++)
                    {
                        PST.ParameterMenu tempClone = new PST.ParameterMenu(tempMenuClone.Name + "_" + i);
                        tempClone.Caption = tempMenuClone.Caption;
                        tempClone.LinkedParameter = tempMenuClone.LinkedParameter + "_SG_" + i;
                        tempClone.Parent = tempMenuClone.Parent;
                        bool found = false;
                        // Finds an existing group menu by caption, built from the localized
                        // settingGroup resource string plus the number and compared
                        // case-insensitively, so several expanded children at this level share one
                        // group menu per number.
                        foreach (DRAVEVIO.PCM.PCMInterfaces.Data.ParameterDataServer.IParameterMenu sgMenu in newSettings.Menus)
                        {
                            if (string.Compare(sgMenu.Caption, resourceManager.GetString("settingGroup") + " " + i, StringComparison.InvariantCultureIgnoreCase) == 0)
                            {
                                ((PST.ParameterMenu)sgMenu).addMenu(tempClone);
                                found = true;
                                break;
                            }//if

                        }//foreach
                        if (!found)
                        {
                            // The first clone for group i at this level creates the group menu,
                            // which has no linked parameter and takes the parent stored on
                            // newSettings.
                            PST.ParameterMenu newMenu = new PST.ParameterMenu(resourceManager.GetString("settingGroup") + " " + i);
                            newMenu.Caption = resourceManager.GetString("settingGroup") + " " + i;
                            newMenu.LinkedParameter = null;
                            newMenu.Parent = newSettings.Parent;
                            newMenu.addMenu(tempClone);
                            newSettings.addMenu(newMenu);
                        }//if

                    }//for
                }
                else if (tempMenuClone.LinkedParameter != null)
                {
                    // Ordinary linked children are added as the same instance, not copied.
                    menuClone.addMenu(tempMenuClone);
                }
                else if (tempMenuClone.LinkedParameter == null)
                {
                    // A child without a linked parameter is treated as a submenu and rebuilt by
                    // recursion with the same names and IED, so setting-group parameters nested at
                    // any depth are expanded.
                    menuClone.addMenu(AddChildSGMenus(tempMenuClone, sgNames, iedNso));
                }
            }

            // Group menus are appended last, after all other children at this level, in the order
            // they were first created, which is group 1 upward.
            foreach (var currNewSettings in newSettings.Menus)
            {
                menuClone.addMenu(currNewSettings);
            }

            #endregion

            return menuClone;
        }//addChildSGMenus

        /// <summary>
        /// Merges sibling 'Menu' elements that have the same id and name attributes into one, and moves the
        /// children of the first multi-child 'Menu' of a FUNCTION object into a new 'Menu' level named after
        /// the function's 'Node'.
        /// </summary>
        /// <param name="xmlDocument">Menu description document to fix</param>
        private void FixMultipleMenus(ref XmlDocument xmlDocument)
        {
            // Removals and re-parenting are queued in these collections and applied only after the
            // scan, so the live ChildNodes lists are not changed while being enumerated. Keys of
            // childrenToFoster are Menu nodes that receive the children of their duplicates. The
            // document is changed in place.
            Dictionary<XmlNode, List<XmlNode>> duplicateParentToRemove = new Dictionary<XmlNode, List<XmlNode>>();
            Dictionary<XmlNode, List<XmlNode>> childrenToFoster = new Dictionary<XmlNode, List<XmlNode>>();
            List<XmlNode> duplicatesToRemove = new List<XmlNode>();

            // Only Menu elements three levels down (document child, object, Menu) are compared
            // here; deeper levels go through RecursiveMenuFixer. Each compared Menu must carry id
            // and name attributes, otherwise the attribute lookup throws out of this method, since
            // this phase has no catch.
            foreach (XmlNode documentChild in xmlDocument.ChildNodes)
            {
                foreach (XmlNode objectNode in documentChild.ChildNodes)
                {
                    foreach (XmlNode xmlNode in objectNode.ChildNodes)
                    {
                        if (string.Compare(xmlNode.LocalName, "Menu", StringComparison.InvariantCultureIgnoreCase) == 0)
                        {
                            foreach (XmlNode currNode in xmlNode.ParentNode.ChildNodes)
                            {
                                // Trace for siblings M1 then M2 with equal id and name: visiting
                                // M1 queues M2's children under M1 and queues M2 for removal;
                                // visiting M2 queues M1's children under M2, but M1 is already a
                                // key in childrenToFoster, so it is not removed. Afterwards M2 is
                                // removed and M1 receives M2's children.
                                if (currNode != xmlNode && !duplicatesToRemove.Contains(currNode) && string.Compare(currNode.LocalName, "Menu", StringComparison.InvariantCultureIgnoreCase) == 0)
                                {
                                    //same id attribute
                                    if (currNode.Attributes["id"].Value == xmlNode.Attributes["id"].Value
                                        && currNode.Attributes["name"].Value == xmlNode.Attributes["name"].Value)
                                    {
                                        //extend the node with children of same kind as the removed one
                                        foreach (XmlNode currNodeChild in currNode.ChildNodes)
                                        {
                                            if (childrenToFoster.ContainsKey(xmlNode)) childrenToFoster[xmlNode].Add(currNodeChild);
                                            else
                                            {
                                                childrenToFoster.Add(xmlNode, new List<XmlNode>());
                                                childrenToFoster[xmlNode].Add(currNodeChild);
                                            }
                                        }
                                        if (!childrenToFoster.ContainsKey(currNode))
                                        {
                                            duplicatesToRemove.Add(currNode);
                                            if (duplicateParentToRemove.ContainsKey(xmlNode.ParentNode)) duplicateParentToRemove[xmlNode.ParentNode].Add(currNode);
                                            else
                                            {
                                                duplicateParentToRemove.Add(xmlNode.ParentNode, new List<XmlNode>());
                                                duplicateParentToRemove[xmlNode.ParentNode].Add(currNode);
                                            }
                                        }

                                    }
                                }
                                // Merges duplicate Menu siblings inside this Menu as well, before
                                // the queued changes at this level are applied.
                                if (xmlNode.HasChildNodes)
                                {
                                    RecursiveMenuFixer(xmlNode);
                                }
                            }
                        }
                    }
                }
            }
            foreach (XmlNode dubsParent in duplicateParentToRemove.Keys)
            {
                foreach (XmlNode dub in duplicateParentToRemove[dubsParent])
                {
                    // Removing a duplicate detaches it from the document; its children stay with
                    // it until the loop below moves them.
                    dubsParent.RemoveChild(dub);
                }
            }
            foreach (XmlNode newParent in childrenToFoster.Keys)
            {
                // A removed duplicate also gathers its keeper's children when it is visited
                // itself; skipping it keeps those children from being moved into a detached node.
                if (duplicatesToRemove.Contains(newParent)) continue;
                foreach (XmlNode fosterChild in childrenToFoster[newParent])
                {
                    // AppendChild moves a node that already has a parent, so each queued child
                    // leaves the removed duplicate and is added after the keeper's own children.
                    newParent.AppendChild(fosterChild);
                }
            }

            // The list is reused below as the per-object queue of nodes to detach.
            duplicatesToRemove.Clear();


            #region add multiple copies of new menu level under FUNCTION

            // Second phase: for each commonSA:Object whose type attribute is FUNCTION, the first
            // Menu child with more than one child gets its children wrapped in a new Menu named
            // after the object's Node. Example: a Menu holding C1, C2 and C3 ends up holding one
            // Menu with the Node's id and name, which holds C1, C2 and C3.
            List<XmlNode> globalList = new List<XmlNode>();
            try
            {
                string xNodeId = "";
                string xNodeName = "";
                XmlNode xLCD = null;
                foreach (XmlNode documentChild in xmlDocument.ChildNodes)
                {
                    foreach (XmlNode objectNode in documentChild.ChildNodes)
                    {
                        // The prefix test comes first, so non-element nodes, whose prefix is
                        // empty, are skipped before a type attribute is read.
                        if (objectNode.Prefix.Equals("commonSA") && objectNode.LocalName.Equals("Object") && objectNode.NodeType != XmlNodeType.EndElement && string.Compare(objectNode.Attributes["type"].Value, "FUNCTION", StringComparison.InvariantCultureIgnoreCase) == 0)
                        {
                            foreach (XmlNode xmlNode in objectNode.ChildNodes)
                            {
                                // Node id and name are read as the children are scanned; since the
                                // scan stops at the chosen Menu, only a Node that comes before it
                                // is read in this pass.
                                if (string.Compare(xmlNode.LocalName, "Node", StringComparison.InvariantCultureIgnoreCase) == 0)
                                {
                                    xNodeId = xmlNode.Attributes["id"].Value;
                                    xNodeName = xmlNode.Attributes["name"].Value;
                                }
                                if (string.Compare(xmlNode.LocalName, "Menu", StringComparison.InvariantCultureIgnoreCase) == 0)
                                {
                                    // A Menu with zero or one child is left alone. Only the first
                                    // Menu with two or more children is chosen, and the scan of
                                    // this object stops there.
                                    if (xmlNode.HasChildNodes && xmlNode.ChildNodes.Count > 1)
                                    {
                                        xLCD = xmlNode;
                                        foreach (XmlNode child in xmlNode.ChildNodes)
                                        {
                                            globalList.Add(child);
                                            duplicatesToRemove.Add(child);
                                        }
                                        break;
                                    }
                                }
                            }
                            // Each function's menu gets the new level with its own Node's id and name.
                            if (xLCD != null && !string.IsNullOrEmpty(xNodeId) && !string.IsNullOrEmpty(xNodeName))
                            {
                                // Children are detached from the chosen Menu first; the new
                                // element below is then filled with them in their original order.
                                foreach (XmlNode dubbed in duplicatesToRemove)
                                {
                                    dubbed.ParentNode.RemoveChild(dubbed);
                                }
                                // The new level takes the chosen Menu's prefix and namespace, so
                                // it is the same kind of element as its parent.
                                XmlElement newMenus = xmlDocument.CreateElement(xLCD.Prefix, "Menu", xLCD.NamespaceURI);
                                XmlAttribute idAtt = xmlDocument.CreateAttribute("id");
                                idAtt.Value = xNodeId;
                                XmlAttribute nameAtt = xmlDocument.CreateAttribute("name");
                                nameAtt.Value = xNodeName;
                                newMenus.Attributes.Append(idAtt);
                                newMenus.Attributes.Append(nameAtt);
                                foreach (XmlNode moved in globalList)
                                {
                                    newMenus.AppendChild(moved);
                                }
                                xLCD.AppendChild(newMenus);
                            }
                            // Reset for the next FUNCTION object; when the condition above fails
                            // (no menu chosen, or an empty Node id or name), the chosen Menu keeps
                            // its children unchanged.
                            xLCD = null;
                            globalList.Clear();
                            duplicatesToRemove.Clear();
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // An exception in this phase, such as an Object element without a type attribute,
                // stops the remaining objects from being processed, while changes already made to
                // earlier objects stay in the document.
                PCMToolMessage errorMessage = new PCMToolMessage("Adding extra menu layer failed! " + e.Message, Category.Exception, "");
            }

            #endregion
        }

        // Applies the same duplicate merge to the direct children of newParentNode: a Menu child
        // absorbs the children of each sibling with equal id and name, and removals and moves are
        // queued until the scan ends. It recurses into children that have children, so the merge
        // continues down the tree.
        private void RecursiveMenuFixer(XmlNode newParentNode)
        {
            Dictionary<XmlNode, List<XmlNode>> duplicateParentToRemove = new Dictionary<XmlNode, List<XmlNode>>();
            Dictionary<XmlNode, List<XmlNode>> childrenToFoster = new Dictionary<XmlNode, List<XmlNode>>();
            List<XmlNode> duplicatesToRemove = new List<XmlNode>();

            foreach (XmlNode parentNodesChildren in newParentNode.ChildNodes)
            {
                if (string.Compare(parentNodesChildren.LocalName, "Menu", StringComparison.InvariantCultureIgnoreCase) == 0)
                {
                    foreach (XmlNode siblingNode in newParentNode.ChildNodes)
                    {
                        if (siblingNode != parentNodesChildren && !duplicatesToRemove.Contains(siblingNode) && string.Compare(siblingNode.LocalName, "Menu", StringComparison.InvariantCultureIgnoreCase) == 0)
                        {
                            //same id attribute
                            if (siblingNode.Attributes["id"].Value == parentNodesChildren.Attributes["id"].Value
                                && siblingNode.Attributes["name"].Value == parentNodesChildren.Attributes["name"].Value)
                            {
                                //extend the node with children of same kind as the removed one
                                foreach (XmlNode currNodeChild in siblingNode.ChildNodes)
                                {
                                    if (childrenToFoster.ContainsKey(parentNodesChildren)) childrenToFoster[parentNodesChildren].Add(currNodeChild);
                                    else
                                    {
                                        childrenToFoster.Add(parentNodesChildren, new List<XmlNode>());
                                        childrenToFoster[parentNodesChildren].Add(currNodeChild);
                                    }
                                }
                                if (!childrenToFoster.ContainsKey(siblingNode))
                                {
                                    duplicatesToRemove.Add(siblingNode);
                                    if (duplicateParentToRemove.ContainsKey(newParentNode)) duplicateParentToRemove[newParentNode].Add(siblingNode);
                                    else
                                    {
                                        duplicateParentToRemove.Add(newParentNode, new List<XmlNode>());
                                        duplicateParentToRemove[newParentNode].Add(siblingNode);
                                    }
                                }

                            }
                        }
                    }
                }
                // The recursion runs for any child with children, Menu or not, but skips a sibling
                // already queued as a duplicate, since it is about to be removed.
                if (parentNodesChildren.HasChildNodes && !duplicatesToRemove.Contains(parentNodesChildren))
                {
                    RecursiveMenuFixer(parentNodesChildren);
                }
            }
            foreach (XmlNode dubParent in duplicateParentToRemove.Keys)
            {
                foreach (XmlNode dub in duplicateParentToRemove[dubParent])
                {
                    dubParent.RemoveChild(dub);
                }
            }
            foreach (XmlNode newParent in childrenToFoster.Keys)
            {
                // A removed duplicate may also have gathered its keeper's children when it was
                // visited; this check drops that queue so nothing is moved into a detached node.
                if (!duplicatesToRemove.Contains(newParent))
                {
                    foreach (XmlNode fosterChild in childrenToFoster[newParent])
                    {
                        newParent.AppendChild(fosterChild);
                    }
                }
            }
        }

        // Runs only while the marker file upda2_0a.txt exists in the folder built below. Once
        // every delete succeeds the marker is removed, so later calls return at once; a failed
        // delete leaves the marker and the next call tries again.
        private void RemoveOnce_PossiblePreviousSubTypeConfigurations()
        {
            String sPath; String[] subs;

            sPath = Path.Combine(Path.Combine(Path.Combine(kernel.PCMDataLocation, "FIConPackImportedCID"), "REF615"), APPLICATION_DESIGNS_PATH);

            if (!File.Exists(Path.Combine(sPath, "upda2_0a.txt")))
                return;

            // Keys are the subfolder names to clean, compared with the lowercased folder name;
            // each maps to an array of file-name wildcard patterns.
            Hashtable cfg_1_1_ConPackFiles = new Hashtable { { "1.1", new string[] { "" } }, { "1.2", new string[] { "" } }, { "2.0", new string[] { "" } }, { "3.0", new string[] { "" } } };

            subs = Directory.GetDirectories(sPath, "*", SearchOption.TopDirectoryOnly);

            bool allDeleted = true;
            string[] words;
            string sub0;


            foreach (string path in subs)
            {
                // The last path segment is the subfolder's own name.
                words = path.Split(Path.DirectorySeparatorChar);
                sub0 = words[words.Length - 1].ToLowerInvariant();
                if (cfg_1_1_ConPackFiles.ContainsKey(sub0))
                {
                    // currently with sub0 app type subfolder found

                    List<Regex> wildCardRegexes = new List<Regex>();
                    foreach (string fileNameWC in (String[])cfg_1_1_ConPackFiles[sub0])
                    {
                        // Turns a wildcard into an anchored regular expression after escaping: *
                        // becomes .* and ? becomes .?, so *.xml would give ^.*\.xml$.
                        var strRegex = "^" + Regex.Escape(fileNameWC).Replace(@"\*", ".*").Replace(@"\?", ".?") + "$";

                        wildCardRegexes.Add(new Regex(strRegex));

                    }

                    // Only files directly inside the subfolder are listed; nested folders and
                    // their files are left in place. An error while listing is not caught and
                    // leaves the method.
                    String[] fullNames = Directory.GetFiles(path, "*", SearchOption.TopDirectoryOnly);
                    foreach (var fullName in fullNames)
                    {
                        words = fullName.Split(Path.DirectorySeparatorChar);
                        String fileName = words[words.Length - 1].ToLowerInvariant();

                        // Each listed file goes to File.Delete; a file that cannot be deleted only
                        // clears allDeleted.
                        bool possibleFileFound = false;
                        if (!possibleFileFound)
                        {
                            try
                            {
                                File.Delete(fullName);

                            }
                            catch
                            {
                                allDeleted = false;
                            }
                        }
                    }

                    wildCardRegexes = null;
                }
            }

            if (allDeleted)
            {
                try
                {
                    // Removing the marker ends the cleanup; a failure here is ignored, so the next
                    // call repeats the deletes on whatever remains.
                    File.Delete(Path.Combine(sPath, "upda2_0a.txt"));

                }
                catch
                {
                    // ignore
                }
            }

            cfg_1_1_ConPackFiles = null;
        }

        // Verb handler that runs the preconfiguration import for the clicked object, passing the
        // device file path resolved by ConPackUtilities and false for both flags.
        private void import_Click(object sender, PCMVerbEventArgs e)
        {
            import.ImportPreConfiguration(e.Nso, false, false, ConPackUtilities.GetDeviceFilePath(e.Nso));
        }

        // Runs exactly the same import call as import_Click.
        private void CETimport_Click(object sender, PCMVerbEventArgs e)
        {
            import.ImportPreConfiguration(e.Nso, false, false, ConPackUtilities.GetDeviceFilePath(e.Nso));
        }
    }

}
