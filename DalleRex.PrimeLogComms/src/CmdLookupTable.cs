/*
 * Reads and writes one section of a conversion table made of 32 unsigned 16-bit entries. Both
 * requests carry the section number at offset 4, and a set request also carries the entries after
 * it. Decode reads the section number at byte 3 and then the 32 entries.
 */
using System;

namespace DalleRex.PrimeLogComms
{
	public class CmdLookupTable : Command
	{
		private const int LookupSize = 32;
		public CmdLookupTable() : base(CommandByte.Read_Conversion_Table,CommandByte.Set_Conversion_Table)
		{
			readcommandLength = 4;
			setcommandLength = 68;
		}
		public uint Section
		{
			get
			{
				return m_intSection;
			}
			set
			{
				m_intSection = value;
			}
		}
		public ushort[] Lookup
		{
			get
			{
				return m_shtLookup;
			}
			set
			{
				m_shtLookup = value;
			}
		}
		internal override byte[] SetCommand(CmdAddress commandAdd) 
		{
			// The section byte goes at index 4, as in the read frame.
			int i = 4;

			// Convert.ToByte throws OverflowException for a section above 255. The number of
			// entries written follows the array's length, which the Lookup setter does not check.
			SetByte(i++,Convert.ToByte(m_intSection));
			for (int j=0;j<m_shtLookup.Length;j++)
			{
				UIntToByte(ref i, m_shtLookup[j]);
			}
			return base.SetCommand (commandAdd);
		}

		public override RxTx.LoggerResponse Decode(byte [] receivebuffer,bool blnRead)
		{
			int i = 3;
			RxTx.LoggerResponse enuError;

			enuError = base.Decode(receivebuffer,blnRead);
			if (enuError == RxTx.LoggerResponse.RESPONSE_NO_ERROR)
			{
				if (blnRead)
				{
					// The section number is at byte 3 and the entries are at 4–67, so a reply
					// needs at least 68 bytes.
					m_intSection = Convert.ToUInt32(receivebuffer[i++]);
					for (int j=0;j<LookupSize;j++)
					{
						m_shtLookup[j]=BitConverter.ToUInt16(receivebuffer,i);
						i+=2;
					}
				}
			}
			return enuError;
		}
		internal override byte[] ReadCommand(CmdAddress commandAdd)
		{
			
			
			SetByte(4,Convert.ToByte(m_intSection));
			return (base.ReadCommand(commandAdd));
		}

		private uint m_intSection;
		/// <summary>
		/// The Lookup getter returns this same array, so Decode's writes are visible through it.
		/// </summary>
		private ushort[] m_shtLookup = new ushort[LookupSize];
	}
}
