using System;

namespace DalleRex.Graph
{
	/// <summary>
	/// Represents one zoom step back from current one
	/// </summary>
	public class ZoomObject
	{
		/// <summary>
		/// One saved view that a zoom out returns to: the time window plus the vertical scale
		/// limits that applied to it.
		/// </summary>
		DateTime m_objStart;
		DateTime m_objFinish;
		double m_dblScaleMax;
		double m_dblScaleMin;

		/// <summary>
		/// Property for Start
		/// </summary>
		public DateTime Start
		{
			get
			{
				return m_objStart;
			}

			set
			{
				m_objStart = value;
			}
		}


		/// <summary>
		/// Property for Finish
		/// </summary>
		public DateTime Finish
		{
			get
			{
				return m_objFinish;
			}

			set
			{
				m_objFinish = value;
			}
		}


		/// <summary>
		/// Property for ScaleMax
		/// </summary>
		public double ScaleMax
		{
			get
			{
				return m_dblScaleMax;
			}

			set
			{
				m_dblScaleMax = value;
			}
		}


		/// <summary>
		/// Property for ScaleMin
		/// </summary>
		public double ScaleMin
		{
			get
			{
				return m_dblScaleMin;
			}

			set
			{
				m_dblScaleMin = value;
			}
		}


		/// <summary>
		/// Constructor for ZoomObject
		/// </summary>
		/// <param name="a_objStart">Start</param>
		/// <param name="a_objFinish">Finish</param>
		/// <param name="a_dblScaleMax">ScaleMax</param>
		/// <param name="a_dblScaleMin">ScaleMin</param>
		public ZoomObject(DateTime a_objStart, DateTime a_objFinish,
			double a_dblScaleMax, double a_dblScaleMin)
		{
			// The constructor takes max before min, which is the reverse of the usual order, so
			// callers must pass the upper limit first.
			m_objStart = a_objStart;
			m_objFinish = a_objFinish;
			m_dblScaleMax = a_dblScaleMax;
			m_dblScaleMin = a_dblScaleMin;
		}
	}
}
