/*
 * Translates logger settings between a Logger device object and this LoggerConfig-derived object,
 * and saves and loads the extra logger-level fields as XML. GetSettings pushes the stored site
 * details, channel configs, sensors, applications and logging functions into a Logger. SetSettings
 * reads a Logger back and appends one PrimeLogChannelConfig per available channel. LoggerObject
 * carries the type, test, node, grid, dial-out and output values that both directions and the XML
 * overrides share. PCAL is multiplied by 100 going to the Logger and divided by 100 coming back,
 * and both conversions log any exception and return false.
 */
using System;
using System.Collections.Generic;
using DalleRex.CommonData;
using DalleRex.PrimeLogControl;
using Valmebex.Utilities;
using System.Xml;
using DalleRex.PrimeLogComms;
using DalleRex.PrimeLogControl.Sensors;

namespace DalleRex.PrimeLogUI.Config
{
    /// <summary>
    /// Adds PrimeLog conversion to the generic LoggerConfig, which supplies SerialNumber, SiteName,
    /// Channels, XMLDocument, ConfigVersion and the XML attribute helpers used below.
    /// </summary>
    public class PrimeLogConfig : LoggerConfig
    {
        /// <summary>
        /// SetSettings writes this value into LoggerFamily. It is a mutable static, so changing it
        /// affects every instance converted afterwards.
        /// </summary>
        public static string LOGGER_FAMILY = "PrimeLog";

        /// <summary>
        /// A single resource manager shared by all instances, built from the base name
        /// PrimeLogUI.Language and the assembly that contains this code.
        /// </summary>
        public static ResourceManagerEx resourceManager = new ResourceManagerEx("PrimeLogUI.Language", System.Reflection.Assembly.GetExecutingAssembly());

        /// <summary>
        /// Holds logger-level values that have no home in the base config. SetSettings recreates it
        /// when null. GetSettings and LoadXMLLoggerConfigSection use it without a null check, while
        /// SaveXMLLoggerConfigSection skips its attributes when it is null.
        /// </summary>
        public Logger LoggerObject = new Logger();

        /// <summary>
        /// Nothing to set up, because LoggerObject already holds a new Logger from its field
        /// initialiser.
        /// </summary>
        public PrimeLogConfig()
        {
            
        }
        

