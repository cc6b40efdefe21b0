/*
 * Hosts a plug-in window for browsing an FTP server's download folders and fetching chosen logger
 * folders, either in full or over a date range. The constructor wires two FtpManager events and
 * fills the controls. When the form is shown or the server changes, it connects, then a worker
 * thread lists logger types into the tree; selecting a node starts another thread that lists
 * serial-number folders into the list. Worker results return to the UI thread through BeginInvoke
 * wrappers that call the same method again. During a manual download, one event reports the total
 * file count and another reports each received file; together they drive the progress bar and the
 * finish logic through shared counters, a busy flag and an error list.
 */
using System;
using System.Threading;
using System.Windows.Forms;
using System.Collections.Generic;
using DalleRex.PlugIn;
using Valmebex.Communications.FTP;
using Valmebex.Communications.FTP.Storage;
using Valmebex.Utilities;

namespace FtpPlugin
{
    public partial class FtpDownloadFrm : Form, IPlugInForm
    {
        /// <summary>
        /// Holds the enabled flag and the client settings list; the settings list also becomes the
        /// server combo's data source.
        /// </summary>
        private FtpSettings m_FtpSettings;
        private FtpManager m_ftpManager;
        /// <summary>
        /// Holds the most recently started loader thread; each refresh or node selection overwrites
        /// it, and closing the form aborts whichever thread it holds.
        /// </summary>
        private Thread loadThread;
        private IPlugBI m_SourcePlugIn;
        private bool m_IsDevMode;
        private DiagnosticsFrm m_Diagnosticsfrm;
        /// <summary>
        /// True while a manual download runs; the list's selection handler reads it to keep the
        /// download button off.
        /// </summary>
        private bool m_IsDownloadingManual;
        /// <summary>
        /// Counts the files reported in the current manual download, failed ones included; it is
        /// reset when a download starts and compared with the progress maximum.
        /// </summary>
        private int m_ManualReceived;

        public FtpDownloadFrm(FtpSettings a_FtpSettings, FtpManager a_ftpManager, IPlugBI a_SourcePlugIn, bool isDevMode)
        {
            InitializeComponent();
            m_FtpSettings = a_FtpSettings;
            m_ftpManager = a_ftpManager;
            m_SourcePlugIn = a_SourcePlugIn;
            m_IsDevMode = isDevMode;

            // The handlers are attached and the controls filled only when FTP is enabled and at
            // least one client exists, so PopulateControl can safely read element 0. Otherwise the
            // whole layout panel stays disabled.
            if (a_FtpSettings.IsEnabled && a_FtpSettings.ClientSettings.Count > 0)
            {
                m_ftpManager.ManualDownloadFileReceived += new ValmebexFtp.ManualDownloadFileReceivedEventHandler(m_ftpManager_ManualDownloadFileReceived);
                m_ftpManager.FilesToDownload += new FtpDownload.FilesToDownloadEventHandler(m_ftpManager_FilesToDownload);
                btnDiagnostics.Visible = isDevMode;
                PopulateControl();
            }
            else
                tableLayoutPanel1.Enabled = false;
        }

        private void PopulateControl()
        {
            cmbServer.DataSource = m_FtpSettings.ClientSettings;
            cmbServer.SelectedItem = m_FtpSettings.ClientSettings[0];
            dtpEnd.Value = DateTime.Now;
            // AddMonths clamps the day: an end on day 31 gives a start on the last day of a
            // shorter previous month.
            dtpStart.Value = dtpEnd.Value.AddMonths(-1);
            btnDownload.Enabled = false;
        }

