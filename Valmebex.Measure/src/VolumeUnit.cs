/*
 * Defines volume units with the litre as the reference, so each base value is the number of units
 * in one litre. The class registers its prototypes in Unit's shared table on first use.
 * Constructors pick a registered prototype by enum value: from an explicit Units value, from a
 * DalleRex DataUnitsEnum, or litres by default. Two mappings link units to other codes:
 * DataUnitsEnum for m3, l, ft3, USgal and USMgal, and an index from 1 to 3 for ft3, USgal and
 * USMgal.
 */
using System;
using DalleRex.CommonData;

namespace Valmebex.Measure
{

public class VolumeUnit : Unit 
{
	public enum Units
	{
		ml, cm3, l, dm3, dal, hl, m3, ft3, USgal, USMgal, none
	}

	protected VolumeUnit(string a_strName, string a_strAbr, Enum eIndex, double a_dblBaseValue)
		: base (a_strName, a_strAbr, eIndex, a_dblBaseValue)
	{
	}

	/// <summary>
	/// dm3 and l share base value 1, as do ml and cm3. Units.none gets no prototype.
	/// </summary>
	static VolumeUnit()
	{
		VolumeUnit[] units = new VolumeUnit[] 
		{
			new VolumeUnit(
					M_ResourceManager.GetString("srCubicMetres"), 
					M_ResourceManager.GetString("srm3"),
					Units.m3,
					.001
					),
			new VolumeUnit(
					M_ResourceManager.GetString("srHectoLitre"), 
					M_ResourceManager.GetString("srhl"),
					Units.hl,
					.01
					),
			new VolumeUnit(
					M_ResourceManager.GetString("srDecaLitre"), 
					M_ResourceManager.GetString("srdal"),
					Units.dal,
					.1
					),
			new VolumeUnit(
					M_ResourceManager.GetString("srCubicDecimetre"), 
					M_ResourceManager.GetString("srdm3"),
					Units.dm3,
					1
					),
			new VolumeUnit(
					M_ResourceManager.GetString("srLitres"), 
					M_ResourceManager.GetString("srl"),
					Units.l,
					1
					),
			new VolumeUnit(
					M_ResourceManager.GetString("srMilliLitres"), 
					M_ResourceManager.GetString("srml"),
					Units.ml,
					1000
					),
			new VolumeUnit(
					M_ResourceManager.GetString("srCubicCentimetre"), 
					M_ResourceManager.GetString("srcm3"),
					Units.cm3,
					1000
					),
			new VolumeUnit(
					M_ResourceManager.GetString("srCubicFeet"), 
					M_ResourceManager.GetString("srft3"),
					Units.ft3,
					1 / 28.316846592
					),
			new VolumeUnit(
					M_ResourceManager.GetString("srUSGallons"), 
					M_ResourceManager.GetString("srUSgal"),
					Units.USgal,
					1 / 3.785411784
					),
			new VolumeUnit(
					M_ResourceManager.GetString("srUSMGallons"), 
					M_ResourceManager.GetString("srUSMgal"),
					Units.USMgal,
					1 / 3785411.784
					)
		};
		// The key is "VolumeUnit", the same name that GetInstancesOf and Initialise look up.
		M_Instances.Add(typeof(VolumeUnit).Name, units);
	}

	/// <summary>
	/// Units with no DataUnitsEnum counterpart, such as hl or ml, return Undefined.
	/// </summary>
	public override DalleRex.CommonData.DataUnitsEnum GetDataUnitsEnum()
	{
		DataUnitsEnum dataUnitsEnum = DataUnitsEnum.Undefined;

		switch (this.GetUnit())
		{
			case Units.m3:
				dataUnitsEnum = DataUnitsEnum.m3;
				break;
			case Units.l:
				dataUnitsEnum = DataUnitsEnum.l;
				break;
			case Units.ft3:
				dataUnitsEnum = DataUnitsEnum.ft3;
				break;
			case Units.USgal:
				dataUnitsEnum = DataUnitsEnum.usGal;
				break;
			case Units.USMgal:
				dataUnitsEnum = DataUnitsEnum.usMgal;
				break;	
		}
		return dataUnitsEnum;
	}
	/// <summary>
	/// A DataUnitsEnum value with no case here gives Units.none, which has no prototype, so the
	/// fields keep their defaults.
	/// </summary>
	public VolumeUnit(DataUnitsType dataUnitsType)
	{
		Units units = Units.none;

		switch (dataUnitsType.DataUnitsEnum)
		{
			case DataUnitsEnum.m3:
				units = Units.m3;
				break;
			case DataUnitsEnum.l:
				units = Units.l;
				break;
			case DataUnitsEnum.usGal:
				units = Units.USgal;
				break;
			case DataUnitsEnum.usMgal:
				units = Units.USMgal;
				break;
			case DataUnitsEnum.ft3:
				units = Units.ft3;
				break;
		}

		Initialise(units);
	}

	public VolumeUnit ToVolumeUnitUnit()
	{
		return this;
	}

	/// <summary>
	/// Defaults to litres.
	/// </summary>
	public VolumeUnit()
	{
		Initialise(Units.l);
	}

	public VolumeUnit(Units type)
	{
		Initialise(type);
	}

	/// <summary>
	/// Hides Unit.GetUnit. The switches in this class call this typed version.
	/// </summary>
	public Units GetUnit()
	{
		return (Units)m_eIndex;
	}

	public VolumeUnit[] GetUnits()
	{
		// Returns a copy of the array so callers cannot replace or reorder the registered entries,
		// but the unit objects in it are still the shared prototypes.
		return (VolumeUnit[])GetInstancesOf(typeof(VolumeUnit)).Clone();
	}

	/// <summary>
	/// Returns the shared prototype itself, or null for Units.none.
	/// </summary>
	public static 	VolumeUnit GetUnit(Units eUnits)
	{
		return (VolumeUnit)GetUnit(typeof(VolumeUnit), eUnits);
	}

	/// <summary>
	/// Returns 0 for a metric unit or none. The values 1 to 3 match the cases GetImperialUnits
	/// accepts, so the two methods round-trip.
	/// </summary>
	public int GetImperialIndex()
	{
		int intIndex = 0;

		switch(this.GetUnit())
		{
			case Units.ft3:
				intIndex = 1;
				break;
			case Units.USgal:
				intIndex = 2;
				break;
			case Units.USMgal:
				intIndex = 3;
				break;
		}
		return intIndex;
	}

	/// <summary>
	/// returns the full units corresponding to the imperial index. Note if the index is 
	/// not valid returns null.
	/// </summary>
	/// <param name="iUnitIndex"></param>
	/// <returns></returns>
	public static VolumeUnit GetImperialUnits(int iUnitIndex)
	{
		VolumeUnit unit;

		// Each case builds a new instance rather than returning the shared prototype.
		switch(iUnitIndex)
		{
			case 1:
				unit = new VolumeUnit (Units.ft3);
				break;
			case 2:
				unit = new VolumeUnit (Units.USgal);
				break;
			case 3:
				unit = new VolumeUnit (Units.USMgal);
				break;
			default:
				unit = null;
				break;
		}
		return unit;
	}
}
}
