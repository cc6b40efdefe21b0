using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using DalleRex.PlugIn;
using QuateNex;
using Valmebex.Utilities;
using Xunit;

namespace DalleRex.Tests
{
	/// <summary>
	/// A real FTP server from Debian (python3-pyftpdlib) on 127.0.0.1 and a free port, with
	/// user "user" / "pass", serving a new temporary folder.
	/// </summary>
	public sealed class FtpServer : IDisposable
	{
		public readonly string Root = Path.Combine(Path.GetTempPath(), "ftptest-" + Guid.NewGuid().ToString("N"));
		public readonly int Port;
		private Process m_Process;

		public FtpServer()
		{
			Directory.CreateDirectory(Root);
			TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			Port = ((IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop();

			ProcessStartInfo start = new ProcessStartInfo(File.Exists("/usr/bin/python3") ? "/usr/bin/python3" : "python3",
				string.Format("-m pyftpdlib -i 127.0.0.1 -p {0} -d \"{1}\" -u user -P pass -w", Port, Root));
			start.UseShellExecute = false;
			start.RedirectStandardError = true;
			start.RedirectStandardOutput = true;
			m_Process = Process.Start(start);
			m_Process.ErrorDataReceived += delegate { };
			m_Process.OutputDataReceived += delegate { };
			m_Process.BeginErrorReadLine();
			m_Process.BeginOutputReadLine();
			FtpTests.WaitFor(delegate
			{
				try { using (new TcpClient("127.0.0.1", Port)) return true; }
				catch (SocketException) { return false; }
			});
		}

		public string Put(string path, string text)
		{
			string file = Path.Combine(Root, path);
			Directory.CreateDirectory(Path.GetDirectoryName(file));
			File.WriteAllText(file, text);
			return file;
		}

		public void Dispose()
		{
			if (!m_Process.HasExited)
				m_Process.Kill();
			m_Process.WaitForExit();
			Directory.Delete(Root, true);
		}
	}

	/// <summary>A logger plug-in for the FTP tests: answers "getftpnames" with "Delta" and keeps each "newftpfile".</summary>
	public class FtpLoggerPlug : FakePlug
	{
		public List<FTPMessage> Files = new List<FTPMessage>();
		public override string PlugID { get { return "Delta"; } }

		public override bool Exec(PlugCmd cmd)
		{
			if (cmd.Cmd == "newftpfile")
				lock (Files) Files.Add((FTPMessage)cmd.ArgIn);
			return base.Exec(cmd);
		}

		public FTPMessage File(string name)
		{
			lock (Files) return Files.FirstOrDefault(delegate(FTPMessage m) { return m.Source.EndsWith("/" + name); });
		}
	}

	/// <summary>Keeps what an event of the FTP library reports.</summary>
	public class Reports
	{
		public List<object> Items = new List<object>();
		public void Add(object sender, object item) { lock (Items) Items.Add(item); }
	}

	/// <summary>The FTP plug-in (006) and its FTP library, loaded from bin/Plugins as the program loads them, against a local FTP server.</summary>
	[Collection("Shell")]
	public class FtpTests : IDisposable
	{
		private static readonly string Plugins = Path.GetFullPath(Path.Combine(Path.GetDirectoryName(new Uri(typeof(FtpTests).Assembly.CodeBase).LocalPath), "../../bin/Plugins"));
		private static readonly string SettingsFile = Path.Combine(ConfigFile.RoamingUserApplicationData, "Settings.xml");
		private static readonly Assembly Library = Assembly.LoadFrom(Path.Combine(Plugins, "Valmebex.Communications.FTP.dll"));

		private FtpServer m_Server = new FtpServer();
		private string m_LocalFolder = Path.Combine(Path.GetTempPath(), "ftplocal-" + Guid.NewGuid().ToString("N"));
		private string m_SavedSettings = File.Exists(SettingsFile) ? File.ReadAllText(SettingsFile) : null;
		private FtpLoggerPlug m_Logger = new FtpLoggerPlug();
		private IPlugBI m_PlugIn;

		public FtpTests()
		{
			// Each test starts from no settings; the user's own come back in Dispose.
			File.Delete(SettingsFile);
		}

		public void Dispose()
		{
			if (m_PlugIn != null)
				m_PlugIn.Term();
			m_Server.Dispose();
			if (Directory.Exists(m_LocalFolder))
				Directory.Delete(m_LocalFolder, true);
			if (m_SavedSettings != null)
				File.WriteAllText(SettingsFile, m_SavedSettings);
			else
				File.Delete(SettingsFile);
		}

		internal static void WaitFor(Func<bool> condition)
		{
			Stopwatch watch = Stopwatch.StartNew();
			while (!condition())
			{
				Assert.True(watch.Elapsed.TotalSeconds < 30, "timed out");
				Application.DoEvents();
				Thread.Sleep(20);
			}
		}

		private static object Member(object target, string name, params object[] args)
		{
			Type type = target as Type ?? target.GetType();
			object instance = target is Type ? null : target;
			BindingFlags flags = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static;
			for (; type != null; type = type.BaseType)
			{
				FieldInfo field = type.GetField(name, flags | BindingFlags.DeclaredOnly);
				if (field != null)
					return field.GetValue(instance);
				PropertyInfo property = type.GetProperty(name, flags | BindingFlags.DeclaredOnly);
				if (property != null)
					return property.GetValue(instance, null);
				MethodInfo method = type.GetMethods(flags | BindingFlags.DeclaredOnly).FirstOrDefault(delegate(MethodInfo m) { return m.Name == name && m.GetParameters().Length == args.Length; });
				if (method != null)
				{
					object result = method.Invoke(instance, args);
					if (method.GetParameters().Length > 0 && method.GetParameters().Last().IsOut)
						return args;
					return result;
				}
			}
			throw new MissingMemberException(name);
		}

		private static void On(object source, string eventName, object target, string method)
		{
			EventInfo info = source.GetType().GetEvent(eventName);
			info.AddEventHandler(source, Delegate.CreateDelegate(info.EventHandlerType, target, target.GetType().GetMethod(method, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance)));
		}

		/// <summary>Saves the FTP settings as the property page does: enabled, one server (this test's).</summary>
		private void SaveSettings(string password)
		{
			object settings = Activator.CreateInstance(Library.GetType("Valmebex.Communications.FTP.FtpSettings"));
			object server = Activator.CreateInstance(Library.GetType("Valmebex.Communications.FTP.FtpClientSettings"),
				"127.0.0.1:" + m_Server.Port, new NetworkCredential("user", password));
			server.GetType().GetProperty("LocalDirectory").SetValue(server, m_LocalFolder, null);
			((IList)Member(settings, "ClientSettings")).Add(server);
			settings.GetType().GetProperty("IsEnabled").SetValue(settings, true, null);
			Member(settings, "Save");
		}

		/// <summary>The plug-in made from bin/Plugins/FtpPlugin.dll, registered with the host beside the logger plug-in, Init called.</summary>
		private IPlugBI StartPlugIn()
		{
			Assem assembly = new Assem(Assembly.LoadFrom(Path.Combine(Plugins, "FtpPlugin.dll")));
			m_PlugIn = (IPlugBI)assembly.CreateInstance(assembly.FindInterfaces(new string[] { "DalleRex.PlugIn.IPlugBI" })[0]);
			Singleton.Instance.Plugs.Clear();
			Singleton.Instance.Host.Register(m_PlugIn);
			Singleton.Instance.Host.Register(m_Logger);
			m_PlugIn.Host = Singleton.Instance.Host;
			m_Logger.Host = Singleton.Instance.Host;
			Singleton.Instance.FormTop.SetupPlugInResources();
			m_PlugIn.Init();
			// As Init does with -DEV: the sessions go to the plug-in's log.
			On(Member(m_PlugIn, "m_FtpManager"), "MessageLog", m_PlugIn, "m_FtpManager_MessageLog");
			return m_PlugIn;
		}

		private object ConfiguredServer()
		{
			return ((IList)Member(Member(m_PlugIn, "m_FtpSettings"), "ClientSettings"))[0];
		}

		private List<string> LogOf(string session)
		{
			object log = Member(m_PlugIn, "Log");
			List<string> lines = new List<string>();
			foreach (object key in (IEnumerable)Member(log, "GetKeys"))
				if (Member(key, "Session").ToString() == session)
					foreach (object item in (IEnumerable)Member(log, "GetItems", key))
						lines.Add(item.ToString());
			return lines;
		}

		[Fact]
		public void ToolbarOpensTheDownloadFormThatDownloadsTheChosenLoggerToTheLoggerPlugIns()
		{
			m_Server.Put("Delta/1234/logdata_1.txt", "20/11/2026,10:00:00,1.5\r\n");
			m_Server.Put("Delta/1234/alarm_1.txt", "ALARM high\r\n");
			m_Server.Put("Delta/1234/config/details.txt", "SiteName=North\r\nSiteID=N1\r\n");
			m_Server.Put("Delta/5678/logdata_2.txt", "x");
			m_Server.Put("Delta/global_outbox/Delta_1234_CONFIG_NV.txt", "LI=1");
			m_Server.Put("Other/1/x.txt", "x");
			SaveSettings("pass");
			StartPlugIn();
			m_PlugIn.GetType().GetField("LoggerNames").SetValue(m_PlugIn, new string[] { "Delta" });

			Singleton.Instance.FormTop.Show();
			// A click on the toolbar's button, as ToolStrip raises it on mouse up.
			PWToolBar toolbar = m_PlugIn.ToolBars[0];
			Member(toolbar, "OnItemClicked", new ToolStripItemClickedEventArgs(toolbar.Items[0]));
			Form form = (Form)Singleton.Instance.Host.GetPlugInForm(m_PlugIn, 1);
			TreeView types = (TreeView)Member(form, "treeLoggerTypes");
			ListView loggers = (ListView)Member(form, "lsvFileDetails");
			WaitFor(delegate { return loggers.Items.Count == 2 && loggers.Enabled; });
			Assert.Equal(new string[] { "Delta" }, types.Nodes.Cast<TreeNode>().Select(delegate(TreeNode n) { return n.Text; }));
			Assert.Equal(new string[] { "1234", "5678" }, loggers.Items.Cast<ListViewItem>().Select(delegate(ListViewItem i) { return i.Text; }));

			loggers.Items[0].Selected = true;
			System.Windows.Forms.Timer confirm = new System.Windows.Forms.Timer();
			confirm.Interval = 100;
			confirm.Tick += delegate
			{
				foreach (Form open in Application.OpenForms.Cast<Form>().ToArray())
					if (open.GetType().Name == "FtpDownloadDialog")
						open.DialogResult = DialogResult.OK;
			};
			confirm.Start();
			((Button)Member(form, "btnDownload")).PerformClick();
			WaitFor(delegate { lock (m_Logger.Files) return m_Logger.Files.Count == 2; });
			confirm.Dispose();

			FTPMessage data = m_Logger.File("logdata_1.txt");
			FTPMessage alarm = m_Logger.File("alarm_1.txt");
			Assert.Equal(FTPMessage.FtpDataType.RawData, data.DataType);
			Assert.Equal(FTPMessage.FtpDataType.Alarms, alarm.DataType);
			Assert.Equal("ALARM", alarm.AlarmPrefix);
			Assert.Equal(new object[] { "1234", "Delta", "20/11/2026,10:00:00,1.5\r\n" }, new object[] { data.SerialNumber, data.LoggerType, data.Content });
			Assert.Equal(new string[] { "SiteName=North", "SiteID=N1" }, data.Details.ToArray());
			Assert.Equal(data.Content, File.ReadAllText(data.Destination));
			Assert.StartsWith(m_LocalFolder, data.Destination);
			Assert.Contains(LogOf("ManualDownload"), delegate(string line) { return line.Contains("RETR /Delta/1234/logdata_1.txt"); });
			form.Close();
		}

		[Fact]
		public void DiagnosticsFormShowsTheSessionsAndBrowsesTheServerOnItsOwnConnection()
		{
			m_Server.Put("Delta/1234/logdata_1.txt", "x");
			SaveSettings("pass");
			StartPlugIn();
			object log = Member(m_PlugIn, "Log");
			object server = ConfiguredServer();
			Type session = Library.GetType("Valmebex.Communications.FTP.ValmebexFtp+MessageLogSession");
			Type state = Library.GetType("Valmebex.Communications.FTP.FtpClient+MessageState");
			Member(log, "Add", server, Enum.Parse(session, "NewData"), Enum.Parse(state, "RECV"), DateTime.Now, "226 Transfer complete.");

			Type formType = m_PlugIn.GetType().Assembly.GetType("FtpPlugin.DiagnosticsFrm");
			Form form = (Form)Activator.CreateInstance(formType, m_PlugIn, Member(m_PlugIn, "m_FtpManager"), Member(m_PlugIn, "m_FtpSettings"));
			// As the download form's Diagnostics button opens it.
			Singleton.Instance.FormTop.Show();
			form.MdiParent = Singleton.Instance.FormTop;
			form.Show();
			TabControl tabs = (TabControl)Member(form, "tabDiagnostics");
			Assert.Equal(2, tabs.TabPages.Count);
			Assert.Contains("226 Transfer complete.", tabs.TabPages[1].Controls[0].Text);

			((Button)Member(form, "btnConnect")).PerformClick();
			ListView directory = (ListView)Member(form, "listDirectory");
			WaitFor(delegate { return directory.Items.Count == 1; });
			Assert.Equal("Delta", directory.Items[0].Text);
			// A typed directory change lists the directory it went into.
			((TextBox)Member(form, "txtCommand")).Text = "CWD Delta";
			((Button)Member(form, "btnSend")).PerformClick();
			WaitFor(delegate { return directory.Items.Count == 1 && directory.Items[0].Text == "1234"; });
			form.Close();
		}

		[Fact]
		public void PropertyPageSavesTheSettingsAndTheDownloadGoesOnWithThem()
		{
			m_Server.Put("Delta/1234/logdata_1.txt", "x");
			StartPlugIn();
			PWTabPage page = m_PlugIn.PropertyPages[0];
			Control control = page.PropertyPageControl;
			((CheckBox)Member(control, "chkEnabled")).Checked = true;
			((Button)Member(control, "btnAdd")).PerformClick();
			((TextBox)Member(control, "txtServer")).Text = "127.0.0.1:" + m_Server.Port;
			((TextBox)Member(control, "txtUser")).Text = "user";
			((TextBox)Member(control, "txtPassword")).Text = "pass";
			((TextBox)Member(control, "txtLocalDirectory")).Text = m_LocalFolder;

			m_PlugIn.ApplyProperties(this, new PlugInPropertiesEventArgs(page));

			object saved = Activator.CreateInstance(Library.GetType("Valmebex.Communications.FTP.FtpSettings"));
			object server = ((IList)Member(saved, "ClientSettings"))[0];
			Assert.True((bool)Member(saved, "IsEnabled"));
			Assert.Equal("127.0.0.1:" + m_Server.Port, Member(server, "ServerName"));
			Assert.Equal("pass", ((NetworkCredential)Member(server, "Credentials")).Password);
			WaitFor(delegate { return m_Logger.File("logdata_1.txt") != null; });
		}

		[Fact]
		public void PostInitAllAsksTheLoggerNamesAndStartsTheDownloadAndSendMessagesUploads()
		{
			m_Server.Put("Delta/1234/logdata_1.txt", "x");
			m_Server.Put("Delta/global_outbox/Delta_1234_CONFIG_NV.txt", "LI=1");
			SaveSettings("pass");
			StartPlugIn();

			Assert.True(m_PlugIn.Exec(new PlugCmd(null, "", "PostInitAll", null)));
			Assert.Equal(new string[] { "Delta" }, (string[])m_PlugIn.GetType().GetField("LoggerNames").GetValue(m_PlugIn));
			WaitFor(delegate { return m_Logger.File("Delta_1234_CONFIG_NV.txt") != null && m_Logger.File("logdata_1.txt") != null; });
			Assert.Equal("1234", m_Logger.File("Delta_1234_CONFIG_NV.txt").SerialNumber);

			List<FTPMessage> messages = new List<FTPMessage>();
			messages.Add(new FTPMessage("1234", "RESET", "Delta"));
			object[] args = new object[] { new Uri("ftp://127.0.0.1:" + m_Server.Port), new NetworkCredential("user", "pass"), "Delta", messages };
			Assert.True(Singleton.Instance.Host.Execute(new PlugCmd(m_Logger, "FTP Manager", "sendmessages", args)));
			string[] stored = Directory.GetFiles(Path.Combine(m_Server.Root, "Delta/global_inbox"));
			Assert.Single(stored);
			Assert.StartsWith("Delta_1234_CMD_", Path.GetFileName(stored[0]));
			Assert.Equal("RESET", File.ReadAllText(stored[0]));
		}

		[Fact]
		public void OnlyFilesWithoutALocalCopyOfTheirSizeAreNewAndTheInboxIsLeftAlone()
		{
			string file = m_Server.Put("Delta/1234/logdata_1.txt", "x");
			m_Server.Put("Delta/global_inbox/Delta_1234_CMD_1.txt", "RESET");
			SaveSettings("pass");
			StartPlugIn();
			object manager = Member(m_PlugIn, "m_FtpManager");
			object server = ConfiguredServer();

			Member(manager, "CheckServer", server, null);
			Member(manager, "CheckServer", server, null);
			Assert.Single(m_Logger.Files);

			File.WriteAllText(file, "xy");
			Member(manager, "CheckServer", server, null);
			Assert.Equal(new string[] { "x", "xy" }, m_Logger.Files.Select(delegate(FTPMessage m) { return m.Content; }));
		}

		[Fact]
		public void AFailedLoginIsReportedAfterTheRetriesAndNothingIsRead()
		{
			m_Server.Put("Delta/1234/logdata_1.txt", "x");
			SaveSettings("wrong");
			StartPlugIn();
			object manager = Member(m_PlugIn, "m_FtpManager");
			object server = ConfiguredServer();
			Reports errors = new Reports();
			On(manager, "ErrorOccurred", errors, "Add");

			Member(manager, "CheckServer", server, null);

			Assert.Empty(m_Logger.Files);
			Assert.Equal("Warning", Member(Assert.Single(errors.Items), "ErrorType").ToString());
			List<string> log = LogOf("NewData");
			Assert.Equal(3, log.Count(delegate(string line) { return line.Contains("ERROR 530"); }));
			Assert.Contains(log, delegate(string line) { return line.Contains("Retry 2 of 2"); });
		}

		[Fact]
		public void FindServerTakesTheConfiguredServerElseOneMadeFromTheAddress()
		{
			Type manager = Library.GetType("Valmebex.Communications.FTP.FtpManager");
			object configured = Activator.CreateInstance(Library.GetType("Valmebex.Communications.FTP.FtpClientSettings"), "127.0.0.1:2121", new NetworkCredential("user", "pass"));
			IList list = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(configured.GetType()));
			list.Add(configured);

			Assert.Same(configured, Member(manager, "FindServer", new Uri("ftp://127.0.0.1:2121/"), new NetworkCredential("user", "x"), list));
			object made = Member(manager, "FindServer", new Uri("ftp://127.0.0.1:2122/loggers/"), new NetworkCredential("other", "y"), list);
			Assert.Equal(new object[] { "127.0.0.1:2122", "loggers", "other" },
				new object[] { Member(made, "ServerName"), Member(made, "RemoteDirectory"), ((NetworkCredential)Member(made, "Credentials")).UserName });
		}
	}
}
