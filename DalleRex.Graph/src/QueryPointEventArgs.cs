using System;

namespace DalleRex.Graph
{
	/// <summary>
	/// Defines type of query point message
	/// </summary>
	public enum QueryPointType
	{
		/// <summary>
		/// User graph query point
		/// </summary>
		QueryPoint,
		/// <summary>
		/// Zoom query point
		/// </summary>
		Zoom,
	};

	/// <summary>
	/// QueryPoint event handler
	/// </summary>
	public delegate void QueryPointEventHandler(object sender, QueryPointEventArgs e);

	/// <summary>
	/// A class to pass query point information through 
	/// QueryPointHandler
	/// </summary>
	public class QueryPointEventArgs : EventArgs
	{
		/// <summary>
		/// Time and value of the queried point; the type decides whether a handler treats this as a
		/// user query or a zoom request.
		/// </summary>
		private DateTime m_objDateTime;
		private double m_dblDataValue;
		private QueryPointType m_eQueryPointType;

		/// <summary>
		/// QueryPointEventArg constructor
		/// </summary>
		/// <param name="a_eQueryPointType">Type of message QueryPoint or Zoom</param>
		/// <param name="a_objDateTime">Date/Time of query point</param>
		/// <param name="a_dblDataValue">Data value of query point</param>
		public QueryPointEventArgs(QueryPointType a_eQueryPointType,
			DateTime a_objDateTime, double a_dblDataValue)
		{
			m_objDateTime = a_objDateTime;
			m_dblDataValue = a_dblDataValue;
			m_eQueryPointType = a_eQueryPointType;
		}

		/// <summary>
		/// PointTime getter
		/// </summary>
		public DateTime PointTime
		{
			get { return m_objDateTime; }
		}

		/// <summary>
		/// PointData setter/getter
		/// </summary>
		public double PointData
		{
			// Only the value has a setter, so a handler can replace the reported data value while
			// the time and type stay fixed.
			get { return m_dblDataValue; }
			set { m_dblDataValue = value; }
		}

		/// <summary>
		/// QueryPointType getter
		/// </summary>
		public QueryPointType QueryPointType
		{
			get { return m_eQueryPointType; }
		}
	}
}
