/*
 * Listens for replies from an SMS-connected XiLog logger and turns each one into a log line and,
 * for most replies, an update to a site's properties in the database. Assigning the Logger
 * property gives the logger the plug-in database and attaches every handler. Each handler looks up
 * the site's XiLogProperties by the sender's phone number, changes them, saves them with
 * XiLogConfig.Save and logs with the site name as a prefix. Alarms are saved as AlarmData and can
 * also be written to a text file, and report messages are stored as logging functions that can
 * also be exported in WINS form. Most handlers hold a lock on this instance and catch every
 * exception, logging it instead of passing it back to the logger.
 */
using System;
using System.Collections;
using System.IO;

using Valmebex.Logger;
using Valmebex.Logger.XiLog;
using Valmebex.Logger.XiLog.HW;
using Valmebex.Logger.XiLog.HW.Args;
using Valmebex.Logger.Text;
using Valmebex.Logger.XiLog.HW.Properties;
using Valmebex.Logger.SMS;

using DalleRex.DataBaseLibrary;
using DalleRex.Logger.XiLog;
using DalleRex.Logger.XiLog.DB;
using DalleRex.CommonLib;
using Valmebex.Logger.XiLog.Shared;

using DalleRex.CommonData;


namespace DalleRex.Logger.XiLog.UI
{
	public class SMSListener
	{
		/// <summary>
		/// Holds the logger whose events are handled here; it is set only through Logger, which is
		/// also where the handlers get attached.
		/// </summary>
		private XiLogLogger m_Logger;

		public SMSListener()
		{

		}

		/// <summary>
		/// Reads the plug-in's static database on every access, so handlers save to whatever
		/// database the plug-in holds at that moment.
		/// </summary>
		private DataBase DB
		{
			get
			{
				return XiLogLoggerPlugIn.Database;
			}
		}

		public XiLogLogger Logger
		{
			get
			{
				return this.m_Logger;
			}
			set
			{
				this.m_Logger = value;
				// Assigning null only clears the field; handlers attached to an earlier logger
				// stay attached, because nothing in this class removes them.
				if (this.m_Logger != null)
				{
					this.m_Logger.Database = this.DB;
					// Each non-null assignment adds the full set of handlers again, so assigning
					// the same logger twice makes each reply run its handler twice.
					this.SetupLoggerEvents(this.m_Logger);
				}
			}
		}

		/// <summary>
		/// Finds the site properties for the phone number that sent a reply; every handler below
		/// starts with this lookup and edits the returned object before saving it.
		/// </summary>
		private XiLogProperties GetXiLogProperties(PhoneNumber phoneNumber)
		{
			return XiLogLoggerPlugIn.GetXiLogProperties(phoneNumber);
		}

		#region Interface
		public void StartListening()
		{
		}

		/// <summary>
		/// Disposes the logger but leaves it in m_Logger, so Logger still returns the disposed
		/// instance afterwards.
		/// </summary>
		public void StopListening()
		{
			if (this.m_Logger != null)
			{
				this.m_Logger.Dispose();
			}
		}
		#endregion Interface

		#region Help Functions
		/// <summary>
		/// Logs the logger's raw reply text with the site name in front; handlers whose event args
		/// convert to TextLoggerResponseEventArgs use this overload.
		/// </summary>
		private void LogMessage(XiLogProperties props, TextLoggerResponseEventArgs e)
		{
			XiLogLoggerPlugIn.LogMessage(props.Name + ": " + e.TextResponse);
		}

		/// <summary>
		/// Same site-name prefix, for a message the handler built itself.
		/// </summary>
		private void LogMessage(XiLogProperties props, string msg)
		{
			XiLogLoggerPlugIn.LogMessage(props.Name + ": " + msg);
		}

