/*
 * Defines the flow-rate units. Each unit has a name and an abbreviation taken from the resource
 * set, with "/d", "/h", "/m" or "/s" added, and a base value counted per l/s. The static
 * constructor builds one shared table and registers it with Unit under the type's Name. Every
 * public constructor copies one table entry through Initialise, while the static GetUnit and
 * GetUnits hand out the shared entries themselves. Other methods translate a unit to and from
 * DataUnitsEnum codes and split it into its VolumeUnit and TimeUnit parts, falling back to "none"
 * where no mapping exists.
 */
using DalleRex.CommonData;

namespace Valmebex.Measure
{

/// <summary>
/// Flow units whose reference unit is litres per second. Each base value is the number of this unit
/// per l/s.
/// </summary>
public class FlowUnit : Unit 
{
	/// <summary>
	/// Values take declaration positions 0 to 36 for the real units and 37 for none, and Index
	/// reports these positions. The static table lists the units in the same order, so for FlowUnit
	/// an entry's array position equals its Index.
	/// </summary>
	public enum Units
	{
		MLperday, MLperhour, MLperminute, MLpersecond, 
		cm3perday, cm3perhour, cm3perminute, cm3persecond, 
		lperday, lperhour, lperminute, lpersecond, 
		dm3perday, dm3perhour, dm3perminute, dm3persecond, 
		dalperday, dalperhour, dalperminute, dalpersecond, 
		hlperday, hlperhour, hlperminute, hlpersecond, 
		m3perday, m3perhour, m3perminute, m3persecond, 
		usgalperday, usgalperhour, usgalperminute, usgalpersecond, usmegagalperday, 
		/// <summary>
		/// none has no table entry, so initialising with it leaves the defaults. The aliases below
		/// reuse existing values, so Units.M3_H finds the m3perhour entry. A switch cannot list an
		/// alias next to its target, because that would be a duplicate case label.
		/// </summary>
		feet3perday, feet3perhour, feet3perminute, feet3persecond, none,
		// The names the PrimeProbe 2 forms use for the same units.
		L_S = lpersecond, LitersPerSecond = lpersecond, M3_H = m3perhour
	}

	/// <summary>
	/// Builds the registry entries in the static constructor. The public constructors instead start
	/// empty and copy an entry's four fields through Initialise.
	/// </summary>
	protected FlowUnit(string a_strName, string a_strAbr, Units eIndex, double a_dblBaseValue) : base (a_strName, a_strAbr, eIndex, a_dblBaseValue)
	{
	}

