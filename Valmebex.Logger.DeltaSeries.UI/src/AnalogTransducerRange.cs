using System.ComponentModel;
using DalleRex.CommonData;

namespace Valmebex.Logger.DeltaSeries.UI
{
    /// <summary>
    /// Class for defining a transducer range for an analog sensor input.
    /// </summary>
    public class AnalogTransducerRange : INotifyPropertyChanged
    {
        #region public byte SensorIndex

        /// <summary>
        /// Gets the index of the sensor that this range applies to.
        /// </summary>
        /// <value>The index of the sensor.</value>
        public byte SensorIndex
        {
            get { return m_SensorIndex; }
        }
        #endregion
        #region public DataUnitsEnum DisplayUnits

        /// <summary>
        /// Gets or sets the units.
        /// </summary>
        /// <value>The units.</value>
        public DataUnitsEnum DisplayUnits
        {
            get { return m_Units; }
            private set { 
                m_Units = value;
                this.NotifyPropertyChanged("DisplayUnits");
                // The property's own notification comes first. Rebuilding the text then raises
                // DisplayString as well.
                this.BuildDisplayString();
            }
        }

        #endregion
        #region public decimal Value

        private decimal m_Value;
        private byte m_SensorIndex;
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The transducer range value.
        /// </summary>
        /// <remarks>
        /// <para>This is the maximum (or minimum) scale of an analog transducer input to the logger.  Must be written to the logger
        /// or no conversions are made by the logger.</para>
        /// </remarks>
        public decimal Value
        {
            get { return m_Value; }
            private set 
            { 
                m_Value = value;
                this.NotifyPropertyChanged("Value");
                this.BuildDisplayString();
            }
        }
        #endregion
        #region public string DisplayString

        /// <summary>
        /// Gets the display string for this configuration.
        /// </summary>
        public string DisplayString
        {
            get { return this.m_DisplayString; }
        }

        #endregion

        #region private DataUnitsEnum m_Units

        /// <summary>
        /// The constructors always overwrite this initial unit.
        /// </summary>
        private DataUnitsEnum m_Units = DataUnitsEnum.DegreesFahrenheit;
        #endregion

        #region public AnalogTransducerRange()

        /// <summary>
        /// Initializes a new instance of the AnalogTransducerRange class.
        /// </summary>
        public AnalogTransducerRange()
            : this(75, 0, DataUnitsEnum.DegreesCelsius)
        {
            
        }

        #endregion
        #region public AnalogTransducerRange(decimal a_Value, byte a_SensorIndex, DataUnitsEnum a_DisplayUnits)

        /// <summary>
        /// Initializes a new instance of the AnalogTransducerRange class.
        /// </summary>
        /// <param name="a_Value">A value.</param>
        /// <param name="a_SensorIndex">The index of the sensor.</param>
        /// <param name="a_DisplayUnits">The display units.</param>
        public AnalogTransducerRange(decimal a_Value, byte a_SensorIndex, DataUnitsEnum a_DisplayUnits)
        {
            // Fields are set directly, so no Value or DisplayUnits notifications fire during
            // construction. Only DisplayString is built and announced.
            this.m_Value = a_Value;
            this.m_SensorIndex = a_SensorIndex;
            this.m_Units = a_DisplayUnits;
            this.BuildDisplayString();
        }
        #endregion

        #region public override string ToString()

        private string m_DisplayString = string.Empty;

        /// <summary>
        /// Returns a <see cref="T:System.String"/> that represents the current <see cref="T:System.Object"/>.
        /// </summary>
        /// <returns>A <see cref="T:System.String"/> that represents the current <see cref="T:System.Object"/>.</returns>
        /// <filterpriority>2</filterpriority>
        public override string ToString()
        {
            return this.DisplayString;
        }
        #endregion

        #region private void BuildDisplayString()

        /// <summary>
        /// Rebuilds the display string.
        /// </summary>
        private void BuildDisplayString()
        {
            // Value is taken as degrees Celsius and converted to DisplayUnits for display only.
            // The format keeps up to ten decimals and drops trailing zeros, so 12.5000 shows as
            // "12.5".
            this.m_DisplayString =
                string.Format("{0:0.##########} {1}",
                DataUnitsType.ConvertUnits((decimal)this.Value, DataUnitsEnum.DegreesCelsius, this.DisplayUnits),
                new DataUnitsType(this.DisplayUnits).ShortDescription              
                );
            this.NotifyPropertyChanged("DisplayString");
        }
        #endregion

        #region private void NotifyPropertyChanged(string changedPropertyName)
        private void NotifyPropertyChanged(string changedPropertyName)
        {
            if (this.PropertyChanged != null)
                this.PropertyChanged(this, new PropertyChangedEventArgs(changedPropertyName));
        }


        #endregion
    }
}
