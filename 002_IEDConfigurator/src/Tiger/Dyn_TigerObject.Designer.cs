using System.ComponentModel;
using System.Globalization;
using System.Resources;


namespace DRAVEVIO.PCM.ObjectTypes.FI.Tiger
{
	[System.CodeDom.Compiler.GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
	[System.Diagnostics.DebuggerNonUserCode]
	internal class Dyn_TigerObject
	{
		private static ResourceManager resourceMan;
		private static CultureInfo resourceCulture;

		internal Dyn_TigerObject()
		{
		}

		[EditorBrowsable(EditorBrowsableState.Advanced)]
		internal static ResourceManager ResourceManager
		{
			get
			{
				if(ReferenceEquals(resourceMan, null))
				{
					ResourceManager temp=new ResourceManager("DRAVEVIO.PCM.ObjectTypes.FI.Tiger.Dyn_TigerObject", typeof(Dyn_TigerObject).Assembly);
					resourceMan=temp;
				}
				return resourceMan;
			}
		}

		[EditorBrowsable(EditorBrowsableState.Advanced)]
		internal static CultureInfo Culture
		{
			get { return resourceCulture; }
			set { resourceCulture=value; }
		}

		internal static string Analog_Inputs
		{
			get { return ResourceManager.GetString("Analog_Inputs", resourceCulture); }
		}

		internal static string Analog_Outputs
		{
			get { return ResourceManager.GetString("Analog_Outputs", resourceCulture); }
		}

		internal static string applicationManual
		{
			get { return ResourceManager.GetString("applicationManual", resourceCulture); }
		}

		internal static string arHelper
		{
			get { return ResourceManager.GetString("arHelper", resourceCulture); }
		}

		internal static string Binary_Inputs
		{
			get { return ResourceManager.GetString("Binary_Inputs", resourceCulture); }
		}

		internal static string Binary_Outputs
		{
			get { return ResourceManager.GetString("Binary_Outputs", resourceCulture); }
		}

		internal static string CaLbl_Appearance
		{
			get { return ResourceManager.GetString("CaLbl_Appearance", resourceCulture); }
		}

		internal static string CaLbl_Hardware
		{
			get { return ResourceManager.GetString("CaLbl_Hardware", resourceCulture); }
		}

		internal static string CaLbl_OrderCode
		{
			get { return ResourceManager.GetString("CaLbl_OrderCode", resourceCulture); }
		}

		internal static string CaLbl_ProductTypeCode
		{
			get { return ResourceManager.GetString("CaLbl_ProductTypeCode", resourceCulture); }
		}

		internal static string canNotDeleteObject
		{
			get { return ResourceManager.GetString("canNotDeleteObject", resourceCulture); }
		}

		internal static string caption
		{
			get { return ResourceManager.GetString("caption", resourceCulture); }
		}

		internal static string defaulting
		{
			get { return ResourceManager.GetString("defaulting", resourceCulture); }
		}

		internal static string description
		{
			get { return ResourceManager.GetString("description", resourceCulture); }
		}

		internal static string dlgSetIEDName_caption
		{
			get { return ResourceManager.GetString("dlgSetIEDName_caption", resourceCulture); }
		}

		internal static string dlgSetIEDName_text
		{
			get { return ResourceManager.GetString("dlgSetIEDName_text", resourceCulture); }
		}

		internal static string dnpManual
		{
			get { return ResourceManager.GetString("dnpManual", resourceCulture); }
		}

		internal static string dnpPointList
		{
			get { return ResourceManager.GetString("dnpPointList", resourceCulture); }
		}

		internal static string establishCommunication
		{
			get { return ResourceManager.GetString("establishCommunication", resourceCulture); }
		}

		internal static string frontPort
		{
			get { return ResourceManager.GetString("frontPort", resourceCulture); }
		}

		internal static string ftpReadFailed
		{
			get { return ResourceManager.GetString("ftpReadFailed", resourceCulture); }
		}

		internal static string Functions
		{
			get { return ResourceManager.GetString("Functions", resourceCulture); }
		}

		internal static string group
		{
			get { return ResourceManager.GetString("group", resourceCulture); }
		}

		internal static string iec103Manual
		{
			get { return ResourceManager.GetString("iec103Manual", resourceCulture); }
		}

		internal static string iec103PointList
		{
			get { return ResourceManager.GetString("iec103PointList", resourceCulture); }
		}

		internal static string iec61850EngineeringGuide
		{
			get { return ResourceManager.GetString("iec61850EngineeringGuide", resourceCulture); }
		}

		internal static string iecEngineeringManual
		{
			get { return ResourceManager.GetString("iecEngineeringManual", resourceCulture); }
		}

		internal static string import
		{
			get { return ResourceManager.GetString("import", resourceCulture); }
		}

		internal static string importAD
		{
			get { return ResourceManager.GetString("importAD", resourceCulture); }
		}

		internal static string installationManual
		{
			get { return ResourceManager.GetString("installationManual", resourceCulture); }
		}

		internal static string invalidPath
		{
			get { return ResourceManager.GetString("invalidPath", resourceCulture); }
		}

		internal static string invalidProperties
		{
			get { return ResourceManager.GetString("invalidProperties", resourceCulture); }
		}

		internal static string invalidResourceFile
		{
			get { return ResourceManager.GetString("invalidResourceFile", resourceCulture); }
		}

		internal static string invalidXMLFile
		{
			get { return ResourceManager.GetString("invalidXMLFile", resourceCulture); }
		}

		internal static string labelPrinting
		{
			get { return ResourceManager.GetString("labelPrinting", resourceCulture); }
		}

		internal static string languageNotSupported
		{
			get { return ResourceManager.GetString("languageNotSupported", resourceCulture); }
		}

		internal static string mnuSetIEDName
		{
			get { return ResourceManager.GetString("mnuSetIEDName", resourceCulture); }
		}

		internal static string mnuSyncCDSWithACT
		{
			get { return ResourceManager.GetString("mnuSyncCDSWithACT", resourceCulture); }
		}

		internal static string mnuUpdateIED
		{
			get { return ResourceManager.GetString("mnuUpdateIED", resourceCulture); }
		}

		internal static string modbusManual
		{
			get { return ResourceManager.GetString("modbusManual", resourceCulture); }
		}

		internal static string modbusPointList
		{
			get { return ResourceManager.GetString("modbusPointList", resourceCulture); }
		}

		internal static string operationManual
		{
			get { return ResourceManager.GetString("operationManual", resourceCulture); }
		}

		internal static string parameterList
		{
			get { return ResourceManager.GetString("parameterList", resourceCulture); }
		}

		internal static string PrLbl_Caption
		{
			get { return ResourceManager.GetString("PrLbl_Caption", resourceCulture); }
		}

		internal static string PrLbl_Description
		{
			get { return ResourceManager.GetString("PrLbl_Description", resourceCulture); }
		}

		internal static string PrLbl_IEDType
		{
			get { return ResourceManager.GetString("PrLbl_IEDType", resourceCulture); }
		}

		internal static string PrLbl_OrderCode
		{
			get { return ResourceManager.GetString("PrLbl_OrderCode", resourceCulture); }
		}

		internal static string PrLbl_ProductTypeCode
		{
			get { return ResourceManager.GetString("PrLbl_ProductTypeCode", resourceCulture); }
		}

		internal static string PrLbl_Revision
		{
			get { return ResourceManager.GetString("PrLbl_Revision", resourceCulture); }
		}

		internal static string rearPort
		{
			get { return ResourceManager.GetString("rearPort", resourceCulture); }
		}

		internal static string rearPort1
		{
			get { return ResourceManager.GetString("rearPort1", resourceCulture); }
		}

		internal static string setIEDNameFailure
		{
			get { return ResourceManager.GetString("setIEDNameFailure", resourceCulture); }
		}

		internal static string setTechnicalKeyFailed
		{
			get { return ResourceManager.GetString("setTechnicalKeyFailed", resourceCulture); }
		}

		internal static string setTechnicalKeySucceeded
		{
			get { return ResourceManager.GetString("setTechnicalKeySucceeded", resourceCulture); }
		}

		internal static string settingGroup
		{
			get { return ResourceManager.GetString("settingGroup", resourceCulture); }
		}

		internal static string standardNotSupported
		{
			get { return ResourceManager.GetString("standardNotSupported", resourceCulture); }
		}

		internal static string synchFailed
		{
			get { return ResourceManager.GetString("synchFailed", resourceCulture); }
		}

		internal static string synchSucceeded
		{
			get { return ResourceManager.GetString("synchSucceeded", resourceCulture); }
		}

		internal static string technicalManual
		{
			get { return ResourceManager.GetString("technicalManual", resourceCulture); }
		}

		internal static string wizardname
		{
			get { return ResourceManager.GetString("wizardname", resourceCulture); }
		}
	}
}