	/// <summary>
	/// Runs once, on the first use of FlowUnit. It registers the table that every lookup and
	/// Initialise call reads. The array order is the order GetUnits returns.
	/// </summary>
	static FlowUnit()
	{
		// Each base value is how many of that unit flow in one l/s, so the per-minute, per-hour
		// and per-day values are the per-second value times 60, 3600 and 86400. For example, m3
		// gives .001, .06, 3.6 and 86.4, and ft3 gives .035314667 × 3600 ≈ 127.1328 per hour. The
		// base value also equals the volume base divided by the time base, as for l/h: 1 /
		// (1/3600) = 3600. The suffix "/m" marks minutes.
		FlowUnit[] units = new FlowUnit[]
		{
			new FlowUnit(
					M_ResourceManager.GetString("srmlperday"), 
					M_ResourceManager.GetString("srml") + "/d",
					Units.MLperday,
					0.0864
					),
			new FlowUnit(
					M_ResourceManager.GetString("srmlperhour"), 
					M_ResourceManager.GetString("srml") + "/h",
					Units.MLperhour,
					0.0036
					),
			new FlowUnit(
					M_ResourceManager.GetString("srmlperminute"), 
					M_ResourceManager.GetString("srml") + "/m",
					Units.MLperminute,
					0.00006
					),
			new FlowUnit(
					M_ResourceManager.GetString("srmlpersecond"), 
					M_ResourceManager.GetString("srml") + "/s",
					Units.MLpersecond,
					0.000001
					),
			new FlowUnit(
					M_ResourceManager.GetString("srcm3perday"), 
					M_ResourceManager.GetString("srcm3") + "/d",
					Units.cm3perday,
					86400000
					),
			new FlowUnit(
					M_ResourceManager.GetString("srcm3perhour"), 
					M_ResourceManager.GetString("srcm3") + "/h",
					Units.cm3perhour,
					3600000
					),
			new FlowUnit(
					M_ResourceManager.GetString("srcm3perminute"), 
					M_ResourceManager.GetString("srcm3") + "/m",
					Units.cm3perminute,
					60000
					),
			new FlowUnit(
					M_ResourceManager.GetString("srcm3persecond"), 
					M_ResourceManager.GetString("srcm3") + "/s",
					Units.cm3persecond,
					1000
					),
			new FlowUnit(
					M_ResourceManager.GetString("srlperday"), 
					M_ResourceManager.GetString("srl") + "/d",
					Units.lperday,
					24.0 * 3600 // 86400
					),
			new FlowUnit(
					M_ResourceManager.GetString("srlperhour"), 
					M_ResourceManager.GetString("srl") + "/h",
					Units.lperhour,
					3600 // 3600
					),
			new FlowUnit(
					M_ResourceManager.GetString("srlperminute"), 
					M_ResourceManager.GetString("srl") + "/m",
					Units.lperminute,
					60 //  60
					),
			new FlowUnit(
					M_ResourceManager.GetString("srlpersecond"), 
					M_ResourceManager.GetString("srl") + "/s",
					Units.lpersecond,
					1
					),
			new FlowUnit(
					M_ResourceManager.GetString("srdm3perday"), 
					M_ResourceManager.GetString("srdm3") + "/d",
					Units.dm3perday,
					24.0 * 3600 // 86400
					),
			new FlowUnit(
					M_ResourceManager.GetString("srdm3perhour"), 
					M_ResourceManager.GetString("srdm3") + "/h",
					Units.dm3perhour,
					3600 
					),
			new FlowUnit(
					M_ResourceManager.GetString("srdm3perminute"), 
					M_ResourceManager.GetString("srdm3") + "/m",
					Units.dm3perminute,
					60 
					),
			new FlowUnit(
					M_ResourceManager.GetString("srdm3persecond"), 
					M_ResourceManager.GetString("srdm3") + "/s",
					Units.dm3persecond,
					1 
					),
			new FlowUnit(
					M_ResourceManager.GetString("srdalperday"), 
					M_ResourceManager.GetString("srdal") + "/d",
					Units.dalperday,
					8640
					),
			new FlowUnit(
					M_ResourceManager.GetString("srdalperhour"), 
					M_ResourceManager.GetString("srdal") + "/h",
					Units.dalperhour,
					360 
					),
			new FlowUnit(
					M_ResourceManager.GetString("srdalperminute"), 
					M_ResourceManager.GetString("srdal") + "/m",
					Units.dalperminute,
					6 
					),
			new FlowUnit(M_ResourceManager.GetString("srdalpersecond"), 
					M_ResourceManager.GetString("srdal") + "/s",
					Units.dalpersecond,
					0.1 
					),
			new FlowUnit(M_ResourceManager.GetString("srhlperday"), 
					M_ResourceManager.GetString("srhl") + "/d",
					Units.hlperday,
					864
					),
			new FlowUnit(M_ResourceManager.GetString("srhlperhour"), 
					M_ResourceManager.GetString("srhl") + "/h",
					Units.hlperhour,
					36
					),
			new FlowUnit(M_ResourceManager.GetString("srhlperminute"), 
					M_ResourceManager.GetString("srhl") + "/m",
					Units.hlperminute,
					0.6
					),
			new FlowUnit(M_ResourceManager.GetString("srhlpersecond"), 
					M_ResourceManager.GetString("srhl") + "/s",
					Units.hlpersecond,
					0.01 
					),
			new FlowUnit(M_ResourceManager.GetString("srm3perday"), 
					M_ResourceManager.GetString("srm3") + "/d",
					Units.m3perday,
					86.4
					),
			new FlowUnit(M_ResourceManager.GetString("srm3perhour"), 
					M_ResourceManager.GetString("srm3") + "/h",
					Units.m3perhour,
					3.6
					),
			new FlowUnit(M_ResourceManager.GetString("srm3perminute"), 
					M_ResourceManager.GetString("srm3") + "/m",
					Units.m3perminute,
					0.06
					),
			new FlowUnit(M_ResourceManager.GetString("srm3persecond"), 
					M_ResourceManager.GetString("srm3") + "/s",
					Units.m3persecond,
					0.001
					),
			new FlowUnit(M_ResourceManager.GetString("srusgalperday"), 
					M_ResourceManager.GetString("srUSgal") + "/d",
					Units.usgalperday,
					22824.465323744
					),
			new FlowUnit(M_ResourceManager.GetString("srusgalperhour"), 
					M_ResourceManager.GetString("srUSgal") + "/h",
					Units.usgalperhour,
					951.019388489
					),
			new FlowUnit(M_ResourceManager.GetString("srusgalperminute"), 
					M_ResourceManager.GetString("srUSgal") + "/m",
					Units.usgalperminute,
					15.850323141
					),
			new FlowUnit(M_ResourceManager.GetString("srusgalpersecond"), 
					M_ResourceManager.GetString("srUSgal") + "/s",
					Units.usgalpersecond,
					0.264172052
					),
			new FlowUnit(M_ResourceManager.GetString("srusmegagalperday"), 
					M_ResourceManager.GetString("srUSMgal") + "/d",
					Units.usmegagalperday,
					0.0228244652928
					),
			new FlowUnit(M_ResourceManager.GetString("srfeet3perday"), 
					M_ResourceManager.GetString("srft3") + "/d",
					Units.feet3perday,
					3051.187204728
					),
			new FlowUnit(M_ResourceManager.GetString("srfeet3perhour"), 
					M_ResourceManager.GetString("srft3") + "/h",
					Units.feet3perhour,
					127.132800197
					),
			new FlowUnit(M_ResourceManager.GetString("srfeet3perminute"), 
					M_ResourceManager.GetString("srft3") + "/m",
					Units.feet3perminute,
					2.118880003
					),
			new FlowUnit(M_ResourceManager.GetString("srfeet3persecond"), 
					M_ResourceManager.GetString("srft3") + "/s",
					Units.feet3persecond,
					0.035314667
					)
		};

		// The key must match the type Name that GetInstancesOf looks up.
		M_Instances.Add(typeof(FlowUnit).Name, units);
	}

