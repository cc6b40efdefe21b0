/*
 * Reads a logger configuration XML file and copies its settings onto an existing PrimeLogControl
 * Logger object. LoadConfig first checks that the document's first element is PWPLCML, then walks
 * every later element in document order and dispatches on the element name. Parent elements
 * (Channel, LoggingFunction, Event, DigitalSensor, AnalogueSensor, LookupTable) set local cursor
 * variables, and the child elements that follow write into those cursors. The file's element
 * order, not its nesting, therefore decides which object a setting lands on. Attribute text goes
 * through System.Convert, so a missing attribute mostly yields 0 or false, while malformed or
 * out-of-range text throws out of LoadConfig.
 */
using System.Windows.Forms;
using System.Xml;

namespace DalleRex.PrimeLogUI
{
    /// <summary>
    /// reads an XML file containing the logger configuration and fills the logger class
    /// </summary>
    public class XMLConfig
    {
        /// <summary>
        /// Has no state; LoadConfig keeps everything in locals, so one instance can load any number
        /// of files in turn.
        /// </summary>
        public XMLConfig()
        {
        }

        #region LoadConfig

        /// <summary>
        /// Returns false only when the first element is not PWPLCML; otherwise it returns true
        /// after reading to the end of the file. Bad attribute text raises an exception instead of
        /// returning false. a_objLogger must already hold its channel, logging-function, event and
        /// output collections, because elements only look up entries by Index and never create
        /// them.
        /// </summary>
        public bool LoadConfig(string astrFilename, DalleRex.PrimeLogControl.Logger a_objLogger)
        {
            // These starting objects are fresh instances, not entries taken from a_objLogger. They
            // act as cursors that the matching parent element replaces before its children are
            // read.
            DalleRex.PrimeLogControl.Channel objChannel = new DalleRex.PrimeLogControl.Channel(DalleRex.PrimeLogControl.enChanType.NONE, DalleRex.PrimeLogControl.enChanNum.One);
            DalleRex.PrimeLogControl.LoggerData objLogFunc = new DalleRex.PrimeLogControl.LoggerData(DalleRex.PrimeLogControl.enLogFuncType.NONE, DalleRex.PrimeLogControl.enChanNum.One, 0);
            // objEvent is only reassigned by the Event element and never read afterwards; it just
            // holds the event currently being filled.
            DalleRex.PrimeLogControl.Event objEvent = new DalleRex.PrimeLogControl.Event();
            DalleRex.PrimeLogControl.Sensors.DigitalSensor objDigSensor = new DalleRex.PrimeLogControl.Sensors.DigitalSensor();
            DalleRex.PrimeLogControl.Sensors.AnalogueSensor objAnaSensor = new DalleRex.PrimeLogControl.Sensors.AnalogueSensor();
            DalleRex.PrimeLogControl.DigitalOutput objDigOutput = new DalleRex.PrimeLogControl.DigitalOutput();

            // strVal is reused for every attribute read, and intTemp for each Index that selects
            // an entry in a collection.
            string strVal;
            int intTemp;

            // The reader streams the file forward-only. A missing or unreadable file surfaces as
            // an exception from the reader rather than as a false return.
            XmlTextReader objXMLFile = new XmlTextReader(astrFilename);
            // With no resolver, DTDs or external entities referenced by the file are not fetched
            // while reading.
            objXMLFile.XmlResolver = null;

            // Skips the XML declaration, comments and whitespace until the reader stands on the
            // first element, which is the root.
            while (objXMLFile.Read())
            {
                if (objXMLFile.NodeType == XmlNodeType.Element)
                {
                    break;
                }
            }
            // If the file has no element at all, Read ends at end of file and this name check
            // fails, so the method returns false without touching the logger.
            if (objXMLFile.Name != "PWPLCML")
            {
                objXMLFile.Close();
                return false;
            }

            // Each Read moves to the next node in document order, descending into children.
            // Elements are seen in the order they appear in the file, whatever their depth.
            while (objXMLFile.Read())
            {
                switch (objXMLFile.NodeType)
                {
                    // Start point of the next tag
                    case XmlNodeType.Element:     // The node is an element.
                        // Element names are matched case-sensitively. A name with no case here is
                        // passed over, and so are its attributes, but its child elements are still
                        // visited.
                        switch (objXMLFile.Name)
                        {
                            // Header attributes map straight onto logger-level properties; none of
                            // the cursor variables are touched.
                            case "Header":
                                strVal = (objXMLFile.GetAttribute("SerialNumber"));
                                uint longTemp = 0;
                                // TryParse leaves longTemp at 0 when SerialNumber is missing,
                                // negative or not a number. Unlike the other fields, a bad serial
                                // number therefore never throws.
                                uint.TryParse(strVal, out longTemp);
                                a_objLogger.SerialNumber = longTemp;
                                // GetAttribute returns null for an absent attribute, so these text
                                // properties can be set to null.
                                a_objLogger.SiteName = (objXMLFile.GetAttribute("Sitename"));
                                a_objLogger.TestName = (objXMLFile.GetAttribute("Testname"));
                                a_objLogger.Node = (objXMLFile.GetAttribute("Node"));
                                a_objLogger.DMA = (objXMLFile.GetAttribute("DMA"));
                                a_objLogger.GridRefEast = (objXMLFile.GetAttribute("GridRefEast"));
                                a_objLogger.GridRefNorth = (objXMLFile.GetAttribute("GridRefNorth"));
                                a_objLogger.Notes = (objXMLFile.GetAttribute("Notes"));
                                // Any integer is cast to enLoggerType without a range check, so a
                                // number with no named member is still stored.
                                a_objLogger.LoggerType = (DalleRex.PrimeLogControl.enLoggerType)System.Convert.ToInt32(objXMLFile.GetAttribute("LoggerType"));
                                strVal = (objXMLFile.GetAttribute("Channels"));
                                a_objLogger.Channels = System.Convert.ToInt32(strVal);
                                strVal = (objXMLFile.GetAttribute("NewConfig"));
                                // Convert.ToBoolean accepts "True" or "False" in any letter case.
                                // Text such as "1" throws FormatException, and an absent attribute
                                // gives false.
                                a_objLogger.NewConfig = System.Convert.ToBoolean(strVal);
                                break;

                            case "Channel":
                                strVal = (objXMLFile.GetAttribute("Index"));
                                // Index="2", for example, gives intTemp 2 and selects
                                // LoggChannel[2]. The value must be a valid index into that
                                // collection.
                                intTemp = System.Convert.ToInt32(strVal);
                                // The selected channel becomes the cursor used by every
                                // LoggingFunction, DigitalSensor and AnalogueSensor element that
                                // follows, until the next Channel element.
                                objChannel = a_objLogger.LoggChannel[intTemp];
                                strVal = (objXMLFile.GetAttribute("Type"));
                                objChannel.ChannelType = (DalleRex.PrimeLogControl.enChanType)System.Convert.ToInt32(strVal);
                                strVal = (objXMLFile.GetAttribute("Available"));
                                objChannel.ChannelAvailable = System.Convert.ToBoolean(strVal);
                                strVal = (objXMLFile.GetAttribute("SensorType"));
                                objChannel.SensorType = System.Convert.ToInt32(strVal);
                                strVal = (objXMLFile.GetAttribute("MeasurementType"));
                                // MeasurementType is a number cast to the CommonData
                                // LoggingFunctionEnum, the same enum that LoggingFunction elements
                                // use for MeasType.
                                objChannel.MeasType = (DalleRex.CommonData.LoggingFunctionEnum)System.Convert.ToInt32(strVal);
                                break;

                            case "LoggingFunction":
                                strVal = (objXMLFile.GetAttribute("Index"));
                                // Index selects an entry in the current channel's m_objLoggerData.
                                // If no Channel element has been read yet, this looks up the
                                // placeholder channel created at the top of the method.
                                intTemp = System.Convert.ToInt32(strVal);
                                // The selected logging function becomes the cursor used by later
                                // Event elements.
                                objLogFunc = objChannel.m_objLoggerData[intTemp];
                                strVal = (objXMLFile.GetAttribute("ChannelNum"));
                                objLogFunc.ChannelNumber = (DalleRex.PrimeLogControl.enChanNum)System.Convert.ToInt32(strVal);
                                strVal = (objXMLFile.GetAttribute("LoggingMode"));
                                objLogFunc.LoggingMode = (DalleRex.PrimeLogControl.enLogFuncMode)System.Convert.ToInt32(strVal);
                                // Start and stop times are read only for CONTINUOUS mode; in other
                                // modes the existing Start and End values are left as they are.
                                if (objLogFunc.LoggingMode == DalleRex.PrimeLogControl.enLogFuncMode.CONTINUOUS)
                                {
                                    DalleRex.CommonData.JulianConversion objConvert = new DalleRex.CommonData.JulianConversion();
                                    CommonLib.LanguageConversion objXMLConvert = new CommonLib.LanguageConversion();
                                    // The times are parsed with the DateTimeFormat supplied by
                                    // LanguageConversion, so the text must follow that format. An
                                    // absent StartTime or StopTime throws when the mode is
                                    // CONTINUOUS.
                                    System.DateTime theDateTime = System.DateTime.Parse((objXMLFile.GetAttribute("StartTime")), objXMLConvert.DateTimeFormat);
                                    // DateTimeToJulSecs turns the parsed date into a second count,
                                    // which is then cast to uint for Start. End is filled the same
                                    // way from StopTime.
                                    objLogFunc.Start = (uint)objConvert.DateTimeToJulSecs(theDateTime);
                                    theDateTime = System.DateTime.Parse((objXMLFile.GetAttribute("StopTime")), objXMLConvert.DateTimeFormat);
                                    objLogFunc.End = (uint)objConvert.DateTimeToJulSecs(theDateTime); ;
                                }
                                strVal = (objXMLFile.GetAttribute("PhantomLoggingMode"));
                                objLogFunc.PhantomLoggingMode = (DalleRex.PrimeLogControl.enLogFuncMode)System.Convert.ToInt32(strVal);
                                strVal = (objXMLFile.GetAttribute("MeasInterval"));
                                objLogFunc.MeasurementInterval = System.Convert.ToInt32(strVal);
                                strVal = (objXMLFile.GetAttribute("PhantomMeasInterval"));
                                objLogFunc.PhantomMeasurementInterval = System.Convert.ToInt32(strVal);
                                // MeasType has to be stored before MeasUnits, because the unit
                                // lookup below uses the measurement type to interpret the unit
                                // number.
                                strVal = (objXMLFile.GetAttribute("MeasType"));
                                objLogFunc.MeasurementType = (DalleRex.CommonData.LoggingFunctionEnum)System.Convert.ToInt32(strVal);
                                strVal = (objXMLFile.GetAttribute("MeasUnits"));
                                // FindPrimeLogDataUnit maps the pair (measurement type, unit
                                // number) to a unit. The same unit number can therefore stand for
                                // different units under different measurement types.
                                objLogFunc.MeasurementUnits = DalleRex.CommonData.DataUnitsType.FindPrimeLogDataUnit((DalleRex.CommonData.LoggingFunctionEnum)objLogFunc.MeasurementType, System.Convert.ToInt32(strVal));
                                break;

                            case "Event":
                                strVal = (objXMLFile.GetAttribute("Index"));
                                // Index selects an entry in the current logging function's mEvent
                                // collection, so Event elements apply to the LoggingFunction most
                                // recently read.
                                intTemp = System.Convert.ToInt32(strVal);
                                objEvent = objLogFunc.mEvent[intTemp];
                                strVal = (objXMLFile.GetAttribute("EventType"));
                                objEvent.EventType = (DalleRex.PrimeLogControl.enEventType)System.Convert.ToInt32(strVal);
                                strVal = (objXMLFile.GetAttribute("Output"));
                                objEvent.Output = System.Convert.ToInt32(strVal);
                                strVal = (objXMLFile.GetAttribute("CVR"));
                                // CVR and Alarm go through Convert.ToByte, which accepts only 0 to
                                // 255; "300", for example, throws OverflowException.
                                objEvent.cvr = System.Convert.ToByte(strVal);
                                strVal = (objXMLFile.GetAttribute("HiThres"));
                                // Thresholds and deadband are Int16 values from -32768 to 32767;
                                // HiThres="40000" throws OverflowException.
                                objEvent.HighThreshold = System.Convert.ToInt16(strVal);
                                strVal = (objXMLFile.GetAttribute("LoThres"));
                                objEvent.LowThreshold = System.Convert.ToInt16(strVal);
                                strVal = (objXMLFile.GetAttribute("Deadband"));
                                objEvent.DeadBand = System.Convert.ToInt16(strVal);
                                strVal = (objXMLFile.GetAttribute("VolThres"));
                                // VolThres must be a non-negative whole number within UInt32; a
                                // minus sign throws OverflowException.
                                objEvent.VolumeThreshold = System.Convert.ToUInt32(strVal);
                                strVal = (objXMLFile.GetAttribute("Alarm"));
                                objEvent.Alarm = System.Convert.ToByte(strVal);
                                break;

                            case "DigitalSensor":
                                // Takes the current channel's digital sensor as the cursor. The
                                // FlowMeter, RainGauge, Pump and OverflowSensor elements that
                                // follow replace its Application.
                                objDigSensor = objChannel.DigSensor;
                                strVal = (objXMLFile.GetAttribute("SensorType"));
                                objDigSensor.SensorType = System.Convert.ToInt32(strVal);
                                strVal = (objXMLFile.GetAttribute("SensorConfig"));
                                objDigSensor.SensorConfig = System.Convert.ToByte(strVal);
                                strVal = (objXMLFile.GetAttribute("Application"));
                                // The Application number is stored as the comms-layer enDigApp
                                // value. The typed Application object is built separately by
                                // whichever application element comes next.
                                objDigSensor.ApplicationInt = (DalleRex.PrimeLogComms.CmdHostDigitalInfo.enDigApp)System.Convert.ToInt32(strVal);
                                break;

                            // Builds a new FlowMeter from MeterType and FCal and installs it as
                            // the digital sensor's application, replacing any application set
                            // before.
                            case "FlowMeter":
                                strVal = (objXMLFile.GetAttribute("MeterType"));
                                int iTemp = System.Convert.ToInt32(strVal);
                                strVal = (objXMLFile.GetAttribute("FCal"));
                                float fCal = System.Convert.ToSingle(strVal);
                                objDigSensor.Application = new DalleRex.PrimeLogControl.FlowMeter(iTemp, fCal);
                                // The remaining flow-meter settings go through a FlowMeter cast of
                                // Application, which holds because the object was created a few
                                // lines above.
                                strVal = (objXMLFile.GetAttribute("SampleSeconds"));
                                ((DalleRex.PrimeLogControl.FlowMeter)objDigSensor.Application).SamplePeriod = System.Convert.ToUInt32(strVal);
                                strVal = (objXMLFile.GetAttribute("FlowTotalIndex"));
                                ((DalleRex.PrimeLogControl.FlowMeter)objDigSensor.Application).FlowTotalIndex = System.Convert.ToUInt32(strVal);
                                strVal = (objXMLFile.GetAttribute("LowFlows"));
                                ((DalleRex.PrimeLogControl.FlowMeter)objDigSensor.Application).LowFlows = System.Convert.ToBoolean(strVal);
                                // M1 and C1 live on the base application type, so every digital
                                // application case sets them the same way after constructing its
                                // object.
                                strVal = (objXMLFile.GetAttribute("M1"));
                                objDigSensor.Application.m_usM1 = System.Convert.ToUInt16(strVal);
                                strVal = (objXMLFile.GetAttribute("C1"));
                                objDigSensor.Application.m_usC1 = System.Convert.ToUInt16(strVal);
                                break;

                            case "RainGauge":
                                strVal = (objXMLFile.GetAttribute("HeightPerTip"));
                                // HeightPerTip is the only constructor argument; an absent
                                // attribute converts to 0.
                                objDigSensor.Application = new DalleRex.PrimeLogControl.RainGauge(System.Convert.ToSingle(strVal));
                                strVal = (objXMLFile.GetAttribute("M1"));
                                objDigSensor.Application.m_usM1 = System.Convert.ToUInt16(strVal);
                                strVal = (objXMLFile.GetAttribute("C1"));
                                objDigSensor.Application.m_usC1 = System.Convert.ToUInt16(strVal);
                                break;

                            case "Pump":
                                strVal = (objXMLFile.GetAttribute("ActiveHigh"));
                                bool bActiveHigh = System.Convert.ToBoolean(strVal);
                                strVal = (objXMLFile.GetAttribute("FlowRate"));
                                float fFlowRate = System.Convert.ToSingle(strVal);
                                // The units argument is always DataUnitsEnum.LS; the file supplies
                                // only the flow rate and ActiveHigh.
                                objDigSensor.Application = new DalleRex.PrimeLogControl.Pump(fFlowRate, DalleRex.CommonData.DataUnitsEnum.LS, bActiveHigh);
                                strVal = (objXMLFile.GetAttribute("M1"));
                                objDigSensor.Application.m_usM1 = System.Convert.ToUInt16(strVal);
                                strVal = (objXMLFile.GetAttribute("C1"));
                                objDigSensor.Application.m_usC1 = System.Convert.ToUInt16(strVal);
                                break;

                            case "OverflowSensor":
                                strVal = (objXMLFile.GetAttribute("ActiveHigh"));
                                bool bTempAH = System.Convert.ToBoolean(strVal);
                                // ActiveHigh is read first because OverflowSensor takes it as its
                                // only constructor argument.
                                objDigSensor.Application = new DalleRex.PrimeLogControl.OverflowSensor(bTempAH);
                                strVal = (objXMLFile.GetAttribute("M1"));
                                objDigSensor.Application.m_usM1 = System.Convert.ToUInt16(strVal);
                                strVal = (objXMLFile.GetAttribute("C1"));
                                objDigSensor.Application.m_usC1 = System.Convert.ToUInt16(strVal);
                                break;

                            case "AnalogueSensor":
                                // Takes the current channel's analogue sensor as the cursor for
                                // the sensor-model and application elements that follow.
                                objAnaSensor = objChannel.AnaSensor;
                                strVal = (objXMLFile.GetAttribute("SensorType"));
                                // SetSensor must leave Sensor non-null, because AmpGain is written
                                // onto Sensor a few lines below.
                                objAnaSensor.SetSensor((DalleRex.PrimeLogControl.enAnaSensType)System.Convert.ToInt32(strVal));
                                strVal = (objXMLFile.GetAttribute("Internal"));
                                objAnaSensor.SensorInternal = System.Convert.ToBoolean(strVal);
                                strVal = (objXMLFile.GetAttribute("SensorConfig"));
                                objAnaSensor.SensorConfig = System.Convert.ToByte(strVal);
                                strVal = (objXMLFile.GetAttribute("SensorIndex"));
                                objAnaSensor.SensorIndex = System.Convert.ToInt32(strVal);
                                strVal = (objXMLFile.GetAttribute("Application"));
                                objAnaSensor.ApplicationInt = (DalleRex.PrimeLogControl.enAnaApp)System.Convert.ToInt32(strVal);
                                strVal = (objXMLFile.GetAttribute("AmpGain"));
                                // AmpGain set here carries over when a Transducer, Current or
                                // Voltage element rebuilds Sensor, since each of them passes the
                                // existing AmpGain to its constructor.
                                objAnaSensor.Sensor.AmpGain = System.Convert.ToSingle(strVal);
                                break;
                            case "TransducerSensor":

                                // Rebuilds Sensor as a TransducerSensor from the current values.
                                // Offset, GroundLevel, PCal and Range are then overwritten from
                                // this element, so in practice AmpGain is the setting carried
                                // over.
                                if (objAnaSensor.Sensor != null)
                                {
                                    objAnaSensor.Sensor = new DalleRex.PrimeLogControl.Sensors.TransducerSensor(objAnaSensor.Sensor.PCAL, objAnaSensor.Sensor.Offset, objAnaSensor.Sensor.GroundLevel, objAnaSensor.Sensor.AmpGain, objAnaSensor.Sensor.Range);
                                }
                                else
                                {
                                    // With no earlier sensor there is nothing to carry over, so
                                    // the default constructor is used and AmpGain keeps that
                                    // constructor's value.
                                    objAnaSensor.Sensor = new DalleRex.PrimeLogControl.Sensors.TransducerSensor();
                                }
                                // NonLinearity is written through a TransducerSensor cast, which
                                // holds because Sensor was just replaced with one.
                                strVal = (objXMLFile.GetAttribute("NonLinearity"));
                                ((DalleRex.PrimeLogControl.Sensors.TransducerSensor)objAnaSensor.Sensor).NonLinear = System.Convert.ToSingle(strVal);
                                strVal = (objXMLFile.GetAttribute("Offset"));
                                // Absent attributes convert to 0, which overwrites whatever value
                                // was carried into the new sensor.
                                objAnaSensor.Sensor.Offset = System.Convert.ToSingle(strVal);
                                strVal = (objXMLFile.GetAttribute("GroundLevel"));
                                objAnaSensor.Sensor.GroundLevel = System.Convert.ToSingle(strVal);
                                strVal = (objXMLFile.GetAttribute("PCal"));
                                objAnaSensor.Sensor.PCAL = System.Convert.ToSingle(strVal);
                                strVal = (objXMLFile.GetAttribute("Range"));
                                objAnaSensor.Sensor.Range = System.Convert.ToSingle(strVal);
                                break;

                            case "CurrentSensor":
                                // Same rebuild pattern as TransducerSensor: Range, Offset and
                                // AmpGain are carried into a new CurrentSensor, then Offset and
                                // Range are overwritten below.
                                if (objAnaSensor.Sensor != null)
                                {
                                    objAnaSensor.Sensor = new DalleRex.PrimeLogControl.Sensors.CurrentSensor(objAnaSensor.Sensor.Range, objAnaSensor.Sensor.Offset, objAnaSensor.Sensor.AmpGain);
                                }
                                else
                                {
                                    objAnaSensor.Sensor = new DalleRex.PrimeLogControl.Sensors.CurrentSensor();
                                }
                                // CurrentGain, CurrentImpedance and CurrentOffset are UInt16
                                // values from 0 to 65535; a value outside that range throws
                                // OverflowException.
                                strVal = (objXMLFile.GetAttribute("CurrentGain"));
                                ((DalleRex.PrimeLogControl.Sensors.CurrentSensor)objAnaSensor.Sensor).CurrentGain = System.Convert.ToUInt16(strVal);
                                strVal = (objXMLFile.GetAttribute("CurrentImpedance"));
                                ((DalleRex.PrimeLogControl.Sensors.CurrentSensor)objAnaSensor.Sensor).CurrentImpendence = System.Convert.ToUInt16(strVal);
                                strVal = (objXMLFile.GetAttribute("CurrentOffset"));
                                ((DalleRex.PrimeLogControl.Sensors.CurrentSensor)objAnaSensor.Sensor).CurrentOffset = System.Convert.ToUInt16(strVal);
                                // MinScale and FullScale are the only float settings specific to
                                // CurrentSensor; the shared Sensor fields follow.
                                strVal = (objXMLFile.GetAttribute("MinScale"));
                                ((DalleRex.PrimeLogControl.Sensors.CurrentSensor)objAnaSensor.Sensor).MinScale = System.Convert.ToSingle(strVal);
                                strVal = (objXMLFile.GetAttribute("FullScale"));
                                ((DalleRex.PrimeLogControl.Sensors.CurrentSensor)objAnaSensor.Sensor).FullScale = System.Convert.ToSingle(strVal);
                                strVal = (objXMLFile.GetAttribute("Offset"));
                                objAnaSensor.Sensor.Offset = System.Convert.ToSingle(strVal);
                                strVal = (objXMLFile.GetAttribute("GroundLevel"));
                                objAnaSensor.Sensor.GroundLevel = System.Convert.ToSingle(strVal);
                                strVal = (objXMLFile.GetAttribute("PCal"));
                                objAnaSensor.Sensor.PCAL = System.Convert.ToSingle(strVal);
                                strVal = (objXMLFile.GetAttribute("Range"));
                                objAnaSensor.Sensor.Range = System.Convert.ToSingle(strVal);
                                break;

                            case "VoltageSensor":
                                // Same rebuild pattern again, this time producing a VoltageSensor
                                // that keeps AmpGain from the AnalogueSensor element.
                                if (objAnaSensor.Sensor != null)
                                {
                                    objAnaSensor.Sensor = new DalleRex.PrimeLogControl.Sensors.VoltageSensor(objAnaSensor.Sensor.Range, objAnaSensor.Sensor.Offset, objAnaSensor.Sensor.AmpGain);
                                }
                                else
                                {
                                    objAnaSensor.Sensor = new DalleRex.PrimeLogControl.Sensors.VoltageSensor();
                                }
                                // The three voltage settings are UInt16, so negative or oversized
                                // text throws.
                                strVal = (objXMLFile.GetAttribute("VoltageGain"));
                                ((DalleRex.PrimeLogControl.Sensors.VoltageSensor)objAnaSensor.Sensor).VoltGain = System.Convert.ToUInt16(strVal);
                                strVal = (objXMLFile.GetAttribute("VoltageImpedance"));
                                ((DalleRex.PrimeLogControl.Sensors.VoltageSensor)objAnaSensor.Sensor).VoltImpendance = System.Convert.ToUInt16(strVal);
                                strVal = (objXMLFile.GetAttribute("VoltageOffset"));
                                ((DalleRex.PrimeLogControl.Sensors.VoltageSensor)objAnaSensor.Sensor).VoltOffset = System.Convert.ToUInt16(strVal);
                                strVal = (objXMLFile.GetAttribute("MinScale"));
                                ((DalleRex.PrimeLogControl.Sensors.VoltageSensor)objAnaSensor.Sensor).MinScale = System.Convert.ToSingle(strVal);
                                strVal = (objXMLFile.GetAttribute("FullScale"));
                                ((DalleRex.PrimeLogControl.Sensors.VoltageSensor)objAnaSensor.Sensor).FullScale = System.Convert.ToSingle(strVal);
                                strVal = (objXMLFile.GetAttribute("Offset"));
                                objAnaSensor.Sensor.Offset = System.Convert.ToSingle(strVal);
                                strVal = (objXMLFile.GetAttribute("GroundLevel"));
                                objAnaSensor.Sensor.GroundLevel = System.Convert.ToSingle(strVal);
                                strVal = (objXMLFile.GetAttribute("PCal"));
                                objAnaSensor.Sensor.PCAL = System.Convert.ToSingle(strVal);
                                strVal = (objXMLFile.GetAttribute("Range"));
                                objAnaSensor.Sensor.Range = System.Convert.ToSingle(strVal);
                                break;

                            // Weir and channel elements each replace the analogue sensor's
                            // Application with a new object built entirely from this element's
                            // attributes.
                            case "RectangularWeir":
                                strVal = (objXMLFile.GetAttribute("Width"));
                                float fTempWidth = System.Convert.ToSingle(strVal);
                                strVal = (objXMLFile.GetAttribute("CrestHeight"));
                                // fTempCH, fTempMaxH and fTempMinH are declared in this case
                                // section. Later sections share the switch block's scope and reuse
                                // them, assigning fresh values before each use.
                                float fTempCH = System.Convert.ToSingle(strVal);
                                strVal = (objXMLFile.GetAttribute("MaxHead"));
                                float fTempMaxH = System.Convert.ToSingle(strVal);
                                strVal = (objXMLFile.GetAttribute("MinHead"));
                                float fTempMinH = System.Convert.ToSingle(strVal);
                                objAnaSensor.Application = new DalleRex.PrimeLogControl.RectangularWeir(fTempWidth, fTempCH, fTempMaxH, fTempMinH);
                                break;

                            case "ConstrictedRectangularWeir":
                                strVal = (objXMLFile.GetAttribute("ChannelWidth"));
                                float fTempChWidth = System.Convert.ToSingle(strVal);
                                strVal = (objXMLFile.GetAttribute("NotchWidth"));
                                float fTempNWidth = System.Convert.ToSingle(strVal);
                                strVal = (objXMLFile.GetAttribute("CrestHeight"));
                                fTempCH = System.Convert.ToSingle(strVal);
                                strVal = (objXMLFile.GetAttribute("MaxHead"));
                                fTempMaxH = System.Convert.ToSingle(strVal);
                                strVal = (objXMLFile.GetAttribute("MinHead"));
                                fTempMinH = System.Convert.ToSingle(strVal);
                                // The arguments are channel width, notch width, crest height, then
                                // maximum and minimum head.
                                objAnaSensor.Application = new DalleRex.PrimeLogControl.ConstrictedRectangularWeir(fTempChWidth, fTempNWidth, fTempCH, fTempMaxH, fTempMinH);
                                break;

                            case "VNotchWeir":
                                strVal = (objXMLFile.GetAttribute("ChannelWidth"));
                                float fTempChW = System.Convert.ToSingle(strVal);
                                strVal = (objXMLFile.GetAttribute("NotchAngle"));
                                float fTempNotchAngle = System.Convert.ToSingle(strVal);
                                strVal = (objXMLFile.GetAttribute("CrestHeight"));
                                fTempCH = System.Convert.ToSingle(strVal);
                                strVal = (objXMLFile.GetAttribute("MaxHead"));
                                fTempMaxH = System.Convert.ToSingle(strVal);
                                strVal = (objXMLFile.GetAttribute("MinHead"));
                                fTempMinH = System.Convert.ToSingle(strVal);
                                // VNotchWeir takes the notch angle in the second position, where
                                // ConstrictedRectangularWeir takes the notch width.
                                objAnaSensor.Application = new DalleRex.PrimeLogControl.VNotchWeir(fTempChW, fTempNotchAngle, fTempCH, fTempMaxH, fTempMinH);
                                break;

                            case "VenturiChannel":
                                strVal = (objXMLFile.GetAttribute("ChannelWidth"));
                                float fTempChannelWidth = System.Convert.ToSingle(strVal);
                                strVal = (objXMLFile.GetAttribute("CoeffInVel"));
                                float fTempCoeffInVel = System.Convert.ToSingle(strVal);
                                strVal = (objXMLFile.GetAttribute("CoeffWallFric"));
                                float fTempCoeffWallFric = System.Convert.ToSingle(strVal);
                                strVal = (objXMLFile.GetAttribute("MaxHead"));
                                fTempMaxH = System.Convert.ToSingle(strVal);
                                strVal = (objXMLFile.GetAttribute("MinHead"));
                                fTempMinH = System.Convert.ToSingle(strVal);
                                // The argument order differs from the file order: the two
                                // coefficients come first, then the channel width, then maximum
                                // and minimum head.
                                objAnaSensor.Application = new DalleRex.PrimeLogControl.VenturiChannel(fTempCoeffInVel, fTempCoeffWallFric, fTempChannelWidth, fTempMaxH, fTempMinH);
                                break;

                            case "LookupTable":
                                // Starts a new table that later TableEntry elements fill, through
                                // the current analogue sensor's Application.
                                objAnaSensor.Application = new DalleRex.PrimeLogControl.LookupTable();
                                strVal = (objXMLFile.GetAttribute("Entries"));
                                ((DalleRex.PrimeLogControl.LookupTable)objAnaSensor.Application).Entries = System.Convert.ToInt32(strVal);
                                strVal = (objXMLFile.GetAttribute("HeightUnits"));
                                ((DalleRex.PrimeLogControl.LookupTable)objAnaSensor.Application).HeightUnits = DalleRex.CommonData.DataUnitsType.FindPrimeLogDataUnit(DalleRex.CommonData.LoggingFunctionEnum.DEPTH, System.Convert.ToInt32(strVal));
                                strVal = (objXMLFile.GetAttribute("FlowUnits"));
                                ((DalleRex.PrimeLogControl.LookupTable)objAnaSensor.Application).FlowUnits = DalleRex.CommonData.DataUnitsType.FindPrimeLogDataUnit(DalleRex.CommonData.LoggingFunctionEnum.FLOW, System.Convert.ToInt32(strVal));
                                break;

                            case "TableEntry":
                                // A TableEntry writes into whatever Application the current
                                // analogue sensor holds. A LookupTable element must come first,
                                // otherwise the cast throws InvalidCastException.
                                strVal = (objXMLFile.GetAttribute("Index"));
                                int tmpInt = System.Convert.ToInt32(strVal);
                                strVal = (objXMLFile.GetAttribute("Height"));
                                ((DalleRex.PrimeLogControl.LookupTable)objAnaSensor.Application).Height[tmpInt] = System.Convert.ToSingle(strVal);
                                strVal = (objXMLFile.GetAttribute("Flow"));
                                ((DalleRex.PrimeLogControl.LookupTable)objAnaSensor.Application).Flow[tmpInt] = System.Convert.ToSingle(strVal);
                                break;

                            case "PolynomialFormula":
                                strVal = (objXMLFile.GetAttribute("A"));
                                float fTempA = System.Convert.ToSingle(strVal);
                                strVal = (objXMLFile.GetAttribute("B"));
                                float fTempB = System.Convert.ToSingle(strVal);
                                strVal = (objXMLFile.GetAttribute("C"));
                                float fTempC = System.Convert.ToSingle(strVal);
                                strVal = (objXMLFile.GetAttribute("D"));
                                float fTempD = System.Convert.ToSingle(strVal);
                                strVal = (objXMLFile.GetAttribute("n"));
                                float fTempn = System.Convert.ToSingle(strVal);
                                strVal = (objXMLFile.GetAttribute("MaxHead"));
                                fTempMaxH = System.Convert.ToSingle(strVal);
                                strVal = (objXMLFile.GetAttribute("MinHead"));
                                fTempMinH = System.Convert.ToSingle(strVal);
                                // The five coefficients A, B, C, D and n go to the constructor
                                // with the head limits, and nothing else is read for this
                                // application.
                                objAnaSensor.Application = new DalleRex.PrimeLogControl.PolynomialFormula(fTempA, fTempB, fTempC, fTempD, fTempn, fTempMaxH, fTempMinH);
                                break;

                            // Outputs belong to the logger, not to a channel, so no cursor is
                            // consulted and Output elements may appear anywhere after the root.
                            case "Output":
                                strVal = (objXMLFile.GetAttribute("Index"));
                                intTemp = System.Convert.ToInt32(strVal);
                                // Index selects an entry in a_objLogger.DigOutput and must be a
                                // valid index into it.
                                objDigOutput = a_objLogger.DigOutput[intTemp];
                                strVal = (objXMLFile.GetAttribute("Available"));
                                objDigOutput.OutputAvailable = System.Convert.ToBoolean(strVal);
                                strVal = (objXMLFile.GetAttribute("ActiveHigh"));
                                objDigOutput.ActiveHigh = System.Convert.ToBoolean(strVal);
                                strVal = (objXMLFile.GetAttribute("VolThres"));
                                objDigOutput.VolumeThreshold = System.Convert.ToUInt32(strVal);
                                break;
                        }
                        // Ends the element case. Attributes are read through GetAttribute while
                        // the reader stands on the element, so the node types below need no work.
                        break;
                    case XmlNodeType.Attribute:     // The node is an attribute.
                        break;
                    case XmlNodeType.Text:
                        break;
                    // End tags are ignored, which is why the cursors stay set until the next
                    // element of the same kind replaces them.
                    case XmlNodeType.EndElement:
                        break;
                }

            }

            // Reached only when the whole file was read without an exception; true means the root
            // matched, not that every expected element was present.
            objXMLFile.Close();
            return true;
        }
        #endregion
    }
}
