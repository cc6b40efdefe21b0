using System;
using System.Collections;
using System.IO;
using System.Windows.Forms;
using DalleRex.CommonData;
using DalleRex.PlugIn;
using QuateNex;
using Xunit;

// The tests share the user's settings file and the shell's one host: run them one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace DalleRex.Tests
{
	/// <summary>A plug-in for the shell tests: records Init and the commands it receives.</summary>
	public class FakePlug : IPlugBI, IPlugInForm
	{
		public bool Initialised;
		public ArrayList Received = new ArrayList();
		public virtual string PlugID { get { return "Fake"; } }
		public string Name { get { return PlugID; } }
		public string Version { get { return "1"; } }
		public IHostBI Host { get; set; }
		public virtual bool Support(string action) { return action == "$fake"; }
		public void Init() { Initialised = true; }
		public void Term() { }
		public virtual bool Exec(PlugCmd cmd) { Received.Add(cmd.Cmd); cmd.ArgOut = PlugID; return true; }
		public IPlugInForm CreateForm(int formID, object data) { return new FakeForm(this); }
		public PWStatusBarPanel[] StatusBarPanels { get { return null; } }
		public PWToolBar[] Bars;
		public PWToolBar[] ToolBars { get { return Bars; } }
		public PWMenuItem[] MenuItems { get { return null; } }
		public PWTabPage[] PropertyPages { get { return null; } }
		public PWContextMenuItem[] ContextMenuItems(string family, PWObject obj) { return null; }
		public void ApplyProperties(object sender, PlugInPropertiesEventArgs e) { }
		public IPlugBI SourcePlugIn { get { return this; } }
		public bool CloseAfterCreate { get { return false; } }
	}

	public class FakeDatabase : FakePlug
	{
		public override string PlugID { get { return "DataBase"; } }
		public override bool Support(string action) { return action == "$Database"; }
	}

	public class FailingPlug : FakePlug
	{
		public override string PlugID { get { return "Failing"; } }
		public override bool Exec(PlugCmd cmd) { throw new InvalidOperationException("broken"); }
	}

	public class FakeForm : Form, IPlugInForm
	{
		private IPlugBI m_Source;
		public FakeForm(IPlugBI source) { m_Source = source; }
		public IPlugBI SourcePlugIn { get { return m_Source; } }
		public bool CloseAfterCreate { get { return false; } }
		public PWStatusBarPanel[] StatusBarPanels { get { return null; } }
		public PWToolBar[] ToolBars { get { return null; } }
		public PWTabPage[] PropertyPages { get { return null; } }
		public void ApplyProperties(object sender, PlugInPropertiesEventArgs e) { }
	}

	/// <summary>The shell's start, routing, messages, errors and settings (one process-wide Singleton).</summary>
	[Collection("Shell")]
	public class ShellTests
	{
		private static PlugList Register(params IPlugBI[] plugs)
		{
			PlugList list = Singleton.Instance.Plugs;
			list.Clear();
			Singleton.Instance.Host.Register((IPlugBI)Singleton.Instance.Host);
			foreach (IPlugBI plug in plugs)
				Singleton.Instance.Host.Register(plug);
			return list;
		}

		[Fact]
		public void PlugInTypesAreFoundByInterfaceNameAndCommandsRoutedByIDAllAndSupport()
		{
			Assem assem = new Assem(typeof(FakePlug).Assembly);
			Type[] types = assem.FindInterfaces(new string[] { "DalleRex.PlugIn.IPlugBI" });
			Assert.Contains(typeof(FakeDatabase), types);
			FakePlug plug = (FakePlug)assem.CreateInstance(typeof(FakePlug));
			FakeDatabase db = (FakeDatabase)assem.CreateInstance(typeof(FakeDatabase));
			Register(plug, db);

			ArrayList results;
			Singleton.Instance.Host.ExecuteReturn(new PlugCmd(null, "database", "GetDatabase", null), out results);
			Assert.Equal(new object[] { "DataBase" }, ArgOuts(results));
			Singleton.Instance.Host.ExecuteReturn(new PlugCmd(null, "$fake", "x", null), out results);
			Assert.Equal(new object[] { "Fake" }, ArgOuts(results));
			Singleton.Instance.Host.ExecuteReturn(new PlugCmd(null, "", "x", null), out results);
			Assert.Equal(new object[] { "Fake", "DataBase" }, ArgOuts(results));
			Assert.Equal(new object[] { "getdatabase", "x" }, db.Received.ToArray());
		}

		private static object[] ArgOuts(ArrayList results)
		{
			ArrayList outs = new ArrayList();
			foreach (PlugCmd cmd in results)
				outs.Add(cmd.ArgOut);
			return outs.ToArray();
		}

		[Fact]
		public void InitAllNeedsExactlyOneDatabaseThenInitialisesAndBroadcastsPostInitAll()
		{
			FakePlug plug = new FakePlug();
			Assert.Equal("No database plugin found", Assert.Throws<PlugListException>(() => Register(plug).InitAll()).Message);
			Assert.False(plug.Initialised);

			Exception twice = Assert.Throws<PlugListException>(() => Register(new FakeDatabase(), new FakeDatabase()).InitAll());
			Assert.StartsWith("Multiple databases", twice.InnerException.Message);

			FakeDatabase db = new FakeDatabase();
			Register(plug, db).InitAll();
			Assert.Same(db, Singleton.Instance.Database);
			Assert.True(plug.Initialised && db.Initialised);
			Assert.Contains("postinitall", plug.Received.ToArray());
		}

		[Fact]
		public void ErrorsInRoutingAreWrappedWithThePlugIn()
		{
			Register(new FailingPlug());
			ArrayList results;
			PlugHostException ex = Assert.Throws<PlugHostException>(() => Singleton.Instance.Host.ExecuteReturn(new PlugCmd(null, "Failing", "x", null), out results));
			Assert.Equal("Error in plugin Failing", ex.InnerException.Message);
			Assert.Equal("broken", ex.InnerException.InnerException.Message);
			Assert.Throws<PlugHostException>(() => Singleton.Instance.Host.Execute(new PlugCmd(null, null, "x", null)));
		}

		[Fact]
		public void PlugItemsSortByTheirPlugInTypeName()
		{
			PlugList list = new PlugList();
			foreach (object plug in new object[] { new FakePlug(), new FakeDatabase(), new FailingPlug() })
			{
				PlugItem item = new PlugItem();
				item.Instance = plug;
				list.Add(item);
			}
			list.Sort();
			Assert.Equal(new[] { "FailingPlug", "FakeDatabase", "FakePlug" }, new[] { list.Item(0).ToString(), list.Item(1).ToString(), list.Item(2).ToString() });
		}

		[Fact]
		public void PlugInFormsOpenAsMdiChildrenAndAreReused()
		{
			FakePlug plug = new FakePlug();
			Register(plug);
			Singleton.Instance.FormTop.SetupPlugInResources();
			IPlugInForm form = Singleton.Instance.Host.CreatePlugInForm(plug, 7);
			Assert.Same(Singleton.Instance.FormTop, ((Form)form).MdiParent);
			Assert.Same(form, Singleton.Instance.Host.CreatePlugInForm(plug, 7, null));
			((Form)form).Close();
			Assert.Null(Singleton.Instance.Host.GetPlugInForm(plug, 7));
		}

		[Fact]
		public void HostMessagesGoToTodaysLogAndErrorsToTheErrorLog()
		{
			Singleton.Instance.Host.Message("hello from a test");
			string log = Path.Combine(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), Path.Combine("Valmebex", "DalleRex", "Log")),
				DateTime.Today.ToString("dd MMMM yyyy") + ".log");
			Assert.EndsWith("\tMessage\thello from a test", File.ReadAllLines(log)[File.ReadAllLines(log).Length - 1]);

			new ErrorView(new Exception("outer", new Exception("inner cause"))).SaveErrorLogger();
			string errors = File.ReadAllText(Path.Combine(Valmebex.Utilities.ConfigFile.RoamingUserApplicationData, "ErrorLog.txt"));
			Assert.Contains("inner cause", errors);
		}

		[Fact]
		public void LayoutIsSavedOnCloseAndRestoredOnTheNextStart()
		{
			Register();
			frmTop first = new frmTop();
			first.SetupPlugInResources();
			first.Show();
			first.SetDatabaseMenuItem(false);
			first.Close();

			frmTop next = new frmTop();
			next.SetupPlugInResources();
			next.Show();
			Assert.False(next.GetBrowserPanel().Visible);
			next.SetDatabaseMenuItem(true);
			next.Close();
		}

		[Fact]
		public void PlugInToolBarsJoinedAtStartStandSideBySideOnceShown()
		{
			// Starts from no saved layout (with one restored, these unnamed toolbars leave the panel); the
			// user's layout is put back at the end.
			string layout = Path.Combine(Valmebex.Utilities.ConfigFile.RoamingUserApplicationData, "AppSettings.dat");
			byte[] saved = File.Exists(layout) ? File.ReadAllBytes(layout) : null;
			File.Delete(layout);
			FakePlug[] plugs = new FakePlug[3];
			for (int i = 0; i < 3; i++)
			{
				plugs[i] = new FakePlug();
				plugs[i].Bars = new PWToolBar[] { new PWToolBar() };
				plugs[i].Bars[0].Items.Add(new ToolStripButton("Button " + i));
				plugs[i].Bars[0].Visible = i != 1;
			}
			Register(plugs);
			frmTop top = new frmTop();
			top.SetupPlugInResources();
			top.Show();
			Application.DoEvents();
			PWToolBar first = plugs[0].Bars[0], third = plugs[2].Bars[0];
			try
			{
				Assert.True(first.Visible && third.Visible);
				Assert.Equal(first.Right + 3, third.Left);
			}
			finally
			{
				top.Close();
				if (saved != null)
					File.WriteAllBytes(layout, saved);
				else
					File.Delete(layout);
			}
		}

		[Fact]
		public void APropertiesOnlyFormIsNeverShown()
		{
			FakePlug plug = new FakePlug();
			Register(plug);
			IHostBI host = Singleton.Instance.Host;
			Singleton.Instance.FormTop.SetupPlugInResources();
			Form alone = (Form)host.CreatePlugInForm(plug, 5, null, PlugInFormFlags.PropertiesOnly);
			Assert.True(alone.MdiParent == null && host.GetPlugInForm(plug, 5) == null);

			Form open = (Form)host.CreatePlugInForm(plug, 5);
			Form front = (Form)host.CreatePlugInForm(plug, 6);
			Assert.Same(open, host.CreatePlugInForm(plug, 5, null, PlugInFormFlags.PropertiesOnly));
			Assert.Equal(0, front.Parent.Controls.GetChildIndex(front));
			open.Close();
			front.Close();
		}

		[Fact]
		public void AListMessageBoxClosesWithItsOKButton()
		{
			Valmebex.Utilities.ListMsgBox box = new Valmebex.Utilities.ListMsgBox(new string[] { "3 files imported" }, "Import PSS files");
			box.Show();
			box.AcceptButton.PerformClick();
			Assert.False(box.Visible);
			Assert.Equal(DialogResult.OK, box.DialogResult);
		}
	}
}