		/// <summary>
		/// The logger is cast to SMSLogger, TextLogger and XiLogBaseLogger to reach events declared
		/// on those types. It must be all three, or an InvalidCastException leaves the Logger
		/// setter.
		/// </summary>
		private void SetupLoggerEvents(XiLogLogger logger)
		{
			// Only the Infield application type forwards outgoing SMS requests through the
			// plug-in; elsewhere OnSendSMS gets no handler from here.
			if (DalleRex.CommonLib.SystemSettings.Instance.Application == SystemSettings.AppType.Infield)
			{
				((SMSLogger)logger).OnSendSMS += new SMSLogger.SendSMSMessage(this.logger_OnSendSMS);
			}
			logger.AlarmResponseReceived += new AlarmResponseReceivedHandler(this.logger_AlarmResponseReceived);
			((TextLogger)logger).LoggerInformationResponseReceived += new LoggerInformationResponseReceivedHandler(this.logger_LoggerInformationResponseReceived);
			((XiLogBaseLogger)logger).MessageReceiveTimeResponseReceived += new MessageReceiveTimeResponseReceivedHandler(this.logger_MessageReceiveTimeResponseReceived);
			// The transmit-time event reuses the receive-time delegate and args type, so the
			// transmit time arrives in ReceiveTime.
			logger.MessageTransmitTimeResponseReceived += new MessageReceiveTimeResponseReceivedHandler(logger_MessageTransmitTimeResponseReceived);
			((TextLogger)logger).SignalTestResponseReceived += new SignalTestResponseReceivedHandler(this.logger_SignalTestResponseReceived);
			((TextLogger)logger).SignalTestResultsResponseReceived += new SignalTestResultsResponseReceivedHandler(this.logger_SignalTestResultsResponseReceived);
			((XiLogBaseLogger)logger)._11BitReportMessageResponseReceived += new _11BitReportMessageResponseReceivedHandler(this.logger__11BitReportMessageResponseReceived);
			((XiLogBaseLogger)logger)._10BitReportMessageResponseReceived += new _10BitReportMessageResponseReceivedHandler(this.logger__10BitReportMessageResponseReceived);
			((XiLogBaseLogger)logger).NameResponseReceived += new NameResponseReceivedHandler(this.logger_NameResponseReceived);
			((XiLogBaseLogger)logger).NotesResponseReceived += new NotesResponseReceivedHandler(this.logger_NotesResponseReceived);
			((TextLogger)logger).LoggerDateTimeResponseReceived += new LoggerDateTimeResponseReceivedHandler(this.logger_LoggerDateTimeResponseReceived);
			((TextLogger)logger).CommissioningModeResponseReceived += new CommissioningModeResponseReceivedHandler(this.logger_CommissioningModeResponseReceived);
			logger.HN1RespReceived += new XiLogLogger.HN1Resp(this.logger_HN1RespReceived);
			logger.StandbyRespReceived += new XiLogLogger.StandbyResp(this.logger_StandbyRespReceived);
			logger.EventWindowRespReceived += new XiLogLogger.EventWindowResp(this.logger_EventWindowRespReceived);
			logger.AlarmNumberRespReceived += new XiLogLogger.AlarmNumberResp(this.logger_AlarmNumberRespReceived);
			logger.AlarmStandyDurRespReceived += new XiLogLogger.AlarmStandyDurResp(this.logger_AlarmStandyDurRespReceived);
			logger.CCAResponseReceived += new AnalogueChannelArgsReceivedHandler(this.logger_CCAResponseReceived);
			logger.CCDResponseReceived += new DigitalChannelReceivedHandler(this.logger_CCDResponseReceived);
			logger.FlowTotalResponseReceived += new FlowTotalResponseReceivedHandler(this.logger_FlowTotalResponseReceived);
			logger.WindowedEventTriggerRespReceived += new XiLogLogger.WETResp(this.logger_WindowedEventTriggerRespReceived);
			logger.DailyEventTriggerRespReceived += new XiLogLogger.DETResp(this.logger_DailyEventTriggerRespReceived);
			logger.LoggerCurrentValuesResponseReceived += new LoggerCurrentValuesResponseReceivedHandler(logger_LoggerCurrentValuesResponseReceived);
		}

		/// <summary>
		/// Saves the alarm as AlarmData, exports it, then logs a warning. If the save throws, the
		/// export and the warning are skipped and only the error is logged.
		/// </summary>
		private void logger_AlarmResponseReceived(object sender, AlarmResponseEventArgs e)
		{
			try
			{
				// Serialises handlers that read and save shared settings and readings, so two
				// replies handled at once cannot interleave their saves; every handler that loads
				// and saves a site's setup takes this lock.
				lock(this)
				{
					XiLogProperties props = this.GetXiLogProperties(e.PhoneNumber);
					string msg = string.Format("{0}: ({1}) {2}", props.Name, XiLogRes.GetResourceString("srAlarm"), e.TextResponse);
					AlarmData data = new AlarmData(e.PhoneNumber.LocalNumber, e.TextResponse,DB);
					data.SiteName = props.Name;
					data.Save();
                    // Export errors are caught inside ExportAlarm, so a failed file write still
                    // lets the warning below be logged.
                    ExportAlarm(data, e.TextResponse, e.Received);
					XiLogLoggerPlugIn.LogWarning (msg,true);
				}
			}
			catch (Exception ex)
			{
				XiLogLoggerPlugIn.LogError(this, ex);
			}
		}

