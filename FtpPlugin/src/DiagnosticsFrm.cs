/*
 * Shows FTP diagnostics in a Windows Forms window: items from the plug-in's FtpLog fill one black
 * text tab per LogKey, and a "User Entry" tab drives a private FtpClient. Log items reach the tabs
 * in two hops. The log's event handlers put [key, item] pairs into a message queue, and a one-shot
 * timer drains that queue and posts a merged per-key batch to the UI thread through MessageLog.
 * User actions read control values on the UI thread and run client calls on pool threads. Those
 * calls then report back through SetConnection and UpdateDownloadList, which marshal to the UI
 * thread with Invoke. Closing or disposing the form unhooks the log and client events and closes a
 * live connection.
 */
namespace FtpPlugin
{
    using System;
    using System.Drawing;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.IO;
    using System.Windows.Forms;
    using Valmebex.Communications.FTP;
    using DalleRex.PlugIn;
    using System.Net;
    using DalleRex.CommonData;
    using System.Threading;
    using System.Linq;

    /// <summary>
    /// Diagnostics window for the plug-in. It has one tab per logged FTP session plus a "User
    /// Entry" tab with its own FtpClient for browsing and sending commands by hand. All control
    /// access happens on the UI thread, and network calls run on the thread pool.
    /// </summary>
    public class DiagnosticsFrm : Form, IPlugInForm
    {
        #region Private Members
        
        /// <summary>
        /// Host plug-in. The constructor reaches the log through an as-cast to FtpPlugin, so it
        /// expects that concrete type here.
        /// </summary>
        private IPlugBI m_sourcePlugin;
		/// <summary>
		/// Shared session log. It supplies the replayed history, the keys walked by
		/// chkFieldUse_CheckedChanged, and the two events unhooked in DiagnosticsFrm_FormClosing.
		/// </summary>
		private FtpLog m_Log = null;
        /// <summary>
        /// The single client behind the User Entry tab. Connect, send, list, upload and browse
        /// actions all call it from pool threads, while SetConnection reads its WorkingDirectory on
        /// the UI thread.
        /// </summary>
        private FtpClient m_ftpUserClient = null;
        /// <summary>
        /// Source of the configured servers bound to cmbServer.
        /// </summary>
        private FtpSettings m_FtpSettings = null;
        private FtpManager m_ftpManager = null;
        /// <summary>
        /// Drives TimerCallback. It is armed for one tick at a time and released in Dispose.
        /// </summary>
        private System.Threading.Timer timer;
        private ThreadMessageQueue<Object[]> m_strQueue = new ThreadMessageQueue<object[]>();
        /// <summary>
        /// Commands sent from txtCommand, oldest first, including empty ones. txtCommand_KeyDown
        /// browses it through m_CommandIndex.
        /// </summary>
        private List<string> m_CommandHistory = new List<string>();
        /// <summary>
        /// Draft text saved when Up leaves index -1, and written back when Down returns to -1.
        /// </summary>
        private string m_strCurrentCommand = "";
        /// <summary>
        /// -1 when no history entry is shown. btnSend_Click resets it, and the arrow keys move it
        /// within 0..Count-1.
        /// </summary>
        private int m_CommandIndex = -1;
        /// <summary>
        /// Maps each LogKey to the text box on its tab. AddTab fills it, and MessageLog and
        /// chkFieldUse_CheckedChanged look keys up in it.
        /// </summary>
        private Dictionary<LogKey, TextBox> m_relatedControl = new Dictionary<LogKey, TextBox>();
        #endregion

        #region Designer Members

        /// <summary>
        /// Owns ImageList and tipFormInfo, which are created with it, and is disposed in Dispose.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        /// <summary>
        /// Coloured output of the user client. FormatText appends to it and trims it near 500
        /// lines.
        /// </summary>
        private System.Windows.Forms.RichTextBox tbInfo;
        private System.Windows.Forms.TableLayoutPanel layoutDiagnostics;
        private System.Windows.Forms.TextBox txtCommand;
        private System.Windows.Forms.Button btnSend;
        private System.Windows.Forms.TabControl tabDiagnostics;
        private System.Windows.Forms.TabPage tabUserEntry;
        private System.Windows.Forms.TableLayoutPanel layoutHeader;
        private System.Windows.Forms.ComboBox cmbServer;
        private System.Windows.Forms.TextBox txtUser;
        private System.Windows.Forms.TextBox txtPassword;
        private System.Windows.Forms.Button btnConnect;
        private System.Windows.Forms.Button btnDisconnect;
        private System.Windows.Forms.CheckBox chkFieldUse;
        private System.Windows.Forms.ToolTip tipFormInfo;
        private System.Windows.Forms.ToolStrip toolHeader;
        private System.Windows.Forms.ToolStripButton btnList;
        private System.Windows.Forms.ToolStripButton btnUpDirectory;
        private System.Windows.Forms.ToolStripButton btnUpload;
        private System.Windows.Forms.ToolStripSplitButton btnCommands;
        /// <summary>
        /// Lists every working directory seen so far. In DropDownList style its Text is always one
        /// of those paths.
        /// </summary>
        private System.Windows.Forms.ToolStripComboBox cmbWorking;
        private System.Windows.Forms.SplitContainer splitContainer;
        /// <summary>
        /// Directory view. Its two groups and the ImageList indexes it uses are fixed by
        /// InitializeComponent and PopulateControl.
        /// </summary>
        private System.Windows.Forms.ListView listDirectory;
        private System.Windows.Forms.ImageList ImageList;
        private System.Windows.Forms.TableLayoutPanel layoutOutput;
        #endregion

        #region Consturctors        
        /// <summary>
        /// The order of the steps matters. Controls must exist before PopulateControl binds them,
        /// and the user client's log handler is attached before any connect. History is replayed
        /// before the live events are subscribed, so past items are written first. The timer starts
        /// last, once the boxes for existing keys are in place.
        /// </summary>
        public DiagnosticsFrm(IPlugBI a_sourcePlugin, FtpManager manager, FtpSettings a_FtpSettings)
        {
            InitializeComponent();
            m_FtpSettings = a_FtpSettings;
            m_sourcePlugin = a_sourcePlugin;
            m_ftpManager = manager;
			m_Log = (m_sourcePlugin as FtpPlugin).Log;

            // Needs the controls built by InitializeComponent.
            this.PopulateControl();

			// Starts with an empty server and empty credentials. The real settings are applied
			// with ChangeSettings on Connect.
			m_ftpUserClient = new FtpClient(new FtpClientSettings("", new System.Net.NetworkCredential()));
            m_ftpUserClient.ReconnectOnDataConnectionFailure = false;
            // Attached before any connect, so the first commands of a session already appear in
            // tbInfo.
            m_ftpUserClient.MessageLog += new FtpClient.MessageLogHandler(ftpUserClient_MessageLog);

			// Initial values
			foreach (LogKey key in m_Log.GetKeys())
			{
				// Existing sessions are replayed first, one string per key, in grey. Only then are
				// the live events subscribed.
				AddTab(key);
				// Concatenates every stored item of the session into one string, so the box gets a
				// single append.
				string value = "";

				foreach (FtpLogItem item in m_Log.GetItems(key))
					value += item.ToString();

				// AddTab has just stored the box under this key, so the lookup succeeds.
				this.HistoryText(m_relatedControl[key], value);
			}

			// For future updates
			m_Log.NewLogItemAdded += new FtpLog.LogItemEventHandler(m_Log_NewLogItemAdded);
			// Sessions started after this point get their tab through this handler.
			m_Log.NewLogCreated += m_Log_NewLogCreated;

			// One-shot timer with a first tick after 1000 ms. TimerCallback re-arms it itself, so
			// ticks never overlap.
			timer = new System.Threading.Timer(TimerCallback, null, 1000, Timeout.Infinite);
        }
		#endregion 

