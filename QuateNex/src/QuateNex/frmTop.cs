/*
 * Hosts the application's main MDI window, loading plug-ins during the splash screen and merging
 * their menu items, status bar panels and toolbars into its own. A timer started by ShowSplash
 * calls Init while the splash dialog is modal. Init sorts the loaded plug-ins into the singleton's
 * lists, then SetupPlugInResources records how many panels and toolbars are permanent before
 * adding the plug-ins' own. When the active MDI child changes, UpdatePlugInFormResources removes
 * the non-permanent items, adds those of the active plug-in form and sets the print menu items
 * from it. Messages are kept in a list, appended to a dated file per day and shown in an optional
 * messages window. The window layout and message settings are binary-serialized to a file on close
 * and read back on load.
 */
using System;
using System.Drawing;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using System.ComponentModel;
using System.Globalization;
using System.Resources;
using System.Threading;
using System.Linq;
using System.Text;
using System.Runtime.InteropServices;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using Microsoft.Win32;

using DalleRex.PlugIn;
using DalleRex.CommonLib;
using DalleRex.DataBaseLibrary;

using Valmebex.Utilities;
using Valmebex.Mapping;

namespace QuateNex
{
	public class frmTop : Form
	{
		/// <summary>
		/// Relative path under the common application data folder; the constructor swaps its
		/// backslashes for the platform's directory separator.
		/// </summary>
		private const string				MESSAGELOG_DIRECTORY		= @"Valmebex\DalleRex\Log";
		/// <summary>
		/// Form-specific status bar panels are inserted at this index, right after sbpDefault, so
		/// they sit before the permanent plug-in panels.
		/// </summary>
		private const int					PLUGIN_STATUS_BAR_PANEL_INDEX	= 1;
		private const int					PLUGIN_MENU_INDEX				= 1;
		/// <summary>
		/// Windows close-request message number, watched in WndProc.
		/// </summary>
		private const int					WM_CLOSE						= 0x0010;
		/// <summary>
		/// Number of status bar panels that stay for the whole session; panels beyond this count
		/// belong to the active plug-in form and are removed when it changes.
		/// </summary>
		private int							m_iPermanentStatusBarPanelsCount;
		/// <summary>
		/// Number of toolbars that stay; toolbars at or past this index in the top panel are
		/// removed when the active form changes, except the ones named in that check.
		/// </summary>
		public int							m_iPermanentToolBarsCount;
		private System.Windows.Forms.MainMenu	mnuTop;
		private System.Windows.Forms.MenuItem	mnuFile;
		private System.Windows.Forms.MenuItem	mnuPageSetup;
		private System.Windows.Forms.MenuItem	menuItem1;
		private System.Windows.Forms.MenuItem	mmnuMain;
		private System.Windows.Forms.MenuItem	mnuFileProperties;
		private System.Windows.Forms.MenuItem	menuItem2;
		private System.Windows.Forms.MenuItem	mnuFileExit;
		private System.Windows.Forms.Splitter	splBrowse;
		private System.Windows.Forms.Panel		panBrowse;
		private System.Windows.Forms.StatusBarPanel	sbpDefault;
		private System.Windows.Forms.StatusBar	staMain;
		private System.Windows.Forms.MenuItem	menuItem5;
		private System.Windows.Forms.MenuItem	mnuHelp;
		private System.Windows.Forms.MenuItem	mniPlugInfo;
		private System.Windows.Forms.MenuItem	mniAbout;
		private System.Windows.Forms.MenuItem	mniPrint;
		private System.Windows.Forms.MenuItem	mniPrintPreview;
		private System.ComponentModel.IContainer	components;
		private System.Windows.Forms.MenuItem	mniManual;
		private System.Windows.Forms.MenuItem	m_mniView;
		private System.Windows.Forms.MenuItem	m_mniViewDatabase;
		private System.Windows.Forms.MenuItem	menuItem4;
		private System.Windows.Forms.MenuItem	m_mniViewMessages;
		private ValmebexBtn					btnCloseDB;
		private DalleRexHeader			PWHeadDatabase;
		private MessagesCtrlSettings		m_MsgSettings = new MessagesCtrlSettings();
		/// <summary>
		/// In-memory message log handed to the messages window, also used as the lock object while
		/// writing the log file.
		/// </summary>
		private List<PWMessage>				m_LogMessages = new List<PWMessage>();
		/// <summary>
		/// Set once a close message arrives, so the messages window's Closing handler keeps its
		/// visible setting for the next start.
		/// </summary>
		private bool						m_AppClosing;
		private delegate void				SaveMessageDelegate(PWMessage a_MessageToSave);
		/// <summary>
		/// Holds PlugInFormPosition records, searched by type name in FindPlugInFormPosition.
		/// </summary>
		public ArrayList					PlugInFormPositions 		= new ArrayList();
		private Panel						m_pnlDB;
		private string						m_Version = "";
		private frmMessages					m_frmMessages;
		private ListMsgBox					m_ErrorsFrm;
		public static ResourceManagerEx		resourceManager = new ResourceManagerEx("DalleRex.Language", System.Reflection.Assembly.GetExecutingAssembly());
		private string						m_MessageLogDirectory;

		private frmSplash m_frmSplash;
		System.Windows.Forms.Timer m_Timer;

		public ToolStripContainer m_toolStripContainer;

		[DllImport("shell32.dll")]
		public static extern uint ShellExecuteA(uint hWnd, string lpszOp, string lpszFile, string lpszParams, string lpszDir, uint FsShowCmd);

		[DllImport("user32")]
		public static extern uint GetDesktopWindow();

		/// <summary>
		/// Snapshot of window bounds, browse panel visibility and splitter position; the getter
		/// builds a new AppSettings on every read and the setter applies all six values.
		/// </summary>
		private AppSettings		Settings
		{
			get
			{
				AppSettings settings = new AppSettings();

				settings.Left = Left;
				settings.Top = Top;
				settings.Height = Height;
				settings.Width = Width;
				settings.Visible = panBrowse.Visible;
				settings.SplitterBrowsePos = splBrowse.SplitPosition;

				return settings;
			}
			set
			{
				Left = value.Left;
				Top = value.Top;
				Height = value.Height;
				Width = value.Width;
				panBrowse.Visible = value.Visible;
				splBrowse.SplitPosition = value.SplitterBrowsePos;
			}
		}
		
		public				frmTop()
		{
			// Computed first so the shared application log, SaveMessage and LoadMessages all use
			// the same folder.
			m_MessageLogDirectory = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), MESSAGELOG_DIRECTORY.Replace('\\', System.IO.Path.DirectorySeparatorChar));
			ApplicationLog.Instance.Location = m_MessageLogDirectory;

			// Resources are looked up in the user's formatting culture rather than the installed
			// UI language.
			Thread.CurrentThread.CurrentUICulture = System.Globalization.CultureInfo.CurrentCulture;

