namespace DalleRex
{
	[System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
	[System.Diagnostics.DebuggerNonUserCodeAttribute()]
	internal class Language
	{
		private static System.Resources.ResourceManager resourceMan;

		private static System.Globalization.CultureInfo resourceCulture;

		internal Language()
		{
		}

		[System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
		internal static System.Resources.ResourceManager ResourceManager
		{
			get
			{
				if (object.ReferenceEquals(resourceMan, null))
				{
					System.Resources.ResourceManager temp = new System.Resources.ResourceManager("DalleRex.Language", typeof(Language).Assembly);
					resourceMan = temp;
				}
				return resourceMan;
			}
		}

		[System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
		internal static System.Globalization.CultureInfo Culture
		{
			get { return resourceCulture; }
			set { resourceCulture = value; }
		}

		internal static string srAbort { get { return ResourceManager.GetString("srAbort", resourceCulture); } }
		internal static string srAbout { get { return ResourceManager.GetString("srAbout", resourceCulture); } }
		internal static string srAlarms { get { return ResourceManager.GetString("srAlarms", resourceCulture); } }
		internal static string srAppSettingsUpdated { get { return ResourceManager.GetString("srAppSettingsUpdated", resourceCulture); } }
		internal static string srAssembly { get { return ResourceManager.GetString("srAssembly", resourceCulture); } }
		internal static string srCopyright { get { return ResourceManager.GetString("srCopyright", resourceCulture); } }
		internal static string srDatabase { get { return ResourceManager.GetString("srDatabase", resourceCulture); } }
		internal static string srDataReport { get { return ResourceManager.GetString("srDataReport", resourceCulture); } }
		internal static string srDebug { get { return ResourceManager.GetString("srDebug", resourceCulture); } }
		internal static string srError { get { return ResourceManager.GetString("srError", resourceCulture); } }
		internal static string srErrorfindinginterface { get { return ResourceManager.GetString("srErrorfindinginterface", resourceCulture); } }
		internal static string srErrorlookingforinterface { get { return ResourceManager.GetString("srErrorlookingforinterface", resourceCulture); } }
		internal static string srErrorNullCmdPassed { get { return ResourceManager.GetString("srErrorNullCmdPassed", resourceCulture); } }
		internal static string srErrorNullCmdTargetIDPassed { get { return ResourceManager.GetString("srErrorNullCmdTargetIDPassed", resourceCulture); } }
		internal static string srErrorprocessingcommand { get { return ResourceManager.GetString("srErrorprocessingcommand", resourceCulture); } }
		internal static string srErrorprocessingtype { get { return ResourceManager.GetString("srErrorprocessingtype", resourceCulture); } }
		internal static string srErrorwithtype { get { return ResourceManager.GetString("srErrorwithtype", resourceCulture); } }
		internal static string srFile { get { return ResourceManager.GetString("srFile", resourceCulture); } }
		internal static string srGeneral { get { return ResourceManager.GetString("srGeneral", resourceCulture); } }
		internal static string srGraph { get { return ResourceManager.GetString("srGraph", resourceCulture); } }
		internal static string srHostexecerror { get { return ResourceManager.GetString("srHostexecerror", resourceCulture); } }
		internal static string srHostregistererror { get { return ResourceManager.GetString("srHostregistererror", resourceCulture); } }
		internal static string srInternetMessage { get { return ResourceManager.GetString("srInternetMessage", resourceCulture); } }
		internal static string srintype { get { return ResourceManager.GetString("srintype", resourceCulture); } }
		internal static string srIsAlreadyRunning { get { return ResourceManager.GetString("srIsAlreadyRunning", resourceCulture); } }
		internal static string srIsUserControl { get { return ResourceManager.GetString("srIsUserControl", resourceCulture); } }
		internal static string srLoadedPlugins { get { return ResourceManager.GetString("srLoadedPlugins", resourceCulture); } }
		internal static string srLoggersLateForHealthCheck { get { return ResourceManager.GetString("srLoggersLateForHealthCheck", resourceCulture); } }
		internal static string srMessage { get { return ResourceManager.GetString("srMessage", resourceCulture); } }
		internal static string srMessages { get { return ResourceManager.GetString("srMessages", resourceCulture); } }
		internal static string srMisc { get { return ResourceManager.GetString("srMisc", resourceCulture); } }
		internal static string srName { get { return ResourceManager.GetString("srName", resourceCulture); } }
		internal static string srNoPDFReader { get { return ResourceManager.GetString("srNoPDFReader", resourceCulture); } }
		internal static string srNotInstalled { get { return ResourceManager.GetString("srNotInstalled", resourceCulture); } }
		internal static string srPageSetup { get { return ResourceManager.GetString("srPageSetup", resourceCulture); } }
		internal static string srPlugID { get { return ResourceManager.GetString("srPlugID", resourceCulture); } }
		internal static string srValmebexVersion { get { return ResourceManager.GetString("srValmebexVersion", resourceCulture); } }
		internal static string srValmebexWebSite { get { return ResourceManager.GetString("srValmebexWebSite", resourceCulture); } }
		internal static string srDalleRex { get { return ResourceManager.GetString("srDalleRex", resourceCulture); } }
		internal static string srPrint { get { return ResourceManager.GetString("srPrint", resourceCulture); } }
		internal static string srPrintPreview { get { return ResourceManager.GetString("srPrintPreview", resourceCulture); } }
		internal static string srReport { get { return ResourceManager.GetString("srReport", resourceCulture); } }
		internal static string srStatusBarPanelsmustbenewlycreated { get { return ResourceManager.GetString("srStatusBarPanelsmustbenewlycreated", resourceCulture); } }
		internal static string srTime { get { return ResourceManager.GetString("srTime", resourceCulture); } }
		internal static string srType { get { return ResourceManager.GetString("srType", resourceCulture); } }
		internal static string srVersion { get { return ResourceManager.GetString("srVersion", resourceCulture); } }
		internal static string srVersionHasExpired { get { return ResourceManager.GetString("srVersionHasExpired", resourceCulture); } }
		internal static string srWarning { get { return ResourceManager.GetString("srWarning", resourceCulture); } }
		internal static string strADSemail { get { return ResourceManager.GetString("strADSemail", resourceCulture); } }
		internal static string strADSfax { get { return ResourceManager.GetString("strADSfax", resourceCulture); } }
		internal static string strADSphone { get { return ResourceManager.GetString("strADSphone", resourceCulture); } }
		internal static string strADSwebPage { get { return ResourceManager.GetString("strADSwebPage", resourceCulture); } }
		internal static string strDontExist { get { return ResourceManager.GetString("strDontExist", resourceCulture); } }
		internal static string strEmail { get { return ResourceManager.GetString("strEmail", resourceCulture); } }
		internal static string strFax { get { return ResourceManager.GetString("strFax", resourceCulture); } }
		internal static string strFaxNumber { get { return ResourceManager.GetString("strFaxNumber", resourceCulture); } }
		internal static string strLinkEmail { get { return ResourceManager.GetString("strLinkEmail", resourceCulture); } }
		internal static string strManualPath { get { return ResourceManager.GetString("strManualPath", resourceCulture); } }
		internal static string strPhoneNumber { get { return ResourceManager.GetString("strPhoneNumber", resourceCulture); } }
		internal static string strTelephone { get { return ResourceManager.GetString("strTelephone", resourceCulture); } }

		internal static System.Drawing.Bitmap worldlog_2
		{
			get
			{
				object obj = ResourceManager.GetObject("worldlog_2", resourceCulture);
				return ((System.Drawing.Bitmap)(obj));
			}
		}
	}
}
