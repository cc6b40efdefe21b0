// Stand-in for the GSM modem SMS service and its client library (Valmebex.ATSMS.Remote) that
// 001 talks to. Run as a program (`mono Valmebex.ATSMS.Remote.exe [port]`, port 8082 unless
// given) it is the service: ServerPortal on tcp://127.0.0.1:<port>/ATSMS keeps every message sent
// through it ("sent <number> <text>" on stdout), simulates the modem (state, signal, network,
// port) and delivers each line "<number> <text>" read from stdin as an incoming SMS (a text of 280
// or more hex digits as a binary SMS of those bytes, as a logger's report comes). The rest is
// the client side: SMSClient reaches the service by .NET Remoting and raises its events (asking
// the service every second whether it is still there: once it is gone, Connected turns false and
// Disconnected is raised), and
// SMSMessagesCtrl is a plain viewer (a list per page, sort by column, status from the context menu).
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Tcp;
using System.Runtime.Serialization.Formatters;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using Valmebex.ATSMS.Remote.Client;
using Valmebex.ATSMS.Remote.SMS;
using Valmebex.ATSMS.Remote.ServerProperties;

namespace Valmebex.ATSMS.Remote.SMS
{
	/// <summary>One SMS kept by the service.</summary>
	[Serializable]
	public class ATSMSMessage
	{
		public enum MessageType { Received, Sent }
		public enum MessageStatus { Received, Sent, Processed, Archived }

		public string ID { get; set; }
		public MessageType Type { get; set; }
		public MessageStatus Status { get; set; }
		public string PhoneNumber { get; set; }
		public string Message { get; set; }
		public DateTime DateTime { get; set; }
		public bool IsBinary { get; set; }
		public string LoggerType { get; set; }

		/// <summary>The bytes of a binary SMS, which is kept (and shown) as the hex text of its bytes.</summary>
		public byte[] GetBinaryMessage()
		{
			if (IsBinary)
				return Enumerable.Range(0, Message.Length / 2).Select(i => Convert.ToByte(Message.Substring(i * 2, 2), 16)).ToArray();
			return System.Text.Encoding.Default.GetBytes(Message);
		}
	}
}

namespace Valmebex.ATSMS.Remote.ServerProperties
{
	/// <summary>The simulated modem's settings: on or off, and the port it is on.</summary>
	[Serializable]
	public class ModemProperties
	{
		public bool Enabled { get; set; }
		public string Port { get; set; }

		public string[] GetPortNames()
		{
			return new string[] { "COM1", "COM2", "COM3", "COM4" };
		}
	}
}

namespace Valmebex.ATSMS.Remote
{
	public delegate void SignalStrengthChangedHandler(float strength);
	public delegate void ModemStatusChangedHandler(string status);
	public delegate void NetworOperatorChangedHandler(string operatorName);
	public delegate void RegistrationStatusChangedHandler(string status, bool isRegistered);
	public delegate void SMSMessageHandler(ATSMSMessage.MessageType type, ATSMSMessage message);
	public delegate void SMSStatusChangedHandler(ATSMSMessage.MessageType type, List<ATSMSMessage> messages, ATSMSMessage.MessageStatus status);
	public delegate void ArchiveSMSMessageHandler(string fileName, ATSMSMessage.MessageType type, ATSMSMessage message);

	/// <summary>One page of a message list: its type, page number and size, and sort order.</summary>
	[Serializable]
	public class PageInfo
	{
		public enum SortBy { DateTime, PhoneNumber, Message, Status, LoggerType }

		public PageInfo(ATSMSMessage.MessageType type, int page, int pageSize, SortBy sort, bool ascending)
		{
			Type = type;
			Page = page;
			PageSize = pageSize;
			Sort = sort;
			Ascending = ascending;
		}

		public ATSMSMessage.MessageType Type { get; private set; }
		public int Page { get; private set; }
		public int PageSize { get; private set; }
		public SortBy Sort { get; private set; }
		public bool Ascending { get; private set; }
	}