        /// <summary>
        /// Writes one text file per alarm, named from the site name and the time it was received.
        /// This happens only when alarm export is on and a location is set, and the settings are
        /// read afresh on each call.
        /// </summary>
        private void ExportAlarm(AlarmData data, string alarmString, DateTime received)
        {
            XiLogSettings settings = new XiLogSettings();
            if (settings.ExportAlarms && !String.IsNullOrEmpty(settings.AlarmsExportLocation))
            {
                string filename = string.Empty;
                try
                {
                    DirectoryInfo info = new DirectoryInfo(settings.AlarmsExportLocation);
                    if (!info.Exists)
                    {
                        // Creates the folder, including any missing parent folders.
                        info.Create();
                    }
                    FileInfo fileInfo = null;
                    int i = 1;
                    // The loop starts with fileInfo null so that at least one name is built, and
                    // it stops at the first name that does not exist. For example, if the plain
                    // name and the " (2)" name both exist, i reaches 3 and the file gets the
                    // suffix " (3)".
                    while (fileInfo == null || fileInfo.Exists)
                    {
                        DateTime t = received;
                        string append = "";
                        if( i > 1)
                            append = " (" + i.ToString() + ")";
                        // The timestamp is day, month and four-digit year, an underscore, then
                        // 24-hour hour, minute and second. Two alarms from one site received
                        // within the same second differ only by the numbered suffix.
                        filename = string.Format("{0}_{1}{2}.txt", GetFileNamePart(data.SiteName), t.ToString("ddMMyyyy_HHmmss"), append);
                        fileInfo = new FileInfo( Path.Combine(info.FullName, filename));
                        i++;
                    }

                    Stream stream = null;
                    if (!fileInfo.Exists)
                    {
                        stream = fileInfo.Create();
                    }
                    else
                    {
                        stream = fileInfo.Open(FileMode.Append, FileAccess.Write);
                    }
                    // Disposing the writer also closes the stream opened above.
                    using (StreamWriter sw = new StreamWriter(stream))
                    {
                        sw.WriteLine(alarmString);
                    }
                }
                catch (Exception ex)
                {
                    // Errors are logged and not rethrown, so the alarm handler carries on.
                    XiLogLoggerPlugIn.LogError(this, ex);
                }
            }
        }

        /// <summary>
        /// Replaces each character that Path.GetInvalidFileNameChars reports for the running
        /// platform with an underscore, so "Pump/3" becomes "Pump_3". Null gives an empty string,
        /// and the file name then starts with the underscore before the timestamp.
        /// </summary>
        private static string GetFileNamePart(string name)
        {
            if (name == null)
                return string.Empty;
            char[] invalid = Path.GetInvalidFileNameChars();
            char[] chars = name.ToCharArray();
            for (int i = 0; i < chars.Length; i++)
            {
                if (Array.IndexOf(invalid, chars[i]) >= 0)
                    chars[i] = '_';
            }
            return new string(chars);
        }

		/// <summary>
		/// Only logs the logger's clock reading; nothing is saved.
		/// </summary>
		private void logger_LoggerDateTimeResponseReceived(object sender, LoggerDateTimeResponseEventArgs e)
		{
			try
			{
				lock(this)
				{
					XiLogProperties props = this.GetXiLogProperties(e.PhoneNumber);
					string msg = string.Format("({0})  {1}", XiLogRes.GetResourceString("srTime"), e.LoggerDateTime.ToString());
					this.LogMessage(props, msg);
				}
			}
			catch (Exception ex)
			{
				XiLogLoggerPlugIn.LogError(this, ex);
			}
		}

		private void logger_LoggerInformationResponseReceived(object sender, LoggerInformationResponseEventArgs e)
		{
			try
			{
				lock(this)
				{
					XiLogProperties props = this.GetXiLogProperties(e.PhoneNumber);
					string msg1 = string.Format("({0}) {1}", XiLogRes.GetResourceString("srLoggerInfo"), e.TextResponse);
					string msg2 = string.Format("{0}", e.TextResponse);
					this.LogMessage(props, msg1 + msg2);
					// Copies the reply into the site properties, which are then saved to the
					// database.
					props.SetLoggerInfo(e);
					XiLogConfig.Save (props, this.DB);
				}
			}
			catch (Exception ex)
			{
				XiLogLoggerPlugIn.LogError(this, ex);
			}
		}

