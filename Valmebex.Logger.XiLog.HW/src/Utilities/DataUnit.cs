using DalleRex.CommonData;

namespace Valmebex.Logger.XiLog.HW.Utilities
{
	/// <summary>
	/// A unit a XiLog channel can log in. Index is its number in the logger's protocol, which is
	/// the database's number for the unit (as in the SMS reports).
	/// </summary>
	public class DataUnit
	{
		private DataUnitsEnum m_Unit;

		public DataUnit(DataUnitsEnum unit)
		{
			m_Unit = unit;
		}

		public int Index { get { return (int)m_Unit; } }
		public string FullName { get { return new DataUnitsType(m_Unit).Description; } }
		public string ShortName { get { return new DataUnitsType(m_Unit).ShortDescription; } }

		public override string ToString()
		{
			return FullName;
		}

		public static implicit operator DataUnitsType(DataUnit unit)
		{
			return new DataUnitsType(unit.m_Unit);
		}
	}
}
