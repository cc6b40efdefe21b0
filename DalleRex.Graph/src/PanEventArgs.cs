using System;

namespace DalleRex.Graph
{
	/// <summary>
	/// Direction of pan
	/// </summary>
	public enum PanDirection
	{
		/// <summary>
		/// No pan
		/// </summary>
		pdNone,		//				0
		/// <summary>
		/// Pan left
		/// </summary>
		pdLeft,		//				1
		/// <summary>
		/// Pan top
		/// </summary>
		pdTop,		//				2
		/// <summary>
		/// Pan right
		/// </summary>
		pdRight,	//				3
		/// <summary>
		/// Pan bottom
		/// </summary>
		pdBottom,	//				4
	};

	/// <summary>
	/// Pan event handler
	/// </summary>
	public delegate void PanEventHandler(object sender, PanEventArgs e);

	/// <summary>
	/// A class to pass pan event information through PanEventHandler
	/// </summary>
	public class PanEventArgs : EventArgs
	{
		/// <summary>
		/// PanDirection
		/// </summary>
		public readonly PanDirection PanDirection;

		/// <summary>
		/// Defaults to zero length, but the constructor always overwrites it, so every instance
		/// carries the caller's delta.
		/// </summary>
		public readonly TimeSpan DeltaTime = new TimeSpan(0);

		/// <summary>
		/// The direction names the edge being panned towards; the delta is how far the time window
		/// moves.
		/// </summary>
		public PanEventArgs(PanDirection ePanDirection, TimeSpan tsDeltaTime)
		{
            this.PanDirection = ePanDirection;
            this.DeltaTime = tsDeltaTime;
		}
	}
}