		/// <summary>
		/// Unlike the other handlers, this one takes no lock and has no try, so an exception here
		/// reaches the code raising the event. It logs the phone number as received instead of a
		/// site name, and it saves nothing.
		/// </summary>
		void logger_LoggerCurrentValuesResponseReceived(object sender, LoggerCurrentValuesArgs e)
		{
			XiLogLoggerPlugIn.LogMessage(XiLogRes.GetResourceString("srXiLogLogger") + " "
				+ XiLogRes.GetResourceString("srCurrentValues2") + " "
				+ XiLogRes.GetResourceString("srMessageReceived") + " "
				+ XiLogRes.GetResourceString("srForLogger") + " "
				+ e.PhoneNumber.OriginalNumber + ": " + e.TextResponse);
		}

		private void logger_MessageReceiveTimeResponseReceived(object sender, MessageReceiveTimeResponseEventArgs e)
		{
			try
			{
				lock(this)
				{
					XiLogProperties props = this.GetXiLogProperties(e.PhoneNumber);
					string msg = string.Format("({0}) {1}", XiLogRes.GetResourceString("srMessageReceiveTime"), e.ReceiveTime);
					this.LogMessage(props, msg);
					DateTime now = DateTime.Now;
					// Keeps only the time of day: the hours, minutes and seconds of ReceiveTime,
					// placed on the first day of the current year with zero milliseconds. A reply
					// of 6:30:15 is stored as 06:30:15 on the first day of this year.
					props.TimeMRT = new DateTime(now.Year, 1, 1, e.ReceiveTime.Hours, e.ReceiveTime.Minutes, e.ReceiveTime.Seconds, 0);
					XiLogConfig.Save (props, this.DB);
				}
			}
			catch (Exception ex)
			{
				XiLogLoggerPlugIn.LogError(this, ex);
			}
		}

		private void logger_MessageTransmitTimeResponseReceived(object sender, MessageReceiveTimeResponseEventArgs e)
		{
			try
			{
				lock(this)
				{
					XiLogProperties props = this.GetXiLogProperties(e.PhoneNumber);
					string msg = string.Format("({0}) {1}", XiLogRes.GetResourceString("srMessageTransmitTime"), e.ReceiveTime);
					this.LogMessage(props, msg);
					DateTime now = DateTime.Now;
					// Stores the transmit time in the same time-of-day form as TimeMRT.
					props.TimeMTT = new DateTime(now.Year, 1, 1, e.ReceiveTime.Hours, e.ReceiveTime.Minutes, e.ReceiveTime.Seconds, 0);
					XiLogConfig.Save (props, this.DB);
				}
			}
			catch (Exception ex)
			{
				XiLogLoggerPlugIn.LogError(this, ex);
			}
		}

		private void logger_NotesResponseReceived(object sender, StringResponseEventArgs e)
		{
			try
			{
				lock(this)
				{
					XiLogProperties props = this.GetXiLogProperties(e.PhoneNumber);
					string msg = string.Format("({0})  {1}", XiLogRes.GetResourceString("srNotes"), e.TextResponse);
					this.LogMessage(props, msg);
					// Stores the parsed Value, while the log line above shows the raw
					// TextResponse.
					props.Notes = e.Value;
					XiLogConfig.Save (props, this.DB);
				}
			}
			catch (Exception ex)
			{
				XiLogLoggerPlugIn.LogError(this, ex);
			}
		}

		private void logger_SignalTestResponseReceived(object sender, SignalTestResponseEventArgs e)
		{
			try
			{
				lock(this)
				{
					XiLogProperties props = this.GetXiLogProperties(e.PhoneNumber);
					// Only logs that the test was sent; the results arrive through the separate
					// results event.
					this.LogMessage(props, XiLogRes.GetResourceString("srSigTestSent"));
				}
			}
			catch (Exception ex)
			{
				XiLogLoggerPlugIn.LogError(this, ex);
			}
		}