        #region Log Events

		/// <summary>
		/// Runs on a timer thread. It drains the queue and merges the items per key in arrival
		/// order, so each tab gets a single append per tick. For example, three items for one
		/// session become one string.
		/// </summary>
		private void TimerCallback(object obj)
		{
			// Keeps the timer disarmed while draining. It is re-armed only after the batch has
			// been handed to MessageLog.
			timer.Change(Timeout.Infinite, Timeout.Infinite);

			// Holds the text for this tick per key. A key appears only if at least one item for it
			// arrived.
			Dictionary<LogKey, string> msgs = new Dictionary<LogKey, string>();

			do
			{
				Object[] messageItem = this.logs.Get(false);

				// Null results are skipped, so an empty queue yields an empty batch. MessageLog
				// then has nothing to do.
				if (messageItem != null)
				{
					// The first item for a key starts its string, and later ones are appended in
					// arrival order. Example: A and B for session 1 and C for session 2 give {1:
					// "AB", 2: "C"}.
					if (!msgs.ContainsKey((LogKey)messageItem[0]))
                    {
                        msgs.Add((LogKey)messageItem[0], ((FtpLogItem)messageItem[1]).ToString());
                    }
					else msgs[(LogKey)messageItem[0]] += ((FtpLogItem)messageItem[1]).ToString();
				}
			} while (logs.Count > 0);

            this.MessageLog(msgs);

			// Re-armed 1000 ms after the batch was handed off, so the effective period is one
			// second plus the drain time.
			timer.Change(1000, Timeout.Infinite);
		}

		/// <summary>
		/// Mirrors the client's message log signature, so the handler can call itself again through
		/// Invoke.
		/// </summary>
		private delegate void UserClientMessageLog(FtpClientSettings settings, FtpClient.MessageState state, DateTime dt, string message);
		/// <summary>
		/// Invoke is synchronous, so the client's thread waits until the line is coloured. This
		/// keeps tbInfo in the order the client logged.
		/// </summary>
		private void ftpUserClient_MessageLog(FtpClientSettings settings, FtpClient.MessageState state, DateTime dt, string message)
		{
			// Client events arrive on the pool thread that runs the client call.
			if (this.InvokeRequired)
			{
				var del = new UserClientMessageLog(ftpUserClient_MessageLog);
				this.Invoke(del, new object[] { settings, state, dt, message });
			}
			else
			{
				// Wrapped in an FtpLogItem, so the colour comes from the same State values as the
				// session logs.
				this.FormatText(tbInfo, new FtpLogItem(state, dt, message));
			}
		}

		/// <summary>
		/// Mirrors the NewLogCreated signature, so the handler can re-post itself to the UI thread.
		/// </summary>
		private delegate void NewLogCreatedHandler(object sender, LogKey key, FtpLogItem item);
		/// <summary>
		/// BeginInvoke does not block the logging thread. The tab is created before the first item
		/// is queued, so the box exists by the time the timer delivers that item.
		/// </summary>
		private void m_Log_NewLogCreated(object sender, LogKey key, FtpLogItem item)
		{
			if (this.InvokeRequired)
			{
				var del = new NewLogCreatedHandler(m_Log_NewLogCreated);
				this.BeginInvoke(del, new object[] { sender, key, item });
			}
			else
			{
				// Creating the tab and its box must happen on the UI thread, which is why this
				// runs after BeginInvoke.
				this.AddTab(key);
				// The first item goes through the queue like later ones, and the next timer tick
				// shows it.
				logs.Put(new object[] { key, item });
			}
		}

		/// <summary>
		/// Queue of [LogKey, FtpLogItem] pairs: element 0 is the key and element 1 is the item. Log
		/// threads Put into it, and TimerCallback drains it.
		/// </summary>
		private ThreadMessageQueue<Object[]> logs = new ThreadMessageQueue<object[]>();
		/// <summary>
		/// Only enqueues. UI updates happen in TimerCallback, at most one batch per second.
		/// </summary>
		private void m_Log_NewLogItemAdded(object sender, LogKey key, FtpLogItem item)
		{
			logs.Put(new object[] { key, item });
		}
		#endregion

        #region Private Methods

        /// <summary>
        /// Binds cmbServer to the configured servers and shows the first server's credentials. With
        /// no configured servers the whole block is skipped, so the image list and the CWD/PWD menu
        /// stay empty.
        /// </summary>
        private void PopulateControl()
        {
            cmbServer.DataSource = m_FtpSettings.ClientSettings;
            cmbServer.DisplayMember = "ServerName";

            if (m_FtpSettings.ClientSettings.Count > 0)
            {
                cmbServer.SelectedItem = m_FtpSettings.ClientSettings[0];
                txtUser.Text = m_FtpSettings.ClientSettings[0].Credentials.UserName;
                txtPassword.Text = m_FtpSettings.ClientSettings[0].Credentials.Password;
                // ImageList index 0 is the folder and index 1 is the file. UpdateDownloadList
                // relies on these indexes.
                ImageList.Images.Add(Images.imgFolderOpen);
                ImageList.Images.Add(Images.imgFile);

                ToolStripItem[] newItems = new ToolStripItem[] { new ToolStripMenuItem("CWD"), new ToolStripMenuItem("PWD") };
                btnCommands.DropDownItems.AddRange(newItems);
            }
        }

		private void AddTab(LogKey key)
		{
			// The page name is key.ToString(), and the same name is used to find the page again
			// below. The caption shows two lines: settings, then session.
			tabDiagnostics.TabPages.Add(key.ToString(), string.Format("{0}\r\n{1}", key.Settings.ToString(), key.Session));
			// Each tab gets a fresh black, non-wrapping multiline box that fills the page.
			TextBox box = new TextBox();
			box.Multiline = true;
			box.ScrollBars = ScrollBars.Both;
			box.Dock = DockStyle.Fill;
			box.WordWrap = false;
			box.BackColor = Color.Black;

			// The indexer replaces an existing box for a repeated key instead of throwing.
			m_relatedControl[key] = box;

			this.tabDiagnostics.TabPages[key.ToString()].Controls.Add(m_relatedControl[key]);
		}

