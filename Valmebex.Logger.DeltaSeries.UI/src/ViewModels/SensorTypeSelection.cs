/*
 * Pairs a display name with an analogue sensor type and two decimal values, Electrical0 and
 * Electrical1, all given at construction.
 */
namespace Valmebex.Logger.DeltaSeries.UI.ViewModels
{
	using Valmebex.MVVM;
	using DalleRex.CommonData;

	public class SensorTypeSelection : ViewModelSlim
	{
		public decimal Electrical0 { get; set; }

		public decimal Electrical1 { get; set; }

		public AnalogueSensorTypes SensorType { get; set; }

		public SensorTypeSelection(string displayName, decimal e0, decimal e1, AnalogueSensorTypes sensorType)
		{
			// DisplayName is inherited from ViewModelSlim.
			DisplayName = displayName;
			Electrical0 = e0;
			Electrical1 = e1;
			SensorType = sensorType;
		}
	}
}
