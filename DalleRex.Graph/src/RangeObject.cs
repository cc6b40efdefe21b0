using System;

namespace DalleRex.Graph
{
	/// <summary>
	/// Defines the range of data that is being displayed
	/// </summary>
	public enum GraphRange
	{
		/// <summary>
		/// Entire data set
		/// </summary>
		grFullDataSet,
		/// <summary>
		/// Latest 24hr period
		/// </summary>
		gr24Hours,
		/// <summary>
		/// Latest 7 day period
		/// </summary>
		gr7Days,
		/// <summary>
		/// Latest 1 month period
		/// </summary>
		gr1Month,
		/// <summary>
		/// User defined range
		/// </summary>
		grUserDefined,
	};

	/// <summary>
	/// A class to maintain combo box ranges on GraphControl
	/// </summary>
	public class RangeObject
	{
		/// <summary>
		/// Holds the range a combo box entry selects; the entry text is kept separately so the same
		/// range can be shown under any caption.
		/// </summary>
		private GraphRange m_enRange;
		private string m_strDescription;

		/// <summary>
		/// The graph range
		/// </summary>
		public GraphRange Range
		{
			get { return m_enRange;}
			set { m_enRange = value;}
		}
		/// <summary>
		/// The description shown on the combo box
		/// </summary>
		public string Description
		{
			get { return m_strDescription;}
			set { m_strDescription = value;}
		}
		/// <summary>
		/// RangeObject constructor
		/// </summary>
		/// <param name="a_enRange">graph range</param>
		/// <param name="a_strDescription">Description of range for combo box</param>
		public RangeObject(GraphRange a_enRange, string a_strDescription)
		{
			m_enRange = a_enRange;
			m_strDescription = a_strDescription;
		}
		/// <summary>
		/// Description getter
		/// </summary>
		/// <returns>Description</returns>
		public override string ToString()
		{
			// The combo box shows ToString, so this returns the description rather than the type
			// name; a null description gives an empty entry.
			return m_strDescription;
		}
	}

}
