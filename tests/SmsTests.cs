using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.Remoting;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using DalleRex.PlugIn;
using QuateNex;
using Valmebex.ATSMS.Remote;
using Valmebex.ATSMS.Remote.SMS;
using Valmebex.ATSMS.Remote.ServerProperties;
using Valmebex.ATSMSServicePlugIn;
using Valmebex.SMSMessaging;
using Valmebex.SMSMessaging.Client;
using Valmebex.Utilities;
using Xunit;

namespace DalleRex.Tests
{
	/// <summary>A logger plug-in's SMS handler: claims messages matching its pattern and sends through the service.</summary>
	public class SmsHandlerPlug : FakePlug, IATSMSClient
	{
		public string Type = "TestLogger", Pattern = "^#";
		public bool Result = true, Throws;
		public List<string> Processed = new List<string>();
		public override string PlugID { get { return "Handler" + Type; } }
		public override bool Exec(PlugCmd cmd) { cmd.ArgOut = this; return cmd.Cmd == "atsmsserviceplugin"; }
		public string GetSMSType() { return Type; }
		public bool CanProcessSMSMessage(string message) { return Regex.IsMatch(message, Pattern); }
		public bool ProcessSMSMessage(string id, string phoneNumber, byte[] message, DateTime time)
		{
			Processed.Add(Encoding.ASCII.GetString(message));
			if (Throws)
				throw new InvalidOperationException("Unreadable report");
			return Result;
		}
		public event EventHandler<SendMessageEventArgs> SendMessage;

		public bool Send(string phoneNumber, string text)
		{
			SendMessageEventArgs args = new SendMessageEventArgs(new List<SendMessageEventArgs.MessageDetail> { new SendMessageEventArgs.MessageDetail { PhoneNumber = phoneNumber, Message = text } }, Type);
			SendMessage(this, args);
			return args.Success;
		}
	}

	/// <summary>A logger plug-in that answers "atsmsserviceplugin" without a handler.</summary>
	public class NoHandlerPlug : FakePlug
	{
		public override string PlugID { get { return "NoHandler"; } }
		public override bool Exec(PlugCmd cmd) { return cmd.Cmd == "atsmsserviceplugin"; }
	}

	/// <summary>The README's client listener: takes the SMS that start with "#".</summary>
	public class DemoListener : MarshalByRefObject, ISMSInterface
	{
		public BlockingCollection<string> Received = new BlockingCollection<string>();
		public string SMSType { get { return "Demo"; } }
		public bool Verify(SMSMessage sms) { return sms.Message.StartsWith("#"); }
		public void ReceiveSMS(SMSMessage sms) { Received.Add(sms.PhoneNumber + " " + sms.Message); }
		public string GetDllPath() { return ""; }
		public string GetExePath() { return ""; }
		public string GetExpressionPattern() { return "^#"; }
	}

	/// <summary>
	/// SMS: 025's remoting hub against the SMS server stand-in program, and the SMS service plug-in
	/// (001) joined to the shell's host against the modem service stand-in, hosted here on 127.0.0.1.
	/// </summary>
	[Collection("Shell")]
	public class SmsTests : IDisposable
	{
		private const int PORT = 18082;
		private static ServerPortal m_Service;
		private string m_SettingsFile = Path.Combine(ConfigFile.RoamingUserApplicationData, "Settings.xml");
		private XmlNode m_Settings;
		private SMSMessagesPlugIn m_Plug;

		public SmsTests()
		{
			m_Settings = Settings().DocumentElement["InternetSMS"];
			if (m_Service == null)
				m_Service = ServerPortal.Host(PORT);
			ConfigFile cfg = new ConfigFile();
			cfg.SetBoolean("InternetSMS", "EnableSMS", true);
			cfg.SetString("InternetSMS", "Connection", "GSM");
			cfg.SetString("InternetSMS", "SMSServiceServer", "127.0.0.1");
			cfg.SetInteger("InternetSMS", "SMSServicePort", PORT);
		}

		public void Dispose()
		{
			if (m_Plug != null)
				m_Plug.Term();
			// Only the user's [InternetSMS] settings are put back, so others' changes meanwhile stay.
			XmlDocument settings = Settings();
			settings.DocumentElement.RemoveChild(settings.DocumentElement["InternetSMS"]);
			if (m_Settings != null)
				settings.DocumentElement.AppendChild(settings.ImportNode(m_Settings, true));
			settings.Save(m_SettingsFile);
		}

		private XmlDocument Settings()
		{
			XmlDocument settings = new XmlDocument();
			settings.LoadXml(File.Exists(m_SettingsFile) ? File.ReadAllText(m_SettingsFile) : "<Settings />");
			return settings;
		}

		private static void WaitFor(Func<bool> done)
		{
			for (int i = 0; i < 200 && !done(); i++)
			{
				Application.DoEvents();
				Thread.Sleep(50);
			}
			Assert.True(done());
		}

