/*
 * Base for measurement units. Each unit has a name, an abbreviation, an enum index and a base
 * value, which is how many of the unit make one reference unit. Subclasses register arrays of
 * prototype instances in a shared Hashtable, keyed by type name, from their static constructors.
 * Their public constructors then call Initialise to copy a registered prototype's fields by enum
 * value. Ordering, picking the smallest or greatest unit, and ConvertTo work purely on base
 * values.
 */
using System;
using System.Collections;
using System.Reflection;
using System.Resources;

namespace Valmebex.Measure
{
public class Unit
{

	#region protectedData
	/// <summary>
	/// Maps a type's short Name to its Unit[] of prototypes, so two unit classes with the same
	/// short name would share a key.
	/// </summary>
	protected static Hashtable 	M_Instances = new Hashtable();
	static protected ResourceManager	M_ResourceManager = new ResourceManager("Valmebex.Measure.Language", Assembly.GetExecutingAssembly());

	protected double 	m_dblBaseValue;
	protected Enum	m_eIndex;
	protected string	m_strName = "";
	protected string 	m_strAbreviation = "";


	#endregion // protectedData

	protected Unit(string a_strName, string a_strAbr, Enum eIndex, double a_dblBaseValue)
	{
		m_strName = a_strName;
		m_strAbreviation = a_strAbr;
		m_dblBaseValue = a_dblBaseValue;
		m_eIndex = eIndex;
	}

	/// <summary>
	/// Makes a shallow copy of the runtime type, so no parameterless constructor is needed.
	/// </summary>
	public Unit Clone()
	{
		Type t			= this.GetType();

		// MemberwiseClone copies every field and keeps the runtime type, so a VolumeUnit clone is
		// still a VolumeUnit.
		Unit unit		= (Unit)this.MemberwiseClone();
		
		unit.m_strName		= this.m_strName;
		unit.m_strAbreviation	= this.m_strAbreviation;
		unit.m_eIndex 		= this.m_eIndex;
		unit.m_dblBaseValue 	= this.m_dblBaseValue;

		return unit;
	}

	/// <summary>
	/// Base units map to Undefined, and VolumeUnit overrides this.
	/// </summary>
	public virtual DalleRex.CommonData.DataUnitsEnum GetDataUnitsEnum()
	{
		DalleRex.CommonData.DataUnitsEnum dataUnitsEnum = DalleRex.CommonData.DataUnitsEnum.Undefined;

		return dataUnitsEnum;
	}


	public string Name
	{
		get{return m_strName;}
	}

	public string Abreviation
	{
		get{return m_strAbreviation;}
	}

	public Enum GetUnit()
	{
		return m_eIndex;
	}

	public double BaseValue
	{
		get{return m_dblBaseValue;}
	}

	/// <summary>
	/// Searches the registered prototypes in order and returns the first match, or null when none
	/// match. Enum.CompareTo throws if e is of a different enum type than the stored index.
	/// </summary>
	protected static Unit GetUnit(Type type, Enum e)
	{
		Unit[] units = GetInstancesOf(type);

		foreach(Unit unit in units)
		{
			if (unit.m_eIndex.CompareTo(e) == 0)
			{
				return unit;
			}
		}

		return null;
	}

	/// <summary>
	/// An unregistered type yields an empty array rather than null. Otherwise the registered array
	/// itself is returned.
	/// </summary>
	public static Unit[] GetInstancesOf(Type type)
	{
		string info			= type.Name;
		object o			= M_Instances[info];
		Unit[] units 		= (Unit[])(o != null ? o : new Unit[]{});

		return units;
	}

	public int Index
	{
		// Convert.ToInt32 gives the enum's underlying number; for example, VolumeUnit.Units.l is
		// 2.
		get{return Convert.ToInt32(m_eIndex);}
	}

	/// <summary>
	/// A smaller base value means a larger unit, so for volumes this picks USMgal (1 / 3785411.784
	/// per litre). Returns null when the type has no registered units.
	/// </summary>
	public static Unit GetSmallest(Type type)
	{
		Unit[] units 		= GetInstancesOf (type);
		Unit smallest		= units.Length>0 ? units[0] : null;

		foreach(Unit pUnit in GetInstancesOf(type))
		{
			// The comparison is strict, so on a tie the earlier unit is kept.
			if 	(pUnit < smallest)
			{
				smallest = pUnit;
			}
		}
		return smallest;
	}

	/// <summary>
	/// Compares base values only, so units of different kinds compare without error. A larger base
	/// value means a smaller unit.
	/// </summary>
	public static bool operator<(Unit unit, Unit unit2)
	{
		return 	unit.m_dblBaseValue<unit2.m_dblBaseValue;
	}

	public static bool operator>(Unit unit, Unit unit2)
	{
		return 	unit.m_dblBaseValue>unit2.m_dblBaseValue;
	}
	#region internalstuff
	
	/// <summary>
	/// If no prototype matches, the fields keep what they already held, which after the
	/// parameterless constructor are the defaults.
	/// </summary>
	protected void Initialise(Enum type)
	{
		Unit unit = GetUnit(this.GetType(), type);

		if (unit != null)
		{
			m_dblBaseValue = 	unit.m_dblBaseValue;
			m_eIndex =		unit.m_eIndex;
			m_strAbreviation =	unit.m_strAbreviation;
			m_strName = 		unit.m_strName;
		}
	}
	
	protected Unit()
	{
	}
	
	#endregion // internalStuff

	#region externallyCallableFns
	/// <summary>
	/// Both the abbreviation and the enum index must match. Comparing indices of different enum
	/// types makes CompareTo throw.
	/// </summary>
	public bool IsEqualTo(Unit unit)
	{
		return m_strAbreviation == unit.m_strAbreviation &&
			m_eIndex.CompareTo(unit.m_eIndex)==0;
	}
	
	/// <summary>
	/// Returns the unit with the largest base value, which is the smallest unit. The first one wins
	/// ties, and an empty array throws IndexOutOfRangeException.
	/// </summary>
	public static Unit GreatestOf(Unit[] units)
	{
		Unit retVal = units[0];
		foreach (Unit u in units)
		{
			if (u.BaseValue>retVal.BaseValue)
				retVal = u;
		}
		return retVal;
	}

	public override string ToString()
	{
		return m_strAbreviation;
	}

	/// <summary>
	/// Divides by this unit's base value to reach the reference unit, then multiplies by the
	/// target's base value. For example, 2 m3 to litres is 2 / 0.001 * 1 = 2000.
	/// </summary>
	public double ConvertTo(double dblValue, Unit a_newMeasure)
	{
		return dblValue / m_dblBaseValue * a_newMeasure.BaseValue ;
	}
	#endregion

}
}