			InitializeComponent();

			// With a -dev command-line argument the background image set in InitializeComponent is
			// cleared.
			if (Environment.GetCommandLineArgs().Contains("-dev"))
			{
				BackgroundImage = null;
			}
			// The error list window is created up front as an MDI child so ErrorMessage can add to
			// it at any time.
			m_ErrorsFrm = new ListMsgBox(true, resourceManager.GetString(("srError")));
			m_ErrorsFrm.MdiParent = this;

			this.PWHeadDatabase.LabelText = resourceManager.GetString("srDatabase");
			m_Version = Singleton.Instance.GetVersion(resourceManager.GetString("srVersion"));

			m_frmSplash = new frmSplash();
		}

		public	Panel			GetBrowserPanel()
		{
			return panBrowse;
		}

		/// <summary>
		/// Starts a 3000 ms timer and then blocks in the modal splash dialog; the dialog's message
		/// loop still delivers the Tick, which runs Init while the splash is up.
		/// </summary>
		public  void			ShowSplash()
		{
			m_Timer = new System.Windows.Forms.Timer();
			m_Timer.Interval = 3000;
			m_Timer.Tick += new System.EventHandler(this.timer_Tick);
			m_Timer.Start();
			m_frmSplash.ShowDialog();
		}

		private  void			timer_Tick(object sender, System.EventArgs e)
		{
			// Stopped first so Init runs only once.
			m_Timer.Stop();
			m_Timer = null;
			Init();
		}

		/// <summary>
		/// Registers the host itself, loads and sorts the plug-ins, and files each one into every
		/// list whose interface it supports, so one plug-in can sit in several lists. If Load
		/// returns false nothing is filed. Any exception goes to the host's ShowError command, and
		/// the splash is faded out either way.
		/// </summary>
		public	void			Init()
		{
			try
			{
				Singleton.Instance.Host.Register((IPlugBI)Singleton.Instance.Host);
				PlugList plugIns = new PlugList();
				plugIns.OnLoad += new PlugList.Loading(alPlugIns_OnLoad);
				if (plugIns.Load())
				{
					plugIns.Sort();
	
					foreach (PlugItem plug in plugIns)
					{
						if (ReflectionUtilities.DoesObjectSupportInterface(plug.Instance, "DalleRex.PlugIn.IPlugBI"))
						{
							Singleton.Instance.Plugs.Add(plug);
						}
						if (ReflectionUtilities.DoesObjectSupportInterface(plug.Instance, "DalleRex.PlugIn.IPlugInReport"))
						{
							Singleton.Instance.ReportPlugIns.Add(plug);
						}
						if (ReflectionUtilities.DoesObjectSupportInterface(plug.Instance, "DalleRex.PlugIn.IPlugInFileFormat"))
						{
							Singleton.Instance.ImportExportPlugIns.Add(plug);
						}
					}
	
					// Menu items, panels and toolbars are merged before the plug-ins are
					// initialised.
					SetupPlugInResources();
					Singleton.Instance.Plugs.InitAll();
				}
			}
			catch (Exception ex)
			{
				Singleton.Instance.Host.Execute(new PlugCmd((IPlugBI)null, "Host", "ShowError", ex));
			}

			if (m_frmSplash != null)
			{
				m_frmSplash.FadeOut();
			}

		}

		/// <summary>
		/// Called by PlugList during loading with each plug-in's text, which is shown on the
		/// splash.
		/// </summary>
		private void alPlugIns_OnLoad(string strPlug)
		{
			if (m_frmSplash != null)
			{
				m_frmSplash.Message(strPlug);
			}
		}

		/// <summary>
		/// Marks the close before the base handler runs the closing sequence, during which MDI
		/// children such as the messages window close as well.
		/// </summary>
		protected override void WndProc(ref System.Windows.Forms.Message m)
		{
            int msg = m.Msg;
            if (msg == WM_CLOSE)
            {
                m_AppClosing = true;
            }
			base.WndProc(ref m);
		}

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code

		/// <summary>
		/// Builds a File menu with print, view and exit items and a Help menu; AddHostMenuItem
		/// later inserts plug-in menus before Help.
		/// </summary>
		private void InitializeComponent()
		{this.components = new System.ComponentModel.Container();
System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmTop));
this.m_toolStripContainer = new ToolStripContainer();
this.mnuTop = new System.Windows.Forms.MainMenu(this.components);
this.mnuFile = new System.Windows.Forms.MenuItem();
this.mniPrint = new System.Windows.Forms.MenuItem();
this.mniPrintPreview = new System.Windows.Forms.MenuItem();
this.mnuPageSetup = new System.Windows.Forms.MenuItem();
this.menuItem4 = new System.Windows.Forms.MenuItem();
this.m_mniView = new System.Windows.Forms.MenuItem();
this.m_mniViewDatabase = new System.Windows.Forms.MenuItem();
this.m_mniViewMessages = new System.Windows.Forms.MenuItem();
this.menuItem1 = new System.Windows.Forms.MenuItem();
this.mnuFileProperties = new System.Windows.Forms.MenuItem();
this.menuItem2 = new System.Windows.Forms.MenuItem();
this.mnuFileExit = new System.Windows.Forms.MenuItem();
this.mnuHelp = new System.Windows.Forms.MenuItem();
this.mniPlugInfo = new System.Windows.Forms.MenuItem();
this.menuItem5 = new System.Windows.Forms.MenuItem();
this.mniAbout = new System.Windows.Forms.MenuItem();
this.mniManual = new System.Windows.Forms.MenuItem();
this.staMain = new System.Windows.Forms.StatusBar();
this.sbpDefault = new System.Windows.Forms.StatusBarPanel();
this.splBrowse = new System.Windows.Forms.Splitter();
this.panBrowse = new System.Windows.Forms.Panel();

this.m_pnlDB = new System.Windows.Forms.Panel();
this.btnCloseDB = new DalleRex.CommonLib.ValmebexBtn();
this.PWHeadDatabase = new DalleRex.CommonLib.DalleRexHeader();
m_toolStripContainer.SuspendLayout();
((System.ComponentModel.ISupportInitialize)(this.sbpDefault)).BeginInit();
this.panBrowse.SuspendLayout();
((System.ComponentModel.ISupportInitialize)(this.btnCloseDB)).BeginInit();
this.SuspendLayout();
            m_toolStripContainer.AccessibleRole = System.Windows.Forms.AccessibleRole.MenuBar;
            m_toolStripContainer.BottomToolStripPanelVisible = false;
            m_toolStripContainer.ContentPanel.BackColor = System.Drawing.Color.Transparent;
            resources.ApplyResources(m_toolStripContainer.ContentPanel, "m_toolStripContainer.ContentPanel");
            resources.ApplyResources(m_toolStripContainer, "m_toolStripContainer");
            m_toolStripContainer.LeftToolStripPanelVisible = false;
            m_toolStripContainer.Name = "m_toolStripContainer";
            m_toolStripContainer.RightToolStripPanelVisible = false;