	/// <summary>The service: its messages, its modem and the clients listening to it.</summary>
	public class ServerPortal : MarshalByRefObject
	{
		private List<ATSMSMessage> m_Messages = new List<ATSMSMessage>();
		private ModemProperties m_Modem = new ModemProperties { Enabled = true, Port = "COM1" };
		private List<SMSClient.Sink> m_Sinks = new List<SMSClient.Sink>();
		private BlockingCollection<Action> m_Pushes = new BlockingCollection<Action>();
		private int m_Fetches;

		public ServerPortal()
		{
			// One thread hands the events to the clients, in the order they happened.
			Thread thread = new Thread(delegate() { foreach (Action push in m_Pushes.GetConsumingEnumerable()) push(); });
			thread.IsBackground = true;
			thread.Start();
		}

		public override object InitializeLifetimeService()
		{
			return null;
		}

		/// <summary>Serves a new service on 127.0.0.1 at the port.</summary>
		public static ServerPortal Host(int port)
		{
			ChannelServices.RegisterChannel(Channel("atsms-service", port), false);
			ServerPortal portal = new ServerPortal();
			RemotingServices.Marshal(portal, "ATSMS");
			return portal;
		}

		internal static TcpChannel Channel(string name, int port)
		{
			Hashtable properties = new Hashtable { { "name", name }, { "port", port }, { "bindTo", "127.0.0.1" }, { "machineName", "127.0.0.1" } };
			return new TcpChannel(properties, new BinaryClientFormatterSinkProvider(), new BinaryServerFormatterSinkProvider { TypeFilterLevel = TypeFilterLevel.Full });
		}

		public static void Main(string[] args)
		{
			ServerPortal portal = Host(args.Length > 0 ? int.Parse(args[0]) : 8082);
			Console.WriteLine("ready");
			string line;
			while ((line = Console.ReadLine()) != null)
			{
				int space = line.IndexOf(' ');
				if (space > 0)
					portal.Receive(line.Substring(0, space), line.Substring(space + 1));
			}
			Thread.Sleep(Timeout.Infinite);
		}

		/// <summary>What the service holds, newest last.</summary>
		public List<ATSMSMessage> Messages
		{
			get { lock (m_Messages) return new List<ATSMSMessage>(m_Messages); }
		}

		/// <summary>How many pages of messages it has served.</summary>
		public int Fetches { get { return m_Fetches; } }

		public float SignalStrength { get { return m_Modem.Enabled ? 67 : 0; } }
		public string NetworkOperator { get { return m_Modem.Enabled ? "Stand-in network" : ""; } }
		public string RegistrationStatus { get { return m_Modem.Enabled ? "Registered" : "Not registered"; } }
		public bool IsRegistered { get { return m_Modem.Enabled; } }
		public string ModemStatus { get { return m_Modem.Enabled ? "Connected" : "Disconnected"; } }

		/// <summary>An SMS arriving at the modem.</summary>
		public ATSMSMessage Receive(string phoneNumber, string text)
		{
			return Add(ATSMSMessage.MessageType.Received, ATSMSMessage.MessageStatus.Received, phoneNumber, text, "");
		}

		public void SendSMS(string countryCode, string text, string phoneNumber, string loggerType)
		{
			Console.WriteLine("sent {0} {1}", phoneNumber, text);
			Add(ATSMSMessage.MessageType.Sent, ATSMSMessage.MessageStatus.Sent, phoneNumber, text, loggerType);
		}

		private ATSMSMessage Add(ATSMSMessage.MessageType type, ATSMSMessage.MessageStatus status, string phoneNumber, string text, string loggerType)
		{
			ATSMSMessage message;
			lock (m_Messages)
			{
				message = new ATSMSMessage { ID = (m_Messages.Count + 1).ToString(), Type = type, Status = status, PhoneNumber = phoneNumber, Message = text, DateTime = DateTime.Now, LoggerType = loggerType,
					IsBinary = type == ATSMSMessage.MessageType.Received && text.Length >= 280 && text.All(Uri.IsHexDigit) };
				m_Messages.Add(message);
			}
			Notify(delegate(SMSClient.Sink sink) { sink.Message(type, message); });
			return message;
		}

