/*
 * Holds one logger channel's sensor setup and moves it between its public fields and XML, and also
 * builds label and value lines for channel reports. A channel has one digital or one analogue
 * sensor, plus one application such as a flow meter, pump, weir, lookup table or polynomial.
 * SaveChannelXML appends sibling elements after the base class's settings. LoadChannelXML loads
 * the base settings, renumbers old channel IDs, then tries the digital loader and then the
 * analogue loader, each taking the first matching element of each tag anywhere under the channel
 * node. The loaders set the typed fields, such as objRectangularWeir, to the same objects as
 * Sensor or Application, and saving and reporting read both. Load and report errors are logged and
 * turned into false, while SaveChannelXML has no catch.
 */
using System;
using System.Text;
using System.Xml;
using System.Collections;
using System.Resources;
using DalleRex.CommonData;
using DalleRex.PrimeLogComms;
using DalleRex.PrimeLogControl;
using Sensors = DalleRex.PrimeLogControl.Sensors;

namespace DalleRex.PrimeLogUI.Config
{
    /// <summary>
    /// PrimeLog derived implementation of ChannelConfig class
    /// </summary>
    public class PrimeLogChannelConfig : ChannelConfig
    {
        /// <summary>
        /// Digital sensor configuration
        /// </summary>
        public Sensors.DigitalSensor       objDigitalSensor;
        /// <summary>
        /// Analogue sensor configuration
        /// </summary>
        public Sensors.AnalogueSensor       objAnalogueSensor;
        /// <summary>
        /// FlowMeter configuration
        /// </summary>
        public FlowMeter           objFlowMeter;
        /// <summary>
        /// RainGauge configuration
        /// </summary>
        public RainGauge           objRainGauge;
        /// <summary>
        /// Pump configuration
        /// </summary>
        public Pump                objPump;
        /// <summary>
        /// Overflow sensor configuration
        /// </summary>
        public OverflowSensor      objOverflowSensor;
        /// <summary>
        /// Transducer sensor configuration
        /// </summary>
        public Sensors.TransducerSensor     objTransducerSensor;
        /// <summary>
        /// Current sensor configuration
        /// </summary>
        public Sensors.CurrentSensor        objCurrentSensor;
        /// <summary>
        /// Voltage sensor configuration
        /// </summary>
        public Sensors.VoltageSensor        objVoltageSensor;
        /// <summary>
        /// Rectangular weir configuration
        /// </summary>
        public RectangularWeir  objRectangularWeir;
        /// <summary>
        /// Constricted rectangular weir configuration
        /// </summary>
        public ConstrictedRectangularWeir   objConstrictedRectangularWeir;
        /// <summary>
        /// V-notch weir configuration
        /// </summary>
        public VNotchWeir       objVNotchWeir;
        /// <summary>
        /// Venturi channel configuration
        /// </summary>
        public VenturiChannel   objVenturiChannel;
        /// <summary>
        /// Lookup table configuration
        /// </summary>
        public LookupTable      objLookupTable;
        /// <summary>
        /// Polynomial formula configuration
        /// </summary>
        public PolynomialFormula objPolynomialFormula;

        #region Construction

        /// <summary>
        /// Default Constructor
        /// </summary>
        public PrimeLogChannelConfig ()
        {
        }

        /// <summary>
        /// Construct the PrimeLogChannelConfig instance
        /// </summary>
        /// <param name="a_objPrimeLogConfig">An instance of PrimeLogConfig</param>
        public PrimeLogChannelConfig (PrimeLogConfig a_objPrimeLogConfig) : 
            base (a_objPrimeLogConfig)
        {
        }

        #endregion

        /// <summary>
        /// Return the type of the custom logging function configuration type
        /// </summary>
        public override Type GetLoggingFunctionConfigType ()
        {
            // Returns a type, not an instance, so each channel of this class is paired with
            // PrimeLoggingFunctionConfig for its logging function settings.
            return typeof (PrimeLoggingFunctionConfig);
        }

        #region Save Xml

