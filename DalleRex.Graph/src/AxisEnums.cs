namespace DalleRex.Graph
{	
	/// <summary>
	/// Axis orientation
	/// </summary>
	public enum AxisOrientation
	{
		/// <summary>
		/// Horizontal axis orientation
		/// </summary>
		Horizontal,
		/// <summary>
		/// Vertical axis orientation
		/// </summary>
		Vertical
	};

	/// <summary>
	/// Axis alignment in time range, i.e. time of day
	/// </summary>
	public enum AxisAlignment
	{
		/// <summary>
		/// Time range starts earliest possible time with no empty gaps. I.e. 7 minute graph starts on
		/// previous 5 minute boundary.
		/// </summary>
		Before,
		/// <summary>
		/// Time range starts on exact minute, hour or date specified. I.e. 7 minute graph start time
		/// starts continuously for 7 minute graph.
		/// </summary>
		After,
	};

	/// <summary>
	/// AxisCalcEventHandler handler
	/// </summary>
	public delegate void AxisCalcEventHandler(object sender, AxisCalcEventArgs e);

	// Axis scaling possibilities
	// This depends on the scale properties
	/// <summary>
	/// Axis scaling possibilities
	/// </summary>
	public enum AxisScale
	{
		/// <summary>
		/// Automatic axis scaling based on data
		/// </summary>
		Auto,
		/// <summary>
		/// Fixed zero scaling
		/// </summary>
		FixedZero,
		/// <summary>
		/// Fixed zero scaling zoomed in
		/// </summary>
		FixedZeroZoom,
		/// <summary>
		/// Manual scaling
		/// </summary>
		Manual
	};
}