		/// <summary>
		/// The page of messages of the page's type that the query (an XPath test on a message's
		/// LoggerType, Status, PhoneNumber and Message; empty for all) lets through, and how many
		/// there are in all.
		/// </summary>
		public List<ATSMSMessage> GetMessages(PageInfo page, string query, out int total)
		{
			Func<ATSMSMessage, IComparable>[] keys = { m => m.DateTime, m => m.PhoneNumber, m => m.Message, m => m.Status, m => m.LoggerType };
			List<ATSMSMessage> found = Messages.Where(m => m.Type == page.Type && Matches(m, query)).ToList();
			found = (page.Ascending ? found.OrderBy(keys[(int)page.Sort]) : found.OrderByDescending(keys[(int)page.Sort])).ToList();
			total = found.Count;
			Interlocked.Increment(ref m_Fetches);
			return found.Skip((page.Page - 1) * page.PageSize).Take(page.PageSize).ToList();
		}

		private static bool Matches(ATSMSMessage message, string query)
		{
			if (query.Length == 0)
				return true;
			XmlDocument document = new XmlDocument();
			XmlElement sms = (XmlElement)document.AppendChild(document.CreateElement("SMS"));
			sms.AppendChild(document.CreateElement("LoggerType")).InnerText = message.LoggerType;
			sms.AppendChild(document.CreateElement("Status")).InnerText = message.Status.ToString();
			sms.AppendChild(document.CreateElement("PhoneNumber")).InnerText = message.PhoneNumber;
			sms.AppendChild(document.CreateElement("Message")).InnerText = message.Message;
			return (bool)sms.CreateNavigator().Evaluate("boolean(" + query + ")");
		}

		public void UpdateStatus(List<ATSMSMessage> messages, ATSMSMessage.MessageType type, ATSMSMessage.MessageStatus status)
		{
			lock (m_Messages)
			{
				foreach (ATSMSMessage message in messages)
				{
					ATSMSMessage kept = m_Messages.Find(m => m.ID == message.ID);
					kept.Status = message.Status = status;
					kept.LoggerType = message.LoggerType;
				}
			}
			Notify(delegate(SMSClient.Sink sink) { sink.StatusChanged(type, messages, status); });
		}

		public object GetProperties(Type type)
		{
			return type == typeof(ModemProperties) ? m_Modem : null;
		}

		public void SaveProperties(object properties)
		{
			m_Modem = (ModemProperties)properties;
			Console.WriteLine("modem {0} on {1}", m_Modem.Enabled ? "on" : "off", m_Modem.Port);
			Notify(delegate(SMSClient.Sink sink) { sink.ModemChanged(SignalStrength, NetworkOperator, RegistrationStatus, IsRegistered, ModemStatus); });
		}

		public void AddListener(SMSClient.Sink sink)
		{
			lock (m_Sinks) m_Sinks.Add(sink);
		}

		public void RemoveListener(SMSClient.Sink sink)
		{
			// By reference: Equals on the proxy of a client that is gone would call it and throw.
			lock (m_Sinks) m_Sinks.RemoveAll(s => ReferenceEquals(s, sink));
		}

		/// <summary>Queues an event for every listening client; a client that cannot be reached is dropped.</summary>
		private void Notify(Action<SMSClient.Sink> push)
		{
			lock (m_Sinks)
			{
				foreach (SMSClient.Sink sink in m_Sinks)
				{
					SMSClient.Sink target = sink;
					m_Pushes.Add(delegate() { try { push(target); } catch (Exception) { RemoveListener(target); } });
				}
			}
		}
	}
}

