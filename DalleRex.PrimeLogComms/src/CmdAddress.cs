/*
 * Builds the 16-bit address word for a command. Init packs a 3-bit slave number, one spare bit and
 * a 12-bit master value into PackedValues, and UpdateWordByte merges that with the two address
 * bytes into Word. SetSlave then rewrites only the low four bits of both from the Slave property,
 * so Slave must be assigned before it is called.
 */
using System;

namespace DalleRex.PrimeLogComms {
	public class CmdAddress
	{
		public CmdAddress()
		{
			m_untWord = 0;
		}
		public ushort PackedValues
		{
			get
			{
				return m_untPackedValues;
			}
			set
			{
				m_untPackedValues = value;
			}
		}
		public ushort Word
		{
			get
			{
				return m_untWord;
			}
			set
			{
				m_untWord = value;
			}
		}
		
		public int Slave
		{
			get
			{
				return intSlave;
			}
			set
			{
				intSlave = value;
			}
		}

		public byte Zero
		{
			get
			{
				return addressZero;
			}
			set
			{
				addressZero = value;
			}
		}


		public byte One
		{
			get
			{
				return addressOne;
			}
			set
			{
				addressOne = value;
			}
		}

		/// <summary>
		/// Bits above each mask are dropped. Example: slave 5, spare 1, master 2 gives 5 | 8 | 32 =
		/// 45 (0x2D).
		/// </summary>
		public void Init(ushort slave, ushort spare, ushort master)
		{
			m_untPackedValues = 0;

			m_untPackedValues |= Convert.ToUInt16(slave & 0x7);

			m_untPackedValues |= Convert.ToUInt16(((spare & 0x1)<<3));

			m_untPackedValues |= Convert.ToUInt16(((master & 0xfff)<<4));

		}

		public void Init(ushort slave, ushort spare)
		{
			m_untPackedValues = 0;

			m_untPackedValues |= Convert.ToUInt16(slave & 0x7);

			m_untPackedValues |= Convert.ToUInt16(((spare & 0x1)<<3));
		}
		public void UpdateWordByte() 
		{
			// Zero fills the low byte and One the high byte. The packed values are then ORed over
			// both, so overlapping bits are merged rather than replaced.
			Word = addressZero;
			Word |=Convert.ToUInt16(addressOne<<8);
			Word |=m_untPackedValues;
		}

		public void SetSlave()
		{
			// The 0xFFF0 mask also clears the spare bit, and only the slave bits are written back.
			m_untPackedValues &= 0xFFF0;
			m_untPackedValues |= Convert.ToUInt16(intSlave & 0x7);
			Word &= 0xFFF0;
			Word |= m_untPackedValues;
		}

		public ushort m_untPackedValues;
		public ushort m_untWord;

		private int intSlave;
		private byte addressZero;
		private byte addressOne;
		

	}
}
