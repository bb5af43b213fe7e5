using System.ComponentModel;
using System.Globalization;
using System.Resources;


namespace DRAVEVIO.PCM.ObjectTypes.FI.Tiger
{
	[System.CodeDom.Compiler.GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
	[System.Diagnostics.DebuggerNonUserCode]
	internal class Dyn_FIObjectTypeCommon
	{
		private static ResourceManager resourceMan;
		private static CultureInfo resourceCulture;

		internal Dyn_FIObjectTypeCommon()
		{
		}

		[EditorBrowsable(EditorBrowsableState.Advanced)]
		internal static ResourceManager ResourceManager
		{
			get
			{
				if(ReferenceEquals(resourceMan, null))
				{
					ResourceManager temp=new ResourceManager("DRAVEVIO.PCM.ObjectTypes.FI.Tiger.Dyn_FIObjectTypeCommon", typeof(Dyn_FIObjectTypeCommon).Assembly);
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

		internal static string AreYouSure
		{
			get { return ResourceManager.GetString("AreYouSure", resourceCulture); }
		}

		internal static string iedNameEmpty
		{
			get { return ResourceManager.GetString("iedNameEmpty", resourceCulture); }
		}

		internal static string import
		{
			get { return ResourceManager.GetString("import", resourceCulture); }
		}

		internal static string incompleteNso
		{
			get { return ResourceManager.GetString("incompleteNso", resourceCulture); }
		}

		internal static string noLinkedCommObj
		{
			get { return ResourceManager.GetString("noLinkedCommObj", resourceCulture); }
		}

		internal static string operationWasCanceled
		{
			get { return ResourceManager.GetString("operationWasCanceled", resourceCulture); }
		}

		internal static string sclHandlerNotFound
		{
			get { return ResourceManager.GetString("sclHandlerNotFound", resourceCulture); }
		}

		internal static string sclIedTypeNotValid
		{
			get { return ResourceManager.GetString("sclIedTypeNotValid", resourceCulture); }
		}

		internal static string sclImportToolNotFound
		{
			get { return ResourceManager.GetString("sclImportToolNotFound", resourceCulture); }
		}

		internal static string selectedFileNotValid
		{
			get { return ResourceManager.GetString("selectedFileNotValid", resourceCulture); }
		}
	}
}
