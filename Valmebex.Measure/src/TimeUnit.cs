/*
 * Defines the time units and registers their shared instances in Unit's table under the type name
 * the first time the class is used. The public constructor copies a registered instance's values.
 */
namespace Valmebex.Measure
{
/// <summary>
/// Time units. Each base value is the number of units in one second, for example 1/3600 for hours.
/// </summary>
public class TimeUnit : Unit 
{
	public enum eType
	{
		none, seconds, minutes, hours, days
	}

	protected TimeUnit(string a_strName, string a_strAbr, eType eIndex, double a_dblBaseValue) : base (a_strName, a_strAbr, eIndex, a_dblBaseValue)
	{
	}

	/// <summary>
	/// This runs once, before the first instance is made. Hashtable.Add throws if the key already
	/// exists. eType.none is not registered.
	/// </summary>
	static TimeUnit()
	{
		TimeUnit[] units = new TimeUnit[] 
		{
			new TimeUnit(
					M_ResourceManager.GetString("srSeconds"), 
					M_ResourceManager.GetString("srs"),
					eType.seconds,
					1
					),
			new TimeUnit(
					M_ResourceManager.GetString("srMinutes"), 
					M_ResourceManager.GetString("srm"),
					eType.minutes,
					1.0 / 60
					),
			new TimeUnit(
					M_ResourceManager.GetString("srHours"), 
					M_ResourceManager.GetString("srh"),
					eType.hours,
					1.0 / 3600
					),
			new TimeUnit(
					M_ResourceManager.GetString("srDays"), 
					M_ResourceManager.GetString("srd"),
					eType.days,
					1.0 / (24 * 3600)
					)
		};
		M_Instances.Add(typeof(TimeUnit).Name, units);
	}

	/// <summary>
	/// Uses the protected parameterless Unit constructor, then copies the name, abbreviation, index
	/// and base value from the matching registered instance. For eType.none nothing matches and the
	/// fields stay at their defaults.
	/// </summary>
	public TimeUnit(eType type)
	{
		Initialise(type);
	}

	/// <summary>
	/// Hides Unit.GetUnit with a typed version. The cast unboxes the stored Enum back to eType.
	/// </summary>
	public eType GetUnit()
	{
		return (eType)m_eIndex;
	}
} // class TimeUnit
} // namespace
