namespace DalleRex.PrimeLogApplications
{
	/// <summary>Raised by the FlowMeter control when another meter is chosen.</summary>
	public delegate void MeterChangeEventHandler(object sender, MeterChangeEventArgs e);

	/// <summary>Raised by the FlowMeter control when its low flows setting changes.</summary>
	public delegate void LowFlowEventHandler(object sender, LowFlowEventArgs e);
}
