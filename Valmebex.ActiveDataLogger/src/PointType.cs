namespace Valmebex.ActiveDataLogger
{
	/// <summary>The type of a logger's data point: A for an analogue reading, C for a cumulative count.</summary>
	public enum PointType
	{
		A,
		C
	}
}