		private bool Connected()
		{
			PlugCmd cmd = new PlugCmd(null, m_Plug.PlugID, "isconnected", null);
			m_Plug.Exec(cmd);
			return (bool)cmd.ArgOut;
		}

		/// <summary>Joins the plug-in and the handlers to the host as the program does, then broadcasts postinitall.</summary>
		private void Start(params IPlugBI[] handlers)
		{
			Singleton.Instance.Plugs.Clear();
			m_Plug = new SMSMessagesPlugIn();
			m_Plug.Host = Singleton.Instance.Host;
			foreach (IPlugBI plug in new IPlugBI[] { m_Plug }.Concat(handlers))
				Singleton.Instance.Host.Register(plug);
			Singleton.Instance.FormTop.SetupPlugInResources();
			Connect(new PlugCmd(null, "", "postinitall", null));
		}

		/// <summary>Sends a command that (re)starts the plug-in, then waits until it is connected and has fetched the messages left waiting.</summary>
		private void Connect(PlugCmd cmd)
		{
			int fetches = m_Service.Fetches;
			Singleton.Instance.Host.Execute(cmd);
			WaitFor(() => Connected() && m_Service.Fetches > fetches);
		}

		private static ATSMSMessage.MessageStatus Status(ATSMSMessage message)
		{
			return m_Service.Messages.Find(m => m.ID == message.ID).Status;
		}

		[Fact]
		public void ClientOfTheServerProgramSendsOnceAfterAReconnectAndReceivesWhatItVerifies()
		{
			string folder = AppDomain.CurrentDomain.BaseDirectory;
			BlockingCollection<string> output = new BlockingCollection<string>();
			Process server = Process.Start(new ProcessStartInfo("mono", "SMSServer.exe") { WorkingDirectory = folder, UseShellExecute = false, RedirectStandardInput = true, RedirectStandardOutput = true });
			server.OutputDataReceived += delegate(object sender, DataReceivedEventArgs e) { if (e.Data != null) output.Add(e.Data); };
			server.BeginOutputReadLine();
			try
			{
				string line;
				Assert.True(output.TryTake(out line, 20000) && line == "ready");
				DemoListener listener = new DemoListener();
				SMSInterface client = new SMSInterface(listener);
				Assert.True(client.ConnectedToServer);
				Assert.True(client.ReconnectToServer(listener));
				client.SendSMS(new SMSMessage("+447700900123", "hello"));
				client.SendSMS(new SMSMessage("+447700900123", "end"));
				List<string> sent = new List<string>();
				while (output.TryTake(out line, 10000) && line != "sent +447700900123 end")
					sent.Add(line);
				Assert.Equal(1, sent.Count(l => l == "sent +447700900123 hello"));

				server.StandardInput.WriteLine("+447700900999 #reply");
				server.StandardInput.WriteLine("+447700900999 not for us");
				Assert.True(listener.Received.TryTake(out line, 10000));
				Assert.Equal("+447700900999 #reply", line);
				client.Dispose();
			}
			finally
			{
				if (!server.HasExited)
					server.Kill();
			}
		}

		[Fact]
		public void BinaryMessageFromAModemLeavesItsLineEndsOut()
		{
			Assert.Equal(new byte[] { 0x0A, 0x1B }, new SMSMessage("Logger", "+447700900123", "0A1B\n\n", null, DateTime.Now, true).BinaryMessage);
		}

		[Fact]
		public void ExpiryFiresWhenThePeriodIsSetAfterSubscribing()
		{
			SMSMessage sms = new SMSMessage("+447700900123", "#ping");
			ManualResetEvent expired = new ManualResetEvent(false);
			sms.SMSMessageTimeout += delegate { expired.Set(); };
			sms.ExpirationPeriod = TimeSpan.FromMilliseconds(50);
			Assert.True(sms.StartExpiry());
			Assert.True(expired.WaitOne(5000));
		}

		[Fact]
		public void MessagesWindowListsTheServiceMessagesAndTheSettingsSaveTheModemPort()
		{
			m_Service.SendSMS("44", "#window test", "+447700900555", "Window");
			Start();
			SMSMessagesFrm form = (SMSMessagesFrm)Singleton.Instance.Host.CreatePlugInForm(m_Plug, 0, null, 0);
			ListView sent = form.MessageViewer.List(ATSMSMessage.MessageType.Sent);
			WaitFor(() => sent.Items.Cast<ListViewItem>().Any(item => item.SubItems[2].Text == "#window test"));

			System.Windows.Forms.Timer answer = new System.Windows.Forms.Timer { Interval = 200 };
			answer.Tick += delegate
			{
				Form settings = Application.OpenForms.OfType<ServiceSettingsFrm>().FirstOrDefault();
				if (settings != null)
				{
					answer.Stop();
					((ComboBox)settings.Controls["m_cmbPorts"]).SelectedItem = "COM3";
					((Button)settings.AcceptButton).PerformClick();
				}
			};
			answer.Start();
			((ToolStrip)form.Controls["m_Tools"]).Items["btnSettings"].PerformClick();
			Assert.Equal("COM3", ((ModemProperties)m_Service.GetProperties(typeof(ModemProperties))).Port);
			Assert.Equal("127.0.0.1", new ConfigFile().GetString("InternetSMS", "SMSServiceServer", ""));
			form.Close();
		}