	/// <summary>
	/// Unboxes the stored index to the flow enum and hides Unit.GetUnit. When Initialise matched
	/// nothing, m_eIndex is still null and this cast throws NullReferenceException. The same
	/// happens in every switch below that calls this method.
	/// </summary>
	public Units GetUnit()
	{
		return (Units)m_eIndex;
	}

	/// <summary>
	/// The default unit is litres per second, the reference unit with base value 1.
	/// </summary>
	public FlowUnit()
	{
		Initialise(Units.lpersecond);
	}

	public static 	FlowUnit GetUnit(Units eUnits)
	{
		// Calling this static member runs the static constructor first, so the table is registered
		// before the lookup. The result is the shared table entry, not a copy, and it is null for
		// none.
		return (FlowUnit)GetUnit(typeof(FlowUnit), eUnits);
	}
	
	
	/// <summary>
	/// Copies the array so callers cannot reorder the registry. The unit objects themselves are
	/// shared with the registry.
	/// </summary>
	public static FlowUnit[] GetUnits()
	{
		// The registry holds a FlowUnit[] object, so the clone keeps that runtime type and the
		// cast succeeds. The result has 37 entries, with none absent.
		return (FlowUnit[])GetInstancesOf(typeof(FlowUnit)).Clone();
	}

	public FlowUnit(Units type)
	{
		// The new object gets copies of the entry's fields and is distinct from the shared entry.
		// Initialise searches the table named by this.GetType().Name, so an instance of a class
		// derived from FlowUnit finds no table and keeps the defaults.
		Initialise(type);
	}