        /// <summary>
        /// Copies this config into the caller's Logger. The Logger is changed in place and the
        /// reference itself is never replaced. Returns true only when every channel and logging
        /// function has been copied; on an exception the Logger keeps whatever was written before
        /// the failure.
        /// </summary>
        public bool GetSettings(ref Logger a_objLogger)
        {
            int iIndex = 0;
            // Stays false unless the try block reaches its end.
            bool fTemp = false;
            try
            {
                uint uiTemp = 0;

                // TryParse sets uiTemp to 0 when parsing fails. For example, "42" gives 42, while
                // "ABC", an empty string or a negative number gives 0, and no exception is raised.
                uint.TryParse(SerialNumber, out uiTemp);
                a_objLogger.SerialNumber =  uiTemp;
                a_objLogger.SiteName = SiteName;

                // The type is looked up by matching LoggerDescription against the sensor name
                // table and cast to the logger type enum.
                a_objLogger.LoggerType = (enLoggerType)PLUtility.Instance.SensorNameToIndex(LoggerDescription);
                a_objLogger.ThisPhoneNumber = PhoneNumber;
                a_objLogger.Notes = Notes;

                // This assignment comes later, so LoggerObject's type is the value the Logger ends
                // up with, whatever the description lookup produced.
                a_objLogger.LoggerType = LoggerObject.LoggerType;
                a_objLogger.NewConfig = LoggerObject.NewConfig;
                a_objLogger.TestName = LoggerObject.TestName;
                a_objLogger.Node = LoggerObject.Node;
                a_objLogger.DMA = LoggerObject.DMA;
                a_objLogger.GridRefEast = LoggerObject.GridRefEast;
                a_objLogger.GridRefNorth = LoggerObject.GridRefNorth;

                iIndex = 0;
                // The loop is bounded by LoggerObject's array, so the target's PhoneNumbersToDial
                // must be at least as long. A shorter target throws IndexOutOfRangeException,
                // which the catch turns into a false result.
                for (; iIndex < LoggerObject.PhoneNumbersToDial.Length; iIndex++)
                {
                    a_objLogger.PhoneNumbersToDial[iIndex] = LoggerObject.PhoneNumbersToDial[iIndex];
                }

                iIndex = 0;
                // The loop is bounded by the target's DigOutput length, so LoggerObject must have
                // at least as many outputs, each non-null. SetSettings and the constructor of
                // Logger are what fill those slots.
                for (; iIndex < a_objLogger.DigOutput.Length; iIndex++)
                {
                    a_objLogger.DigOutput[iIndex].ActiveHigh = LoggerObject.DigOutput[iIndex].ActiveHigh;
                    a_objLogger.DigOutput[iIndex].VolumeThreshold = LoggerObject.DigOutput[iIndex].VolumeThreshold;
                }

                // Every channel is marked unavailable first, so channels with no entry in
                // Channels, or with neither sensor type, end up switched off.
                foreach (Channel objChannel in a_objLogger.LoggChannel)
                {
                    objChannel.ChannelAvailable = false;
                }
                // Casting each entry to PrimeLogChannelConfig assumes Channels holds only that
                // type. GetChannelConfigType reports the same type.
                foreach (PrimeLogChannelConfig objChannelConfig in Channels)
                {
                    // The channel's ID is turned into the LoggChannel slot that every write in
                    // this iteration uses. Two configs with the same ID write to the same slot,
                    // and the later one wins.
                    iIndex = ChannelConfig.idToIndex(objChannelConfig.ID);

                    #region Digital channel configs

                    // A digital sensor takes precedence: the analogue branch runs only when
                    // objDigitalSensor is null.
                    if (objChannelConfig.objDigitalSensor != null)
                    {
                        a_objLogger.LoggChannel[iIndex].ChannelAvailable = true;
                        a_objLogger.LoggChannel[iIndex].DigSensor.SensorType = objChannelConfig.objDigitalSensor.SensorType;
                        a_objLogger.LoggChannel[iIndex].DigSensor.SensorConfig = objChannelConfig.objDigitalSensor.SensorConfig;
                        a_objLogger.LoggChannel[iIndex].DigSensor.ApplicationInt = objChannelConfig.objDigitalSensor.ApplicationInt;
                        a_objLogger.LoggChannel[iIndex].MeasType = objChannelConfig.LoggingFunction;
                        // ChannelNum becomes the position of the first channel name equal to the
                        // description. If no name matches, ChannelNum keeps its previous value.
                        for (int i = 0; i < PLUtility.Instance.ChannelName.Length; i++)
                        {
                            if (PLUtility.Instance.ChannelName[i] == objChannelConfig.Description)
                            {
                                a_objLogger.LoggChannel[iIndex].ChannelNum = i;

                                break;
                            }
                        }

                        #region Channel Types

                        // The application object is chosen by ApplicationInt. A value matching
                        // none of the four cases leaves the Logger's existing
                        // DigSensor.Application untouched.
                        if (objChannelConfig.objDigitalSensor.ApplicationInt == CmdHostDigitalInfo.enDigApp.FlowMeter)
                        {
                            // When ApplicationInt is FlowMeter, objFlowMeter must be set. A null
                            // here throws, and the catch turns that into false.
                            FlowMeter objFlowMeter = objChannelConfig.objFlowMeter;

                            // A fresh FlowMeter is created, so the Logger does not share the
                            // config's object. The remaining fields are copied onto it one by one.
                            a_objLogger.LoggChannel[iIndex].DigSensor.Application = new FlowMeter();
                            // SensorType is recovered from the stored SensorName, which
                            // SetSettings filled from FlowMeterName. The two lookups have to be
                            // inverses for this to round-trip.
                            a_objLogger.LoggChannel[iIndex].SensorType = PLUtility.Instance.SensorNameToIndex(objChannelConfig.SensorName);
                            ((FlowMeter)a_objLogger.LoggChannel[iIndex].DigSensor.Application).SensorNumber = objFlowMeter.SensorNumber;
                            ((FlowMeter)a_objLogger.LoggChannel[iIndex].DigSensor.Application).FCAL = objFlowMeter.FCAL;
                            ((FlowMeter)a_objLogger.LoggChannel[iIndex].DigSensor.Application).SamplePeriod = objFlowMeter.SamplePeriod;
                            ((FlowMeter)a_objLogger.LoggChannel[iIndex].DigSensor.Application).FlowTotalIndex = objFlowMeter.FlowTotalIndex;
                            ((FlowMeter)(a_objLogger.LoggChannel[iIndex].DigSensor.Application)).LowFlows = objFlowMeter.LowFlows;
                            // C1 and M1 are read from the digital sensor's Application.
                            // SetSettings assigns objFlowMeter as that same Application, so both
                            // reads see one object.
                            a_objLogger.LoggChannel[iIndex].DigSensor.Application.m_usC1 = objChannelConfig.objDigitalSensor.Application.m_usC1;
                            a_objLogger.LoggChannel[iIndex].DigSensor.Application.m_usM1 = objChannelConfig.objDigitalSensor.Application.m_usM1;
                        }
                        else if (objChannelConfig.objDigitalSensor.ApplicationInt == CmdHostDigitalInfo.enDigApp.RainGauge)
                        {
                            // The rain gauge needs only HeightPerTip, plus the shared C1 and M1
                            // values copied below.
                            RainGauge objRainGauge = objChannelConfig.objRainGauge;

                            a_objLogger.LoggChannel[iIndex].DigSensor.Application = new RainGauge();

                            ((RainGauge)a_objLogger.LoggChannel[iIndex].DigSensor.Application).HeightPerTip = objRainGauge.HeightPerTip;

                            a_objLogger.LoggChannel[iIndex].DigSensor.Application.m_usC1 = objChannelConfig.objDigitalSensor.Application.m_usC1;
                            a_objLogger.LoggChannel[iIndex].DigSensor.Application.m_usM1 = objChannelConfig.objDigitalSensor.Application.m_usM1;
                        }
                        else if (objChannelConfig.objDigitalSensor.ApplicationInt == CmdHostDigitalInfo.enDigApp.Pump)
                        {
                            // FlowRate is copied without unit conversion. SetSettings stored it in
                            // cubic metres per second, so that is the unit the Logger receives
                            // here.
                            Pump objPump = objChannelConfig.objPump;

                            a_objLogger.LoggChannel[iIndex].DigSensor.Application = new Pump();

                            ((Pump)a_objLogger.LoggChannel[iIndex].DigSensor.Application).FlowRate = objPump.FlowRate;
                            ((Pump)a_objLogger.LoggChannel[iIndex].DigSensor.Application).ActiveHigh = objPump.ActiveHigh;

                            a_objLogger.LoggChannel[iIndex].DigSensor.Application.m_usC1 = objChannelConfig.objDigitalSensor.Application.m_usC1;
                            a_objLogger.LoggChannel[iIndex].DigSensor.Application.m_usM1 = objChannelConfig.objDigitalSensor.Application.m_usM1;
                        }
                        else if (objChannelConfig.objDigitalSensor.ApplicationInt == CmdHostDigitalInfo.enDigApp.OverflowSensor)
                        {
                            // The overflow sensor carries only its ActiveHigh polarity, plus the
                            // shared C1 and M1 values.
                            OverflowSensor objOverflowSensor = objChannelConfig.objOverflowSensor;

                            a_objLogger.LoggChannel[iIndex].DigSensor.Application = new OverflowSensor();

                            ((OverflowSensor)a_objLogger.LoggChannel[iIndex].DigSensor.Application).ActiveHigh = objOverflowSensor.ActiveHigh;

                            a_objLogger.LoggChannel[iIndex].DigSensor.Application.m_usC1 = objChannelConfig.objDigitalSensor.Application.m_usC1;
                            a_objLogger.LoggChannel[iIndex].DigSensor.Application.m_usM1 = objChannelConfig.objDigitalSensor.Application.m_usM1;
                        }

                        #endregion
                    }

                    #endregion
                    #region Analogue channel configs

                    else if (objChannelConfig.objAnalogueSensor != null)
                    {
                        // The analogue path runs only for configs without a digital sensor.
                        a_objLogger.LoggChannel[iIndex].ChannelAvailable = true;
                        // SetSensor is called first, so the Logger's sensor matches the configured
                        // type before its fields are copied.
                        a_objLogger.LoggChannel[iIndex].AnaSensor.SetSensor(objChannelConfig.objAnalogueSensor.Sensor.enType);
                        a_objLogger.LoggChannel[iIndex].AnaSensor.SensorConfig = objChannelConfig.objAnalogueSensor.SensorConfig;
                        // This assigns the config's application object by reference. For
                        // NoApplication and LinearAverage nothing below replaces it, so the Logger
                        // and the config then share one object.
                        a_objLogger.LoggChannel[iIndex].AnaSensor.Application = objChannelConfig.objAnalogueSensor.Application;

                        a_objLogger.LoggChannel[iIndex].AnaSensor.SensorInternal = objChannelConfig.objAnalogueSensor.SensorInternal;
                        a_objLogger.LoggChannel[iIndex].AnaSensor.SensorIndex = objChannelConfig.objAnalogueSensor.SensorIndex;
                        a_objLogger.LoggChannel[iIndex].AnaSensor.Sensor.AmpGain = objChannelConfig.objAnalogueSensor.Sensor.AmpGain;

                        #region Sensor Type

                        // The branch follows the type recorded on the config's sensor. A type
                        // outside the three cases keeps the sensor created by SetSensor.
                        if (objChannelConfig.objAnalogueSensor.Sensor.enType == enAnaSensType.Transducer)
                        {
                            TransducerSensor objTransducerSensor = objChannelConfig.objTransducerSensor;

                            // Replacing the sensor discards values written to the earlier one,
                            // which is why AmpGain is copied again in this branch. PCAL is scaled
                            // by 100: a config PCAL of 2.5 becomes 250 on the Logger.
                            a_objLogger.LoggChannel[iIndex].AnaSensor.Sensor = new TransducerSensor();

                            ((TransducerSensor)a_objLogger.LoggChannel[iIndex].AnaSensor.Sensor).PCAL = objTransducerSensor.PCAL * 100;
                            ((TransducerSensor)a_objLogger.LoggChannel[iIndex].AnaSensor.Sensor).GroundLevel = objTransducerSensor.GroundLevel;
                            ((TransducerSensor)a_objLogger.LoggChannel[iIndex].AnaSensor.Sensor).Offset = objTransducerSensor.Offset;
                            ((TransducerSensor)a_objLogger.LoggChannel[iIndex].AnaSensor.Sensor).AmpGain = objTransducerSensor.AmpGain;
                            ((TransducerSensor)a_objLogger.LoggChannel[iIndex].AnaSensor.Sensor).Range = objTransducerSensor.Range;
                            ((TransducerSensor)a_objLogger.LoggChannel[iIndex].AnaSensor.Sensor).NonLinear = objTransducerSensor.NonLinear;
                        }
                        else if (objChannelConfig.objAnalogueSensor.Sensor.enType == enAnaSensType.Current)
                        {
                            // The current-specific fields come from objCurrentSensor. The shared
                            // fields further down come from objAnalogueSensor.Sensor, and
                            // SetSettings sets both to the same object.
                            CurrentSensor objCurrentSensor = objChannelConfig.objCurrentSensor;

                            // The new CurrentSensor replaces the one made by SetSensor, so the
                            // AmpGain copied above is not carried onto it.
                            a_objLogger.LoggChannel[iIndex].AnaSensor.Sensor = new CurrentSensor();

                            ((CurrentSensor)a_objLogger.LoggChannel[iIndex].AnaSensor.Sensor).CurrentGain = objCurrentSensor.CurrentGain;
                            ((CurrentSensor)a_objLogger.LoggChannel[iIndex].AnaSensor.Sensor).CurrentImpendence = objCurrentSensor.CurrentImpendence;
                            ((CurrentSensor)a_objLogger.LoggChannel[iIndex].AnaSensor.Sensor).CurrentOffset = objCurrentSensor.CurrentOffset;
                            ((CurrentSensor)a_objLogger.LoggChannel[iIndex].AnaSensor.Sensor).MinScale = objCurrentSensor.MinScale;
                            ((CurrentSensor)a_objLogger.LoggChannel[iIndex].AnaSensor.Sensor).FullScale = objCurrentSensor.FullScale;

                            a_objLogger.LoggChannel[iIndex].AnaSensor.Sensor.Offset = objChannelConfig.objAnalogueSensor.Sensor.Offset;
                            a_objLogger.LoggChannel[iIndex].AnaSensor.Sensor.GroundLevel = objChannelConfig.objAnalogueSensor.Sensor.GroundLevel;
                            // The same ×100 scaling as the transducer path: a config PCAL of 0.75
                            // is sent as 75.
                            a_objLogger.LoggChannel[iIndex].AnaSensor.Sensor.PCAL = objChannelConfig.objAnalogueSensor.Sensor.PCAL * 100;
                            a_objLogger.LoggChannel[iIndex].AnaSensor.Sensor.Range = objChannelConfig.objAnalogueSensor.Sensor.Range;
                        }
                        else if (objChannelConfig.objAnalogueSensor.Sensor.enType == enAnaSensType.Voltage)
                        {
                            // The voltage path mirrors the current path, with voltage gain,
                            // impedance and offset in place of the current fields.
                            VoltageSensor objVoltageSensor = objChannelConfig.objVoltageSensor;
                            
                            a_objLogger.LoggChannel[iIndex].AnaSensor.Sensor = new VoltageSensor();

                            ((VoltageSensor)a_objLogger.LoggChannel[iIndex].AnaSensor.Sensor).VoltGain = objVoltageSensor.VoltGain;
                            ((VoltageSensor)a_objLogger.LoggChannel[iIndex].AnaSensor.Sensor).VoltImpendance = objVoltageSensor.VoltImpendance;
                            ((VoltageSensor)a_objLogger.LoggChannel[iIndex].AnaSensor.Sensor).VoltOffset = objVoltageSensor.VoltOffset;
                            ((VoltageSensor)a_objLogger.LoggChannel[iIndex].AnaSensor.Sensor).MinScale = objVoltageSensor.MinScale;
                            ((VoltageSensor)a_objLogger.LoggChannel[iIndex].AnaSensor.Sensor).FullScale = objVoltageSensor.FullScale;

                            a_objLogger.LoggChannel[iIndex].AnaSensor.Sensor.Offset = objChannelConfig.objAnalogueSensor.Sensor.Offset;
                            a_objLogger.LoggChannel[iIndex].AnaSensor.Sensor.GroundLevel = objChannelConfig.objAnalogueSensor.Sensor.GroundLevel;
                            // The ×100 scaling matches the division by 100.0f in SetSettings, so
                            // for example 1.2 becomes 120 here and 1.2 again on the way back.
                            a_objLogger.LoggChannel[iIndex].AnaSensor.Sensor.PCAL = objChannelConfig.objAnalogueSensor.Sensor.PCAL * 100;
                            a_objLogger.LoggChannel[iIndex].AnaSensor.Sensor.Range = objChannelConfig.objAnalogueSensor.Sensor.Range;
                        }

                        #endregion

                        #region Analogue Sensor Application

                        // Only these two application values skip the rebuild and keep the
                        // reference assigned earlier. Every other recognised application gets a
                        // new object with copied fields.
                        if (objChannelConfig.objAnalogueSensor.ApplicationInt != enAnaApp.NoApplication &&
                            objChannelConfig.objAnalogueSensor.ApplicationInt != enAnaApp.LinearAverage)
                        {

                            if (objChannelConfig.objAnalogueSensor.ApplicationInt == enAnaApp.RectangularWeir)
                            {
                                // When ApplicationInt names a weir or formula, the matching typed
                                // object on the config must be non-null, or the copy throws and
                                // the method returns false.
                                RectangularWeir objRectangularWeir = objChannelConfig.objRectangularWeir;

                                // The rectangular weir stores width, crest height and the head
                                // range limits.
                                a_objLogger.LoggChannel[iIndex].AnaSensor.Application = new RectangularWeir();

                                ((RectangularWeir)a_objLogger.LoggChannel[iIndex].AnaSensor.Application).Width = objRectangularWeir.Width;
                                ((RectangularWeir)a_objLogger.LoggChannel[iIndex].AnaSensor.Application).CrestHeight = objRectangularWeir.CrestHeight;
                                ((RectangularWeir)a_objLogger.LoggChannel[iIndex].AnaSensor.Application).MaxHead = objRectangularWeir.MaxHead;
                                ((RectangularWeir)a_objLogger.LoggChannel[iIndex].AnaSensor.Application).MinHead = objRectangularWeir.MinHead;
                            }
                            else if (objChannelConfig.objAnalogueSensor.ApplicationInt == enAnaApp.ConstrictedRectangularWeir)
                            {
                                ConstrictedRectangularWeir objConstrictedRectangularWeir = objChannelConfig.objConstrictedRectangularWeir;

                                // The constricted weir adds a notch width alongside the channel
                                // width.
                                a_objLogger.LoggChannel[iIndex].AnaSensor.Application = new ConstrictedRectangularWeir();

                                ((ConstrictedRectangularWeir)a_objLogger.LoggChannel[iIndex].AnaSensor.Application).ChannelWidth = objConstrictedRectangularWeir.ChannelWidth;
                                ((ConstrictedRectangularWeir)a_objLogger.LoggChannel[iIndex].AnaSensor.Application).NotchWidth = objConstrictedRectangularWeir.NotchWidth;
                                ((ConstrictedRectangularWeir)a_objLogger.LoggChannel[iIndex].AnaSensor.Application).CrestHeight = objConstrictedRectangularWeir.CrestHeight;
                                ((ConstrictedRectangularWeir)a_objLogger.LoggChannel[iIndex].AnaSensor.Application).MaxHead = objConstrictedRectangularWeir.MaxHead;
                                ((ConstrictedRectangularWeir)a_objLogger.LoggChannel[iIndex].AnaSensor.Application).MinHead = objConstrictedRectangularWeir.MinHead;
                            }
                            else if (objChannelConfig.objAnalogueSensor.ApplicationInt == enAnaApp.VNotchWeir)
                            {
                                VNotchWeir objVNotchWeir = objChannelConfig.objVNotchWeir;

                                // The V-notch weir stores an angle in place of a notch width.
                                a_objLogger.LoggChannel[iIndex].AnaSensor.Application = new VNotchWeir();

                                ((VNotchWeir)a_objLogger.LoggChannel[iIndex].AnaSensor.Application).ChannelWidth = objVNotchWeir.ChannelWidth;
                                ((VNotchWeir)a_objLogger.LoggChannel[iIndex].AnaSensor.Application).NotchAngle = objVNotchWeir.NotchAngle;
                                ((VNotchWeir)a_objLogger.LoggChannel[iIndex].AnaSensor.Application).CrestHeight = objVNotchWeir.CrestHeight;
                                ((VNotchWeir)a_objLogger.LoggChannel[iIndex].AnaSensor.Application).MaxHead = objVNotchWeir.MaxHead;
                                ((VNotchWeir)a_objLogger.LoggChannel[iIndex].AnaSensor.Application).MinHead = objVNotchWeir.MinHead;
                            }
                            else if (objChannelConfig.objAnalogueSensor.ApplicationInt == enAnaApp.VenturiChannel)
                            {
                                VenturiChannel objVenturiChannel = objChannelConfig.objVenturiChannel;

                                // The Venturi channel stores two coefficients alongside width and
                                // head limits.
                                a_objLogger.LoggChannel[iIndex].AnaSensor.Application = new VenturiChannel();

                                ((VenturiChannel)a_objLogger.LoggChannel[iIndex].AnaSensor.Application).ChannelWidth = objVenturiChannel.ChannelWidth;
                                ((VenturiChannel)a_objLogger.LoggChannel[iIndex].AnaSensor.Application).CoeffInVel = objVenturiChannel.CoeffInVel;
                                ((VenturiChannel)a_objLogger.LoggChannel[iIndex].AnaSensor.Application).CoeffWallFric = objVenturiChannel.CoeffWallFric;
                                ((VenturiChannel)a_objLogger.LoggChannel[iIndex].AnaSensor.Application).MaxHead = objVenturiChannel.MaxHead;
                                ((VenturiChannel)a_objLogger.LoggChannel[iIndex].AnaSensor.Application).MinHead = objVenturiChannel.MinHead;
                            }
                            else if (objChannelConfig.objAnalogueSensor.ApplicationInt == enAnaApp.PolynomialFormula)
                            {
                                PolynomialFormula objPolynomialFormula = objChannelConfig.objPolynomialFormula;

                                // The polynomial stores coefficients A to D and N, plus the head
                                // limits.
                                a_objLogger.LoggChannel[iIndex].AnaSensor.Application = new PolynomialFormula();

                                ((PolynomialFormula)a_objLogger.LoggChannel[iIndex].AnaSensor.Application).A = objPolynomialFormula.A;
                                ((PolynomialFormula)a_objLogger.LoggChannel[iIndex].AnaSensor.Application).B = objPolynomialFormula.B;
                                ((PolynomialFormula)a_objLogger.LoggChannel[iIndex].AnaSensor.Application).C = objPolynomialFormula.C;
                                ((PolynomialFormula)a_objLogger.LoggChannel[iIndex].AnaSensor.Application).D = objPolynomialFormula.D;
                                ((PolynomialFormula)a_objLogger.LoggChannel[iIndex].AnaSensor.Application).N = objPolynomialFormula.N;
                                ((PolynomialFormula)a_objLogger.LoggChannel[iIndex].AnaSensor.Application).MaxHead = objPolynomialFormula.MaxHead;
                                ((PolynomialFormula)a_objLogger.LoggChannel[iIndex].AnaSensor.Application).MinHead = objPolynomialFormula.MinHead;
                            }
                        }

                        #endregion
                    }

                    #endregion

                    // This loop runs for every channel config, including ones that set neither
                    // sensor and so left the channel unavailable.
                    foreach (PrimeLoggingFunctionConfig objLoggingFunctionConfig in objChannelConfig.LoggingFunctions)
                    {
                        // The readings type is converted to a logging-function type whose integer
                        // value selects the slot in m_objLoggerData. SetSettings uses the same
                        // slot-equals-enum rule in reverse.
                        int iTypeIndex = (int)PrimeLoggingFunctionConfig.ReadingsTypeToLogFuncType(objLoggingFunctionConfig.ReadingsType);
                        // Entries without a LoggerData object are skipped, so the slot keeps the
                        // Logger's existing data.
                        if (objLoggingFunctionConfig.LoggerDataObject != null)
                        {
                            // This stores the config's LoggerData by reference, so later changes
                            // through either owner are seen by both.
                            a_objLogger.LoggChannel[iIndex].m_objLoggerData[iTypeIndex] = objLoggingFunctionConfig.LoggerDataObject;
                            // Only these four readings types set LoggingFunctionType. Any other
                            // value leaves the type already on the object.
                            switch (objLoggingFunctionConfig.ReadingsType)
                            {
                                case ReadingsTypeEnum.Average:
                                    a_objLogger.LoggChannel[iIndex].m_objLoggerData[iTypeIndex].LoggingFunctionType = (enLogFuncType)enLogFuncType.Avg;
                                    break;
                                case ReadingsTypeEnum.FlowTotal:
                                    a_objLogger.LoggChannel[iIndex].m_objLoggerData[iTypeIndex].LoggingFunctionType = enLogFuncType.FlwT;
                                    break;
                                case ReadingsTypeEnum.Max:
                                    a_objLogger.LoggChannel[iIndex].m_objLoggerData[iTypeIndex].LoggingFunctionType = enLogFuncType.Max;
                                    break;
                                case ReadingsTypeEnum.Ave:
                                    a_objLogger.LoggChannel[iIndex].m_objLoggerData[iTypeIndex].LoggingFunctionType = enLogFuncType.Ave;
                                    break;
                            }
                            a_objLogger.LoggChannel[iIndex].m_objLoggerData[iTypeIndex].MeasurementUnits = objLoggingFunctionConfig.LoggerDataObject.MeasurementUnits;
                            a_objLogger.LoggChannel[iIndex].m_objLoggerData[iTypeIndex].MeasurementInterval = objLoggingFunctionConfig.LoggerDataObject.MeasurementInterval;
                        }
                    }
                }
                
                // Reached only when every channel and logging function was copied without an
                // exception.
                fTemp = true;
            }
            catch (Exception Ex)
            {
                // The error is logged against this config. Changes already made to the Logger are
                // not rolled back.
                CLPrimeLog.LogError(this, Ex);
                fTemp = false;
            }
            return fTemp; 
        }

