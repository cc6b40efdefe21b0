using System;
using System.Collections;
using Valmebex.Logger.XiLog;
using Valmebex.Logger.XiLog.HW;
using Valmebex.Logger.XiLog.HW.Properties;
using DalleRex.CommonData;
using DalleRex.DataBaseLibrary;
/* The SMSLoggingData class has the mechanism to get the data that
 * is collected via SMS and save that data into a list of logging
 * functions. These logging functions may then be saved in the database*/
namespace DalleRex.Logger.XiLog.DB
{
    /// <summary>
    /// This class contains the Logging functions necessary 
    /// to add to the database given an on-line request.
    /// </summary>
    public class SMSLoggingData
    {
        /// <summary>
        /// This constructor sets the XiLog logger properties object
        /// </summary>
        /// <param name="props">Logger properties</param>
        public SMSLoggingData(XiLogProperties props)
        {
            // A null properties object makes both Save methods do nothing.
            m_Props = props;
        }

        XiLogProperties m_Props;
        /// <summary>
        /// Functions are kept in the order they are added, which is the order AddLoggingFunctions
        /// hands them out.
        /// </summary>
        ArrayList m_LoggingFunction = new ArrayList();

        /// <summary>
        /// This routine saves the logged data for 10 Bit response based events
        /// into the list of logging functions.
        /// </summary>
        /// <param name="args10Bit">Response event arguments</param>
        // ****** DANGER **** You can 
        // not add any loggingfunctions unless they are on 15 minute intervals!!!
        // No method exsists for combining logging functions! ****** DANGER ****
        public void Save(_10BitReportMessageResponseEventArgs args10Bit)
        {
            if (m_Props == null || args10Bit == null)
            {
                return;
            }
            // convert the properties and save them in a logging object
            int chanNumber = 1;
            string name = args10Bit.LoggingFunction.ToString();
            XilogLoggingFunction log = new XilogLoggingFunction();
            log.ReadingsType = (ReadingsType)ReadingsTypeEnum.General;
            // Interval readings are always stored at 15 minutes, and the first value is dated one
            // interval after the start, e.g. a start of 08:00 gives 08:15.
            log.DataInterval = new TimeSpan(0, 0, 15, 0, 0);
            log.DataUnits = new DataUnitsType(args10Bit.Units);
            log.SiteName = m_Props.Name;
            log.Type = (LoggingFunctionType)args10Bit.LoggingFunction;
            log.m_Channel = args10Bit.LoggerChannel;
            log.Name = string.Format("{0} {1}", name, chanNumber);
            log.AddLoggedDataBlock(args10Bit.StartDateTime.Add(
                log.DataInterval), GetValues(args10Bit.DataValues), args10Bit.Units);
            Add(log);
            // A 10-bit report always writes its daily total to channel 1.
            SaveCumulative(args10Bit, chanNumber);
        }

        void Add(LoggingFunction logFunc)
        {
            foreach (LoggingFunction log in m_LoggingFunction)
            {
                // This compares references only, so two separate functions with the same name and
                // channel are both kept.
                if (log == logFunc)
                {
                    return;
                }
            }
            m_LoggingFunction.Add(logFunc);
        }

