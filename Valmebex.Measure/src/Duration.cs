/*
 * Holds an index, an integer amount and a units label that are fixed at construction. It formats
 * them as "value units" through Info or as "index:value units" through ToString.
 */
using System;

namespace Valmebex.Measure
{
public class Duration 
{

	int intIndex = -1;
	int intValue = -1;
	string strUnits = "";

	public Duration(int a_intIndex, int a_intValue, string a_strUnits)
	{
		intIndex = a_intIndex;
		intValue = a_intValue;
		strUnits = a_strUnits;
	}

	public int Index
	{
		get{return intIndex;}
	}
	
	public int Value
	{
		get{return intValue;}
	}
	
	public string Units
	{
		get{return strUnits;}
	}
	
	public string Info
	{
		get{return String.Format("{0} {1}", intValue, strUnits);}
	}
	/// <summary>
	/// For index 2, value 5 and units "min", this gives "2:5 min".
	/// </summary>
	public override string ToString()
	{
		return String.Format("{0}:{1} {2}", intIndex, intValue , strUnits);
	}

} // class Duration
} // namespace Valmebex.Measure
