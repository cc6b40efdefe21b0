using System;
using System.Collections;


namespace Valmebex.Logger.XiLog.Wmr.DB
{
    /// <summary>
    /// Daily data block reported by a WMR logger.
    /// </summary>
    public class WMR_DataBlock
    {
        /// <summary>
        /// When the block is created, EndDate is set to the current local time until the logger's
        /// value is assigned.
        /// </summary>
        private DateTime m_dtEndDate = DateTime.Now;
        private string m_strEndTime = "";
        /// <summary>
        /// The reported values are kept as raw strings. Nothing here parses or checks them, and
        /// they default to empty.
        /// </summary>
        private string m_strMeterIndex = "";
        private string m_strDailyFlowTotal = "";
        private string m_strMinimumFlow = "";
        private string m_strAbsoluteMinimum = "";
        /// <summary>
        /// The list is created up front so callers can add to it without checking for null. The
        /// setter can replace it, including with null.
        /// </summary>
        private ArrayList m_arAverageFlows = new ArrayList();
		
        #region Constructor
        /// <summary>
        /// Parameterless constructor.
        /// </summary>
		public WMR_DataBlock()
		{
        }
        #endregion

        #region Properties
        /// <summary>
        /// Logger time that DataBlock was received.
        /// </summary>
		public DateTime EndDate
		{
			get {return m_dtEndDate;}
			set {m_dtEndDate=value;}
		}
  		
		/// <summary>
		/// Logger time that DataBlock was received.
		/// </summary>
		public string EndTime
		{
			get {return m_strEndTime;}
			set {m_strEndTime=value;}
		}
  		
        /// <summary>
        /// Index of meter.
        /// </summary>
		public string MeterIndex
		{
			get {return m_strMeterIndex;}
			set {m_strMeterIndex=value;}
		}
  		
        /// <summary>
        /// Flow Total of day.
        /// </summary>
		public string DailyFlowTotal
		{
			get {return m_strDailyFlowTotal;}
			set {m_strDailyFlowTotal=value;}
		}
  		
        /// <summary>
        /// Minimum Flow in window.
        /// </summary>
		public string MinimumFlow
		{
			get {return m_strMinimumFlow;}
			set {m_strMinimumFlow=value;}
		}
  		
        /// <summary>
        /// Absolute Minimumin 24 hours.
        /// </summary>
		public string AbsoluteMinimum
		{
			get {return m_strAbsoluteMinimum;}
			set {m_strAbsoluteMinimum=value;}
		}
  		
        /// <summary>
        /// Array list of strings of Average flows.
        /// </summary>
		public ArrayList AverageFlows
		{
			get {return m_arAverageFlows;}
			set {m_arAverageFlows=value;}
		}
  		
        #endregion
    }
}