namespace Valmebex.ATSMS.Remote.Client
{
	/// <summary>A connection to the service at tcp://server:port/ATSMS, raising its events.</summary>
	public class SMSClient : IDisposable
	{
		public delegate void SMSMessagesHandler(ATSMSMessage.MessageType type, List<ATSMSMessage> messages, int total);
		public delegate void DisconnectedHandler();

		private static TcpChannel m_Channel;
		private string m_Url;
		private ServerPortal m_Server;
		private Sink m_Sink;
		private bool m_Connected;
		private System.Threading.Timer m_Watch;

		public event SignalStrengthChangedHandler SignalStrengthChanged;
		public event SMSMessageHandler SMSMessage;
		public event SMSMessagesHandler SMSMessages;
		public event DisconnectedHandler Disconnected;
		public event SMSStatusChangedHandler SMSStatusChanged;
		public event ModemStatusChangedHandler ModemStatusChanged;
		public event NetworOperatorChangedHandler NetworkOperatorChanged;
		public event RegistrationStatusChangedHandler RegistrationStatusChanged;
		public event ArchiveSMSMessageHandler ArchivedSMSMessage;

		public SMSClient(string server, int port, string name)
		{
			m_Url = string.Format("tcp://{0}:{1}/ATSMS", server, port);
		}

		public bool Connected { get { return m_Connected; } }
		public ServerPortal Server { get { return m_Server; } }
		public float SignalStrength { get { return m_Server.SignalStrength; } }
		public string NetworkOperator { get { return m_Server.NetworkOperator; } }
		public string RegistrationStatus { get { return m_Server.RegistrationStatus; } }
		public bool IsRegistered { get { return m_Server.IsRegistered; } }
		public string ModemStatus { get { return m_Server.ModemStatus; } }

		/// <summary>The viewer's pages: received and sent messages, newest first.</summary>
		public List<PageInfo> LoadPageInfo(string application, bool archive)
		{
			return new List<PageInfo> { new PageInfo(ATSMSMessage.MessageType.Received, 1, 100, PageInfo.SortBy.DateTime, false), new PageInfo(ATSMSMessage.MessageType.Sent, 1, 100, PageInfo.SortBy.DateTime, false) };
		}

		/// <summary>Connects and starts listening; throws when the service cannot be reached.</summary>
		public void CreateRemoteObjects()
		{
			lock (typeof(SMSClient))
			{
				if (m_Channel == null)
				{
					m_Channel = ServerPortal.Channel("atsms-client", 0);
					ChannelServices.RegisterChannel(m_Channel, false);
				}
			}
			m_Server = (ServerPortal)Activator.GetObject(typeof(ServerPortal), m_Url);
			m_Sink = new Sink(this);
			m_Server.AddListener(m_Sink);
			m_Connected = true;
			m_Watch = new System.Threading.Timer(Watch, null, 1000, Timeout.Infinite);
		}

		/// <summary>Asks the service for its modem state; when it cannot be reached, the client lets go of it and says so.</summary>
		private void Watch(object state)
		{
			try
			{
				string status = m_Server.ModemStatus;
				m_Watch.Change(1000, Timeout.Infinite);
			}
			catch (Exception)
			{
				if (!m_Connected)
					return;
				ReleaseRemoteObjects();
				if (Disconnected != null)
					Disconnected();
			}
		}

		public void ReleaseRemoteObjects()
		{
			if (m_Connected)
			{
				m_Connected = false;
				m_Watch.Dispose();
				try { m_Server.RemoveListener(m_Sink); } catch (Exception) { }
				RemotingServices.Disconnect(m_Sink);
			}
		}

		public void Dispose()
		{
			ReleaseRemoteObjects();
		}

		/// <summary>Asks for a page; it arrives through SMSMessages.</summary>
		public void GetMessages(PageInfo page, string query)
		{
			ThreadPool.QueueUserWorkItem(delegate(object state)
			{
				int total;
				List<ATSMSMessage> messages = m_Server.GetMessages(page, query, out total);
				if (SMSMessages != null)
					SMSMessages(page.Type, messages, total);
			});
		}

