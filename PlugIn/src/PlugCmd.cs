namespace DalleRex.PlugIn
{
	/// <summary>
	/// A command routed by the host. The command name is kept in lower case, as every receiver
	/// compares it with lower-case names.
	/// </summary>
	public class PlugCmd
	{
		private IPlugBI m_Source;
		private string m_TargetID;
		private string m_Cmd;
		private object m_ArgIn;
		private object m_ArgOut;
		private IPlugBI m_DestPlug;

		public PlugCmd(IPlugBI source, string targetID, string cmd, object argIn)
		{
			m_Source = source;
			m_TargetID = targetID;
			m_Cmd = cmd == null ? null : cmd.ToLowerInvariant();
			m_ArgIn = argIn;
		}

		public string Cmd { get { return m_Cmd; } }
		public string TargetID { get { return m_TargetID; } }
		public object ArgIn { get { return m_ArgIn; } }

		public object ArgOut
		{
			get { return m_ArgOut; }
			set { m_ArgOut = value; }
		}

		public IPlugBI DestPlug
		{
			get { return m_DestPlug; }
			set { m_DestPlug = value; }
		}

		public PlugCmd Clone()
		{
			PlugCmd clone = new PlugCmd(m_Source, m_TargetID, m_Cmd, m_ArgIn);
			clone.m_ArgOut = m_ArgOut;
			return clone;
		}

		public override string ToString()
		{
			return string.Format("{0} -> '{1}' ({2})", m_Cmd, m_TargetID, m_Source == null ? "" : m_Source.PlugID);
		}
	}
}