// 
// mnuTop
// 
this.mnuTop.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
this.mnuFile,
this.mnuHelp
});
// 
// mnuFile
// 
this.mnuFile.Index = 0;
this.mnuFile.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
this.mniPrint,
this.mniPrintPreview,
this.mnuPageSetup,
this.menuItem4,
this.m_mniView,
this.menuItem1,
this.mnuFileProperties,
this.menuItem2,
this.mnuFileExit});
resources.ApplyResources(this.mnuFile, "mnuFile");
// 
// mniPrint
// 
resources.ApplyResources(this.mniPrint, "mniPrint");
this.mniPrint.Index = 0;
this.mniPrint.Click += new System.EventHandler(this.mniPrint_Click);
// 
// mniPrintPreview
// 
resources.ApplyResources(this.mniPrintPreview, "mniPrintPreview");
this.mniPrintPreview.Index = 1;
this.mniPrintPreview.Click += new System.EventHandler(this.mniPrintPreview_Click);
// 
// mnuPageSetup
// 
resources.ApplyResources(this.mnuPageSetup, "mnuPageSetup");
this.mnuPageSetup.Index = 2;
this.mnuPageSetup.Click += new System.EventHandler(this.mnuPageSetup_Click);
// 
// menuItem4
// 
this.menuItem4.Index = 3;
resources.ApplyResources(this.menuItem4, "menuItem4");
// 
// m_mniView
// 
this.m_mniView.Index = 4;
this.m_mniView.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
this.m_mniViewDatabase,
this.m_mniViewMessages});
resources.ApplyResources(this.m_mniView, "m_mniView");
// 
// m_mniViewDatabase
// 
this.m_mniViewDatabase.Index = 0;
resources.ApplyResources(this.m_mniViewDatabase, "m_mniViewDatabase");
this.m_mniViewDatabase.Click += new System.EventHandler(this.m_mniViewDatabase_Click);
// 
// m_mniViewMessages
// 
this.m_mniViewMessages.Index = 1;
resources.ApplyResources(this.m_mniViewMessages, "m_mniViewMessages");
this.m_mniViewMessages.Click += new System.EventHandler(this.m_mniViewMessages_Click);
// 
// menuItem1
// 
this.menuItem1.Index = 5;
resources.ApplyResources(this.menuItem1, "menuItem1");
// 
// mnuFileProperties
// 
this.mnuFileProperties.Index = 6;
resources.ApplyResources(this.mnuFileProperties, "mnuFileProperties");
this.mnuFileProperties.Click += new System.EventHandler(this.mnuFileProperties_Click);
// 
// menuItem2
// 
this.menuItem2.Index = 7;
resources.ApplyResources(this.menuItem2, "menuItem2");
// 
// mnuFileExit
// 
this.mnuFileExit.Index = 8;
resources.ApplyResources(this.mnuFileExit, "mnuFileExit");
this.mnuFileExit.Click += new System.EventHandler(this.mnuFileExit_Click);
// 
// mnuHelp
// 
this.mnuHelp.Index = 1;
this.mnuHelp.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
this.mniPlugInfo,
this.menuItem5,
this.mniAbout,
this.mniManual});
resources.ApplyResources(this.mnuHelp, "mnuHelp");
// 
// mniPlugInfo
// 
this.mniPlugInfo.Index = 0;
resources.ApplyResources(this.mniPlugInfo, "mniPlugInfo");
this.mniPlugInfo.Click += new System.EventHandler(this.mniPlugInfo_Click);
// 
// menuItem5
// 
this.menuItem5.Index = 1;
resources.ApplyResources(this.menuItem5, "menuItem5");
// 
// mniAbout
// 
this.mniAbout.Index = 2;
resources.ApplyResources(this.mniAbout, "mniAbout");
this.mniAbout.Click += new System.EventHandler(this.mniHelpAboutClick);
// 
// mniManual
// 
this.mniManual.Index = 3;
resources.ApplyResources(this.mniManual, "mniManual");
this.mniManual.Click += new System.EventHandler(this.mniManual_Click);
// 
// staMain
// 
resources.ApplyResources(this.staMain, "staMain");
this.staMain.Name = "staMain";
this.staMain.Panels.AddRange(new System.Windows.Forms.StatusBarPanel[] {
this.sbpDefault});
this.staMain.ShowPanels = true;
this.staMain.SizingGrip = false;
// 
// sbpDefault
// 
this.sbpDefault.AutoSize = System.Windows.Forms.StatusBarPanelAutoSize.Spring;
resources.ApplyResources(this.sbpDefault, "sbpDefault");
// 
// splBrowse
// 
this.splBrowse.BackColor = System.Drawing.SystemColors.Control;
this.splBrowse.Cursor = System.Windows.Forms.Cursors.VSplit;
resources.ApplyResources(this.splBrowse, "splBrowse");
this.splBrowse.Name = "splBrowse";
this.splBrowse.TabStop = false;
// 
// panBrowse
// 
                this.panBrowse.BackColor = System.Drawing.SystemColors.Window;
this.panBrowse.Controls.Add(this.m_pnlDB);
this.panBrowse.Controls.Add(this.btnCloseDB);
this.panBrowse.Controls.Add(this.PWHeadDatabase);
resources.ApplyResources(this.panBrowse, "panBrowse");
this.panBrowse.Name = "panBrowse";
this.panBrowse.Resize += new System.EventHandler(this.panBrowse_Resize);
// 
// m_pnlDB
// 
resources.ApplyResources(this.m_pnlDB, "m_pnlDB");
this.m_pnlDB.Name = "m_pnlDB";
// 
// btnCloseDB
// 
resources.ApplyResources(this.btnCloseDB, "btnCloseDB");
this.btnCloseDB.MouseDownImage = ((System.Drawing.Image)(resources.GetObject("btnCloseDB.MouseDownImage")));
this.btnCloseDB.MouseOverImage = ((System.Drawing.Image)(resources.GetObject("btnCloseDB.MouseOverImage")));
this.btnCloseDB.MouseUpImage = ((System.Drawing.Image)(resources.GetObject("btnCloseDB.MouseUpImage")));
this.btnCloseDB.Name = "btnCloseDB";
this.btnCloseDB.TabStop = false;
this.btnCloseDB.Click += new System.EventHandler(this.btnCloseDB_Click);
// 
// PWHeadDatabase
// 
this.PWHeadDatabase.BackColor = System.Drawing.SystemColors.Window;
resources.ApplyResources(this.PWHeadDatabase, "PWHeadDatabase");
this.PWHeadDatabase.LabelText = "Database";
this.PWHeadDatabase.Name = "PWHeadDatabase";
this.PWHeadDatabase.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
// 
// $this
// 
resources.ApplyResources(this, "$this");
this.BackgroundImage = global::DalleRex.Language.worldlog_2;
this.Controls.Add(this.splBrowse);
this.Controls.Add(this.panBrowse);
this.Controls.Add(this.staMain);
this.Controls.Add(this.m_toolStripContainer);
this.DoubleBuffered = true;
this.IsMdiContainer = true;
this.Menu = this.mnuTop;
this.Name = "frmTop";
this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
this.Closed += new System.EventHandler(this.frmTop_Closed);
this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.frmTop_FormClosed);
this.Load += new System.EventHandler(this.frmTop_Load);
this.Shown += new System.EventHandler(this.frmTop_Shown);
this.MdiChildActivate += new System.EventHandler(this.frmTop_MdiChildActivate);
m_toolStripContainer.ResumeLayout(false);
m_toolStripContainer.PerformLayout();
((System.ComponentModel.ISupportInitialize)(this.sbpDefault)).EndInit();
this.panBrowse.ResumeLayout(false);
((System.ComponentModel.ISupportInitialize)(this.btnCloseDB)).EndInit();
this.ResumeLayout(false);
}





