/*
 * Imports an SCL-format IED configuration file into a navigator structure object.
 * ImportPreConfiguration reads the object's IED type and revision, finds its protocol with
 * GetProtocol, takes a file from the caller or an open-file dialog, reads the IED name from that
 * file and hands everything to ImportFile. ImportFile dispatches by structure type: access devices
 * go to the SCLImport tool, components go to the SCLHandler, first through reflection and then
 * through the IPCMSCLHandler interface. Afterwards it looks the object up again by GUID, writes
 * back the saved "IP" value and matches the file's IED type against the TigerType names.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Text;
using System.IO;
using System.Resources;
using System.Xml;
using DRAVEVIO.PCM.Data.EnumTypes;
using DRAVEVIO.PCM.Utility.Exceptions;
using DRAVEVIO.PCM.Utility.Logging;
using DRAVEVIO.PCM.PCMInterfaces;
using SCLImportLib;


namespace DRAVEVIO.PCM.ObjectTypes.FI.Tiger
{
	public class Import
	{
		public const string PARAMETER_DESCRIPTIONS_PROPERTY="ParameterDescriptionFiles";
		public const string APPLICATION_FUNCTIONS_PROPERTY="ApplicationFunctions";

		public const string FI_OBJECTTYPE_PROPERTY_TABLE="FiObjectType";

		private const string PATH_PARAMETER_DESCRIPTION="Parameters";
		private const string SCL_VERSION="2.0";
		private const string PATH_COMMUNICATION_DESCRIPTION="Communication";
		private const string PATH_SYSTEMFUNCTION_DESCRIPTION = "System Functions";
		/// <summary>
		/// Public fields overwritten at the start of every ImportPreConfiguration call, before any
		/// file is chosen.
		/// </summary>
		public string iedType="";
		public string iedRevision="";

		private ResourceManager resourceManager;
		/// <summary>
		/// One dialog is reused across calls, so its Filter is set again in each protocol branch.
		/// </summary>
		private OpenFileDialog openDlg=new OpenFileDialog();

		public Import()
		{
			// Uses the same resource base name as Dyn_FIObjectTypeCommon, so keys such as "import"
			// and "operationWasCanceled" come from that resource set; no culture is passed, so the
			// current UI culture applies.
			resourceManager = new ResourceManager("DRAVEVIO.PCM.ObjectTypes.FI.Tiger.Dyn_FIObjectTypeCommon", System.Reflection.Assembly.GetExecutingAssembly());
		}

		public void ImportPreConfiguration(DRAVEVIO.PCM.PCMInterfaces.IPCMNavigatorStructureObject nso, bool showWizard, bool importClick, string fileName)
		{
			ArrayList nsoIN=new ArrayList();
			ArrayList paramsIN=new ArrayList();

			string protocol="";

			openDlg.Title=resourceManager.GetString("import");
			openDlg.RestoreDirectory=true;
			openDlg.FilterIndex=0;
			openDlg.DefaultExt=".CID";

			protocol=GetProtocol(nso);

			try
			{
				// Any exception here, including ToString on a null property value, shows the
				// cancel message and aborts before any dialog opens.
				iedType=nso.Dso.GetPropertyValue("IEDType").ToString();
				iedRevision=nso.Dso.GetPropertyValue("RevisionTiger").ToString();
			}
			catch(Exception e)
			{
				MessageBox.Show(resourceManager.GetString("operationWasCanceled")+"\n\n"+Helper.GetInnerErrors(e), 
					resourceManager.GetString("import"),
					MessageBoxButtons.OK, MessageBoxIcon.Error);
				return;
			}

			// A protocol starting with "IEC61850" (GetProtocol's fallback among them) allows .cid
			// and .xml files; an empty protocol asks for confirmation and allows only .cid; any
			// other protocol ends the call without importing.
			if(protocol.StartsWith("IEC61850"))
			{
				
				openDlg.Filter="IED Configuration files (*.cid)|*.cid|XML files (*.xml)|*.xml";
				String ied="";
				bool bresult;

				// A non-empty fileName skips both the dialog and the extension check.
				if(fileName!=null && fileName!="")
				{
					ied="";
					ied=GetIEDNameFromSCL(fileName);
					bresult=false;
					bresult=ImportFile(nso, ied, fileName);
					return;
				}
				if(openDlg.ShowDialog()==DialogResult.OK)
				{
					// Extensions are compared upper-cased, so "a.Cid" passes; the check is still
					// needed because the dialog filter does not stop a typed name with another
					// extension.
					if((!Path.GetExtension(openDlg.FileName).ToUpper().Equals(".CID")) && 
						(!Path.GetExtension(openDlg.FileName).ToUpper().Equals(".XML")))
					{

						MessageBox.Show(resourceManager.GetString("selectedFileNotValid")+"\n\n"+openDlg.FileName, 
							resourceManager.GetString("import"),
							MessageBoxButtons.OK, MessageBoxIcon.Error);
					}
					else if(Path.GetExtension(openDlg.FileName).ToUpper().Equals(".CID") || 
						Path.GetExtension(openDlg.FileName).ToUpper().Equals(".XML"))
					{
						ied="";
						
						ied=GetIEDNameFromSCL(openDlg.FileName);
						bresult=false;
						bresult=ImportFile(nso, ied, openDlg.FileName);
					}
				}
				else return;
			}
			else if(protocol=="")
			{
				// An empty protocol means no ProtocolName was found on the way up, so the user
				// must answer Yes before a file is chosen.
				DialogResult result = MessageBox.Show(resourceManager.GetString("noLinkedCommObj")+"\n\n"+
					resourceManager.GetString("AreYouSure"),
					nso.Caption+" - "+resourceManager.GetString("import"),
					MessageBoxButtons.YesNo, MessageBoxIcon.Warning);

				if(result==DialogResult.Yes)
				{
					openDlg.Filter="IED Configuration files (*.cid)|*.cid";

					String ied="";

					if(openDlg.ShowDialog()==DialogResult.OK)
					{
						if(!Path.GetExtension(openDlg.FileName).ToUpper().Equals(".CID"))
						{
							MessageBox.Show(resourceManager.GetString("selectedFileNotValid")+"\n\n"+openDlg.FileName, 
								resourceManager.GetString("import"),
								MessageBoxButtons.OK, MessageBoxIcon.Error);
							return;
						}
						if(Path.GetExtension(openDlg.FileName).ToUpper().Equals(".CID"))
						{
							ied="";
							ied=GetIEDNameFromSCL(openDlg.FileName);
							ImportFile(nso, ied, openDlg.FileName);
						}
					}
					else return;
				}
				else
					return;
			}
		}

		
		/// <summary>
		/// Imports an SCL-formatted file into the given object.
		/// </summary>
		/// <param name="nso"></param>
		/// <param name="iedName"></param>
		/// <param name="sclFileName"></param>
		/// <returns></returns>
		private bool ImportFile(DRAVEVIO.PCM.PCMInterfaces.IPCMNavigatorStructureObject nso, string iedName, string sclFileName)
		{
			// ret starts true and only failing import steps clear it; a structure type that is
			// neither AccessDevice nor Component skips both import branches and goes straight to
			// the follow-up steps.
			bool ret = true;
			bool usingHandler=false;
			Guid nsoGuid;
			string IP="";

			if(String.IsNullOrEmpty(iedName))
			{
				MessageBox.Show(resourceManager.GetString("operationWasCanceled")+"\n\n"+
					resourceManager.GetString("iedNameEmpty"),
					resourceManager.GetString("import"),
					MessageBoxButtons.OK, MessageBoxIcon.Error);
				return false;
			}


			try
			{
				if(nso.Dso.HasProperty("IEDType"))
					nso.Dso.SetPropertyValue("IEDType",
						nso.Dso.GetPropertyValue("IEDType"));
				// The IP value is captured before the import so it can be written onto the object
				// looked up again afterwards; errors in this block are only shown and do not stop
				// the import.
				if(nso.Dso.HasProperty("IP"))
					IP=nso.Dso.GetPropertyValue("IP").ToString();
			}
			catch(Exception e)
			{
				MessageBox.Show(Helper.GetInnerErrors(e), 
					resourceManager.GetString("import"),
					MessageBoxButtons.OK, MessageBoxIcon.Error);
			}

			

			// GUID, kernel and structure type are saved first because the object is looked up
			// again by GUID once the import has run.
			nsoGuid=nso.GuidValue;
			IPCMKernel kernel=nso.Kernel;
			DataStructureType strType=nso.StructureType;
	
			
			if(nso.StructureType==DRAVEVIO.PCM.Data.EnumTypes.DataStructureType.AccessDevice)
			{
				ISCLImport sclImportTool=(ISCLImport)nso.Kernel.GetToolDescriptorInstance("SCLImport");
				if(sclImportTool==null)
				{
					MessageBox.Show(resourceManager.GetString("operationWasCanceled")+"\n\n"+
						resourceManager.GetString("sclImportToolNotFound"), resourceManager.GetString("import"),
						MessageBoxButtons.OK, MessageBoxIcon.Error);
					return false;
				}
				try
				{
					ConPackUtilities.ConPackUtilities.RemoveSubNetworks(nso, sclFileName);
					// A case-insensitive match of the kernel's product ID selects the overload
					// that also passes false and "LD0".
					if (String.Compare(nso.Kernel.ProductID, "COM600", true) == 0)
					{
						sclImportTool.Import(sclFileName, iedName, nso, false, "LD0");
					}
					else
					{
						sclImportTool.Import(sclFileName, iedName, nso);
					}
				}
				catch(Exception e)
				{
					MessageBox.Show(resourceManager.GetString("operationWasCanceled")+"\n\n"+
						Helper.GetInnerErrors(e), resourceManager.GetString("import"),
						MessageBoxButtons.OK, MessageBoxIcon.Error);
					ret = false;
				}
			}
			else if(nso.StructureType==DRAVEVIO.PCM.Data.EnumTypes.DataStructureType.Component)
			{
				// Runs outside the try, so an exception from removing subnetworks here propagates
				// to the caller.
				ConPackUtilities.ConPackUtilities.RemoveSubNetworks(nso, sclFileName);
				try
				{
					object importOptions=null;
					object importType=null;
					object typeHandling=null;
					object designation=null;
					object sclDataContainer=null;

					// The handler assembly, its enum types and the options type are resolved by
					// name at run time; if anything here fails (LoadWithPartialName returns null
					// when nothing is found, or a type is missing), the bare outer catch leaves
					// usingHandler false and the typed interface is used instead.
					System.Reflection.Assembly scHandlerAssembly=
						System.Reflection.Assembly.LoadWithPartialName("DRAVEVIO.PCM.SCLHandlerCommon");
					Type typeOfEnumImportType=scHandlerAssembly.GetType("DRAVEVIO.PCM.SCLHandlerCommon.enumImportType");
					Type typeOfEnumObjTHandl=scHandlerAssembly.GetType("DRAVEVIO.PCM.SCLHandlerCommon.enumObjectTypeHandling");
					Type typeOfEnumTechKeyDes=scHandlerAssembly.GetType("DRAVEVIO.PCM.SCLHandlerCommon.enumTechKeyDesignation");

					if(typeOfEnumImportType.IsEnum)
					{
						// The argument to GetValue is ignored for a static field, so this yields
						// the boxed enum member named "Update".
						importType=typeOfEnumImportType.GetField("Update").GetValue("Update");
					}

					if(typeOfEnumObjTHandl.IsEnum)
					{
						typeHandling=typeOfEnumObjTHandl.GetField("DontImportUnknown").GetValue("DontImportUnknown");
					}

					if(typeOfEnumTechKeyDes.IsEnum)
					{
						designation=typeOfEnumTechKeyDes.GetField("UseSCLNames").GetValue("UseSCLNames");
					}

					// Positional constructor arguments for SCLImportOptions; their order must
					// match that constructor's parameter list.
					object [] importOptionsArgs={importType, designation, typeHandling, null, false, false};
					importOptions=scHandlerAssembly.CreateInstance("DRAVEVIO.PCM.SCLHandlerCommon.SCLImportOptions",
						true, System.Reflection.BindingFlags.Default, 
						null, importOptionsArgs, null, null);

					sclDataContainer=nso.Kernel.GetToolDescriptorInstance("SCLHandler");

					if(sclDataContainer==null)
					{
						MessageBox.Show(resourceManager.GetString("operationWasCanceled")+"\n\n"+
							resourceManager.GetString("sclHandlerNotFound"), 
							resourceManager.GetString("import"),
							MessageBoxButtons.OK, MessageBoxIcon.Error);
						return false;
					}


					// This inner catch reports and returns false, so a failing ImportSCL never
					// reaches the fallback; only failures while preparing the reflective call do.
					// InvokeMember wraps the handler's exception in TargetInvocationException, and
					// GetInnerErrors walks inner exceptions so the handler's own message is still
					// shown.
					try
					{
						Directory.SetCurrentDirectory(AppDomain.CurrentDomain.BaseDirectory);
						sclDataContainer.GetType().InvokeMember("ImportSCL", System.Reflection.BindingFlags.InvokeMethod,
							null, sclDataContainer, new object[]{nso,
																 sclFileName,
																 importOptions});
					}
					catch(Exception sclImporte)
					{
						MessageBox.Show(resourceManager.GetString("operationWasCanceled")+"\n\n"+
							Helper.GetInnerErrors(sclImporte), resourceManager.GetString("import"),
							MessageBoxButtons.OK, MessageBoxIcon.Error);
						ret = false;
						return false;
					}


					// Set only after the reflective ImportSCL call has returned normally.
					usingHandler=true;
				}
				catch
				{
					usingHandler=false;
				}


				// Fallback path: the same "SCLHandler" descriptor is cast to IPCMSCLHandler and
				// called directly.
				if(!usingHandler)
				{
					IPCMSCLHandler sclHandler=
						(IPCMSCLHandler)nso.Kernel.GetToolDescriptorInstance("SCLHandler");
					if(sclHandler==null)
					{
						MessageBox.Show(resourceManager.GetString("operationWasCanceled")+"\n\n"+
							resourceManager.GetString("sclHandlerNotFound"), 
							resourceManager.GetString("import"),
							MessageBoxButtons.OK, MessageBoxIcon.Error);
						return false;
					}

					try
					{
						Directory.SetCurrentDirectory(AppDomain.CurrentDomain.BaseDirectory);
						sclHandler.ImportSCL(nso, sclFileName);
					}
					catch(Exception pe)
					{
						MessageBox.Show(resourceManager.GetString("operationWasCanceled")+"\n\n"+
							Helper.GetInnerErrors(pe), resourceManager.GetString("import"),
							MessageBoxButtons.OK, MessageBoxIcon.Error);
						ret = false;
					}
				}

			}

			if(ret)
			{
				object iedTypeObject=null;
				object tmptyyppi=null;

				// The object is fetched again from the navigator by the saved GUID rather than
				// reusing nso.
				IPCMNavigatorStructureObject deviceNSO=kernel.Navigator.GetStructure(
					strType).GetObject(nsoGuid);

				// Returns false if the object cannot be found again, even though the import step
				// succeeded.
				if(deviceNSO==null || deviceNSO.Dso==null)
				{			
					new DRAVEVIO.PCM.Utility.Exceptions.PCMToolException(resourceManager.GetString("incompleteNso"),
						DRAVEVIO.PCM.Utility.Logging.Category.Error);
					return false;
				}


				if(deviceNSO!=null)
				{
					try
					{
						// Restores IP only when a non-empty value was captured and the property
						// exists; any error is ignored.
						if(!String.IsNullOrEmpty(IP) && deviceNSO.Dso.HasProperty("IP"))
							deviceNSO.Dso.SetPropertyValue("IP", IP);
					}
					catch{}
				}

				// The IED type comes from the object's SCLIedType property when present, otherwise
				// from the "type" attribute of the first IED element in the file.
				if(deviceNSO.Dso!=null && deviceNSO.Dso.HasProperty("SCLIedType"))
				{
					iedTypeObject=deviceNSO.Dso.GetPropertyValue("SCLIedType");
				}
				else
				{
					iedTypeObject=this.GetIEDTypeFromSCL(sclFileName);
				}


				tmptyyppi=null;
				bool found=false;

				
				try
				{
					// Case-insensitive match against the TigerType member names: a value "abc"
					// would match a member "ABC". An exception here (such as iedTypeObject being
					// null) is logged at Info level and found stays false.
					foreach(string tyyppi in System.Enum.GetNames(typeof(PropertyDescriptorsTiger.TigerType)))
					{
						if (tyyppi.ToUpper().Equals(iedTypeObject.ToString().ToUpper()))
						{

							tmptyyppi = System.Enum.Parse(typeof(PropertyDescriptorsTiger.TigerType), tyyppi, true);
							found = true;
							break;
						}
					}
				}
				catch(Exception ee)
				{
					new DRAVEVIO.PCM.Utility.Exceptions.PCMToolException("Finding of right IEDType failed. Stack: "+ee.StackTrace,
						DRAVEVIO.PCM.Utility.Logging.Category.Info);
				}
				
				try
				{
					if(deviceNSO.Dso!=null && found)
					{
						
					}
					else
						new DRAVEVIO.PCM.Utility.Exceptions.PCMToolException(resourceManager.GetString("sclIedTypeNotValid")+": "+iedTypeObject.ToString(),
							DRAVEVIO.PCM.Utility.Logging.Category.Warning);
				}
				catch(Exception ete)
				{
					new DRAVEVIO.PCM.Utility.Exceptions.PCMToolException("Setting IEDType from sclIEDType failed. Stack: "+ete.StackTrace,
						DRAVEVIO.PCM.Utility.Logging.Category.Info);
				}
			}
			
			// ret reflects only the import and lookup steps; the type matching does not change it.
			return ret;
		}

		/// <summary>
		/// Returns "IEC61850" when nso's data object is not in the first AccessDevice structure or
		/// that lookup throws, including when Dso is not a DataStructureObject or no such structure
		/// exists. Otherwise it walks up the parents and returns the first ProtocolName found, or
		/// "" when an IedBus object or the top is reached first.
		/// </summary>
		private string GetProtocol(DRAVEVIO.PCM.PCMInterfaces.IPCMNavigatorStructureObject nso)
		{
			IPCMNavigatorStructureObject protocolItem=null;
			string protocol="";

			if(!nso.Kernel.Navigator.ActiveStructure.StructureType.Equals(DRAVEVIO.PCM.Data.EnumTypes.DataStructureType.AccessDevice))
			{
				IPCMNavigatorStructure[] nsos;
				IPCMNavigatorStructure ns=null;

				nsos=nso.Kernel.Navigator.GetStructures();
				
				foreach(IPCMNavigatorStructure val in nsos)
				{
					if(val.StructureType.Equals(DRAVEVIO.PCM.Data.EnumTypes.DataStructureType.AccessDevice))
					{
						ns=val;
						break;
					}
				}	
			
				try
				{
					if(((DRAVEVIO.PCM.Data.DataStructureObject)nso.Dso).DataStructureTypeCollection.Contains(DRAVEVIO.PCM.Data.EnumTypes.DataStructureType.AccessDevice))
					{
						protocolItem = ns.GetObject(nso.Dso);
					}
					else
						return "IEC61850";
				}
				catch
				{
					return "IEC61850";
				}
			}
			else
				protocolItem=nso;
				
			
			while(protocolItem!=null)
			{
			 if(protocolItem.Dso.DataStructureObjectType.Equals(DRAVEVIO.PCM.Data.EnumTypes.DataStructureObjectType.IedBus))
				break;
			 else if(protocolItem.Dso.HasProperty("ProtocolName"))
			 {
				protocol=(string) protocolItem.Dso.GetPropertyValue("ProtocolName");
				break;
			 }
			 else
				protocolItem=protocolItem.GetParent();
			}

			return protocol;
		}

		/// <summary>
		/// Streams the XML and returns the "name" attribute of the first element whose local name
		/// is "IED" and that has attributes, so namespace prefixes are ignored and end tags are
		/// skipped. Read errors are swallowed, leaving "" or null, and ImportFile then cancels with
		/// iedNameEmpty. Setting XmlResolver to null stops external resources from being resolved.
		/// </summary>
		private string GetIEDNameFromSCL(string filePath)
		{
			XmlTextReader reader=new XmlTextReader(filePath);
			reader.XmlResolver=null;
			string iedName="";
			try
			{
				while(reader.Read()) 
				{
					if(reader.LocalName=="IED")
					{
						if(reader.HasAttributes)
						{
							iedName=reader.GetAttribute("name");
							break;
						}
					}
				}
			}
			catch
			{
			}

			reader.Close();
			return iedName;
		}

		/// <summary>
		/// Same scan as GetIEDNameFromSCL, but reads the "type" attribute; the local iedType
		/// shadows the public field of the same name.
		/// </summary>
		private string GetIEDTypeFromSCL(string filePath)
		{
			XmlTextReader reader=new XmlTextReader(filePath);
			reader.XmlResolver=null;
			string iedType="";
			try
			{
				while(reader.Read()) 
				{
					if(reader.LocalName=="IED")
					{
						if(reader.HasAttributes)
						{
							iedType=reader.GetAttribute("type");
							break;
						}
					}
				}
			}
			catch
			{
			}

			reader.Close();
			return iedType;
		}

		/// <summary>
		/// Returns the assembly's folder, or its grandparent when the folder's parent is named
		/// "PCMFrame" (case-insensitive): for X\PCMFrame\Bin\a.dll the result is X.
		/// </summary>
		private string GetConPackRootDirectory()
		{
			string conpackRoot="";
			conpackRoot=(Path.GetDirectoryName((this.GetType().Assembly).Location));

			if(String.Compare(Directory.GetParent(conpackRoot).Name, "PCMFrame", true)==0)
				conpackRoot=Directory.GetParent(conpackRoot).Parent.FullName;
			return conpackRoot;
		}

		/// <summary>
		/// Both branches return "2003", so the result does not depend on the folder layout.
		/// </summary>
		private string GetSupportedSCLShemaVersion()
		{
			string conpackRoot="";
			conpackRoot=(Path.GetDirectoryName((this.GetType().Assembly).Location));

			if(String.Compare(Directory.GetParent(conpackRoot).Name, "PCMFrame", true)==0)
				return "2003";
			else
				return "2003";
		}
	}
}
