using System;
using System.Drawing;
namespace DalleRex.Graph
{
	/// <summary>
	/// Class to hold and keep all the attatch data
	/// </summary>
	public class AttatchData
	{
		/// <summary>
		/// The screen point and the data time an annotation is fixed to; both are set once in the
		/// constructor and cannot change afterwards.
		/// </summary>
		private Point m_ptAttatch;
		private DateTime m_dtAttatch;

		public Point AttatchPoint
		{
			get { return m_ptAttatch; }
		}

		public DateTime AttatchTime
		{
			get{ return m_dtAttatch; }
		}

		/// <summary>
		/// Initializes a new instance of the AttatchData
		/// </summary>
		/// <param name="a_ptAttatch">Attatch point</param>
		/// <param name="a_dtAttatch">DateTime attatch point</param>
		public AttatchData(Point a_ptAttatch, DateTime a_dtAttatch)
		{
			m_ptAttatch = a_ptAttatch;
			m_dtAttatch = a_dtAttatch;
		}
	}
}
