using System;
using System.CodeDom.Compiler;
using System.Collections;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using DalleRex.BrowseControl;
using DalleRex.CommonData;
using DalleRex.DataBaseLibrary;
using DalleRex.PlugIn;
using Microsoft.CSharp;
using QuateNex;
using Valmebex.DerivedSite;
using Xunit;

namespace DalleRex.Tests
{
	/// <summary>A logger family for the browse tests: offers a site type, a configuration and context menu items, and records what it is sent.</summary>
	public class TestFamily : IPlugBI
	{
		public ArrayList Received = new ArrayList();
		public string PlugID { get { return "TestFamily"; } }
		public string Name { get { return PlugID; } }
		public string Version { get { return "1"; } }
		public IHostBI Host { get; set; }
		public bool Support(string action) { return false; }
		public void Init() { }
		public void Term() { }
		public IPlugInForm CreateForm(int formID, object data) { return null; }
		public PWStatusBarPanel[] StatusBarPanels { get { return null; } }
		public PWToolBar[] ToolBars { get { return null; } }
		public PWMenuItem[] MenuItems { get { return null; } }
		public PWTabPage[] PropertyPages { get { return null; } }
		public void ApplyProperties(object sender, PlugInPropertiesEventArgs e) { }

		public bool Exec(PlugCmd cmd)
		{
			switch (cmd.Cmd)
			{
				case "newsiteavailable":
					cmd.ArgOut = "Test logger";
					return true;
				case "getloggerconfig":
					cmd.ArgOut = "Test".Equals(cmd.ArgIn) ? new DataBaseTests.TestConfig() : null;
					return cmd.ArgOut != null;
				case "createnewsite":
				case "sentpwobject":
					Received.Add(cmd.Cmd);
					Received.Add(cmd.ArgIn);
					return false;
			}
			return false;
		}

		public PWContextMenuItem[] ContextMenuItems(string family, PWObject obj)
		{
			return new PWContextMenuItem[] { new PWContextMenuItem("Graph", ObjectType.Site | ObjectType.LoggingFunction, this),
				new PWContextMenuItem("Groups only", ObjectType.Group, this) };
		}
	}

	/// <summary>The browse panel joined to a database in a temporary folder through the shell's host, used as a user does.</summary>
	[Collection("Shell")]
	public class BrowseTests : IDisposable
	{
		private string m_Folder = Path.Combine(Path.GetTempPath(), "BrowseTests" + Guid.NewGuid().ToString("N"));
		private DataBase m_DB;
		private BrowseControl.BrowseControl m_Browse;
		private TreeView m_Tree;
		private TestFamily m_Family = new TestFamily();
		private static ArrayList m_Timers = new ArrayList();

		/// <summary>
		/// Gives the test domain an entry assembly, as DalleRex.exe is in the program: the browse
		/// panel keeps its search history in a folder named after it.
		/// </summary>
		static BrowseTests()
		{
			if (Assembly.GetEntryAssembly() == null)
			{
				CompilerParameters parameters = new CompilerParameters();
				parameters.GenerateExecutable = true;
				parameters.OutputAssembly = Path.Combine(Path.GetTempPath(), "BrowseTestsEntry" + Guid.NewGuid().ToString("N") + ".exe");
				new CSharpCodeProvider().CompileAssemblyFromSource(parameters, "class Entry { static void Main() { } }");
				AppDomain.CurrentDomain.ExecuteAssembly(parameters.OutputAssembly);
				File.Delete(parameters.OutputAssembly);
			}
		}

		public BrowseTests()
		{
			// The search history goes to the local application data folder, here a fresh one.
			Environment.SetEnvironmentVariable("XDG_DATA_HOME", Path.Combine(m_Folder, "data"));
			m_DB = new DataBase(Path.Combine(m_Folder, "db"));
			m_DB.Init();
			PWObject north = m_DB.AddPWObject("North", ObjectType.Group, null);
			m_DB.MovePWObject(m_DB.AddPWObject("Inlet", ObjectType.Site, null), north, true);
			m_DB.MovePWObject(m_DB.AddPWObject("Outlet", ObjectType.Site, null), north, true);
			m_DB.AddLoggingFunction(Flow("Inlet", 5, 6, 7));
			m_DB.AddLoggingFunction(Flow("Outlet", 1, 2, 3));
			m_DB.AddEventData(new EventData(new ArrayList { new ThresholdEventEntry(new DateTime(2024, 1, 2), ThresholdEventState.High, "D1a", 9, 8, true) }) { SiteName = "Inlet" });
			m_DB.AddPWObject("Tower", ObjectType.Site, null);
		}

