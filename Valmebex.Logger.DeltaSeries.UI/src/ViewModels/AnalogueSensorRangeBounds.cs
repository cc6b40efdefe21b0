/*
 * Holds four decimal bounds, an outer Minimum and Maximum and an inner pair, and raises
 * PropertyChanged with the property's name whenever one is set so bound views can refresh.
 */
namespace Valmebex.Logger.DeltaSeries.UI.ViewModels
{
	using System.ComponentModel;

	public class AnalogueSensorRangeBounds : INotifyPropertyChanged
	{
		private decimal m_Minimum;
		private decimal m_Maximum;
		private decimal m_InnerMinimum;
		private decimal m_InnerMaximum;

		/// <summary>
		/// Private delegate behind the public PropertyChanged event, whose add and remove accessors
		/// forward to it.
		/// </summary>
		private event PropertyChangedEventHandler PropertyChangedEvent;

		public decimal Minimum
		{
			get { return this.m_Minimum; }
			// No check that the value differs or that Minimum stays below Maximum; every
			// assignment notifies.
			set
			{
				this.m_Minimum = value;
				NotifyPropertyChanged("Minimum");
			}
		}

		public decimal Maximum
		{
			get { return this.m_Maximum; }
			set
			{
				this.m_Maximum = value;
				NotifyPropertyChanged("Maximum");
			}
		}

		public decimal InnerMinimum
		{
			get { return this.m_InnerMinimum; }
			set
			{
				this.m_InnerMinimum = value;
				NotifyPropertyChanged("InnerMinimum");
			}
		}

		public decimal InnerMaximum
		{
			get { return this.m_InnerMaximum; }
			set
			{
				this.m_InnerMaximum = value;
				NotifyPropertyChanged("InnerMaximum");
			}
		}

		private void NotifyPropertyChanged(string propertyName)
		{
			// Null when nobody is subscribed, so setting a value then only stores it.
			if (PropertyChangedEvent != null)
			{
				PropertyChangedEvent(this, new PropertyChangedEventArgs(propertyName));
			}
		}

		public event PropertyChangedEventHandler PropertyChanged
		{
			add { this.PropertyChangedEvent += value; }
			remove { this.PropertyChangedEvent -= value; }
		}
	}
}
