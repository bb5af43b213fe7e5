/*
 * Menu-verb and event handlers for the Tiger object type, most of which take the navigator
 * structure object (Nso) from the verb arguments and act on it through dialogs, file copies or
 * ConPackUtilities calls. The configuration wizard path shares state through the configWizard and
 * activeWizNso fields and the _isFinishClick flag: wizard_Click fills them, and the finish and
 * form-closed handlers clear them through DisposeConfigWizardObject. The project open and close
 * handlers add and remove resync subscriptions on the configuration data server. Those resync
 * events either synchronize the functions of a matching IED or drop a cached property. The
 * remaining handlers import type data, create hardware modules, and read or write display and ACT
 * layout files.
 */
using System;
using System.IO;
using System.Text;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Resources;
using System.Diagnostics;
using System.ComponentModel;

using PCM = DRAVEVIO.PCM;
using PCMI = DRAVEVIO.PCM.PCMInterfaces;
using PCMC = DRAVEVIO.PCM.PCMConfigurationWizard;
using ACTI = DRAVEVIO.PCM.Tools.ACTInterfaces;
using LCTI = DRAVEVIO.PCM.Tools.LCT;
using ICMI = DRAVEVIO.PCM.Tools.ICMInterfaces;
using CDS = DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.InstanceData;
using PQ = DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities;
using ConPackUtilities = DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities;

