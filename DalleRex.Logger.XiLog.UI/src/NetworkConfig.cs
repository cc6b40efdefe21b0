using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Valmebex.Utilities;

namespace DalleRex.Logger.XiLog.UI
{
	/// <summary>
	/// The SMS networks a logger can report to, each a name and the host number that reaches it;
	/// kept in the user's settings under [XiLogNetworks] as Network1, Network2 ... = "name,number".
	/// </summary>
	public class NetworkConfig : IEnumerable
	{
		/// <summary>One network: its name and host number.</summary>
		public class Network
		{
			public string Name;
			public string PhoneNumber;

			public override string ToString()
			{
				return Name + " (" + PhoneNumber + ")";
			}
		}

		private List<Network> m_Networks = new List<Network>();

		public NetworkConfig()
		{
			ConfigFile config = new ConfigFile();
			for (int i = 1; ; i++)
			{
				string entry = config.GetString("XiLogNetworks", "Network" + i, "");
				int comma = entry.LastIndexOf(',');
				if (comma < 0)
					break;
				Network network = new Network();
				network.Name = entry.Substring(0, comma).Trim();
				network.PhoneNumber = entry.Substring(comma + 1).Trim();
				m_Networks.Add(network);
			}
		}

		/// <summary>The networks whose host number is the number (only its digits count).</summary>
		public Network[] FindByNumber(string number)
		{
			string digits = Regex.Replace(number ?? "", "[^0-9]", "");
			return m_Networks.FindAll(delegate(Network n) { return digits.Length > 0 && Regex.Replace(n.PhoneNumber, "[^0-9]", "") == digits; }).ToArray();
		}

		public IEnumerator GetEnumerator()
		{
			return m_Networks.GetEnumerator();
		}
	}
}
