using System;

namespace DalleRex.PrimeLogComms
{
	/// <summary>
	/// Host block of one digital input (HOST_DIGITAL1A..2B): what the input is used for and the
	/// settings of that use, kept in the block's 60 bytes:
	/// [0] application, [1] sensor type, [2] sensor config, [3..4] flow meter sensor number,
	/// [5..8] FCAL (pulses per litre), [9..12] sample period (s), [13..20] flow total index,
	/// [21] low flows, [22] FCAL units shown, [23..26] pump flow rate (m3/s), [27] pump flow rate
	/// units, [28] active high, [29..32] rain height per tip (mm), [33..34] M1, [35..36] C1,
	/// [37] measurement type, [38..41] units index of the four logging functions, [42] 1 when the
	/// input is in use.
	/// </summary>
	public class CmdHostDigitalInfo : CmdHostInfo
	{
		/// <summary>What a digital input is used for. Other spellings of a use are equal members.</summary>
		public enum enDigApp
		{
			Undefined = 0,
			FlowMeter = 1,
			RainGauge = 2,
			Pump = 3,
			OverflowSensor = 4,
			Depth = 5,
			On = 6,

			Total = FlowMeter,
			enDigApp_FlowMeter_Pulse = FlowMeter,
			enDigApp_RainGauge = RainGauge,
			DApp_RainGauge = RainGauge,
			enDigApp_Pump = Pump,
			DApp_Pump = Pump,
			enDigApp_Overflow = OverflowSensor,
			DApp_Overflow = OverflowSensor
		}

		public enDigApp Application;
		public byte SensorType;
		public byte SensorConfig;
		public ushort SensorNumber;
		public float FCAL;
		public uint SamplePeriod;
		public double FlowTotalIndex;
		public bool LowFlows;
		public byte FCALUnits;
		public float FlowRate;
		public byte FlowRateUnits;
		public bool ActiveHigh;
		public float HeightPerTip;
		public ushort M1;
		public ushort C1;
		public byte MeasurementType;
		public byte[] UnitsIndex = new byte[4];
		public bool Available;

		/// <summary>The block of the digital input at the logger's channel index (0 = 1a, 1 = 1b, 3 = 2a, 4 = 2b).</summary>
		public CmdHostDigitalInfo(int channelIndex)
		{
			Index = (enHostBlock)((int)enHostBlock.HOST_DIGITAL1A + channelIndex);
		}

		internal override byte[] SetCommand(CmdAddress commandAdd)
		{
			ResetObject();
			m_bytData[0] = (byte)Application;
			m_bytData[1] = SensorType;
			m_bytData[2] = SensorConfig;
			Put(3, BitConverter.GetBytes(SensorNumber));
			Put(5, BitConverter.GetBytes(FCAL));
			Put(9, BitConverter.GetBytes(SamplePeriod));
			Put(13, BitConverter.GetBytes(FlowTotalIndex));
			m_bytData[21] = (byte)(LowFlows ? 1 : 0);
			m_bytData[22] = FCALUnits;
			Put(23, BitConverter.GetBytes(FlowRate));
			m_bytData[27] = FlowRateUnits;
			m_bytData[28] = (byte)(ActiveHigh ? 1 : 0);
			Put(29, BitConverter.GetBytes(HeightPerTip));
			Put(33, BitConverter.GetBytes(M1));
			Put(35, BitConverter.GetBytes(C1));
			m_bytData[37] = MeasurementType;
			Put(38, UnitsIndex);
			m_bytData[42] = (byte)(Available ? 1 : 0);
			return base.SetCommand(commandAdd);
		}

		public override RxTx.LoggerResponse Decode(byte[] receivebuffer, bool blnRead)
		{
			RxTx.LoggerResponse result = base.Decode(receivebuffer, blnRead);
			if (result == RxTx.LoggerResponse.NoError && blnRead)
			{
				Application = (enDigApp)m_bytData[0];
				SensorType = m_bytData[1];
				SensorConfig = m_bytData[2];
				SensorNumber = BitConverter.ToUInt16(m_bytData, 3);
				FCAL = BitConverter.ToSingle(m_bytData, 5);
				SamplePeriod = BitConverter.ToUInt32(m_bytData, 9);
				FlowTotalIndex = BitConverter.ToDouble(m_bytData, 13);
				LowFlows = m_bytData[21] != 0;
				FCALUnits = m_bytData[22];
				FlowRate = BitConverter.ToSingle(m_bytData, 23);
				FlowRateUnits = m_bytData[27];
				ActiveHigh = m_bytData[28] != 0;
				HeightPerTip = BitConverter.ToSingle(m_bytData, 29);
				M1 = BitConverter.ToUInt16(m_bytData, 33);
				C1 = BitConverter.ToUInt16(m_bytData, 35);
				MeasurementType = m_bytData[37];
				Array.Copy(m_bytData, 38, UnitsIndex, 0, UnitsIndex.Length);
				Available = m_bytData[42] != 0;
			}
			return result;
		}

		/// <summary>Copies the bytes into the block from the offset on.</summary>
		internal void Put(int offset, byte[] bytes)
		{
			Array.Copy(bytes, 0, m_bytData, offset, bytes.Length);
		}
	}
}