        /// <summary>
        /// Save the channel's configuration in XML format
        /// </summary>
        /// <param name="objLoggerConfigElement">XML Configuration element</param>
        protected override bool SaveChannelXML (XmlElement objLoggerConfigElement)
        {
            // The base class writes the common channel settings first; this method only appends
            // sensor and application elements after them, and passes the base result through
            // unchanged.
            bool blnRetVal = base.SaveChannelXML (objLoggerConfigElement);

            // A digital sensor takes precedence. When it is set, no analogue elements are written
            // even if an analogue sensor is also present.
            if (objDigitalSensor != null)
            {
                // Every element this method writes, including application and table rows, is
                // appended directly under objLoggerConfigElement as a sibling, not nested. The
                // loaders search all descendants by tag name, so the order of these siblings does
                // not affect loading.
                XmlElement objElement = objLoggerConfigElement.AppendChild
                    (XMLDocument.CreateElement ("DigitalSensor")) as XmlElement;
                // SensorType and SensorConfig are written as numbers and read back with
                // GetXMLAttributeInt and GetXMLAttributeByte by LoadDigitalChannels.
                objElement.SetAttribute ("SensorType", objDigitalSensor.SensorType.ToString ());
                objElement.SetAttribute ("SensorConfig", objDigitalSensor.SensorConfig.ToString ());
                // ApplicationInt is an enum, so ToString writes its member name, or a number for
                // an undefined value. LoadDigitalChannels reads it back with Enum.Parse, which
                // accepts either form.
                objElement.SetAttribute ("Application", objDigitalSensor.ApplicationInt.ToString ());

                // Only one digital application element is written. The order of checks is flow
                // meter, then rain gauge, then pump, then overflow sensor, so the first non-null
                // field wins.
                if (objFlowMeter != null)
                {
                    // The flow meter element always carries SensorNumber. On load, this is mapped
                    // back to an index through SensorNumberToIndex, so the older MeterType form is
                    // never written here.
                    XmlElement objFlowMeterElement = objLoggerConfigElement.AppendChild
                        (XMLDocument.CreateElement ("FlowMeter")) as XmlElement;
                    objFlowMeterElement.SetAttribute ("SensorNumber", objFlowMeter.SensorNumber.ToString ());
                    // The attribute name FCal differs in case from the FCAL property.
                    // LoadDigitalChannels reads the FCal spelling, so the two must change
                    // together.
                    objFlowMeterElement.SetAttribute ("FCal", objFlowMeter.FCAL.ToString ());
                    objFlowMeterElement.SetAttribute ("SampleSeconds", objFlowMeter.SamplePeriod.ToString ());
                    objFlowMeterElement.SetAttribute ("FlowTotalIndex", objFlowMeter.FlowTotalIndex.ToString ());
                    // LowFlows is a bool, so ToString writes True or False, which
                    // LoadDigitalChannels reads back with GetXMLAttributeBoolean.
                    objFlowMeterElement.SetAttribute ("LowFlows", objFlowMeter.LowFlows.ToString ());

                    // M1 and C1 belong to the digital sensor's application, but they are stored on
                    // the application element rather than on DigitalSensor. The loader reads them
                    // back from whichever application element it finds.
                    objFlowMeterElement.SetAttribute ("M1", objDigitalSensor.Application.m_usM1.ToString ());
                    objFlowMeterElement.SetAttribute ("C1", objDigitalSensor.Application.m_usC1.ToString ());
                }
                else
                if (objRainGauge != null)
                {
                    // Only HeightPerTip is stored for a rain gauge. The report shows it with the
                    // millimetre label, without conversion.
                    XmlElement objRainGaugeElement = objLoggerConfigElement.AppendChild
                        (XMLDocument.CreateElement ("RainGauge")) as XmlElement;
                    objRainGaugeElement.SetAttribute ("HeightPerTip", objRainGauge.HeightPerTip.ToString ());

                    objRainGaugeElement.SetAttribute ("M1", objDigitalSensor.Application.m_usM1.ToString ());
                    objRainGaugeElement.SetAttribute ("C1", objDigitalSensor.Application.m_usC1.ToString ());
                }
                else
                if (objPump != null)
                {
                    XmlElement objPumpElement = objLoggerConfigElement.AppendChild
                        (XMLDocument.CreateElement ("Pump")) as XmlElement;
                    // FlowRate is written exactly as held. Because the units written next always
                    // name cubic metres per second, loading it back converts from those units to
                    // the same units and leaves the value unchanged: 0.002 stays 0.002.
                    objPumpElement.SetAttribute ("FlowRate", objPump.FlowRate.ToString ());
                    // FlowRate is held in cubic metres per second, whatever units it was read in.
                    objPumpElement.SetAttribute ("FlowRateUnits", DataUnitsEnum.CubicMetresPerSec.ToString());
                    // ActiveHigh is a bool and is also what an overflow sensor stores, but each
                    // element is read back only from its own tag.
                    objPumpElement.SetAttribute ("ActiveHigh", objPump.ActiveHigh.ToString ());

                    objPumpElement.SetAttribute ("M1", objDigitalSensor.Application.m_usM1.ToString ());
                    objPumpElement.SetAttribute ("C1", objDigitalSensor.Application.m_usC1.ToString ());
                }
                else
                if (objOverflowSensor != null)
                {
                    // An overflow sensor stores only its ActiveHigh flag besides the shared M1 and
                    // C1 values.
                    XmlElement objOverflowElement = objLoggerConfigElement.AppendChild
                        (XMLDocument.CreateElement ("OverflowSensor")) as XmlElement;
                    objOverflowElement.SetAttribute ("ActiveHigh", objOverflowSensor.ActiveHigh.ToString ());

                    objOverflowElement.SetAttribute ("M1", objDigitalSensor.Application.m_usM1.ToString ());
                    objOverflowElement.SetAttribute ("C1", objDigitalSensor.Application.m_usC1.ToString ());
                }
            }
            else
            if (objAnalogueSensor != null)
            {
                // The analogue branch runs only when no digital sensor is set, and it writes the
                // sensor element, then at most one sensor-type element, then at most one
                // application element.
                XmlElement objElement = objLoggerConfigElement.AppendChild                                                          (
                    XMLDocument.CreateElement ("AnalogueSensor")) as XmlElement;
                // SensorType is written as the enum name. LoadAnalogueChannels matches these exact
                // names, such as SENSTYPE_CURRENT, so renaming an enum member changes what can be
                // loaded back.
                objElement.SetAttribute ("SensorType", objAnalogueSensor.Sensor.enType.ToString ());
                objElement.SetAttribute ("SensorConfig", objAnalogueSensor.SensorConfig.ToString ());
                // ApplicationInt is written as its enum name. LoadAnalogueChannels parses it with
                // Enum.Parse, ignoring case, and the value written here also selects which
                // application element follows.
                objElement.SetAttribute ("Application", objAnalogueSensor.ApplicationInt.ToString ());
                objElement.SetAttribute ("Internal", objAnalogueSensor.SensorInternal.ToString ());
                // Saving writes SensorNumber, while the loaded object keeps SensorIndex.
                // LoadAnalogueChannels turns the number back into an index with the analogue
                // numbering, so both directions depend on that mapping.
                objElement.SetAttribute ("SensorNumber", objAnalogueSensor.SensorNumber.ToString ());

                // AmpGain sits on the AnalogueSensor element and is read before the sensor-type
                // element. LoadAnalogueChannels then carries it into the replacement sensor
                // object.
                objElement.SetAttribute ("AmpGain", objAnalogueSensor.Sensor.AmpGain.ToString ());

                // This is an exact runtime type match, so a type derived from TransducerSensor
                // would match none of these branches. The values come from objTransducerSensor,
                // which the loader sets to the same object as objAnalogueSensor.Sensor.
                if (objAnalogueSensor.Sensor.GetType () == typeof (Sensors.TransducerSensor))
                {
                    XmlElement objTransducerSensorElement = objLoggerConfigElement.AppendChild
                        (XMLDocument.CreateElement ("TransducerSensor")) as XmlElement;
                    // The attribute name NonLinearity differs from the NonLinear property. The
                    // loader reads NonLinearity, so renaming either side breaks the round trip.
                    objTransducerSensorElement.SetAttribute ("NonLinearity", objTransducerSensor.NonLinear.ToString ());
                    objTransducerSensorElement.SetAttribute ("Offset", objTransducerSensor.Offset.ToString ());
                    objTransducerSensorElement.SetAttribute ("GroundLevel", objTransducerSensor.GroundLevel.ToString ());
                    objTransducerSensorElement.SetAttribute ("PCal", objTransducerSensor.PCAL.ToString ());
                    objTransducerSensorElement.SetAttribute ("Range", objTransducerSensor.Range.ToString ());
                }
                else if (objAnalogueSensor.Sensor.GetType () == typeof (Sensors.CurrentSensor))
                {
                    XmlElement objSensorElement = objLoggerConfigElement.AppendChild
                        (XMLDocument.CreateElement ("CurrentSensor")) as XmlElement;
                    // These reads go through objCurrentSensor, which LoadAnalogueChannels assigns
                    // in the same statement as Sensor. The attribute CurrentImpedance is spelled
                    // differently from the property it comes from.
                    objSensorElement.SetAttribute ("CurrentGain", objCurrentSensor.CurrentGain.ToString ());
                    objSensorElement.SetAttribute ("CurrentImpedance", objCurrentSensor.CurrentImpendence.ToString ());
                    objSensorElement.SetAttribute ("CurrentOffset", objCurrentSensor.CurrentOffset.ToString ());
                    objSensorElement.SetAttribute ("MinScale", objCurrentSensor.MinScale.ToString ());
                    objSensorElement.SetAttribute ("FullScale", objCurrentSensor.FullScale.ToString ());
                    objSensorElement.SetAttribute ("Offset", objCurrentSensor.Offset.ToString ());
                    objSensorElement.SetAttribute ("GroundLevel", objCurrentSensor.GroundLevel.ToString ());
                    objSensorElement.SetAttribute ("PCal", objCurrentSensor.PCAL.ToString ());
                    objSensorElement.SetAttribute ("Range", objCurrentSensor.Range.ToString ());
                }
                else if (objAnalogueSensor.Sensor.GetType () == typeof (Sensors.VoltageSensor))
                {
                    XmlElement objSensorElement = objLoggerConfigElement.AppendChild
                        (XMLDocument.CreateElement ("VoltageSensor")) as XmlElement;
                    // As with the current sensor, the values come from objVoltageSensor, and the
                    // attribute names VoltageGain, VoltageImpedance and VoltageOffset differ from
                    // the property names they are loaded into.
                    objSensorElement.SetAttribute ("VoltageGain", objVoltageSensor.VoltGain.ToString ());
                    objSensorElement.SetAttribute ("VoltageImpedance", objVoltageSensor.VoltImpendance.ToString ());
                    objSensorElement.SetAttribute ("VoltageOffset", objVoltageSensor.VoltOffset.ToString ());
                    objSensorElement.SetAttribute ("MinScale", objVoltageSensor.MinScale.ToString ());
                    objSensorElement.SetAttribute ("FullScale", objVoltageSensor.FullScale.ToString ());
                    objSensorElement.SetAttribute ("Offset", objVoltageSensor.Offset.ToString ());
                    objSensorElement.SetAttribute ("GroundLevel", objVoltageSensor.GroundLevel.ToString ());
                    objSensorElement.SetAttribute ("PCal", objVoltageSensor.PCAL.ToString ());
                    objSensorElement.SetAttribute ("Range", objVoltageSensor.Range.ToString ());
                }

                // The application element is chosen from ApplicationInt, not from the runtime type
                // of Application. The cast in each branch expects the two to agree.
                if (objAnalogueSensor.ApplicationInt == enAnaApp.enAnaApp_Stream_RectangularWeir)
                {
                    // Each application branch casts Application to the class named by
                    // ApplicationInt. SaveChannelXML has no catch, so a failed cast or a null
                    // Application leaves the exception to the caller, with the elements appended
                    // so far still in the document.
                    XmlElement objApplicationElement = objLoggerConfigElement.AppendChild
                        (XMLDocument.CreateElement ("RectangularWeir")) as XmlElement;

                    // Width is read back with GetXMLAttributeFloat, and the three heights with
                    // GetXMLAttributeSingle.
                    objApplicationElement.SetAttribute ("Width", ((RectangularWeir) objAnalogueSensor.Application).Width.ToString ());
                    objApplicationElement.SetAttribute ("CrestHeight", ((RectangularWeir) objAnalogueSensor.Application).CrestHeight.ToString ());
                    objApplicationElement.SetAttribute ("MaxHead", ((RectangularWeir) objAnalogueSensor.Application).MaxHead.ToString ());
                    objApplicationElement.SetAttribute ("MinHead", ((RectangularWeir) objAnalogueSensor.Application).MinHead.ToString ());
                }
                else if (objAnalogueSensor.ApplicationInt == enAnaApp.enAnaApp_Stream_ConstrictedRectangularWeir)
                {
                    XmlElement objApplicationElement = objLoggerConfigElement.AppendChild
                        (XMLDocument.CreateElement ("ConstrictedRectangularWeir")) as XmlElement;

                    // A constricted weir stores both the channel width and the notch width.
                    // LoadAnalogueChannels passes them to the constructor in this same order,
                    // after the element is found.
                    objApplicationElement.SetAttribute ("ChannelWidth", ((ConstrictedRectangularWeir) objAnalogueSensor.Application).ChannelWidth.ToString ());
                    objApplicationElement.SetAttribute ("NotchWidth", ((ConstrictedRectangularWeir) objAnalogueSensor.Application).NotchWidth.ToString ());
                    objApplicationElement.SetAttribute ("CrestHeight", ((ConstrictedRectangularWeir) objAnalogueSensor.Application).CrestHeight.ToString ());
                    objApplicationElement.SetAttribute ("MaxHead", ((ConstrictedRectangularWeir) objAnalogueSensor.Application).MaxHead.ToString ());
                    objApplicationElement.SetAttribute ("MinHead", ((ConstrictedRectangularWeir) objAnalogueSensor.Application).MinHead.ToString ());
                }
                else if (objAnalogueSensor.ApplicationInt == enAnaApp.enAnaApp_Stream_VNotchWeir)
                {
                    XmlElement objApplicationElement = objLoggerConfigElement.AppendChild
                        (XMLDocument.CreateElement ("VNotchWeir")) as XmlElement;

                    // NotchAngle is stored as written, and the V-notch constructor receives it
                    // second, after ChannelWidth.
                    objApplicationElement.SetAttribute ("ChannelWidth", ((VNotchWeir) objAnalogueSensor.Application).ChannelWidth.ToString ());
                    objApplicationElement.SetAttribute ("NotchAngle", ((VNotchWeir) objAnalogueSensor.Application).NotchAngle.ToString ());
                    objApplicationElement.SetAttribute ("CrestHeight", ((VNotchWeir) objAnalogueSensor.Application).CrestHeight.ToString ());
                    objApplicationElement.SetAttribute ("MaxHead", ((VNotchWeir) objAnalogueSensor.Application).MaxHead.ToString ());
                    objApplicationElement.SetAttribute ("MinHead", ((VNotchWeir) objAnalogueSensor.Application).MinHead.ToString ());
                }
                else if (objAnalogueSensor.ApplicationInt == enAnaApp.enAnaApp_Stream_VenturiChannel)
                {
                    XmlElement objApplicationElement = objLoggerConfigElement.AppendChild
                        (XMLDocument.CreateElement ("VenturiChannel")) as XmlElement;

                    // The Venturi channel stores two coefficients next to its width and head
                    // limits, and the loader reads all five attributes by these names.
                    objApplicationElement.SetAttribute ("ChannelWidth", ((VenturiChannel) objAnalogueSensor.Application).ChannelWidth.ToString ());
                    objApplicationElement.SetAttribute ("CoeffInVel", ((VenturiChannel) objAnalogueSensor.Application).CoeffInVel.ToString ());
                    objApplicationElement.SetAttribute ("CoeffWallFric", ((VenturiChannel) objAnalogueSensor.Application).CoeffWallFric.ToString ());
                    objApplicationElement.SetAttribute ("MaxHead", ((VenturiChannel) objAnalogueSensor.Application).MaxHead.ToString ());
                    objApplicationElement.SetAttribute ("MinHead", ((VenturiChannel) objAnalogueSensor.Application).MinHead.ToString ());
                }
                else if (objAnalogueSensor.ApplicationInt == enAnaApp.enAnaApp_Stream_LookupTable)
                {
                    // The cast is done once here because the table is read in several places
                    // below, including the per-row loop.
                    LookupTable objTable = (LookupTable) objAnalogueSensor.Application;
                    XmlElement objApplicationElement = objLoggerConfigElement.AppendChild
                        (XMLDocument.CreateElement ("LookupTable")) as XmlElement;

                    objApplicationElement.SetAttribute ("Entries", objTable.Entries.ToString ());
                    // Units are stored as PrimeLog unit indexes. Heights use the stream numbering
                    // and flows use the flow numbering, and FindPrimeLogDataUnit resolves each
                    // with the same logging function when loading.
                    objApplicationElement.SetAttribute ("HeightUnits", objTable.HeightUnits.GetPrimeLogdataUnitIndex (LoggingFunctionEnum.enLogFuncStream).ToString ());
                    objApplicationElement.SetAttribute ("FlowUnits", objTable.FlowUnits.GetPrimeLogdataUnitIndex (LoggingFunctionEnum.enLogFuncFlow).ToString ());
                    // One TableEntry is written per row from 0 to Entries - 1. For example,
                    // Entries 3 writes Index 0, 1 and 2. These rows are siblings of the
                    // LookupTable element, not children, and the loader finds them by tag anywhere
                    // under the channel node.
                    for (int i = 0; i < objTable.Entries; i++)
                    {
                        XmlElement objEntryElement = objLoggerConfigElement.AppendChild
                            (XMLDocument.CreateElement ("TableEntry")) as XmlElement;
                        objEntryElement.SetAttribute ("Index", i.ToString ());
                        objEntryElement.SetAttribute ("Height", objTable.Height [i].ToString ());
                        objEntryElement.SetAttribute ("Flow", objTable.Flow [i].ToString ());
                    }
                }
                else if (objAnalogueSensor.ApplicationInt == enAnaApp.enAnaApp_Stream_PolynomialFormula)
                {
                    // The polynomial stores four coefficients, an exponent and the head limits.
                    // The exponent attribute is the lower-case n, unlike the N property.
                    XmlElement objApplicationElement = objLoggerConfigElement.AppendChild
                        (XMLDocument.CreateElement ("PolynomialFormula")) as XmlElement;

                    objApplicationElement.SetAttribute ("A", ((PolynomialFormula) objAnalogueSensor.Application).A.ToString ());
                    objApplicationElement.SetAttribute ("B", ((PolynomialFormula) objAnalogueSensor.Application).B.ToString ());
                    objApplicationElement.SetAttribute ("C", ((PolynomialFormula) objAnalogueSensor.Application).C.ToString ());
                    objApplicationElement.SetAttribute ("D", ((PolynomialFormula) objAnalogueSensor.Application).D.ToString ());
                    objApplicationElement.SetAttribute ("n", ((PolynomialFormula) objAnalogueSensor.Application).N.ToString ());
                    objApplicationElement.SetAttribute ("MaxHead", ((PolynomialFormula) objAnalogueSensor.Application).MaxHead.ToString ());
                    objApplicationElement.SetAttribute ("MinHead", ((PolynomialFormula) objAnalogueSensor.Application).MinHead.ToString ());
                }
            }

            // The result reflects only the base save, so a channel whose sensor elements were all
            // skipped still returns what the base class returned.
            return blnRetVal;
        }