		public List<ATSMSMessage> GetMessagesSync(PageInfo page, string query)
		{
			int total;
			return m_Server.GetMessages(page, query, out total);
		}

		public void SendSMS(string countryCode, string message, string phoneNumber, string loggerType)
		{
			m_Server.SendSMS(countryCode, message, phoneNumber, loggerType);
		}

		public void UpdateSMSMessageStatus(List<ATSMSMessage> messages, ATSMSMessage.MessageType type, ATSMSMessage.MessageStatus status)
		{
			m_Server.UpdateStatus(messages, type, status);
		}

		/// <summary>The service keeps no archive files: the status is set on the message it holds.</summary>
		public void UpdateArchiveSMSMessageStatus(string fileName, List<ATSMSMessage> messages, ATSMSMessage.MessageType type, ATSMSMessage.MessageStatus status)
		{
			m_Server.UpdateStatus(messages, type, status);
		}

		/// <summary>The service's settings of the type; null once the service is gone.</summary>
		public object GetProperties(Type type)
		{
			return m_Connected ? m_Server.GetProperties(type) : null;
		}

		public void SaveProperties(object properties)
		{
			m_Server.SaveProperties(properties);
		}

		/// <summary>The client's end that the service calls back.</summary>
		public class Sink : MarshalByRefObject
		{
			private SMSClient m_Client;

			public Sink(SMSClient client)
			{
				m_Client = client;
			}

			public override object InitializeLifetimeService()
			{
				return null;
			}

			public void Message(ATSMSMessage.MessageType type, ATSMSMessage message)
			{
				if (m_Client.SMSMessage != null)
					m_Client.SMSMessage(type, message);
			}

			public void StatusChanged(ATSMSMessage.MessageType type, List<ATSMSMessage> messages, ATSMSMessage.MessageStatus status)
			{
				if (m_Client.SMSStatusChanged != null)
					m_Client.SMSStatusChanged(type, messages, status);
			}

			public void ModemChanged(float signal, string network, string registration, bool isRegistered, string modemStatus)
			{
				if (m_Client.SignalStrengthChanged != null)
					m_Client.SignalStrengthChanged(signal);
				if (m_Client.NetworkOperatorChanged != null)
					m_Client.NetworkOperatorChanged(network);
				if (m_Client.RegistrationStatusChanged != null)
					m_Client.RegistrationStatusChanged(registration, isRegistered);
				if (m_Client.ModemStatusChanged != null)
					m_Client.ModemStatusChanged(modemStatus);
			}
		}
	}
}

namespace Valmebex.ATSMS.Remote.Common
{
	/// <summary>The list of one page's messages.</summary>
	public class SMSMessagesQueCtrl : ListView
	{
		public delegate void StatusChangedHandler(List<ATSMSMessage> messages, ATSMSMessage.MessageType type, ATSMSMessage.MessageStatus newStatus);

		public SMSMessagesQueCtrl(PageInfo page)
		{
			Page = page;
			View = View.Details;
			FullRowSelect = true;
			Dock = DockStyle.Fill;
			foreach (string column in new string[] { "Date", "Phone number", "Message", "Status", "Logger type" })
				Columns.Add(column, 130);
		}

		public PageInfo Page { get; set; }

		public void Put(ATSMSMessage message)
		{
			ListViewItem item = new ListViewItem(new string[] { message.DateTime.ToString(), message.PhoneNumber, message.Message, message.Status.ToString(), message.LoggerType });
			item.Name = message.ID;
			item.Tag = message;
			int index = Items.IndexOfKey(message.ID);
			if (index >= 0)
				Items[index] = item;
			else
				Items.Insert(Page.Ascending ? Items.Count : 0, item);
		}