		public void Dispose()
		{
			foreach (Timer timer in m_Timers)
				timer.Dispose();
			m_Timers.Clear();
			Singleton.Instance.Plugs.TermAll();
			if (m_Browse != null && m_Browse.Parent != null)
				m_Browse.Parent.Controls.Remove(m_Browse);
			if (Directory.Exists(m_Folder))
				Directory.Delete(m_Folder, true);
		}

		private static LoggingFunction Flow(string site, params double[] values)
		{
			LoggingFunction lf = new LoggingFunction("Flow 1a", site, LoggingFunctionEnum.Flow, ReadingsTypeEnum.Average, DataUnitsEnum.lPerSecond, TimeSpan.FromMinutes(15));
			lf.AddLoggedDataBlock(new DateTime(2024, 1, 1), values, DataUnitsEnum.lPerSecond);
			return lf;
		}

		/// <summary>Loads the browse panel with the database and the test family as the shell does, and shows the main window.</summary>
		private void Start()
		{
			// A main window closed by an earlier test (Application.Exit) leaves a quit message
			// that would end the next modal dialog at once: a first, empty dialog takes it.
			using (Form sink = new Form())
			{
				sink.Shown += delegate { sink.Close(); };
				sink.ShowDialog();
			}
			m_Browse = new BrowseControl.BrowseControl();
			IHostBI host = Singleton.Instance.Host;
			Singleton.Instance.Plugs.Clear();
			host.Register((IPlugBI)host);
			foreach (IPlugBI plug in new IPlugBI[] { m_DB, m_Browse, m_Family })
			{
				plug.Host = host;
				host.Register(plug);
			}
			Singleton.Instance.FormTop.SetupPlugInResources();
			Singleton.Instance.Plugs.InitAll();
			Singleton.Instance.FormTop.Show();
			m_Tree = Find<TreeView>(m_Browse);
			Application.DoEvents();
		}

		private static T Find<T>(Control parent) where T : Control
		{
			foreach (Control child in parent.Controls)
			{
				T found = child as T ?? Find<T>(child);
				if (found != null)
					return found;
			}
			return null;
		}

		private static void Raise(object target, string method, EventArgs e)
		{
			target.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public, null, new Type[] { e.GetType() }, null).Invoke(target, new object[] { e });
		}

		/// <summary>The node at the path of texts from the tree's top.</summary>
		private TreeNode Node(params string[] path)
		{
			TreeNodeCollection nodes = m_Tree.Nodes;
			TreeNode node = null;
			foreach (string text in path)
			{
				node = null;
				foreach (TreeNode candidate in nodes)
				{
					if (candidate.Text == text && node == null)
						node = candidate;
				}
				if (node == null)
					return null;
				nodes = node.Nodes;
			}
			return node;
		}

		private static string[] Texts(TreeNode node)
		{
			ArrayList texts = new ArrayList();
			foreach (TreeNode child in node.Nodes)
				texts.Add(child.Text);
			return (string[])texts.ToArray(typeof(string));
		}