		private void logger_SignalTestResultsResponseReceived(object sender, SignalTestResultsResponseEventArgs e)
		{
			try
			{
				lock(this)
				{
					XiLogProperties props = this.GetXiLogProperties(e.PhoneNumber);
					// RegisteredAverage is shown followed by a percent sign.
					string msg = string.Format("({0}) {1}%", XiLogRes.GetResourceString("srSigTestResult"), e.RegisteredAverage);
					this.LogMessage(props, msg);
				}
			}
			catch (Exception ex)
			{
				XiLogLoggerPlugIn.LogError(this, ex);
			}
		}

		/// <summary>
		/// Saves the report's readings, registers the logging functions, optionally exports them in
		/// WINS form, then saves the site properties. An exception at any step skips the later
		/// steps and is logged.
		/// </summary>
		private void logger__11BitReportMessageResponseReceived(object sender, _11BitReportMessageResponseEventArgs e)
		{
			try
			{
				lock(this)
				{
					XiLogProperties props = this.GetXiLogProperties(e.PhoneNumber);
					string msg = string.Format("({0}) {1} {2}", XiLogRes.GetResourceString("srReportMsg"), e.StartDateTime.ToShortDateString(), e.LoggerChannel.ToString());
					this.LogMessage(props, msg);
					SMSLoggingData smsData = new SMSLoggingData(props);
					// Save stores the report, then AddLoggingFunctions fills the empty list. That
					// one list feeds both the database and the export below.
					smsData.Save(e);
					ArrayList loggingFunctions = new ArrayList();
					smsData.AddLoggingFunctions(loggingFunctions);

					// The foreach casts each element to LoggingFunction; an element of another
					// type throws and is caught below.
					foreach (DalleRex.CommonData.LoggingFunction loggingFunc in loggingFunctions)
					{
						DalleRex.Logger.XiLog.UI.XiLogLoggerPlugIn.Database.AddLoggingFunction(loggingFunc);
					}
					// Export settings are read anew for every report, so a settings change applies
					// from the next report on.
					XiLogSettings settings = new XiLogSettings();
					if (settings.WINSExportEnabled)
					{
						ExportWINS(loggingFunctions, settings.WINSExportPath, props);
					}
					// Site properties are saved last, after the readings and the export.
					XiLogConfig.Save (props, this.DB);
				}
			}
			catch (Exception ex)
			{
				XiLogLoggerPlugIn.LogError(this, ex);
			}
		}

		/// <summary>
		/// Builds one export channel for each data block of every General (interval) logging
		/// function. Other reading types are only picked up as the matching Cumulative (daily
		/// total). The channel label is "D" or "A"
		/// followed by the channel number, for example analogue channel 2 gives "A2". A failed
		/// export is logged and not thrown, so the report is still saved.
		/// </summary>
		public static void ExportWINS(ArrayList loggingFunctions, string path, XiLogProperties xiLogProperties)
		{
			XiLogExportSiteData data = new XiLogExportSiteData();
			data.Name = xiLogProperties.Name;
			data.Notes = xiLogProperties.Notes;
			// The foreach casts each element to XilogLoggingFunction, so the list must hold only
			// that type.
			foreach (XilogLoggingFunction loggingFunction in loggingFunctions)
			{
				if (loggingFunction.ReadingsType.ReadingsTypeEnum == ReadingsTypeEnum.General)
				{
					foreach (LoggedDataBlock ldb in loggingFunction.GetDataBlocks())
					{
						XiLogExportChannelData expData = new XiLogExportChannelData(ldb.DataStart, ldb.DataFinish);
						expData.Average = loggingFunction;
						// Pairs the readings with the Cumulative total of the same function type.
						// This is null when the report has none.
						expData.Total = FindLoggingFunction(loggingFunctions, loggingFunction.Type.LoggingFunctionEnum, ReadingsTypeEnum.Cumulative);
						expData.Type = loggingFunction.Type.LoggingFunctionEnum;
						expData.DetailedTime = false;
						expData.Channel = loggingFunction.m_IsDigitalChannel ? "D" : "A";
						expData.Channel = expData.Channel + loggingFunction.m_Channel.ToString();
						data.Channels.Add (expData);
					}
				}
			}
			// A false return is logged with the site name and path. An exception from this call is
			// not caught here; it reaches the report handler's catch, which skips that handler's
			// XiLogConfig.Save.
			bool createdOK = XiLogHostExport.ExportWINS("XiLog Host", data, path);
			if (!createdOK)
			{
				XiLogLoggerPlugIn.LogError((object)null, String.Format(Resources.String_Error_WINSExportFailed, data.Name, path));
			}
		}

