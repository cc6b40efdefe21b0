using System;

namespace DalleRex.PrimeLogComms
{
	/// <summary>
	/// Host block of one analogue input (HOST_ANALOGUE1/2): its sensor and what it is used for:
	/// [0] sensor type, [1] sensor config, [2] application, [3] internal sensor, [4] sensor index,
	/// [5] measurement type, [6..9] units index of the four logging functions, then floats: PCAL
	/// [10], range [14], offset [18], ground level [22], amplifier gain [26], non-linearity [30],
	/// minimum scale [34], full scale [38]; then gain [42..43], impedance [44..45] and offset
	/// [46..47] of a current or voltage input, and the number of application values [48] that
	/// follow in the conversion table (see CmdLookupTable), [49] 1 when the input is in use.
	/// </summary>
	public class CmdHostAnalogueChannel : CmdHostInfo
	{
		public byte SensorType;
		public byte SensorConfig;
		public byte Application;
		public bool Internal;
		public byte SensorIndex;
		public byte MeasurementType;
		public byte[] UnitsIndex = new byte[4];
		public float PCAL;
		public float Range;
		public float Offset;
		public float GroundLevel;
		public float AmpGain;
		public float NonLinear;
		public float MinScale;
		public float FullScale;
		public ushort InputGain;
		public ushort InputImpedance;
		public ushort InputOffset;
		public byte ApplicationValues;
		public bool Available;

		/// <summary>The block of analogue input 0 (A1) or 1 (A2).</summary>
		public CmdHostAnalogueChannel(int analogueIndex)
		{
			Index = analogueIndex == 0 ? enHostBlock.HOST_ANALOGUE1 : enHostBlock.HOST_ANALOGUE2;
		}

		internal override byte[] SetCommand(CmdAddress commandAdd)
		{
			ResetObject();
			m_bytData[0] = SensorType;
			m_bytData[1] = SensorConfig;
			m_bytData[2] = Application;
			m_bytData[3] = (byte)(Internal ? 1 : 0);
			m_bytData[4] = SensorIndex;
			m_bytData[5] = MeasurementType;
			Array.Copy(UnitsIndex, 0, m_bytData, 6, UnitsIndex.Length);
			float[] values = { PCAL, Range, Offset, GroundLevel, AmpGain, NonLinear, MinScale, FullScale };
			for (int i = 0; i < values.Length; i++)
				Array.Copy(BitConverter.GetBytes(values[i]), 0, m_bytData, 10 + 4 * i, 4);
			Array.Copy(BitConverter.GetBytes(InputGain), 0, m_bytData, 42, 2);
			Array.Copy(BitConverter.GetBytes(InputImpedance), 0, m_bytData, 44, 2);
			Array.Copy(BitConverter.GetBytes(InputOffset), 0, m_bytData, 46, 2);
			m_bytData[48] = ApplicationValues;
			m_bytData[49] = (byte)(Available ? 1 : 0);
			return base.SetCommand(commandAdd);
		}

		public override RxTx.LoggerResponse Decode(byte[] receivebuffer, bool blnRead)
		{
			RxTx.LoggerResponse result = base.Decode(receivebuffer, blnRead);
			if (result == RxTx.LoggerResponse.NoError && blnRead)
			{
				SensorType = m_bytData[0];
				SensorConfig = m_bytData[1];
				Application = m_bytData[2];
				Internal = m_bytData[3] != 0;
				SensorIndex = m_bytData[4];
				MeasurementType = m_bytData[5];
				Array.Copy(m_bytData, 6, UnitsIndex, 0, UnitsIndex.Length);
				PCAL = BitConverter.ToSingle(m_bytData, 10);
				Range = BitConverter.ToSingle(m_bytData, 14);
				Offset = BitConverter.ToSingle(m_bytData, 18);
				GroundLevel = BitConverter.ToSingle(m_bytData, 22);
				AmpGain = BitConverter.ToSingle(m_bytData, 26);
				NonLinear = BitConverter.ToSingle(m_bytData, 30);
				MinScale = BitConverter.ToSingle(m_bytData, 34);
				FullScale = BitConverter.ToSingle(m_bytData, 38);
				InputGain = BitConverter.ToUInt16(m_bytData, 42);
				InputImpedance = BitConverter.ToUInt16(m_bytData, 44);
				InputOffset = BitConverter.ToUInt16(m_bytData, 46);
				ApplicationValues = m_bytData[48];
				Available = m_bytData[49] != 0;
			}
			return result;
		}
	}
}