        private delegate void FtpUserConnecionStatus(bool blnIsConnected);
        /// <summary>
        /// Setting SelectedItem fires cmbWorking_SelectedIndexChanged. That handler does nothing
        /// here because the selection equals WorkingDirectory. The toolbar is usable only while
        /// connected.
        /// </summary>
        private void SetConnection(bool blnIsConnected)
        {
            // Called from pool threads after client actions. Invoke waits, so the controls match
            // the client state before the worker ends.
            if (this.InvokeRequired)
            {
                FtpUserConnecionStatus del = new FtpUserConnecionStatus(SetConnection);
                this.Invoke(del, new object[] { blnIsConnected });
            }
            else
            {
                // Connect and Disconnect are set to opposite states, so exactly one of them is
                // enabled.
                btnConnect.Enabled = !blnIsConnected;
                btnDisconnect.Enabled = blnIsConnected;

                // Each path is added once, so the combo builds up a list of visited directories.
                if (!cmbWorking.Items.Contains(m_ftpUserClient.WorkingDirectory))
                    cmbWorking.Items.Add(m_ftpUserClient.WorkingDirectory);

                cmbWorking.SelectedItem = m_ftpUserClient.WorkingDirectory;
                toolHeader.Enabled = blnIsConnected;
            }
        }

        private delegate void UpdateDownloadListDelegate(List<Valmebex.Communications.FTP.Storage.FtpStorage> storage);
        /// <summary>
        /// Rebuilds the list from scratch on the UI thread. Each item's Tag holds its FtpStorage
        /// for the double-click handler.
        /// </summary>
        private void UpdateDownloadList(List<Valmebex.Communications.FTP.Storage.FtpStorage> storage)
        {
            if (this.InvokeRequired)
            {
                UpdateDownloadListDelegate del = new UpdateDownloadListDelegate(UpdateDownloadList);
                this.Invoke(del, new object[] { storage });
            }
            else
            {
                // Clearing first drops the previous listing before the sorted entries are added.
                listDirectory.Items.Clear();
                // List.Sort reorders the caller's list in place.
                storage.Sort(delegate(Valmebex.Communications.FTP.Storage.FtpStorage p1, Valmebex.Communications.FTP.Storage.FtpStorage p2)
                {
                    int returnValue = 0;

                    // p2 is compared with p1, so true sorts before false and directories come
                    // first. Ties are broken by name, e.g. [b.txt, src, a.txt] becomes [src,
                    // a.txt, b.txt].
                    returnValue = p2.IsDirectory.CompareTo(p1.IsDirectory);

                    if (returnValue == 0)
                    {
                        // string.CompareTo uses the current culture, so case and accents follow
                        // that culture's ordering.
                        return p1.Name.CompareTo(p2.Name);
                    }
                    return returnValue;
                }
                );
                
                storage.ForEach(delegate(Valmebex.Communications.FTP.Storage.FtpStorage store)
                {
                    // Group 0 is "Directories" and group 1 is "Files", as added in
                    // InitializeComponent.
                    ListViewItem newItem = new ListViewItem(store.Name, store.IsDirectory ? 0 : 1, store.IsDirectory ? listDirectory.Groups[0] : listDirectory.Groups[1]);
                    newItem.Tag = store;
                    listDirectory.Items.Add(newItem);
                }
                );
            }
        }

        private delegate void MessageLogHandler(LogKey key, FtpLogItem item);

		/// <summary>
		/// Carries one tick's merged text per key from the timer thread to the UI thread.
		/// </summary>
		private delegate void MessagLogBulkHandler(Dictionary<LogKey, string> msgs);

		/// <summary>
		/// Asynchronous, so the timer thread can re-arm without waiting. Once a box holds more than
		/// 500 lines, its oldest line is removed before appending.
		/// </summary>
		public void MessageLog(Dictionary<LogKey, string> msgs)
		{
			if (this.InvokeRequired)
            {
                MessagLogBulkHandler del = new MessagLogBulkHandler(MessageLog);
				this.BeginInvoke(del, new object[] { msgs });
            }
            else
            {
                // An exception for one key, such as a key missing from m_relatedControl, ends the
                // loop, and the rest of this batch is not shown.
                try
                {
					// Each key in the batch gets one trim check, one append and one scroll.
					foreach (LogKey key in msgs.Keys)
					{
						// Only one line is removed per batch. A box with 501 lines that receives
						// 20 more ends near 520 lines.
						if (m_relatedControl[key].Lines.Length > 500)
						{
							// remove first line
							m_relatedControl[key].Select(0, m_relatedControl[key].Lines[0].Length + 1);
							m_relatedControl[key].SelectedText = "";
						}

						m_relatedControl[key].AppendText(msgs[key]);
						// Select the end and scroll to caret
						m_relatedControl[key].SelectionStart = m_relatedControl[key].Text.Length;
						m_relatedControl[key].ScrollToCaret();
					}
                }
                catch 
                {

                }
            }
		}

		/// <summary>
		/// Used for replayed history. The colour is set once for the whole box, then the view
		/// scrolls to the end.
		/// </summary>
		private void HistoryText(TextBox box, string message)
		{
			// ForeColor applies to the whole TextBox, so live text appended later shares this
			// grey.
			box.ForeColor = Color.LightGray;
			box.AppendText(message);
			// Puts the caret at the end of the text so ScrollToCaret shows the newest lines.
			box.Select(box.Text.Length, box.Text.Length);
			box.ScrollToCaret();
		}

        /// <summary>
        /// Appends one item to the RichTextBox and colours only that text by its State: SEND is
        /// blue, RECV green, ERROR red, and anything else light grey. ftpUserClient_MessageLog
        /// calls it with tbInfo on the UI thread.
        /// </summary>
        private void FormatText(RichTextBox box, FtpLogItem item)
        {
            // Invoke from the client can arrive after the form has started closing.
            if (!box.IsDisposed)
            {
                string text = "";

                // Same 500-line trim as MessageLog, applied once per item.
                if (box.Lines.Length > 500)
                {
                    // remove first line
                    box.Select(0, box.Lines[0].Length + 1);
                    box.SelectedText = "";
                }
                // Append and Hilite text
                text = item.ToString();
                box.AppendText(text);
                // Selects just the appended text so only that part is coloured. For example, a box
                // of 120 characters after appending 30 gives a selection starting at 90. The clamp
                // keeps the start at 0 or more.
                box.Select((box.Text.Length - text.Length) < 0 ? 0 : box.Text.Length - text.Length, box.Text.Length);

                switch (item.State)
                {
                    case FtpClient.MessageState.SEND:
                        box.SelectionColor = Color.Blue;
                        break;
                    case FtpClient.MessageState.RECV:
                        box.SelectionColor = Color.Green;
                        break;
                    case FtpClient.MessageState.WRITE:
                        box.SelectionColor = Color.LightGray;
                        break;
                    case FtpClient.MessageState.ERROR:
                        box.SelectionColor = Color.Red;
                        break;
                    default:
                        box.SelectionColor = Color.LightGray;
                        break;
                }
                // Select the end and scroll to caret
                box.Select(box.Text.Length, box.Text.Length);
                box.ScrollToCaret();
            }
        }