		/// <summary>
		/// Fills the first channel of a WINS file with the Total, Maximum and Minimum readings of
		/// the same function type as loggingFunction. The total is read at the block's finish time,
		/// and the maximum and minimum at its start time.
		/// </summary>
		private static void AddWINSChannelData(ArrayList loggingFunctions, LoggingFunction loggingFunction, LoggedDataBlock loggedDataBlock, Valmebex.WINSFormat.WINSFile winsFile)
		{
			// The as-cast gives null if the first channel is not ChannelData, and the out
			// arguments below would then throw NullReferenceException.
			Valmebex.WINSFormat.ChannelData channelData = winsFile.Channels[0] as Valmebex.WINSFormat.ChannelData;
			LoggingFunction lf = FindLoggingFunction(loggingFunctions, loggingFunction.Type.LoggingFunctionEnum, ReadingsTypeEnum.Total);
			if (lf != null)
			{
				// GetReadingContaining writes straight into the field through out; the units are
				// set only when it reports success.
				if (lf.GetReadingContaining(loggedDataBlock.DataFinish, out channelData.Total))
					channelData.TotalUnits = lf.DataUnits;
			}

			lf = FindLoggingFunction(loggingFunctions, loggingFunction.Type.LoggingFunctionEnum, ReadingsTypeEnum.Maximum);
			if (lf != null)
			{
				if (lf.GetReadingContaining(loggedDataBlock.DataStart, out channelData.Max))
					channelData.MaxUnits = lf.DataUnits;
			}

			lf = FindLoggingFunction(loggingFunctions, loggingFunction.Type.LoggingFunctionEnum, ReadingsTypeEnum.Minimum);
			if (lf != null)
			{
				if (lf.GetReadingContaining(loggedDataBlock.DataStart, out channelData.Min))
					channelData.MinUnits = lf.DataUnits;
			}
		}

		/// <summary>
		/// Returns the first function, in list order, that has both the given function type and the
		/// given readings type, or null if there is none. Any later duplicates are ignored.
		/// </summary>
		private static LoggingFunction FindLoggingFunction(ArrayList loggingFunctions, LoggingFunctionEnum loggingFunctionEnum, ReadingsTypeEnum readingsTypeEnum)
		{
			foreach (LoggingFunction lf in loggingFunctions)
			{
				if (lf.Type.LoggingFunctionEnum == loggingFunctionEnum
					&& lf.ReadingsType.ReadingsTypeEnum == readingsTypeEnum)
					return lf;
			}
			return null;
		}

		/// <summary>
		/// Same steps, order and failure handling as the 11-bit report handler, applied to 10-bit
		/// reports.
		/// </summary>
		private void logger__10BitReportMessageResponseReceived(object sender, _10BitReportMessageResponseEventArgs e)
		{
			try
			{
				lock(this)
				{
					XiLogProperties props = this.GetXiLogProperties(e.PhoneNumber);
					string msg = string.Format("({0}) {1} {2}", XiLogRes.GetResourceString("srReportMsg"), e.StartDateTime.ToShortDateString(), e.LoggerChannel.ToString());
					this.LogMessage(props, msg);

					SMSLoggingData smsData = new SMSLoggingData(props);
					smsData.Save(e);
					ArrayList loggingFunctions = new ArrayList();
					smsData.AddLoggingFunctions(loggingFunctions);

					foreach (DalleRex.CommonData.LoggingFunction loggingFunc in loggingFunctions)
					{
						DalleRex.Logger.XiLog.UI.XiLogLoggerPlugIn.Database.AddLoggingFunction(loggingFunc);
					}
					XiLogSettings settings = new XiLogSettings();
					if (settings.WINSExportEnabled)
					{
						ExportWINS(loggingFunctions, settings.WINSExportPath, props);
					}
					XiLogConfig.Save (props, this.DB);
				}
			}
			catch (Exception ex)
			{
				XiLogLoggerPlugIn.LogError(this, ex);
			}
		}