        /// <summary>
        /// Rebuilds this config from a Logger. Channel configs are appended to Channels and
        /// existing entries are kept, so calling it twice on the same instance adds each available
        /// channel twice. Returns false if any step throws.
        /// </summary>
        public bool SetSettings(Logger a_objLogger)
        {
            bool fTemp = false;
            // Set per LoggerData entry to mark logging functions the digital application derives.
            // Those are kept even when their logging mode is Off.
            bool fApp = false;
            try
            {
                int iIndex = 0;
                int iIndex2 = 0;


                // The numeric serial becomes the string that GetSettings parses back. For example,
                // 12345 round-trips as "12345".
                SerialNumber = a_objLogger.SerialNumber.ToString();

                // An empty site name is replaced by the serial, so serial 12345 with no site name
                // stores "12345". A null SiteName is not equal to "", so it is copied as null.
                if (a_objLogger.SiteName != "")
                {
                    SiteName = a_objLogger.SiteName;
                }
                else
                {
                    SiteName = a_objLogger.SerialNumber.ToString();
                }


                LoggerFamily = LOGGER_FAMILY;
        
                // The logger type enum is turned into its integer value and looked up in the
                // logger name table to form LoggerDescription.
                LoggerDescription = PLUtility.Instance.IndexToLoggerString(Convert.ToInt32(a_objLogger.LoggerType));
                PhoneNumber = a_objLogger.ThisPhoneNumber;
                Notes = a_objLogger.Notes;
                // LoggerObject is recreated if a caller cleared it, because every following step
                // writes into it.
                if (LoggerObject == null) LoggerObject = new Logger();
                LoggerObject.LoggerType = a_objLogger.LoggerType;
                LoggerObject.NewConfig = a_objLogger.NewConfig;
                LoggerObject.TestName = a_objLogger.TestName;
                LoggerObject.Node = a_objLogger.Node;
                LoggerObject.DMA = a_objLogger.DMA;
                LoggerObject.GridRefEast = a_objLogger.GridRefEast;
                LoggerObject.GridRefNorth = a_objLogger.GridRefNorth;

                iIndex = 0;
                // The loop is bounded by the source array, so LoggerObject's PhoneNumbersToDial
                // must be at least as long.
                for (; iIndex < a_objLogger.PhoneNumbersToDial.Length; iIndex++)
                {
                    LoggerObject.PhoneNumbersToDial[iIndex] = a_objLogger.PhoneNumbersToDial[iIndex];
                }

                iIndex = 0;
                for (; iIndex < a_objLogger.DigOutput.Length; iIndex++)
                {
                    // Empty output slots are filled before use, so GetSettings and the XML save
                    // can later read every entry up to the source's length.
                    if (LoggerObject.DigOutput[iIndex] == null) LoggerObject.DigOutput[iIndex] = new DigitalOutput();
                    LoggerObject.DigOutput[iIndex].ActiveHigh = a_objLogger.DigOutput[iIndex].ActiveHigh;
                    LoggerObject.DigOutput[iIndex].VolumeThreshold = a_objLogger.DigOutput[iIndex].VolumeThreshold;
                }

                iIndex = 0;
                // LoggChannel slots are walked in order. PLUtility's ChannelName table is indexed
                // by the same slot, so it needs at least as many names as there are channels.
                for (; iIndex < a_objLogger.LoggChannel.Length; iIndex++)
                {
                    if (a_objLogger.LoggChannel[iIndex].ChannelAvailable)
                    {
                        // The channel config is built with this config as its parent. Channels.Add
                        // returns the new entry's position, kept in iIndex2 for the casts below.
                        PrimeLogChannelConfig pc = new PrimeLogChannelConfig(this);
                        iIndex2 = Channels.Add(pc);

                        // The description is the table name for this slot, which GetSettings later
                        // matches to recover ChannelNum.
                        pc.Description = PLUtility.Instance.ChannelName[iIndex];

                        // The ID is built from the text after the last space. For "Channel 3", idx
                        // is 7 and Substring(8, 9 - 7 - 1) gives "3". A name without a space gives
                        // idx -1, and the whole name is used.
                        int idx = PLUtility.Instance.ChannelName[iIndex].LastIndexOf(' ');
                        pc.ID = ChannelConfig.IndexToID(ChannelConfig.OldStyleIDToIndex(PLUtility.Instance.ChannelName[iIndex].Substring(idx + 1, PLUtility.Instance.ChannelName[iIndex].Length - idx - 1)));
                        // The measurement type is stored on the config. GetSettings writes it back
                        // as the channel's MeasType.
                        pc.LoggingFunction = a_objLogger.LoggChannel[iIndex].MeasType;

                        #region Digital Sensor Configuration

                        // Digital wins when both sensors are set. A channel with neither keeps
                        // only its ID, description and logging functions.
                        if (a_objLogger.LoggChannel[iIndex].DigSensor != null)
                        {
                            // The chained assignment stores the new DigitalSensor on the channel
                            // config and keeps it in a local variable for filling.
                            DigitalSensor objDigitalSensor = (Channels[iIndex2] as PrimeLogChannelConfig).objDigitalSensor = new DigitalSensor();

                            objDigitalSensor.SensorType = a_objLogger.LoggChannel[iIndex].DigSensor.SensorType;
                            objDigitalSensor.SensorConfig = a_objLogger.LoggChannel[iIndex].DigSensor.SensorConfig;
                            // ApplicationInt is copied here, and GetSettings later branches on it.
                            // The branches below instead test the runtime type of the Logger's
                            // Application.
                            objDigitalSensor.ApplicationInt = a_objLogger.LoggChannel[iIndex].DigSensor.ApplicationInt;

                            #region Digital Sensor Application Configuration

                            if ((a_objLogger.LoggChannel[iIndex].DigSensor.Application is FlowMeter))
                            {
                                // The new FlowMeter is kept on the channel config as objFlowMeter
                                // and, a few lines down, also becomes
                                // objDigitalSensor.Application.
                                FlowMeter flowMeter = (Channels[iIndex2] as PrimeLogChannelConfig).objFlowMeter = new FlowMeter();

                                flowMeter.SensorNumber = ((FlowMeter)a_objLogger.LoggChannel[iIndex].DigSensor.Application).SensorNumber;
                                // SensorName is derived from the flow meter's number. GetSettings
                                // turns it back into SensorType with SensorNameToIndex.
                                pc.SensorName = PLUtility.Instance.FlowMeterName(flowMeter.SensorNumber);
                                flowMeter.FCAL = ((FlowMeter)a_objLogger.LoggChannel[iIndex].DigSensor.Application).FCAL;
                                flowMeter.SamplePeriod = ((FlowMeter)a_objLogger.LoggChannel[iIndex].DigSensor.Application).SamplePeriod;
                                flowMeter.FlowTotalIndex = ((FlowMeter)a_objLogger.LoggChannel[iIndex].DigSensor.Application).FlowTotalIndex;
                                flowMeter.LowFlows = ((FlowMeter)a_objLogger.LoggChannel[iIndex].DigSensor.Application).LowFlows;

                                objDigitalSensor.Application = flowMeter;

                                // C1 and M1 are set on the shared application object after it is
                                // attached, so objFlowMeter carries them too.
                                objDigitalSensor.Application.m_usC1 = a_objLogger.LoggChannel[iIndex].DigSensor.Application.m_usC1;
                                objDigitalSensor.Application.m_usM1 = a_objLogger.LoggChannel[iIndex].DigSensor.Application.m_usM1;
                            }
                            else if ((a_objLogger.LoggChannel[iIndex].DigSensor.Application is RainGauge))
                            {
                                // The rain gauge object is kept on the channel config and attached
                                // as the digital application below.
                                RainGauge raingauge = (Channels[iIndex2] as PrimeLogChannelConfig).objRainGauge = new RainGauge();
                                raingauge.HeightPerTip = ((RainGauge)a_objLogger.LoggChannel[iIndex].DigSensor.Application).HeightPerTip;

                                objDigitalSensor.Application = raingauge;

                                objDigitalSensor.Application.m_usC1 = a_objLogger.LoggChannel[iIndex].DigSensor.Application.m_usC1;
                                objDigitalSensor.Application.m_usM1 = a_objLogger.LoggChannel[iIndex].DigSensor.Application.m_usM1;
                            }
                            else if ((a_objLogger.LoggChannel[iIndex].DigSensor.Application is Pump))
                            {
                                Pump pump = (Channels[iIndex2] as PrimeLogChannelConfig).objPump = new Pump();

                                // The pump's flow rate is converted from its own units to cubic
                                // metres per second before storing, so the config always holds
                                // that unit while the Logger keeps its FlowRateUnits.
                                pump.FlowRate = (float)DataUnitsType.ConvertUnits(((Pump)a_objLogger.LoggChannel[iIndex].DigSensor.Application).FlowRate, ((Pump)a_objLogger.LoggChannel[iIndex].DigSensor.Application).FlowRateUnits, DataUnitsEnum.CubicMetresPerSec);
                                pump.ActiveHigh = ((Pump)a_objLogger.LoggChannel[iIndex].DigSensor.Application).ActiveHigh;

                                objDigitalSensor.Application = pump;

                                objDigitalSensor.Application.m_usC1 = a_objLogger.LoggChannel[iIndex].DigSensor.Application.m_usC1;
                                objDigitalSensor.Application.m_usM1 = a_objLogger.LoggChannel[iIndex].DigSensor.Application.m_usM1;
                            }
                            else if ((a_objLogger.LoggChannel[iIndex].DigSensor.Application is OverflowSensor))
                            {
                                // The overflow sensor object is kept on the channel config with
                                // only its ActiveHigh polarity.
                                OverflowSensor overflowSensor = (Channels[iIndex2] as PrimeLogChannelConfig).objOverflowSensor = new OverflowSensor();

                                overflowSensor.ActiveHigh = ((OverflowSensor)a_objLogger.LoggChannel[iIndex].DigSensor.Application).ActiveHigh;

                                objDigitalSensor.Application = overflowSensor;

                                objDigitalSensor.Application.m_usC1 = a_objLogger.LoggChannel[iIndex].DigSensor.Application.m_usC1;
                                objDigitalSensor.Application.m_usM1 = a_objLogger.LoggChannel[iIndex].DigSensor.Application.m_usM1;
                            }

                            #endregion
                        }

                        #endregion
                        #region Analogue Sensor Configuration

                        else if (a_objLogger.LoggChannel[iIndex].AnaSensor != null)
                        {
                            // The new AnalogueSensor is stored on the channel config and filled
                            // through the local reference.
                            AnalogueSensor objSensorConfig = (Channels[iIndex2] as PrimeLogChannelConfig).objAnalogueSensor = new AnalogueSensor();

                            // SetSensor builds a sensor of the Logger's type. The AmpGain copied
                            // onto it a few lines down is then lost wherever a branch below
                            // replaces the sensor.
                            objSensorConfig.SetSensor(a_objLogger.LoggChannel[iIndex].AnaSensor.Sensor.enType);
                            objSensorConfig.SensorConfig = a_objLogger.LoggChannel[iIndex].AnaSensor.SensorConfig;
                            // The application is taken by reference, so for NoApplication and
                            // LinearAverage the config and the Logger share one object.
                            objSensorConfig.Application = a_objLogger.LoggChannel[iIndex].AnaSensor.Application;
                            objSensorConfig.ApplicationInt = a_objLogger.LoggChannel[iIndex].AnaSensor.ApplicationInt;

                            objSensorConfig.SensorInternal = a_objLogger.LoggChannel[iIndex].AnaSensor.SensorInternal;
                            objSensorConfig.SensorIndex = a_objLogger.LoggChannel[iIndex].AnaSensor.SensorIndex;
                            objSensorConfig.Sensor.AmpGain = a_objLogger.LoggChannel[iIndex].AnaSensor.Sensor.AmpGain;

                            #region Anaolgue sensor type

                            if ((a_objLogger.LoggChannel[iIndex].AnaSensor.Sensor is TransducerSensor))
                            {
                                TransducerSensor objTransducerSensor = (Channels[iIndex2] as PrimeLogChannelConfig).objTransducerSensor = new TransducerSensor();
                                // The same TransducerSensor becomes both objTransducerSensor and
                                // the analogue sensor's Sensor, which is what lets GetSettings
                                // read fields from either.
                                objSensorConfig.Sensor = objTransducerSensor;

                                // This division undoes the ×100 applied by GetSettings: a Logger
                                // PCAL of 250 is stored as 2.5.
                                objTransducerSensor.PCAL = ((TransducerSensor)(a_objLogger.LoggChannel[iIndex].AnaSensor.Sensor)).PCAL / 100.0f;
                                objTransducerSensor.GroundLevel = ((TransducerSensor)(a_objLogger.LoggChannel[iIndex].AnaSensor.Sensor)).GroundLevel;
                                objTransducerSensor.Offset = ((TransducerSensor)(a_objLogger.LoggChannel[iIndex].AnaSensor.Sensor)).Offset;
                                objTransducerSensor.AmpGain = ((TransducerSensor)(a_objLogger.LoggChannel[iIndex].AnaSensor.Sensor)).AmpGain;
                                objTransducerSensor.Range = ((TransducerSensor)(a_objLogger.LoggChannel[iIndex].AnaSensor.Sensor)).Range;
                                objTransducerSensor.NonLinear = ((TransducerSensor)(a_objLogger.LoggChannel[iIndex].AnaSensor.Sensor)).NonLinear;
                            }
                            else if ((a_objLogger.LoggChannel[iIndex].AnaSensor.Sensor is CurrentSensor))
                            {
                                CurrentSensor objCurrentSensor = (Channels[iIndex2] as PrimeLogChannelConfig).objCurrentSensor = new CurrentSensor();
                                // Sharing this object with objSensorConfig.Sensor lets GetSettings
                                // read the base fields through objAnalogueSensor.Sensor and the
                                // current fields through objCurrentSensor.
                                objSensorConfig.Sensor = objCurrentSensor;

                                objCurrentSensor.CurrentGain = ((CurrentSensor)a_objLogger.LoggChannel[iIndex].AnaSensor.Sensor).CurrentGain;
                                objCurrentSensor.CurrentImpendence = ((CurrentSensor)a_objLogger.LoggChannel[iIndex].AnaSensor.Sensor).CurrentImpendence;
                                objCurrentSensor.CurrentOffset = ((CurrentSensor)a_objLogger.LoggChannel[iIndex].AnaSensor.Sensor).CurrentOffset;
                                objCurrentSensor.MinScale = ((CurrentSensor)a_objLogger.LoggChannel[iIndex].AnaSensor.Sensor).MinScale;
                                objCurrentSensor.FullScale = ((CurrentSensor)a_objLogger.LoggChannel[iIndex].AnaSensor.Sensor).FullScale;

                                objCurrentSensor.Offset = a_objLogger.LoggChannel[iIndex].AnaSensor.Sensor.Offset;
                                objCurrentSensor.GroundLevel = a_objLogger.LoggChannel[iIndex].AnaSensor.Sensor.GroundLevel;
                                // The base PCAL is divided by 100 as well: 75 on the Logger is
                                // stored as 0.75.
                                objCurrentSensor.PCAL = a_objLogger.LoggChannel[iIndex].AnaSensor.Sensor.PCAL / 100.0f;
                                objCurrentSensor.Range = a_objLogger.LoggChannel[iIndex].AnaSensor.Sensor.Range;
                            }
                            else if ((a_objLogger.LoggChannel[iIndex].AnaSensor.Sensor is VoltageSensor))
                            {
                                VoltageSensor objVoltageSensor = (Channels[iIndex2] as PrimeLogChannelConfig).objVoltageSensor = new VoltageSensor();
                                // The same sharing as the current path, so GetSettings' two read
                                // paths meet on one VoltageSensor.
                                objSensorConfig.Sensor = objVoltageSensor;

                                objVoltageSensor.VoltGain = ((VoltageSensor)a_objLogger.LoggChannel[iIndex].AnaSensor.Sensor).VoltGain;
                                objVoltageSensor.VoltImpendance = ((VoltageSensor)a_objLogger.LoggChannel[iIndex].AnaSensor.Sensor).VoltImpendance;
                                objVoltageSensor.VoltOffset = ((VoltageSensor)a_objLogger.LoggChannel[iIndex].AnaSensor.Sensor).VoltOffset;
                                objVoltageSensor.MinScale = ((VoltageSensor)a_objLogger.LoggChannel[iIndex].AnaSensor.Sensor).MinScale;
                                objVoltageSensor.FullScale = ((VoltageSensor)a_objLogger.LoggChannel[iIndex].AnaSensor.Sensor).FullScale;

                                objVoltageSensor.Offset = a_objLogger.LoggChannel[iIndex].AnaSensor.Sensor.Offset;
                                objVoltageSensor.GroundLevel = a_objLogger.LoggChannel[iIndex].AnaSensor.Sensor.GroundLevel;
                                // The voltage path applies the same /100 scaling to PCAL.
                                objVoltageSensor.PCAL = a_objLogger.LoggChannel[iIndex].AnaSensor.Sensor.PCAL / 100.0f;
                                objVoltageSensor.Range = a_objLogger.LoggChannel[iIndex].AnaSensor.Sensor.Range;
                            }

                            #endregion

                            #region Analogue Sensor Application Configuration

                            // Typed copies are made only for applications that carry parameters.
                            // The two excluded values rely on the reference already stored.
                            if (a_objLogger.LoggChannel[iIndex].AnaSensor.ApplicationInt != enAnaApp.NoApplication &&
                                a_objLogger.LoggChannel[iIndex].AnaSensor.ApplicationInt != enAnaApp.LinearAverage)
                            {

                                // Each cast assumes the Application's runtime type matches
                                // ApplicationInt. A mismatch throws InvalidCastException, which
                                // the catch turns into false.
                                if ((a_objLogger.LoggChannel[iIndex].AnaSensor.ApplicationInt == enAnaApp.RectangularWeir))
                                {
                                    RectangularWeir rectangularWeir = (Channels[iIndex2] as PrimeLogChannelConfig).objRectangularWeir = new RectangularWeir();

                                    rectangularWeir.Width = ((RectangularWeir)a_objLogger.LoggChannel[iIndex].AnaSensor.Application).Width;
                                    rectangularWeir.CrestHeight = ((RectangularWeir)a_objLogger.LoggChannel[iIndex].AnaSensor.Application).CrestHeight;
                                    rectangularWeir.MaxHead = ((RectangularWeir)a_objLogger.LoggChannel[iIndex].AnaSensor.Application).MaxHead;
                                    rectangularWeir.MinHead = ((RectangularWeir)a_objLogger.LoggChannel[iIndex].AnaSensor.Application).MinHead;
                                }
                                else if ((a_objLogger.LoggChannel[iIndex].AnaSensor.ApplicationInt == enAnaApp.ConstrictedRectangularWeir))
                                {
                                    // The constricted weir copy includes both channel and notch
                                    // widths.
                                    ConstrictedRectangularWeir constrictedRectangularWeir = (Channels[iIndex2] as PrimeLogChannelConfig).objConstrictedRectangularWeir = new ConstrictedRectangularWeir();

                                    constrictedRectangularWeir.ChannelWidth = ((ConstrictedRectangularWeir)a_objLogger.LoggChannel[iIndex].AnaSensor.Application).ChannelWidth;
                                    constrictedRectangularWeir.NotchWidth = ((ConstrictedRectangularWeir)a_objLogger.LoggChannel[iIndex].AnaSensor.Application).NotchWidth;
                                    constrictedRectangularWeir.CrestHeight = ((ConstrictedRectangularWeir)a_objLogger.LoggChannel[iIndex].AnaSensor.Application).CrestHeight;
                                    constrictedRectangularWeir.MaxHead = ((ConstrictedRectangularWeir)a_objLogger.LoggChannel[iIndex].AnaSensor.Application).MaxHead;
                                    constrictedRectangularWeir.MinHead = ((ConstrictedRectangularWeir)a_objLogger.LoggChannel[iIndex].AnaSensor.Application).MinHead;
                                }
                                else if ((a_objLogger.LoggChannel[iIndex].AnaSensor.ApplicationInt == enAnaApp.VNotchWeir))
                                {
                                    // The V-notch copy carries the notch angle with the width and
                                    // head limits.
                                    VNotchWeir vNotchWeir = (Channels[iIndex2] as PrimeLogChannelConfig).objVNotchWeir = new VNotchWeir();

                                    vNotchWeir.ChannelWidth = ((VNotchWeir)a_objLogger.LoggChannel[iIndex].AnaSensor.Application).ChannelWidth;
                                    vNotchWeir.NotchAngle = ((VNotchWeir)a_objLogger.LoggChannel[iIndex].AnaSensor.Application).NotchAngle;
                                    vNotchWeir.CrestHeight = ((VNotchWeir)a_objLogger.LoggChannel[iIndex].AnaSensor.Application).CrestHeight;
                                    vNotchWeir.MaxHead = ((VNotchWeir)a_objLogger.LoggChannel[iIndex].AnaSensor.Application).MaxHead;
                                    vNotchWeir.MinHead = ((VNotchWeir)a_objLogger.LoggChannel[iIndex].AnaSensor.Application).MinHead;
                                }
                                else if ((a_objLogger.LoggChannel[iIndex].AnaSensor.ApplicationInt == enAnaApp.VenturiChannel))
                                {
                                    // The Venturi copy carries both coefficients with the width
                                    // and head limits.
                                    VenturiChannel venturiChannel = (Channels[iIndex2] as PrimeLogChannelConfig).objVenturiChannel = new VenturiChannel();

                                    venturiChannel.ChannelWidth = ((VenturiChannel)a_objLogger.LoggChannel[iIndex].AnaSensor.Application).ChannelWidth;
                                    venturiChannel.CoeffInVel = ((VenturiChannel)a_objLogger.LoggChannel[iIndex].AnaSensor.Application).CoeffInVel;
                                    venturiChannel.CoeffWallFric = ((VenturiChannel)a_objLogger.LoggChannel[iIndex].AnaSensor.Application).CoeffWallFric;
                                    venturiChannel.MaxHead = ((VenturiChannel)a_objLogger.LoggChannel[iIndex].AnaSensor.Application).MaxHead;
                                    venturiChannel.MinHead = ((VenturiChannel)a_objLogger.LoggChannel[iIndex].AnaSensor.Application).MinHead;
                                }
                                else if ((a_objLogger.LoggChannel[iIndex].AnaSensor.ApplicationInt == enAnaApp.PolynomialFormula))
                                {
                                    // The polynomial copy carries coefficients A to D, N and the
                                    // head range.
                                    PolynomialFormula polynomialFormula = (Channels[iIndex2] as PrimeLogChannelConfig).objPolynomialFormula = new PolynomialFormula();

                                    polynomialFormula.A = ((PolynomialFormula)a_objLogger.LoggChannel[iIndex].AnaSensor.Application).A;
                                    polynomialFormula.B = ((PolynomialFormula)a_objLogger.LoggChannel[iIndex].AnaSensor.Application).B;
                                    polynomialFormula.C = ((PolynomialFormula)a_objLogger.LoggChannel[iIndex].AnaSensor.Application).C;
                                    polynomialFormula.D = ((PolynomialFormula)a_objLogger.LoggChannel[iIndex].AnaSensor.Application).D;
                                    polynomialFormula.N = ((PolynomialFormula)a_objLogger.LoggChannel[iIndex].AnaSensor.Application).N;
                                    polynomialFormula.MaxHead = ((PolynomialFormula)a_objLogger.LoggChannel[iIndex].AnaSensor.Application).MaxHead;
                                    polynomialFormula.MinHead = ((PolynomialFormula)a_objLogger.LoggChannel[iIndex].AnaSensor.Application).MinHead;
                                }
                            }

                            #endregion
                        }

                        #endregion

                        // Counts positions in m_objLoggerData. The position doubles as the
                        // enLogFuncType value used to pick the readings type.
                        int iDerivedIndex = 0;
                        foreach (LoggerData objLoggerData in a_objLogger.LoggChannel[iIndex].m_objLoggerData)
                        {
                            // Every LoggerData entry must be non-null with MeasurementUnits set,
                            // or reading its units throws.
                            DataUnitsType objDataUnitsType = objLoggerData.MeasurementUnits;

                            fApp = false;
                            if (a_objLogger.LoggChannel[iIndex].DigSensor != null)
                            {
                                // Only digital channels can mark a function as derived. For
                                // analogue channels fApp stays false, so only logging modes other
                                // than Off add a function.
                                fApp = a_objLogger.LoggChannel[iIndex].DigSensor.Application.Derived(objLoggerData.LoggingFunctionType);
                            }

                            // Entries without units are skipped entirely, even when the
                            // application derives them.
                            if (objDataUnitsType.DataUnitsEnum != DataUnitsEnum.None)
                            {
                                if (objLoggerData.LoggingMode != enLogFuncMode.Off || fApp)
                                {
                                    // The new logging function is added to the last channel in
                                    // Channels, which is the pc appended for this slot.
                                    int iLoggingIndex = (Channels[Channels.Count - 1] as ChannelConfig).LoggingFunctions.Add(new PrimeLoggingFunctionConfig(Channels[Channels.Count - 1] as PrimeLogChannelConfig));

                                    PrimeLoggingFunctionConfig pf = ((Channels[Channels.Count - 1] as ChannelConfig).LoggingFunctions[iLoggingIndex] as PrimeLoggingFunctionConfig);

                                    pf.DataUnits = objDataUnitsType;
                                    // The stored LoggerData is the Logger's own object, shared by
                                    // reference rather than copied.
                                    pf.LoggerDataObject = a_objLogger.LoggChannel[iIndex].m_objLoggerData[iDerivedIndex];
                                    // The slot position picks the readings type. For example, the
                                    // slot whose number equals enLogFuncType.Max becomes
                                    // ReadingsTypeEnum.Max, and positions outside these four leave
                                    // ReadingsType unset.
                                    switch ((enLogFuncType)iDerivedIndex)
                                    {
                                        case enLogFuncType.Avg:
                                            pf.ReadingsType = ReadingsTypeEnum.Average;
                                            break;
                                        case enLogFuncType.FlwT:
                                            pf.ReadingsType = ReadingsTypeEnum.FlowTotal;
                                            break;
                                        case enLogFuncType.Max:
                                            pf.ReadingsType = ReadingsTypeEnum.Max;
                                            break;
                                        case enLogFuncType.Ave:
                                            pf.ReadingsType = ReadingsTypeEnum.Ave;
                                            break;
                                    }

                                    pf.LoggerDataObject.MeasurementInterval = a_objLogger.LoggChannel[iIndex].m_objLoggerData[iDerivedIndex].MeasurementInterval;
                                    // The interval index is turned into seconds and wrapped as a
                                    // TimeSpan of days, hours, minutes and seconds. A lookup
                                    // returning 900 gives 15 minutes, and the value is truncated
                                    // to int first.
                                    pf.DataInterval = new TimeSpan(0, 0, 0, (int)PLUtility.Instance.IndexToMeasInt(pf.LoggerDataObject.MeasurementInterval));
                                }
                            }
                            // The counter advances for skipped entries too, keeping it aligned
                            // with the slot being read.
                            iDerivedIndex++;
                        }
                    }
                }

                // Reached only when every available channel was converted.
                fTemp = true;
            }
            catch (Exception Ex)
            {
                // Channels already appended before the failure stay in the config.
                CLPrimeLog.LogError(this, Ex);
                fTemp = false;
            }
            return fTemp;
        }