        /// <summary>
        /// Runs on the thread pool so the UI stays responsive. Prefixes are case-sensitive;
        /// anything not starting with "CWD " or "List" is sent raw.
        /// </summary>
        private void SendCommand(string strCommand)
        {
            // strCommand is captured and can be rewritten inside the worker. The history in
            // btnSend_Click keeps the text as typed.
            System.Threading.ThreadPool.QueueUserWorkItem(new System.Threading.WaitCallback(delegate(object e)
            {
                if (strCommand.StartsWith("CWD "))
                {
                    // A successful "CWD /data" is rewritten to "List", so the new directory
                    // is listed straight away.
                    if (m_ftpUserClient.ChangeWorkingDirectory(strCommand.Remove(0, 4)))
                        strCommand = "List";
                }

                // "List " is tested before "List" because every "List " command also starts with
                // "List". A CWD rewritten to "List" has no space, so it takes the next branch.
                if (strCommand.StartsWith("List "))
                {
                    List<Valmebex.Communications.FTP.Storage.FtpStorage> store = new List<Valmebex.Communications.FTP.Storage.FtpStorage>();

                    // The path is resolved once, by the directory change; the new working directory is listed.
                    if (m_ftpUserClient.ChangeWorkingDirectory(strCommand.Remove(0, 5)) && m_ftpUserClient.ListDirectory(out store))
                    {
                        this.UpdateDownloadList(store);
                    }
                }
                else if (strCommand.StartsWith("List"))
                {
                    List<Valmebex.Communications.FTP.Storage.FtpStorage> store = new List<Valmebex.Communications.FTP.Storage.FtpStorage>();
                    if (m_ftpUserClient.ListDirectory(out store))
                    {
                        this.UpdateDownloadList(store);
                    }
                }
                else
                {
                    // Also reached by a "CWD " command whose directory change failed. That command
                    // is then sent as raw text.
                    m_ftpUserClient.SendCommand(strCommand);
                }
                // Called after every command because the connection may have dropped while it ran.
                this.SetConnection(m_ftpUserClient.IsConnected);
            }
            ));
        }

        /// <summary>
        /// Lists the current working directory into listDirectory. A failed listing leaves the view
        /// unchanged. Callers run it on pool threads.
        /// </summary>
        private void ListWorkingDirectory()
        {
            List<Valmebex.Communications.FTP.Storage.FtpStorage> store = new List<Valmebex.Communications.FTP.Storage.FtpStorage>();
            if (m_ftpUserClient.ListDirectory(out store))
            {
                this.UpdateDownloadList(store);
            }
        }

        /// <summary>
        /// Enters the folder by its full path, then lists that same path.
        /// </summary>
        private void ListWorkingDirectory(Valmebex.Communications.FTP.Storage.FtpStorage folder)
        {
            List<Valmebex.Communications.FTP.Storage.FtpStorage> store = new List<Valmebex.Communications.FTP.Storage.FtpStorage>();
            // && short-circuits, so the folder is listed only if changing into it succeeded.
            if (m_ftpUserClient.ChangeWorkingDirectory(folder.FullPath) && m_ftpUserClient.ListDirectory(folder.FullPath, out store))
            {
                this.UpdateDownloadList(store);
            }
            
        }

        #endregion Private Methods

        #region IPlugInForm Implementation
        public IPlugBI SourcePlugIn { get { return m_sourcePlugin; } }
        public bool CloseAfterCreate { get { return false; } }

        public PWStatusBarPanel[] StatusBarPanels
        {
            get { return null; }
        }

        public PWToolBar[] ToolBars
        {
            get { return null; }
        }

        public PWTabPage[] PropertyPages
        {
            get { return null; }
        }

        public void ApplyProperties(object sender, PlugInPropertiesEventArgs e)
        {
        }
        #endregion

        /// <summary>
        /// Fires only on a user selection. It copies the chosen server's stored credentials into
        /// the boxes.
        /// </summary>
        private void cmbServer_SelectionChangeCommitted(object sender, EventArgs e)
        {
            FtpClientSettings settings = (FtpClientSettings)cmbServer.SelectedItem;
            if (settings != null)
            {
                txtUser.Text = settings.Credentials.UserName;
                txtPassword.Text = settings.Credentials.Password;
            }
        }

        private void btnConnect_Click(object sender, EventArgs e)
        {
            // Disabled at once so a second click cannot queue another connect. SetConnection
            // enables it again.
            btnConnect.Enabled = false;
            
            // Values are read here on the UI thread, before queueing. The worker thread never
            // touches the controls.
            FtpClientSettings settings = (FtpClientSettings)cmbServer.SelectedItem;
            string username = txtUser.Text;
            string password = txtPassword.Text;
            string server = cmbServer.Text;

            System.Threading.ThreadPool.QueueUserWorkItem(new System.Threading.WaitCallback(delegate(object p)
            {
                // A configured server uses its own stored credentials, and the typed user and
                // password are ignored. Only a typed server without a selected item uses the text
                // boxes.
                if (settings != null)
                {
                    m_ftpUserClient.ChangeSettings(settings);
                }
                else
                {
                    m_ftpUserClient.ChangeSettings(new FtpClientSettings(server, new NetworkCredential(username, password)));
                }

                if (m_ftpUserClient.Connect(0))
                {
                    // On success the listing fills listDirectory before SetConnection enables the
                    // toolbar.
                    this.ListWorkingDirectory();
                }

                // Runs even when Connect fails, which enables the Connect button again.
                this.SetConnection(m_ftpUserClient.IsConnected);
            }
            ));
        }

        private void btnDisconnect_Click(object sender, EventArgs e)
        {
            System.Threading.ThreadPool.QueueUserWorkItem(new System.Threading.WaitCallback(delegate(object p)
            {
                // Close runs off the UI thread. The buttons then switch, and the view is cleared.
                m_ftpUserClient.Close();
                this.SetConnection(false);
                // An empty list clears the directory view.
                this.UpdateDownloadList(new List<Valmebex.Communications.FTP.Storage.FtpStorage>());
            }
            ));
        }