		private void logger_NameResponseReceived(object sender, StringResponseEventArgs e)
		{
			// A lock written before try covers the whole try and catch, which gives the same
			// locking as the handlers above.
			lock(this)
			try
			{
				XiLogProperties props = this.GetXiLogProperties(e.PhoneNumber);
				// The sender's site takes the logger's name, unless it is illegal or another site's.
				PWObject site = this.DB.FindObject(props.Name, ObjectType.Site, null, false);
				this.DB.RenamePWObject(site, e.Value);
				// Reads the name back from the site object after the rename instead of using
				// e.Value, so the stored properties follow the database's site name.
				props.Name = site.Name;
				XiLogConfig.Save(props, this.DB);
				// Logged after the rename, so the line carries the new name as its prefix.
				this.LogMessage(props, e);
			}
			catch (Exception ex)
			{
				XiLogLoggerPlugIn.LogError(this, ex);
			}
		}

		private void logger_CommissioningModeResponseReceived(object sender, BooleanResponseEventArgs e)
		{
			lock(this)
			try
			{
				XiLogProperties props = this.GetXiLogProperties(e.PhoneNumber);
				// Stores the reported commissioning flag as it arrived.
				props.Commissioning = e.Value;
				XiLogConfig.Save(props, this.DB);
				this.LogMessage(props, e);
			}
			catch (Exception ex)
			{
				XiLogLoggerPlugIn.LogError(this, ex);
			}
		}

		private void logger_HN1RespReceived(object sender, StringResponseEventArgs e)
		{
			lock(this)
			try
			{
				XiLogProperties props = this.GetXiLogProperties(e.PhoneNumber);
				// Stores the first host number exactly as reported.
				props.HostNumber1 = e.Value;
				XiLogConfig.Save(props, this.DB);
				this.LogMessage(props, e);
			}
			catch (Exception ex)
			{
				XiLogLoggerPlugIn.LogError(this, ex);
			}
		}

		private void logger_StandbyRespReceived(object sender, StartEndDaysArgs e)
		{
			lock(this)
			try
			{
				XiLogProperties props = this.GetXiLogProperties(e.PhoneNumber);
				// Copies the reported start and end days into the stored standby period. The log
				// line uses DisplayString instead of the raw reply.
				props.Standby.Copy(e);
				XiLogConfig.Save(props, this.DB);
				string msg = e.DisplayString();
				this.LogMessage(props, msg);
			}
			catch (Exception ex)
			{
				XiLogLoggerPlugIn.LogError(this, ex);
			}
		}

		private void logger_EventWindowRespReceived(object sender, StartEndDaysArgs e)
		{
			lock(this)
			try
			{
				XiLogProperties props = this.GetXiLogProperties(e.PhoneNumber);
				// Copies the reported start and end days into the stored event window, then logs
				// the raw reply.
				props.EventWindow.Copy(e);
				XiLogConfig.Save(props, this.DB);
				this.LogMessage(props, e);
			}
			catch (Exception ex)
			{
				XiLogLoggerPlugIn.LogError(this, ex);
			}
		}

		private void logger_AlarmNumberRespReceived(object sender, StringResponseEventArgs e)
		{
			lock(this)
			try
			{
				XiLogProperties props = this.GetXiLogProperties(e.PhoneNumber);
				// The character just before '=' picks the slot: '1' sets AlarmNumber1 and '2' sets
				// AlarmNumber2.
				int i = e.TextResponse.IndexOf('=');
				// Requires '=' at index 2 or later. With no '=' (index -1) or with '=' in the
				// first two positions, nothing is saved or logged.
				if (i > 1)
				{
					char c = e.TextResponse[i - 1];
					switch (c)
					{
						case '1':
							props.AlarmNumber1 = e.Value;
							break;
						case '2':
							props.AlarmNumber2 = e.Value;
							break;
					}
					XiLogConfig.Save(props, this.DB);
					this.LogMessage(props, e);
				}
			}
			catch (Exception ex)
			{
				XiLogLoggerPlugIn.LogError(this, ex);
			}
		}

		private void logger_AlarmStandyDurRespReceived(object sender, StringResponseEventArgs e)
		{
			lock(this)
			try
			{
				XiLogProperties props = this.GetXiLogProperties(e.PhoneNumber);
				// int.Parse throws FormatException for non-numeric text and OverflowException
				// outside the int range; the catch logs the error and nothing is saved.
				props.AlarmStandby = int.Parse(e.Value);
				XiLogConfig.Save(props, this.DB);
				this.LogMessage(props, e);
			}
			catch (Exception ex)
			{
				XiLogLoggerPlugIn.LogError(this, ex);
			}
		}

