namespace DalleRex.PrimeLogComms
{
	/// <summary>
	/// Host block HOST_SITE: the site name [0..29], the logger's own phone number [30..49], at
	/// [50] 1 when the configuration was written by this program, and at [51..54] when the
	/// logger's data was last read back (Julian seconds).
	/// </summary>
	public class CmdHostSite : CmdHostInfo
	{
		private string m_strSiteName = "";
		private string m_strPhoneNumber = "";
		private bool m_blnNewConfig;
		private uint m_untLastRead;

		public CmdHostSite()
		{
			Index = enHostBlock.HOST_SITE;
		}

		public string SiteName { get { return m_strSiteName; } set { m_strSiteName = value ?? ""; } }
		public string PhoneNumber { get { return m_strPhoneNumber; } set { m_strPhoneNumber = value ?? ""; } }
		public bool NewConfig { get { return m_blnNewConfig; } set { m_blnNewConfig = value; } }
		public uint LastRead { get { return m_untLastRead; } set { m_untLastRead = value; } }

		internal override byte[] SetCommand(CmdAddress commandAdd)
		{
			ResetObject();
			StringToByteArray(m_strSiteName, 0, 29);
			StringToByteArray(m_strPhoneNumber, 30, 49);
			m_bytData[50] = (byte)(m_blnNewConfig ? 1 : 0);
			System.Array.Copy(System.BitConverter.GetBytes(m_untLastRead), 0, m_bytData, 51, 4);
			return base.SetCommand(commandAdd);
		}

		public override RxTx.LoggerResponse Decode(byte[] receivebuffer, bool blnRead)
		{
			RxTx.LoggerResponse result = base.Decode(receivebuffer, blnRead);
			if (result == RxTx.LoggerResponse.NoError && blnRead)
			{
				m_strSiteName = ByteArrayToString(0, 29);
				m_strPhoneNumber = ByteArrayToString(30, 49);
				m_blnNewConfig = m_bytData[50] != 0;
				m_untLastRead = System.BitConverter.ToUInt32(m_bytData, 51);
			}
			return result;
		}
	}
}