        /// <summary>
        /// Reports PrimeLogChannelConfig as the channel config type, matching the cast applied to
        /// every Channels entry in this class.
        /// </summary>
        public override Type GetChannelConfigType()
        {
            return typeof(PrimeLogChannelConfig);
        }

        /// <summary>
        /// Writes the base section first, then adds LoggerObject's values as attributes and an
        /// Outputs child element. Nothing extra is written when LoggerObject is null.
        /// </summary>
        protected override void SaveXMLLoggerConfigSection(XmlElement objLoggerConfigElement)
        {
            base.SaveXMLLoggerConfigSection(objLoggerConfigElement);
            int iIndex = 0;

            //** Write object PrimeLogConfig attributes
            if (LoggerObject != null)
            {
                objLoggerConfigElement.SetAttribute("LoggerType", LoggerObject.LoggerType.ToString());
                // NewConfig is saved under the attribute name PrimeWareConfig.
                // LoadXMLLoggerConfigSection reads the same name back.
                objLoggerConfigElement.SetAttribute("PrimeWareConfig", LoggerObject.NewConfig.ToString());
                // TestName and the other string fields call ToString, so a null value throws here.
                objLoggerConfigElement.SetAttribute("Testname", LoggerObject.TestName.ToString());
                objLoggerConfigElement.SetAttribute("Node", LoggerObject.Node.ToString());
                objLoggerConfigElement.SetAttribute("DMA", LoggerObject.DMA.ToString());
                objLoggerConfigElement.SetAttribute("GridRefEast", LoggerObject.GridRefEast.ToString());
                objLoggerConfigElement.SetAttribute("GridRefNorth", LoggerObject.GridRefNorth.ToString());

                iIndex = 0;
                for (; iIndex < LoggerObject.PhoneNumbersToDial.Length; iIndex++)
                {
                    // Each number becomes its own attribute named PhoneNumberToDial0,
                    // PhoneNumberToDial1 and so on, which is the pattern the load loop rebuilds.
                    objLoggerConfigElement.SetAttribute("PhoneNumberToDial" + iIndex, LoggerObject.PhoneNumbersToDial[iIndex].ToString());
                }

                // The Outputs element is created in the base XMLDocument and appended under the
                // logger config element.
                XmlElement outputsNode = objLoggerConfigElement.AppendChild(XMLDocument.CreateElement("Outputs")) as XmlElement;

                iIndex = 0;
                for (; iIndex < LoggerObject.DigOutput.Length; iIndex++)
                {
                    XmlElement childElement = outputsNode.AppendChild(XMLDocument.CreateElement("Output")) as XmlElement;

                    // The saved index is 1-based, so output slot 0 is written as Index="1".
                    // Loading subtracts one again for config version 1.03 and later.
                    childElement.SetAttribute("Index", (iIndex + 1).ToString());
                    childElement.SetAttribute("ActiveHigh", LoggerObject.DigOutput[iIndex].ActiveHigh.ToString());
                    childElement.SetAttribute("VolThres", LoggerObject.DigOutput[iIndex].VolumeThreshold.ToString());

                }
            }

        }