        private void btnSend_Click(object sender, EventArgs e)
        {
            // -1 means no history entry is shown. Every send, including an empty one, is appended
            // to the history.
            m_CommandIndex = -1;
            string strCommand = txtCommand.Text;
            txtCommand.Text = "";
            m_CommandHistory.Add(strCommand);
            // The history is updated on the UI thread before the command is queued.
            this.SendCommand(strCommand);
        }

        private void btnList_Click(object sender, EventArgs e)
        {
            // Refreshes on a pool thread. SetConnection afterwards reflects a connection lost
            // during the listing.
            System.Threading.ThreadPool.QueueUserWorkItem(new System.Threading.WaitCallback(delegate(object p)
            {
                this.ListWorkingDirectory();
                this.SetConnection(m_ftpUserClient.IsConnected);
            }
            ));
        }

        private void txtCommand_KeyPress(object sender, KeyPressEventArgs e)
        {
            // Enter ('\r') follows the same path as the Send button.
            if (e.KeyChar == '\r' || e.KeyChar == '\r')
                btnSend_Click(sender, e);
        }

        /// <summary>
        /// m_CommandIndex walks m_CommandHistory from 0 upward. -1 stands for the unsent draft
        /// saved in m_strCurrentCommand. With history [a, b]: Up→a, Up→b, Up→b (capped), Down→a,
        /// Down→draft. Handled stops the key's default handling.
        /// </summary>
        private void txtCommand_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Up)
            {
                if (m_CommandIndex == -1)
                    m_strCurrentCommand = txtCommand.Text;
                // Stops at the last entry. With an empty history the index stays -1 and the text
                // is unchanged.
                if (m_CommandIndex < m_CommandHistory.Count - 1)
                    m_CommandIndex++;
                if (m_CommandIndex >= 0 && m_CommandIndex < m_CommandHistory.Count)
                    txtCommand.Text = m_CommandHistory[m_CommandIndex];

                e.Handled = true;
            }