        #endregion

        #region Load Functions

        /// <summary>
        /// Load the channel's configuration from XML format
        /// </summary>
        /// <param name="objLoggerConfigNode">XML Configuration node</param>
        protected override bool LoadChannelXML(XmlElement objLoggerConfigNode)
        {
            // The try covers the base load and both sensor loaders, so an exception from any of
            // them ends in the same logged false result.
            try
            {
                // The base settings must load successfully first. Otherwise nothing
                // sensor-specific is attempted and false is returned.
                if (base.LoadChannelXML(objLoggerConfigNode))
                {
                    // Files with a config version below 1.02 store the channel ID in an older
                    // numbering. It is turned into an index and back into a current ID. A negative
                    // index leaves the ID as read.
                    if(LoggerConfig.ConfigVersion < 1.02)
                    { 
                    	int nIndex = OldStyleIDToIndex(ID);
                    	if(nIndex >= 0)
                    	{
                        	ID = IndexToID(nIndex);
                    	}
                    }

                    // The digital loader is tried first and returns false only when there is no
                    // DigitalSensor element. When a DigitalSensor element is present, the analogue
                    // elements are never read.
                    if (LoadDigitalChannels (objLoggerConfigNode))
                    {
                        // A successful digital load returns before LoadAnalogueChannels, so the
                        // analogue fields keep whatever they held before this call.
                        return true;
                    }

                    // This also runs when LoadDigitalChannels found a DigitalSensor element but
                    // then caught an exception. In that case objDigitalSensor already holds the
                    // partly read sensor while the analogue loader runs.
                    if (LoadAnalogueChannels (objLoggerConfigNode))
                    {
                        return true;
                    }
                }
            }
            catch (Exception e)
            {
                // Any exception from parsing is logged, and the channel reports a failed load
                // instead of passing the exception on.
                CLPrimeLog.LogError(this, e);
            }

            // Reached when the base load fails, when neither loader finds its sensor element, or
            // after a caught exception.
            return false;
        }

        #endregion

        #region Public Interface

