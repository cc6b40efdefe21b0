/*
 * Turns a logger's event log into report data, and carries an output index through an event's XML
 * configuration and report controls. The instance overrides each run the base EventConfig step
 * first; saving and loading then handle the output index only when that step succeeds. The static
 * GetEventData walks the log once and builds one typed entry per record. It then groups the
 * entries into one block per channel ID and wraps every block in a single EventData stamped with
 * the site name or serial number.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Xml;
using DalleRex.CommonData;
using DalleRex.CommonLib;
using DalleRex.PrimeLogControl;
using DalleRex.PrimeLogComms;

namespace DalleRex.PrimeLogUI.Config
{
    public class PrimeLogEventConfig : EventConfig
    {
        public PrimeLogEventConfig(PrimeLoggingFunctionConfig objLoggingFunctionConfig) : base(objLoggingFunctionConfig) { }

        public bool ActiveHigh = false;
        /// <summary>
        /// Index of the output the event drives; -1 means none is set, and in that state
        /// SaveEventXML writes no "Output" attribute.
        /// </summary>
        public int OutputIndex = -1;

        /// <summary>
        /// The base attributes are written first, and "Output" is added only when that save reports
        /// success and an index is set. For example, OutputIndex 3 gives Output="3", while -1 adds
        /// no attribute.
        /// </summary>
        protected override bool SaveEventXML(XmlElement objEventConfigElement)
        {
            bool blnIsXMLSaved;
            blnIsXMLSaved = base.SaveEventXML(objEventConfigElement);
            if (blnIsXMLSaved)
            {
                if (this.OutputIndex != -1)
                {
                    objEventConfigElement.SetAttribute("Output", this.OutputIndex.ToString());
                }
            }
            return blnIsXMLSaved;
        }

        protected override bool LoadEventXML(XmlElement objEventConfigElement)
        {
            bool blnIsXMLLoaded;
            blnIsXMLLoaded = base.LoadEventXML(objEventConfigElement);
            if (blnIsXMLLoaded)
            {
                // Read only after the base load succeeds, so a failed load keeps the previous
                // OutputIndex, which starts at -1.
                this.OutputIndex = LoggerConfig.GetXMLAttributeInt(objEventConfigElement, "Output", "");
            }
            return blnIsXMLLoaded;
        }

        /// <summary>
        /// The base handler runs first and may already fill arData. The message is then matched
        /// case-insensitively, so "GetReportControls" also lands in the case below.
        /// </summary>
        public override bool GetCustomEventInfo(string strMessage, ref ArrayList arData)
        {
            bool blnSuccess;
            blnSuccess = base.GetCustomEventInfo(strMessage, ref arData);
            switch (strMessage.ToLower())
            {
                case "getreportcontrols":
                    {
                        // Label and value go in as two consecutive items, a localized caption
                        // followed by the number: OutputIndex 2 appends the caption and "2". An
                        // index of 0 or -1 adds nothing.
                        if (this.OutputIndex > 0)
                        {
                            arData.Add(PrimeLogConfig.resourceManager.GetString("srOutputIndex:"));
                            arData.Add(this.OutputIndex.ToString());
                        }
                        // For this message the result is true whatever the base handler returned;
                        // any other message keeps the base result.
                        blnSuccess = true;
                        break;
                    }
            }
            return blnSuccess;
        }

        /// <summary>
        /// Builds report data from an event log, using the logger's channel configuration to fill
        /// in thresholds, alarm state and digital sensor details. The returned list holds exactly
        /// one EventData.
        /// </summary>
        public static ArrayList GetEventData(EventLog a_EventLog, Logger a_Logger)
        {
            ArrayList alEventData;
            EventData objEventData;
            EventDataBlock objEventDataBlock;
            Dictionary<string, EventDataBlock> dictEventDataBlocks;
            EventEntry enTemp;
            String strChannel;
            EventDataBlockTypes entDataBlockTypes;

            alEventData = new ArrayList();        //Used to return the eventdata;
            // Keyed by channel ID, with "Generic" for entries whose channel ID is empty. The first
            // entry seen for a key decides that block's type and extra parameters; later entries
            // for the key are only appended to it.
            dictEventDataBlocks = new Dictionary<string, EventDataBlock>();
            objEventDataBlock = null;
            foreach (EventLogEntry objSingleEventLogEntry
                     in a_EventLog.EventLogEntries)
            {
                enTemp = null;
                objEventDataBlock = null;
                // The record's event type picks the entry class, and the matching fields are
                // copied from the record into the typed entry.
                switch (objSingleEventLogEntry.EventType)
                {
                    case EventType.DataLogging:
                        {
                            enTemp = new DataLoggingEventEntry();
                            (enTemp as DataLoggingEventEntry).EventState = (DataLoggingEventState)objSingleEventLogEntry.EventState;
                            break;
                        }
                    case EventType.Threshold:
                        {
                            enTemp = new ThresholdEventEntry();
                            (enTemp as ThresholdEventEntry).Channel = ChannelConfig.IndexToID(objSingleEventLogEntry.m_intChannel);
                            (enTemp as ThresholdEventEntry).Value = objSingleEventLogEntry.m_dblValue;
                            (enTemp as ThresholdEventEntry).EventState = (ThresholdEventState)objSingleEventLogEntry.EventState;
                            // Low takes the channel's low threshold and High its high threshold;
                            // any other state leaves ThresholdValue unset. Alarmed is then true
                            // when the channel's basic-logging threshold event holds a non-zero
                            // Alarm value.
                            switch ((enTemp as ThresholdEventEntry).EventState)
                            {
                                case ThresholdEventState.Low: //Low Limit
                                    {
                                        (enTemp as ThresholdEventEntry).ThresholdValue = a_Logger.LoggChannel[ChannelConfig.idToIndex((enTemp as ThresholdEventEntry).Channel)].m_objLoggerData[0].mEvent[0].LowThreshold;
                                        break;
                                    }
                                case ThresholdEventState.High:
                                    {
                                        (enTemp as ThresholdEventEntry).ThresholdValue = a_Logger.LoggChannel[ChannelConfig.idToIndex((enTemp as ThresholdEventEntry).Channel)].m_objLoggerData[0].mEvent[0].HighThreshold;
                                        break;
                                    }
                            }
                            (enTemp as ThresholdEventEntry).Alarmed = !(a_Logger.LoggChannel[Convert.ToInt32(ChannelConfig.idToIndex((enTemp as ThresholdEventEntry).Channel))].m_objLoggerData[(Convert.ToInt32(enLogFuncType.BasicLogging))].mEvent[Convert.ToInt32(enEventNum.Threshold)].Alarm == 0);
                            break;
                        }
                    case EventType.ChangeOfState:
                        {
                            // Active is true only when the record's state is InitialState; every
                            // other change-of-state value gives false.
                            enTemp = new ChangeOfStateEventEntry();
                            (enTemp as ChangeOfStateEventEntry).Channel = ChannelConfig.IndexToID(objSingleEventLogEntry.m_intChannel);
                            (enTemp as ChangeOfStateEventEntry).EventState = (ChangeOfStateEventState)objSingleEventLogEntry.EventState;
                            (enTemp as ChangeOfStateEventEntry).Active = (enTemp as ChangeOfStateEventEntry).EventState == ChangeOfStateEventState.InitialState;
                            break;
                        }
                    case EventType.System:
                        {
                            enTemp = new SystemEventEntry();
                            (enTemp as SystemEventEntry).EventState = (SystemEventState)objSingleEventLogEntry.EventState;
                            // Only these two system states carry an output, taken from the
                            // record's m_bytCVR byte; other system entries keep their default
                            // OutputIndex.
                            if ((enTemp as SystemEventEntry).EventState == SystemEventState.ChangeOfState || (enTemp as SystemEventEntry).EventState == SystemEventState.ChangeOfDigitalContaminant)
                            {
                                (enTemp as SystemEventEntry).OutputIndex = objSingleEventLogEntry.m_bytCVR;
                            }
                            break;
                        }
                }
                enTemp.EventTime = objSingleEventLogEntry.m_dtDateTime;
                enTemp.EventType = objSingleEventLogEntry.EventType;
                // Sensor stays the block type unless a digital application below chooses Pump,
                // Overflow or Rain.
                entDataBlockTypes = EventDataBlockTypes.Sensor;
                // An event of no channel (index -1, such as logging started) has no digital sensor.
                if (objSingleEventLogEntry.m_intChannel >= 0 && a_Logger.LoggChannel[objSingleEventLogEntry.m_intChannel].DigSensor != null)
                {
                    // For a change-of-state entry on a channel with a digital sensor, the sensor's
                    // application sets the block type on both the entry and a new block, and fills
                    // that block's extra parameters. An application not listed here leaves no
                    // block, so the default Sensor block is made further down.
                    if (enTemp is ChangeOfStateEventEntry)
                    {
                        switch (a_Logger.LoggChannel[objSingleEventLogEntry.m_intChannel].DigSensor.ApplicationInt)
                        {
                            case CmdHostDigitalInfo.enDigApp.DApp_Pump: //Pump Station
                                {
                                    (enTemp as ChangeOfStateEventEntry).DataBlockType = EventDataBlockTypes.Pump;
                                    entDataBlockTypes = EventDataBlockTypes.Pump;
                                    objEventDataBlock = new EventDataBlock(entDataBlockTypes);
                                    // FlowRate (in m3/h, converted from the units the pump holds
                                    // it in) and HeightPerTip are written with two decimals in
                                    // the LanguageConversion number format, so 12.5 becomes
                                    // "12.50" with that format's decimal separator.
                                    Pump objPump = a_Logger.LoggChannel[objSingleEventLogEntry.m_intChannel].DigSensor.Application as Pump;
                                    objEventDataBlock.ExtraParameters.Add("FlowRate", DataUnitsType.ConvertUnits(objPump.FlowRate, objPump.FlowRateUnits, DataUnitsEnum.CubicMetresPerHour).ToString("F2", new LanguageConversion().NumberFormat));
                                    objEventDataBlock.ExtraParameters.Add("ActiveHigh", objPump.ActiveHigh.ToString());
                                    objEventDataBlock.ExtraParameters.Add("Channel", ChannelConfig.IndexToID(objSingleEventLogEntry.m_intChannel));
                                    break;
                                }
                            case CmdHostDigitalInfo.enDigApp.DApp_Overflow:
                                {
                                    (enTemp as ChangeOfStateEventEntry).DataBlockType = EventDataBlockTypes.Overflow;
                                    entDataBlockTypes = EventDataBlockTypes.Overflow;
                                    objEventDataBlock = new EventDataBlock(entDataBlockTypes);
                                    objEventDataBlock.ExtraParameters.Add("ActiveHigh", (a_Logger.LoggChannel[objSingleEventLogEntry.m_intChannel].DigSensor.Application as OverflowSensor).ActiveHigh.ToString());
                                    objEventDataBlock.ExtraParameters.Add("Channel", ChannelConfig.IndexToID(objSingleEventLogEntry.m_intChannel));
                                    break;

                                }
                            case CmdHostDigitalInfo.enDigApp.DApp_RainGauge:
                                {
                                    (enTemp as ChangeOfStateEventEntry).DataBlockType = EventDataBlockTypes.Rain;
                                    entDataBlockTypes = EventDataBlockTypes.Rain;
                                    objEventDataBlock = new EventDataBlock(entDataBlockTypes);
                                    objEventDataBlock.ExtraParameters.Add("HeightPerTip", (a_Logger.LoggChannel[objSingleEventLogEntry.m_intChannel].DigSensor.Application as RainGauge).HeightPerTip.ToString("F2", new LanguageConversion().NumberFormat));
                                    objEventDataBlock.ExtraParameters.Add("Channel", ChannelConfig.IndexToID(objSingleEventLogEntry.m_intChannel));
                                    break;
                                }
                        }

                    }
                    else if (enTemp is SystemEventEntry)
                    {
                        entDataBlockTypes = EventDataBlockTypes.Sensor;
                        objEventDataBlock = new EventDataBlock(entDataBlockTypes);

                    }
                }
                // An entry that reached here without a block gets one of the current type, which
                // is Sensor. This covers a negative channel, a channel with no digital sensor, an
                // unlisted application, and a data-logging entry.
                if (objEventDataBlock == null)
                {
                    objEventDataBlock = new EventDataBlock(entDataBlockTypes);
                }
                // The entry goes into this new block before the key lookup, so the block is
                // complete if it becomes the first for its key. When the key already exists, this
                // block is dropped and the entry goes to the existing block through AddEvent. For
                // example, two threshold records on one channel give one block holding both.
                objEventDataBlock.EventDataEntries.Add(enTemp);
                strChannel = ChannelConfig.IndexToID(objSingleEventLogEntry.m_intChannel);
                if (dictEventDataBlocks.ContainsKey(strChannel) == true)
                {
                    dictEventDataBlocks[strChannel].AddEvent(enTemp);
                    continue;
                }
                else if (strChannel == "")
                {
                    // Every entry with an empty channel ID shares one "Generic" block, which is
                    // created from the first such entry.
                    if (dictEventDataBlocks.ContainsKey("Generic"))
                        dictEventDataBlocks["Generic"].AddEvent(enTemp);
                    else
                        dictEventDataBlocks.Add("Generic", objEventDataBlock);
                }
                else
                {
                    dictEventDataBlocks.Add(strChannel, objEventDataBlock);
                }
            }
            objEventData = new EventData();
            alEventData.Add(objEventData);
            foreach(EventDataBlock objDataBlock in dictEventDataBlocks.Values)
            {
                objEventData.SetEventDataBlock(objDataBlock);
            }
            
            // An empty site name falls back to the serial number as text: no site name and serial
            // 12345 give SiteName "12345".
            if (a_Logger.SiteName != "")
                objEventData.SiteName = a_Logger.SiteName;
            else objEventData.SiteName = a_Logger.SerialNumber.ToString();
            return alEventData;
        }
    }
}
