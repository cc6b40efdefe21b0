using System;
using System.Resources;
using System.Reflection;

namespace Valmebex.Logger.XiLog.Wmr.DB
{
	/// <summary>
	/// Summary description for SensorType.
	/// </summary>
	public class WmrSensorType
	{
		public enum SensorEnum 
		{
			NoLogging = 0,
			SingleChannel =1,
			BiDirectional = 2,
			/// <summary>
			/// The values are not contiguous: after 2 the next value is 12. The logger config
			/// stores the sensor as a raw int and casts it to this enum, so these numbers must not
			/// change.
			/// </summary>
			Independant = 12,
            SingleChannelAlarm = 13
		}
		private SensorEnum m_enSensorEnum = SensorEnum.SingleChannel;
		private static ResourceManager resourceManager = new ResourceManager("WmrLoggerDB.Language",Assembly.GetExecutingAssembly());


		/// <summary>
		/// Contructor.
		/// </summary>
		/// <param name="a_enSensorEnum">Type.</param>
		public WmrSensorType(SensorEnum a_enSensorEnum)
		{
			m_enSensorEnum = a_enSensorEnum;
		}

		
		/// <summary>
		/// Indicates what type of SensorType.
		/// </summary>
		public SensorEnum enSensor
		{
			get {return m_enSensorEnum;}
		}

		/// <summary>
		/// The SensorType as a string.
		/// </summary>
		public string Description
		{
			get 
			{
				return ToString();
			}
		}

		
		/// <summary>
		/// Returns an array of SensorTypes
		/// </summary>
		/// <returns></returns>
		public static WmrSensorType[] GetUnits()
		{
			// Builds a new array on each call, in enum order, with one instance of each type.
			WmrSensorType[] arxUnits;

			arxUnits = new WmrSensorType[] 
			{
				new WmrSensorType(SensorEnum.NoLogging),
				new WmrSensorType(SensorEnum.SingleChannel),
				new WmrSensorType(SensorEnum.BiDirectional),
				new WmrSensorType(SensorEnum.Independant),
                new WmrSensorType(SensorEnum.SingleChannelAlarm)
			}; 
			return arxUnits;
		}

		
		/// <summary>
		/// The SensorType as a string.
		/// </summary>
		/// <param name="a_enDataUnits">Type.</param>
		/// <returns>string</returns>
		public static string GetDescription(SensorEnum a_enDataUnits)
		{
			// An unlisted value returns an empty string. A missing resource key returns null from
			// GetString.
			string strResult = "";
			
			switch(a_enDataUnits)
			{
				case SensorEnum.NoLogging:
					strResult = resourceManager.GetString("srNoLogging");
					break;
				case SensorEnum.SingleChannel:
					strResult = resourceManager.GetString("srSingleChannel");
					break;
				case SensorEnum.BiDirectional:
					// The resource key contains a hyphen and must match the resource entry
					// exactly.
					strResult = resourceManager.GetString("srBi-Directional");
					break;
				case SensorEnum.Independant:
					strResult = resourceManager.GetString("srIndependant");
					break;
                case SensorEnum.SingleChannelAlarm:
                    strResult = resourceManager.GetString("srSingleChannelAlarm");
                    break;
			}
			return strResult;
		}

		/// <summary>
		/// Type as a string.
		/// </summary>
		public override string ToString()
		{
			return GetDescription(m_enSensorEnum);
		}

	}
}