        void SaveCumulative(_10BitReportMessageResponseEventArgs args10Bit, int channel)
        {
            // The daily total is dated midnight at the start of the following day, e.g. a start of
            // 3 May 14:30 gives 4 May 00:00.
            DateTime d = args10Bit.StartDateTime.AddDays(1);
            DateTime d1 = new DateTime(d.Year, d.Month, d.Day, 0, 0, 0, 0); 
            XilogLoggingFunction log = new XilogLoggingFunction();
            log.ReadingsType = (ReadingsType)ReadingsTypeEnum.Cumulative;
            log.DataInterval = new TimeSpan(1, 0, 0, 0, 0);
            log.DataUnits = new DataUnitsType(args10Bit.FlowTotalUnits);
            log.SiteName = m_Props.Name;
            log.Type = (LoggingFunctionType)args10Bit.LoggingFunction;
            log.Name = string.Format("{0} {1}", args10Bit.LoggingFunction.ToString(), channel);
            log.m_Channel = channel;
            log.AddLoggedDataBlock(d1, GetValues(new double[] { args10Bit.FlowTotal }),
                args10Bit.FlowTotalUnits);
            Add(log);
        }
        /// <summary>
        /// This routine saves the logged data for 11 Bit response based events
        /// into the list of logging functions.
        /// </summary>
        /// <param name="args11Bit">Response Event Argumnets</param>
        // ****** DANGER **** You can 
        // not add any loggingfunctions unless they are on 15 minute intervals!!!
        // No method exsists for combining logging functions! ****** DANGER ****
        public void Save(_11BitReportMessageResponseEventArgs args11Bit)
        {
            if (m_Props == null || args11Bit == null)
            {
                return;
            }
            // convert the properties and save them in a logging object
            int chanNumber = 1;
            string name = args11Bit.LoggingFunction.ToString();
            XilogLoggingFunction log = new XilogLoggingFunction();
            log.ReadingsType = (ReadingsType)ReadingsTypeEnum.General;
            log.DataInterval = new TimeSpan(0, 0, 15, 0, 0);
            log.DataUnits = new DataUnitsType(args11Bit.Units);
            log.SiteName = m_Props.Name;
            log.Type = (LoggingFunctionType)args11Bit.LoggingFunction;
            // Channels not listed here keep channel 1 and produce only the interval series.
            switch (args11Bit.LoggerChannel)
            {
                case _11BitReportMessageResponseEventArgs.LoggerChannelEnum.DigitalChannel1:
                case _11BitReportMessageResponseEventArgs.LoggerChannelEnum.DigitalChannel2:
                    if (args11Bit.LoggerChannel == _11BitReportMessageResponseEventArgs.LoggerChannelEnum.DigitalChannel2)
                    {
                        chanNumber = 2;
                    }
                    log.Name = string.Format("{0} {1}", name, chanNumber);
                    // Only digital channels produce a daily total.
                    SaveCumulative(args11Bit, chanNumber);
                    break;
                case _11BitReportMessageResponseEventArgs.LoggerChannelEnum.AnalogueChannel1:
                case _11BitReportMessageResponseEventArgs.LoggerChannelEnum.AnalogueChannel2:
                    if (args11Bit.LoggerChannel == _11BitReportMessageResponseEventArgs.LoggerChannelEnum.AnalogueChannel2)
                    {
                        chanNumber = 2;
                    }
                    if (args11Bit.LoggingFunction == LoggingFunctionEnum.FLOW)
                    {
                        log.Name = string.Format("{0}{1} {2}",Valmebex.Logger.XiLog.HW.XiLogRes.GetResourceString("srAnalogue"), name, chanNumber);
                    }
                    else if (args11Bit.LoggingFunction == LoggingFunctionEnum.LEVEL)
                    {
                        log.Name = string.Format("{0} {1}", name, chanNumber);
                        // This can happen if one pressure float fails
                        if (!double.IsNaN(args11Bit.PressureMin) ||
                           !double.IsNaN(args11Bit.PressureMax))
                        {
                            args11Bit.MinMaxPressureUnits = DataUnitsEnum.kPa;
                        }
                    }
                    else
                    {
                        log.Name = string.Format("{0} {1}", name, chanNumber);
                    }
                    // Unspecified units mean the report carries no min or max, so no daily extreme
                    // series is written.
                    if (args11Bit.MinMaxPressureUnits != DataUnitsEnum.Unspecified)
                    {
                        SaveMinMax(args11Bit, chanNumber);
                    }
                    break;
                default:
                    break;
            }
            log.m_Channel = chanNumber;
            // The digital flag is worked out from the channel here, because the switch above only
            // set the name and channel number.
            log.m_IsDigitalChannel = (args11Bit.LoggerChannel == _11BitReportMessageResponseEventArgs.LoggerChannelEnum.DigitalChannel1 || args11Bit.LoggerChannel == _11BitReportMessageResponseEventArgs.LoggerChannelEnum.DigitalChannel2);
            log.AddLoggedDataBlock(args11Bit.StartDateTime.Add(
                log.DataInterval), GetValues(args11Bit.DataValues), args11Bit.Units);
            Add(log);
        }

        void SaveCumulative(_11BitReportMessageResponseEventArgs args11Bit, int channel)
        {
            DateTime d = new DateTime(args11Bit.StartDateTime.Year,
                args11Bit.StartDateTime.Month, args11Bit.StartDateTime.Day, 0, 0, 0, 0);
            d = d.AddDays(1);
            XilogLoggingFunction log = new XilogLoggingFunction();
            log.ReadingsType = (ReadingsType)ReadingsTypeEnum.Cumulative;
            log.DataInterval = new TimeSpan(1, 0, 0, 0, 0);
            log.DataUnits = new DataUnitsType(args11Bit.FlowTotalUnits);
            log.SiteName = m_Props.Name;
            log.Type = (LoggingFunctionType)args11Bit.LoggingFunction;
            log.Name = string.Format("{0} {1}", args11Bit.LoggingFunction.ToString(), channel);
            log.m_Channel = channel;
            log.m_IsDigitalChannel = (args11Bit.LoggerChannel == _11BitReportMessageResponseEventArgs.LoggerChannelEnum.DigitalChannel1 || args11Bit.LoggerChannel == _11BitReportMessageResponseEventArgs.LoggerChannelEnum.DigitalChannel2);
            log.AddLoggedDataBlock(d, GetValues(new double[] { args11Bit.FlowTotal }),
                args11Bit.FlowTotalUnits);
            Add(log);
        }