	/// <summary>
	/// Codes with no case here, and those whose case sets nothing, leave the value at "none".
	/// Initialise then finds no match and the fields keep their defaults.
	/// </summary>
	public FlowUnit(DataUnitsType dataUnitsType)
	{
		Units units = Units.none;

		switch(dataUnitsType.DataUnitsEnum)
		{
			// mlPerDay, ccPerMinute, cm3PerMinute and m3PerMinute are listed but set nothing, so
			// they end the same way as codes with no case.
			case DataUnitsEnum.mlPerDay:
				break;
			case DataUnitsEnum.lPerHour:
				units = Units.lperhour;
				break;
			case DataUnitsEnum.ccPerMinute:
				break;
			case DataUnitsEnum.lPerMinute:
				units = Units.lperminute;
				break;
			case DataUnitsEnum.lPerSecond:
				units = Units.lpersecond;
				break;
			case DataUnitsEnum.m3PerHour:
				units = Units.m3perhour;
				break;
			case DataUnitsEnum.m3PerDay:
				units = Units.m3perday;
				break;
			case DataUnitsEnum.cm3PerMinute:
				break;
			case DataUnitsEnum.m3PerMinute:
				break;
			case DataUnitsEnum.m3PerSecond:
				units = Units.m3persecond;
				break;
			case DataUnitsEnum.usGalPerDay:
				units = Units.usgalperday;
				break;
			case DataUnitsEnum.usGalPerHour:
				units = Units.usgalperhour;
				break;
			case DataUnitsEnum.usGalPerMinute:
				units = Units.usgalperminute;
				break;
			case DataUnitsEnum.usGalPerSecond:
				units = Units.usgalpersecond;
				break;
			case DataUnitsEnum.usMgalPerDay:
				units = Units.usmegagalperday;
				break;
			case DataUnitsEnum.ft3PerDay:
				units = Units.feet3perday;
				break;
			case DataUnitsEnum.ft3PerHour:
				units = Units.feet3perhour;
				break;
			case DataUnitsEnum.ft3PerMinute:
				units = Units.feet3perminute;
				break;
			case DataUnitsEnum.ft3PerSecond:
				units = Units.feet3persecond;
				break;
		}

		// With units still none, the fields stay empty and the base value stays 0. ConvertTo from
		// such a unit then divides by 0, which for doubles gives infinity or NaN rather than an
		// exception.
		Initialise(units);
	}

	/// <summary>
	/// Only units with a matching shared code are mapped. Every other unit reports Undefined.
	/// </summary>
	public override DalleRex.CommonData.DataUnitsEnum GetDataUnitsEnum()
	{
		DataUnitsEnum dataUnitsEnum = DataUnitsEnum.Undefined;

		// Any unit not given a code below keeps the Undefined set above.
		switch (this.GetUnit())
		{
			case Units.MLperday:
				break;
			case Units.MLperhour:
				break;
			case Units.MLperminute:
				break;
			case Units.MLpersecond:
				break;
			case Units.cm3perday:
				break;
			case Units.cm3perhour:
				break;
			case Units.cm3perminute:
				break;
			case Units.cm3persecond:
				break;
			case Units.lperday:
				break;
			// Of the litre rates, lperday is the one left without a code.
			case Units.lperhour:
				dataUnitsEnum = DataUnitsEnum.lPerHour;
				break;
			case Units.lperminute:
				dataUnitsEnum = DataUnitsEnum.lPerMinute;
				break;
			case Units.lpersecond:
				dataUnitsEnum = DataUnitsEnum.lPerSecond;
				break;
			case Units.dm3perday:
				break;
			case Units.dm3perhour:
				break;
			case Units.dm3perminute:
				break;
			case Units.dm3persecond:
				break;
			case Units.dalperday:
				break;
			case Units.dalperhour:
				break;
			case Units.dalperminute:
				break;
			case Units.dalpersecond:
				break;
			case Units.hlperday:
				break;
			case Units.hlperhour:
				break;
			case Units.hlperminute:
				break;
			case Units.hlpersecond:
				break;
			case Units.m3perday:
				break;
			case Units.m3perhour:
				// Of the m3 rates, m3perhour and m3persecond are the ones given codes. Every US
				// gallon and feet3 rate below has one.
				dataUnitsEnum = DataUnitsEnum.m3PerHour;
				break;
			case Units.m3perminute:
				break;
			case Units.m3persecond:
				dataUnitsEnum = DataUnitsEnum.m3PerSecond;
				break;
			case Units.usgalperday:
				dataUnitsEnum = DataUnitsEnum.usGalPerDay;
				break;
			case Units.usgalperhour:
				dataUnitsEnum = DataUnitsEnum.usGalPerHour;
				break;
			case Units.usgalperminute:
				dataUnitsEnum = DataUnitsEnum.usGalPerMinute;
				break;
			case Units.usgalpersecond:
				dataUnitsEnum = DataUnitsEnum.usGalPerSecond;
				break;
			case Units.usmegagalperday:
				dataUnitsEnum = DataUnitsEnum.usMgalPerDay;
				break;
			case Units.feet3perday:
				dataUnitsEnum = DataUnitsEnum.ft3PerDay;
				break;
			case Units.feet3perhour:
				dataUnitsEnum = DataUnitsEnum.ft3PerHour;
				break;
			case Units.feet3perminute:
				dataUnitsEnum = DataUnitsEnum.ft3PerMinute;
				break;
			case Units.feet3persecond:
				dataUnitsEnum = DataUnitsEnum.ft3PerSecond;
				break;
		}

		return dataUnitsEnum;
	}