		/// <summary>Clicks the node: the mouse goes down on it and it is selected.</summary>
		private void Click(TreeNode node)
		{
			node.EnsureVisible();
			Rectangle bounds = node.Bounds;
			Raise(m_Tree, "OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, bounds.X + 2, bounds.Y + bounds.Height / 2, 0));
			m_Tree.SelectedNode = node;
			Raise(m_Tree, "OnClick", EventArgs.Empty);
		}

		private void ClickButton(int position)
		{
			ToolStrip toolBar = ((IPlugBI)m_Browse).ToolBars[0];
			Raise(toolBar, "OnItemClicked", new ToolStripItemClickedEventArgs(toolBar.Items[position]));
			Application.DoEvents();
		}

		/// <summary>Clicks the main window's menu item of the text (the last one, which this test's browse panel added).</summary>
		private void ClickMenu(string text)
		{
			MenuItem found = null;
			foreach (MenuItem menu in Singleton.Instance.FormTop.Menu.MenuItems)
			{
				foreach (MenuItem item in menu.MenuItems)
				{
					if (item.Text == text)
						found = item;
				}
			}
			found.PerformClick();
			Application.DoEvents();
		}

		/// <summary>Opens the context menu on the node and clicks its item.</summary>
		private MenuItem ContextMenuItem(TreeNode node, string text)
		{
			Click(node);
			Raise(m_Tree.ContextMenu, "OnPopup", EventArgs.Empty);
			foreach (MenuItem item in m_Tree.ContextMenu.MenuItems)
			{
				if (item.Text == text)
					return item;
			}
			return null;
		}

		/// <summary>Answers the dialogs the next action opens, in order: each step acts on an open form and says whether it was the one it waited for.</summary>
		private static void Answer(params Func<Form, bool>[] steps)
		{
			int next = 0;
			Timer timer = new Timer();
			m_Timers.Add(timer);
			timer.Interval = 50;
			timer.Tick += delegate
			{
				foreach (Form form in new ArrayList(Application.OpenForms))
				{
					if (next < steps.Length && form.Visible && steps[next](form))
						next++;
				}
				if (next == steps.Length)
					timer.Dispose();
			};
			timer.Start();
		}

		private static Func<Form, bool> Press(DialogResult result)
		{
			return delegate(Form form)
			{
				if (form.GetType().Name != "MessageBoxForm")
					return false;
				form.DialogResult = result;
				return true;
			};
		}

		/// <summary>Clicks the form's button once the answering step is over, so that the dialogs the click opens are answered too.</summary>
		private static void ClickLater(Form form, string button)
		{
			form.BeginInvoke(new MethodInvoker(Control<Button>(form, button).PerformClick));
		}

		private static T Control<T>(Form form, string name) where T : Control
		{
			return (T)form.Controls.Find(name, true)[0];
		}

		[Fact]
		public void TreeShowsTheDatabaseWithIconsAndTipsAndFollowsItsChanges()
		{
			Start();
			TreeNode inlet = Node("Database", "North", "Inlet");
			Assert.Equal(new[] { 1, 3, 4, 6 }, new[] { Node("Database", "North").ImageIndex, inlet.ImageIndex, Node("Database", "North", "Inlet", "Flow 1a Average").ImageIndex, inlet.Nodes[1].ImageIndex });
			Assert.Equal("North\\Inlet", inlet.ToolTipText);
			Assert.Equal(new[] { "Database", "Views" }, new[] { m_Tree.Nodes[0].Text, m_Tree.Nodes[1].Text });

			PWObject south = m_DB.AddPWObject("South", ObjectType.Group, null);
			Application.DoEvents();
			m_DB.MovePWObject(m_DB.FindObject("Tower", ObjectType.Site, null, false), south, false);
			m_DB.RenamePWObject(m_DB.FindObject("Outlet", ObjectType.Site, null, false), "Drain");
			m_DB.RemovePWObject(m_DB.FindObject("Inlet", ObjectType.Site, null, false));
			Application.DoEvents();
			Assert.Equal(new[] { "Drain" }, Texts(Node("Database", "North")));
			Assert.Equal(new[] { "Tower" }, Texts(Node("Database", "South")));

			((IPlugBI)m_Browse).ToolBars[0].Items[5].PerformClick();
			Assert.Equal(new[] { "North", "South" }, Texts(Node("Database")));
			Assert.Equal("Flow 1a Average", Node("Database", "North", "Drain").Nodes[0].Text);
		}

		[Fact]
		public void ToolBarAddsAndRemovesGroupsAndSearchKeepsOneHistoryEntryPerText()
		{
			Start();
			Click(Node("Database"));
			ClickButton(7);
			ClickButton(7);
			Click(Node("Database", "Group1"));
			ClickButton(10);
			Assert.NotNull(m_DB.FindObject("Sub group1", ObjectType.SubGroup, m_DB.FindObject("Group1", ObjectType.Group, null, false), false));
			Click(Node("Database", "Group1", "Sub group1"));
			Answer(Press(DialogResult.OK));
			ClickButton(11);
			Assert.Empty(Node("Database", "Group1").Nodes);
			Assert.Null(m_DB.FindObject("Sub group1", ObjectType.SubGroup, null, false));

			ToolStrip toolBar = ((IPlugBI)m_Browse).ToolBars[0];
			toolBar.Items[0].Text = "let";
			toolBar.Items[1].PerformClick();
			Assert.Equal("Inlet", m_Tree.SelectedNode.Text);
			toolBar.Items[3].PerformClick();
			Assert.Equal("Outlet", m_Tree.SelectedNode.Text);
			toolBar.Items[2].PerformClick();
			Assert.Equal("Inlet", m_Tree.SelectedNode.Text);
			// Find previous with a node selected that the search did not find, then with a found one.
			toolBar.Items[3].PerformClick();
			m_Tree.SelectedNode = Node("Database", "North");
			toolBar.Items[2].PerformClick();
			m_Tree.SelectedNode = Node("Database", "North", "Outlet");
			toolBar.Items[2].PerformClick();
			Assert.Equal("Inlet", m_Tree.SelectedNode.Text);
			toolBar.Items[1].PerformClick();
			string saved = Path.Combine(Path.Combine(Path.Combine(m_Folder, "data"), Assembly.GetEntryAssembly().GetName().Name), "browsesearch.txt");
			Assert.Equal(new[] { "let" }, File.ReadAllLines(saved));
		}

		[Fact]
		public void AddSiteListsWhatThePlugInsCanCreateAndHandsTheChoiceToItsPlugIn()
		{
			Start();
			Click(Node("Database", "North"));
			object[] offered = null;
			Answer(delegate(Form form)
			{
				if (!(form is NewSite))
					return false;
				ListBox types = Control<ListBox>(form, "m_lstSiteTypes");
				offered = new ArrayList(types.Items).ToArray();
				types.SelectedItem = "Test logger";
				form.DialogResult = DialogResult.OK;
				return true;
			});
			ClickButton(13);
			Assert.Equal(new object[] { "Derived site", "Test logger" }, offered);
			Assert.Equal("createnewsite", m_Family.Received[0]);
			Assert.Equal(new object[] { "Test logger" }, ((ArrayList)m_Family.Received[1]).ToArray());
		}

		[Fact]
		public void DerivedSiteMadeFromTheContextMenuAddsItsFlowsAndShowsItsLinks()
		{
			Start();
			ContextMenuItem(Node("Database", "North"), "Create derived site").PerformClick();
			Form view = (Form)Application.OpenForms[Application.OpenForms.Count - 1];
			ListBox flows = Control<ListBox>(view, "m_lstAvailable");
			flows.SelectedIndex = flows.FindStringExact("Inlet\\Flow 1a Average");
			Control<Button>(view, "m_btnAdd").PerformClick();
			flows.SelectedIndex = flows.FindStringExact("Outlet\\Flow 1a Average");
			Control<Button>(view, "m_btnSubtract").PerformClick();
			Control<Button>(view, "m_btnOK").PerformClick();
			Application.DoEvents();

			PWObject site = m_DB.FindObject("Derived site1", ObjectType.Site, null, false);
			Assert.True(site.IsDerivedSite);
			LoggingFunction derived = m_DB.GetLoggedData(site.Children[0]);
			double value;
			DateTime time;
			derived.GetFirstReading(out value, out time);
			Assert.Equal(new DateTime(2024, 1, 1), time);
			Assert.Equal(4, value, 6);
			TreeNode node = Node("Database", "North", "Derived site1");
			Assert.Equal(new[] { 9, 12, 12, 4 }, new[] { node.ImageIndex, node.Nodes[0].ImageIndex, node.Nodes[1].ImageIndex, node.Nodes[2].ImageIndex });
			Assert.Equal(new[] { "Inlet", "Outlet", "Derived Flow Average" }, Texts(node));
			Assert.Equal(11, Node("Database", "North", "Inlet", "Derived site1").ImageIndex);

			// New readings of a source are taken into the derived flow.
			m_DB.AddLoggingFunction(Flow("Inlet", 9));
			Application.DoEvents();
			m_DB.GetLoggedData(site.Children[0]).GetFirstReading(out value, out time);
			Assert.Equal(8, value, 6);

			m_DB.RenamePWObject(m_DB.FindObject("Inlet", ObjectType.Site, null, false), "Main");
			Application.DoEvents();
			Assert.Equal("Main", new DerivedSite(m_DB, site, false).Sources[0].m_SiteName);
			Assert.Equal("Main", node.Nodes[0].Text);
		}

		[Fact]
		public void ContextMenuOffersThePlugInsItemsForTheTypeAndRemovesThePhoneNumber()
		{
			DataBaseTests.TestConfig config = new DataBaseTests.TestConfig();
			config.SiteName = "Tower";
			config.PhoneNumber = "0123";
			m_DB.SetConfigData(config);
			Start();
			TreeNode tower = Node("Database", "Tower");
			Assert.Null(ContextMenuItem(tower, "Groups only"));
			ContextMenuItem(tower, "Graph").PerformClick();
			Assert.Equal(new object[] { "sentpwobject", tower.Tag }, m_Family.Received.ToArray());

			Answer(Press(DialogResult.OK));
			ContextMenuItem(tower, "Remove phone number").PerformClick();
			Assert.Equal("", m_DB.GetConfigData(tower.Tag as PWObject, true).PhoneNumber);
			Assert.Equal("", ((PWObject)tower.Tag).PhoneNumber);
		}

		[Fact]
		public void DeleteAsksFirstAndWaitsWhileTheVirtualCompanionSiteRemains()
		{
			DataBaseTests.TestConfig config = new DataBaseTests.TestConfig();
			config.SiteName = "Tower";
			config.HasVirtualSite = true;
			config.VirtualSiteName = "Tower B";
			m_DB.SetConfigData(config, true);
			Start();
			Click(Node("Database", "Tower"));
			Answer(Press(DialogResult.OK), Press(DialogResult.OK));
			ClickMenu("Delete site");
			Assert.NotNull(m_DB.FindObject("Tower", ObjectType.Site, null, false));

			Click(Node("Database", "Tower B"));
			Answer(Press(DialogResult.OK));
			ClickMenu("Delete site");
			Click(Node("Database", "Tower"));
			Answer(Press(DialogResult.OK));
			ClickMenu("Delete site");
			Assert.Null(m_DB.FindObject("Tower", ObjectType.Site, null, false));
			Assert.Equal(new[] { "North" }, Texts(Node("Database")));
		}

		[Fact]
		public void RenameTakesOnlyALegalNameTheUserConfirms()
		{
			Start();
			TreeNode tower = Node("Database", "Tower");
			foreach (string name in new[] { "Tower/2", "Water tower" })
			{
				Click(tower);
				ClickMenu("Rename site");
				Find<TextBox>(m_Tree).Text = name;
				Answer(Press(name.Contains("/") ? DialogResult.OK : DialogResult.Yes));
				tower.EndEdit(false);
				Assert.Equal(name.Contains("/") ? "Tower" : "Water tower", ((PWObject)tower.Tag).Name);
			}
			Assert.Equal("Water tower", tower.Text);
		}

		[Fact]
		public void BulkDeleteOffersNoShadowNodesAndBulkMoveMovesOnlyWhereAllowed()
		{
			Start();
			ContextMenuItem(Node("Database", "North"), "Create derived site").PerformClick();
			Form view = (Form)Application.OpenForms[Application.OpenForms.Count - 1];
			Control<ListBox>(view, "m_lstAvailable").SelectedIndex = 0;
			Control<Button>(view, "m_btnAdd").PerformClick();
			Control<Button>(view, "m_btnOK").PerformClick();
			Application.DoEvents();

			string[] offered = null;
			Answer(delegate(Form form)
			{
				if (!(form is BulkDeleteFrm))
					return false;
				TreeNode north = Control<TreeView>(form, "m_tvItems").Nodes[0];
				offered = new[] { Texts(north.Nodes[0]).Length.ToString(), Texts(north.Nodes[1]).Length.ToString() };
				north.Nodes[2].Checked = true;
				ClickLater(form, "m_btnOK");
				return true;
			}, Press(DialogResult.Yes));
			ClickMenu("Bulk delete");
			Assert.Equal(new[] { "1", "2" }, offered);
			Assert.Null(m_DB.FindObject("Outlet", ObjectType.Site, null, false));

			Answer(delegate(Form form)
			{
				if (!(form is BulkMoveFrm))
					return false;
				TreeView items = Control<TreeView>(form, "m_tvItems");
				items.Nodes[0].Nodes[1].Checked = true;
				items.Nodes[1].Checked = true;
				TreeView destinations = Control<TreeView>(form, "m_tvDestination");
				destinations.SelectedNode = destinations.Nodes[0].Nodes[0];
				ClickLater(form, "m_btnOK");
				return true;
			}, Press(DialogResult.Yes), Press(DialogResult.OK));
			ClickMenu("Bulk move");
			Assert.Equal(new[] { "Derived site1", "Inlet", "Tower" }, Texts(Node("Database", "North")));
			Assert.Null(Node("Database", "Inlet"));
		}

		[Fact]
		public void ViewsAndFormatDataTypeApplyWhatTheirWindowsWereGiven()
		{
			Start();
			Answer(delegate(Form form)
			{
				if (!(form is CreateViews))
					return false;
				Control<Button>(form, "m_btnAdd").PerformClick();
				Control<TextBox>(form, "m_txtFilter").Text = "*let";
				Control<Button>(form, "m_btnOK").PerformClick();
				return true;
			});
			ClickMenu("Views");
			Assert.Equal(new[] { "Inlet", "Outlet" }, Texts(Node("Views", "View1")));

			Click(Node("Database", "North", "Inlet", "Flow 1a Average"));
			ClickMenu("Format data type");
			Form form2 = (Form)((IPlugBI)m_Browse).Host.GetPlugInForm(m_Browse, 0);
			Control<CheckBox>(form2, "m_chkAllOfName").Checked = true;
			ComboBox units = Control<ComboBox>(form2, "m_cboUnits");
			units.SelectedIndex = units.FindStringExact(new DataUnitsType(DataUnitsEnum.m3PerHour).ToString());
			Control<Button>(form2, "m_btnOK").PerformClick();
			Assert.Equal(DataUnitsEnum.m3PerHour, (DataUnitsEnum)m_DB.GetLoggedData(m_DB.FindObject("Flow 1a Average", ObjectType.LoggingFunction, m_DB.FindObject("Outlet", ObjectType.Site, null, false), false)).DataUnits);
		}

		[Fact]
		public void DragAndDropMovesAnObjectOnlyWhereTheDatabaseAllows()
		{
			Start();
			PWObject tower = m_DB.FindObject("Tower", ObjectType.Site, null, false);
			foreach (TreeNode target in new[] { Node("Database", "North", "Inlet", "Flow 1a Average"), Node("Database", "North") })
			{
				target.EnsureVisible();
				Rectangle bounds = target.Bounds;
				Point screen = m_Tree.PointToScreen(new Point(bounds.X + 2, bounds.Y + bounds.Height / 2));
				DataObject data = new DataObject("DalleRex.CommonData.PWObject", tower);
				Raise(m_Tree, "OnDragDrop", new DragEventArgs(data, 0, screen.X, screen.Y, DragDropEffects.Move, DragDropEffects.Move));
				Application.DoEvents();
			}
			// Dropped on the empty space below the last node: nothing moves.
			Point below = m_Tree.PointToScreen(new Point(2, m_Tree.ClientSize.Height - 2));
			Raise(m_Tree, "OnDragDrop", new DragEventArgs(new DataObject("DalleRex.CommonData.PWObject", tower), 0, below.X, below.Y, DragDropEffects.Move, DragDropEffects.Move));
			Assert.Equal("North", tower.Parent.Name);
			Assert.NotNull(Node("Database", "North", "Tower"));
		}

		[Fact]
		public void ExecAnswersTheCommandsOtherPartsSend()
		{
			BrowseControl.BrowseControl early = new BrowseControl.BrowseControl();
			((IPlugBI)early).Exec(new PlugCmd(null, "BrowseWindow", "hideaddsiteicon", null));
			Assert.False(((IPlugBI)early).ToolBars[0].Items[13].Available);
			Start();
			IHostBI host = Singleton.Instance.Host;
			ArrayList results;
			host.ExecuteReturn(new PlugCmd(null, "BrowseWindow", "findpwobject", new ArrayList { "Inlet", "Flow 1a Average" }), out results);
			ArrayList found = (ArrayList)((PlugCmd)results[0]).ArgOut;
			Assert.Equal("Flow 1a Average", ((PWObject)found[0]).Name);
			Assert.Equal(3, ((LoggingFunction)found[1]).NumPoints);

			Click(Node("Database", "North"));
			host.ExecuteReturn(new PlugCmd(null, "BrowseWindow", "getselectedloggeddata", null), out results);
			Assert.Equal(4, ((ArrayList)((PlugCmd)results[0]).ArgOut).Count);
			host.ExecuteReturn(new PlugCmd(null, "$browser", "getselectedpwobject", null), out results);
			Assert.Equal("North", ((PWObject)((ArrayList)((PlugCmd)results[0]).ArgOut)[0]).Name);
			host.ExecuteReturn(new PlugCmd(null, "BrowseWindow", "getpwimages", null), out results);
			Assert.Equal(15, ((ImageList)((PlugCmd)results[0]).ArgOut).Images.Count);
			host.Execute(new PlugCmd(null, "BrowseWindow", "seterrorobject", m_DB.FindObject("Tower", ObjectType.Site, null, false)));
			Assert.Equal(7, Node("Database", "Tower").ImageIndex);
		}
	}
}