        /// <summary>
        /// Retrieve custom information regarding a channel
        /// </summary>
        /// <param name="strMessage">Identifies the require information</param>
        /// <param name="arData">Input and Output data, interpretation varies with strMessage</param>
        /// <returns>false = not handled, true = handled</returns>
        public override bool GetCustomChannelInfo (string strMessage, ref ArrayList arData)
        {
            // Starts as false so that an exception thrown by the base call itself still leads to a
            // false return.
            bool    blnRetVal = false;

            try
            {
                // The base handler runs first. For messages not matched below, its result is what
                // gets returned.
                blnRetVal = base.GetCustomChannelInfo (strMessage, ref arData);

                // Messages are matched case-insensitively. A null message throws here and ends in
                // the catch block, which returns false.
                switch (strMessage.ToLower())
                {
                    case "israingaugeapplication":
                        // These three queries read objDigitalSensor directly. On an analogue-only
                        // channel it is null, the exception is logged, and the result is false.
                        bool blnIsRainGauge = objDigitalSensor.ApplicationInt == CmdHostDigitalInfo.enDigApp.enDigApp_RainGauge;
                        // arData is appended to, never cleared, so any entries the caller or the
                        // base handler put in it stay ahead of this one.
                        arData.Add (blnIsRainGauge);
                        blnRetVal = true;
                        break;
                    case "isoverflowapplication":
                        bool blnIsOverflow = objDigitalSensor.ApplicationInt == CmdHostDigitalInfo.enDigApp.enDigApp_Overflow;
                        arData.Add (blnIsOverflow);
                        blnRetVal = true;
                        break;
                    case "ispumpapplication":
                        bool blnIsPump = objDigitalSensor.ApplicationInt == CmdHostDigitalInfo.enDigApp.enDigApp_Pump;
                        arData.Add (blnIsPump);
                        blnRetVal = true;
                        break;
                    // Report controls are appended as alternating label and value entries, so
                    // arData always grows by an even count. The caller pairs them in that order.
                    case "getreportcontrols":
                        // The analogue sensor is checked first, so a channel holding both sensor
                        // fields reports only the analogue lines.
                        if (objAnalogueSensor != null)
                        {
                            string strUnits = "";

                            // idToIndex turns this channel's ID into its position in the logger
                            // object's LoggChannel list, and an out-of-range index throws into the
                            // catch.
                            Channel    objLoggingFunctionConfig =
                                ((PrimeLogConfig)LoggerConfig).LoggerObject.LoggChannel [ChannelConfig.idToIndex (ID)];
                            // Units for the sensor offsets and scales come from the first logging
                            // function of the channel.
                            LoggingFunctionConfig  objStream = (LoggingFunctionConfig) LoggingFunctions [0];
                            // The description string is shown after each sensor value. In the
                            // transducer case, it is also passed to DataUnitsType.Parse, so it
                            // must be a text that Parse accepts.
                            strUnits = objStream.DataUnits.Description;

                            // Only voltage, current and transducer sensors add sensor lines. Any
                            // other type adds none, but the application lines below are still
                            // added.
                            switch (objAnalogueSensor.Sensor.enType)
                            {
                                case enAnaSensType.enAnaSensType_Voltage:
                                    // ResourceManager.GetString returns null for a key not in the
                                    // resources, and that null is added to arData as the label.
                                    arData.Add (PrimeLogConfig.resourceManager.GetString("srSensor"));
                                    // The sensor name is looked up from SensorIndex, the index the
                                    // loader derived from SensorNumber or read directly.
                                    arData.Add (PLUtility.Instance.IndexToSensorDeascription (
                                        objAnalogueSensor.SensorIndex));

                                    // Labels built here get a trailing " :" appended, while the
                                    // sensor label above is used as the resource gives it.
                                    arData.Add (PrimeLogConfig.resourceManager.GetString("srOffset") + " :");
                                    // The cast to VoltageSensor relies on enType agreeing with the
                                    // runtime type of Sensor, and a mismatch throws into the
                                    // catch.
                                    arData.Add (
                                        ((Sensors.VoltageSensor) objAnalogueSensor.Sensor).Offset.ToString() + " " + 
                                        strUnits);

                                    arData.Add (PrimeLogConfig.resourceManager.GetString("srMinScale") + " :");
                                    arData.Add (
                                        ((Sensors.VoltageSensor) objAnalogueSensor.Sensor).MinScale.ToString() + " " + 
                                        strUnits);

                                    arData.Add (PrimeLogConfig.resourceManager.GetString("srFullScale") + " :");
                                    arData.Add (
                                        ((Sensors.VoltageSensor) objAnalogueSensor.Sensor).FullScale.ToString() + " " + 
                                        strUnits);
                                    
                                    break;
                                case enAnaSensType.enAnaSensType_Current:
                                    // The current sensor lines follow the voltage pattern exactly:
                                    // sensor name, then offset, minimum scale and full scale, each
                                    // with the stream's units.
                                    arData.Add (PrimeLogConfig.resourceManager.GetString("srSensor"));
                                    arData.Add (PLUtility.Instance.IndexToSensorDeascription (
                                        objAnalogueSensor.SensorIndex));

                                    arData.Add (PrimeLogConfig.resourceManager.GetString("srOffset") + " :");
                                    arData.Add (
                                        ((Sensors.CurrentSensor) objAnalogueSensor.Sensor).Offset.ToString() + " " + 
                                        strUnits);

                                    arData.Add (PrimeLogConfig.resourceManager.GetString("srMinScale") + " :");
                                    arData.Add (
                                        ((Sensors.CurrentSensor) objAnalogueSensor.Sensor).MinScale.ToString() + " " + 
                                        strUnits);
                                    
                                    arData.Add (PrimeLogConfig.resourceManager.GetString("srFullScale") + " :");
                                    arData.Add (
                                        ((Sensors.CurrentSensor) objAnalogueSensor.Sensor).FullScale.ToString() + " " + 
                                        strUnits);
                                    
                                    break;
                                case enAnaSensType.enAnaSensType_Transducer:
                                    arData.Add (PrimeLogConfig.resourceManager.GetString("srSensor"));
                                    arData.Add (PLUtility.Instance.IndexToSensorDeascription (
                                        objAnalogueSensor.SensorIndex));


                                    // This label and the mV @ 10V suffix are literal text rather
                                    // than resource strings, so they are not localised.
                                    arData.Add ("PCAL :");
                                    // PCAL is shown as held on the sensor, before the temporary
                                    // scaling below.
                                    arData.Add (objAnalogueSensor.Sensor.PCAL.ToString() + " mV @ 10V");
                                    arData.Add (PrimeLogConfig.resourceManager.GetString("srPressureOffset"));

                                    // The conversion below works in millibar and is then turned
                                    // into the stream's units. For example, 1000 millibar shown in
                                    // metres of water passes through ConvertUnits from Millibar.
                                    // PCAL is taken to logger units (x100) for the conversion only.
                                    objAnalogueSensor.Sensor.PCAL*=100.0f;
                                    // Convert.ToUInt32 rounds to the nearest whole number, with
                                    // ties to even, after Math.Abs drops the sign. An offset of
                                    // -2.5 becomes 2, and 3.5 becomes 4.
                                    double dblFormattedValue = objAnalogueSensor.CalAnalogueValue 
                                        (Convert.ToUInt32(Math.Abs(this.objTransducerSensor.Offset)), false, false);
                                    // Dividing by 100 returns PCAL to its held scale, so the
                                    // report leaves the sensor's stored calibration as it found
                                    // it.
                                    objAnalogueSensor.Sensor.PCAL/=100.0f;
                                    // The converted value goes from millibar into the units parsed
                                    // from strUnits, which are the units of the first logging
                                    // function.
                                    dblFormattedValue = DataUnitsType.ConvertUnits (dblFormattedValue, 
                                        DataUnitsEnum.Millibar, DataUnitsType.Parse(strUnits));
                                    arData.Add (dblFormattedValue.ToString() + " " + 
                                                        strUnits);
                                    // Ground level is shown in the stream's units as stored,
                                    // without the millibar conversion applied to the pressure
                                    // offset.
                                    arData.Add (PrimeLogConfig.resourceManager.GetString("srGroundLevel"));
                                    arData.Add(
                                        objAnalogueSensor.Sensor.GroundLevel.ToString() + " " +
                                        strUnits);

                                    break;
                            }


                            // The application lines use the typed fields, such as
                            // objRectangularWeir, which LoadAnalogueChannels assigns together with
                            // Application. A channel built without loading would leave them null,
                            // and the catch block would turn this into false.
                            switch (objAnalogueSensor.ApplicationInt)
                            {
                                // Every application value below is shown with the metres resource
                                // label appended, whatever quantity it holds.
                                case enAnaApp.enAnaApp_Stream_RectangularWeir:
                                    arData.Add (PrimeLogConfig.resourceManager.GetString("srCrestHeight"));
                                    arData.Add (
                                        objRectangularWeir.CrestHeight.ToString() + " " + 
                                        PrimeLogConfig.resourceManager.GetString("srmetres"));

                                    arData.Add (PrimeLogConfig.resourceManager.GetString("srWidth"));
                                    arData.Add (
                                        objRectangularWeir.Width.ToString() + " " + 
                                        PrimeLogConfig.resourceManager.GetString("srmetres"));

                                    arData.Add (PrimeLogConfig.resourceManager.GetString("srMinHead"));
                                    arData.Add (
                                        objRectangularWeir.MinHead.ToString() + " " + 
                                        PrimeLogConfig.resourceManager.GetString("srmetres"));

                                    arData.Add (PrimeLogConfig.resourceManager.GetString("srMaxHead"));
                                    arData.Add (
                                        objRectangularWeir.MaxHead.ToString() + " " + 
                                        PrimeLogConfig.resourceManager.GetString("srmetres"));

                                    break;
                                // The constricted weir adds five label and value pairs: crest
                                // height, channel width, head limits and notch width.
                                case enAnaApp.enAnaApp_Stream_ConstrictedRectangularWeir:
                                    arData.Add (PrimeLogConfig.resourceManager.GetString("srCrestHeight"));
                                    arData.Add (
                                        objConstrictedRectangularWeir.CrestHeight.ToString() + " " + 
                                        PrimeLogConfig.resourceManager.GetString("srmetres"));

                                    arData.Add (PrimeLogConfig.resourceManager.GetString("srChannelWidth"));
                                    arData.Add (
                                        objConstrictedRectangularWeir.ChannelWidth.ToString() + " " + 
                                        PrimeLogConfig.resourceManager.GetString("srmetres"));

                                    arData.Add (PrimeLogConfig.resourceManager.GetString("srMinHead"));
                                    arData.Add (
                                        objConstrictedRectangularWeir.MinHead.ToString() + " " + 
                                        PrimeLogConfig.resourceManager.GetString("srmetres"));

                                    arData.Add (PrimeLogConfig.resourceManager.GetString("srMaxHead"));
                                    arData.Add (
                                        objConstrictedRectangularWeir.MaxHead.ToString() + " " + 
                                        PrimeLogConfig.resourceManager.GetString("srmetres"));

                                    arData.Add (PrimeLogConfig.resourceManager.GetString("srNotchWidth"));
                                    arData.Add (
                                        objConstrictedRectangularWeir.NotchWidth.ToString() + " " + 
                                        PrimeLogConfig.resourceManager.GetString("srmetres"));

                                    break;
                                // The V-notch weir also adds five pairs, and its notch angle is
                                // suffixed with the same metres label as the lengths.
                                case enAnaApp.enAnaApp_Stream_VNotchWeir:
                                    arData.Add (PrimeLogConfig.resourceManager.GetString("srCrestHeight"));
                                    arData.Add (
                                        objVNotchWeir.CrestHeight.ToString() + " " + 
                                        PrimeLogConfig.resourceManager.GetString("srmetres"));

                                    arData.Add (PrimeLogConfig.resourceManager.GetString("srChannelWidth"));
                                    arData.Add (
                                        objVNotchWeir.ChannelWidth.ToString() + " " + 
                                        PrimeLogConfig.resourceManager.GetString("srmetres"));

                                    arData.Add (PrimeLogConfig.resourceManager.GetString("srMinHead"));
                                    arData.Add (
                                        objVNotchWeir.MinHead.ToString() + " " + 
                                        PrimeLogConfig.resourceManager.GetString("srmetres"));

                                    arData.Add (PrimeLogConfig.resourceManager.GetString("srMaxHead"));
                                    arData.Add (
                                        objVNotchWeir.MaxHead.ToString() + " " + 
                                        PrimeLogConfig.resourceManager.GetString("srmetres"));

                                    arData.Add (PrimeLogConfig.resourceManager.GetString("srNotchAngle"));
                                    arData.Add (
                                        objVNotchWeir.NotchAngle.ToString() + " " + 
                                        PrimeLogConfig.resourceManager.GetString("srmetres"));

                                    break;
                                // The Venturi lines use objVenturiChannel, which is set only when
                                // a VenturiChannel element was loaded.
                                case enAnaApp.enAnaApp_Stream_VenturiChannel:
                                    arData.Add (PrimeLogConfig.resourceManager.GetString("srChannelWidth"));
                                    arData.Add (
                                        objVenturiChannel.ChannelWidth.ToString() + " " + 
                                        PrimeLogConfig.resourceManager.GetString("srmetres"));

                                    arData.Add (PrimeLogConfig.resourceManager.GetString("srMinHead"));
                                    arData.Add (
                                        objVenturiChannel.MinHead.ToString() + " " + 
                                        PrimeLogConfig.resourceManager.GetString("srmetres"));

                                    arData.Add (PrimeLogConfig.resourceManager.GetString("srMaxHead"));
                                    arData.Add (
                                        objVenturiChannel.MaxHead.ToString() + " " + 
                                        PrimeLogConfig.resourceManager.GetString("srmetres"));

                                    arData.Add (PrimeLogConfig.resourceManager.GetString("srCoeffInVel"));
                                    arData.Add (
                                        objVenturiChannel.CoeffInVel.ToString() + " " + 
                                        PrimeLogConfig.resourceManager.GetString("srmetres"));

                                    arData.Add (PrimeLogConfig.resourceManager.GetString("srCoeffWallFric"));
                                    arData.Add (
                                        objVenturiChannel.CoeffWallFric.ToString() + " " + 
                                        PrimeLogConfig.resourceManager.GetString("srmetres"));

                                    break;
                                // After the head limits, the coefficients and exponent are shown
                                // bare, under literal labels and without units.
                                case enAnaApp.enAnaApp_Stream_PolynomialFormula:
                                    arData.Add (PrimeLogConfig.resourceManager.GetString("srMinHead"));
                                    arData.Add (
                                        objPolynomialFormula.MinHead.ToString() + " " + 
                                        PrimeLogConfig.resourceManager.GetString("srmetres"));

                                    arData.Add (PrimeLogConfig.resourceManager.GetString("srMaxHead"));
                                    arData.Add (
                                        objPolynomialFormula.MaxHead.ToString() + " " + 
                                        PrimeLogConfig.resourceManager.GetString("srmetres"));

                                    arData.Add("A : ");
                                    arData.Add (objPolynomialFormula.A.ToString());

                                    arData.Add("B : ");
                                    arData.Add (objPolynomialFormula.B.ToString());

                                    arData.Add("C : ");
                                    arData.Add (objPolynomialFormula.C.ToString());

                                    arData.Add("D : ");
                                    arData.Add (objPolynomialFormula.D.ToString());

                                    arData.Add("N : ");
                                    arData.Add (objPolynomialFormula.N.ToString());
                                    break;
                            }
                        }
                        else
                        if (objDigitalSensor != null)
                        {
                            // Only flow meter, rain gauge, pump and overflow applications add
                            // lines, and any other digital application adds nothing.
                            switch (objDigitalSensor.ApplicationInt)
                            {
                                case CmdHostDigitalInfo.enDigApp.enDigApp_FlowMeter_Pulse:
                                    // Each digital block starts with the application label,
                                    // followed by the channel's SensorName from the base class.
                                    arData.Add (PrimeLogConfig.resourceManager.GetString("srFlowMeter"));
                                    arData.Add (this.SensorName);
                                    arData.Add (PrimeLogConfig.resourceManager.GetString("srFCAL"));
                                    // These reads use objFlowMeter, which is non-null only if a
                                    // FlowMeter element was loaded. Otherwise, the exception ends
                                    // in the catch.
                                    arData.Add (objFlowMeter.FCAL.ToString ());
                                    arData.Add (PrimeLogConfig.resourceManager.GetString("srFlowTotalIndex:"));
                                    arData.Add (objFlowMeter.FlowTotalIndex.ToString ());
                                    break;
                                case CmdHostDigitalInfo.enDigApp.enDigApp_RainGauge:
                                    arData.Add (PrimeLogConfig.resourceManager.GetString("srRainGauge"));
                                    arData.Add (this.SensorName);
                                    arData.Add (PrimeLogConfig.resourceManager.GetString("srHeightPerTip"));
                                    // HeightPerTip is shown as stored, followed by the millimetre
                                    // label.
                                    arData.Add (
                                        objRainGauge.HeightPerTip.ToString() + " " + 
                                        PrimeLogConfig.resourceManager.GetString("srmm"));

                                    break;
                                case CmdHostDigitalInfo.enDigApp.enDigApp_Pump:
                                    arData.Add (PrimeLogConfig.resourceManager.GetString("srPump"));
                                    arData.Add (this.SensorName);
                                    arData.Add (PrimeLogConfig.resourceManager.GetString("srActiveHigh"));
                                    // The pump's active level is shown as its text form, not the
                                    // raw bool that SaveChannelXML writes.
                                    arData.Add (objPump.ActiveHighText);
                                    arData.Add (PrimeLogConfig.resourceManager.GetString("srFlowRate"));
                                    // FlowRate is held in cubic metres per second and shown per
                                    // hour. For example, 0.002 m³/s times 3600 gives 7.2.
                                    arData.Add (
                                        ((float)DataUnitsType.ConvertUnits(objPump.FlowRate, DataUnitsEnum.CubicMetresPerSec, DataUnitsEnum.CubicMetresPerHour)).ToString() + " " + 
                                        PrimeLogConfig.resourceManager.GetString("srm^3/h"));


                                    break;
                                case CmdHostDigitalInfo.enDigApp.enDigApp_Overflow:
                                    // An overflow sensor adds only its label and sensor name.
                                    arData.Add (PrimeLogConfig.resourceManager.GetString("srOverflow"));
                                    arData.Add (this.SensorName);
                                    break;
                            }
                        }
                        // getreportcontrols reports handled even when neither sensor is set and no
                        // lines were added.
                        blnRetVal = true;
                        break;
                }
            }
            catch (Exception e)
            {
                // Entries appended before the exception stay in arData even though false is
                // returned.
                CLPrimeLog.LogError(this, e);
                // Setting false here also discards any true result the base handler gave for the
                // same message.
                blnRetVal = false;
            }

            // true means the message was handled here or by the base class, and false means it was
            // not handled or failed.
            return blnRetVal;
        }