        protected override void SaveXMLLoggerConfigFinished(XmlElement objLoggerConfigElement)
        {
            // Remove the Output elements that have no Channel attribute from the first
            // Outputs element.
            XmlElement outputsNode = XMLDocument.DocumentElement.GetElementsByTagName("Outputs")[0] as XmlElement;
            // GetElementsByTagName returns a live list over the whole document. Removing nodes
            // while iterating it would change the list, so matches are collected first and removed
            // afterwards.
            XmlNodeList outputNodes = XMLDocument.DocumentElement.GetElementsByTagName("Output");
            List<XmlElement> removeOutputelements = new List<XmlElement>();
            foreach (XmlElement element in outputNodes)
            {
                if (!element.HasAttribute("Channel"))
                {
                    removeOutputelements.Add(element);
                }
            }
            foreach (XmlElement element in removeOutputelements)
            {
                // RemoveChild requires each collected element to be a direct child of this first
                // Outputs element. An Output under any other parent makes it throw.
                outputsNode.RemoveChild(element);
            }
        }

        /// <summary>
        /// Restores LoggerObject's fields after the base section has loaded, using the same
        /// attribute names that SaveXMLLoggerConfigSection writes.
        /// </summary>
        protected override void LoadXMLLoggerConfigSection(XmlElement objLoggerConfigNode)
        {
            base.LoadXMLLoggerConfigSection(objLoggerConfigNode);
            int iIndex;
            // The type name is parsed ignoring case. A missing attribute yields "", which
            // Enum.Parse rejects with an exception.
            LoggerObject.LoggerType = (enLoggerType)Enum.Parse(typeof(enLoggerType), GetXMLAttributeString(objLoggerConfigNode, "LoggerType", ""), true);
            LoggerObject.NewConfig = GetXMLAttributeBoolean(objLoggerConfigNode, "PrimeWareConfig", "");
            LoggerObject.TestName = GetXMLAttributeString(objLoggerConfigNode, "Testname", "");
            LoggerObject.Node = GetXMLAttributeString(objLoggerConfigNode, "Node", "");
            LoggerObject.DMA = GetXMLAttributeString(objLoggerConfigNode, "DMA", "");
            LoggerObject.GridRefEast = GetXMLAttributeString(objLoggerConfigNode, "GridRefEast", "");
            LoggerObject.GridRefNorth = GetXMLAttributeString(objLoggerConfigNode, "GridRefNorth", "");

            iIndex = 0;
            for (; iIndex < LoggerObject.PhoneNumbersToDial.Length; iIndex++)
            {
                // The number of attributes read is set by LoggerObject's array length, not by what
                // the file contains. Missing ones are filled with the default passed to the
                // helper.
                LoggerObject.PhoneNumbersToDial[iIndex] = GetXMLAttributeString(objLoggerConfigNode, "PhoneNumberToDial" + iIndex, "");
            }

            // read digital outputs
            XmlNodeList outputNodes = objLoggerConfigNode.GetElementsByTagName("Output");
            // GetElementsByTagName finds Output elements at any depth below the logger config
            // node, not only under Outputs.
            foreach (XmlElement outputNode in outputNodes)
            {
                iIndex = GetXMLAttributeInt(outputNode, "Index", "");
                // Files from version 1.03 onward store 1-based indexes. Index "1" in a 1.03 file
                // and Index "0" in an older file both land in slot 0.
                if (ConfigVersion >= 1.03) iIndex--;
                // An index outside LoggerObject's DigOutput array throws here, as does a null
                // slot.
                LoggerObject.DigOutput[iIndex].ActiveHigh = GetXMLAttributeBoolean(outputNode, "ActiveHigh", "");
                LoggerObject.DigOutput[iIndex].VolumeThreshold = GetXMLAttributeUInt(outputNode, "VolThres", "");
            }
        }
    }
}