		public void SetStatus(List<ATSMSMessage> messages, ATSMSMessage.MessageStatus status)
		{
			foreach (ATSMSMessage message in messages)
			{
				int index = Items.IndexOfKey(message.ID);
				if (index >= 0)
					Items[index].SubItems[3].Text = status.ToString();
			}
		}
	}

	/// <summary>The message viewer: a tab for each page.</summary>
	public class SMSMessagesCtrl : UserControl
	{
		public delegate void ReSortMessagesHandler(PageInfo page);

		private TabControl m_Tabs = new TabControl();

		public event ReSortMessagesHandler ReSortMessages;
		public event SMSMessagesQueCtrl.StatusChangedHandler StatusChanged;

		public SMSMessagesCtrl()
		{
			m_Tabs.Dock = DockStyle.Fill;
			Controls.Add(m_Tabs);
		}

		public SMSClient Client { get; set; }
		public bool ShowArchiveOption { get; set; }

		public void Init(List<PageInfo> pages)
		{
			foreach (PageInfo page in pages)
			{
				SMSMessagesQueCtrl list = new SMSMessagesQueCtrl(page);
				list.ColumnClick += List_ColumnClick;
				list.ContextMenuStrip = new ContextMenuStrip();
				foreach (ATSMSMessage.MessageStatus status in Enum.GetValues(typeof(ATSMSMessage.MessageStatus)))
				{
					ATSMSMessage.MessageStatus newStatus = status;
					list.ContextMenuStrip.Items.Add(status.ToString(), null, delegate { OnStatusChanged(list, newStatus); });
				}
				TabPage tab = new TabPage(page.Type.ToString());
				tab.Controls.Add(list);
				m_Tabs.TabPages.Add(tab);
			}
		}

		/// <summary>The list of the page of that type.</summary>
		public SMSMessagesQueCtrl List(ATSMSMessage.MessageType type)
		{
			foreach (TabPage tab in m_Tabs.TabPages)
				if (((SMSMessagesQueCtrl)tab.Controls[0]).Page.Type == type)
					return (SMSMessagesQueCtrl)tab.Controls[0];
			return null;
		}

		public void ProcessAll(ATSMSMessage.MessageType type, List<ATSMSMessage> messages, int total)
		{
			OnUI(delegate
			{
				SMSMessagesQueCtrl list = List(type);
				list.Items.Clear();
				foreach (ATSMSMessage message in messages)
					list.Put(message);
				list.Parent.Text = string.Format("{0} ({1})", type, total);
			});
		}

		public void ProcessIndividual(ATSMSMessage.MessageType type, ATSMSMessage message)
		{
			OnUI(delegate { List(type).Put(message); });
		}

		public void UpdateStatus(ATSMSMessage.MessageType type, List<ATSMSMessage> messages, ATSMSMessage.MessageStatus status)
		{
			OnUI(delegate { List(type).SetStatus(messages, status); });
		}

		/// <summary>Events come from the service's threads; the lists are changed on the control's own.</summary>
		private void OnUI(MethodInvoker change)
		{
			if (InvokeRequired)
				BeginInvoke(change);
			else
				change();
		}

		private void List_ColumnClick(object sender, ColumnClickEventArgs e)
		{
			SMSMessagesQueCtrl list = (SMSMessagesQueCtrl)sender;
			PageInfo.SortBy sort = (PageInfo.SortBy)e.Column;
			list.Page = new PageInfo(list.Page.Type, 1, list.Page.PageSize, sort, list.Page.Sort == sort ? !list.Page.Ascending : true);
			if (ReSortMessages != null)
				ReSortMessages(list.Page);
		}

		private void OnStatusChanged(SMSMessagesQueCtrl list, ATSMSMessage.MessageStatus status)
		{
			List<ATSMSMessage> messages = new List<ATSMSMessage>();
			foreach (ListViewItem item in list.SelectedItems)
				messages.Add((ATSMSMessage)item.Tag);
			if (StatusChanged != null && messages.Count > 0)
				StatusChanged(messages, list.Page.Type, status);
		}
	}
}
