/*
 * Holds memory-handling and localisation pieces of the partial TigerObject class, plus
 * PropertyHandler, a property-grid holder for an IED's hardware identity. Both memory methods
 * first resolve the parent IED navigator object from whatever node they get, then key their caches
 * by its GuidValue. ReleaseTypedataReferences drops that IED's collected parameter entry, while
 * HandleTypeDataDictionaryMemoryUsage counts uses of the current IED in ht_ad_type_data and
 * unloads another IED's documents when a second one is present. Each class carries its own nested
 * LocalizableCategoryAttribute, which turns category keys into display text through a
 * ResourceManager over the Dyn_TigerObject resources.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Text;
using System.Drawing.Design;
using System.ComponentModel;
using System.IO.Compression;
using System.Reflection;
using System.Resources;
using Microsoft.Win32;
using DRAVEVIO.PCM.PCMInterfaces;
using DRAVEVIO.PCM.PCMInterfaces.Connectivity.MemoryHandling;
using DRAVEVIO.PCM.Data;
using DRAVEVIO.PCM.PCMInterfaces.Data.ParameterDataServer;
using DRAVEVIO.PCM.PCMInterfaces.Tools.PST;
using DRAVEVIO.PCM.PCMInterfaces.Tools.MonitoringInterfaces;
using DRAVEVIO.FI.FaultRecordTool;
using DRAVEVIO.PCM.PCMInterfaces.Tools.DRInterfaces;
using DRAVEVIO.PCM.PCMConfigurationWizard;
using DRAVEVIO.PCM.Tools.LCT;
using DRAVEVIO.PCM.Tools.ACTInterfaces;
using DRAVEVIO.PCM.PCMInterfaces.CMTInterfaces;
using DRAVEVIO.PCM.PCMInterfaces.Connectivity.CDS;
using DRAVEVIO.FI.Tiger.UpdateTool;
using DRAVEVIO.PCM.Tools.ICMInterfaces;
using System.Runtime.CompilerServices;
using System.Drawing.Text;
using System.Security.Permissions;
using System.Diagnostics.Tracing;
using System.Diagnostics.Eventing;
using System.Xml.Serialization;
using Hashtable = System.Collections.Hashtable;

namespace DRAVEVIO.PCM.ObjectTypes.FI
{
	#region TigerObject

    public partial class TigerObject : GlobalizedObject, IPCMObjectType_v2, DRAVEVIO.PCM.PCMInterfaces.Connectivity.MemoryHandling.IPCMCDSMemoryHandling, DRAVEVIO.PCM.PCMInterfaces.Connectivity.MemoryHandling.IPCMPaDSMemoryHandling, IPCMParameterDispatcherBrokerWithIedNso, DRAVEVIO.PCM.PCMInterfaces.Data.ParameterDataServer.IPCMParameterTypeDataBroker, IPCMParameterTypeDataInterfaceVersionBroker, IPCMSignalMonitoringDispatcherBroker, DRAVEVIO.PCM.PCMInterfaces.Tools.DRInterfaces.IPCMDRDispatcherBroker, DRAVEVIO.PCM.PCMConfigurationWizard.IPCMConfigurationWizardBroker, DRAVEVIO.PCM.ObjectTypes.IPCMParameterForCommunicationBroker, DRAVEVIO.PCM.ObjectTypes.IPCMLanguageMappingBroker, IPCMParameterDispatcherInterfaceVersionBroker, IPCMACTDispatcherBroker, DRAVEVIO.PCM.PCMInterfaces.Connectivity.CDS.IPCMCDSDispatcherBroker, DRAVEVIO.PCM.PCMInterfaces.Connectivity.CDS.IPCMCDSTypeDataBroker, DRAVEVIO.PCM.PCMInterfaces.Communication.IPCMCommunicationMode_v2, DRAVEVIO.PCM.Tools.LCT.ILCTDispatcherBroker, DRAVEVIO.PCM.PCMInterfaces.CMTInterfaces.ICMTBrokers, DRAVEVIO.PCM.PCMInterfaces.Connectivity.ISCLDispatcherBroker, DRAVEVIO.PCM.PCMInterfaces.Connectivity.ISCLTypeDataBroker, DRAVEVIO.PCM.PCMInterfaces.Tools.CRW.IPCMTransactionDispatcherBroker, DRAVEVIO.PCM.PCMInterfaces.Tools.IEDUM.IIEDUMDispatcherBroker, DRAVEVIO.PCM.PCMInterfaces.IPCMProjectHooks, DRAVEVIO.PCM.Tools.ICMInterfaces.ICMBroker, DRAVEVIO.PCM.PCMInterfaces.Tools.IPCMDocumentViewer, DRAVEVIO.PCM.ObjectTypes.IPCMGetLanguageMappedParameterDataBroker, DRAVEVIO.PCM.ObjectTypes.IPCMMenuForCommunicationBroker, DRAVEVIO.PCM.PCMInterfaces.Tools.SMTInterfaces.SMTCapability.IPCMSMTCapabilityBroker
    {
        // Explicit implementation, so it is reachable only through an IPCMPaDSMemoryHandling
        // reference.
        void DRAVEVIO.PCM.PCMInterfaces.Connectivity.MemoryHandling.IPCMPaDSMemoryHandling.ReleaseTypedataReferences(IPCMNavigatorStructureObject nso)
        {
            // nso can represent any substructur up the tree to an IED
	        // If nso represent a substructure, then the top IED nso has to be retrieved
	        // and if nso represents a case, the parent IED also has to be found
            IPCMNavigatorStructureObject iedNso = this.GetParentIEDNso(nso);
            // Nothing happens when the IED has no cached entry, so a repeated release has no
            // further effect.
            if (collectedParameters.ContainsKey(iedNso.GuidValue))
            {
                collectedParameters[iedNso.GuidValue].Clear();
                // dirty dictionary must be cleared here since
                // otherwise old values would still contain same names (key)
                collectedParameters.Remove(iedNso.GuidValue);
            }
        }

        // Treats ht_ad_type_data as a map from IED guid to use count. Example: from {A:1}, a call
        // for A finds one entry and rewrites it as {A:2}; a later call for B adds B:1, sees two
        // entries, picks the lowest count among keys other than B, which is A, unloads A's
        // documents and removes A, leaving {B:1}.
        private void HandleTypeDataDictionaryMemoryUsage(IPCMNavigatorStructureObject thisNso)
        {
            IPCMNavigatorStructureObject iedNso = this.GetParentIEDNso(thisNso);
            if (ht_ad_type_data.ContainsKey(iedNso.GuidValue) == false)
            {//Add the current IED Nso to dictionary
                ht_ad_type_data.Add(iedNso.GuidValue, 1);
            }
            IDictionaryEnumerator enumerator;
            // A count above one means some other IED is cached besides the current one, because
            // the current one was just added if absent.
            if (ht_ad_type_data.Count > 1)
            {
                //Finding the IED Nso which is oldest in the Dictionary (which is at leat priority)
                enumerator = ht_ad_type_data.GetEnumerator();
                String iedNSOwithLeastPriority = "";
                // -1 marks no candidate yet, so the first key other than the current IED is taken
                // and later keys replace it only with a strictly lower count; on ties the
                // earlier-enumerated key wins, and Hashtable enumeration order is not defined.
                int iLeastPriority = -1;
                while (enumerator.MoveNext())
                {
                    if ((int.Parse(enumerator.Value.ToString()) < iLeastPriority) || (iLeastPriority == -1))
                    {
                        // The current IED is never chosen for unloading, even when its count is
                        // the lowest.
                        if (enumerator.Key.ToString() != iedNso.GuidValue.ToString())
                        {
                            iLeastPriority = int.Parse(enumerator.Value.ToString());
                            iedNSOwithLeastPriority = enumerator.Key.ToString();
                        }
                    }
                }
                //Going to unload resources of one IED
                Guid prioGuidToUnloadObject = new Guid(iedNSOwithLeastPriority);
                IPCMNavigatorStructureObject iedNsoWithLeastPriority = iedNso.Kernel.Navigator.ActiveStructure.GetObject(prioGuidToUnloadObject);
                // If the guid is no longer in the active structure, nothing is unloaded and its
                // entry stays in the dictionary.
                if (iedNsoWithLeastPriority != null)
                {
                    this.Unload_ad_documents(iedNsoWithLeastPriority);
                    ht_ad_type_data.Remove(iedNsoWithLeastPriority.GuidValue);
                }
            }
            else
            {
                //Currently dictionary is having one IED NSO.Increment the priority of it
                enumerator = ht_ad_type_data.GetEnumerator();
                // The single entry here is the current IED, so this loop just reads its count.
                int iNSOpriority = 0;
                while (enumerator.MoveNext())
                {
                    if (enumerator.Key.ToString() == iedNso.GuidValue.ToString())
                    {
                        iNSOpriority = int.Parse(enumerator.Value.ToString());
                        break;
                    }
                }
                // Remove then Add replaces the count; Add alone would throw because the key
                // already exists.
                ht_ad_type_data.Remove(iedNso.GuidValue);
                ht_ad_type_data.Add(iedNso.GuidValue, (iNSOpriority + 1));
            }
        }

        // Resolves category keys for TigerObject's LocalizableCategoryAttribute from this
        // assembly's embedded Dyn_TigerObject resources.
        private static ResourceManager resourceManager = new ResourceManager("DRAVEVIO.PCM.ObjectTypes.FI.Tiger.Dyn_TigerObject", Assembly.GetExecutingAssembly());
        // Static and volatile, so one flag is shared by every TigerObject and each thread reads
        // the latest value written.
        private static volatile bool fetchingCaseParameters = false;
        // Static list shared by all TigerObject instances; List<T> does no locking of its own.
        private static List<string> l_SclDispTempFolders = new List<string>();

        [AttributeUsage(AttributeTargets.Property)]
        internal class LocalizableCategoryAttribute : CategoryAttribute
        {
            public LocalizableCategoryAttribute(string name)
                : base(name)
            {
            }

            /// <summary>
            /// CategoryAttribute calls this on the first read of Category; if the key is missing,
            /// GetString returns null and the attribute keeps the key itself as the category text.
            /// </summary>
            protected override string GetLocalizedString(string val)
            {
                return resourceManager.GetString(val);
            }
        }
        // Matches any parameterless method returning a DialogResult.
        public delegate DialogResult InvokeDelegate();
    }
    #endregion

   
    #region PropertyHandler
    /// <summary>
    /// Value holder for an IED's hardware identity shown in a property grid; most values change
    /// only through their setters, while the connectivity package fields have none.
    /// </summary>
    public class PropertyHandler
    {
        IPCMKernel kernel = null;
        /// <summary>
        /// Defaults that hold until a caller sets IEDType and RevisionTiger.
        /// </summary>
        private DRAVEVIO.PCM.ObjectTypes.FI.Tiger.PropertyDescriptorsTiger.TigerType tigType = DRAVEVIO.PCM.ObjectTypes.FI.Tiger.PropertyDescriptorsTiger.TigerType.TEF;
        private DRAVEVIO.PCM.ObjectTypes.FI.Tiger.PropertyDescriptorsTiger.TigerRevision revisionTig = DRAVEVIO.PCM.ObjectTypes.FI.Tiger.PropertyDescriptorsTiger.TigerRevision.None;
        private string orderCodeTiger = "";
        private string productTypeCodeTiger = "";
        /// <summary>
        /// Fixed in this class; ConPackRevision and ConPackBuild expose them read-only and no
        /// member here changes them.
        /// </summary>
        private string connpackVersion = "3.0";
        private String connpackBuild = "";

        public PropertyHandler(IPCMKernel _kernel)
        {
            kernel = _kernel;
        }

        /// <summary>
        /// Browsable(false) hides this from the property grid, so it is read and set only from
        /// code.
        /// </summary>
        [LocalizableCategory("CaLbl_Hardware")]
        [GlobalizedProperty("PrLbl_IEDType", Table = "Dyn_TigerObject.resx")]
        [Browsable(false)]
        public DRAVEVIO.PCM.ObjectTypes.FI.Tiger.PropertyDescriptorsTiger.TigerType IEDType
        {
            get
            {
                return this.tigType;
            }
            set
            {
                tigType = value;
            }
        }


        [GlobalizedProperty("PrLbl_Revision", Table = "Dyn_TigerObject.resx")]
        [LocalizableCategory("CaLbl_Hardware")]
        [Browsable(false)]
        public DRAVEVIO.PCM.ObjectTypes.FI.Tiger.PropertyDescriptorsTiger.TigerRevision RevisionTiger
        {
            get
            {
                return this.revisionTig;
            }
            set
            {
                this.revisionTig = value;
            }

        }

        [GlobalizedProperty("PrLbl_OrderCode", Table = "Dyn_TigerObject.resx")]
        [LocalizableCategory("CaLbl_OrderCode")]
        [ReadOnly(true)]
        public string OrderCode
        {
            get
            {
                return this.orderCodeTiger;
            }
            set
            {
                this.orderCodeTiger = value;
            }
        }

        /// <summary>
        /// Both hidden and read-only in the grid, so the value comes only from code.
        /// </summary>
        [LocalizableCategory("CaLbl_OrderCode")]
        [Browsable(false)]
        [ReadOnly(true)]
        [GlobalizedProperty("PrLbl_ProductTypeCode", Table = "Dyn_TigerObject.resx")]
        public string ProductTypeCode
        {
            get
            {
                return this.productTypeCodeTiger;
            }
            set
            {
                this.productTypeCodeTiger = value;
            }
        }

        [Browsable(false)]
        public string ConPackRevision
        {
            get
            {
                return this.connpackVersion;
            }
        }

        [Browsable(false)]
        public String ConPackBuild
        {
            get
            {
                return this.connpackBuild;
            }
        }


        #region LocCatDyn

        /// <summary>
        /// Separate from TigerObject's manager but over the same resource base name, so both
        /// attribute classes resolve the same keys the same way.
        /// </summary>
        private static ResourceManager resourceManager = new ResourceManager("DRAVEVIO.PCM.ObjectTypes.FI.Tiger.Dyn_TigerObject", Assembly.GetExecutingAssembly());

        [AttributeUsage(AttributeTargets.Property)]
        internal class LocalizableCategoryAttribute : CategoryAttribute
        {
            public LocalizableCategoryAttribute(string name)
                : base(name)
            {
            }

            /// <summary>
            /// Serves the category attributes on this class's properties, with the same null
            /// fallback to the key as TigerObject's version.
            /// </summary>
            protected override string GetLocalizedString(string val)
            {
                return resourceManager.GetString(val);
            }
        }
        #endregion

    }
    #endregion
}
