namespace DalleRex.Graph
{
	using System;
	
	/// <summary>
	/// Event arguments carrying the axis being calculated.
	/// </summary>
	public class AxisCalcEventArgs : EventArgs
	{
		#region Public Data Members

		public readonly Axis Axis;

		#endregion

		#region Constructors and Finalizers

		/// <summary>
		/// Construct a new AxisCalcEventArgs with the given Axis.
		/// </summary>
		/// <param name="objAxis">The axis to create args around.</param>
		public AxisCalcEventArgs(Axis objAxis) 
		{ 
			// The event data only carries the axis reference; handlers see the same Axis instance.
			this.Axis = objAxis; 
		}

		#endregion
	}//End of AxisCalcEventArgs class
}
