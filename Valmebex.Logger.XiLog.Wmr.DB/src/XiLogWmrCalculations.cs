/*
 * Converts between a meter's FRM figure, its FCAL factor in KLPS and the PIR value. It also maps a
 * flash-fire setting between the per-channel integer flags and a single boolean, according to the
 * sensor type. GetFCal and CalculateFRMvalue run the same DataUnitsType conversion in opposite
 * directions. GetFlashFire reads the flags, and SetFlashFire writes them into the config's first
 * two channels.
 */
using System;
using DalleRex.CommonData;

namespace Valmebex.Logger.XiLog.Wmr.DB
{
	/// <summary>
	/// Summary description for XiLogWmrCalculations.
	/// </summary>
	public class XiLogWmrCalculations
	{
		public static double GetFCal(float a_fltFRM, DataUnitsEnum a_enConvertFromDataUnits)
		{
			// Unknown units or a zero FRM give a neutral factor of 1.0 instead of a conversion.
			if(a_enConvertFromDataUnits == DataUnitsEnum.Unknown || a_fltFRM == 0 )
			{
				return 1.0;
			}

			return DataUnitsType.ConvertUnits(a_fltFRM,a_enConvertFromDataUnits,DataUnitsEnum.KLPS) ;
		}

		public static bool GetFlashFire(WmrSensorType.SensorEnum a_enWmrSensor, int a_intFlashFireA, int a_intFlashFireB)
		{
			bool blnReturn = false;
			// Convert.ToBoolean treats any non-zero int as true.
			bool blnIsFlashFireA = Convert.ToBoolean(a_intFlashFireA);
			bool blnIsFlashFireB = Convert.ToBoolean(a_intFlashFireB);

			switch(a_enWmrSensor)
			{
				case WmrSensorType.SensorEnum.NoLogging:
				case WmrSensorType.SensorEnum.SingleChannel:
				case WmrSensorType.SensorEnum.SingleChannelAlarm:
					blnReturn = blnIsFlashFireA;
					break;
				case WmrSensorType.SensorEnum.BiDirectional:
				case WmrSensorType.SensorEnum.Independant:
					// Two-channel sensors report flash fire only when both channels have it set.
					// Any sensor type not listed returns false.
					blnReturn = (!blnIsFlashFireA ? false: blnIsFlashFireB);
					break;
			} 
			
			return blnReturn;
		}
		/// <summary>
		/// Does nothing for a null config or for NoLogging. Otherwise Channels must hold at least
		/// two XiLogWMRChannelConfig entries.
		/// </summary>
		public static void SetFlashFire(ref XiLogWMRLoggerConfig a_WmrConfig, bool a_blnFlashfire)
		{
			if(a_WmrConfig != null)
				switch((WmrSensorType.SensorEnum) a_WmrConfig.SensorType)
				{
					case WmrSensorType.SensorEnum.NoLogging:
						break;
					case WmrSensorType.SensorEnum.SingleChannel:
					// Single-channel types clear channel B's flag, so only channel A carries the
					// setting.
					case WmrSensorType.SensorEnum.SingleChannelAlarm:
						((XiLogWMRChannelConfig)a_WmrConfig.Channels[0]).FlashFire = Convert.ToInt32(a_blnFlashfire);
						((XiLogWMRChannelConfig)a_WmrConfig.Channels[1]).FlashFire = Convert.ToInt32(false);
						break;
					case WmrSensorType.SensorEnum.BiDirectional:
					case WmrSensorType.SensorEnum.Independant:
						((XiLogWMRChannelConfig)a_WmrConfig.Channels[0]).FlashFire = Convert.ToInt32(a_blnFlashfire);
						((XiLogWMRChannelConfig)a_WmrConfig.Channels[1]).FlashFire = Convert.ToInt32(a_blnFlashfire);
						break;
				} 
		}


		/// <summary>
		/// Cubic metres use a multiple of 1000, while litres and any other unit use 1. For example,
		/// cubic metres with an FCAL of 2 give 1000 / 2 = 500. An FCAL of 0 yields infinity rather
		/// than an exception, because this is floating-point division.
		/// </summary>
		public static double CalculatePIRvalue(DataUnitsEnum a_enDataUnits, float a_fltFCAL)
		{
			double dblMultiple = 1;

			switch(a_enDataUnits)
			{
				case DataUnitsEnum.Litres:
					dblMultiple = 1;
					break;
				case DataUnitsEnum.CubicMetres:
					dblMultiple = 1000;
					break;
			}

			return dblMultiple / a_fltFCAL;
		}

		public static float CalculateFRMvalue(DataUnitsEnum a_enDataUnits, double a_dblFCAL)
		{
			return Convert.ToSingle(DataUnitsType.ConvertUnits(a_dblFCAL,DataUnitsEnum.KLPS, a_enDataUnits));
		}
	}
}
