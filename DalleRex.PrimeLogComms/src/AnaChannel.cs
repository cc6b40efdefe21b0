/*
 * Holds one analogue channel's settings as six independent properties, each reading and writing
 * only its own private field, so setting one never changes another.
 */
using System;
namespace DalleRex.PrimeLogComms
{
	/// <summary>
	/// Plain holder for one analogue channel's settings; it does no encoding or range checks of its
	/// own.
	/// </summary>
	public class AnaChannel 
	{
		public AnaChannel()
		{
		}
		/// <summary>
		/// Range is the only floating-point setting; Sensor is a byte and Calib, ZeroReading,
		/// NonLinear and GroundLevel are signed 16-bit values.
		/// </summary>
		public float Range
		{
			get
			{
				return m_fltRange;
			}

			set
			{
				m_fltRange = value;
			}
		}
		public byte Sensor
		{
			get
			{
				return m_bytSensor;
			}

			set
			{
				m_bytSensor = value;
			}
		}

		public short Calib
		{
			get
			{
				return m_shtCalib;
			}

			set
			{
				m_shtCalib = value;
			}
		}

		public short ZeroReading
		{
			get
			{
				return m_shtZeroReading;
			}

			set
			{
				m_shtZeroReading = value;
			}
		}
		public short NonLinear
		{
			get
			{
				return m_shtNonLinear;
			}

			set
			{
				m_shtNonLinear = value;
			}
		}
		public short GroundLevel
		{
			get
			{
				return m_shtGroundLevel;
			}

			set
			{
				m_shtGroundLevel = value;
			}
		}
		
		private byte m_bytSensor;
		private float m_fltRange;
		private short m_shtCalib;
		private short m_shtZeroReading;
		private short m_shtNonLinear;
		private short m_shtGroundLevel;
	}
}