        void SaveMinMax(_11BitReportMessageResponseEventArgs args11Bit, int channel)
        {
            // Min and max are dated at midnight on the report's start day, unlike daily totals,
            // which go to the next midnight.
            DateTime d = new DateTime(args11Bit.StartDateTime.Year,
                args11Bit.StartDateTime.Month, args11Bit.StartDateTime.Day, 0, 0, 0, 0);
            // add the units
            XilogLoggingFunction log = new XilogLoggingFunction();
            log.ReadingsType = (ReadingsType)ReadingsTypeEnum.Minimum;
            log.DataInterval = new TimeSpan(1, 0, 0, 0, 0);
            log.DataUnits = new DataUnitsType(args11Bit.Units);
            log.SiteName = m_Props.Name;
            log.Type = (LoggingFunctionType)args11Bit.LoggingFunction;
            log.Name = string.Format("{0} {1}", args11Bit.LoggingFunction.ToString(), channel);
            log.m_Channel = channel;
            log.m_IsDigitalChannel = (args11Bit.LoggerChannel == _11BitReportMessageResponseEventArgs.LoggerChannelEnum.DigitalChannel1 || args11Bit.LoggerChannel == _11BitReportMessageResponseEventArgs.LoggerChannelEnum.DigitalChannel2);
            log.AddLoggedDataBlock(d, GetValues(new double[] { args11Bit.PressureMin }), args11Bit.Units);
            Add(log);
            log = new XilogLoggingFunction();
            log.ReadingsType = (ReadingsType)ReadingsTypeEnum.Maximum;
            log.DataInterval = new TimeSpan(1, 0, 0, 0, 0);
            log.DataUnits = new DataUnitsType(args11Bit.Units);
            log.SiteName = m_Props.Name;
            log.Type = (LoggingFunctionType)args11Bit.LoggingFunction;
            log.Name = string.Format("{0} {1}", args11Bit.LoggingFunction.ToString(), channel);
            log.m_Channel = channel;
            log.m_IsDigitalChannel = (args11Bit.LoggerChannel == _11BitReportMessageResponseEventArgs.LoggerChannelEnum.DigitalChannel1 || args11Bit.LoggerChannel == _11BitReportMessageResponseEventArgs.LoggerChannelEnum.DigitalChannel2);
            log.AddLoggedDataBlock(d, GetValues(new double[] { args11Bit.PressureMax }), args11Bit.Units);
            Add(log);
        }

        double[] GetValues(double[] values)
        {
            for (int i = 0; i < values.Length; i++)
            {
                try
                {
                    long l = (long)values[i];

                    // A value whose whole part equals the no-value code is set to exactly that
                    // code, e.g. a code plus 0.4 becomes the code.
                    if (l == (int)LoggingFunction.NO_VALUE)
                    {
                        values[i] = LoggingFunction.NO_VALUE;
                    }
                }
                catch
                {
                    // A cast that throws still maps the value to the no-value code.
                    values[i] = LoggingFunction.NO_VALUE;
                }
            }
            // The values are changed in place, so the caller's array, including the report's
            // DataValues, is altered too.
            return values;
        }
        /// <summary>
        /// Adds the logging functions to an array
        /// </summary>
        /// <param name="lfs">ArrayList of logging functions</param>
        public void AddLoggingFunctions(ArrayList lfs)
        {
            foreach (LoggingFunction lf in m_LoggingFunction)
            {
                lfs.Add(lf);
            }
        }
    }

    /// <summary>
    /// This class will take care of storing the various data objects to current
    /// database Usage:
    ///     DatabaseHelper helper = new DatabaseHelper(db);
    ///     helper.Save(log);  where log is of type LoggingFunction.
    /// 
    /// </summary>
    public class DatabaseHelper
    {
        /// <summary>
        /// This constructor sets the Database on which to operate
        /// </summary>
        /// <param name="DB">Database on which to operate</param>
        public DatabaseHelper(DataBase DB)
        {
            m_DB = DB;
        }

        #region Fields
        DataBase m_DB;
        #endregion
        #region Properties
        /// <summary>
        /// Thsi property returns the database object that is being used
        /// to save the to. 
        /// </summary>
        protected DataBase Database
        {
            get { return m_DB; }
        }
        #endregion

        #region Methods
        /// <summary>
        /// Save a logging function
        /// </summary>
        /// <param name="log">Logging Function to be saved</param>
        public void Save(LoggingFunction log)
        {
            if (log == null)
            {
                return;
            }
            m_DB.AddLoggingFunction(log);
        }

        // Locate a logger via phone number
        public XiLogConfig FindSiteNameUsingPhoneNumber(string phoneNumber)
        {
            ArrayList sites = m_DB.Manager.LookUpPhoneNumberSites(phoneNumber);
            // With several sites on one number, only the first is used.
            if (sites.Count > 0)
            {
                PWObject pw = sites[0] as PWObject;
                XiLogConfig cfg = new XiLogConfig(m_DB);
                if (pw != null)
                {
                    m_DB.GetConfigData(pw, cfg);
                    return cfg;
                }
            }
            // Null is returned when no site matches or when the first match is not a PWObject.
            return null;
        }
        #endregion
    }
}
