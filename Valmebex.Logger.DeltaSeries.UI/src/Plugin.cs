/*
 * Connects a family of data loggers to a host application. Logged readings, events, alarms and
 * signal-strength results arrive through three routes: events raised by a DeltaManager, FTP files
 * passed in through Exec, and Internet SMS messages. Each route builds or reuses a cached
 * DeltaLogger, saves its configuration, and writes the data into the host's DataBase as logging
 * functions and event data. Some data is also exported to files, depending on DeltaSettings.
 * Outgoing command lists are sent by FTP or by SMS. One DeltaUIForm is created lazily and shared
 * by every dialog. Host must be set before Init, and Init must run before anything touches
 * m_Manager.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Collections;
using System.Windows.Forms;
using DalleRex.PlugIn;
using DalleRex.CommonData;
using System.Threading;
using Valmebex.Logger.DeltaSeries.Commands;
using System.IO;
using Valmebex.Logger.DeltaSeries.Additions;
using Valmebex.Logger.DeltaSeries.Fields;
using Valmebex.Utilities;
using System.Net;
using Valmebex.Logger.XiLog.Shared;
using System.Drawing.Drawing2D;
using DalleRex.DataBaseLibrary;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Valmebex.UILibrary.Wpf;
using System.Windows.Threading;
using System.Windows.Media.Animation;
using System.Windows.Controls;
using Valmebex.MVVM;
using System.Windows.Shapes;
using System.Text.RegularExpressions;
using System.Xml;
using Valmebex.Logger.DeltaSeries.UI.View;
using Valmebex.Logger.DeltaSeries.UI.Alarms;

namespace Valmebex.Logger.DeltaSeries.UI
{
    /// <summary>
    /// The plugin interface for the Delta Series.
    /// </summary>
    public class Plugin : IPlugBI, IATSMSClient, IRemoteDatabaseClient
    {
        /// <summary>
        /// Returned as the plugin Name and by GetSMSType, and passed as the sender name in every
        /// SendMessageEventArgs raised by FireMessageForSMSService.
        /// </summary>
        private const string PLUGIN_NAME = "Delta Series";
        /// <summary>
        /// Family identifier. It is stamped on database objects created from FTP files and compared
        /// against LoggerFamily to decide context menus, drag-over acceptance, gap filling and the
        /// getloggerconfig reply.
        /// </summary>
        private const string PLUGIN_ID = "DeltaSeries";

        /// <summary>
        /// Compared with FTPMessage.LoggerType so GotNewFtpFile handles only this family's files.
        /// The same value tags outgoing FTP messages and answers the getftpnames command.
        /// </summary>
        private const string FTP_NAME = "Delta";

        /// <summary>
        /// Static, so one server registered through the remotedatabase command is shared by every
        /// instance of the class.
        /// </summary>
        private static IRemoteDatabaseServer m_RemoteDatabase;

        /// <summary>
        /// Created in Init. Every method that uses it therefore requires Init to have run first.
        /// </summary>
        private DeltaManager m_Manager;
        /// <summary>
        /// Stays null until CreateForm builds it on the UI thread. After that, the same form is
        /// returned for every later request and is used to show dialogs through its control panel
        /// controller.
        /// </summary>
        private DeltaUIForm m_Form;
        private DeltaProperties m_Properties = new DeltaProperties();
        private DeltaSettings m_Settings = new DeltaSettings();
        /// <summary>
        /// Read under m_Lock in ProcessSMSMessage. While it is true, incoming SMS messages are not
        /// processed and the call returns false.
        /// </summary>
        private bool m_Shutdown;
        /// <summary>
        /// Created once in the constructor and reused, so each signal-strength result is appended
        /// to the same list box rather than opening a new window.
        /// </summary>
        private ListMsgBox m_SignalStrengthMessageBox;
        /// <summary>
        /// Set to the FTP source name just before a raw data file is parsed, so ShowErrorMessage
        /// can name the file when DeltaFile raises a header error. No other code sets it.
        /// </summary>
        private string m_currentFileName;

        private PWContextMenuItem[] m_ContextMenuItems;

        /// <summary>
        /// Built on the first read of ToolBars and cached, so the click handler is attached only
        /// once.
        /// </summary>
        private PWToolBar[] m_Toolbars;
        /// <summary>
        /// Set when a local logger is detected. If the main form is not shown yet, MainForm_Shown
        /// reads this flag later and opens the control panel then.
        /// </summary>
        private bool m_ShowControlPanelOnLoad;
        /// <summary>
        /// Set by MainForm_Shown. OnLoggerDetected uses it to decide whether the panel can open at
        /// once or must wait for the main form.
        /// </summary>
        private bool m_MainFormShown;
        private PWMenuItem m_OpenPanelMenuItem;

        private IHostBI m_Host;

        /// <summary>
        /// Subscribes to the static DeltaFile.AddErrorMessage event, so file-header errors from any
        /// parse are reported through this instance. Host is not yet assigned here;
        /// ShowErrorMessage reads it only when the event fires.
        /// </summary>
        public Plugin() 
        {
            DeltaFile.AddErrorMessage += new DeltaFile.HeaderErrorEventHandler(ShowErrorMessage);
            m_SignalStrengthMessageBox = new ListMsgBox(true, Resources.String_CurrentValues_SignalStrength);
        }


        #region Private Methods

        /// <summary>
        /// Runs on a thread-pool thread because ask.Wait blocks until the user answers the dialog,
        /// and the dialog has to be shown while this thread waits.
        /// </summary>
        private void EditConfig(DeltaConfig config)
        {
            ThreadPool.QueueUserWorkItem(delegate(object p)
                {
                    // Refreshes the config's per-channel command version data before the config is
                    // matched to a logger.
                    config.ApplyChannelCommandVersionInfo();
                    DeltaLogger logger = null;
                    // A cached logger is reused and its connection state decides whether to ask. A
                    // logger created from the config counts as not connected, so no question is
                    // asked for it.
                    logger = m_Manager.FindCachedLogger(config.SerialNumber);

                    bool isConnected = false;

                    if (logger == null)
                    {
                        logger = m_Manager.CreateNewLogger(config);
                    }
                    else
                    {
                        isConnected = logger.IsConnected;
                    }

                    // For a connected logger, answering No replaces the logger's state with the
                    // stored configuration. Yes or any other result keeps what the connected
                    // logger holds. The logger is then selected in the panel either way.
                    if (isConnected)
                    {
                        DialogViewModel ask = new DialogViewModel(string.Format(Resources.String_EditSite_LoggerConnected, config.SiteName), Resources.String_EditSite_LoggerConnectedHeader, DialogButtonFactory.GetYesNo());
                     
                        m_Form.ControlPanel.Controller.ShowDialog(ask);
                        ask.Wait();
                        if (DialogResult.No.Equals(ask.Result))
                        {
                            logger.PopulateFromExistingConfig(config);
                        }
                    }

                    if (logger != null)
                    {

                        m_Form.ControlPanel.Controller.SelectLogger(logger);
                    }
                });


        }

        /// <summary>
        /// Apply the current database site id settings to the user interface.
        /// </summary>
        private void ApplySiteIDMask()
        {
            // Does nothing before the form exists. CreateForm calls it once the form is built, and
            // both database events call it again later.
            DataBase database = Host.GetAppInfo().Database as DataBase;

            if (m_Form != null)
            {
                // When masking is disabled the mask is cleared to an empty string, so the
                // controller does not keep an older mask alongside the disabled flag.
                if (database.IsSiteIDMaskEnabled)
                {
                    m_Form.ControlPanel.Controller.SiteIDMask = database.SiteIDMask;
                }
                else
                {
                    m_Form.ControlPanel.Controller.SiteIDMask = string.Empty;
                }

                m_Form.ControlPanel.Controller.IsSiteIDMaskEnabled = database.IsSiteIDMaskEnabled;
            }
        }



        #region Database Actions

        private void SaveLoggerConfig(DeltaConfig config)
        {
            // Copies the serial number and site ID from their nested command values into the
            // top-level config fields, using empty strings for null values. Callers that want a
            // particular serial must therefore set LoggerInformation.SerialNumber, not only
            // SerialNumber, as GotNewFtpFile does.
            if (config.LoggerInformation.SerialNumber.Value != null)
            {
                config.SerialNumber = config.LoggerInformation.SerialNumber.Value;
            }
            else
            {
                config.SerialNumber = string.Empty;
            }

            if (config.FTPFileDetails.SiteID.Value != null)
            {
                config.SiteID = config.FTPFileDetails.SiteID.Value;
            }
            else
            {
                config.SiteID = string.Empty;
            }

            // A null phone number becomes an empty string before the config is written.
            if (config.PhoneNumber == null)
            {
                config.PhoneNumber = "";
            }

            // Every configuration save in this class reaches the database through this method:
            // logged data, alarms, FTP files and the manager's SaveConfig event.
            DataBase database = Host.GetAppInfo().Database as DataBase;

            database.SetConfigData(config);
        }

        private LoggingFunction SaveMinOrMax(ChannelIndex channel, LoggingFunction averageLog, float a_Value, ReadingsTypeEnum a_ReadingType)
        {
            // Any reading type other than Maximum or Minimum produces nothing and returns null.
            if (a_ReadingType != ReadingsTypeEnum.Maximum && a_ReadingType != ReadingsTypeEnum.Minimum)
            {
                return null;
            }

            // Builds a one-value daily record that copies site, units and type from the average
            // record. It is saved to the database straight away, so callers must not add it again.
            LoggingFunction function = new LoggingFunction();

            function.SiteName = averageLog.SiteName;
            function.DataInterval = new TimeSpan(1, 0, 0, 0, 0);
            function.DataUnits = averageLog.DataUnits;
            function.Type = averageLog.Type;
            function.ReadingsType = new ReadingsType(a_ReadingType);
            // Uses the same name format as the average record, so the records share a name and
            // differ only by ReadingsType.
            function.Name = string.Format("{0} {1}", function.Type.Description, channel);

            const int INDEX = 1;

            // The value is stamped at midnight of the day after the average record's start. For
            // example, data starting at 14:30 on one day is stored at 00:00 on the next. The units
            // are those on averageLog at call time, so a later change to the average record's
            // units does not reach this record.
            DateTime transformedInterval = new DateTime(averageLog.DataStart.Year, averageLog.DataStart.Month, averageLog.DataStart.Day, 0, 0, 0).AddDays(INDEX);
            function.AddLoggedDataBlock(transformedInterval, new double[] { a_Value }, function.DataUnits);

            DataBase database = Host.GetAppInfo().Database as DataBase;

            database.AddLoggingFunction(function);

            return function;
        }
        /// <summary>
        /// Overload that assumes litres for the totaliser units.
        /// </summary>
        private void SaveTotaliser(DeltaLogger logger, ChannelIndex channelIndex, LoggingFunction log, long a_lngTotaliser)
        {
            SaveTotaliser(logger, channelIndex, log, a_lngTotaliser, DataUnitsEnum.Litres);
        }
        private LoggingFunction SaveTotaliser(DeltaLogger logger, ChannelIndex channel, LoggingFunction averageLog, long a_lngTotaliser, DataUnitsEnum totaliserUnits)
        {
            // Only a channel whose function type equals Calculated gets a totaliser. Any other
            // type returns null and nothing is stored.
            if (averageLog.Type != LoggingFunctionEnum.Calculated)
            {
                return null;
            }

            LoggingFunction function = new LoggingFunction();

            // The site name comes from the logger's config, not from averageLog. It can therefore
            // differ from the average record when SaveLoggedData has picked a different site name.
            function.SiteName = logger.Config.SiteName;
            function.DataUnits =totaliserUnits;
            function.Type = averageLog.Type;
            function.DataInterval = new TimeSpan(1, 0, 0, 0, 0);

            const int INDEX = 1;

            // Same timestamp rule as SaveMinOrMax: midnight of the day after the average record's
            // start date, holding the single totaliser value.
            DateTime transformedInterval = new DateTime(averageLog.DataStart.Year, averageLog.DataStart.Month, averageLog.DataStart.Day, 0, 0, 0).AddDays(INDEX);
            function.AddLoggedDataBlock(transformedInterval, new double[] { a_lngTotaliser }, function.DataUnits);

            function.Name = string.Format("{0} {1}", function.Type.Description, channel);
            function.ReadingsType = new ReadingsType(ReadingsTypeEnum.Total);
            function.DataUnits = totaliserUnits;
            
            function.Type = averageLog.Type;

            // The totaliser is stored here only for digital channels. For other channel types it
            // is returned unsaved, and the SaveLoggedData that asked for it stores it.
            if (channel.ChannelType == ChannelType.Digital)
            {
                (Host.GetAppInfo().Database as DataBase).AddLoggingFunction(function);
            }
            return function;
        }

        #endregion

        #region Data Transfer

        /// <summary>
        /// Runs only when export is enabled in the settings. A false return from the export call is
        /// reported as an error naming the site and the export location.
        /// </summary>
        private void ExportWINS(XiLogExportSiteData siteData)
        {
            if (m_Settings.IsExportEnabled)
            {
                // The literal first argument is passed unchanged to the export routine along with
                // the site data and the configured location.
                if (!XiLogHostExport.ExportWINS("XiLog+", siteData, m_Settings.ExportLocation))
                {
                    Host.ErrorMessage(true, string.Format(Resources.String_Error_WINSExportFailed, siteData.Name, m_Settings.ExportLocation));
                }
            }
        }

        /// <summary>
        /// Returns the channel's custom name, or an empty string when the channel has no
        /// configuration.
        /// </summary>
        private string GetCustomChannelName(Channel chanConfig, ChannelIndex index)
        {
            if (chanConfig != null && chanConfig != null)
            {
                return chanConfig.CustomName;
            }

            return string.Empty;
        }

        /// <summary>
        /// Save the data logged back in the database.
        /// </summary>
        /// <param name="logger"></param>
        /// <param name="dataFile"></param>
        private void SaveLoggedData(DeltaLogger logger, ReadLogDataFile dataFile, ControlOutputDataFile controlOutputFile)
        {
            // Firstly check to see if the site already exists in the database with a different name.
            // If so ask the user if they'd like to update it or add it as a new site.
 
            string newSiteName = logger.Config.SiteName;
            // Before saving, looks for a database Logger whose name, serial number or phone number
            // matches this logger. Only a serial-number match leads to a question. A site-name or
            // phone match, or no match, saves under the logger's own site name.
            PWObject matchingObject;
            DeltaSaveResponseArgs responseArgs = CheckForDatabaseConflicts(new NewLoggerArguments(logger.Config.SiteName, logger.Config.SerialNumber, logger.Config.PhoneNumber, new LoggerType()), out matchingObject);

            if (matchingObject != null)
            {
                DeltaSaveResponse response = responseArgs.Status;

                // If the serial number wasn't found in the database nothing needs to be changed
                // the configuration will just be saved as a new one.
                if (response == DeltaSaveResponse.SerialNumberExists)
                {
                    
                    string conflictingSiteName = responseArgs.ConflictingSiteName;

                    // If the user has gotten to this stage then they want the same one logger to be mapped two two
                    // different logging locations. Ask the user which one they'd like to update.
                    if (m_Form != null)
                    {
                        // Ask the user if they'd like to update the conflicting logger or create a new site.
                        object renameSite = new object();

                        DialogViewModel ask = new DialogViewModel(Resources.String_UpdateExistingSerialNumber, Resources.String_SerialNumberExists, new DialogCommand(string.Format(Resources.String_SaveDataSiteConflict_RenameSite, conflictingSiteName, logger.Config.SiteName), renameSite), new DialogCommand(string.Format(Resources.String_SaveDataSiteConflict_SiteLabel, conflictingSiteName), conflictingSiteName), new DialogCommand(string.Format(Resources.String_SaveDataSiteConflict_SiteLabel, logger.Config.SiteName), logger.Config.SiteName));

                        m_Form.ControlPanel.Controller.ShowDialog(ask);
                        object result = ask.Wait();

                        // A string result means the user picked one of the two site names, and the
                        // data is written under that name. The marker result instead renames the
                        // existing database object to the logger's name, which newSiteName already
                        // holds.
                        if (result is string)
                        {
                            newSiteName = (string)result;
                        }
                        else if (renameSite.Equals(result))
                        {
                            DataBase db = m_Host.GetAppInfo().Database as DataBase;

                            db.RenamePWObject(matchingObject, logger.Config.SiteName);
                        }
                    }
                }
            }

            // The configuration is saved under logger.Config.SiteName even when the data below is
            // saved under the other site name the user chose.
            SaveLoggerConfig(logger.Config);

            XiLogExportSiteData siteData = new XiLogExportSiteData();
            siteData.Name = newSiteName;
            siteData.Notes = logger.Config.Notes;

            // Control output events are stored before any logged data, under the chosen site name
            // and the file's output index.
            if (controlOutputFile != null)
            {
                SaveControlOutputData(controlOutputFile.Data, controlOutputFile.Index, newSiteName);
            }

            if (dataFile != null)
            {
                // Each data block becomes one average or instant record. A block with a footer
                // also produces minimum, maximum and possibly totaliser records. All of these are
                // collected into one export entry per block.
                foreach (DeltaDataBlock block in dataFile.Datablocks)
                {
                    LoggingFunction averageLog = null;
                    LoggingFunction minimumLog = null;
                    LoggingFunction maximumLog = null;

                    LoggingFunction function = new LoggingFunction();

                    function.SiteName = newSiteName;
                    function.DataUnits = block.Header.UnitsEnumerator.Value;
                    function.DataInterval = TimeIntervalClass.ToTimeSpan(block.Header.Interval);

                    LoggedDataBlock dataBlock = new LoggedDataBlock(function);
                    function.AddLoggedDataBlock(block.StartTime, block.ConvertToDoubles(), block.Header.UnitsEnumerator.Value);

                    function.Type = block.Header.ChannelDescriptionEnum.Value;

                    // Flow rate and level channels are marked as instant readings; every other
                    // channel type is marked as averaged.
                    switch (block.Header.ChannelDescriptionEnum.Value)
                    {
                        case LoggingFunctionEnum.FlowRate:
                        case LoggingFunctionEnum.Level:
                            function.ReadingsType = new ReadingsType(ReadingsTypeEnum.Instant);
                            break;
                        default:
                            function.ReadingsType = new ReadingsType(ReadingsTypeEnum.Average);
                            break;
                    }

                    function.Name = string.Format("{0} {1}", function.Type.Description, block.Channel);

                    if (block.HasFooter)
                    {
                        // Min and max are made before the NotApplicable units fallback below, so
                        // they carry the block's raw units.
                        minimumLog = SaveMinOrMax(block.Channel, function, block.Footer.MinValue, ReadingsTypeEnum.Minimum);
                        maximumLog = SaveMinOrMax(block.Channel, function, block.Footer.MaxValue, ReadingsTypeEnum.Maximum);
                        // averageLog receives the totaliser record, or null for non-Calculated
                        // channels, and is exported below as Total.
                        averageLog = SaveTotaliser(logger, block.Channel, function, block.Footer.Totaliser, block.Footer.TotalUnits);
                    }

                    // A block with no applicable units takes the default units for its function
                    // type, so the saved average record always has real units.
                    if (function.DataUnits.DataUnitsEnum == DataUnitsEnum.NotApplicable)
                    {
                        function.DataUnits = new DataUnitsType(function.Type.GetDefaultUnits());
                    }

                    // Each non-null record is saved on its own, and a database error on one record
                    // does not stop the others. Min, max and a digital channel's totaliser were
                    // saved when they were made.
                    foreach (LoggingFunction func in new LoggingFunction[] { function, block.Channel.ChannelType == ChannelType.Digital ? null : averageLog })
                    {
                        if (func != null)
                        {
                            try
                            {
                                (Host.GetAppInfo().Database as DataBase).AddLoggingFunction(func);
                            }
                            catch (Exception x)
                            {
                                Host.ErrorMessage(x.Message);
                            }
                        }
                    }

                    // Export end time is start plus interval times value count. For example, a
                    // 15-minute interval with 96 values ends 24 hours after the block start.
                    XiLogExportChannelData channelExport = GetChannelExportData(logger.Config, block.Channel, block.StartTime, block.StartTime.AddTicks(TimeIntervalClass.ToTimeSpan(block.Header.Interval).Ticks * block.Values.Count));
                    channelExport.Average = function;
                    channelExport.Minimum = minimumLog;
                    channelExport.Maximum = maximumLog;
                    channelExport.Total = averageLog;
                    channelExport.Type = block.Header.ChannelDescriptionEnum.Value;

                    siteData.Channels.Add(channelExport);
                }

                // Called once per file after all blocks, so a file without data blocks still
                // exports the site with an empty channel list.
                ExportWINS(siteData);

                // Each event stamp holds a time offset from its block's start, which is added to
                // give an absolute time. The raw event state is cast to a change-of-state value.
                foreach (DeltaEventBlock block in dataFile.Eventblocks)
                {
                    ArrayList stamps = new ArrayList();
                    foreach (EventStamp stamp in block.EventStamps)
                    {
                        ChangeOfStateEventState state = (ChangeOfStateEventState)stamp.EventState;
                        ChangeOfStateEventEntry entry = new ChangeOfStateEventEntry(block.StartTime.Add(stamp.Time), state, string.Empty, false);
                        entry.DataBlockType = block.Header.EventType.Value;
                        entry.Channel = block.Channel.ToString();

                        stamps.Add(entry );
                    }

                    // add Channel and Site name to this as SQL logging DB didnt have pointers back to sites
                    EventData eventData = new EventData(stamps, block.Header.EventType.Value, block.Channel.ToString());
                    eventData.SiteName = newSiteName;

                    // add Pulse and Level Constants to Event Data Blocks

                    EventDataBlock datablock = eventData.GetEventDataBlock(block.Header.EventType.Value,  block.Channel.ToString());

                    // Extra header values are attached only to the logging event types listed.
                    // Other event blocks are stored without parameters.
                    if ( datablock != null )
                    {
                        switch(block.Header.EventType.Value)
                        {
                            case EventDataBlockTypes.Logging_Pulse :
                                datablock.AddParameter( "HeightPerTip" , block.Header.EventValue.ToString());
                                break;
                            case EventDataBlockTypes.Logging_LevelPresent :
                                datablock.AddParameter( "FlowRate" , block.Header.EventValue.ToString());
                                datablock.AddParameter( "ActiveHigh" , block.Header.ActiveHigh.Value.ToString());
                                break;
                            case EventDataBlockTypes.Logging_LevelAlarm :
                                datablock.AddParameter( "ActiveHigh" , block.Header.ActiveHigh.Value.ToString());
                                break;
                            
                            default: // not required for non-logging event datablocks.
                                break;
                        }
                    }

                    (Host.GetAppInfo().Database as DataBase).AddEventData(eventData);
                }
            }
        }
        /// <summary>
        /// Saves one decoded binary SMS message under the logger's own site name, with no conflict
        /// check. Minimum and maximum are taken from the range of the received values, and a
        /// totaliser is added only for message code 243 when one is present.
        /// </summary>
        private void SaveLoggedData(DeltaLogger logger, DeltaSMS._10BitMessage smsMessage)
        {
            DataBase database = Host.GetAppInfo().Database as DataBase;

            LoggingFunction function = new LoggingFunction();

            function.SiteName = logger.Config.SiteName;
            function.DataUnits = smsMessage.ChannelUnits;
            function.DataInterval = TimeIntervalClass.ToTimeSpan(smsMessage.Interval);

            new LoggedDataBlock(function);

            function.AddLoggedDataBlock(smsMessage.TimeStamp, smsMessage.DataValues, smsMessage.ChannelUnits);
           

            function.Type = smsMessage.ChannelType;
            function.ReadingsType = new ReadingsType(ReadingsTypeEnum.Average);
            function.Name = string.Format("{0} {1}", function.Type.Description, smsMessage.ChannelNumber);
           
            SaveLoggerConfig(logger.Config);

            // SaveMinOrMax adds its function to the database itself.
            LoggingFunction minimum = SaveMinOrMax(smsMessage.ChannelNumber, function, Convert.ToSingle(function.RangeMin), ReadingsTypeEnum.Minimum);
            LoggingFunction maximum = SaveMinOrMax(smsMessage.ChannelNumber, function, Convert.ToSingle(function.RangeMax), ReadingsTypeEnum.Maximum);

            database.AddLoggingFunction(function);

            LoggingFunction totaliser = null;

            // Both conditions must hold. SaveTotaliser can still return null when the channel type
            // is not Calculated.
            if (((int)smsMessage.MessageCode == 243)
                && smsMessage.HasTotaliser)
            {
                totaliser = SaveTotaliser(logger, smsMessage.ChannelNumber, function, smsMessage.TotaliserValue, smsMessage.TotaliserUnits);
                // SaveTotaliser stores only a digital channel's totaliser; the others are stored here.
                if (totaliser != null && smsMessage.ChannelNumber.ChannelType != ChannelType.Digital)
                {
                    database.AddLoggingFunction(totaliser);
                }
            }

            // End time is the timestamp plus interval times value count. For example, a 60-minute
            // interval with 4 values ends 4 hours later. Rebuilding the DateTime from ticks gives
            // it an unspecified Kind.
            DateTime end = new DateTime(smsMessage.TimeStamp.AddTicks(function.DataInterval.Ticks * smsMessage.DataValues.Length).Ticks);

            XiLogExportSiteData siteData = new XiLogExportSiteData();
            siteData.Name = function.SiteName;
            siteData.Notes = logger.Config.Notes;

            XiLogExportChannelData channelExport = GetChannelExportData(logger.Config, smsMessage.ChannelNumber, smsMessage.TimeStamp, end);
            channelExport.Average = function;
            channelExport.Total = totaliser;
            channelExport.Minimum = minimum;
            channelExport.Maximum = maximum;

            channelExport.Type = function.Type;
            siteData.Channels.Add(channelExport);
            // Exported at once, one channel per message. SaveLoggedData for files instead exports
            // once after all blocks.
            ExportWINS(siteData);
        }
        private XiLogExportChannelData GetChannelExportData(DeltaConfig config, ChannelIndex exportIndex, DateTime start, DateTime end)
        {
            // The config's channel settings for this index supply the custom name and the digital
            // calibration.
            Channel chanConfig = config.FindChannel(exportIndex);

            XiLogExportChannelData channelExport = new XiLogExportChannelData(start, end);
            channelExport.DetailedTime = true;
            channelExport.Channel = exportIndex.ToString();
            channelExport.OutputCalibration = false;

            // The custom channel name is copied only when the settings ask for it. Otherwise
            // CustomDataTypeString keeps its default.
            if (m_Settings.ExportCustomChannelNames)
            {
                channelExport.CustomDataTypeString = GetCustomChannelName(chanConfig, exportIndex);
            }

            // Only digital channels output a calibration. Sub-channel A or a single sub-channel
            // uses the FCALA value, and sub-channel B uses FCALB. Any other sub-channel still sets
            // OutputCalibration but leaves Calibration at its default.
            if (chanConfig != null && chanConfig is DigitalChannel)
            {
                DigitalChannel dChan = chanConfig as DigitalChannel;

                if (exportIndex.SubChannel == SubChannel.ChannelA || exportIndex.SubChannel == SubChannel.SingleSubChannel)
                {
                    channelExport.Calibration = Convert.ToDouble(dChan.DigitalCommand.FCALA.Value);
                }
                else if (exportIndex.SubChannel == SubChannel.ChannelB)
                {
                    channelExport.Calibration = Convert.ToDouble(dChan.DigitalCommand.FCALB.Value);
                }
                channelExport.OutputCalibration = true;
            }
            return channelExport;
        }
        private void SaveSignalStrength(DeltaLogger logger, SignalStrengthResults results)
        {
            EventData eventdata = new EventData();

            ArrayList signalResults = new ArrayList();

            // The event time is the date from StartDate plus the time of day from StartTime. The
            // results' text form becomes the event text.
            SystemEventEntry entry = new SystemEventEntry(results.StartDate.Value.Add(results.StartTime.Value.TimeOfDay), SystemEventState.SignalStrength, results.ToString());
            entry.AlarmMsg = "Test Message";
            signalResults.Add(entry);

            // add Channel and Site name to this as SQL logging DB didnt have pointers back to sites
            eventdata = new EventData(signalResults, EventDataBlockTypes.SystemEvent, string.Empty);
            eventdata.SiteName = logger.Config.SiteName;

            (Host.GetAppInfo().Database as DataBase).AddEventData(eventdata);
        }
        #endregion

        /// <summary>
        /// Must run on the UI thread; m_Manager_LocalLoggerDetected marshals it there. If the main
        /// form is not shown yet, only the flag is set and MainForm_Shown opens the panel later.
        /// </summary>
        private void OnLoggerDetected(object sender, ConnectionChangedEventArgs e)
        {
            m_ShowControlPanelOnLoad = true;

            if (m_MainFormShown)
            {
                ShowControlPanel();
            }
        }

        #region FTP and Internet SMS Data Receive

        /// <summary>
        /// Runs on a thread-pool thread queued by the newftpfile command. It finds or creates the
        /// database site and the cached logger for the file's serial number, saves the config,
        /// reports receipt, and then dispatches on the file's data type. Any exception is reported
        /// with the message details.
        /// </summary>
        void GotNewFtpFile(FTPMessage details)
        {
            try
            {
                // Locking the message object serializes this handler against any other code that
                // locks the same FTPMessage instance.
                lock (details)
                {
                    // details.DataType not necesarily populated yet..
                    if (details.LoggerType == FTP_NAME)
                    {
                        // The same two prefixes as the gap-fill requests in SendFillGapsMessages.
                        // A fixed first entry is followed by each detail from the message, each
                        // ending in a comma, and the whole string is parsed as a single details
                        // command.
                        FTPFileDetails fileDetails = new FTPFileDetails("#", "d");
                        string strDetails = "dFRD=config\\details.txt,";
                        details.Details.ForEach(delegate(string detail) { strDetails += detail + ","; });
                        fileDetails.Parse(strDetails);
                        // When the message carries no details, the parsed site name and site ID
                        // are ignored. The serial number is then used as the site name and the
                        // site ID is left empty.
                        bool overridesDetailsFile = details.Details.Count > 0;

                        DataBase database = m_Host.GetAppInfo().Database as DataBase;

                        DeltaLogger ftpLogger = m_Manager.FindCachedLogger(details.SerialNumber);
                        // The site is looked up by serial number first, then by the parsed site
                        // name (only when details exist), and finally by treating the serial
                        // number as an object name.
                        PWObject ftpPWObject = database.Manager.LookUpSerialNumberSite(details.SerialNumber);

                        if ( ftpPWObject == null )
                        {
                            // 1.6.40 site name may differ between filename and root name now in details.txt file, so look up via root name first
                            if ( overridesDetailsFile)
                            {
                                ftpPWObject = database.Manager.FindObject(fileDetails.SiteName.Value,
                                                               ObjectType.Logger,
                                                               database.RootPWObject,
                                                               false); 
                            }
                        }
                        if ( ftpPWObject == null )
                        {
                            // 1.6.40 use serial number as match also
                            ftpPWObject = database.Manager.FindObject(details.SerialNumber,
                                                               ObjectType.Logger,
                                                               database.RootPWObject,
                                                               false);  
                        }


                        // An empty parsed site name falls back to the serial number.
                        string newSiteName = string.IsNullOrEmpty(fileDetails.SiteName.Value) ? details.SerialNumber : fileDetails.SiteName.Value;

                        // With no matching site, a new Logger object is added under the root and
                        // tagged with this plugin's family, so later context menus and drags
                        // recognise it.
                        if (ftpPWObject == null)
                        {
                            if (overridesDetailsFile)
                            {
                                ftpPWObject = database.AddPWObject(newSiteName, ObjectType.Logger, database.RootPWObject);
                            }
                            else
                            {
                                ftpPWObject = database.AddPWObject(details.SerialNumber, ObjectType.Logger, database.RootPWObject);
                            }

                            ftpPWObject.SerialNumber = details.SerialNumber;
                            ftpPWObject.SiteID = overridesDetailsFile ? fileDetails.SiteID.Value : "";
                            ftpPWObject.Name = overridesDetailsFile ? newSiteName : details.SerialNumber;
                            ftpPWObject.LoggerFamily = PLUGIN_ID;
                        }
                        else
                        {
                            string oldSiteName = ftpPWObject.Name;
                            // Computed before the serial number is overwritten. Together with a
                            // name change it triggers a rename, but only when details exist. For
                            // example, a stored name "A" with details naming "B" is renamed to
                            // "B".
                            bool siteModified = ((ftpPWObject.SerialNumber != details.SerialNumber) || (ftpPWObject.SiteID != fileDetails.SiteID.Value));

                            ftpPWObject.SerialNumber = details.SerialNumber;

                            if (overridesDetailsFile)
                            {
                                ftpPWObject.SiteID = fileDetails.SiteID.Value;
                            }

                            if (overridesDetailsFile)
                            {
                                if ((oldSiteName != newSiteName) || (siteModified))
                                {
                                    database.RenamePWObject(ftpPWObject, newSiteName);
                                }
                            }
                        }

                        // An uncached logger is built from the site's stored config. If there is
                        // none, a default config is filled with the same site name, site ID and
                        // serial rules used for the new object above.
                        if (ftpLogger == null)
                        {
                            ftpLogger = new DeltaLogger();

                            DeltaConfig config = (DeltaConfig)database.GetConfigData(ftpPWObject, typeof(DeltaConfig));

                            if (config == null)
                            {
                                config = new DeltaConfig();

                                config.SiteName = overridesDetailsFile ? newSiteName : details.SerialNumber;
                                config.SiteID = overridesDetailsFile ? fileDetails.SiteID.Value : "";
                                config.SerialNumber = details.SerialNumber;
                                config.LoggerInformation.SerialNumber.Value = details.SerialNumber;
                            }

                            ftpLogger.PopulateFromExistingConfig(config);
                        }


                        // Details in the message override the config even for a cached logger, and
                        // both serial-number fields are set so SaveLoggerConfig keeps them in
                        // step.
                        if (overridesDetailsFile)
                        {
                            ftpLogger.Config.SiteName = newSiteName;
                            ftpLogger.Config.SiteID = fileDetails.SiteID.Value;
                            ftpLogger.Config.SerialNumber = details.SerialNumber;
                            ftpLogger.Config.LoggerInformation.SerialNumber.Value = details.SerialNumber;
                        }

                        SaveLoggerConfig(ftpLogger.Config);

                        // The logger is handed to the cache on every file, whether it was found
                        // there or just built.
                        m_Manager.AddLoggerToCache(ftpLogger);

                        Host.Message(string.Format("{0}: {1} {2}", ftpPWObject.Name, details.Source, Resources.String_Received));

                        switch (details.DataType)
                        {
                            case FTPMessage.FtpDataType.RawData:

                                ReadLogDataFile logFile = new ReadLogDataFile(details.Destination);
                                List<byte> messageBytes = new List<byte>();
                                messageBytes.AddRange(details.ByteContent);
                                // Set before parsing so a header error raised during the DeltaFile
                                // construction can name this file.
                                m_currentFileName = details.Source;
                                logFile.SetDataBlocks(new DeltaFile(messageBytes, details.Size));

                                // FTP raw data carries no control output file, so that part of
                                // SaveLoggedData is skipped.
                                SaveLoggedData(ftpLogger, logFile, null);

                                break;
                            case FTPMessage.FtpDataType.Alarms:
                            case FTPMessage.FtpDataType.ControlOutput:

                                // Alarm and control output files share one handler. The prefix
                                // carried on the message is passed as the alarm type.
                                SaveAlarmData(details, ftpLogger, details.AlarmPrefix);

                                break;
                            case FTPMessage.FtpDataType.Signal:

                                List<byte> signalStrengthString = new List<byte>();
                                signalStrengthString.AddRange(details.ByteContent);

                                // The handler is attached only while this one response is
                                // processed, so any signal-strength result it yields is shown in
                                // the list box. Removing a new delegate with the same target and
                                // method detaches the one added above.
                                ftpLogger.SignalStrengthResults += new DeltaLogger.SignalStrengthResultsHandler(remoteLogger_SignalStrengthResults);

                                ftpLogger.ProcessIncomingCommand(DeltaFile.BytesToString(signalStrengthString));

                                ftpLogger.SignalStrengthResults -= new DeltaLogger.SignalStrengthResultsHandler(remoteLogger_SignalStrengthResults);
                                break;
                            default:
                                // Other files are processed only when their source path matches
                                // the remote configuration file pattern, compared
                                // case-insensitively.
                                Regex regex = new Regex(@"global_outbox/Delta_[0-9]+_CONFIG_(?:CURRENT|NV)(\(.+\))?.txt", RegexOptions.IgnoreCase);

                                if (regex.IsMatch(details.Source))
                                {
                                    ProcessRemoteSetupFTPFile(ftpLogger, details);
                                }
                                break;
                        }
                    }
                }
            }
            catch (Exception fileException)
            {
                Host.ErrorMessage(string.Format("{0} : {1} \r\n{2}", "FTP Receive Error", details, fileException.Message));
            }
        }

        /// <summary>
        /// Replays each line of a configuration file as an incoming command on the logger, then
        /// saves the config. Reading stops at the first empty line as well as at the end of the
        /// content.
        /// </summary>
        private void ProcessRemoteSetupFTPFile(DeltaLogger logger, FTPMessage message)
        {
            bool layoutInvolved = false;

            using (StringReader reader = new StringReader(message.Content))
            {
                string incomingLine = string.Empty;

                while (!string.IsNullOrEmpty( incomingLine = reader.ReadLine()))
                {
                    DeltaCommand dummy = null;
                    // The parsed command is returned through the ref argument. A LoggerInformation
                    // command means the channel layout may have changed.
                    logger.ProcessIncomingCommand(incomingLine, true, ref dummy, false);

                    if (dummy is LoggerInformation)
                    {
                        layoutInvolved = true;
                    }
                }
            }

            logger.RequestSaveConfig();

            // When layout information arrived, the channel layout is rebuilt and the config is
            // saved a second time so the stored copy includes the rebuilt layout.
            if (layoutInvolved)
            {
                // refresh channel layout to be sure.
                logger.Config.RefreshChannelLayout();
                logger.RequestSaveConfig();
            }
        }

        /// <summary>
        /// Saves out the Logger Alarm Data.
        /// </summary>
        /// <param name="details">The details file</param>
        void SaveAlarmData(FTPMessage details, DeltaLogger ftpLogger, string alarmType)
        {
            // there are 2 ways an alarm can be read in at the moment.
            // 1. by SMS we are provided with a byte array[] and we need to decode into a string
            // 2. by email were provide a string.

            if ( details.ByteContent != null && details.ByteContent.Length > 0 )
            {
                // Raw bytes take precedence. The string content is used only when there are no
                // bytes, and a message with neither saves nothing.
                SaveAlarmData(details.ByteContent, ftpLogger, alarmType);

                return;
            }
            else if ( details.Content != null )
            {
                SaveAlarmDataString(details.Content, ftpLogger, alarmType);
            }
        }

        /// <summary>
        /// Splits the raw bytes into lines ending in carriage return or line feed, and saves each
        /// line as a separate alarm.
        /// </summary>
        void SaveAlarmData(byte[] ByteMessage, DeltaLogger a_Logger, string alarmType)
        {
            List<byte> Decoded7BitArray = new List<byte>();
            Decoded7BitArray.AddRange(ByteMessage);

            for (int i = 0; i < Decoded7BitArray.Count; i++)
            {
                // The helper moves i forward through ref, so each pass starts from the position
                // the previous line left behind. Any empty pieces are passed on too and fail to
                // parse later.
                string alarmString = DeltaFile.BytesToString(Decoded7BitArray, ref i, new char[2] { '\r', '\n' });

                SaveAlarmDataString(alarmString, a_Logger, alarmType);
            }
        }

        void SaveAlarmDataString(string alarmString, DeltaLogger a_Logger, string alarmType)
        {
            // The config is saved for every string, including one that parses as neither kind of
            // alarm.
            SaveLoggerConfig(a_Logger.Config);

            ArrayList saveStamps = new ArrayList();
            SystemEventEntry alm = null;

            AlarmMessage alarm = new AlarmMessage(alarmType);
            ControlOutputAlarm coalarm = new ControlOutputAlarm();

            // An alarm message is tried first and a control output alarm second; the first
            // successful parse decides the event state and text. Either one is also shown to the
            // user with a day/month/year timestamp.
            if (alarm.Parse(alarmString))
            {
                alm = new SystemEventEntry(alarm.AlarmDateTime, SystemEventState.AlarmRelease, alarm.AlarmString);
                Host.ErrorMessage(true, alarm.AlarmDateTime.ToString("dd/MM/yy HH:mm:ss") + " " + alarm.AlarmString);
            }
            else if (coalarm.Parse(alarmString))
            {
                alm = new SystemEventEntry(coalarm.Timestamp, SystemEventState.MiscEventOccurred, coalarm.Description.Value);
                Host.ErrorMessage(true, coalarm.Timestamp.ToString("dd/MM/yy HH:mm:ss") + " " + coalarm.Description.Value);
            }

            // Only a parsed alarm becomes a stored system event and an exported alarm file. Export
            // receives the original unparsed string.
            if (alm != null)
            {
                saveStamps.Add(alm);

                // add Channel and Site name to this as SQL logging DB didnt have pointers back to sites
                EventData eventdata = new EventData(saveStamps, EventDataBlockTypes.SystemEvent, string.Empty);
                eventdata.SiteName = a_Logger.Config.SiteName;

                (Host.GetAppInfo().Database as DataBase).AddEventData(eventdata);

                ExportAlarmData(eventdata, alarmString);
            }
        }

        void SaveControlOutputData(string controlOutput, DeltaLogger logger)
        {
        }

        void SaveControlOutputData(FTPMessage controlOutput, DeltaLogger logger)
        {


        }

        void SaveControlOutputData(IEnumerable<ControlOutputEvent> events, int outputIndex, string siteName)
        {
            ArrayList saveStamps = new ArrayList();

            // Each control output event becomes one system event entry carrying its description.
            // All of them are stored in one event data set whose channel is the output index.
            foreach (ControlOutputEvent evt in events)
            {
                saveStamps.Add(new SystemEventEntry(evt.Timestamp, SystemEventState.MiscEventOccurred) { AlarmMsg = evt.Description });
            }

            // add Channel and Site name to this as SQL logging DB didnt have pointers back to sites
            EventData eventdata = new EventData(saveStamps, EventDataBlockTypes.SystemEvent, outputIndex.ToString());
            eventdata.SiteName = siteName;

            (Host.GetAppInfo().Database as DataBase).AddEventData(eventdata);
        }

        /// <summary>
        /// Shows the error message provided.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void ShowErrorMessage(object sender, EventArgs e)
        {
            // Uses the sender's text as the message and appends the source of the most recent raw
            // FTP file, which may belong to an earlier file.
            Host.ErrorMessage(true, string.Format("{0}\n{1}", sender.ToString(), m_currentFileName));
        }

        /// <summary>
        /// Call back for when an Internet SMS is received
        /// </summary>
        /// <param name="message">The contents of the incoming Internet SMS</param>
        void ProcessNewInternetSMS(InternetMessage message)
        {
            // Matches the SMS to a site and a logger, then handles it as an alarm, a command
            // response or binary data. Any exception is reported and not rethrown.
            try
            {
                DataBase database = m_Host.GetAppInfo().Database as DataBase;

                // step1: is there a logging site for this data?
                DeltaLogger remoteLogger = m_Manager.FindCachedLogger(message.InternationalPhoneNumber);

                PWObject[] pwObjects = (PWObject[])database.Manager.LookUpPhoneNumberSites(message.PhoneNumber).ToArray(typeof(PWObject));

                PWObject smsRemote = null;

                // When several sites share the number, the first one returned is used.
                if (pwObjects.Length > 0)
                {
                    smsRemote = pwObjects[0];
                }

                // there is not so add a dummy one to the DB
                if (smsRemote == null)
                {
                    if (remoteLogger == null)
                    {
                        remoteLogger = new DeltaLogger();

                        DeltaConfig config = new DeltaConfig();
                        config.SiteName = message.LocalPhoneNumber;
                        config.HostBlock.PhoneNumber.Value = message.LocalPhoneNumber;

                        remoteLogger.PopulateFromExistingConfig(config);                        
                    }

                    smsRemote = database.AddPWObject(message.LocalPhoneNumber, ObjectType.Logger, database.RootPWObject);
                }

                // instantiate database info into a logger 
                if (remoteLogger == null)
                {
                    // Loads the site's stored configuration into a new logger and caches it, so
                    // later messages from the same number reuse it.
                    remoteLogger = new DeltaLogger();

                    remoteLogger.PopulateFromExistingConfig((DeltaConfig)database.GetConfigData(smsRemote, typeof(DeltaConfig)));
                    m_Manager.AddLoggerToCache(remoteLogger);
                }

                string alarmType;

                // Alarm responses are saved from the raw bytes when present, split into lines, and
                // otherwise from the text.
                if (DeltaSMS.IsAlarmResponse(message.Message, out alarmType))		// Start of a low-flow event or alarm message
                {
                    if (message.ReceiveRawMessage != null && message.ReceiveRawMessage.Length > 0)
                    {
                        SaveAlarmData(message.ReceiveRawMessage, remoteLogger, alarmType);

                    }
                    else //shouldn't ever run but who knows.
                    {
                        SaveAlarmDataString(message.Message, remoteLogger, alarmType);
                    }
                }
                else if (DeltaSMS.IsCommandResponse(message.Message, remoteLogger)) // Command response SMS
                {
                    // The signal-strength handler is attached only for this response. The config
                    // is then saved, because a command response may have changed it.
                    remoteLogger.SignalStrengthResults += new DeltaLogger.SignalStrengthResultsHandler(remoteLogger_SignalStrengthResults);

                    remoteLogger.ProcessIncomingCommand(message.Message);

                    remoteLogger.SignalStrengthResults -= new DeltaLogger.SignalStrengthResultsHandler(remoteLogger_SignalStrengthResults);

                    remoteLogger.RequestSaveConfig();
                }
                else if (DeltaSMS.IsBinaryResponse(message.ReceiveRawMessage)) // Binary SMS 
                {
                    // A binary SMS can decode to several messages. Each is announced to the host
                    // and saved separately through the SMS overload of SaveLoggedData.
                    List<DeltaSMS._10BitMessage> decodedMessages = DeltaSMS.DecodeSMS(message.ReceiveRawMessage);
                    
                    if (decodedMessages.Count > 0)
                    {
                        foreach (DeltaSMS._10BitMessage newMessage in decodedMessages)
                        {
                            string recievedMessage = string.Format("{0} {1} : {2}", remoteLogger.Config.SiteName, Resources.String_SMS_Message_Received, newMessage.TimeStamp.ToShortDateString());

                            Host.InternetMessage(recievedMessage);

                            SaveLoggedData(remoteLogger, newMessage);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Host.ErrorMessage(string.Format("{0} : {1}", "Internet SMS Receive Error", e.Message));
            }
        }

        void remoteLogger_SignalStrengthResults(DeltaLogger remoteLogger, SignalStrengthResults signalResults)
        {
            // Marshals to the UI thread with BeginInvoke, which does not wait. The caller can
            // therefore detach its handler straight after raising the event without blocking.
            if (m_Host.MainForm.InvokeRequired)
            {
                SignalResultsDelegate d = new SignalResultsDelegate(remoteLogger_SignalStrengthResults);
                m_Host.MainForm.BeginInvoke(d, new object[] { remoteLogger, signalResults });
                return;
            }

            // Builds three lines: date and time, then site name with the percentage, then the
            // status text from the results.
            string display = string.Format("{0}: {1} {2}\n{3}: {4}, {5}: {6}\n{7}: {8}",
                                            Resources.String_Date,
                                            signalResults.StartDate.Value.ToShortDateString(),
                                            signalResults.StartTime.Value.ToShortTimeString(),
                                            Resources.String_SiteName,
                                            remoteLogger.Config.SiteName,
                                            Resources.String_SignalStrength,
                                            string.Format(Resources.String_CurrentValues_SignalString, signalResults.Percentage),
                                            Resources.String_Status,
                                            signalResults.GetSignalStrengthMessage());

            m_SignalStrengthMessageBox.AddMsg(display);
            m_SignalStrengthMessageBox.Show();
        }

        #endregion

        void LogErrors(DeltaLogger deltaLogger, List<EventReport> list)
        {
            // Only the reports kept by the controller's filter are shown. Each appears as a
            // separate host error message titled with the site name.
            foreach (EventReport report in DeltaControlPanelController.FilterErrors(list))
            {
                Host.ErrorMessage(false, string.Format(Resources.String_Host_ErrorMessageTitle, deltaLogger.Config.Name.SiteName, report.ReportText));
                
            }
        }

        /// <summary>
        /// Determines whether the specified site name exists within the database, and if the logger's existing site name has been updated.
        /// </summary>
        /// <param name="newLoggerArgs"></param>
        /// <returns></returns>
        public DeltaSaveResponseArgs CheckForDatabaseConflicts(NewLoggerArguments newLoggerArgs)
        {
            // Same check, with the matching database object discarded.
            PWObject matchingObject;
            return CheckForDatabaseConflicts(newLoggerArgs, out matchingObject);
        }

        /// <summary>
        /// Determines whether the specified site name exists within the database, and if the logger's existing site name has been updated.
        /// </summary>
        /// <param name="newLoggerArgs"></param>
        /// <returns></returns>
        public DeltaSaveResponseArgs CheckForDatabaseConflicts(NewLoggerArguments newLoggerArgs, out PWObject matchingObject)
        {          
            // Walks the database objects and tests each Logger against the new logger's details.
            // Within one object the checks run in the order site name, serial number, phone
            // number, all compared case-insensitively, and the first that hits sets the response.
            DataBase database = m_Host.GetAppInfo().Database as DataBase;

            DeltaSaveResponseArgs returnArgs = null;

            matchingObject = (PWObject)database.RecurseObjects(new RecurseObjectsHandler(
                delegate(PWObject obj, object userData, bool startAndEnd)
                {               
                    if (obj.DataObjectType == ObjectType.Logger)
                    {
                        if (obj.Name.Equals(newLoggerArgs.SiteName, StringComparison.OrdinalIgnoreCase))
                        {                           
                            returnArgs = new DeltaSaveResponseArgs(DeltaSaveResponse.SiteNameExists, obj.Name);
                            return obj;
                        }
                        if (obj.SerialNumber.Equals(newLoggerArgs.SerialNumber, StringComparison.OrdinalIgnoreCase))
                        {
                            returnArgs = new DeltaSaveResponseArgs(DeltaSaveResponse.SerialNumberExists, obj.Name);
                            return obj;
                        }
                        // The phone number is compared only when the logger type reports a modem.
                        if ( newLoggerArgs.LoggerType.HasModem && obj.PhoneNumber.Equals(newLoggerArgs.PhoneNumber, StringComparison.OrdinalIgnoreCase))
                        {
                            returnArgs = new DeltaSaveResponseArgs(DeltaSaveResponse.PhoneNumberExists, obj.Name);
                            return obj;
                        }
                    }
                    return null;
                }));
            if (returnArgs != null)
            {
                return returnArgs;
            }

            // When no callback recorded a match, the response is None with an empty conflicting
            // name.
            return new DeltaSaveResponseArgs(DeltaSaveResponse.None, string.Empty);
        }

        #region Private Methods

        
        private bool IsInternetSMSEnabled()
        {
            // Asks the Internet SMS plugin through the host. The result is true only when the call
            // succeeds and the first returned command's ArgOut is true.
            PlugCmd Cmd = new PlugCmd(this, "InternetSMSPlugIn", "isinternetsmsenabled", null);
            ArrayList pluginPlugCommandArray = new ArrayList();
            if (Host.ExecuteReturn(Cmd, out pluginPlugCommandArray))
            {
                if ((bool)(pluginPlugCommandArray[0] as PlugCmd).ArgOut)
                {
                    return true;
                }
            }
            return false;
        }

        private System.Drawing.Image GetIcon(int width, int height)
        {
            System.Windows.Application app = System.Windows.Application.Current;
            ResourceDictionary dictionary = new ResourceDictionary();
            dictionary.Source = new Uri("/WPFResources/Logo.xaml", UriKind.Relative);
            object logo = dictionary["XiLogPlusLogo"];

            Rectangle r = new Rectangle();
            r.Width = width;
            r.Height = height;
            r.Stroke = null;
            r.Fill = System.Windows.Media.Brushes.Blue;

            r.Measure(new System.Windows.Size(double.PositiveInfinity, double.PositiveInfinity));

            r.Arrange(new Rect(0, 0, r.DesiredSize.Width, r.DesiredSize.Height)); 

            System.IO.MemoryStream stream = new System.IO.MemoryStream();
            RenderTargetBitmap bmp = r.RenderToBitmap();
            
            BitmapFrame m_FrameToSave = BitmapFrame.Create(bmp);
            PngBitmapEncoder m_Encoder = new PngBitmapEncoder();
            m_Encoder.Frames.Add(m_FrameToSave);
            m_Encoder.Save(stream);

            System.IO.FileStream fs = new System.IO.FileStream(Environment.GetFolderPath(Environment.SpecialFolder.Desktop) + "\\bitmap1.bmp", System.IO.FileMode.Create);
            PngBitmapEncoder fileEncoder = new PngBitmapEncoder();
            fileEncoder.Frames.Add(m_FrameToSave);
            fileEncoder.Save(fs);
            fs.Close();

            System.Drawing.Bitmap drawingBitmap = new System.Drawing.Bitmap(stream);
            drawingBitmap.Save(Environment.GetFolderPath(Environment.SpecialFolder.Desktop) + "\\bitmap2.bmp");

            stream.Close();
            return new System.Drawing.Bitmap(16, 16);
        }


        private void ShowControlPanel()
        {
            // Re-posts itself to the UI thread and returns. On the UI thread it asks the host to
            // open this plugin's form 0 with no data.
            if (Host.MainForm.InvokeRequired)
            {
                Host.MainForm.BeginInvoke(new ShowControlPanelDelegate(ShowControlPanel));
                return;
            }

            m_Host.CreatePlugInForm(this, 0, null, 0);
        }

        #region SMS Messages

        /// <summary>
        /// For each gap, builds one history request per interval returned by SplitToIntervals and
        /// sends the batch to the site's phone number. result is overwritten for every gap, so the
        /// value returned is that of the last gap's send. An empty gap list returns true with no
        /// messages counted.
        /// </summary>
        private bool SendFillGapsMessages(PWObject selectedSite, List<Gaps> selectedGaps, out int iMessagesSent)
        {
            bool result = true;
          
            iMessagesSent =0;
            foreach (Gaps gap in selectedGaps)
            {
                //convert this gap into a series of interval history requests 
                List<string> strSMS = new List<string>();
                RetrieveSMSData data = new RetrieveSMSData(ChannelIndex.FromString(gap.Channel), "#","d");
                
                foreach(DateTime date in gap.SplitToIntervals())
                {
                    // Each request carries the interval's calendar date in Date and the full
                    // timestamp in Time.
                    data.Date.Value = date.Date;
                    data.Time.Value = date;
                    strSMS.Add(data.ToString());
                    iMessagesSent++;
                }
                
                try
                {
                  
                    result = FireMessageForSMSService(strSMS, selectedSite.PhoneNumber);

                }
                catch 
                {
                    // A failed send sets the count back to zero, including messages counted for
                    // earlier gaps; later gaps then count from zero again.
                    result = false;
                    iMessagesSent = 0;
                }
            }
            return result;
        }

        private bool VerifyMessage(InternetMessage message)
        {
            //Create a new command object and try to parse the message.
            NewLoggerArguments args = new NewLoggerArguments();
            // A fresh logger of one fixed type is made only so the command-response parser has a
            // logger to test the text against.
            args.LoggerType = LoggerType.XiLogTypes[(int)XiLogTypes.RemoteOne];

            // The message is accepted when any of the three parsers recognises it.
            return DeltaSMS.IsCommandResponse(message.Message, m_Manager.CreateNewLogger(args), true)
                || DeltaSMS.IsBinaryResponse(message.ReceiveRawMessage)
                || DeltaSMS.IsAlarmResponse(message.Message);
        }

        #endregion

        private void ExportToXiLogHostFormat(XiLogExportSiteData siteData, string exportLocation)
        {
        }
        #endregion

        private void ExportAlarmData(EventData alarm, string alarmString)
        {
            // Runs only when alarm export is enabled and a location is set. The folder is created
            // if it is missing.
            if (m_Settings.ExportAlarms && !string.IsNullOrEmpty(m_Settings.AlarmExportLocation))
            {
                string name = string.Empty;

                try
                {
                   

                    DirectoryInfo directory = new DirectoryInfo(m_Settings.AlarmExportLocation);

                    if (!directory.Exists)
                    {
                        directory.Create();
                    }

                    FileInfo file = null;

                    int n =0;
                    // The file name is the site name plus the current time, formatted with a
                    // 12-hour hour field. If that file exists, one second is added and the name is
                    // tried again until it is free. For example, if the name for now is taken, the
                    // name for one second later is tried next.
                    while (file == null || file.Exists)
                    {
                        DateTime date = DateTime.Now.AddSeconds(n);
                        name = alarm.SiteName + date.ToString("_ddMMyyyy_hhmmss");
                        file = new FileInfo(System.IO.Path.Combine(directory.FullName, name));
                        n++;
                    }

                    Stream writeStream = null;

                    if (!file.Exists)
                    {
                        writeStream = file.Create();
                    }
                    else
                    {
                        writeStream = file.Open(FileMode.Append, FileAccess.Write);
                    }

                    // Writes the raw alarm string as a single line.
                    using (StreamWriter writer = new StreamWriter(writeStream))
                    {
                        writer.WriteLine(alarmString);
                    }
                }
                catch (Exception e)
                {
                    // The failure message names the file that was attempted. Exception details are
                    // added only in developer mode.
                    Host.ErrorMessage(string.Format(Resources.String_Error_FailedToExportAlarm, name));

                    if (ModeSwitches.IsDeveloperMode)
                    {
                        Host.ErrorMessage(e.Message);
                        if (e.InnerException != null)
                        {
                            Host.ErrorMessage(e.InnerException.Message);
                        }
                    }

                }
            }
        }
        #endregion

        #region IPlugin Members

        public string PlugID
        {
            get { return PLUGIN_ID; }
        }

        public string Name
        {
            get { return PLUGIN_NAME; }
        }

        public string Version
        {
            // Reports the version of the assembly containing this class.
            get { return System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString(); }
        }

        /// <summary>
        /// Must be assigned before Init, which reads it to reach the main form and the database.
        /// </summary>
        public IHostBI Host
        {
            get
            {
                return m_Host;
            }
            set
            {
                m_Host = value;
            }
        }


        public void Init()
        {
            // Settings are loaded before the manager is built. The manager is only constructed and
            // wired here; it is started by the postinitall command.
            m_Settings.Load();

            m_Manager = new DeltaManager(m_Properties, ModeSwitches.IsDeveloperMode);
            m_Manager.SaveConfig += new EventHandler<ConfigEventArgs>(m_Manager_SaveConfig);
            m_Manager.SendRemoteRequest += new SendCommandsDelegate(m_Manager_SendRemoteRequest);

            m_Manager.LoggerErrorsOccurred += new EventReportDelegate(m_Manager_LoggerErrorsOccurred);
            m_Manager.Properties.RequiresLoading += new PluginProperties.PluginPropertiesDelegate(Properties_RequiresLoading);
            m_Manager.Properties.RequiresSaving += new PluginProperties.PluginPropertiesDelegate(Properties_RequiresSaving);
            m_Manager.LocalLoggerDetected += new LoggerConnectedDelegate(m_Manager_LocalLoggerDetected);
            m_Manager.LocalLoggerDisconnected += new LoggerStateChangedDelegate(m_Manager_LocalLoggerDisconnected);
            m_Manager.FailedToPopulateLogger += new EventReportDelegate(m_Manager_FailedToPopulateLogger);
            m_Manager.LoggedDataRecieved += new LoggedDataRecievedDelegate(m_Manager_LoggedDataRecieved);
            m_Manager.SignalStrengthResultsReceived += new SignalStrengthResultsReceivedDelegate(m_Manager_SignalStrengthResultsReceived);
            m_Manager.CheckLoggerConflicts += new EventHandler<CheckConflictsEventArgs>(m_Manager_CheckLoggerConflicts);
          

            // The handler records that the main form has been shown, so control-panel requests
            // raised before then are deferred until it is.
            m_Host.MainForm.Shown += new EventHandler(MainForm_Shown);
           
            DataBase database = (DataBase)Host.GetAppInfo().Database;

            // Either change in the database's site ID settings is pushed to the open form through
            // ApplySiteIDMask.
            database.OnSiteIDEnabledChanged += new EventHandler(Database_OnSiteIDEnabledChanged);
            database.OnSiteIDMaskChanged += new EventHandler<SiteIDMaskChangedEventArgs>(Database_OnSiteIDMaskChanged);
            // Hands the host database to DataFetch.
            DataFetch.SetDatabase(database);
        }

        private void AttachControlPanelEvents(Valmebex.Logger.DeltaSeries.UI.View.ControlPanelViewControl panel)
        {
            // Lets database objects be dragged onto the control panel; dropping one opens its
            // configuration for editing.
            panel.DragOver += new System.Windows.DragEventHandler(ControlPanel_DragOver);
            panel.Drop += new System.Windows.DragEventHandler(ControlPanel_Drop);
        }

        public void Term()
        {
            // The form is stopped before the manager. The form may never have been created.
            if (m_Form != null)
            {
                m_Form.Stop();
            }
            m_Manager.Stop();
        }

        public bool Support(string Action)
        {
            return false;
        }

        public bool Exec(PlugCmd Cmd)
        {
            bool retVal = false;
            // Command names are matched in lower case. Cases that break leave the result false, or
            // true where retVal was set, while several cases return true directly.
            string CmdFunc = Cmd.Cmd.ToLower();
            switch (CmdFunc)
            {                
                case "newsiteavailable":
                    Cmd.ArgOut = Resources.String_DeltaSeries;
                    retVal = true;
                    break;
                case "createnewsite":
                    // Expects an ArrayList whose first element names the logger type. Only this
                    // family's type opens the form and starts the create-site dialog.
                    if ((Cmd.ArgIn is ArrayList) == false)
                        return false;
                    else
                    {
                        ArrayList pluginCommandArray = Cmd.ArgIn as ArrayList;                    
                        string loggerType = pluginCommandArray[0].ToString();
                        if (loggerType.Equals(Resources.String_DeltaSeries))
                        {
                            DeltaUIForm newForm = m_Host.CreatePlugInForm(this, 0, null, 0) as DeltaUIForm;
                            // The dialog waits for its answer, so it is asked for off the UI thread.
                            ThreadPool.QueueUserWorkItem(delegate(object p)
                            {
                                newForm.ControlPanel.Controller.OpenCreateSiteDialog();
                            });
                        }
                    }
                    break;

                case "getloggerconfig":
                    string strCmd = Cmd.ArgIn as string;

                    // Returns an empty config only when asked by this plugin's identifier.
                    if (strCmd != null && strCmd == PLUGIN_ID)
                    {
                        Cmd.ArgOut = new DeltaConfig();
                        retVal = true;
                    }
                    break;
                case "newftpfile":
                    // The file is handled on a thread-pool thread. The command returns false
                    // without setting ArgOut.
                    FTPMessage ftpDetails = (FTPMessage)Cmd.ArgIn;
                    ThreadPool.QueueUserWorkItem(delegate(object p)
                    {
                        GotNewFtpFile(ftpDetails);
                    });
                    break;
                case "newinternetsmsmessage":
                    // ArgOut tells the caller whether the message was recognised. The command
                    // returns true in both cases, and a recognised message is processed before
                    // returning.
                    InternetMessage message = Cmd.ArgIn as InternetMessage;

                    if (VerifyMessage(message))
                    {
                        Cmd.ArgOut = true;
                    }
                    else //Failed to parse the string, perhaps it's just not meant for us at all?
                    {
                        Cmd.ArgOut = false;
                        return true;
                    }

                    // process it
                    ProcessNewInternetSMS(message);

                    return true;
                case "postinitall":

                    // Starts the manager. A partial failure shows the driver error text split into
                    // lines, and the command still returns false.
                    switch (m_Manager.Start())
                    {
                        case DeltaManagerStartResult.PartialFail:
               
                            ListMsgBox errorBox = new ListMsgBox(Resources.String_Error_DriverError.Split(new string[1] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries), Resources.String_Error_DriverErrorHeader);
                            errorBox.ShowDialog(Host.MainForm);
                            break;
                        default: //Things are fine, we're just here to continue notifying any other plugins 
                            break;
                    }


                    break;

                case "atsmsserviceplugin":
                    Cmd.ArgOut = this;
                    retVal = true;
                    break;
                case "remotedatabase":
                    // The server is kept in the static field and this plugin registers itself as a
                    // client of it.
                    IRemoteDatabaseServer dbServer = Cmd.ArgIn as IRemoteDatabaseServer;

                    if (dbServer != null)
                    {
                        m_RemoteDatabase = dbServer;
                        m_RemoteDatabase.Register(this);

                        retVal = true;
                    }

                    break;
                case "gapfillallowed":
                    Cmd.ArgOut = PLUGIN_ID;
                    return true;
                case "getftpnames":
                    Cmd.ArgOut = FTP_NAME;
                    return true;
                case "fillgaps":
                    // Expects an ArrayList whose first element is the gap request. Only sites of
                    // this family are served, and the send result and message count are written
                    // back into that request.
                    ArrayList cmdArgIn = Cmd.ArgIn as ArrayList;
                    if (cmdArgIn != null)
                    {
                        DalleRex.CommonData.GapsEventArgs gapsEventArgs = cmdArgIn[0] as DalleRex.CommonData.GapsEventArgs;

                        if (gapsEventArgs.sitePWObject != null && gapsEventArgs.sitePWObject.LoggerFamily.Equals(PLUGIN_ID))
                        {
                            gapsEventArgs.allMessagesSent = SendFillGapsMessages(gapsEventArgs.sitePWObject,gapsEventArgs.gapList,out gapsEventArgs.messagesSent);                    
                            Cmd.ArgOut = cmdArgIn;
                            retVal = true;

                        }
                    }
                    break;
                
                case "sentpwobject":
                    if (Cmd.ArgIn is PWObject)
                    {                
                        // Opens the database object's configuration for editing.
                        EditObject(Cmd.ArgIn as PWObject);
                        retVal = true;

                    }
                    break;                                     
               case "checkserial" :
                    // Answers with the family identifier and its display name.
                    Cmd.ArgOut = new object[] { PLUGIN_ID, Resources.String_DeltaSeries };
                    return true;

                default:

                    break;
            }
            return retVal;
        }

        #endregion

        #region Properties Methods

        public void ApplyProperties(object sender, PlugInPropertiesEventArgs e)
        {
            // Lets the property page apply its settings, then pushes the database's mask, mask
            // flag and custom-name setting to an open form. Unlike ApplySiteIDMask, the mask is
            // copied even when masking is disabled.
            DeltaPropertiesPage page = e.PWTabPageControl.PropertyPageControl as DeltaPropertiesPage;

            DataBase database = Host.GetAppInfo().Database as DataBase;

            page.ApplySettings();

            if (m_Form != null)
            {
                m_Form.ControlPanel.Controller.SiteIDMask = database.SiteIDMask;
                m_Form.ControlPanel.Controller.IsSiteIDMaskEnabled = database.IsSiteIDMaskEnabled;
                m_Form.ControlPanel.Controller.DisplayCustomWINSName = m_Settings.ExportCustomChannelNames;
            }

        }

        public IPlugInForm CreateForm(int iPlugInFormID, object objData)
        {
            // Uses a synchronous Invoke so the caller on another thread still receives the form
            // that was created on the UI thread.
            if (m_Host.MainForm.InvokeRequired)
            {
                return (IPlugInForm)m_Host.MainForm.Invoke(new CreateFormDelegate(CreateForm), iPlugInFormID, objData);
            }

            // Only the first call builds the form. A config passed then is turned into a cached
            // logger first; later calls ignore objData and return the existing form.
            if (m_Form == null)
            {
                if (objData != null)
                {
                    DeltaLogger newLogger =  m_Manager.CreateNewLogger((DeltaConfig)objData);// because it has been set up. // it WILL get more info when connected.

                    m_Manager.AddLoggerToCache(newLogger);                       
                }

                m_Form = new DeltaUIForm(this, m_Manager);
                AttachControlPanelEvents(m_Form.ControlPanel);
                ApplySiteIDMask();
            }

            return m_Form;
        }

        public PWTabPage[] PropertyPages
        {
            // A new page is built on each read, and every page shares the same settings object.
            get { return new PWTabPage[] { new PWTabPage(Resources.String_XiLogPlus + " / " + Resources.String_PrimelogPlus, this, new DeltaPropertiesPage(m_Settings)) }; }
        }

        public PWStatusBarPanel[] StatusBarPanels
        {
            get { return new PWStatusBarPanel[0]; }
        }

        public PWToolBar[] ToolBars
        {
            get
            {
                if (m_Toolbars == null)
                {
                    m_Toolbars = new PWToolBar[1];

                    m_Toolbars[0] = new PWToolBar();
                    m_Toolbars[0].Name = "XiLog+Bar";

                    // One button showing the small plus icon, whose click asks the host to open
                    // the control panel form.
                    m_Toolbars[0].Items.Add(new ToolStripButton() { Image = (System.Drawing.Image)Valmebex.Logger.DeltaSeries.Resources.PlusIconSmall, ToolTipText = Resources.String_OpenPanel });
                    m_Toolbars[0].Items[0].Click += new EventHandler(ToolbarButton_Click);
                }

                return m_Toolbars;
            }
        }

        void ToolbarButton_Click(object sender, EventArgs e)
        {
            m_Host.CreatePlugInForm(this, 0, null, 0);
        }

        public PWMenuItem[] MenuItems
        {
            get 
            {

                // The menu item is created on first read under the host's devices header and
                // reused afterwards.
                if (m_OpenPanelMenuItem == null)
                {
                    m_OpenPanelMenuItem = new PWMenuItem(Resources.String_OpenPanel, Host.GetAppInfo().DevicesHeader, this, OpenWindowMenu_Clicked);
                }

                return new PWMenuItem[] { m_OpenPanelMenuItem };
            }
        }

        public PWContextMenuItem[] ContextMenuItems(string a_strLoggerFamily, PWObject objPWObject)
        {
            //strLoggerFamily returns null for no current logger, so if we use the utility look up function we won't get the right object here
            if (a_strLoggerFamily == PLUGIN_ID)
            {
                return new DalleRex.PlugIn.PWContextMenuItem[] { new PWContextMenuItem(Resources.String_ConnectedLoggers_EditLogger, ObjectType.Logger, this) };
            }
            return null;
        }

        #endregion

        #region Private Methods

        void MainForm_Shown(object sender, EventArgs e)
        {
            // If a logger was detected earlier, the panel opens now. When nothing is selected and
            // the panel lists loggers, the manager's first attached logger is selected.
            m_MainFormShown = true;

            if (m_ShowControlPanelOnLoad)
            {
                ShowControlPanel();

                if (!m_Form.ControlPanel.Controller.ControlPanelViewModel.HasSelectedLogger && m_Form.ControlPanel.Controller.ControlPanelViewModel.Loggers.Count > 0)
                {
                    m_Form.ControlPanel.Controller.SelectLogger(m_Manager.AttachedLoggers[0]);
                }
            }
        }

        void m_Manager_CheckLoggerConflicts(object sender, CheckConflictsEventArgs e)
        {
            // Answers the manager's conflict query with the same database check used before saving
            // logged data.
            e.Response = CheckForDatabaseConflicts(e.NewLoggerArguments);
        }

        void m_Manager_LoggerErrorsOccurred(object sender, ErrorEventArgs e)
        {
            LogErrors(e.Logger, e.Errors);
        }

        void OpenWindowMenu_Clicked(object sender, EventArgs e)
        {
            Host.CreatePlugInForm(this, 0, null, 0);
        }

        void Properties_RequiresSaving(PluginProperties sender)
        {
        }

        void Properties_RequiresLoading(PluginProperties sender)
        {
        }

        void m_Manager_LocalLoggerDisconnected(object sender, ConnectionChangedEventArgs e)
        {
          
        }

        void m_Manager_LocalLoggerDetected(object sender, ConnectionChangedEventArgs e)
        {
            // A synchronous Invoke, so the detection thread waits until the flag and panel are
            // handled on the UI thread.
            if (Host.MainForm.InvokeRequired)
            {
                Host.MainForm.Invoke(new LoggerConnectedDelegate(OnLoggerDetected), sender, e);
                return;
            }
            OnLoggerDetected(sender, e);
        }

        #endregion

        #region IRemoteDatabaseClient Members

        string IRemoteDatabaseClient.LoggerFamily
        {
            get
            {
                return PLUGIN_ID;
            }
        }

        #endregion

        #region IRemoteDatabaseClient Members

        public void EditObject(PWObject pwObj)
        {
            // Only a DeltaConfig is edited. The form is requested first so that EditConfig can use
            // its control panel.
            DataBase database = Host.GetAppInfo().Database as DataBase;

            DeltaConfig config = database.GetConfigData(pwObj, true) as DeltaConfig;

            if (config != null)
            {
               Host.CreatePlugInForm(this, 0, null, 0);
               EditConfig(config);
            }
        }

        void m_Manager_FailedToPopulateLogger(object sender, ErrorEventArgs e)
        {
            // Re-posted to the UI thread without waiting. The form is then opened and shows the
            // errors for the logger that raised the event.
            if (Host.MainForm.InvokeRequired)
            {
                Host.MainForm.BeginInvoke(new EventReportDelegate(m_Manager_FailedToPopulateLogger), sender, e);
                return;
            }

            Host.CreatePlugInForm(this, 0, null, 0);

            m_Form.DisplayErrorsOccuredDialog(sender as DeltaLogger, e.Errors);
        }

        void m_Manager_SignalStrengthResultsReceived(object sender, SignalStrengthResultsEventArgs e)
        {
            SaveSignalStrength(e.Logger, e.Results);
        }

        void m_Manager_SaveConfig(object sender, ConfigEventArgs e)
        {
            SaveLoggerConfig(e.Config);
            return;
        }

        void m_Manager_SendRemoteRequest(object sender, SendCommandsRemoteEventArgs e)
        {
            // The Internet SMS check is made for every request, and it decides only the SMS route.
            bool isInternetSMSEnabled = IsInternetSMSEnabled();

            switch (e.CommsMethod)
            {
                case CommunicationMethod.FTP:
                    // FTP sending needs a serial number. Without one, nothing is sent and Success
                    // is left unchanged.
                    if (!string.IsNullOrEmpty(e.Logger.Config.SerialNumber))
                    {
                        List<FTPMessage> messages = new List<FTPMessage>();

                        foreach (string command in e.Commands)
                        {
                            messages.Add(new FTPMessage(e.Logger.Config.SerialNumber, command, FTP_NAME));
                        }

                        try
                        {
                            // The address and credentials given in the event take priority.
                            // Otherwise they come from the logger's FTP configuration.
                            Uri address = e.FTPAddress ?? ViewModels.FTPDetailsViewModel.ToFtpUri(e.Logger.Config.FTPConfiguration.FTPServerUrl.Value);
                                
                            object[] args = new object[]
                            {
                                address,
                                e.FTPCredentials ?? new NetworkCredential(e.Logger.Config.FTPConfiguration.Username.Value,e.Logger.Config.FTPConfiguration.Password.Value),
                                FTP_NAME,
                                messages
                            };

                            // The messages are passed to the FTP Manager plugin through the host.
                            // Any exception while building or sending sets Success to false.
                            PlugCmd Cmd = new PlugCmd(this, "FTP Manager", "sendmessages", args);

                            e.Success = Host.Execute(Cmd);
                        }
                        catch (Exception)
                        {
                            e.Success = false;
                        }
                    }
                    break;
                case CommunicationMethod.SMS:

                    // When the Internet SMS plugin is enabled, each command goes through it as a
                    // text to the logger's phone number. Otherwise the commands go out through
                    // this plugin's SendMessage subscribers.
                    if (isInternetSMSEnabled)
                    {
                        List<SMSTextMessage> messages = new List<SMSTextMessage>();

                       

                        foreach (string command in e.Commands)
                        {
                            messages.Add(new SMSTextMessage(e.Logger.Config.PhoneNumber, command));
                        }

                        PlugCmd Cmd = new PlugCmd(this, "InternetSMSPlugIn", "sendmessages", messages);

                        e.Success = Host.Execute(Cmd);
                    }
                    else
                    {
                        e.Success = FireMessageForSMSService(e.Commands, e.Logger.Config.PhoneNumber);
                    }

                    break;
                default:
                    break;
            }
        }

        void m_Manager_LoggedDataRecieved(object sender, LoggedDataReceivedEventArgs e)
        {
            // Data read from a locally connected logger follows the same save path as FTP data,
            // including its control output file.
            SaveLoggedData(e.Logger, e.DataFile, e.ControlOutputData);
        }

        #endregion

        #region ControlPanel Drag / Drop

        void ControlPanel_Drop(object sender, System.Windows.DragEventArgs e)
        {
            // Only a PWObject whose stored configuration is a DeltaConfig is opened for editing.
            PWObject obj = (PWObject)e.Data.GetData(typeof(PWObject));

            if (obj != null)
            {
                LoggerConfig config = (m_Host.GetAppInfo().Database as DataBase).GetConfigData(obj, true);

                if (config is DeltaConfig)
                {
                    EditConfig(config as DeltaConfig);
                }
            }
        }

        void ControlPanel_DragOver(object sender, System.Windows.DragEventArgs e)
        {
            if (e.Data.GetDataPresent(typeof(PWObject)))
            {
                PWObject obj = (PWObject)e.Data.GetData(typeof(PWObject));

                // Accepts only this family's objects with a link effect. Everything else is
                // refused, and the event is marked handled in both cases.
                if (obj.LoggerFamily == PLUGIN_ID)
                {
                    e.Effects = System.Windows.DragDropEffects.Link;
                    e.Handled = true;
                    return;
                }
            }

            e.Effects = System.Windows.DragDropEffects.None;
            e.Handled = true;
        }

        #endregion

        private void Database_OnSiteIDMaskChanged(object sender, SiteIDMaskChangedEventArgs e)
        {
            ApplySiteIDMask();
        }

        private void Database_OnSiteIDEnabledChanged(object sender, EventArgs e)
        {
            ApplySiteIDMask();
        }

        #region IATSMSClient (Internet SMS) Members

        public bool CanProcessSMSMessage(string message)
        {
            // Text starting with a lowercase "d", compared case-sensitively, or any binary
            // response is claimed by this plugin.
            if (message.StartsWith("d") == true)
                return true;
            if (DeltaSMS.IsBinaryResponse(message) == true)
                return true;

            return false;
        }

        public bool IsSendMessage(string message)
        {
            // A leading "#" marks an outgoing command.
            return message.StartsWith("#", StringComparison.InvariantCultureIgnoreCase);
        }

        public bool IsBinary(byte[] message)
        {
            return DeltaSMS.IsBinaryResponse(message);
        }

        public bool ProcessSMSMessage(string id, string phoneNumber, byte[] bytesMessage, DateTime dt)
        {          
            try
            {
                // m_Lock is static, so SMS messages are processed one at a time across all
                // instances.
                lock (m_Lock)
                {
                    if (!m_Shutdown)
                    {
                        InternetMessage message = null;

                        // 1. Is it Binary ?
                        if (IsBinary(bytesMessage))
                        {
                            message = new InternetMessage(dt, phoneNumber, DeltaSMS.ConvertBytesToHexString(bytesMessage));
                            message.ReceiveRawMessage = bytesMessage;

                            ProcessNewInternetSMS(message);
                            return true;
                        }


                        // 2. Is it not binary ?
                        message = new InternetMessage(dt, phoneNumber, ByteArrayToString(bytesMessage));
                        message.ReceiveRawMessage = bytesMessage;

                        ProcessNewInternetSMS(message);
                        return true;
                    }
                }

            }
            catch (Exception)
            {
                // Returns false on an exception or while shutting down; otherwise true once the
                // message has been passed on.
                return false;
            }
            return false;
        }

        private event EventHandler<SendMessageEventArgs> UpdateSendMessage;

        private static object m_Lock = new object();
        /// <summary>
        /// Custom accessors combine the handler lists with a compare-exchange loop, without taking
        /// a lock. If another thread changes the field between the read and the exchange, the loop
        /// retries with the newer value.
        /// </summary>
        public event EventHandler<SendMessageEventArgs> SendMessage
        {
            add
            {
                var handlerCopy = UpdateSendMessage;
                EventHandler<SendMessageEventArgs> comparisonHandler;
                do
                {
                    comparisonHandler = handlerCopy;
                    handlerCopy = System.Threading.Interlocked.CompareExchange(ref UpdateSendMessage, comparisonHandler + value, comparisonHandler);
                }
                while (handlerCopy != comparisonHandler);
            }

            remove
            {
                var handlerCopy = UpdateSendMessage;
                EventHandler<SendMessageEventArgs> comparisonHandler;
                do
                {
                    comparisonHandler = handlerCopy;
                    handlerCopy = System.Threading.Interlocked.CompareExchange(ref UpdateSendMessage, comparisonHandler - value, comparisonHandler);
                }
                while (handlerCopy != comparisonHandler);
            }
        }
        
        public bool ConnectedToServer
        {
            get
            {
                // True while at least one handler is subscribed to SendMessage.
                return !(UpdateSendMessage == null);
            }
        }

        /// <summary>
        /// Wraps each message with the same phone number into a single event. Handlers run
        /// synchronously, and Success is read after they return. With no subscribers the result is
        /// false.
        /// </summary>
        public bool FireMessageForSMSService(IEnumerable<string> messages, string phoneNumber)
        {
            if (UpdateSendMessage != null)
            {
                List<SendMessageEventArgs.MessageDetail> details = new List<SendMessageEventArgs.MessageDetail>();
                foreach (string message in messages)
                {
                    details.Add(
                          new SendMessageEventArgs.MessageDetail()
                          {
                              Message = message,
                              PhoneNumber = phoneNumber
                          });
                }

                SendMessageEventArgs arguments = new SendMessageEventArgs(details, PLUGIN_NAME);
                UpdateSendMessage(this, arguments);
                return arguments.Success;
            }
            return false;
        }

        public string GetSMSType()
        {
            return PLUGIN_NAME;
        }
             
        public static string ByteArrayToString(byte[] arBuffer)
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            
            foreach(byte buffer in arBuffer)
            {
                // Each byte becomes the character with the same code. For example, 0x41 becomes
                // 'A' and 0xE9 becomes 'é'.
                sb.Append((char)buffer);
            }
            return sb.ToString();
        }
        #endregion

        #region IRemoteDatabaseClient Members

        bool IRemoteDatabaseClient.Program(XmlDocument doc, bool programLocal)
        {
            DeltaConfig config = new DeltaConfig();

            // The XML is loaded into a new config. On success the form is opened and the config is
            // edited as if dropped on the panel; a failed load returns false.
            if (config.LoadXMLData(doc))
            {
                m_Host.CreatePlugInForm(this, 0, null, 0);
                EditConfig(config);
                return true;
            }
           
            return false;
        }

        bool IRemoteDatabaseClient.Readback(XmlDocument doc, bool programLocal)
        {
            // Readback is handled exactly as Program.
            return ((IRemoteDatabaseClient)this).Program(doc, programLocal);
        }

        #endregion

        #region Delegates

        /// <summary>
        /// Delegate types used to marshal CreateForm, ShowControlPanel and the signal-strength
        /// handler onto the UI thread.
        /// </summary>
        delegate IPlugInForm CreateFormDelegate(int iPlugInFormID, object objData);
        delegate void ShowControlPanelDelegate();
        delegate void SignalResultsDelegate(DeltaLogger remoteLogger, SignalStrengthResults signalResults);

        #endregion



    }
}