        #endregion

        #region Load Digital

        /// <summary>
        /// Reads the digital sensor and at most one digital application from the channel node. It
        /// returns false when there is no DigitalSensor element or when parsing throws. Only the
        /// first matching element of each tag is used, and GetElementsByTagName also searches
        /// nested elements.
        /// </summary>
        private bool LoadDigitalChannels (XmlElement objLoggerConfigNode)
        {
            try
            {
                XmlNodeList arNodes;

                // GetElementsByTagName searches all descendants in document order, so index 0 is
                // the first DigitalSensor anywhere under the channel node.
                XmlNodeList arDigitalSensors = objLoggerConfigNode.GetElementsByTagName(
                    "DigitalSensor");
                if (arDigitalSensors.Count == 0)
                {
                    return false;
                }

                // A new sensor object replaces any earlier one. Only the application field that
                // matches the element found is assigned, and the other digital and analogue fields
                // are left as they were.
                objDigitalSensor = new Sensors.DigitalSensor ();
                // SensorType and SensorConfig are read as numbers, matching how SaveChannelXML
                // writes them.
                objDigitalSensor.SensorType = LoggerConfig.GetXMLAttributeInt (
                    arDigitalSensors [0], "SensorType", "");
                objDigitalSensor.SensorConfig = LoggerConfig.GetXMLAttributeByte (
                    arDigitalSensors [0], "SensorConfig", "");
                string strApp = LoggerConfig.GetXMLAttributeString (arDigitalSensors [0],
                    "Application", "");
                // Application is parsed by enum name, ignoring case. A missing or unknown name
                // throws, so the load fails instead of defaulting.
                objDigitalSensor.ApplicationInt = (CmdHostDigitalInfo.enDigApp)
                    Enum.Parse (typeof (CmdHostDigitalInfo.enDigApp), strApp, true);
                // A fresh DigitalApplication is created here so that M1 and C1 can be filled from
                // whichever application element follows. When no application element exists, they
                // keep the defaults of a new object.
                objDigitalSensor.Application = new DigitalApplication ();

                // Application elements are tried in the same order SaveChannelXML uses: flow
                // meter, rain gauge, pump, then overflow.
                arNodes = objLoggerConfigNode.GetElementsByTagName ("FlowMeter");
                if (arNodes.Count > 0)
                {
                    int nSensor = 0;
                    // Newer files store a sensor number, which is mapped to an index. Files
                    // without it store the index directly as MeterType. The false argument selects
                    // the digital sensor numbering.
                    XmlNode SensorNumberAttribute =  arNodes[0].Attributes["SensorNumber"];
                    int nSensorNumber = 0;
                    if(SensorNumberAttribute != null)
                    {
                        nSensorNumber = LoggerConfig.GetXMLAttributeInt (arNodes [0], "SensorNumber", "");
                        // The sensor number from the file is turned into a zero-based sensor index
                        // before it reaches the FlowMeter constructor.
                        nSensor = PLUtility.Instance.SensorNumberToIndex(nSensorNumber, false);
                    }
                    else
                    {
                        // Files without SensorNumber already hold the index in MeterType, so it is
                        // used without mapping.
                        nSensor = LoggerConfig.GetXMLAttributeInt (
                    		arNodes [0], "MeterType", "");
                    }
                    // The constructor takes the sensor index and FCal. The remaining flow meter
                    // settings are assigned after it.
                    objFlowMeter = new FlowMeter (nSensor,            
                        LoggerConfig.GetXMLAttributeFloat (arNodes [0], "FCal", ""));

                    // SamplePeriod is read as an unsigned integer, and FlowTotalIndex as a double.
                    objFlowMeter.SamplePeriod = LoggerConfig.GetXMLAttributeUInt (
                        arNodes [0], "SampleSeconds", "");
                    objFlowMeter.FlowTotalIndex = LoggerConfig.GetXMLAttributeDouble (
                        arNodes [0], "FlowTotalIndex", "");
                    objFlowMeter.LowFlows = LoggerConfig.GetXMLAttributeBoolean (
                        arNodes [0], "LowFlows", "");

                    objDigitalSensor.Application.m_usM1 = LoggerConfig.GetXMLAttributeUShort (
                        arNodes [0], "M1", "");
                    objDigitalSensor.Application.m_usC1 = LoggerConfig.GetXMLAttributeUShort (
                        arNodes [0], "C1", "");
                }
                else
                {
                    arNodes = objLoggerConfigNode.GetElementsByTagName ("RainGauge");
                    if (arNodes.Count > 0)
                    {
                        objRainGauge = new RainGauge (LoggerConfig.GetXMLAttributeFloat (
                        	arNodes [0], "HeightPerTip", ""));
                        objDigitalSensor.Application.m_usM1 = LoggerConfig.GetXMLAttributeUShort (
                            arNodes [0], "M1", "");
                        objDigitalSensor.Application.m_usC1 = LoggerConfig.GetXMLAttributeUShort (
                            arNodes [0], "C1", "");
                    }
                    else
                    {
                        arNodes = objLoggerConfigNode.GetElementsByTagName ("Pump");
                        if (arNodes.Count > 0)
                        {
                            // When FlowRateUnits is absent, the assumed units depend on the file
                            // version. Below 1.05 the default is litres per second, and from 1.05
                            // it is cubic metres per second. An explicit attribute overrides both.
                            DataUnitsEnum eFlowRateUnits = DataUnitsEnum.LitresPerSec;
                            // ConfigVersion comes from the whole logger file, so every pump in one
                            // file uses the same default units.
                            if (LoggerConfig.ConfigVersion >= 1.05)
                                eFlowRateUnits = DataUnitsEnum.CubicMetresPerSec;

                            // Check for FlowRateUnits
                            if ((arNodes [0] as XmlElement).HasAttribute ("FlowRateUnits"))
                            {
                                // An explicit FlowRateUnits attribute, such as the one
                                // SaveChannelXML always writes, overrides the version default.
                                eFlowRateUnits = DataUnitsType.Parse (
                                    LoggerConfig.GetXMLAttributeString (arNodes [0], "FlowRateUnits", ""));
                            }

                            // The pump always holds its flow in cubic metres per second, and the
                            // read units are kept only alongside it. For example, FlowRate 2 in
                            // LitresPerSec becomes 0.002.
                            double dblConvertedPumpFlow = DataUnitsType.ConvertUnits (
                                LoggerConfig.GetXMLAttributeDouble (arNodes [0], "FlowRate", ""),
                                eFlowRateUnits,
                                DataUnitsEnum.CubicMetresPerSec);

                            // The pump gets the converted flow and also the units it was read in,
                            // while SaveChannelXML writes units as cubic metres per second
                            // regardless.
                            objPump = new Pump ((float) dblConvertedPumpFlow,
                                eFlowRateUnits, 
                                LoggerConfig.GetXMLAttributeBoolean (arNodes [0], "ActiveHigh", ""));
                            objDigitalSensor.Application.m_usM1 = LoggerConfig.GetXMLAttributeUShort (
                                arNodes [0], "M1", "");
                            objDigitalSensor.Application.m_usC1 = LoggerConfig.GetXMLAttributeUShort (
                                arNodes [0], "C1", "");
                        }
                        else
                        {
                            arNodes = objLoggerConfigNode.GetElementsByTagName ("OverflowSensor");
                            if (arNodes.Count > 0)
                            {
                                // The overflow sensor is built only from ActiveHigh, and M1 and C1
                                // are then read from the same element.
                                objOverflowSensor = new OverflowSensor (
                                    LoggerConfig.GetXMLAttributeBoolean (arNodes [0], "ActiveHigh", ""));
                                objDigitalSensor.Application.m_usM1 = LoggerConfig.GetXMLAttributeUShort (
                                    arNodes [0], "M1", "");
                                objDigitalSensor.Application.m_usC1 = LoggerConfig.GetXMLAttributeUShort (
                                    arNodes [0], "C1", "");
                            }
                        }
                    }
                }

                // true is returned once the DigitalSensor element is read, even if no application
                // element was found.
                return true;
            }
            catch (Exception e)
            {
                CLPrimeLog.LogError(this, e);
            }

            // Reached only after a caught exception, which has already been logged.
            return false;
        }

