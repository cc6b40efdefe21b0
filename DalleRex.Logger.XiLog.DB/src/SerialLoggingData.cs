/*
 * Splits a set of daily reports from a serial logger into per-channel logging data, then merges
 * the results by logging function. The constructor walks every daily report at once and picks the
 * digital and analogue channel configured for that report's board. For each channel found it
 * builds a report message and saves it through a new SMSLoggingData kept in m_LogData.
 * GetLoggingFunctions then reads the logging functions back from all those objects and merges the
 * ones that share a full description into one function each.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using DalleRex.CommonData;
using DalleRex.CommonLib;
using Valmebex.Logger.XiLog;
using Valmebex.Logger.XiLog.HW.Properties;
using Valmebex.Logger.XiLog.HW.Args;

namespace DalleRex.Logger.XiLog.DB
{
    public class SerialLoggingData
    {
        /// <summary>
        /// Enumerated as DailyReportArgs and also supplies the channel list; both are read only
        /// during construction.
        /// </summary>
        private SerialLogDataProperties m_Data;
        /// <summary>
        /// Holds one SMSLoggingData per channel saved, in report order; GetLoggingFunctions reads
        /// this list.
        /// </summary>
        private ArrayList m_LogData = new ArrayList();

        public SerialLoggingData(SerialLogDataProperties Data)
        {
            m_Data = Data;
            Save();
        }

        private void Save()
        {
            _11BitReportMessageResponseEventArgs.LoggerChannelEnum channel = 0;

            foreach (DailyReportArgs itr in m_Data)
            {
                ChannelProperties chnl = null;
                // There is no break, so when several digital channels sit on the report's board,
                // the last one in the list wins.
                foreach (ChannelProperties itrChannel in m_Data.Channels)
                {
                    if (itrChannel.Board == itr.Board.Board
                        && itrChannel is DigitalChannelProperties)
                    {
                        chnl = itrChannel;
                    }
                }

                DigitalChannelProperties digitalChannel = chnl as DigitalChannelProperties;

                // The comms expansion board maps its digital channel to Channel0 and its analogue
                // channel to Channel1; every other board type uses Channel2 and Channel3.
                if (itr.Board.Board ==
                    BoardProperties.BoardType.CommsExpansionBoard)
                {
                    channel = _11BitReportMessageResponseEventArgs.LoggerChannelEnum.Channel0;
                }
                else
                {
                    channel = _11BitReportMessageResponseEventArgs.LoggerChannelEnum.Channel2;
                }

                // A board with no digital channel is skipped for this report, without affecting
                // the analogue step below.
                if (digitalChannel != null)
                {
                    Save(digitalChannel, itr, channel);
                }

                chnl = null;
                // Repeats the search above for analogue channels; chnl was reset first so that a
                // digital match cannot carry over.
                foreach (ChannelProperties itrChannel in m_Data.Channels)
                {
                    if (itrChannel.Board == itr.Board.Board
                        && itrChannel is AnalogueChannelProperties)
                    {
                        chnl = itrChannel;
                    }
                }

                AnalogueChannelProperties analogueChannel = chnl as
                    AnalogueChannelProperties;

                if (itr.Board.Board ==
                    BoardProperties.BoardType.CommsExpansionBoard)
                {
                    channel = _11BitReportMessageResponseEventArgs.LoggerChannelEnum.Channel1;
                }
                else
                {
                    channel = _11BitReportMessageResponseEventArgs.LoggerChannelEnum.Channel3;
                }

                if (analogueChannel != null)
                {
                    Save(analogueChannel, itr, channel);
                }
            }
        }

        private void Save(ChannelProperties props,
            DailyReportArgs rawData, _11BitReportMessageResponseEventArgs.LoggerChannelEnum enumCh)
        {
            _11BitReportMessageResponseEventArgs data =
                new _11BitReportMessageResponseEventArgs();

            data.StartDateTime = rawData.Date;
            data.LoggerChannel = enumCh;
            data.LoggingFunction = props.LoggingFunction;
            // Converts the channel's unit through DataUnitsType into the report's unit
            // enumeration.
            data.Units = (DataUnitsEnum)(DataUnitsType)props.Units;
            data.PressureMax = rawData.Max;
            data.PressureMin = rawData.Min;
            data.FlowTotal = rawData.FlowTotal;
            // Flow total units are fixed here, whatever the channel's own units are.
            data.FlowTotalUnits = DataUnitsEnum.Summation_m;

            // Digital channels take the report's flow values and analogue channels take its
            // pressure values; min, max and flow total are copied for both.
            if (props is DigitalChannelProperties)
            {
                data.DataValues = rawData.Flow;
            }
            else
            {
                data.DataValues = rawData.Pressure;
            }

            SMSLoggingData logData = new SMSLoggingData(props.XiLog);
            logData.Save(data);
            m_LogData.Add(logData);
        }

        public ArrayList GetLoggingFunctions()
        {
            ArrayList list = new ArrayList();

            // Build a temporary structure in which points for the same
            // logging function are grouped together
            Dictionary<string, List<LoggingFunction>> lookup = new Dictionary<string,List<LoggingFunction>>();

            // Each SMSLoggingData fills a fresh list, so functions from different channels and
            // reports are grouped only by FullDescription.
            foreach (SMSLoggingData itr in m_LogData)
            {
                ArrayList logList = new ArrayList();

                itr.AddLoggingFunctions(logList);

                foreach (LoggingFunction func in logList)
                {
                    if (!lookup.ContainsKey(func.FullDescription))
                        lookup[func.FullDescription] = new List<LoggingFunction>();

                    lookup[func.FullDescription].Add (func);
                }
            }

            // We now have a list of points for each logging function, so need
            // to:
            //
            // (a) sort the lists so that the points are in time order
            // (b) merge the data blocks for an single logging function
            foreach (List<LoggingFunction> points in lookup.Values)
            {
                // The points are sorted with LoggingFunction's own ordering before merging, so
                // data blocks are appended in that order.
                points.Sort();

                // The first point is cloned so that the stored function is not changed. For
                // example, with points A, B and C the result is A's clone plus the data blocks of
                // B and then of C.
                LoggingFunction result = (points.Count > 0) ? points[0].Clone() : null;

                int nPoint = 0;
                foreach (LoggingFunction point in points)
                {
                    if (nPoint > 0)
                    {
                        foreach (LoggedDataBlock db in point.GetDataBlocks())
                            result.AddDataBlock(db);
                    }
                    nPoint++;
                }

                list.Add(result);
            }

            return list;
        }
    }
}
