using System.Globalization;
using System.Resources;

namespace Valmebex.Logger.DeltaSeries.UI
{
    /// <summary>The texts of the Delta panel and plug-in (Resources.resx).</summary>
    internal class Resources
    {
        private static ResourceManager resourceMan;
        private static CultureInfo resourceCulture;

        internal static ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                    resourceMan = new ResourceManager("Valmebex.Logger.DeltaSeries.UI.Resources", typeof(Resources).Assembly);
                return resourceMan;
            }
        }

        internal static CultureInfo Culture
        {
            get { return resourceCulture; }
            set { resourceCulture = value; }
        }

        internal static string String_AlarmConfigurations_None { get { return ResourceManager.GetString("String_AlarmConfigurations_None", resourceCulture); } }
        internal static string String_AnalogChannel_ChannelHeader { get { return ResourceManager.GetString("String_AnalogChannel_ChannelHeader", resourceCulture); } }
        internal static string String_CommandOverview { get { return ResourceManager.GetString("String_CommandOverview", resourceCulture); } }
        internal static string String_ConnectedLoggers_EditLogger { get { return ResourceManager.GetString("String_ConnectedLoggers_EditLogger", resourceCulture); } }
        internal static string String_ControlOutput_AlwaysOn { get { return ResourceManager.GetString("String_ControlOutput_AlwaysOn", resourceCulture); } }
        internal static string String_ControlOutput_AutomaticOutput { get { return ResourceManager.GetString("String_ControlOutput_AutomaticOutput", resourceCulture); } }
        internal static string String_ControlOutput_InvalidSourceChannel { get { return ResourceManager.GetString("String_ControlOutput_InvalidSourceChannel", resourceCulture); } }
        internal static string String_ControlOutput_NotEventChannel { get { return ResourceManager.GetString("String_ControlOutput_NotEventChannel", resourceCulture); } }
        internal static string String_ControlOutput_OutputHeader { get { return ResourceManager.GetString("String_ControlOutput_OutputHeader", resourceCulture); } }
        internal static string String_ControlOutput_RegularOutput { get { return ResourceManager.GetString("String_ControlOutput_RegularOutput", resourceCulture); } }
        internal static string String_ControlOutput_TrayTitle { get { return ResourceManager.GetString("String_ControlOutput_TrayTitle", resourceCulture); } }
        internal static string String_CreateSite { get { return ResourceManager.GetString("String_CreateSite", resourceCulture); } }
        internal static string String_CurrentValues_ChannelValue { get { return ResourceManager.GetString("String_CurrentValues_ChannelValue", resourceCulture); } }
        internal static string String_CurrentValues_SignalStrength { get { return ResourceManager.GetString("String_CurrentValues_SignalStrength", resourceCulture); } }
        internal static string String_CurrentValues_SignalString { get { return ResourceManager.GetString("String_CurrentValues_SignalString", resourceCulture); } }
        internal static string String_CurrentValues_SubChannelA { get { return ResourceManager.GetString("String_CurrentValues_SubChannelA", resourceCulture); } }
        internal static string String_CurrentValues_SubChannelB { get { return ResourceManager.GetString("String_CurrentValues_SubChannelB", resourceCulture); } }
        internal static string String_Date { get { return ResourceManager.GetString("String_Date", resourceCulture); } }
        internal static string String_DeltaSeries { get { return ResourceManager.GetString("String_DeltaSeries", resourceCulture); } }
        internal static string String_Dialog_Cancel { get { return ResourceManager.GetString("String_Dialog_Cancel", resourceCulture); } }
        internal static string String_Dialog_No { get { return ResourceManager.GetString("String_Dialog_No", resourceCulture); } }
        internal static string String_Dialog_OK { get { return ResourceManager.GetString("String_Dialog_OK", resourceCulture); } }
        internal static string String_Dialog_Yes { get { return ResourceManager.GetString("String_Dialog_Yes", resourceCulture); } }
        internal static string String_DigiChanConfig_PumpRunningTime { get { return ResourceManager.GetString("String_DigiChanConfig_PumpRunningTime", resourceCulture); } }
        internal static string String_DigiChanConfig_PumpRunningTimeA { get { return ResourceManager.GetString("String_DigiChanConfig_PumpRunningTimeA", resourceCulture); } }
        internal static string String_DigiChanConfig_PumpRunningTimeB { get { return ResourceManager.GetString("String_DigiChanConfig_PumpRunningTimeB", resourceCulture); } }
        internal static string String_DigitalChanConfig_ChannelDescription { get { return ResourceManager.GetString("String_DigitalChanConfig_ChannelDescription", resourceCulture); } }
        internal static string String_DigitalChanConfig_CombinationMeter { get { return ResourceManager.GetString("String_DigitalChanConfig_CombinationMeter", resourceCulture); } }
        internal static string String_DigitalChanConfig_CustomSensorProfile { get { return ResourceManager.GetString("String_DigitalChanConfig_CustomSensorProfile", resourceCulture); } }
        internal static string String_DigitalChanConfig_ElectricityMeter { get { return ResourceManager.GetString("String_DigitalChanConfig_ElectricityMeter", resourceCulture); } }
        internal static string String_DigitalChanConfig_GasMeter { get { return ResourceManager.GetString("String_DigitalChanConfig_GasMeter", resourceCulture); } }
        internal static string String_DigitalChanConfig_GeneralContactClosure { get { return ResourceManager.GetString("String_DigitalChanConfig_GeneralContactClosure", resourceCulture); } }
        internal static string String_DigitalChanConfig_HighStateDescription { get { return ResourceManager.GetString("String_DigitalChanConfig_HighStateDescription", resourceCulture); } }
        internal static string String_DigitalChanConfig_LowStateDescription { get { return ResourceManager.GetString("String_DigitalChanConfig_LowStateDescription", resourceCulture); } }
        internal static string String_DigitalChanConfig_TotaliserCalibrationFactor { get { return ResourceManager.GetString("String_DigitalChanConfig_TotaliserCalibrationFactor", resourceCulture); } }
        internal static string String_DigitalChanConfig_TotaliserCalibrationFactorA { get { return ResourceManager.GetString("String_DigitalChanConfig_TotaliserCalibrationFactorA", resourceCulture); } }
        internal static string String_DigitalChanConfig_TotaliserCalibrationFactorB { get { return ResourceManager.GetString("String_DigitalChanConfig_TotaliserCalibrationFactorB", resourceCulture); } }
        internal static string String_DigitalChannel_ChannelHeader { get { return ResourceManager.GetString("String_DigitalChannel_ChannelHeader", resourceCulture); } }
        internal static string String_EditSite_LoggerConnected { get { return ResourceManager.GetString("String_EditSite_LoggerConnected", resourceCulture); } }
        internal static string String_EditSite_LoggerConnectedHeader { get { return ResourceManager.GetString("String_EditSite_LoggerConnectedHeader", resourceCulture); } }
        internal static string String_ErrorDescriptionGPRSTimeSyncEmpty { get { return ResourceManager.GetString("String_ErrorDescriptionGPRSTimeSyncEmpty", resourceCulture); } }
        internal static string String_Error_DriverError { get { return ResourceManager.GetString("String_Error_DriverError", resourceCulture); } }
        internal static string String_Error_DriverErrorHeader { get { return ResourceManager.GetString("String_Error_DriverErrorHeader", resourceCulture); } }
        internal static string String_Error_FailedToExportAlarm { get { return ResourceManager.GetString("String_Error_FailedToExportAlarm", resourceCulture); } }
        internal static string String_Error_ReadbackDates { get { return ResourceManager.GetString("String_Error_ReadbackDates", resourceCulture); } }
        internal static string String_Error_WINSExportFailed { get { return ResourceManager.GetString("String_Error_WINSExportFailed", resourceCulture); } }
        internal static string String_Host_ErrorMessageTitle { get { return ResourceManager.GetString("String_Host_ErrorMessageTitle", resourceCulture); } }
        internal static string String_Installation { get { return ResourceManager.GetString("String_Installation", resourceCulture); } }
        internal static string String_Installation_DigiUpdateRate { get { return ResourceManager.GetString("String_Installation_DigiUpdateRate", resourceCulture); } }
        internal static string String_LoggerErrors { get { return ResourceManager.GetString("String_LoggerErrors", resourceCulture); } }
        internal static string String_LoggerInformation_Notes { get { return ResourceManager.GetString("String_LoggerInformation_Notes", resourceCulture); } }
        internal static string String_LoggerInformation_PhoneNumber { get { return ResourceManager.GetString("String_LoggerInformation_PhoneNumber", resourceCulture); } }
        internal static string String_LoggerInformation_SerialNumber { get { return ResourceManager.GetString("String_LoggerInformation_SerialNumber", resourceCulture); } }
        internal static string String_LoggerInformation_SiteID { get { return ResourceManager.GetString("String_LoggerInformation_SiteID", resourceCulture); } }
        internal static string String_Modem_FTP { get { return ResourceManager.GetString("String_Modem_FTP", resourceCulture); } }
        internal static string String_Modem_FTPPassword { get { return ResourceManager.GetString("String_Modem_FTPPassword", resourceCulture); } }
        internal static string String_Modem_FTPUrl { get { return ResourceManager.GetString("String_Modem_FTPUrl", resourceCulture); } }
        internal static string String_Modem_FTPUsername { get { return ResourceManager.GetString("String_Modem_FTPUsername", resourceCulture); } }
        internal static string String_Modem_ReceiveWindow { get { return ResourceManager.GetString("String_Modem_ReceiveWindow", resourceCulture); } }
        internal static string String_Modem_RecieveInterval { get { return ResourceManager.GetString("String_Modem_RecieveInterval", resourceCulture); } }
        internal static string String_Modem_SMS { get { return ResourceManager.GetString("String_Modem_SMS", resourceCulture); } }
        internal static string String_Modem_SMSAndFTP { get { return ResourceManager.GetString("String_Modem_SMSAndFTP", resourceCulture); } }
        internal static string String_Modem_StandbyWindow { get { return ResourceManager.GetString("String_Modem_StandbyWindow", resourceCulture); } }
        internal static string String_Modem_SyncScriptURL { get { return ResourceManager.GetString("String_Modem_SyncScriptURL", resourceCulture); } }
        internal static string String_Modem_TransmitInterval { get { return ResourceManager.GetString("String_Modem_TransmitInterval", resourceCulture); } }
        internal static string String_Modem_TransmitWindow { get { return ResourceManager.GetString("String_Modem_TransmitWindow", resourceCulture); } }
        internal static string String_MultiProgram { get { return ResourceManager.GetString("String_MultiProgram", resourceCulture); } }
        internal static string String_NetworkTest { get { return ResourceManager.GetString("String_NetworkTest", resourceCulture); } }
        internal static string String_NetworkTest_NoService { get { return ResourceManager.GetString("String_NetworkTest_NoService", resourceCulture); } }
        internal static string String_NetworkTest_PerformingTest { get { return ResourceManager.GetString("String_NetworkTest_PerformingTest", resourceCulture); } }
        internal static string String_NetworkTest_Waiting { get { return ResourceManager.GetString("String_NetworkTest_Waiting", resourceCulture); } }
        internal static string String_OpenPanel { get { return ResourceManager.GetString("String_OpenPanel", resourceCulture); } }
        internal static string String_PrimelogPlus { get { return ResourceManager.GetString("String_PrimelogPlus", resourceCulture); } }
        internal static string String_Properties_Browse { get { return ResourceManager.GetString("String_Properties_Browse", resourceCulture); } }
        internal static string String_Properties_ExportCustomChannelNames { get { return ResourceManager.GetString("String_Properties_ExportCustomChannelNames", resourceCulture); } }
        internal static string String_Properties_ExportEnabled { get { return ResourceManager.GetString("String_Properties_ExportEnabled", resourceCulture); } }
        internal static string String_Properties_ExportLocation { get { return ResourceManager.GetString("String_Properties_ExportLocation", resourceCulture); } }
        internal static string String_Readback_SecondaryData { get { return ResourceManager.GetString("String_Readback_SecondaryData", resourceCulture); } }
        internal static string String_Received { get { return ResourceManager.GetString("String_Received", resourceCulture); } }
        internal static string String_SMS_Message_Received { get { return ResourceManager.GetString("String_SMS_Message_Received", resourceCulture); } }
        internal static string String_SaveDataSiteConflict_RenameSite { get { return ResourceManager.GetString("String_SaveDataSiteConflict_RenameSite", resourceCulture); } }
        internal static string String_SaveDataSiteConflict_SiteLabel { get { return ResourceManager.GetString("String_SaveDataSiteConflict_SiteLabel", resourceCulture); } }
        internal static string String_SerialNumberExists { get { return ResourceManager.GetString("String_SerialNumberExists", resourceCulture); } }
        internal static string String_SignalStrength { get { return ResourceManager.GetString("String_SignalStrength", resourceCulture); } }
        internal static string String_SiteExists { get { return ResourceManager.GetString("String_SiteExists", resourceCulture); } }
        internal static string String_SiteName { get { return ResourceManager.GetString("String_SiteName", resourceCulture); } }
        internal static string String_Status { get { return ResourceManager.GetString("String_Status", resourceCulture); } }
        internal static string String_TestFTP { get { return ResourceManager.GetString("String_TestFTP", resourceCulture); } }
        internal static string String_TestFTP_Failed { get { return ResourceManager.GetString("String_TestFTP_Failed", resourceCulture); } }
        internal static string String_TestFTP_Succeeded { get { return ResourceManager.GetString("String_TestFTP_Succeeded", resourceCulture); } }
        internal static string String_TrayTitle_Channels { get { return ResourceManager.GetString("String_TrayTitle_Channels", resourceCulture); } }
        internal static string String_TrayTitle_Console { get { return ResourceManager.GetString("String_TrayTitle_Console", resourceCulture); } }
        internal static string String_TrayTitle_DigitalEventLogging { get { return ResourceManager.GetString("String_TrayTitle_DigitalEventLogging", resourceCulture); } }
        internal static string String_TrayTitle_LoggerInformation { get { return ResourceManager.GetString("String_TrayTitle_LoggerInformation", resourceCulture); } }
        internal static string String_TrayTitle_Modem { get { return ResourceManager.GetString("String_TrayTitle_Modem", resourceCulture); } }
        internal static string String_TrayTitle_ProgramReadback { get { return ResourceManager.GetString("String_TrayTitle_ProgramReadback", resourceCulture); } }
        internal static string String_UnitAbreviation_Millivolts { get { return ResourceManager.GetString("String_UnitAbreviation_Millivolts", resourceCulture); } }
        internal static string String_UpdateExistingSerialNumber { get { return ResourceManager.GetString("String_UpdateExistingSerialNumber", resourceCulture); } }
        internal static string String_ValidationError_Empty { get { return ResourceManager.GetString("String_ValidationError_Empty", resourceCulture); } }
        internal static string String_ValidationError_InvalidCharactersFound { get { return ResourceManager.GetString("String_ValidationError_InvalidCharactersFound", resourceCulture); } }
        internal static string String_ValidationError_InvalidPhoneNumber { get { return ResourceManager.GetString("String_ValidationError_InvalidPhoneNumber", resourceCulture); } }
        internal static string String_ValidationError_InvalidSelection { get { return ResourceManager.GetString("String_ValidationError_InvalidSelection", resourceCulture); } }
        internal static string String_ValidationError_InvalidURL { get { return ResourceManager.GetString("String_ValidationError_InvalidURL", resourceCulture); } }
        internal static string String_ValidationError_LoggingPeriod { get { return ResourceManager.GetString("String_ValidationError_LoggingPeriod", resourceCulture); } }
        internal static string String_ValidationError_SiteIDMaskMismatch { get { return ResourceManager.GetString("String_ValidationError_SiteIDMaskMismatch", resourceCulture); } }
        internal static string String_ValidationError_StringTooLong { get { return ResourceManager.GetString("String_ValidationError_StringTooLong", resourceCulture); } }
        internal static string String_ValidationErrors { get { return ResourceManager.GetString("String_ValidationErrors", resourceCulture); } }
        internal static string String_XiLogPlus { get { return ResourceManager.GetString("String_XiLogPlus", resourceCulture); } }
    }
}