		private void logger_CCAResponseReceived(object sender, AnalogueChannelArgs e)
		{
			lock(this)
			try
			{
				XiLogProperties props = this.GetXiLogProperties(e.PhoneNumber);
				// Only the first analogue channel on the reply's board is set up. If none matches,
				// the properties are saved unchanged.
				foreach (AnalogueChannelProperties acp in props.AnalogueChannels)
				{
					if (acp.Board == e.Board)
					{
						acp.Setup(e);
						break;
					}
				}
				XiLogConfig.Save(props, this.DB);
				this.LogMessage(props, e);
			}
			catch (Exception ex)
			{
				XiLogLoggerPlugIn.LogError(this, ex);
			}
		}

		private void logger_CCDResponseReceived(object sender, DigitalChannelArgs e)
		{
			lock(this)
			try
			{
				XiLogProperties props = this.GetXiLogProperties(e.PhoneNumber);
				// Only the first digital channel on the reply's board is set up; with no match the
				// properties are saved unchanged.
				foreach (DigitalChannelProperties dcp in props.DigitalChannels)
				{
					if (dcp.Board == e.Board)
					{
						dcp.Setup(e);
						break;
					}
				}
				XiLogConfig.Save(props, this.DB);
				this.LogMessage(props, e);
			}
			catch (Exception ex)
			{
				XiLogLoggerPlugIn.LogError(this, ex);
			}
		}

		private void logger_FlowTotalResponseReceived(object sender, FlowTotalResponseEventArgs e)
		{
			lock(this)
			try
			{
				XiLogProperties props = this.GetXiLogProperties(e.PhoneNumber);
				// Stores the flow total on the first digital channel whose board matches the
				// reply.
				foreach (DigitalChannelProperties dcp in props.DigitalChannels)
				{
					if (dcp.Board == e.Board)
					{
						dcp.FlowTotal = e.FlowTotal;
						break;
					}
				}
				XiLogConfig.Save(props, this.DB);
				this.LogMessage(props, e);
			}
			catch (Exception ex)
			{
				XiLogLoggerPlugIn.LogError(this, ex);
			}
		}

		private void logger_WindowedEventTriggerRespReceived(object sender, WindowedEventArgs e)
		{
			lock(this)
			try
			{
				XiLogProperties props = this.GetXiLogProperties(e.PhoneNumber);
				// IsAnalogue chooses which list of channels is searched for the board.
				if (e.IsAnalogue)
				{
					// There is no break here, so every channel on the matching board gets the
					// triggers, unlike the channel-setup handlers that stop at the first match.
					foreach (AnalogueChannelProperties acp in props.AnalogueChannels)
					{
						if (acp.Board == e.Board)
						{
							acp.Events.WindowedEvents.Copy(e.Triggers);
						}
					}
				}
				else
				{
					foreach (DigitalChannelProperties dcp in props.DigitalChannels)
					{
						if (dcp.Board == e.Board)
						{
							dcp.Events.WindowedEvents.Copy(e.Triggers);
						}
					}
				}
				XiLogConfig.Save(props, this.DB);
				this.LogMessage(props, e);
			}
			catch (Exception ex)
			{
				XiLogLoggerPlugIn.LogError(this, ex);
			}
		}

		private void logger_DailyEventTriggerRespReceived(object sender, DailyEventArgs e)
		{
			lock(this)
			try
			{
				XiLogProperties props = this.GetXiLogProperties(e.PhoneNumber);
				if (e.IsAnalogue)
				{
					// As with windowed triggers, every channel on the matching board is updated,
					// not only the first.
					foreach (AnalogueChannelProperties acp in props.AnalogueChannels)
					{
						if (acp.Board == e.Board)
						{
							acp.Events.DailyEvents.Copy(e.Triggers);
						}
					}
				}
				else
				{
					foreach (DigitalChannelProperties dcp in props.DigitalChannels)
					{
						if (dcp.Board == e.Board)
						{
							dcp.Events.DailyEvents.Copy(e.Triggers);
						}
					}
				}
				XiLogConfig.Save(props, this.DB);
				this.LogMessage(props, e);
			}
			catch (Exception ex)
			{
				XiLogLoggerPlugIn.LogError(this, ex);
			}
		}

		/// <summary>
		/// Forwards an outgoing message request from the logger to the plug-in's SMS sending; it is
		/// attached only in the Infield application.
		/// </summary>
		private void logger_OnSendSMS(string msg, string phoneNumber)
		{
			XiLogLoggerPlugIn.SendSMS(msg, phoneNumber);
		}

		#endregion Help Functions
	}
}