            if (e.KeyCode == Keys.Down)
            {
                // Down while already at -1 writes m_strCurrentCommand back. That is the draft
                // saved by the last Up from -1, or an empty string if there was none.
                if (m_CommandIndex >= 0)
                    m_CommandIndex--;
                if (m_CommandIndex >= 0 && m_CommandIndex < m_CommandHistory.Count)
                    txtCommand.Text = m_CommandHistory[m_CommandIndex];
                if (m_CommandIndex == -1)
                    txtCommand.Text = m_strCurrentCommand;

                e.Handled = true;
            }
        }

        private void chkFieldUse_CheckedChanged(object sender, EventArgs e)
        {
            // Checked gives a black background. Unchecked gives the system window colour with
            // black text.
            Color baseColor = chkFieldUse.Checked ? Color.Black : Color.FromKnownColor(KnownColor.Window);
            Color altColor = !chkFieldUse.Checked ? Color.Black : Color.FromKnownColor(KnownColor.Window);
            tbInfo.BackColor = baseColor;
            txtCommand.BackColor = baseColor;
            txtCommand.ForeColor = altColor;

            // Keys come from the log rather than from m_relatedControl, so each reported key is
            // expected to have a tab.
            foreach (var key in m_Log.GetKeys())
            {
                m_relatedControl[key].BackColor = baseColor;
                // LightGray matches the colour HistoryText uses for the dark background.
                m_relatedControl[key].ForeColor = chkFieldUse.Checked ? Color.FromKnownColor(KnownColor.LightGray) : Color.Black;
            }
        }

		private void btnUpDirectory_Click(object sender, EventArgs e)
		{
			// Read on the UI thread. The worker uses the trimmed copy captured below.
			string cwd = m_ftpUserClient.WorkingDirectory;
			// Trailing slashes are trimmed, then everything after the last '/' is removed and the
			// slash kept. "/data/in/" → "/data/in" → "/data/". At "/" nothing is left to trim, so
			// no request is made.
			cwd = cwd.TrimEnd('/');

			if(cwd.Contains('/'))
			{
				System.Threading.ThreadPool.QueueUserWorkItem(new System.Threading.WaitCallback(delegate(object p)
				{
					// Removes everything after the last '/', keeping the slash. For "/data/in",
					// LastIndexOf gives 5, so Remove(6, 2) leaves "/data/". For "/data",
					// LastIndexOf gives 0, so Remove(1, 4) leaves "/".
					m_ftpUserClient.ChangeWorkingDirectory(cwd.Remove((cwd.LastIndexOf('/') + 1), cwd.Length - 1 - cwd.LastIndexOf('/')));
					ListWorkingDirectory();
					this.SetConnection(m_ftpUserClient.IsConnected);
				}
				));
			}

		}

        /// <summary>
        /// Files are stored one after another under their own names in the current directory. The
        /// list is refreshed after each successful store.
        /// </summary>
        private void btnUpload_Click(object sender, EventArgs e)
        {
            OpenFileDialog dialog = new OpenFileDialog();
            dialog.DefaultExt = "*.*";
            dialog.AutoUpgradeEnabled = true;
            dialog.Multiselect = true;

            if (dialog.ShowDialog(this) == DialogResult.OK)
            {
                // The file names are copied before queueing, so the worker never touches the
                // dialog.
                string[] arFiles = dialog.FileNames;

                System.Threading.ThreadPool.QueueUserWorkItem(new System.Threading.WaitCallback(delegate(object p)
                {
                    foreach (string strFileItem in arFiles)
                    {
                        using (System.IO.FileStream fs = new System.IO.FileStream(strFileItem, System.IO.FileMode.Open, System.IO.FileAccess.Read))
                        {
                            System.IO.FileInfo fi = new System.IO.FileInfo(strFileItem);

                            // Each successful store triggers a listing, so n uploaded files give
                            // up to n refreshes.
                            if (m_ftpUserClient.Store(fi.Name, fs))
                            {
                                this.ListWorkingDirectory();
                            }
                        }
                    }

                    this.SetConnection(m_ftpUserClient.IsConnected);
                }
                ));
            }
        }

        private void listDirectory_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            // GetItemAt returns null over empty space, and that case does nothing.
            ListViewItem listItem = listDirectory.GetItemAt(e.X, e.Y);
            if (listItem != null)
            {
                // UpdateDownloadList stored the FtpStorage in Tag.
                Valmebex.Communications.FTP.Storage.FtpStorage store = (Valmebex.Communications.FTP.Storage.FtpStorage)listItem.Tag;
                System.Threading.ThreadPool.QueueUserWorkItem(new System.Threading.WaitCallback(delegate(object p)
                {
                    // A double-clicked directory is entered and listed. A file is retrieved.
                    if (store.IsDirectory)
                        ListWorkingDirectory(store);
                    else
                        m_ftpUserClient.Retrieve(store);

                    this.SetConnection(m_ftpUserClient.IsConnected);
                }
                ));
            }
        }

        private void cmbWorking_SelectedIndexChanged(object sender, EventArgs e)
        {
            // In DropDownList style, Text equals the selected path.
            string selection = cmbWorking.Text;
            // Skipped when the selection already matches. This is the case when SetConnection sets
            // it, so no second change is sent.
            if (selection != m_ftpUserClient.WorkingDirectory)
            {
                // selection is captured, so the worker changes to the path chosen at selection
                // time.
                System.Threading.ThreadPool.QueueUserWorkItem(new System.Threading.WaitCallback(delegate(object p)
                {
                    m_ftpUserClient.ChangeWorkingDirectory(selection);
                    ListWorkingDirectory();
                    this.SetConnection(m_ftpUserClient.IsConnected);
                }
                ));
            }
        }

		/// <summary>
		/// Also called from Dispose with null arguments. Neither argument is read.
		/// </summary>
		private void DiagnosticsFrm_FormClosing(object sender, FormClosingEventArgs e)
		{
			// Need to unsubscribe events to avoid error messages
			m_Log.NewLogItemAdded -= m_Log_NewLogItemAdded;
			m_Log.NewLogCreated -= m_Log_NewLogCreated;
			// Detached before Close below, so messages the client raises while closing are not
			// written to tbInfo.
			m_ftpUserClient.MessageLog -= ftpUserClient_MessageLog;

			// Close is only called on a live connection.
			if (m_ftpUserClient.IsConnected)
				m_ftpUserClient.Close();
		}

        #region Designer

        /// <summary>
        /// Releases the timer and unhooks the events through DiagnosticsFrm_FormClosing before
        /// disposing the designer components and the form.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // The download form disposes this window without closing it: stop the timer and the
            // log events here too, or they reach the disposed window.
            if (disposing && timer != null)
            {
                timer.Dispose();
                DiagnosticsFrm_FormClosing(this, null);
            }
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the layout. The User Entry tab holds the server header, the toolbar, and a split
        /// of the directory list and the output. Session tabs are added after it by AddTab. The
        /// group order here makes listDirectory.Groups[0] "Directories" and Groups[1] "Files", the
        /// indexes UpdateDownloadList uses.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.Windows.Forms.ListViewGroup listViewGroupDirectories = new System.Windows.Forms.ListViewGroup("Directories", System.Windows.Forms.HorizontalAlignment.Left);
            System.Windows.Forms.ListViewGroup listViewGroupFiles = new System.Windows.Forms.ListViewGroup("Files", System.Windows.Forms.HorizontalAlignment.Left);
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DiagnosticsFrm));
            this.tbInfo = new System.Windows.Forms.RichTextBox();
            this.layoutDiagnostics = new System.Windows.Forms.TableLayoutPanel();
            this.toolHeader = new System.Windows.Forms.ToolStrip();
            this.btnList = new System.Windows.Forms.ToolStripButton();
            this.cmbWorking = new System.Windows.Forms.ToolStripComboBox();
            this.btnUpDirectory = new System.Windows.Forms.ToolStripButton();
            this.btnUpload = new System.Windows.Forms.ToolStripButton();
            this.btnCommands = new System.Windows.Forms.ToolStripSplitButton();
            this.layoutHeader = new System.Windows.Forms.TableLayoutPanel();
            this.cmbServer = new System.Windows.Forms.ComboBox();
            this.txtUser = new System.Windows.Forms.TextBox();
            this.txtPassword = new System.Windows.Forms.TextBox();
            this.btnConnect = new System.Windows.Forms.Button();
            this.btnDisconnect = new System.Windows.Forms.Button();
            this.splitContainer = new System.Windows.Forms.SplitContainer();
            this.listDirectory = new System.Windows.Forms.ListView();
            this.ImageList = new System.Windows.Forms.ImageList(this.components);
            this.layoutOutput = new System.Windows.Forms.TableLayoutPanel();
            this.btnSend = new System.Windows.Forms.Button();
            this.txtCommand = new System.Windows.Forms.TextBox();
            this.chkFieldUse = new System.Windows.Forms.CheckBox();
            this.tabDiagnostics = new System.Windows.Forms.TabControl();
            this.tabUserEntry = new System.Windows.Forms.TabPage();
            this.tipFormInfo = new System.Windows.Forms.ToolTip(this.components);
            this.layoutDiagnostics.SuspendLayout();
            this.toolHeader.SuspendLayout();
            this.layoutHeader.SuspendLayout();
            this.splitContainer.Panel1.SuspendLayout();
            this.splitContainer.Panel2.SuspendLayout();
            this.splitContainer.SuspendLayout();
            this.layoutOutput.SuspendLayout();
            this.tabDiagnostics.SuspendLayout();
            this.tabUserEntry.SuspendLayout();
            this.SuspendLayout();
            // 
            // tbInfo
            // 
            this.tbInfo.BackColor = System.Drawing.Color.Black;
            this.tbInfo.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.layoutOutput.SetColumnSpan(this.tbInfo, 2);
            this.tbInfo.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tbInfo.Location = new System.Drawing.Point(0, 0);
            this.tbInfo.Margin = new System.Windows.Forms.Padding(0);
            this.tbInfo.MaxLength = 2147483647;
            this.tbInfo.Name = "tbInfo";
            this.tbInfo.Size = new System.Drawing.Size(531, 284);
            this.tbInfo.TabIndex = 0;
            this.tbInfo.Text = "";
            this.tbInfo.WordWrap = false;
            // 
            // layoutDiagnostics
            // 
            this.layoutDiagnostics.ColumnCount = 1;
            this.layoutDiagnostics.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.layoutDiagnostics.Controls.Add(this.toolHeader, 0, 1);
            this.layoutDiagnostics.Controls.Add(this.layoutHeader, 0, 0);
            this.layoutDiagnostics.Controls.Add(this.splitContainer, 0, 2);
            this.layoutDiagnostics.Dock = System.Windows.Forms.DockStyle.Fill;
            this.layoutDiagnostics.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.layoutDiagnostics.Location = new System.Drawing.Point(0, 0);
            this.layoutDiagnostics.Margin = new System.Windows.Forms.Padding(0);
            this.layoutDiagnostics.Name = "layoutDiagnostics";
            this.layoutDiagnostics.RowCount = 3;
            this.layoutDiagnostics.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.layoutDiagnostics.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.layoutDiagnostics.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.layoutDiagnostics.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.layoutDiagnostics.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.layoutDiagnostics.Size = new System.Drawing.Size(804, 367);
            this.layoutDiagnostics.TabIndex = 1;
            // 
            // toolHeader
            // 
            this.toolHeader.CanOverflow = false;
            this.toolHeader.Dock = System.Windows.Forms.DockStyle.Fill;
            this.toolHeader.Enabled = false;
            this.toolHeader.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.toolHeader.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.btnList,
            this.cmbWorking,
            this.btnUpDirectory,
            this.btnUpload,
            this.btnCommands});
            this.toolHeader.LayoutStyle = System.Windows.Forms.ToolStripLayoutStyle.HorizontalStackWithOverflow;
            this.toolHeader.Location = new System.Drawing.Point(0, 34);
            this.toolHeader.Name = "toolHeader";
            this.toolHeader.Size = new System.Drawing.Size(804, 25);
            this.toolHeader.Stretch = true;
            this.toolHeader.TabIndex = 4;
            this.toolHeader.Text = "toolStrip1";
            // 
            // btnList
            // 
            this.btnList.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btnList.Image = Images.imgRefresh;
            this.btnList.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnList.Name = "btnList";
            this.btnList.Size = new System.Drawing.Size(23, 22);
            this.btnList.ToolTipText = "Refresh Directory";
            this.btnList.Click += new System.EventHandler(this.btnList_Click);
            // 
            // cmbWorking
            // 
            this.cmbWorking.AutoToolTip = true;
            this.cmbWorking.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbWorking.MergeAction = System.Windows.Forms.MergeAction.Replace;
            this.cmbWorking.Name = "cmbWorking";
            this.cmbWorking.Size = new System.Drawing.Size(230, 25);
            this.cmbWorking.SelectedIndexChanged += new System.EventHandler(this.cmbWorking_SelectedIndexChanged);
            // 
            // btnUpDirectory
            // 
            this.btnUpDirectory.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btnUpDirectory.Image = Images.imgChangeWorkingDir;
            this.btnUpDirectory.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnUpDirectory.Name = "btnUpDirectory";
            this.btnUpDirectory.Size = new System.Drawing.Size(23, 22);
            this.btnUpDirectory.ToolTipText = "Up Directory";
            this.btnUpDirectory.Click += new System.EventHandler(this.btnUpDirectory_Click);
            // 
            // btnUpload
            // 
            this.btnUpload.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btnUpload.Image = Images.imgUploadArrow;
            this.btnUpload.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnUpload.Name = "btnUpload";
            this.btnUpload.Size = new System.Drawing.Size(23, 22);
            this.btnUpload.TextImageRelation = System.Windows.Forms.TextImageRelation.Overlay;
            this.btnUpload.ToolTipText = "Upload";
            this.btnUpload.Click += new System.EventHandler(this.btnUpload_Click);
            // 
            // btnCommands
            // 
            this.btnCommands.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btnCommands.Image = Images.imgBulletList;
            this.btnCommands.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnCommands.Name = "btnCommands";
            this.btnCommands.Size = new System.Drawing.Size(32, 22);
            this.btnCommands.ToolTipText = "Commands";
            // 
            // layoutHeader
            // 
            this.layoutHeader.AutoSize = true;
            this.layoutHeader.ColumnCount = 5;
            this.layoutHeader.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.layoutHeader.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.layoutHeader.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.layoutHeader.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.layoutHeader.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.layoutHeader.Controls.Add(this.cmbServer, 0, 0);
            this.layoutHeader.Controls.Add(this.txtUser, 1, 0);
            this.layoutHeader.Controls.Add(this.txtPassword, 2, 0);
            this.layoutHeader.Controls.Add(this.btnConnect, 3, 0);
            this.layoutHeader.Controls.Add(this.btnDisconnect, 4, 0);
            this.layoutHeader.Dock = System.Windows.Forms.DockStyle.Fill;
            this.layoutHeader.Location = new System.Drawing.Point(3, 3);
            this.layoutHeader.Name = "layoutHeader";
            this.layoutHeader.RowCount = 1;
            this.layoutHeader.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.layoutHeader.Size = new System.Drawing.Size(798, 28);
            this.layoutHeader.TabIndex = 3;
            // 
            // cmbServer
            // 
            this.cmbServer.FormattingEnabled = true;
            this.cmbServer.Location = new System.Drawing.Point(3, 3);
            this.cmbServer.Name = "cmbServer";
            this.cmbServer.Size = new System.Drawing.Size(191, 21);
            this.cmbServer.TabIndex = 0;
            this.cmbServer.SelectionChangeCommitted += new System.EventHandler(this.cmbServer_SelectionChangeCommitted);
            // 
            // txtUser
            // 
            this.txtUser.Location = new System.Drawing.Point(200, 3);
            this.txtUser.Name = "txtUser";
            this.txtUser.Size = new System.Drawing.Size(117, 20);
            this.txtUser.TabIndex = 1;
            // 
            // txtPassword
            // 
            this.txtPassword.Location = new System.Drawing.Point(323, 3);
            this.txtPassword.Name = "txtPassword";
            this.txtPassword.PasswordChar = '\u25CF';
            this.txtPassword.Size = new System.Drawing.Size(124, 20);
            this.txtPassword.TabIndex = 2;
            // 
            // btnConnect
            // 
            this.btnConnect.AutoSize = true;
            this.btnConnect.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.btnConnect.Image = Images.imgConnect;
            this.btnConnect.Location = new System.Drawing.Point(453, 3);
            this.btnConnect.Name = "btnConnect";
            this.btnConnect.Size = new System.Drawing.Size(22, 22);
            this.btnConnect.TabIndex = 3;
            this.tipFormInfo.SetToolTip(this.btnConnect, "Connect");
            this.btnConnect.UseVisualStyleBackColor = true;
            this.btnConnect.Click += new System.EventHandler(this.btnConnect_Click);
            // 
            // btnDisconnect
            // 
            this.btnDisconnect.AutoSize = true;
            this.btnDisconnect.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.btnDisconnect.Image = Images.imgClose;
            this.btnDisconnect.Location = new System.Drawing.Point(481, 3);
            this.btnDisconnect.Name = "btnDisconnect";
            this.btnDisconnect.Size = new System.Drawing.Size(22, 22);
            this.btnDisconnect.TabIndex = 4;
            this.tipFormInfo.SetToolTip(this.btnDisconnect, "Disconnect");
            this.btnDisconnect.UseVisualStyleBackColor = true;
            this.btnDisconnect.Click += new System.EventHandler(this.btnDisconnect_Click);
            // 
            // splitContainer
            // 
            this.splitContainer.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.splitContainer.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainer.Location = new System.Drawing.Point(0, 59);
            this.splitContainer.Margin = new System.Windows.Forms.Padding(0);
            this.splitContainer.Name = "splitContainer";
            this.splitContainer.Panel1.Controls.Add(this.listDirectory);
            this.splitContainer.Panel2.Controls.Add(this.layoutOutput);
            this.splitContainer.Size = new System.Drawing.Size(804, 308);
            this.splitContainer.SplitterDistance = 267;
            this.splitContainer.TabIndex = 7;
            // 
            // listDirectory
            // 
            this.listDirectory.Dock = System.Windows.Forms.DockStyle.Fill;
            listViewGroupDirectories.Header = "Directories";
            listViewGroupDirectories.Name = "DIR";
            listViewGroupFiles.Header = "Files";
            listViewGroupFiles.Name = "File";
            this.listDirectory.Groups.AddRange(new System.Windows.Forms.ListViewGroup[] {
            listViewGroupDirectories,
            listViewGroupFiles});
            this.listDirectory.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
            this.listDirectory.Location = new System.Drawing.Point(0, 0);
            this.listDirectory.Name = "listDirectory";
            this.listDirectory.ShowItemToolTips = true;
            this.listDirectory.Size = new System.Drawing.Size(265, 306);
            this.listDirectory.SmallImageList = this.ImageList;
            this.listDirectory.TabIndex = 0;
            this.listDirectory.UseCompatibleStateImageBehavior = false;
            this.listDirectory.View = System.Windows.Forms.View.List;
            this.listDirectory.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.listDirectory_MouseDoubleClick);
            // 
            // ImageList
            // 
            this.ImageList.ColorDepth = System.Windows.Forms.ColorDepth.Depth32Bit;
            this.ImageList.ImageSize = new System.Drawing.Size(16, 16);
            this.ImageList.TransparentColor = System.Drawing.Color.Transparent;
            // 
            // layoutOutput
            // 
            this.layoutOutput.ColumnCount = 2;
            this.layoutOutput.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.layoutOutput.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.layoutOutput.Controls.Add(this.tbInfo, 0, 0);
            this.layoutOutput.Controls.Add(this.btnSend, 1, 1);
            this.layoutOutput.Controls.Add(this.txtCommand, 0, 1);
            this.layoutOutput.Dock = System.Windows.Forms.DockStyle.Fill;
            this.layoutOutput.Location = new System.Drawing.Point(0, 0);
            this.layoutOutput.Name = "layoutOutput";
            this.layoutOutput.RowCount = 2;
            this.layoutOutput.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.layoutOutput.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.layoutOutput.Size = new System.Drawing.Size(531, 306);
            this.layoutOutput.TabIndex = 3;
            // 
            // btnSend
            // 
            this.btnSend.AutoSize = true;
            this.btnSend.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.btnSend.Image = Images.imgSend;
            this.btnSend.Location = new System.Drawing.Point(509, 284);
            this.btnSend.Margin = new System.Windows.Forms.Padding(0);
            this.btnSend.Name = "btnSend";
            this.btnSend.Size = new System.Drawing.Size(22, 22);
            this.btnSend.TabIndex = 2;
            this.tipFormInfo.SetToolTip(this.btnSend, "Send");
            this.btnSend.UseVisualStyleBackColor = true;
            this.btnSend.Click += new System.EventHandler(this.btnSend_Click);
            // 
            // txtCommand
            // 
            this.txtCommand.BackColor = System.Drawing.Color.Black;
            this.txtCommand.Dock = System.Windows.Forms.DockStyle.Fill;
            this.txtCommand.Location = new System.Drawing.Point(0, 284);
            this.txtCommand.Margin = new System.Windows.Forms.Padding(0);
            this.txtCommand.Name = "txtCommand";
            this.txtCommand.Size = new System.Drawing.Size(509, 20);
            this.txtCommand.TabIndex = 1;
            this.txtCommand.KeyDown += new System.Windows.Forms.KeyEventHandler(this.txtCommand_KeyDown);
            this.txtCommand.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.txtCommand_KeyPress);
            // 
            // chkFieldUse
            // 
            this.chkFieldUse.AutoSize = true;
            this.chkFieldUse.Checked = true;
            this.chkFieldUse.CheckState = System.Windows.Forms.CheckState.Checked;
            this.chkFieldUse.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.chkFieldUse.Location = new System.Drawing.Point(3, 410);
            this.chkFieldUse.Margin = new System.Windows.Forms.Padding(0);
            this.chkFieldUse.Name = "chkFieldUse";
            this.chkFieldUse.Size = new System.Drawing.Size(812, 17);
            this.chkFieldUse.TabIndex = 5;
            this.chkFieldUse.Text = "FieldUse";
            this.chkFieldUse.UseVisualStyleBackColor = true;
            this.chkFieldUse.CheckedChanged += new System.EventHandler(this.chkFieldUse_CheckedChanged);
            // 
            // tabDiagnostics
            // 
            this.tabDiagnostics.Controls.Add(this.tabUserEntry);
            this.tabDiagnostics.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tabDiagnostics.Font = new System.Drawing.Font("Microsoft Sans Serif", 6.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.tabDiagnostics.ItemSize = new System.Drawing.Size(124, 32);
            this.tabDiagnostics.Location = new System.Drawing.Point(3, 3);
            this.tabDiagnostics.Margin = new System.Windows.Forms.Padding(0);
            this.tabDiagnostics.Multiline = true;
            this.tabDiagnostics.Name = "tabDiagnostics";
            this.tabDiagnostics.Padding = new System.Drawing.Point(10, 0);
            this.tabDiagnostics.SelectedIndex = 0;
            this.tabDiagnostics.Size = new System.Drawing.Size(812, 407);
            this.tabDiagnostics.TabIndex = 3;
            // 
            // tabUserEntry
            // 
            this.tabUserEntry.Controls.Add(this.layoutDiagnostics);
            this.tabUserEntry.Location = new System.Drawing.Point(4, 36);
            this.tabUserEntry.Margin = new System.Windows.Forms.Padding(0);
            this.tabUserEntry.Name = "tabUserEntry";
            this.tabUserEntry.Size = new System.Drawing.Size(804, 367);
            this.tabUserEntry.TabIndex = 0;
            this.tabUserEntry.Text = "User Entry";
            this.tabUserEntry.UseVisualStyleBackColor = true;
            // 
            // DiagnosticsFrm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.DimGray;
            this.ClientSize = new System.Drawing.Size(818, 427);
            this.Controls.Add(this.tabDiagnostics);
            this.Controls.Add(this.chkFieldUse);
            this.DoubleBuffered = true;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MinimumSize = new System.Drawing.Size(619, 374);
            this.Name = "DiagnosticsFrm";
            this.Padding = new System.Windows.Forms.Padding(3, 3, 3, 0);
            this.Text = "Ftp Diagnostics";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.DiagnosticsFrm_FormClosing);
            this.layoutDiagnostics.ResumeLayout(false);
            this.layoutDiagnostics.PerformLayout();
            this.toolHeader.ResumeLayout(false);
            this.toolHeader.PerformLayout();
            this.layoutHeader.ResumeLayout(false);
            this.layoutHeader.PerformLayout();
            this.splitContainer.Panel1.ResumeLayout(false);
            this.splitContainer.Panel2.ResumeLayout(false);
            this.splitContainer.ResumeLayout(false);
            this.layoutOutput.ResumeLayout(false);
            this.layoutOutput.PerformLayout();
            this.tabDiagnostics.ResumeLayout(false);
            this.tabUserEntry.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
    }
}