        #endregion

        #region Load Analogue

        /// <summary>
        /// Reads the analogue sensor, its sensor-type element and one application element. It
        /// returns false when there is no AnalogueSensor element or when parsing throws.
        /// </summary>
        private bool LoadAnalogueChannels (XmlElement objLoggerConfigNode)
        {
            XmlNodeList arNodes;

            try
            {
                // As with the digital loader, index 0 is the first AnalogueSensor element anywhere
                // under the channel node.
                XmlNodeList arAnalogueSensors = objLoggerConfigNode.GetElementsByTagName (
                    "AnalogueSensor");
                if (arAnalogueSensors.Count == 0)
                {
                    return false;
                }

                // A new sensor replaces any earlier one, and its Sensor stays null until the
                // SensorType switch sets it.
                objAnalogueSensor = new Sensors.AnalogueSensor ();

                // Any SensorType string other than these four leaves Sensor null. The AmpGain
                // assignment below then throws, and the load returns false.
                switch (LoggerConfig.GetXMLAttributeString (arAnalogueSensors [0],
                    "SensorType", ""))
                {
                    case "SENSTYPE_CURRENT":
                        objAnalogueSensor.Sensor = (Sensors.AnalogueSensorType)new Sensors.CurrentSensor ();
                        break;
                    case "SENSTYPE_TRANSDUCER":
                        objAnalogueSensor.Sensor = (Sensors.AnalogueSensorType) new Sensors.TransducerSensor ();
                        break;
                    case "SENSTYPE_VOLTAGE":
                        objAnalogueSensor.Sensor = (Sensors.AnalogueSensorType) new Sensors.VoltageSensor(); 
                        break;
                    case "SENSTYPE_NONE":
                        objAnalogueSensor.Sensor =  new Sensors.AnalogueSensorType();
                        break;
                }

                // SensorConfig is read as a byte, matching how SaveChannelXML writes it.
                objAnalogueSensor.SensorConfig = LoggerConfig.GetXMLAttributeByte (
                    arAnalogueSensors [0], "SensorConfig", "");
                // Enum.Parse ignores case and also accepts a numeric string, while an empty or
                // unknown name throws and the load returns false.
                objAnalogueSensor.ApplicationInt = (enAnaApp) Enum.Parse (
                    typeof (enAnaApp),
                    LoggerConfig.GetXMLAttributeString (arAnalogueSensors [0],
                    "Application", ""), true);
                // Internal is read as a bool, matching the True or False written by
                // SaveChannelXML.
                objAnalogueSensor.SensorInternal = LoggerConfig.GetXMLAttributeBoolean (
                    arAnalogueSensors [0], "Internal", "");

                // As with the flow meter, a SensorNumber attribute is mapped to an index, here
                // with the analogue numbering (true). Older files give SensorIndex directly.
                XmlNode SensorNumberAttribute =  arAnalogueSensors[0].Attributes["SensorNumber"];
                int nSensor = 0;
                if(SensorNumberAttribute != null)
                {
                    int nSensorNumber = LoggerConfig.GetXMLAttributeInt (
                        arAnalogueSensors [0], "SensorNumber", "");
                    // true selects the analogue numbering when mapping a sensor number to an
                    // index.
                    nSensor = PLUtility.Instance.SensorNumberToIndex(nSensorNumber, true);
                }
                else
                {
                    nSensor = LoggerConfig.GetXMLAttributeInt (
                        arAnalogueSensors [0], "SensorIndex", "");
                }   
                
                // The index is stored whichever attribute it came from, and SaveChannelXML writes
                // it back as SensorNumber.
                objAnalogueSensor.SensorIndex = nSensor;

                // This throws when the SensorType switch left Sensor null, because Sensor is
                // dereferenced here.
                objAnalogueSensor.Sensor.AmpGain = LoggerConfig.GetXMLAttributeFloat (
                    arAnalogueSensors [0], "AmpGain", "");

                // Sensor-type elements are tried in the order transducer, current, then voltage,
                // and only the first type found is loaded.
                arNodes = objLoggerConfigNode.GetElementsByTagName ("TransducerSensor");
                if (arNodes.Count > 0)
                {
                    // The sensor is replaced by the concrete type, carrying over the values
                    // already on it, so the AmpGain read above is kept. Assigning the typed field
                    // in the same statement keeps it and Sensor the same object, which
                    // SaveChannelXML and the report code rely on.
                    if (objAnalogueSensor.Sensor != null)
                    {
                        objAnalogueSensor.Sensor = objTransducerSensor = new Sensors.TransducerSensor (
                            objAnalogueSensor.Sensor.PCAL,
                            objAnalogueSensor.Sensor.Offset,
                            objAnalogueSensor.Sensor.GroundLevel, objAnalogueSensor.Sensor.AmpGain,
                            objAnalogueSensor.Sensor.Range); 
                    }
                    else
                    {
                        objAnalogueSensor.Sensor = objTransducerSensor = 
                            new Sensors.TransducerSensor ();
                    }
                    // A transducer always gets a PressureApplication. A weir or other application
                    // element found below replaces it.
                    objAnalogueSensor.Application = new PressureApplication ();

                    objTransducerSensor.NonLinear = LoggerConfig.GetXMLAttributeFloat (
                        arNodes [0], "NonLinearity", "");
                    // NonLinearity, Offset, GroundLevel, PCal and Range from the element overwrite
                    // the values copied in through the constructor.
                    objTransducerSensor.Offset = LoggerConfig.GetXMLAttributeFloat (
                        arNodes [0], "Offset", "");
                    objTransducerSensor.GroundLevel = LoggerConfig.GetXMLAttributeFloat (
                        arNodes [0], "GroundLevel", "");
                    objTransducerSensor.PCAL = LoggerConfig.GetXMLAttributeFloat (
                        arNodes [0], "PCal", "");
                    objTransducerSensor.Range = LoggerConfig.GetXMLAttributeFloat (
                        arNodes [0], "Range", "");
                }
                else
                {
                    arNodes = objLoggerConfigNode.GetElementsByTagName ("CurrentSensor");
                    if (arNodes.Count > 0)
                    {
                        if (objAnalogueSensor.Sensor != null)
                        {
                            // Only Range, Offset and AmpGain carry over into the new current
                            // sensor. Offset, GroundLevel, PCal and Range are then read again from
                            // the element.
                            objAnalogueSensor.Sensor = objCurrentSensor =  new Sensors.CurrentSensor (
                                objAnalogueSensor.Sensor.Range, objAnalogueSensor.Sensor.Offset,
                                objAnalogueSensor.Sensor.AmpGain);
                        }
                        else
                        {
                            objAnalogueSensor.Sensor = objCurrentSensor =  new Sensors.CurrentSensor ();
                        }
                        // CurrentGain, CurrentImpedance and CurrentOffset are read as unsigned
                        // integers, and the scales are read as floats.
                        objCurrentSensor.CurrentGain = LoggerConfig.GetXMLAttributeUInt (
                            arNodes [0], "CurrentGain", "");
                        objCurrentSensor.CurrentImpendence = LoggerConfig.GetXMLAttributeUInt (
                            arNodes [0], "CurrentImpedance", "");
                        objCurrentSensor.CurrentOffset  = LoggerConfig.GetXMLAttributeUInt (
                            arNodes [0], "CurrentOffset", "");
                        objCurrentSensor.MinScale   = LoggerConfig.GetXMLAttributeFloat (
                            arNodes [0], "MinScale", "");
                        objCurrentSensor.FullScale   = LoggerConfig.GetXMLAttributeFloat (
                            arNodes [0], "FullScale", "");
                        objAnalogueSensor.Sensor.Offset = LoggerConfig.GetXMLAttributeFloat (
                            arNodes [0], "Offset", "");
                        objAnalogueSensor.Sensor.GroundLevel = LoggerConfig.GetXMLAttributeFloat (
                            arNodes [0], "GroundLevel", "");
                        objAnalogueSensor.Sensor.PCAL = LoggerConfig.GetXMLAttributeFloat (
                            arNodes [0], "PCal", "");
                        objAnalogueSensor.Sensor.Range = LoggerConfig.GetXMLAttributeFloat (
                            arNodes [0], "Range", "");
                    }
                    else
                    {
                        arNodes = objLoggerConfigNode.GetElementsByTagName ("VoltageSensor");
                        if (arNodes.Count > 0)
                        {
                            if (objAnalogueSensor.Sensor != null)
                            {
                                objAnalogueSensor.Sensor = objVoltageSensor =  new Sensors.VoltageSensor (
                                    objAnalogueSensor.Sensor.Range, objAnalogueSensor.Sensor.Offset,
                                    objAnalogueSensor.Sensor.AmpGain);
                            }
                            else
                            {
                                objAnalogueSensor.Sensor = objVoltageSensor =  new Sensors.VoltageSensor ();
                            }

                            // The voltage settings mirror the current sensor's: three unsigned
                            // values, two scales, then the shared offset, ground level, PCal and
                            // Range.
                            objVoltageSensor.VoltGain = LoggerConfig.GetXMLAttributeUInt (
                                arNodes [0], "VoltageGain", "");
                            objVoltageSensor.VoltImpendance = LoggerConfig.GetXMLAttributeUInt (
                                arNodes [0], "VoltageImpedance", "");
                            objVoltageSensor.VoltOffset  = LoggerConfig.GetXMLAttributeUInt (
                                arNodes [0], "VoltageOffset", "");
                            objVoltageSensor.MinScale   = LoggerConfig.GetXMLAttributeFloat (
                                arNodes [0], "MinScale", "");
                            objVoltageSensor.FullScale   = LoggerConfig.GetXMLAttributeFloat (
                                arNodes [0], "FullScale", "");
                            objAnalogueSensor.Sensor.Offset = LoggerConfig.GetXMLAttributeFloat (
                                arNodes [0], "Offset", "");
                            objAnalogueSensor.Sensor.GroundLevel = LoggerConfig.GetXMLAttributeFloat (
                                arNodes [0], "GroundLevel", "");
                            objAnalogueSensor.Sensor.PCAL = LoggerConfig.GetXMLAttributeFloat (
                                arNodes [0], "PCal", "");
                            objAnalogueSensor.Sensor.Range = LoggerConfig.GetXMLAttributeFloat (
                                arNodes [0], "Range", "");
                        }
                    }
                }

                // Only one application element is used. The checks run in a fixed order:
                // rectangular, constricted, V-notch, Venturi, lookup table, table entry, then
                // polynomial.
                arNodes = objLoggerConfigNode.GetElementsByTagName ("RectangularWeir");
                // Each application is assigned to both Application and its typed field in one
                // statement, so the two hold the same object.
                if (arNodes.Count > 0)
                {
                    // The constructor takes width, crest height, maximum head and minimum head, in
                    // the order SaveChannelXML writes them.
                    objAnalogueSensor.Application = objRectangularWeir = new RectangularWeir (
                        LoggerConfig.GetXMLAttributeFloat (arNodes [0], "Width", ""),
                        LoggerConfig.GetXMLAttributeSingle (arNodes [0], "CrestHeight", ""),
                        LoggerConfig.GetXMLAttributeSingle (arNodes [0], "MaxHead", ""),
                        LoggerConfig.GetXMLAttributeSingle (arNodes [0], "MinHead", ""));
                }
                else
                {
                    arNodes = objLoggerConfigNode.GetElementsByTagName ("ConstrictedRectangularWeir");
                    if (arNodes.Count > 0)
                    {
                        // The argument order is channel width, notch width, crest height, maximum
                        // head and minimum head.
                        objAnalogueSensor.Application = objConstrictedRectangularWeir = new ConstrictedRectangularWeir (
                            LoggerConfig.GetXMLAttributeFloat (arNodes [0], "ChannelWidth", ""),
                            LoggerConfig.GetXMLAttributeSingle (arNodes [0], "NotchWidth", ""),
                            LoggerConfig.GetXMLAttributeSingle (arNodes [0], "CrestHeight", ""),
                            LoggerConfig.GetXMLAttributeSingle (arNodes [0], "MaxHead", ""),
                            LoggerConfig.GetXMLAttributeSingle (arNodes [0], "MinHead", ""));
                    }
                    else
                    {
                        arNodes = objLoggerConfigNode.GetElementsByTagName ("VNotchWeir");
                        if (arNodes.Count > 0)
                        {
                            // The argument order is channel width, notch angle, crest height,
                            // maximum head and minimum head.
                            objAnalogueSensor.Application = objVNotchWeir = new VNotchWeir (
                                LoggerConfig.GetXMLAttributeFloat (arNodes [0], "ChannelWidth", ""),
                                LoggerConfig.GetXMLAttributeFloat (arNodes [0], "NotchAngle", ""),
                                LoggerConfig.GetXMLAttributeSingle (arNodes [0], "CrestHeight", ""),
                                LoggerConfig.GetXMLAttributeSingle (arNodes [0], "MaxHead", ""),
                                LoggerConfig.GetXMLAttributeSingle (arNodes [0], "MinHead", ""));
                        }
                        else
                        {
                            arNodes = objLoggerConfigNode.GetElementsByTagName ("VenturiChannel");
                            if (arNodes.Count > 0)
                            {
                                // The argument order is channel width, both coefficients, maximum
                                // head and minimum head.
                                objAnalogueSensor.Application = objVenturiChannel = new VenturiChannel (
                                    LoggerConfig.GetXMLAttributeFloat (arNodes [0], "ChannelWidth", ""),
                                    LoggerConfig.GetXMLAttributeFloat (arNodes [0], "CoeffInVel", ""),
                                    LoggerConfig.GetXMLAttributeFloat (arNodes [0], "CoeffWallFric", ""),
                                    LoggerConfig.GetXMLAttributeSingle (arNodes [0], "MaxHead", ""),
                                    LoggerConfig.GetXMLAttributeSingle (arNodes [0], "MinHead", ""));
                            }
                            else
                            {
                                arNodes = objLoggerConfigNode.GetElementsByTagName ("LookupTable");
                                if (arNodes.Count > 0)
                                {
                                    // A new, empty table is created, then filled from its own
                                    // attributes and from every TableEntry under the channel node.
                                    objAnalogueSensor.Application = objLookupTable = new LookupTable ();
                                    // Entries is stored, but the rows filled below follow the
                                    // TableEntry elements present, not this count.
                                    objLookupTable.Entries = LoggerConfig.GetXMLAttributeInt (
                                        arNodes [0], "Entries", "");
                                    objLookupTable.HeightUnits =
                                        DataUnitsType.FindPrimeLogDataUnit (
                                        LoggingFunctionEnum.enLogFuncStream,
                                        LoggerConfig.GetXMLAttributeInt (
                                        arNodes [0], "HeightUnits", ""));

                                    objLookupTable.FlowUnits =
                                        DataUnitsType.FindPrimeLogDataUnit (
                                        LoggingFunctionEnum.enLogFuncFlow,
                                        LoggerConfig.GetXMLAttributeInt (
                                        arNodes [0], "FlowUnits", ""));

                                    // Each TableEntry fills its row of this table.
                                    foreach (XmlNode objEntryNode in objLoggerConfigNode.GetElementsByTagName ("TableEntry"))
                                    {
                                        // Each row's position comes from its Index attribute, so
                                        // rows may appear in any order. An index outside the
                                        // Height or Flow array throws, and the load returns false.
                                        objLookupTable.Height [LoggerConfig.GetXMLAttributeInt (objEntryNode, "Index", "")] =
                                            LoggerConfig.GetXMLAttributeFloat (objEntryNode, "Height", "");
                                        objLookupTable.Flow [LoggerConfig.GetXMLAttributeInt (objEntryNode, "Index", "")] =
                                            LoggerConfig.GetXMLAttributeFloat (objEntryNode, "Flow", "");
                                    }
                                }
                                else
                                {
                                    // Reached when TableEntry elements exist without a LookupTable
                                    // element. The cast succeeds only if Application already holds
                                    // a LookupTable, and otherwise it throws into the catch, which
                                    // returns false.
                                    arNodes = objLoggerConfigNode.GetElementsByTagName ("TableEntry");
                                    if (arNodes.Count > 0)
                                    {
                                        ((LookupTable) objAnalogueSensor.Application).Height [LoggerConfig.GetXMLAttributeInt (
                                            arNodes [0], "Index", "")] = LoggerConfig.GetXMLAttributeFloat (
                                            arNodes [0], "Height", "");
                                        ((LookupTable) objAnalogueSensor.Application).Flow [LoggerConfig.GetXMLAttributeInt (
                                            arNodes [0], "Index", "")] = LoggerConfig.GetXMLAttributeFloat (
                                            arNodes [0], "Flow", "");
                                    }
                                    else
                                    {
                                        arNodes = objLoggerConfigNode.GetElementsByTagName ("PolynomialFormula");
                                        if (arNodes.Count > 0)
                                        {
                                            // The XML attribute is the lower-case n, matching what
                                            // SaveChannelXML writes.
                                            objAnalogueSensor.Application = objPolynomialFormula = new PolynomialFormula (
                                                LoggerConfig.GetXMLAttributeFloat (arNodes [0], "A", ""),
                                                LoggerConfig.GetXMLAttributeFloat (arNodes [0], "B", ""),
                                                LoggerConfig.GetXMLAttributeFloat (arNodes [0], "C", ""),
                                                LoggerConfig.GetXMLAttributeFloat (arNodes [0], "D", ""),
                                                LoggerConfig.GetXMLAttributeFloat (arNodes [0], "n", ""),
                                                LoggerConfig.GetXMLAttributeFloat (arNodes [0], "MaxHead", ""),
                                                LoggerConfig.GetXMLAttributeFloat (arNodes [0], "MinHead", ""));
                                        }
                                    }
                                }
                            }
                        }
                    }
                }

                // true is returned once the sensor element is read, even if no sensor-type or
                // application element was found.
                return true;
            }
            catch (Exception e)
            {
                // The exception is logged, and objAnalogueSensor keeps whatever was set before the
                // failure.
                CLPrimeLog.LogError(this, e);
            }

            return false;
        }

        #endregion
    }
}
