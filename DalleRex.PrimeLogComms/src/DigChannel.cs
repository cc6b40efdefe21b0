namespace DalleRex.PrimeLogComms
{
    /// <summary>
    /// DigChannel class used to hold Digital input sensor id and calibration values
    /// </summary>
    public class DigChannel
    {
        /// <summary>
        /// Sensor id assigned to this digital channel.
        /// </summary>
        private byte m_bytSensor;
        
        /// <summary>
        /// Get/Set logger sensor Id assigned to DigChannel number
        /// </summary>
        public byte Sensor
        {
            get { return m_bytSensor; }
            set { m_bytSensor = value; }
        }

        /// <summary>
        /// Calibration value for normal readings; it starts at zero until it is set.
        /// </summary>
        private float m_fltCalib;
        
        /// <summary>
        /// Get/Set DigChannel number Caibration value
        /// </summary>
        public float Calib
        {
            get { return m_fltCalib; }
            set { m_fltCalib = value; }
        }

        /// <summary>
        /// Separate calibration used for by-pass readings; it also starts at zero.
        /// </summary>
        private float m_fltByPassCalib;

        /// <summary>
        /// Get/Set DigChannel number By-Pass Caibration value
        /// </summary>
        public float ByPassCalib
        {
            get { return m_fltByPassCalib; }
            set { m_fltByPassCalib = value; }
        }
        
        /// <summary>
        /// Constructor
        /// </summary>
        public DigChannel()
        {

        }
    }
}
