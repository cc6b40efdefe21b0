/*
 * Connects one XiLog channel's hardware properties to the generic channel configuration that is
 * written to and read from XML. While saving, XiLogConfig creates one instance per digital and
 * analogue channel, and Init copies that channel's ID, sensor, description and logging function
 * into the base fields. On save, the channel writes its own XML and then adds the logging
 * functions its type implies. On load, the base fields are pushed back into the channel unless the
 * owning config is doing a database-specific load.
 */
using System;
using Valmebex.Logger.XiLog.HW;
using Valmebex.Logger.XiLog.HW.Properties;

using System.Xml;
using System.Collections;
using DalleRex.CommonData;

namespace DalleRex.Logger.XiLog.DB
{
    /// <summary>
    /// This class implements the specific ChannelConfig class
    /// for the XiLog logger. It reads and writes its configuration
    /// into an XMLElement object.
    /// </summary>
    public class XiLogChannelConfig : ChannelConfig
    {
        public XiLogChannelConfig():base(null)
        {
        }
        public XiLogChannelConfig(LoggerConfig cfg) : base(cfg)
        {
        }

        public XiLogChannelConfig(XiLogConfig cfg):base(cfg)
        {
            m_XiLogCfg = cfg;
        }
        public XiLogChannelConfig(XiLogConfig cfg, ChannelProperties channel):base(cfg)
        {
            m_XiLogCfg = cfg;
            Init(channel);
        }

        XiLogConfig m_XiLogCfg;
        ChannelProperties m_Channel;

        /// <summary>
        /// The arguments come from XiLogConfig.GetChannelArgs as either {config, channel} or
        /// {config}. A one-element array stores nothing here and leaves both fields as they were.
        /// </summary>
        public override void Init (object[] args)
        {
            base.Init (args);
            if (args.Length > 1)
            {
                if (args[0] is XiLogConfig)
                {
                    m_XiLogCfg = (XiLogConfig)args[0];
                }
                if (args[1] is ChannelProperties)
                {
                    Init((ChannelProperties)args[1]);
                }
            }
        }
        void Init(ChannelProperties channel)
        {
            m_Channel = channel;
            // The channel feeds the base fields only during a save; on a load the data flows the
            // other way, in LoadChannelXML.
            if (m_Channel != null && m_XiLogCfg != null && m_XiLogCfg.IsSaving)
            {
                ID = m_Channel.ID;
                SensorName = m_Channel.SensorName;
                Description = m_Channel.ChannelDescription;
                LoggingFunction = m_Channel.LoggingFunction;
            }
        }
        protected override bool SaveChannelXML(XmlElement e)
        {
            if (m_Channel == null)
            {
                return false;
            }

            m_Channel.SaveXml(e, XMLDocument);
            SaveLoggingFunctions();
            return true;
        }

        /// <summary>
        /// Each call appends to LoggingFunctions: always a 15-minute General function in the
        /// channel's units, plus one daily Cumulative for FLOW, or a daily Minimum and Maximum for
        /// LEVEL and ANALOGUE. For example, a LEVEL channel gets three entries and an unlisted type
        /// gets one.
        /// </summary>
        void SaveLoggingFunctions()
        {
            LoggingFunctionConfig logFunc = null;

            logFunc = new LoggingFunctionConfig(this);
            logFunc.ReadingsType = new ReadingsType(ReadingsTypeEnum.General);
            logFunc.DataUnits = m_Channel.Units;
            logFunc.DataInterval= new TimeSpan(0,15,0);
            LoggingFunctions.Add(logFunc);
            switch (LoggingFunction)
            {
                case LoggingFunctionEnum.FLOW:
                    logFunc = new LoggingFunctionConfig(this);
                    logFunc.ReadingsType = new ReadingsType(ReadingsTypeEnum.Cumulative);
                    logFunc.DataUnits = m_Channel.Units;
                    logFunc.DataInterval= new TimeSpan(1,0,0,0,0);
                    LoggingFunctions.Add(logFunc);
                    break;
                case LoggingFunctionEnum.LEVEL:
                case LoggingFunctionEnum.ANALOGUE:
                    logFunc = new LoggingFunctionConfig(this);
                    logFunc.ReadingsType = new ReadingsType(ReadingsTypeEnum.Minimum);
                    logFunc.DataUnits = m_Channel.Units;
                    logFunc.DataInterval = new TimeSpan(1,0,0,0,0);
                    LoggingFunctions.Add(logFunc);
                    logFunc = new LoggingFunctionConfig(this);
                    logFunc.ReadingsType = new ReadingsType(ReadingsTypeEnum.Maximum);
                    logFunc.DataUnits = m_Channel.Units;
                    logFunc.DataInterval = new TimeSpan(1,0,0,0,0);
                    LoggingFunctions.Add(logFunc);
                    break;
            }
        }

        /// <summary>
        /// Reports success even when it changes nothing: with no channel, no owning config, or a
        /// database-specific load.
        /// </summary>
        protected override bool LoadChannelXML(XmlElement e)
        {
            if (m_Channel == null)
            {
                return true;
            }

            if (m_XiLogCfg == null)
            {
                return true;
            }

            if (m_XiLogCfg.IsDBSpecific)
            {
                return true;
            }

            // Values read by the generic loader are copied into the channel first, and the
            // channel's own LoadXml is applied after them.
            m_Channel.LoggingFunction = LoggingFunction;
            m_Channel.SetSensor(SensorName);
            m_Channel.ChannelDescription = Description;

            m_Channel.LoadXml(e, XMLDocument);
            return true;
        }
        /// <summary>
        /// Returns false only when no channel is attached. The message is matched
        /// case-insensitively, and any message other than getreportcontrols adds nothing beyond
        /// what the base call added.
        /// </summary>
        public override bool GetCustomChannelInfo (string strMessage, ref ArrayList arData)
        {
            base.GetCustomChannelInfo (strMessage, ref arData);
            if (m_Channel == null)
            {
                return false;
            }
            switch (strMessage.ToLower())
            {
                case "getreportcontrols":
                    m_Channel.GetValues(arData);
                    break;
            }
            return true;
        }
    }
}