using DRAVEVIO.PCM.PCMInterfaces.Tools.CRW;
namespace DRAVEVIO.PCM.ObjectTypes.FI
{
	/// <summary>
	/// Tiger logical node class
	/// </summary>
	public partial class TigerObject : GlobalizedObject, 
													 PCMI.IPCMObjectType_v2,
													 PCMI.IPCMObjectType,
													 PCMI.IPCMStructureHooks,
													 IDisposable,
													 PCMI.Connectivity.MemoryHandling.IPCMCDSMemoryHandling,
													 PCMI.Connectivity.MemoryHandling.IPCMPaDSMemoryHandling,
													 PCMI.Tools.PST.IPCMParameterDispatcherBrokerWithIedNso,
													 PCMI.Data.ParameterDataServer.IPCMParameterTypeDataBroker,
													 PCMI.Data.ParameterDataServer.IPCMParameterTypeDataInterfaceVersionBroker,
													 PCMI.Tools.MonitoringInterfaces.IPCMSignalMonitoringDispatcherBroker,
													 PCMI.Tools.DRInterfaces.IPCMDRDispatcherBroker,
													 PCMC.IPCMConfigurationWizardBroker,
													 IPCMParameterForCommunicationBroker,
													 IPCMLanguageMappingBroker,
													 PCMI.Tools.PST.IPCMParameterDispatcherInterfaceVersionBroker,
													 ACTI.IPCMACTDispatcherBroker,
													 PCMI.Connectivity.CDS.IPCMCDSDispatcherBroker,
                                                     PCMI.Connectivity.CDS.IPCMCDSTypeDataBroker,
													 PCMI.Communication.IPCMCommunicationMode_v2,
													 LCTI.ILCTDispatcherBroker,
PCMI.CMTInterfaces.ICMTBrokers,
PCMI.Connectivity.ISCLDispatcherBroker,
PCMI.Connectivity.ISCLTypeDataBroker,
PCMI.Tools.CRW.IPCMTransactionDispatcherBroker,
PCMI.Tools.IEDUM.IIEDUMDispatcherBroker,
PCMI.IPCMProjectHooks,
ICMI.ICMBroker,
PCMI.Tools.IPCMDocumentViewer,

IPCMGetLanguageMappedParameterDataBroker,
IPCMMenuForCommunicationBroker,
PCMI.IPCMLocalization_v3,
PCMI.IPCMLocalization_v2,
PCMI.IPCMLocalization,
PCMI.Tools.SMTInterfaces.SMTCapability.IPCMSMTCapabilityBroker
	{
		// Shows the technical-key dialog for the selected object. The loop reopens the dialog each
		// time it returns Retry, reports Abort as failure and OK as success, and ends silently on
		// any other result.
		private void setSCLTechnicalKey_Click(object sender, PCMI.PCMVerbEventArgs e)
		{
			bool result = false;
			PQ.IEDNameSetter ns = new DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities.IEDNameSetter();

			// Initialize is called with false as its second argument. When it returns false no
			// dialog is shown, but the setter is still disposed below.
			result = ns.Initialize(e.Nso, false);

			if (result)
			{
				ns.StartPosition = FormStartPosition.CenterParent;
				DialogResult dialogResult = DialogResult.OK;
				do 
				{
					dialogResult = ns.ShowDialog();
					if (dialogResult == DialogResult.Abort)
						MessageBox.Show(resourceManager.GetString("setTechnicalKeyFailed"));
					if (dialogResult == DialogResult.OK)
						MessageBox.Show(resourceManager.GetString("setTechnicalKeySucceeded"));
				} while(dialogResult == DialogResult.Retry);
			}
			ns.Dispose();
		}

		// Resync handler for plant-structure objects of this object type. It removes the
		// UsedLogicalSignals property from the SCLTypeDataTable table. The root id is expected to
		// resolve to an object in the plant structure, because its type Name is read directly.
		private void cds_CDSResyncControlsEvent(PCMI.IPCMTool originatorTool, Guid rootObjectId)
		{
			PCMI.IPCMNavigatorStructureObject structObj = null;
			List<PCMI.IPCMNavigatorStructureObject> nsoList = new List<PCMI.IPCMNavigatorStructureObject>();

			string tableName = "SCLTypeDataTable";
			string propName = "UsedLogicalSignals";

			structObj = kernel.Navigator.GetStructure(PCM.Data.EnumTypes.DataStructureType.PlantStructure).GetObject(rootObjectId);

			// Objects of other types are left untouched. For this type, the table and the property
			// are both checked first, so DeletePropertySpec runs only when both exist.
			if (structObj.PCMObjectType.Name == this.Name)
			{
				// Delete the "UsedLogicalSignals" property so that it will be populated only when needed.
				if (structObj.Dso.HasPropertyTable(tableName) && structObj.Dso.HasProperty(propName, tableName))
					structObj.Dso.DeletePropertySpec(propName, tableName);
			}
		}

		// Builds a fixed list of eighteen logical node names, six prefixed with LD0. and twelve
		// without. After the user confirms, it asks ConPackUtilities to populate the configuration
		// data server for the selected object with them.
		private void addHWModules_Click(object sender, PCMI.PCMVerbEventArgs e)
		{
			PQ.ConPackUtilities ip = new PQ.ConPackUtilities();
			List<string> ldList = new List<string>();
			ldList.Add("LD0.XGGIO120");
			ldList.Add("LD0.LEDGGIO1");
			ldList.Add("LD0.XGGIO100");
			ldList.Add("LD0.XGGIO110");
			ldList.Add("LD0.XGGIO130");
			ldList.Add("LD0.LLN0");
			ldList.Add("CSWI1");
			ldList.Add("XCBR1");
			ldList.Add("LPHD1");
			ldList.Add("IHMI1");
			ldList.Add("GSAL1");
			ldList.Add("RMSTA1");
			ldList.Add("RMSTA2");
			ldList.Add("RMSTA3");
			ldList.Add("RMSTA4");
			ldList.Add("ILTCTR1");
			ldList.Add("RESTCTR1");
			ldList.Add("RESTVTR1");
			// The box offers a single OK button, and population runs only when the dialog result
			// is OK.
			if (MessageBox.Show("Clicking OK will create HW modules to CDS.\nOnly for development purposes.", 
				"Create HW modules", 
				MessageBoxButtons.OK) == DialogResult.OK)
			{
				// Passes the fixed product type string, a null string, a null application and two
				// true flags. The boolean result selects the success or failure message.
				if (ip.PopulateCDSWithPreConfiguration(e.Nso, ldList, "REF615", (string)null, (CDS.IApplication)null, true, true))
					MessageBox.Show("Success :)");
				else
					MessageBox.Show("Failure :(");
			}
		}

		/// <summary>
		/// Launch the ControlBay Configuration Wizard
		/// </summary>
		/// <param name="sender">event sender</param>
		/// <param name="e">event argument</param>
		public void wizard_Click(object sender, PCMI.PCMVerbEventArgs e)
		{
			// A new wizard is created on each invocation and kept in the configWizard field. The
			// finish and close handlers later dispose it and clear the field through
			// DisposeConfigWizardObject.
			configWizard = new PCMC.PCMConfigurationWizard(e.Nso);
			configWizard.EnableNextButton = Crownwood.DotNetMagic.Controls.Status.Default;
			configWizard.MinimizeBox = false;
			configWizard.MaximizeBox = false;
			this.configWizard.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.configWizard.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
			
			// Reading Handle forces creation of the window handle, which the BeginInvoke call at
			// the end of this method requires. The handle value is also logged at Debug level.
			IntPtr intPtr = this.configWizard.Handle;
			bool WSVisualStyles = false;
			new DRAVEVIO.PCM.Utility.Exceptions.PCMToolMessage("Got wizard window handle: " + this.configWizard.Handle.ToString(),
				DRAVEVIO.PCM.Utility.Logging.Category.Debug);
			// activeWizNso remembers the object being configured. configWizard_FormClosed deletes
			// that object only while this field is still set.
			this.activeWizNso = e.Nso;
			this.configWizard.FinishClick += new System.EventHandler(this.configWizard_FinishClick);
			this.configWizard.FormClosed +=new FormClosedEventHandler(configWizard_FormClosed);
			
			// Writes IEDType back with its own current value, so the stored value is unchanged.
			// The step is skipped when the property is absent.
			if (activeWizNso.Dso.HasProperty("IEDType"))
				activeWizNso.Dso.SetPropertyValue("IEDType", activeWizNso.Dso.GetPropertyValue("IEDType"));

			// ShowDialog is queued through BeginInvoke, so it runs later on the wizard's UI thread
			// and wizard_Click returns at once instead of blocking in the modal loop.
			this.configWizard.BeginInvoke(new InvokeDelegate(this.configWizard.ShowDialog));
		}

		/// <summary>
		/// Common handler function for wizard finish click
		/// </summary>
		/// <param name="sender">wizard sender</param>
		/// <param name="e">event arguments</param>
		private void configWizard_FinishClick(object sender, System.EventArgs e)
		{
			// Disposal runs first and also unsubscribes FormClosed, so the form-closed handler is
			// not invoked for this wizard and the configured object is kept. activeWizNso is then
			// cleared.
			DisposeConfigWizardObject();

			this._isFinishClick = true;
			this.activeWizNso = null;
		}
		/// <summary>
		/// Disposes the configuration wizard object and sets it to a null reference.
		/// It also removes the event handlers attached to the object.
		/// </summary>
		private void DisposeConfigWizardObject() {
			// Does nothing when configWizard is already null, so the finish, close and cancel
			// paths can each call it in any order.
			if (this.configWizard != null) {
				// The new delegates compare equal to the ones added in wizard_Click because they
				// wrap the same target and method, so these lines remove the earlier
				// subscriptions.
				this.configWizard.FinishClick -= new System.EventHandler(this.configWizard_FinishClick);
				this.configWizard.FormClosed -= new FormClosedEventHandler(this.configWizard_FormClosed);
				// Only the inner wizard control is disposed here. Clearing the field afterwards
				// makes later calls skip this block.
				if (this.configWizard.GetWizardControl() != null) {
					this.configWizard.GetWizardControl().Dispose();
				}
				this.configWizard = null;
			}
		}
		/// <summary>
		/// Common handler function also for cancel click
		/// </summary>
		/// <param name="sender">sender object</param>
		/// <param name="e">event argument</param>
		private void configWizard_FormClosed(object sender, FormClosedEventArgs e)
		{
			// Deletes the unfinished object only when activeWizNso is still set, the kernel's
			// product ID equals the fixed ID ignoring case, and debug mode is off.
			PCMI.IPCMNavigatorStructure structure = null;
			try 
			{
				if (this.activeWizNso != null && 
					String.Compare(kernel.ProductID, "PCM600", StringComparison.InvariantCultureIgnoreCase) == 0) 
				{
					
					if (!activeWizNso.Kernel.DebugModeEnabled)
					{
						// The object is removed from the P7n structure first, if it is present
						// there, and then from the active navigator structure.
						structure = kernel.Navigator.GetStructure(PCM.Data.EnumTypes.DataStructureType.P7nStructure);
						if (structure.GetObject(this.activeWizNso.Dso) != null) 
						{
							structure.DeleteObject(structure.GetObject(this.activeWizNso.Dso));
						}
						
						activeWizNso.Kernel.Navigator.ActiveStructure.DeleteObject(this.activeWizNso);
					}
				}
			}
			catch
			{
				// Any failure during deletion is logged as an error using the resource string and
				// does not propagate to the form.
				new PCM.Utility.Exceptions.PCMToolMessage(resourceManager.GetString("canNotDeleteObject"), 
					PCM.Utility.Logging.Category.Error);				
			}
			finally 
			{
				// This has to done so that Configwizard GUI is disposed properly
				DisposeConfigWizardObject();
				// The finally block runs on every path. The wizard is disposed and both fields are
				// reset even when no deletion was attempted.
				this.activeWizNso = null;
				this._isFinishClick = true;
			}
		}

		/// <summary>
		/// The cancel click handler function
		/// </summary>
		/// <param name="sender">The wizard that we are talking about</param>
		/// <param name="e">event argument</param>
		private void configWizard_CancelClick(object sender, System.EventArgs e)
		{
			// Unlike FormClosed, this path deletes activeWizNso without the product check. It
			// clears the field only when debug mode is off, and it dereferences activeWizNso
			// directly, so the field must be set when this handler runs.
			DisposeConfigWizardObject();

			if (!activeWizNso.Kernel.DebugModeEnabled)
			{
				activeWizNso.Kernel.Navigator.ActiveStructure.DeleteObject(activeWizNso);
				this.activeWizNso = null;
			}			
		}


		/// <summary>
		/// Update verb for PCM600
		/// </summary>
		/// <param name="sender">Sender</param>
		/// <param name="e">Args</param>
		private void updateVerb_Click(object sender, PCMI.PCMVerbEventArgs e)
		{
			// Only the constructor is invoked with the selected object; the instance is not stored
			// or used afterwards.
			DRAVEVIO.FI.Tiger.UpdateTool.UpdateTool bu = new DRAVEVIO.FI.Tiger.UpdateTool.UpdateTool(e.Nso);
		}

		// On project close, removes both resync handlers from the configuration data server when
		// the service is found.
		private void pds_CloseProjectPostEvent(object sender, PCM.Data.Events.ProjectClosedPostEventArgs e)
		{
			//resync 
			PCMI.CDSInterfaces.IPCMConfigurationDataServer cds =
					kernel.GetServiceTool("ConfigurationDataServer") as PCMI.CDSInterfaces.IPCMConfigurationDataServer;
			if (cds != null)
			{
				// For a standard event, removing a delegate that is not in the invocation list
				// leaves the event unchanged. Both lines can therefore run whichever handlers were
				// attached.
				cds.CDSResyncControlsEvent -= new PCMI.CDSInterfaces.CDSResyncControlsEventHandler(Tiger_CDSResyncControlsEvent);
				cds.CDSResyncControlsEvent -= new PCMI.CDSInterfaces.CDSResyncControlsEventHandler(cds_CDSResyncControlsEvent);
			}
		}

		// On project open, subscribes Tiger_CDSResyncControlsEvent. The `as` cast yields null when
		// the service is missing or has another type, and the subscription is then skipped.
		private void pds_OpenProjectPostEvent(DRAVEVIO.PCM.Data.Events.ProjectOpenedPostEventArgs e)
		{
			//resync 
			PCMI.CDSInterfaces.IPCMConfigurationDataServer cds =
					kernel.GetServiceTool("ConfigurationDataServer") as PCMI.CDSInterfaces.IPCMConfigurationDataServer;
			if (cds != null)
			{
				cds.CDSResyncControlsEvent += new PCMI.CDSInterfaces.CDSResyncControlsEventHandler(Tiger_CDSResyncControlsEvent);
			}
		}

		// Acts only when the originating tool's name contains "ACT". It looks up the root object
		// in the plant structure and, when its IEDType matches a TigerType enum name ignoring
		// case, runs SynchronizeFunctions on it.
		private void Tiger_CDSResyncControlsEvent(PCMI.IPCMTool originatorTool, Guid rootObjectId)
		{
			bool result = false;
			PCMI.IPCMNavigatorStructureObject structObj = null;
			bool isTigerType = false;

			try
			{
				if ((originatorTool != null) && (originatorTool.Name.Contains("ACT")))
				{
					/* find device NSO */
					PCMI.IPCMNavigatorStructure DrawingStructure = kernel.Navigator.GetStructure(PCM.Data.EnumTypes.DataStructureType.PlantStructure);
					if (DrawingStructure != null)
					{
						structObj = DrawingStructure.GetObject(rootObjectId);
					}

					/* check if this is a FI type */
					if (structObj != null)
					{
                        if ((structObj.Dso != null) && (structObj.Dso.HasProperty("IEDType")))
						{
							object value = structObj.Dso.GetPropertyValue("IEDType");
							// Both sides are upper-cased with the invariant culture, so "abc"
							// matches an enum name "ABC". The first match stops the scan.
							foreach(string t in Enum.GetNames(typeof(ObjectTypes.FI.Tiger.PropertyDescriptorsTiger.TigerType)))
							{
								if(t.ToUpperInvariant().Equals(value.ToString().ToUpperInvariant()))
								{
									isTigerType = true;
									break;
								}
							}

							if (isTigerType)
							{
								/* start updating structure object */
								ConPackUtilities.ConPackUtilities cpu = new ConPackUtilities.ConPackUtilities();
								result = cpu.SynchronizeFunctions(structObj);
							}
						}
					}
				}
			}
			catch (Exception ex)
			{
				// Any exception is reported as a general error, with its message logged at Debug
				// level. It is not rethrown, so the raising server continues.
				new PCM.Utility.Exceptions.PCMToolMessage("Error occured while updating plant structure", DRAVEVIO.PCM.Utility.Logging.Category.Error);
				new PCM.Utility.Exceptions.PCMToolMessage(ex.Message, DRAVEVIO.PCM.Utility.Logging.Category.Debug);
			}
		}

		/// <summary>
		/// Handle typedataimport for testing purposes
		/// click to import new typedata xml file
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void typeDataImporter_Click(object sender, PCMI.PCMVerbEventArgs e)
		{
			// Copies a chosen XML file into the object's description directory as both the AD file
			// and the device file, in the version subfolder and in the base folder. It then
			// registers the paths, places the object under a subnetwork in the P7n structure,
			// writes fixed order data and can create hardware modules.
			DialogResult dr = DialogResult.Cancel;
			string typeDataFile = "";
			ConPackUtilities.ConPackUtilities cpu = new ConPackUtilities.ConPackUtilities();

			dr = MessageBox.Show("Please give the new type data xml file.",
					"Insert new type data", MessageBoxButtons.OKCancel, MessageBoxIcon.Asterisk);
			// Cancel returns immediately. If the file dialog itself is cancelled, typeDataFile
			// stays empty, File.Exists returns false for it and the invalid-file message is shown.
			if (dr == DialogResult.OK)
			{
				OpenFileDialog openFile = new OpenFileDialog();
				openFile.CheckFileExists = true;
				openFile.CheckPathExists = true;
				openFile.Title = "New Type Data";
				openFile.Filter = "Tiger type data files (*.xml)|*.xml";

				if (openFile.ShowDialog() == DialogResult.OK)
				{
					typeDataFile = openFile.FileName;
				}
			}
			else return;

			if (!File.Exists(typeDataFile))
			{
				MessageBox.Show("Invalid file :(");
			}
			else
			{
				string s;
				// The version folder is chosen in steps: ConPackRevision replaces the initial
				// value, "1.3" maps to "1.2", "2.1" and "2.5" map to "2.0", and a successful
				// order-code lookup finally overrides all of these.
				string cpVer = "3.0";
				cpVer = this.propertyHandler.ConPackRevision;
				if (string.Compare(cpVer, "1.3", StringComparison.InvariantCultureIgnoreCase) == 0)
					cpVer = "1.2"; // new type data is in rev1.2 folder
				ConPackUtilities.OrderCodeVersionInfo ocv;
				// If GetOrderCodeVersionInfo throws, the empty catch keeps the mapped value. For
				// example, revision "2.5" with a failing lookup yields the folder "2.0".
				try 
				{ 
					if (string.Compare(cpVer, "2.1", StringComparison.InvariantCultureIgnoreCase) == 0)
						cpVer = "2.0";
					if (string.Compare(cpVer, "2.5", StringComparison.InvariantCultureIgnoreCase) == 0)
						cpVer = "2.0";
					ocv = ConPackUtilities.ConPackUtilities.GetOrderCodeVersionInfo(e.Nso);
                    cpVer = ocv.ConPack_Version;
				}
				catch { }

				// Names follow <object GUID>_<caption of the parent Device object>_newAD.xml. The
				// copy inside the version subfolder is the one registered through SetADFilePath.
				s = Path.Combine(Path.Combine(GetDescriptionFileDirectory(e.Nso), cpVer), 
						e.Nso.GuidValue.ToString() + "_" + ConPackUtilities.ConPackUtilities.GetParentNso(e.Nso, PCM.Data.EnumTypes.DataStructureObjectType.Device).Caption + "_newAD.xml"
					);
				File.Copy(typeDataFile, s, true);
				ConPackUtilities.ConPackUtilities.SetADFilePath(e.Nso, s);

				// A second copy with the same name goes into the base description directory.
				// Passing true to File.Copy overwrites any existing file at either target.
				s = Path.Combine(GetDescriptionFileDirectory(e.Nso), 
						e.Nso.GuidValue.ToString() + "_" + ConPackUtilities.ConPackUtilities.GetParentNso(e.Nso, PCM.Data.EnumTypes.DataStructureObjectType.Device).Caption + "_newAD.xml"
					);
				File.Copy(typeDataFile, s, true);

				s = typeDataFile;
				s = Path.Combine(Path.Combine(GetDescriptionFileDirectory(e.Nso), cpVer),
						e.Nso.GuidValue.ToString() + "_" + ConPackUtilities.ConPackUtilities.GetParentNso(e.Nso, PCM.Data.EnumTypes.DataStructureObjectType.Device).Caption + "_newDevice.xml"
					);
				// The same source file also becomes the device description with the _newDevice.xml
				// suffix, again in both folders. The subfolder path is the one registered through
				// SetDeviceFilePath.
				File.Copy(typeDataFile, s, true);
				ConPackUtilities.ConPackUtilities.SetDeviceFilePath(e.Nso, s);

				s = Path.Combine(GetDescriptionFileDirectory(e.Nso), 
						e.Nso.GuidValue.ToString() + "_" + ConPackUtilities.ConPackUtilities.GetParentNso(e.Nso, PCM.Data.EnumTypes.DataStructureObjectType.Device).Caption + "_newDevice.xml"
					);
				File.Copy(typeDataFile, s, true);

				PCMI.IPCMNavigatorStructure p71strct = e.Nso.Kernel.Navigator.GetStructure(PCM.Data.EnumTypes.DataStructureType.P7nStructure);
                PCMI.IPCMNavigatorStructure cdsstct = e.Nso.Kernel.Navigator.GetStructure(PCM.Data.EnumTypes.DataStructureType.PlantStructure);

				// The P7n structure is walked from its root. The first child becomes the computer
				// node and its first child the OPC server node, and each level is created when it
				// has no children.
				PCMI.IPCMNavigatorStructureObject pcmnod = p71strct.GetRoot();
				PCMI.IPCMNavigatorStructureObject computerNode = null;
				PCMI.IPCMNavigatorStructureObject opcServerNode = null;
				PCMI.IPCMNavigatorStructureObject subnetworkNode = null;

                if (pcmnod.GetAllNodesOnObject() != null && pcmnod.GetAllNodesOnObject().Length > 0)
				{
					computerNode = pcmnod.GetAllNodesOnObject()[0];
				}
				else
				{
					computerNode = p71strct.CreateObject(pcmnod, "PCM Computer Node");
				}

				if (computerNode.GetAllNodesOnObject() != null && computerNode.GetAllNodesOnObject().Length > 0)
				{
                    opcServerNode = computerNode.GetAllNodesOnObject()[0];
				}
				else
				{
					opcServerNode = p71strct.CreateObject(computerNode, "IEC61850 OPC Server");
				}

				// Among the OPC server's children, the first object of type IEC61850Subnetwork is
				// used, and one is created when none exists.
				if (opcServerNode.GetAllNodesOnObject() != null && opcServerNode.GetAllNodesOnObject().Length > 0)
				{
					foreach (PCMI.IPCMNavigatorStructureObject t in opcServerNode.GetAllNodesOnObject())
					{
						if (t.Dso.DataStructureObjectType == PCM.Data.EnumTypes.DataStructureObjectType.IEC61850Subnetwork)
						{
							subnetworkNode = t;
							break;
						}
					}
				}

                if (subnetworkNode == null)
                {
                    subnetworkNode = p71strct.CreateObject(opcServerNode, "IEC61850 Subnetwork");
                }

				// The selected object is inserted under the subnetwork found or created above.
				p71strct.InsertObject(e.Nso, subnetworkNode);

				// Fixed product type and order code values are written. The version lookup called
				// with "B" supplies IEDVersion, creating the property spec first if it is missing;
				// a null result leaves IEDVersion unchanged.
				e.Nso.Dso.SetPropertyValue("ProductTypeCode", "XXX");
				e.Nso.Dso.SetPropertyValue("OrderCode", "XXXXXXXXXXXXXXXXXB");
				ConPackUtilities.OrderCodeVersionInfo newVersionInfo = ConPackUtilities.ConPackUtilities.GetOrderCodeVersionInfo(e.Nso, "B");
				if (newVersionInfo != null)
				{
					if (!e.Nso.Dso.HasProperty("IEDVersion"))
						e.Nso.Dso.CreatePropertySpec(new PCM.Data.PropertySpec("IEDVersion", typeof(string)));
					e.Nso.Dso.SetPropertyValue("IEDVersion", newVersionInfo.IED_Version);
				}

				dr = MessageBox.Show("New typedata is set.\nWant to create some instances of IO?",
						"Create HW Modules", MessageBoxButtons.YesNo, MessageBoxIcon.Asterisk);
				// Creates only the first four entries of the list used by addHWModules_Click, then
				// stores the configuration data before reporting success. Any exception is shown
				// together with its message.
				if (dr == DialogResult.Yes)
				{
					List<string> ldList = new List<string>();
					ldList.Add("LD0.XGGIO120");
					ldList.Add("LD0.LEDGGIO1");
					ldList.Add("LD0.XGGIO100");
					ldList.Add("LD0.XGGIO110");
					try
					{
                        cpu.CreateHWModules(e.Nso, ldList, "REF615");
						cpu.StoreCDS(e.Nso);
						MessageBox.Show("Success :)");
					}
					catch (Exception ex)
					{
						MessageBox.Show("Failure :(\n" + ex.Message);
					}
				}
			}
		}

		/// <summary>
		/// For test purpose: write SLD display to file.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void gde_debugger_Click(object sender, PCMI.PCMVerbEventArgs e)
		{
			try
			{
                // Reads a display configuration into the root IED's LHMIDisplay. fl starts as the
                // registered AD file path. Choosing a .gz file replaces it with the decompressed
                // file's path, and when decompression fails the warning is shown and the chosen
                // .gz path itself is used.
                ConPackUtilities.ConPackUtilities cpu = new DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities.ConPackUtilities();
                PCMI.CDSInterfaces.IPCMConfigurationDataServer cds =
                            (PCMI.CDSInterfaces.IPCMConfigurationDataServer)e.Nso.Kernel.GetServiceTool("ConfigurationDataServer");
                CDS.IIED iedObj = cds.GetRootIEDObject(e.Nso);
                string fl = ConPackUtilities.ConPackUtilities.GetADFilePath(e.Nso);	// was set in setadfilepath
                OpenFileDialog FileDialogReadLogic2File = new OpenFileDialog();
                // The dialog opens in a fixed folder with the gz filter preselected, since
                // FilterIndex is 1-based.
                FileDialogReadLogic2File.InitialDirectory = @"C:\PCMDataBases\FIConPackImportedCID";
                FileDialogReadLogic2File.Title = "Open REF615 relay file to write SLD to";
                FileDialogReadLogic2File.Filter = "gz files (*.gz)|*.gz|All files (*.*)|*.*";
                FileDialogReadLogic2File.FilterIndex = 1;
                FileDialogReadLogic2File.RestoreDirectory = true;
                if (FileDialogReadLogic2File.ShowDialog() == DialogResult.OK)
                {
                    fl = FileDialogReadLogic2File.FileName;
                    string unzippedFile;
                    bool b = ConPackUtilities.ConPackUtilities.GZipDecompress(fl, out unzippedFile);
                    if (b)
                    {
                        fl = unzippedFile;
                    }
                    else
                    {
                        MessageBox.Show("Can't unzip file: " + FileDialogReadLogic2File.FileName + ".",
                            "Invalid .gz file", MessageBoxButtons.OK,
                            MessageBoxIcon.Warning);
                    }

                }
				// Reads the display from fl, which is still the AD path if the dialog was
				// cancelled. Exceptions from any step, including the direct service cast, are
				// shown in a message box.
				bool res = cpu.ReadDisplayConfigurationFromFile(e.Nso, iedObj.LHMIDisplay, iedObj, fl);
				cpu = null;
			}
			catch (Exception ex) 
			{
				MessageBox.Show(ex.Message);
			}
		}

		/// <summary>
		/// For test purpose: write SLD display to IED file.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void gde_debugger2_Click(object sender, PCMI.PCMVerbEventArgs e)
		{
			try
			{
				// Writes the root IED's LHMIDisplay configuration to the IED through
				// ConPackUtilities, passing true as the final flag. Errors are shown in a message
				// box.
				ConPackUtilities.ConPackUtilities cpu = new DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities.ConPackUtilities();
				PCMI.CDSInterfaces.IPCMConfigurationDataServer cds =
							(PCMI.CDSInterfaces.IPCMConfigurationDataServer)e.Nso.Kernel.GetServiceTool("ConfigurationDataServer");
				CDS.IIED iedObj = cds.GetRootIEDObject(e.Nso);
				bool res = cpu.DoWriteDisplayConfigurationToIED(e.Nso, iedObj.LHMIDisplay, iedObj, true);
				cpu = null;
			}
			catch (Exception ex) 
			{
				MessageBox.Show(ex.Message);
			}
		}
		/// <summary>
		/// For test purpose: Load ACT layout from ACT project file.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void act_layout_load_Click(object sender, PCMI.PCMVerbEventArgs e)
		{
			try
			{
				// Resolves the layout file for the object's order code, then loads a user-chosen
				// ACT layout file through ACTLayoutReader.
				PCMI.CDSInterfaces.IPCMConfigurationDataServer cds =
							(PCMI.CDSInterfaces.IPCMConfigurationDataServer)e.Nso.Kernel.GetServiceTool("ConfigurationDataServer");
				ConPackUtilities.OptionSetConfiguration option_set = null;
				// OrderNumber is a static member of ConPackUtilities shared by both layout verbs.
				// It is built and initialized once, in this fixed sequence, from the OrderCode of
				// whichever object first needs it. Later calls reuse it unchanged.
				if (ConPackUtilities.ConPackUtilities.OrderNumber == null)
				{
					ConPackUtilities.ConPackUtilities.OrderNumber = new DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities.OrderNumber();
					ConPackUtilities.ConPackUtilities.OrderNumber.Init_ProductTypes(e.Nso);
					ConPackUtilities.ConPackUtilities.OrderNumber.Xml_LoadProductTypeCodesDoc(e.Nso);
					ConPackUtilities.ConPackUtilities.OrderNumber.Xml_ReadOrderCode_Versions();
					ConPackUtilities.ConPackUtilities.OrderNumber.InitOptions(e.Nso);
					ConPackUtilities.ConPackUtilities.OrderNumber.Set(e.Nso.Dso.GetPropertyValue("OrderCode").ToString());
				}
				option_set = ConPackUtilities.ConPackUtilities.OrderNumber.GetConfiguration_of_OrderCode(e.Nso, ConPackUtilities.ConPackUtilities.OrderNumber.Get());
				// The default path is <description directory>/<ConPack version>/<layout file of
				// the option set>. When that file exists it is preselected; otherwise the dialog
				// only opens in its directory.
				string f = Path.Combine(Path.Combine(ConPackUtilities.ConPackUtilities.GetDescriptionFileDirectory(e.Nso), 
					ConPackUtilities.ConPackUtilities.GetOrderCodeVersionInfo(e.Nso).ConPack_Version), option_set.LayoutFile);
				OpenFileDialog openFileDialog = new OpenFileDialog();
				openFileDialog.Title = "Load ACT layout file";
				openFileDialog.InitialDirectory = Path.GetDirectoryName(f);
				if (File.Exists(f)) openFileDialog.FileName = f; else openFileDialog.FilterIndex = 0;
				if (openFileDialog.ShowDialog() == DialogResult.OK)
				{
                    // The reader is bound to the selected object and reads the file chosen in the
                    // dialog.
                    DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities.ACTLayoutReader layoutReader = new DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities.ACTLayoutReader(e.Nso);
					layoutReader.ReadACTLayout(openFileDialog.FileName);
					layoutReader = null;
				}
			}
			catch (Exception ex) 
			{
				MessageBox.Show(ex.Message);
			}
		}

		/// <summary>
		/// For test purpose: Save ACT layout to file.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void act_layout_save_Click(object sender, PCMI.PCMVerbEventArgs e)
		{
			try
			{
				PCMI.CDSInterfaces.IPCMConfigurationDataServer cds =
							(PCMI.CDSInterfaces.IPCMConfigurationDataServer)e.Nso.Kernel.GetServiceTool("ConfigurationDataServer");
				// Uses the same order-number setup as act_layout_load_Click.
				ConPackUtilities.OptionSetConfiguration option_set = null;
				if (ConPackUtilities.ConPackUtilities.OrderNumber == null)
				{
					ConPackUtilities.ConPackUtilities.OrderNumber = new DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities.OrderNumber();
					ConPackUtilities.ConPackUtilities.OrderNumber.Init_ProductTypes(e.Nso);
					ConPackUtilities.ConPackUtilities.OrderNumber.Xml_LoadProductTypeCodesDoc(e.Nso);
					ConPackUtilities.ConPackUtilities.OrderNumber.Xml_ReadOrderCode_Versions();
					ConPackUtilities.ConPackUtilities.OrderNumber.InitOptions(e.Nso);
					ConPackUtilities.ConPackUtilities.OrderNumber.Set(e.Nso.Dso.GetPropertyValue("OrderCode").ToString());
				}
				option_set = ConPackUtilities.ConPackUtilities.OrderNumber.GetConfiguration_of_OrderCode(e.Nso, ConPackUtilities.ConPackUtilities.OrderNumber.Get());
				// The suggested name appends _saved.xml to the full layout path, so a layout file
				// X.xml becomes X.xml_saved.xml.
				string f = Path.Combine(Path.Combine(ConPackUtilities.ConPackUtilities.GetDescriptionFileDirectory(e.Nso), 
					ConPackUtilities.ConPackUtilities.GetOrderCodeVersionInfo(e.Nso).ConPack_Version), option_set.LayoutFile) + "_saved.xml";
				SaveFileDialog saveFileDialog = new SaveFileDialog();
				saveFileDialog.Title = "Save ACT layout file";
				saveFileDialog.InitialDirectory = Path.GetDirectoryName(f);
				if (File.Exists(f)) saveFileDialog.FileName = f; else saveFileDialog.FilterIndex = 0;
				if (saveFileDialog.ShowDialog() == DialogResult.OK)
				{
                    // ACTLayoutWriter is bound to the selected object and writes its layout to the
                    // chosen path.
                    DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities.ACTLayoutWriter layoutWriter = new DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities.ACTLayoutWriter(e.Nso);
					layoutWriter.WriteACTLayout(saveFileDialog.FileName);
					layoutWriter = null;
				}
			}
			catch (Exception ex) 
			{
				MessageBox.Show(ex.Message);
			}
		}

	}
}
