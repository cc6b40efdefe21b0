using System.Net.NetworkInformation;

namespace Valmebex.Utilities
{
	/// <summary>
	/// The dial-up (RAS) connection used before reaching the Internet. There is no Windows RAS
	/// under Mono: the connection is whatever network the machine has, so Connect dials nothing
	/// and IsConnected tells whether a network is up.
	/// </summary>
	public class RASDisplay
	{
		private bool m_Connected;

		public bool IsConnected { get { return m_Connected && NetworkInterface.GetIsNetworkAvailable(); } }

		public void Connect()
		{
			m_Connected = true;
		}

		public void Disconnect()
		{
			m_Connected = false;
		}
	}
}