#endregion
		/// <summary>
		/// Checks the menu item and opens or closes the messages window to match; LoadSettings uses
		/// it to restore the saved state.
		/// </summary>
		public	void			SetMessagesMenuItem(bool a_blnChecked)
		{
			this.m_mniViewMessages.Checked = a_blnChecked;
			delShowMessagesFrm(a_blnChecked);
		}

		/// <summary>
		/// Shows or hides the browse panel together with its splitter and the menu check.
		/// </summary>
		public	void			SetDatabaseMenuItem(bool a_blnChecked)
		{
			m_mniViewDatabase.Checked = a_blnChecked;
			splBrowse.Visible = a_blnChecked;
			panBrowse.Visible = a_blnChecked;
		}

		/// <summary>
		/// Finds a top-level menu whose text equals the item's title, or inserts a new one just
		/// before the last top-level menu; with File and Help, a new menu goes at index 1, between
		/// them. The item is then added under it, so plug-ins that use the same title share one
		/// menu.
		/// </summary>
		public	void 			AddHostMenuItem(PWMenuItem aobjItem)
		{
			MenuItem objHostItem = null;

			foreach (MenuItem item in mnuTop.MenuItems)
			{
				if (item.Text == aobjItem.Title)
				{
					objHostItem = item;
					break;
				}
			}

			if (objHostItem == null)
			{
				objHostItem = new MenuItem(aobjItem.Title);
				mnuTop.MenuItems.Add(mnuTop.MenuItems.Count - 1, objHostItem);
			}

			if (objHostItem != null)
			{
				objHostItem.MenuItems.Add(aobjItem);
			}


			// Remembers the host menu used last.
			mmnuMain = objHostItem;
		}

		/// <summary>
		/// Plug-ins are terminated first and the error logger is closed last.
		/// </summary>
		private static		void Shutdown()
		{
			Singleton.Instance.Plugs.TermAll();
			ErrorLogger.Close();
		}
				
		/// <summary>
		/// When called from another thread it re-posts itself to the UI thread with BeginInvoke, so
		/// the caller does not wait for the write. The line is appended to a file named after
		/// today's date, tab-separated as date, type and message, which is the layout LoadMessages
		/// splits.
		/// </summary>
		public	void			SaveMessage(PWMessage a_MessageToSave)
		{
			if (this.InvokeRequired)
			{
				SaveMessageDelegate method = new SaveMessageDelegate(SaveMessage);
				object[] args = { a_MessageToSave };
				this.BeginInvoke(method, args);
				return;
			}

			lock (m_LogMessages)
			{
				string fileFullPath = System.IO.Path.Combine(m_MessageLogDirectory, (DateTime.Today.ToString(@"dd MMMM yyyy") + ".log"));
				// Waits up to 10000 ms for the shared writer lock; on timeout an exception is
				// thrown before the file is opened.
				ApplicationLog.LogFileLock.AcquireWriterLock(10000);
				TextWriter tw = new StreamWriter(fileFullPath, true);
				string strLogMessage = string.Format("{0}\t{1}\t{2}",
					a_MessageToSave.Date.ToString(),
					a_MessageToSave.Type.ToString(),
					a_MessageToSave.Message);
				tw.WriteLine(strLogMessage);
				tw.Close();
				ApplicationLog.LogFileLock.ReleaseWriterLock();
			}
		}

		/// <summary>
		/// Builds the file names for today and the previous four days, deletes every other file in
		/// the log folder, and reloads only today's file into m_LogMessages, keeping its last 100
		/// lines.
		/// </summary>
		public	void			LoadMessages()
		{
			string[] strFileNames = new string[5];
			for (int i = 0; i < 5; i++)
			{
				// i = 0 is today, so strFileNames[0] is the file read back below.
				strFileNames[i] = System.IO.Path.Combine(m_MessageLogDirectory, (DateTime.Today.AddDays(i * (-1)).ToString(@"dd MMMM yyyy") + ".log"));
			}

			DirectoryInfo dirInfo = new DirectoryInfo(m_MessageLogDirectory);

			if (!Directory.Exists(m_MessageLogDirectory))
			{
				Directory.CreateDirectory(m_MessageLogDirectory);
			}

			foreach (FileInfo file in dirInfo.GetFiles())
			{
				bool blnDelete = false;
				foreach (string strFileName in strFileNames)
				{
					if (file.FullName == strFileName)
					{
						blnDelete = true;
					}
				}

				// blnDelete is true when the file matches one of the five names, so only files
				// that match none of them are deleted.
				if (!blnDelete)
				{
					file.Delete();
				}
			}

			List<PWMessage> messages = new List<PWMessage>();
			{
				if (File.Exists(strFileNames[0]))
				{
					ApplicationLog.LogFileLock.AcquireReaderLock(10000);
					StreamReader sr = new StreamReader(strFileNames[0]);
					List<string> logMessages = new List<string>();
					while (!sr.EndOfStream)
					{
						logMessages.Add(sr.ReadLine());
					}
					sr.Close();
					ApplicationLog.LogFileLock.ReleaseReaderLock();
					// E.g. with 250 lines, RemoveRange(0, 150) drops the oldest 150 and keeps the
					// newest 100.
					if (logMessages.Count > 100)
					{
						logMessages.RemoveRange(0, logMessages.Count - 100);
					}

					foreach (string logMessage in logMessages)
					{
						string[] strMessageParts = logMessage.Split(new string[] {"\t"}, StringSplitOptions.None);
						DateTime dt = DateTime.MinValue;

						// Lines whose first field is not a date are skipped; a dated line with an
						// unknown type or fewer than three fields shows the exception text in a
						// message box.
						if (DateTime.TryParse(strMessageParts[0], new LanguageConversion().DateTimeFormat, DateTimeStyles.None, out dt))
						{
							try
							{
								PWMessage msg = new PWMessage(dt, strMessageParts[2], (MessageType.MessageEnum)Enum.Parse(typeof(MessageType.MessageEnum), strMessageParts[1]));
								messages.Add(msg);
							}
							catch( Exception ex)
							{
								MessageBox.Show(ex.Message);
							}
						}
					}
					// The list is replaced only when today's file exists; otherwise the existing
					// list stays.
					m_LogMessages = messages;
				}
			}
		}

		private void mniHelpAboutClick(object sender, System.EventArgs e)
		{
			frmAbout objAboutForm = new frmAbout();
			objAboutForm.ShowDialog();
		}

		private void mnuFileExit_Click(object sender, System.EventArgs e)
		{
			this.Close();
		}

		/// <summary>
		/// Any failure while building or showing the properties dialog is rethrown wrapped in
		/// PlugListException.
		/// </summary>
		private void mnuFileProperties_Click(object sender, System.EventArgs e)
		{
			try
			{
				PropertiesForm propertiesFrm = new PropertiesForm(Singleton.Instance.Host);
				GetPropertyPages(propertiesFrm);
				propertiesFrm.ShowDialog();
			}
			catch (Exception ex)
			{
				throw new PlugListException(resourceManager.GetString("srError"), ex);
			}
		}

		private void GetPropertyPages(PropertiesForm propertiesFrm)
		{
			//Use a dictionary since many plug-ins share the "Database Plug-In" Properties
			//If a user names a class and a plug-in declares one of the same name then
			// there may be problems.
			Dictionary<Type, PWTabPage> mapPages = new Dictionary<Type, PWTabPage>();

			foreach (PlugItem plug in Singleton.Instance.Plugs)
			{
				IPlugBI pwplug = plug.Instance as IPlugBI;
				if (pwplug.PropertyPages != null)
				{
					foreach (PWTabPage tabPage in pwplug.PropertyPages)
					{
						// A later plug-in's page with the same control type replaces an earlier
						// one.
						mapPages[tabPage.PropertyPageControl.GetType()] = tabPage;
					}
				}
			}

			//Always put the Database properties in the first tab
			//This removes flakyness with the "Database Plug-In"
			propertiesFrm.AddTabPage(mapPages[typeof(DatabasePropertiesControl)]);
			// Removed so the loop below does not add the database page twice; the lookup above
			// throws KeyNotFoundException when no plug-in supplied one.
			mapPages.Remove(typeof(DatabasePropertiesControl));

			foreach (PWTabPage page in mapPages.Values)
			{
				propertiesFrm.AddTabPage(page);
			}
		}

		private void mnuPlug_Click(object sender, System.EventArgs e)
		{
			MenuItem objMenuItem = (MenuItem)sender;
		}

		private void mnuToolbar_ButtonClick(object sender, ToolBarButtonClickEventArgs e)
		{
			ToolBar clickToolbar = (ToolBar)sender;
		}

		private void mniPlugInfo_Click(object sender, System.EventArgs e)
		{
			frmPlugInfo plugInfo = new frmPlugInfo();
			plugInfo.MdiParent	= this;
			plugInfo.Show();
		}

		/// <summary>
		/// Acts only when the active child prints and has print or preview enabled; a form without
		/// PrinterSettings gets a message instead of the dialog.
		/// </summary>
		private void mnuPageSetup_Click(object sender, System.EventArgs e)
		{
			try
			{
				IPlugInFormPrinting activePriTableForm = this.ActivePlugInForm as IPlugInFormPrinting;

				if (activePriTableForm != null && this.IsPlugInFormPrinting(activePriTableForm as Form))
				{
					if (activePriTableForm.EnableFilePrintPreview || activePriTableForm.EnableFilePrint)
					{
						PageSetupDialog dlgPageSetup = new PageSetupDialog();

						System.Drawing.Printing.PageSettings pageSettings = activePriTableForm.PrinterSettings;

						if (pageSettings != null)
						{
							dlgPageSetup.PageSettings = pageSettings;

							int orgMarginTop = dlgPageSetup.PageSettings.Margins.Top;
							int orgMarginBottom = dlgPageSetup.PageSettings.Margins.Bottom;
							int orgMarginLeft = dlgPageSetup.PageSettings.Margins.Left;
							int orgMarginRight = dlgPageSetup.PageSettings.Margins.Right;

							// In metric regions the margins are multiplied by 2.54 before the
							// Windows dialog opens, e.g. 100 becomes 254, as it converts them on
							// return; Mono's dialog converts both ways itself. On cancel the
							// original values are written back, because the dialog works on the
							// form's own PageSettings object.
							if (RegionInfo.CurrentRegion.IsMetric && Type.GetType("Mono.Runtime") == null)
							{
								dlgPageSetup.PageSettings.Margins.Top = (int)(dlgPageSetup.PageSettings.Margins.Top * 2.54);
								dlgPageSetup.PageSettings.Margins.Bottom = (int)(dlgPageSetup.PageSettings.Margins.Bottom * 2.54);
								dlgPageSetup.PageSettings.Margins.Left = (int)(dlgPageSetup.PageSettings.Margins.Left * 2.54);
								dlgPageSetup.PageSettings.Margins.Right = (int)(dlgPageSetup.PageSettings.Margins.Right * 2.54);
							}

							if (dlgPageSetup.ShowDialog() == DialogResult.OK)
							{
								// On OK the edited settings object is handed back to the form.
								activePriTableForm.PrinterSettings = dlgPageSetup.PageSettings;
							}
							else
							{
								dlgPageSetup.PageSettings.Margins.Top = orgMarginTop;
								dlgPageSetup.PageSettings.Margins.Bottom = orgMarginBottom;
								dlgPageSetup.PageSettings.Margins.Left = orgMarginLeft;
								dlgPageSetup.PageSettings.Margins.Right = orgMarginRight;
							}
						}
						else
						{
							MessageBox.Show(resourceManager.GetString("srPlugPrintSupport"));
						}
					}
				}
			}
			catch (Exception Exception)
			{
				MessageBox.Show(Exception.Message, "DalleRex", MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}

		private void panBrowse_Paint(object sender, PaintEventArgs e)
		{
		}

		/// <summary>
		/// Saves settings and terminates the plug-ins when the window closes, except in the
		/// designer.
		/// </summary>
		private void frmTop_Closed(object sender, EventArgs args)
		{
			if (!this.DesignMode)
			{
				SaveSettings();
				Shutdown();
			}
		}

		private void frmTop_Shown(object sender, EventArgs args)
		{
			// Places the toolbars joined at start again, side by side, now that the window is shown
			// and their visibility and widths can be read.
			foreach (PWToolBar toolbar in new ArrayList(m_toolStripContainer.TopToolStripPanel.Controls))
				AddToolBar(toolbar, false);
		}

		/// <summary>
		/// LoadMessages runs before LoadSettings because restoring a visible messages window builds
		/// it from m_LogMessages.
		/// </summary>
		private void frmTop_Load(object sender, EventArgs args)
		{
			if (!this.DesignMode)
			{
				m_mniViewDatabase.Checked = panBrowse.Visible;
				m_mniViewMessages.Checked = false;
				splBrowse.Visible = panBrowse.Visible;
				LoadMessages();
				LoadSettings();
			}
		}
		
		/// <summary>
		/// Controls that don't implement IBrowseCtrl are ignored.
		/// </summary>
		public	void			AddBrowseControl(Control ctrl)
		{
			if (ctrl is IBrowseCtrl)
				m_pnlDB.Controls.Add(ctrl);
		}

		/// <summary>
		/// Writes an ArrayList holding the window settings and the message settings with
		/// BinaryFormatter. FileMode.Create replaces any earlier file, errors during serialization
		/// are ignored, and the stream is closed in every case.
		/// </summary>
		private void			SaveSettings()
		{
			string filename = System.IO.Path.Combine(ConfigFile.RoamingUserApplicationData, "AppSettings.dat");
			
			Stream output = new FileStream(filename, FileMode.Create);
			try
			{
				ArrayList settings = new ArrayList();
				settings.Add(this.Settings);
				settings.Add(m_MsgSettings);

				IFormatter formattersave = new BinaryFormatter();
				formattersave.Serialize(output, settings);
			}
			catch
			{ }
			finally
			{
				output.Close();
			}
		}

		/// <summary>
		/// Keeps the current layout when no file exists. Items are matched by type, with the first
		/// of each kind winning, so their order in the list does not matter.
		/// </summary>
		private void			LoadSettings()
		{
			string filename = System.IO.Path.Combine(ConfigFile.RoamingUserApplicationData, "AppSettings.dat");

			//Check if there is previously saved application settings
			if (!System.IO.File.Exists(filename))
				return;

			Stream input = new FileStream(filename, FileMode.Open);
			try
			{
				ArrayList settings = null;
				MessagesCtrlSettings messageSettings = null;
				AppSettings appSettings = null;
				
				IFormatter formatterload = new BinaryFormatter();
				formatterload.Binder = new SettingsBinder();
					
				try
				{
					// An unreadable file or a type refused by SettingsBinder ends here: a warning
					// is logged and both settings stay null, so the current layout is kept.
					settings = (ArrayList)formatterload.Deserialize(input);
					foreach(object setting in settings)
					{
						if (appSettings == null)
							appSettings = setting as AppSettings;

						if (messageSettings == null)
							messageSettings = setting as MessagesCtrlSettings;
					}
				}
				catch
				{
					WarningMessage(resourceManager.GetString("srAppSettingsUpdated"));
				}

				if (appSettings != null)
				{
					// Applying the settings may hide the browse panel, so the menu check is
					// resynced.
					this.Settings = appSettings;	//set new app settings
					m_mniViewDatabase.Checked = panBrowse.Visible;
				}
				
				if (messageSettings != null)
				{
					m_MsgSettings = messageSettings;
					SetMessagesMenuItem(messageSettings.Visible);
				}
			}
			catch(System.Runtime.Serialization.SerializationException ex)
			{
				this.ErrorMessage(true, "Load Settings Error: " + ex.Message);
			}
			finally
			{
				input.Close();
			}
		}

		/// <summary>
		/// Limits which types the settings file may name: types from this assembly, primitives,
		/// enums, string, DateTime and ArrayList, plus arrays and List&lt;T&gt; of allowed types,
		/// checked recursively. For example List&lt;int&gt; passes, while
		/// Dictionary&lt;string,int&gt; is refused with a SerializationException.
		/// </summary>
		private sealed class SettingsBinder : SerializationBinder
		{
			public override Type BindToType(string assemblyName, string typeName)
			{
				// A type name that cannot be resolved is refused in the same way as a disallowed
				// type.
				Type type = Type.GetType(typeName + ", " + assemblyName, false);
				if (type == null || !IsAllowed(type))
					throw new SerializationException(typeName);
				return type;
			}

			private static bool IsAllowed(Type type)
			{
				if (type.IsArray)
					return IsAllowed(type.GetElementType());
				if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
					return IsAllowed(type.GetGenericArguments()[0]);
				if (type.Assembly == typeof(frmTop).Assembly)
					return true;
				return type.IsPrimitive || type.IsEnum || type == typeof(string) || type == typeof(DateTime) || type == typeof(ArrayList);
			}
		}

		private void AddToolBar(PWToolBar objToolBar, bool bPermanent)
		{
			int X = 0;
			objToolBar.GripStyle = ToolStripGripStyle.Hidden;
			if (objToolBar.Name == "")
				objToolBar.Name = "Plugin Toolbar";
			// The new toolbar is placed after the visible toolbars (and tlbrBrowse even when
			// hidden), each taking its width plus 3 pixels, on row 1. A toolbar already joined
			// is placed after those before it.
			foreach (PWToolBar toolbar in m_toolStripContainer.TopToolStripPanel.Controls)
			{
				if (toolbar == objToolBar)
					break;
				if (toolbar.Visible || (toolbar.Name == "tlbrBrowse"))
					X = X + toolbar.Width + 3;
			}

			// Placed before joining: Mono leaves a strip joined to a shown panel where it was.
			objToolBar.Location = new Point(X, 1);
			m_toolStripContainer.TopToolStripPanel.Join(objToolBar, X, 1);

			// Only toolbars added during setup count as permanent; frmTop_Shown and form changes
			// pass false.
			if (bPermanent)
				m_iPermanentToolBarsCount++;
		}

		/// <summary>
		/// Permanent panels go after the existing permanent ones, and form panels go at index 1,
		/// before them. E.g. with sbpDefault and two plug-in panels the count is 3, so a permanent
		/// panel lands at 3. Two form panels each land at 1, the second ahead of the first. A panel
		/// that already has a parent is rejected with an exception.
		/// </summary>
		public	void			AddStatusBarPanel(PWStatusBarPanel objPWStatusBarPanel, bool bPermanent)
		{
			int startSlot = (bPermanent) ? m_iPermanentStatusBarPanelsCount : PLUGIN_STATUS_BAR_PANEL_INDEX;

			if(objPWStatusBarPanel.Parent == null)    //if this control hasn't been added by user
			{
				staMain.Panels.Insert(startSlot, objPWStatusBarPanel);
				if (objPWStatusBarPanel.OnStatusBarDrawItemEventHandler != null)
				{
					//Caters for when another item is to be drawn on the panel
					// eg OwnerDrawn Panels
					staMain.DrawItem += objPWStatusBarPanel.OnStatusBarDrawItemEventHandler;
				}
			}
			else
			{
				throw new Exception(resourceManager.GetString("srStatusBarPanelsmustbenewlycreated"));
			}

			if (bPermanent)
				m_iPermanentStatusBarPanelsCount++;
		}

		/// <summary>
		/// The counts taken first make the host's own panels and toolbars permanent, and each
		/// plug-in item added afterwards raises them. Plug-ins not implementing IPlugBI are
		/// skipped, and any failure is wrapped in PlugListException.
		/// </summary>
		public	void			SetupPlugInResources()
		{
			try
			{
				m_iPermanentStatusBarPanelsCount = staMain.Panels.Count;
				m_iPermanentToolBarsCount = m_toolStripContainer.TopToolStripPanel.Controls.Count;
				foreach (PlugItem plug in Singleton.Instance.Plugs)
				{
					IPlugBI objPlugin = plug.Instance as IPlugBI;

					if (objPlugin == null)
						continue;

					if (objPlugin.MenuItems != null)
					{
						foreach(PWMenuItem objPWMenuItem in objPlugin.MenuItems)
						{
							AddHostMenuItem(objPWMenuItem);
						}
					}

					if (objPlugin.StatusBarPanels != null)
					{
						foreach(PWStatusBarPanel objPWStatusBar in objPlugin.StatusBarPanels)
						{
							AddStatusBarPanel(objPWStatusBar, true);
						}
					}

					if (objPlugin.ToolBars != null)
					{
						foreach(PWToolBar objPWToolBar in objPlugin.ToolBars)
						{
							AddToolBar(objPWToolBar, true);
						}
					}
				}	
			}
			catch(Exception ex)
			{
				throw new PlugListException(resourceManager.GetString("srError"), ex);
			}
		}

		/// <summary>
		/// Called on each MDI child activation with the active plug-in form, or null.
		/// </summary>
		public	void			UpdatePlugInFormResources(IPlugInForm objPlugInForm)
		{
			// Form panels fill the slots from index 1, so removing index 1 until only the
			// permanent count remains removes exactly those panels.
			while(staMain.Panels.Count > m_iPermanentStatusBarPanelsCount)
			{
				staMain.Panels.RemoveAt(PLUGIN_STATUS_BAR_PANEL_INDEX);
			}

			// The toolbar cleanup runs once per MDI child, so it does not run at all when no child
			// is open.
			foreach(Form objMdiForm in this.MdiChildren)
			{
				List<Control> controls = new List<Control>();
				m_toolStripContainer.TopToolStripPanel.SuspendLayout();
				// Copied first so that removing toolbars does not change the collection being
				// walked.
				foreach (ToolStrip c in m_toolStripContainer.TopToolStripPanel.Controls)
				{
					controls.Add (c);
				}
				foreach (ToolStrip c in controls)
				{
					// check to see if it is pw toolbar or ip's intenal toolbar
					if (controls.IndexOf(c) >= m_iPermanentToolBarsCount && c.Name != "tlbrBrowse" && c.Name != "InternetSMSBar" && c.Name != "FtpDownloadBar" && c.Name != "XiLog+Bar")
						m_toolStripContainer.TopToolStripPanel.Controls.Remove(c);
				}
				m_toolStripContainer.TopToolStripPanel.ResumeLayout();
			}

			if (objPlugInForm != null)
			{
				if (objPlugInForm.StatusBarPanels != null)
				{
					foreach (PWStatusBarPanel objPWStatusBarPanel in objPlugInForm.StatusBarPanels)
					{
						AddStatusBarPanel(objPWStatusBarPanel, false);
					}
				}

				if (objPlugInForm.ToolBars != null)
				{
					foreach (PWToolBar objPWToolBar in objPlugInForm.ToolBars)
					{
						AddToolBar(objPWToolBar, false);
					}
				}
			}

			// Enabled only for an active form that implements IPlugInFormPrinting and allows
			// printing.
			mniPrint.Enabled = (objPlugInForm != null && this.IsPlugInFormPrinting(objPlugInForm as Form) && (objPlugInForm as IPlugInFormPrinting).EnableFilePrint);

			string extentionName = "";

			string[] combinationText = new string[] {"Graph", resourceManager.GetString("srGraph"), 
														"Report", resourceManager.GetString("srReport")};

			if (mniPrint.Enabled)
			{
				// Pairs of search word and localized label; the last word found in the source
				// plug-in's name sets the suffix, e.g. a name containing Report gives a space plus
				// the srReport string.
				for (int i=0; i+1<combinationText.Length; i+=2)
				{
					if (objPlugInForm.SourcePlugIn.Name.LastIndexOf(combinationText[i]) != -1)
						extentionName = " " + combinationText[i+1];
				}


				mniPrint.Text = (resourceManager.GetString("srPrint") + extentionName + "...");
			}
			else
			{
				mniPrint.Text = (resourceManager.GetString("srPrint") + "...");
			}

			mniPrintPreview.Enabled = (objPlugInForm != null && this.IsPlugInFormPrinting(objPlugInForm as Form) && (objPlugInForm as IPlugInFormPrinting).EnableFilePrintPreview);

			mnuPageSetup.Enabled = (mniPrint.Enabled || mniPrintPreview.Enabled);

			if (mnuPageSetup.Enabled)
			{
				// Without a Graph or Report suffix the plug-in's name is used, dropping a trailing
				// " FORMAT" in any case; 7 is that text's length, so "Chart Format" becomes
				// "Chart".
				if (extentionName.Length == 0)
				{
					extentionName = objPlugInForm.SourcePlugIn.Name;
					if (extentionName.ToUpper().EndsWith(" FORMAT"))
						extentionName = extentionName.Substring(0, extentionName.Length - 7);
				}
				mnuPageSetup.Text = extentionName.Trim() + " " + resourceManager.GetString("srPageSetup");
			}
			else
			{
				mnuPageSetup.Text = resourceManager.GetString("srPageSetup");
			}

		}

		/// <summary>
		/// Null when no child is active or the active child does not implement IPlugInForm.
		/// </summary>
		public	IPlugInForm		ActivePlugInForm
		{
			get
			{
				IPlugInForm ipwForm = null;

				if (this.ActiveMdiChild != null && this.IsPlugInForm(this.ActiveMdiChild))
				{
					ipwForm = this.ActiveMdiChild as IPlugInForm;
				}

				return ipwForm;
			}
		}

		public	bool			IsPlugInForm(Form objForm)
		{
			return ReflectionUtilities.DoesObjectSupportInterface(objForm, "DalleRex.PlugIn.IPlugInForm");
		}

		public	bool			IsPlugInFormPrinting(Form objForm)
		{
			return ReflectionUtilities.DoesObjectSupportInterface(objForm, "DalleRex.PlugIn.IPlugInFormPrinting");
		}

		private void frmTop_MdiChildActivate(object sender, System.EventArgs e)
		{
			IPlugInForm activePlugInForm = this.ActivePlugInForm;
			this.UpdatePlugInFormResources(activePlugInForm);
		}

		/// <summary>
		/// Matches on the form's full type name and returns the first record found, or null.
		/// </summary>
		public PlugInFormPosition FindPlugInFormPosition(Form objForm)
		{
			string name = objForm.GetType().ToString();
			PlugInFormPosition retRecord = null;
			foreach(PlugInFormPosition record in PlugInFormPositions)
			{
				if(record.Name == name)
				{
					retRecord = record;
					break;
				}
			}
			return retRecord;
		}

		private void mniPrint_Click(object sender, System.EventArgs e)
		{
			IPlugInFormPrinting activePriTableForm = this.ActivePlugInForm as IPlugInFormPrinting;

			if (activePriTableForm != null && this.IsPlugInFormPrinting(activePriTableForm as Form))
			{
				if (activePriTableForm.EnableFilePrint)
				{
					activePriTableForm.Print();
				}
			}
		}

		private void mniPrintPreview_Click(object sender, System.EventArgs e)
		{
			IPlugInFormPrinting activePriTableForm = this.ActivePlugInForm as IPlugInFormPrinting;

			if (activePriTableForm != null && this.IsPlugInFormPrinting(activePriTableForm as Form))
			{
				if (activePriTableForm.EnableFilePrintPreview)
				{
					activePriTableForm.PrintPreview();
				}
			}
		}

		private void mniManual_Click(object sender, System.EventArgs e)
		{
			// The manual's relative path comes from the resource strings and is resolved against
			// the startup folder.
			string pdfPath = System.IO.Path.Combine(Application.StartupPath, resourceManager.GetString("strManualPath"));

			if (File.Exists(pdfPath))
			{
				const int WH_NOT_INSTALLED = 5;	// file format is not supported.	it says that files do not have execution associated with them(no pdf reader installed)
				uint hWnd = GetDesktopWindow();
				// Opens the file with its associated program; only the not-installed code is
				// reported, and other return values are ignored.
				uint returnCode = ShellExecuteA(hWnd, "Open", pdfPath, "", "", 1/*open normal*/);

				if (returnCode == WH_NOT_INSTALLED)
				{
					MessageBox.Show(resourceManager.GetString("srNoPDFReader"), resourceManager.GetString("srNotInstalled"));
				}
			}
			else
			{
				MessageBox.Show(pdfPath + " " + resourceManager.GetString("strDontExist"));
			}
		}

		public void Message(string strMessage)
		{
			//Reports Message
			this.AddLogMessage(strMessage, MessageType.MessageEnum.Message);
		}

		public void InternetMessage(string strMessage)
		{
			this.AddLogMessage(strMessage, MessageType.MessageEnum.InternetMessage);
		}
		
		/// <summary>
		/// Each message goes to the in-memory list, to today's log file and, if it is open, to the
		/// messages window.
		/// </summary>
		private void AddLogMessage(string strMessage, MessageType.MessageEnum a_Type)
		{
			PWMessage msg = new PWMessage(strMessage, a_Type);
			m_LogMessages.Add(msg);
			this.SaveMessage(msg);
			if(m_frmMessages != null)
				m_frmMessages.AddMessage(msg);
		}
		
		delegate void ShowMessagesFrm(bool bShow);

		/// <summary>
		/// Invoke waits until the window has been shown or closed on the UI thread.
		/// </summary>
		public	void ShowMessages(bool bShow)
		{
			ShowMessagesFrm objDel = new ShowMessagesFrm(delShowMessagesFrm);
			this.Invoke(objDel, new object[] {bShow});
		}

		/// <summary>
		/// Creates the window on first show and reapplies the saved column widths on every show.
		/// Hiding closes and drops it, so the next show builds a new window from m_LogMessages.
		/// </summary>
		private void delShowMessagesFrm(bool bShow)
		{
			m_MsgSettings.Visible = bShow;
			if(bShow)
			{
				if(m_frmMessages == null)
				{
					m_frmMessages = new frmMessages(m_LogMessages);
					m_frmMessages.Closing += new CancelEventHandler(this.m_frmMessages_Closing);
					m_frmMessages.MdiParent = this;
				}
				m_frmMessages.Visible = bShow;
				m_frmMessages.setColumnWidth(m_MsgSettings);
			}
			else
			{
				if (m_frmMessages != null) //allows form to be called when mouse isn't hovering
				{
					m_frmMessages.Close();
					m_frmMessages = null;
				}
			}
		}

		public void ErrorMessage(bool showErrorWindow, string strMessage)
		{
			if (showErrorWindow)
			{
				// Plug-ins report errors from their own threads too; the window is shown on the UI thread.
				if (InvokeRequired)
					BeginInvoke(new Action<string>(m_ErrorsFrm.AddMsg), strMessage);
				else
					m_ErrorsFrm.AddMsg(strMessage);
			}

			// Errors are logged whether or not the window is shown.
			this.AddLogMessage(strMessage, MessageType.MessageEnum.Error);
		}

		public void WarningMessage(string strMessage)
		{
			this.AddLogMessage(strMessage , MessageType.MessageEnum.Warning);
		}
		
		public void DebugMessage(string strMessage)
		{
		}

		/// <summary>
		/// Toggles the messages window against the menu's current check.
		/// </summary>
		private void m_mniViewMessages_Click(object sender, System.EventArgs e)
		{
			if(m_mniViewMessages.Checked)
			{
				delShowMessagesFrm(false);
				m_mniViewMessages.Checked = false;
			}
			else
			{
				delShowMessagesFrm(true);
				m_mniViewMessages.Checked = true;
			}
		}

		private void m_mniViewDatabase_Click(object sender, EventArgs e)
		{
			this.m_mniViewDatabase.Checked = !this.m_mniViewDatabase.Checked;
			this.panBrowse.Visible = this.m_mniViewDatabase.Checked;
			this.splBrowse.Visible = this.m_mniViewDatabase.Checked;
		}

		private void btnCloseDB_Click(object sender, EventArgs e)
		{
			this.SetDatabaseMenuItem(false);
		}

		//Purpose: To save the window size(along with col width)
		//after the message window has closed
		private void m_frmMessages_Closing(object sender, CancelEventArgs e)
		{
			//Save Col width
			m_frmMessages.getColumnWidth(m_MsgSettings);
			m_frmMessages = null;
			if (!m_AppClosing)  //if user has not exited the problem then the title checkbox must be altered
			{
				m_mniViewMessages.Checked = false;
				m_MsgSettings.Visible = false;
			}
		}

		/// <summary>
		/// Calls OnResise on each MapForm child whenever the browse panel changes size.
		/// </summary>
		private void panBrowse_Resize(object sender, System.EventArgs e)
		{
			foreach (Form objFrm in MdiChildren)
			{
				MapForm objMapForm = objFrm as MapForm;

				if (objMapForm != null)
				{
					objMapForm.OnResise();
				}
			}
		}

		/// <summary>
		/// Exits all message loops once the main window has closed.
		/// </summary>
		private void frmTop_FormClosed(object sender, FormClosedEventArgs e)
		{
			Application.Exit();
		}
	}
}