	/// <summary>
	/// Drops the time part of the flow unit. Prefixes with no case here give a VolumeUnit built
	/// from "none".
	/// </summary>
	public VolumeUnit ToVolumeUnit()
	{
		VolumeUnit.Units units = VolumeUnit.Units.none;

		// Each group of rates with the same prefix collapses to one volume unit, so l/h and l/d
		// both give l. The new VolumeUnit's base value is counted per litre, for example .001 for
		// m3.
		switch (this.GetUnit())
		{
			case Units.MLperday:
				break;
			case Units.MLperhour:
				break;
			case Units.MLperminute:
				break;
			case Units.MLpersecond:
				break;
			case Units.cm3perday:
				break;
			case Units.cm3perhour:
				break;
			case Units.cm3perminute:
				break;
			case Units.cm3persecond:
				break;
			case Units.lperday:
			case Units.lperhour:
			case Units.lperminute:
			case Units.lpersecond:
				units = VolumeUnit.Units.l;
				break;
			case Units.dm3perday:
			case Units.dm3perhour:
			case Units.dm3perminute:
			case Units.dm3persecond:
				break;
			case Units.dalperday:
			case Units.dalperhour:
			case Units.dalperminute:
			case Units.dalpersecond:
				break;
			case Units.hlperday:
			case Units.hlperhour:
			case Units.hlperminute:
			case Units.hlpersecond:
				break;
			case Units.m3perday:
			case Units.m3perhour:
			case Units.m3perminute:
			case Units.m3persecond:
				units = VolumeUnit.Units.m3;
				break;
			case Units.usgalperday:
			case Units.usgalperhour:
			case Units.usgalperminute:
			case Units.usgalpersecond:
				units = VolumeUnit.Units.USgal;
				break;
			case Units.usmegagalperday:
				units = VolumeUnit.Units.USMgal;
				break;
			case Units.feet3perday:
			case Units.feet3perhour:
			case Units.feet3perminute:
			case Units.feet3persecond:
				units = VolumeUnit.Units.ft3;
				break;
		}

		// A none result finds no VolumeUnit entry, so its base value is 0 and calling GetUnit on
		// it throws, in the same way as FlowUnit.GetUnit.
		return new VolumeUnit(units);
	}

	/// <summary>
	/// Keeps only the time part of the flow unit. Units not listed here give a TimeUnit built from
	/// "none".
	/// </summary>
	public TimeUnit ToTimeUnit()
	{
		TimeUnit.eType timeUnits = TimeUnit.eType.none;

		// Groups the l, m3, US gallon and feet3 rates by time suffix, with usmegagalperday joining
		// the days. Dividing the matching volume base by this time base gives back the flow base:
		// m3 (.001) over hours (1/3600) is 3.6, the m3perhour entry.
		switch (this.GetUnit())
		{
			case Units.MLperday:
				break;
			case Units.MLperhour:
				break;
			case Units.MLperminute:
				break;
			case Units.MLpersecond:
				break;
			case Units.cm3perday:
				break;
			case Units.cm3perhour:
				break;
			case Units.cm3perminute:
				break;
			case Units.cm3persecond:
				break;
			case Units.lperday:
			case Units.m3perday:
			case Units.usgalperday:
			case Units.usmegagalperday:
			case Units.feet3perday:
				timeUnits = TimeUnit.eType.days;
				break;
			case Units.lperhour:
			case Units.m3perhour:
			case Units.usgalperhour:
			case Units.feet3perhour:
				timeUnits = TimeUnit.eType.hours;
				break;
			case Units.lperminute:
			case Units.m3perminute:
			case Units.usgalperminute:
			case Units.feet3perminute:
				timeUnits = TimeUnit.eType.minutes;
				break;
			case Units.lpersecond:
			case Units.m3persecond:
			case Units.usgalpersecond:
			case Units.feet3persecond:
				timeUnits = TimeUnit.eType.seconds;
				break;
			case Units.dm3perday:
			case Units.dm3perhour:
			case Units.dm3perminute:
			case Units.dm3persecond:
			case Units.dalperday:
			case Units.dalperhour:
			case Units.dalperminute:
			case Units.dalpersecond:
			case Units.hlperday:
			case Units.hlperhour:
			case Units.hlperminute:
			case Units.hlpersecond:
				// The ML, cm3, dm3, dal and hl rates keep none here, so the TimeUnit they produce
				// has a base value of 0.
				break;
		}

		return new TimeUnit(timeUnits);
	}
}
}