		[Fact]
		public void LoggerMessageReachesTheServiceOnceInInternationalFormAfterASecondStart()
		{
			SmsHandlerPlug logger = new SmsHandlerPlug { Type = "Sender" };
			Start(logger);
			Connect(new PlugCmd(null, m_Plug.PlugID, "applyproperties", null));
			Assert.True(logger.Send("07700 900123", "#send test"));
			Assert.Single(m_Service.Messages, m => m.Message == "#send test");
			ATSMSMessage sent = m_Service.Messages.Find(m => m.Message == "#send test");
			Assert.Equal("+447700900123", sent.PhoneNumber);
			Assert.Equal("Sender", sent.LoggerType);
		}

		[Fact]
		public void IncomingSMSGoesToTheFirstMatchingHandlerAndItsStatusGoesBack()
		{
			SmsHandlerPlug first = new SmsHandlerPlug { Type = "First", Pattern = "^#A" };
			SmsHandlerPlug second = new SmsHandlerPlug { Type = "Second", Pattern = "^#", Result = false };
			Start(first, second);
			ATSMSMessage a = m_Service.Receive("+447700900001", "#A1");
			ATSMSMessage b = m_Service.Receive("+447700900002", "#B1");
			ATSMSMessage other = m_Service.Receive("+447700900003", "hello");
			WaitFor(() => Status(a) == ATSMSMessage.MessageStatus.Processed && Status(b) == ATSMSMessage.MessageStatus.Archived);
			Assert.Equal(new[] { "#A1" }, first.Processed);
			Assert.Equal(new[] { "#B1" }, second.Processed);
			Assert.Equal("First", m_Service.Messages.Find(m => m.ID == a.ID).LoggerType);
			Assert.Equal(ATSMSMessage.MessageStatus.Received, Status(other));
		}

		[Fact]
		public void AMessageTheFirstMatchingHandlerDeclinesGoesToTheNext()
		{
			SmsHandlerPlug wmr = new SmsHandlerPlug { Type = "WMR", Pattern = "^!", Result = false };
			SmsHandlerPlug xilog = new SmsHandlerPlug { Type = "XiLog", Pattern = "^!" };
			Start(wmr, xilog);
			ATSMSMessage reply = m_Service.Receive("+447700900001", "!CV=1");
			WaitFor(() => Status(reply) == ATSMSMessage.MessageStatus.Processed);
			Assert.Equal(new[] { "!CV=1" }, xilog.Processed);
			Assert.Equal("XiLog", m_Service.Messages.Find(m => m.ID == reply.ID).LoggerType);

			// One the handler fails on is left Received for the next start, and no other handler gets it.
			wmr.Throws = true;
			ATSMSMessage failed = m_Service.Receive("+447700900001", "!CV=2");
			m_Service.Receive("+447700900001", "!CV=3");
			WaitFor(() => wmr.Processed.Contains("!CV=3"));
			Assert.Equal(new[] { "!CV=1" }, xilog.Processed);
			Assert.Equal(ATSMSMessage.MessageStatus.Received, Status(failed));
		}

		[Fact]
		public void MessageWaitingAtConnectIsRoutedWhenAPlugInAnswersWithoutAHandler()
		{
			ATSMSMessage waiting = m_Service.Receive("+447700900004", "#W1");
			SmsHandlerPlug logger = new SmsHandlerPlug { Type = "Waiting", Pattern = "^#W" };
			Start(logger, new NoHandlerPlug());
			WaitFor(() => Status(waiting) == ATSMSMessage.MessageStatus.Processed);
			Assert.Equal(new[] { "#W1" }, logger.Processed);
		}

		[Fact]
		public void LostServiceShowsOnTheToolbarAndInAMessage()
		{
			Start();
			bool told = false;
			System.Windows.Forms.Timer answer = new System.Windows.Forms.Timer { Interval = 200 };
			answer.Tick += delegate
			{
				foreach (Form box in Application.OpenForms.Cast<Form>().Where(f => f.Text == "SMS service plug-in").ToList())
				{
					told = true;
					box.Close();
				}
			};
			answer.Start();
			RemotingServices.Disconnect(m_Service);
			try
			{
				WaitFor(() => told && !Connected());
				Assert.EndsWith("Disconnected", m_Plug.ToolBars[0].Items[0].ToolTipText);
			}
			finally
			{
				answer.Stop();
				RemotingServices.Marshal(m_Service, "ATSMS");
			}
		}
	}
}