        protected override void Dispose(bool disposing)
        {
            if (m_Diagnosticsfrm != null)
            {
                m_Diagnosticsfrm.Dispose();
            }
            // Removing a handler that was never attached leaves a standard event unchanged, so
            // this also runs for forms built with FTP disabled.
            m_ftpManager.ManualDownloadFileReceived -= new ValmebexFtp.ManualDownloadFileReceivedEventHandler(m_ftpManager_ManualDownloadFileReceived);
            m_ftpManager.FilesToDownload -= new FtpDownload.FilesToDownloadEventHandler(m_ftpManager_FilesToDownload);
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Events
        private void FtpDownloadFrm_Shown(object sender, EventArgs e)
        {
            // Connecting runs on a pool thread so the form stays responsive; RefreshScreen then
            // moves itself back to the UI thread.
            if (cmbServer.SelectedItem != null)
            {
                FtpClientSettings selectedServer = (FtpClientSettings)cmbServer.SelectedItem;
                ThreadPool.QueueUserWorkItem(delegate(object p)
                {
                    m_ftpManager.FtpDownload.ConnectForManualDownload(selectedServer);
                    RefreshScreen();
                });
            }
        }

        private delegate void VoidInvokeRequired();
        private void RefreshScreen()
        {
            if (InvokeRequired)
            {
                VoidInvokeRequired du = new VoidInvokeRequired(RefreshScreen);
                BeginInvoke(du);
                return;
            }

            // While connected, the tree, combo, new-data button and list are disabled here;
            // LoadTreeView enables the first three again when the worker thread delivers the
            // folder list.
            treeLoggerTypes.Enabled = !m_ftpManager.FtpDownload.IsManualConnected;
            cmbServer.Enabled = !m_ftpManager.FtpDownload.IsManualConnected;
            btnDownloadNewData.Enabled = !m_ftpManager.FtpDownload.IsManualConnected;
            lsvFileDetails.Enabled = !m_ftpManager.FtpDownload.IsManualConnected;
            if (cmbServer.SelectedItem != null)
            {
                loadThread = new Thread(LoadLoggerTypes);
                loadThread.Name = "Load Tree Items";
                // An empty folder name makes the listing start at the root of the download
                // directory.
                loadThread.Start("");
            }
        }

        private void treeLoggerTypes_AfterSelect(object sender, TreeViewEventArgs e)
        {
            foreach (ListViewItem item in lsvFileDetails.SelectedItems)
                item.Selected = false;

            // This runs after every item has been deselected, so the download button is turned off
            // until the user picks from the newly loaded list.
            btnDownload.Enabled = lsvFileDetails.SelectedItems.Count > 0;

            // The tree stays disabled until LoadListView delivers the serial-number folders, which
            // blocks a second selection while a listing is running.
            treeLoggerTypes.Enabled = false;
            LoadLoggerSerialNumbers();
        }

        private void LoadLoggerSerialNumbers()
        {
            lsvFileDetails.Enabled = false;
            if (treeLoggerTypes.SelectedNode != null)
            {
                loadThread = new Thread(LoadLoggers);
                loadThread.Name = "LoadItems";
                // The path comes from the storage object that LoadLoggerTypes put in the node's
                // Tag.
                loadThread.Start((treeLoggerTypes.SelectedNode.Tag as FtpStorage).FullPath);
            }
        }
        #endregion
        #region Threads
        private delegate void LoadTreeViewDelegate(List<TreeNode> node, bool enable);
        private void LoadTreeView(List<TreeNode> items, bool enable)
        {
            if (InvokeRequired)
            {
                LoadTreeViewDelegate dt = new LoadTreeViewDelegate(LoadTreeView);
                BeginInvoke(dt, items, enable);
                return;
            }

            // Setting SelectedNode below can raise AfterSelect, which also starts a serial-number
            // listing for the top node.
            treeLoggerTypes.Nodes.Clear();
            treeLoggerTypes.Nodes.AddRange(items.ToArray());
            treeLoggerTypes.Enabled = enable;
            cmbServer.Enabled = enable;
            btnDownloadNewData.Enabled = enable;
            treeLoggerTypes.ExpandAll();
            treeLoggerTypes.SelectedNode = treeLoggerTypes.TopNode;
            lsvFileDetails.Items.Clear();
            if (items.Count > 0)
            {
                LoadLoggerSerialNumbers();
            }
            else
            {
                // An empty result is read in two ways: if still connected, the server simply has
                // nothing to download; if not connected, the listing failed and the last
                // exception's message is shown.
                if (m_ftpManager.FtpDownload.IsManualConnected)
                    MessageBox.Show(this, Language.srNoMessagesToDownload, Language.srFtpSetup, MessageBoxButtons.OK, MessageBoxIcon.Information);
                else
                    MessageBox.Show(this, string.Format("{0} ({1})", Language.srFailedToConnect, m_ftpManager.FtpDownload.GetLastException().Message), Language.srFtpSetup, MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
        }

        private delegate void LoadListViewDelegate(List<ListViewItem> items, bool enable);
        private void LoadListView(List<ListViewItem> items, bool enable)
        {
            if (InvokeRequired)
            {
                LoadListViewDelegate dt = new LoadListViewDelegate(LoadListView);
                BeginInvoke(dt, items, enable);
                return;
            }
            lsvFileDetails.Items.Clear();
            lsvFileDetails.Items.AddRange(items.ToArray());
            lsvFileDetails.Enabled = enable;
            treeLoggerTypes.Enabled = enable;

            // An empty list while connected is accepted without a message; only a lost connection
            // is reported as an error.
            if (items.Count <= 0 && m_ftpManager.FtpDownload.IsManualConnected == false)
            {
                MessageBox.Show(this, string.Format("{0} ({1})", Language.srFailedToConnect, m_ftpManager.FtpDownload.GetLastException().Message), Language.srFtpSetup, MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
        }

        private void LoadLoggerTypes(object FolderName)
        {
            List<TreeNode> typesList = new List<TreeNode>();
            List<Valmebex.Communications.FTP.ValmebexFtpStorage> loggerTypeList = m_ftpManager.FtpDownload.ListDownloadDirectory(FolderName as string);
            // Only directories whose names are in the plug-in's LoggerNames become tree nodes;
            // files and unknown folders are dropped.
            List<string> loggerNames = new List<string>((m_SourcePlugIn as FtpPlugin).LoggerNames);
            foreach (var logger in loggerTypeList)
            {
                if (logger.IsDirectory && loggerNames.Contains(logger.Name))
                    typesList.Add(new TreeNode(logger.Name) { Tag = logger });
            }

            LoadTreeView(typesList, true);
        }

        private void LoadLoggers(object FolderName)
        {
            List<Valmebex.Communications.FTP.ValmebexFtpStorage> loggerList = new List<Valmebex.Communications.FTP.ValmebexFtpStorage>();
            List<ListViewItem> loggerDirList = new List<ListViewItem>();
            loggerList = m_ftpManager.FtpDownload.ListDownloadDirectory(FolderName as string);

            foreach (var directory in loggerList)
            {
                if (directory.IsDirectory)
                {
                    // Directories named in FtpManager.FtpSystemFolders are skipped so that only
                    // logger serial-number folders are offered; each item uses image index 0 of
                    // the small image list.
                    if (!FtpManager.FtpSystemFolders.Exists(systemFolder => directory.Name == systemFolder))
                    {
                        loggerDirList.Add(new ListViewItem(directory.Name, 0));
                    }
                }
            }
            LoadListView(loggerDirList, true);
        }
        #endregion

        private List<TreeNode> SelectedNodes()
        {
            List<TreeNode> selectedNodes = new List<TreeNode>();
            // Only top-level nodes are checked; child nodes are not visited.
            foreach (TreeNode node in treeLoggerTypes.Nodes)
            {
                if (node.Checked)
                    selectedNodes.Add(node);
            }

            return selectedNodes;
        }

        /// <summary>
        /// Files reported with an Error during the current manual download; cleared at each start
        /// and listed when the download finishes.
        /// </summary>
        private List<Valmebex.Communications.FTP.ValmebexFtpStorage> m_ManualErrors = new List<Valmebex.Communications.FTP.ValmebexFtpStorage>();
        private ManualResetEvent m_ResetEvent = new ManualResetEvent(false);

        private void cmbServer_SelectionChangeCommitted(object sender, EventArgs e)
        {
            // Unlike the Shown handler, this connects synchronously on the UI thread before
            // refreshing.
            if (cmbServer.SelectedItem != null)
                m_ftpManager.FtpDownload.ConnectForManualDownload((FtpClientSettings)cmbServer.SelectedItem);
            RefreshScreen();
        }

        private void btnRefresh_Click(object sender, EventArgs e)
        {
            RefreshScreen();
        }

        private void lsvFileDetails_ItemSelectionChanged(object sender, ListViewItemSelectionChangedEventArgs e)
        {
            btnDownload.Enabled = !m_IsDownloadingManual && lsvFileDetails.SelectedItems.Count > 0;
        }

        private void chkReadAll_CheckedChanged(object sender, EventArgs e)
        {
            // Reading everything ignores the date range, so the pickers are disabled while the box
            // is checked.
            dtpEnd.Enabled = dtpStart.Enabled = !chkReadAll.Checked;
        }

        private void btnDownload_Click(object sender, EventArgs e)
        {
            ListView.SelectedListViewItemCollection selectedItems = lsvFileDetails.SelectedItems;
            bool downloadALL = chkReadAll.Checked;

            // Dates are widened to whole days: a start picked at 14:30 becomes 00:00:00 of that
            // day, and the end becomes 23:59:59 of its day, so both boundary days are fully
            // included.
            dtpStart.Value = new DateTime(dtpStart.Value.Year, dtpStart.Value.Month, dtpStart.Value.Day, 0, 0, 0);
            dtpEnd.Value = new DateTime(dtpEnd.Value.Year, dtpEnd.Value.Month, dtpEnd.Value.Day, 23, 59, 59);
            if (selectedItems.Count > 0)
            {
                FtpDownloadDialog view;
                if (!downloadALL)
                    view = new FtpDownloadDialog(treeLoggerTypes.SelectedNode.Text, selectedItems, dtpStart.Value, dtpEnd.Value);
                else
                    view = new FtpDownloadDialog(treeLoggerTypes.SelectedNode.Text, selectedItems, downloadALL);

                if (view.ShowDialog(this) == DialogResult.OK)
                {
                    lblStatus.Text = Language.srDownloadingFiles;
                    List<string> selectedSerialNoList = new List<string>();
                    foreach (ListViewItem item in selectedItems)
                        selectedSerialNoList.Add(item.Text);

                    // Reading all replaces the range with DateTime.MinValue to DateTime.MaxValue.
                    DateTime start = chkReadAll.Checked ? DateTime.MinValue : dtpStart.Value;
                    DateTime end = chkReadAll.Checked ? DateTime.MaxValue : dtpEnd.Value;

                    // Maximum 0 marks the total as unknown; the marquee style runs until
                    // FilesToDownload supplies the count.
                    prgStatus.Maximum = 0;
                    m_ManualReceived = 0;
                    prgStatus.Style = ProgressBarStyle.Marquee;

                    m_ManualErrors.Clear();
                    // The busy state is set before the download starts so that the cancel button
                    // is active and the counters are ready when the manager's events arrive.
                    ManualDownloadState(true);
                    m_ftpManager.FtpDownload.ManualDownload(treeLoggerTypes.SelectedNode.Text, selectedSerialNoList, start, end);
                }
            }
            else
                MessageBox.Show(Language.srNoDataSelected);
        }

        private void ManualDownloadFinished(bool ranToFinish)
        {
            // A run that did not finish normally is cancelled in the downloader, and the manager's
            // manual queue is cleared.
            if (!ranToFinish)
            {
                m_ftpManager.FtpDownload.CancelManualDownload();
                m_ftpManager.ClearManualDownloadQueue();
            }
            var strArray = new string[m_ManualErrors.Count];
            if (m_ManualErrors.Count > 0)
            {
                m_ManualErrors.ForEach((ftpFile => {
                    int index = m_ManualErrors.IndexOf(ftpFile);
                    // Each failed file becomes one line made of its name, a tab and its error
                    // message, placed by its index in the error list.
                    strArray[index] = string.Format("{0}\t{1}", ftpFile.Name, ftpFile.Error.Message);
                }));
                // The box is shown non-modally, so the form stays usable while the errors are
                // listed.
                var box = new ListMsgBox(strArray, Language.srDownloadingFiles);
                box.Show(this);
            }
            ManualDownloadState(false);
        }

        private void ManualDownloadState(bool isDownloading)
        {
            m_IsDownloadingManual = isDownloading;
            btnCancelDownload.Enabled = isDownloading;
            btnDownloadNewData.Enabled = !isDownloading;
            // The download button comes back only when no download runs and a serial-number item
            // is selected.
            btnDownload.Enabled = !isDownloading && lsvFileDetails.SelectedItems.Count > 0;
            btnUpdate.Enabled = !isDownloading;
            lblStatus.Visible = isDownloading;
            prgStatus.Visible = isDownloading;
            lblStatusCaption.Visible = isDownloading;
            lblStatusCaption.Visible = isDownloading;
        }

        private delegate void UpdateProgressText(object sender, Valmebex.Communications.FTP.ValmebexFtpStorage file);
        private void m_ftpManager_ManualDownloadFileReceived(object sender, Valmebex.Communications.FTP.ValmebexFtpStorage file)
        {
            // The manager raises this event off the UI thread; the call is queued onto the UI
            // thread with the same arguments.
            if (InvokeRequired)
            {
                UpdateProgressText Gt = new UpdateProgressText(m_ftpManager_ManualDownloadFileReceived);
                BeginInvoke(Gt, sender, file);
                return;
            }

            lblStatus.Text = Language.srProcessing;
            prgStatus.Style = ProgressBarStyle.Continuous;
            // Value must never exceed Maximum on a progress bar. While Maximum is still 0 from the
            // start of the download, a file is shown and counted in m_ManualReceived only.
            m_ManualReceived++;
            if (prgStatus.Value < prgStatus.Maximum)
                prgStatus.Value += 1;

            if (file.Error == null)
                lblStatusCaption.Text = Valmebex.Communications.FTP.FtpClient.PathCombine(file.Path, file.Name);
            else
            {
                lblStatusCaption.Text = string.Format("{0}   {1}", file.Name, file.Error.Message);
                // Failed files still count toward completion; they are collected for the summary
                // shown at the end.
                m_ManualErrors.Add(file);
            }

            // Completion is detected here once the total is known: each received file adds one to
            // the count. With Maximum 5, the fifth file ends the download normally, failed files
            // included.
            if (prgStatus.Maximum > 0 && m_ManualReceived == prgStatus.Maximum)
                ManualDownloadFinished(true);
        }

        private delegate void UpdateProgressMax(object sender, int fileCount);
        private void m_ftpManager_FilesToDownload(object sender, int fileCount)
        {
            if (InvokeRequired)
            {
                UpdateProgressMax Gt = new UpdateProgressMax(m_ftpManager_FilesToDownload);
                BeginInvoke(Gt, sender, fileCount);
                return;
            }

            prgStatus.Maximum = fileCount;
            // Files may arrive before the total is known. If three files were already counted when
            // a count of 3 arrives, Value is set to 3 and the download ends here, because the file
            // handler could not detect completion while Maximum was 0.
            prgStatus.Value = Math.Min(m_ManualReceived, fileCount);
            // A count of zero means nothing matched, so the run is closed as unfinished, which
            // cancels it and clears the queue.
            if (prgStatus.Maximum == 0)
                ManualDownloadFinished(false);
            else if (m_ManualReceived >= fileCount)
                ManualDownloadFinished(true);
        }

        DalleRex.PlugIn.IPlugBI IPlugInForm.SourcePlugIn
        {
            get { return m_SourcePlugIn; }
        }

        bool IPlugInForm.CloseAfterCreate
        {
            // False keeps the form open after the host creates it.
            get { return false; }
        }

        DalleRex.PlugIn.PWStatusBarPanel[] IPlugInForm.StatusBarPanels
        {
            // No status bar panels are supplied, while the toolbar and property page members
            // return empty arrays.
            get { return null; }
        }

        DalleRex.PlugIn.PWToolBar[] IPlugInForm.ToolBars
        {
            get { return new PWToolBar[0]; }
        }

        DalleRex.PlugIn.PWTabPage[] IPlugInForm.PropertyPages
        {
            get { return new PWTabPage[0]; }
        }

        /// <summary>
        /// The form has no property pages, so there is nothing to apply.
        /// </summary>
        void IPlugInForm.ApplyProperties(object sender, DalleRex.PlugIn.PlugInPropertiesEventArgs e)
        {
        }

        private void FtpDownloadFrm_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (m_Diagnosticsfrm != null)
            {
                m_Diagnosticsfrm.Dispose();
            }
            // The manual connection is closed only when a server was selected, which matches the
            // cases where the form connected.
            if (cmbServer.SelectedItem != null)
                m_ftpManager.FtpDownload.CloseManualDownload();

            if (loadThread != null)
                loadThread.Abort();

        }

        private void btnDownloadNewData_Click(object sender, EventArgs e)
        {
            string message = "";
            bool isDownloading;
            // ForceNewDataCheck returns whether it reached the server; the out flag decides
            // between the two notices: a download already running or a new one started.
            if (m_ftpManager.ForceNewDataCheck((FtpClientSettings)cmbServer.SelectedItem, out isDownloading))
            {
                message = isDownloading ? Language.srUnreadMessagesBeingDownloaded : Language.srDownloadUnreadMessagesStarted;
                MessageBox.Show(message, Language.srCheckUnreadMessages, MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            else
            {
                MessageBox.Show(Language.srFailedToConnect, Language.srCheckUnreadMessages, MessageBoxButtons.OK, MessageBoxIcon.Stop);
            }
        }

        private void btnDiagnostics_Click(object sender, EventArgs e)
        {
            // Each click creates a new diagnostics window as an MDI child of the host's top form;
            // the field keeps the latest instance so that closing and disposing the form can
            // dispose it.
            m_Diagnosticsfrm = new DiagnosticsFrm(m_SourcePlugIn, m_ftpManager, m_FtpSettings);
            m_Diagnosticsfrm.MdiParent = m_SourcePlugIn.Host.GetAppInfo().FormTop;
            m_Diagnosticsfrm.Show();
        }

        private void btnCancelDownload_Click(object sender, EventArgs e)
        {
            // Cancelling uses the unfinished path, so the running download is stopped, the queue
            // cleared and any errors gathered so far are still shown.
            ManualDownloadFinished(false);
        }
    }
}
