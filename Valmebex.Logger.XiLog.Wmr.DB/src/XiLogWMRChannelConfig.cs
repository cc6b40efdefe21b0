using System;
using System.Data;
using System.Xml;
using System.Collections;
using DalleRex.CommonData;
using System.Resources;
using System.Reflection;

namespace Valmebex.Logger.XiLog.Wmr.DB
{

	/// <summary>
	/// Channel config for a WMR family logger (Xilog) .
	/// </summary>
	public class XiLogWMRChannelConfig : ChannelConfig
	{
		#region Private Member Variables
        private ResourceManager m_objResourceManager = new ResourceManager("WmrLoggerDB.Language", Assembly.GetExecutingAssembly());
		/// <summary>
		/// FlashFire defaults to 1, which the report shows as true. Only 0 is shown as false.
		/// </summary>
		private int m_intFlashFire=1;
		private double m_intPIR;
		private float m_fltFRM;
		private long m_intMeterFlowIndex;
		private float m_fltFCAL;
		#endregion

		#region Public Member Variables
		#endregion

		#region Constructors
		/// <summary>
		/// Contructor.
		/// </summary>
		/// <param name="a_objWMRLoggerConfig">Config for the Logger we belong to.</param>
		public XiLogWMRChannelConfig(XiLogWMRLoggerConfig a_objWMRLoggerConfig) : base(a_objWMRLoggerConfig)
		{
		}
		/// <summary>
		/// Contructor.
		/// </summary>
		public XiLogWMRChannelConfig() : base()
		{
		}
		#endregion

		#region Public Methods

		public int FlashFire
		{
			get {return m_intFlashFire;}
			set {m_intFlashFire=value;}
		}
		public double PIR
		{
			get {return m_intPIR;}
			set {m_intPIR=value;}
		}
		public float FRM
		{
			get {return m_fltFRM;}
			set {m_fltFRM=value;}
		}
		public long MeterFlowIndex
		{
			get {return m_intMeterFlowIndex;}
			set {m_intMeterFlowIndex=value;}
		}
		public float FCAL
		{
			get {return m_fltFCAL;}
			set {m_fltFCAL=value;}
		}
		#endregion

		#region Private Methods
		public override Type GetLoggingFunctionConfigType()
		{
			return typeof(XiLogWMRLoggingFunctionConfig);
		}



		/// <summary>
		/// Load XML. 
		/// </summary>
		/// <param name="objChannelConfigNode"></param>
		/// <remarks>The channel configuration element is passed it because unknown length of channel name prevents it from being a fixed length</remarks>
		protected override bool LoadChannelXML(XmlElement objChannelConfigNode)
		{
			bool blnReturn = base.LoadChannelXML(objChannelConfigNode);

			XmlNodeList objWMRChannelNodeList = objChannelConfigNode.GetElementsByTagName("WMRChannel");
			if (objWMRChannelNodeList.Count > 0)
			{
				// These static helpers take the node and fall back to the default for attributes
				// that are absent. FCAL is not stored in this element, so it is neither loaded nor
				// saved.
				FlashFire = DalleRex.CommonData.LoggerConfig.GetXMLAttributeInt(objWMRChannelNodeList[0],"FlashFire","");
				PIR = DalleRex.CommonData.LoggerConfig.GetXMLAttributeDouble(objWMRChannelNodeList[0],"PIR","");
				FRM = DalleRex.CommonData.LoggerConfig.GetXMLAttributeFloat(objWMRChannelNodeList[0],"FRM","");
				// MeterFlowIndex is read as a double and truncated toward zero, so "1234.9"
				// becomes 1234.
				MeterFlowIndex = (long)DalleRex.CommonData.LoggerConfig.GetXMLAttributeDouble(objWMRChannelNodeList[0],"MeterFlowIndex","");
			}
			return blnReturn;
		}

		/// <summary>
		/// Save XML.
		/// </summary>
		/// <param name="objChannelConfigElement">The parent config node</param>
		/// <remarks>The channel configuration element is passed it because unknown length of channel name prevents it from being a fixed length</remarks>
		protected override bool SaveChannelXML(XmlElement objChannelConfigElement)
		{
			bool blnReturn = base.SaveChannelXML(objChannelConfigElement);
			// Load looks only at the first WMRChannel element, so calling save again on the same
			// parent adds a second one that is never read.
			XmlElement objWMRChannelElement = objChannelConfigElement.AppendChild(base.XMLDocument.CreateElement("WMRChannel")) as XmlElement;																															

			objWMRChannelElement.SetAttribute("FlashFire",FlashFire.ToString());
			objWMRChannelElement.SetAttribute("PIR",PIR.ToString());
			objWMRChannelElement.SetAttribute("FRM",FRM.ToString());
			objWMRChannelElement.SetAttribute("MeterFlowIndex",MeterFlowIndex.ToString());

			return blnReturn;
		}



		/// <summary>
		/// Gets Channel Info from passed message.
		/// </summary>
		/// <param name="strMessage"></param>
		/// <param name="arData"></param>
		/// <returns></returns>
		public override bool GetCustomChannelInfo(string strMessage, ref ArrayList arData)
		{
			bool blnHandled = base.GetCustomChannelInfo(strMessage,ref arData);
			// The cast assumes that the owning logger config is an XiLogWMRLoggerConfig. If it is
			// not, InvalidCastException is thrown even for messages that are not handled here.
			DataUnitsEnum UnitsEnum = (DataUnitsEnum)((XiLogWMRLoggerConfig)this.LoggerConfig).FlowRateUnits;

			switch(strMessage.ToLower())
			{
				case "getreportcontrols":
					arData.Add(m_objResourceManager.GetString("srFlashFire"));
					arData.Add( string.Format("{0}",this.FlashFire==0?false.ToString():true.ToString()));
					arData.Add(m_objResourceManager.GetString("srPIR"));
					// The row under the PIR label shows a value computed from FRM and the logger's
					// flow-rate units, not the PIR property.
					arData.Add(string.Format("{0} {1}",XiLogWmrCalculations.GetFCal(this.FRM,UnitsEnum).ToString("F2"),m_objResourceManager.GetString("srLitresPulses")));
					arData.Add(m_objResourceManager.GetString("srMeterFlowIndex"));
					arData.Add(string.Format("{0}",this.MeterFlowIndex.ToString()));
					blnHandled = true;
					break;
					
			}
			return blnHandled;
		}
		#endregion

        #region Properties
        #endregion
    }
}
