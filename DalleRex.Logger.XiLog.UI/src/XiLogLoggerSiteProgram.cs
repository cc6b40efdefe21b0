/*
 * Lets the user edit a logger site's settings and upload them from the logger, download them to
 * it, save them to the database or load a stored site. Every settings page, including one page per
 * digital or analogue channel, shares the single properties object, and each page gets its mode,
 * parent form, properties and logger through SetupPages. In Local mode, upload and download run
 * against the logger while a modal progress dialog is shown. The properties object's step,
 * complete and failed events move that dialog forward and close it. During an upload a 2-second
 * timer watches for completion, then rebuilds the pages and turns on cancelling if no progress
 * arrives.
 */
using System;
using System.Drawing;
using System.Collections;
using System.Windows.Forms;

using Valmebex.Logger;
using Valmebex.Logger.XiLog.HW;
using Valmebex.Logger.XiLog.HW.Properties;
using DalleRex.Logger.XiLog.UI.Program;
using DalleRex.Logger.XiLog.UI.Status;
using DalleRex.Logger.XiLog.DB;
using DalleRex.Logger.XiLog.UI.Interfaces;
using DalleRex.PlugIn;
using DalleRex.CommonData;
using DalleRex.DataBaseLibrary;
using DalleRex.CommonLib;
using Valmebex.Utilities;

namespace DalleRex.Logger.XiLog.UI {
    /// <summary>
    /// Form for programming the settings of a logger site.
    /// </summary>
    public class XiLogLoggerSiteProgram : System.Windows.Forms.Form, IPlugInForm, IXiLogForm, IUpdate 
    {
        #region Variables and Properties

        private System.Windows.Forms.Button m_btnUpload;
        private System.Windows.Forms.Button m_btnDownloadChanges;
        private System.Windows.Forms.Button m_btnDownloadAll;
        private System.Windows.Forms.Button m_btnSave;
        private System.Windows.Forms.Button m_btnLoad;
        private DalleRex.Logger.XiLog.UI.Status.SignalStrengthCtrl m_objSignalStrength;

        private XiLogLoggerPlugIn.ConnectionMode m_enConnectionMode;
        private Valmebex.Logger.XiLog.HW.XiLogLogger m_objLogger;
        private Valmebex.Logger.XiLog.HW.Properties.XiLogProperties m_objLoggerProperties;
        private XiLogLoggerPlugIn m_objSourcePlugIn;
        /// <summary>
        /// Holds every page shown in the tree, fixed and per-channel. Each entry must be a
        /// UserControl and must implement IProgram, because LoadPages, RefreshPages and SetupPages
        /// cast every element.
        /// </summary>
        private ArrayList m_arlPages = new ArrayList();
        private System.Windows.Forms.TreeNode m_trnRoot;
        private System.Windows.Forms.TreeNode m_trnChannels;
        private System.Windows.Forms.TreeNode m_trnChannelD;
        private System.Windows.Forms.TreeNode m_trnChannelA;
        private DalleRex.Logger.XiLog.UI.Program.ClockSerial m_objClockSerial;
        /// <summary>
        /// Lets Save run. It is set by DatabaseLoaded, by the Save button and after a finished
        /// upload, so an automatic save after a download does nothing until one of these has
        /// happened.
        /// </summary>
        private bool m_blnCanAutoSave;
        /// <summary>
        /// Set by the complete and failed handlers, or by an exception in Upload, and read by the
        /// upload timer to know when to rebuild the pages.
        /// </summary>
        private bool m_blnUploadComplete = false;
        /// <summary>
        /// Rises once per timer tick and falls once per upload step, so it measures ticks gone by
        /// without progress.
        /// </summary>
        private int m_intUploadCounts = 0;
        private System.Windows.Forms.Timer m_objUploadTimer = new System.Windows.Forms.Timer();

        private System.Windows.Forms.GroupBox m_gpSiteMan;
        private System.Windows.Forms.GroupBox m_gpLogger;
        private System.Windows.Forms.GroupBox m_gpDownload;
        private DalleRex.CommonLib.DalleRexHeader m_objDalleRexHeader1;
        private DalleRex.CommonLib.PropertiesControl m_objPropertiesControl;
        /// <summary>
        /// The one progress dialog in use, shared by upload and download. Handlers set it to null
        /// once it is closed, so later events skip it.
        /// </summary>
        private Valmebex.Utilities.ProgressForm m_objProgressDialog;
        
        public delegate void RefreshData();
        public event RefreshData evtRefreshData;

        #endregion

        #region Constructor
        public XiLogLoggerSiteProgram(XiLogLoggerPlugIn a_objSrcPI, XiLogLoggerPlugIn.ConnectionMode a_enMode,
            Valmebex.Logger.XiLog.HW.XiLogLogger a_objLogger,
            Valmebex.Logger.XiLog.HW.Properties.XiLogProperties a_objProperties)
        {
            m_objSourcePlugIn = a_objSrcPI;
            m_enConnectionMode = a_enMode;
            m_objLogger = a_objLogger;
            if (m_enConnectionMode == XiLogLoggerPlugIn.ConnectionMode.Remote) {
                // Turned off here for remote programming and turned back on in the Closed handler,
                // so the two stay paired for the form's lifetime.
                m_objSourcePlugIn.ProcessRemoteSMS = false;
            }
            //**********************
            //* Get stored settings
            if (a_objProperties == null) {
                // With no stored settings the form edits a fresh, default properties object
                // instead of null.
                m_objLoggerProperties = new XiLogProperties();
            } else {
                m_objLoggerProperties = a_objProperties;
            }
            m_objUploadTimer.Interval = 2000;
            m_objUploadTimer.Tick += new EventHandler(m_UploadTimer_Tick);
            InitializeComponent();
            LoadMyControls();
            this.Text = XiLogRes.GetResourceString("srXiLogLogger") + " - " + XiLogRes.GetResourceString("srProgam");
            if (m_enConnectionMode == XiLogLoggerPlugIn.ConnectionMode.Local) {
                this.Text += " (" + XiLogRes.GetResourceString("srLocal") + ")";
            } else {
                this.Text += " (" + XiLogRes.GetResourceString("srRemote") + ")";
            }
        }
        #endregion

        #region Controls Setup

        private void LoadMyControls()
        {
            m_objSignalStrength = new DalleRex.Logger.XiLog.UI.Status.SignalStrengthCtrl();

            m_objDalleRexHeader1.LabelText = XiLogRes.GetResourceString("srProgam");
#region Code for m_objSignalStrength
            m_objSignalStrength.Font = this.Font;
            // Puts the control 2 pixels below the download group, at the same X. Both sit inside
            // the logger group, so the coordinates share one container.
            m_objSignalStrength.Location = new System.Drawing.Point(m_gpDownload.Location.X, m_gpDownload.Location.Y + m_gpDownload.Size.Height + 2);
            m_objSignalStrength.Name = "m_objSignalStrength";
            m_objSignalStrength.Size = new System.Drawing.Size(105, 180);
            m_objSignalStrength.Visible = true;
#endregion
            m_gpLogger.Controls.Add(m_objSignalStrength);
        }

        #endregion

        #region IUpdate Members

        public void UpdateData()
        {
            foreach (object obj in m_arlPages) {
                if (obj is IUpdate) {
                    ((IUpdate)obj).UpdateData();
                }
            }
        }

        public void ResetData()
        {
            foreach (object obj in m_arlPages) {
                if (obj is IUpdate) {
                    ((IUpdate)obj).ResetData();
                }
            }
        }
        #endregion

        #region IXiLogForm Members

        public XiLogLoggerPlugIn.ConnectionMode ConnectionMode
        {
            get { return m_enConnectionMode; }
            // Pages keep the old mode until SetupPages runs again, which happens in LoadPages.
            set { m_enConnectionMode = value; }
        }

        public XiLogLogger Logger
        {
            get { return m_objLogger; }
        }

        public XiLogProperties Properties
        {
            get { return m_objLoggerProperties; }
            // Setting this does not re-wire the pages or the event handlers. The Load button
            // follows it with LoadPages and AddXiLogEvents for that reason.
            set { m_objLoggerProperties = value; }
        }

        public bool Upload()
        {
            // Skips the logger-type check and its confirmation prompt, unlike the Upload button,
            // which passes true.
            return Upload(false);
        }

        #endregion
        #region Constructor Event Handlers

        public void DatabaseLoaded()
        {
            // From here on Save may write to the database.
            m_blnCanAutoSave = true;
        }

        /// <summary>
        /// Rebuilds the whole page tree from the current Properties, so it can be called again
        /// after a site load or an upload. The root category stays, but the old pages and the
        /// channel category are removed first, so the channel count shown and the channel pages
        /// match the new properties. Errors are logged, not thrown.
        /// </summary>
        public void LoadPages()
        {
            try {
                UserControl objC = null;
                foreach (UserControl objLC in m_arlPages) {
                    m_objPropertiesControl.RemovePage(objLC);
                }
                m_arlPages.Clear();
                if (m_trnChannels != null) {
                    m_objPropertiesControl.RemoveCategory(m_trnChannels);
                    m_trnChannels = null;
                    m_trnChannelD = null;
                    m_trnChannelA = null;
                }
                // The General page is the page selected by default when no remembered page is
                // found.
                objC = new General();
                m_arlPages.Add(objC);

                m_objClockSerial = new ClockSerial(ConnectionMode);
                m_arlPages.Add(m_objClockSerial);

                m_arlPages.Add(new DalleRex.Logger.XiLog.UI.Program.Standby());
                UserControl objC5 = new DalleRex.Logger.XiLog.UI.Program.Messages();
                m_arlPages.Add(objC5);
                UserControl objC10 = new DalleRex.Logger.XiLog.UI.Program.Events();
                m_arlPages.Add(objC10);
                UserControl objC11 = new DalleRex.Logger.XiLog.UI.Program.Alarms();
                m_arlPages.Add(objC11);

                if (m_trnRoot == null) {
                    m_trnRoot = m_objPropertiesControl.AddCategory("Logger");
                }
                // The first page added is shown (and loads) at once, so the pages get Properties,
                // with the site's phone number from the database, first.
                DalleRex.Logger.XiLog.DB.XiLogConfig.LoadDatabaseSpecific(Properties, XiLogLoggerPlugIn.Database);
                // Wires only the fixed pages, because the channel pages are not in the list yet. A
                // second call below covers them.
                SetupPages();
                foreach (Control objLC in m_arlPages) {
                    m_objPropertiesControl.AddPage(m_trnRoot, objLC);
                }
                SetRootName();

                //setup channel pages
                int intChannelCount = Properties.AnalogueChannels.Length + Properties.DigitalChannels.Length;
                string text = XiLogRes.GetResourceString("srChannels") + " (" + intChannelCount + ")";
                if (m_trnChannels == null) {
                    m_trnChannels = m_objPropertiesControl.AddCategory(text, m_trnRoot);
                }
                // The digital and analogue subcategories are created only when that kind of
                // channel exists, so an empty kind gets no node.
                if (Properties.DigitalChannels.Length > 0) {
                    if (m_trnChannelD == null) {
                        m_trnChannelD = m_objPropertiesControl.AddCategory(XiLogRes.GetResourceString("srDigital"), m_trnChannels);
                    }
                    foreach (DigitalChannelProperties prop in Properties.DigitalChannels) {
                        Channel objChannel = new Channel(prop);
                        m_objPropertiesControl.AddPage(m_trnChannelD, objChannel);
                        m_arlPages.Add(objChannel);
                    }
                }
                if (Properties.AnalogueChannels.Length > 0) {
                    if (m_trnChannelA == null) {
                        m_trnChannelA = m_objPropertiesControl.AddCategory(XiLogRes.GetResourceString("srAnalogue"), m_trnChannels);
                    }
                    foreach (AnalogueChannelProperties prop in Properties.AnalogueChannels) {
                        Channel objChannel = new Channel(prop);
                        m_objPropertiesControl.AddPage(m_trnChannelA, objChannel);
                        m_arlPages.Add(objChannel);
                    }
                }
                // Restores the page that was selected when an upload ran or when the form closed,
                // matched by its text. If nothing matches, General stays selected.
                string strLastPage = DalleRex.Logger.XiLog.DB.XiLogConfig.GetRegistyItem("Program", "SelectedPage");
                if (strLastPage != null) {
                    UserControl objC12 = m_objPropertiesControl.GetPageNode(strLastPage) as UserControl;
                    if (objC12 != null) {
                        objC = objC12;
                    }
                }
                // Repeats the wiring so the channel pages added above also get the mode, parent,
                // properties and logger. Calling it again on the fixed pages just reassigns the
                // same values.
                SetupPages();
                m_objPropertiesControl.SelectedPage = objC;
            } catch (Exception ex) {
                XiLogLoggerPlugIn.LogError(this, ex);
            }
        }

#endregion
        #region Windows Form Designer generated code
        /// <summary>
        /// Builds the controls from the form's resources. Both download buttons share
        /// ProgramLoggerEvent, which tells them apart by sender. The form's Load and Closed
        /// handlers are hooked up here too.
        /// </summary>
        private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(XiLogLoggerSiteProgram));
			this.m_btnUpload = new System.Windows.Forms.Button();
			this.m_btnDownloadChanges = new System.Windows.Forms.Button();
			this.m_btnDownloadAll = new System.Windows.Forms.Button();
			this.m_btnSave = new System.Windows.Forms.Button();
			this.m_btnLoad = new System.Windows.Forms.Button();
			this.m_gpLogger = new System.Windows.Forms.GroupBox();
			this.m_gpDownload = new System.Windows.Forms.GroupBox();
			this.m_gpSiteMan = new System.Windows.Forms.GroupBox();
			this.m_objDalleRexHeader1 = new DalleRex.CommonLib.DalleRexHeader();
			this.m_objPropertiesControl = new DalleRex.CommonLib.PropertiesControl();
			this.m_gpLogger.SuspendLayout();
			this.m_gpDownload.SuspendLayout();
			this.m_gpSiteMan.SuspendLayout();
			this.SuspendLayout();
			// 
			// m_btnUpload
			// 
			this.m_btnUpload.AccessibleDescription = null;
			this.m_btnUpload.AccessibleName = null;
			resources.ApplyResources(this.m_btnUpload, "m_btnUpload");
			this.m_btnUpload.BackgroundImage = null;
			this.m_btnUpload.Font = null;
			this.m_btnUpload.Name = "m_btnUpload";
			this.m_btnUpload.Click += new System.EventHandler(this.m_btnUpload_Click);
			// 
			// m_btnDownloadChanges
			// 
			this.m_btnDownloadChanges.AccessibleDescription = null;
			this.m_btnDownloadChanges.AccessibleName = null;
			resources.ApplyResources(this.m_btnDownloadChanges, "m_btnDownloadChanges");
			this.m_btnDownloadChanges.BackgroundImage = null;
			this.m_btnDownloadChanges.Font = null;
			this.m_btnDownloadChanges.Name = "m_btnDownloadChanges";
			this.m_btnDownloadChanges.Click += new System.EventHandler(this.ProgramLoggerEvent);
			// 
			// m_btnDownloadAll
			// 
			this.m_btnDownloadAll.AccessibleDescription = null;
			this.m_btnDownloadAll.AccessibleName = null;
			resources.ApplyResources(this.m_btnDownloadAll, "m_btnDownloadAll");
			this.m_btnDownloadAll.BackgroundImage = null;
			this.m_btnDownloadAll.Font = null;
			this.m_btnDownloadAll.Name = "m_btnDownloadAll";
			this.m_btnDownloadAll.Click += new System.EventHandler(this.ProgramLoggerEvent);
			// 
			// m_btnSave
			// 
			this.m_btnSave.AccessibleDescription = null;
			this.m_btnSave.AccessibleName = null;
			resources.ApplyResources(this.m_btnSave, "m_btnSave");
			this.m_btnSave.BackgroundImage = null;
			this.m_btnSave.Font = null;
			this.m_btnSave.Name = "m_btnSave";
			this.m_btnSave.Click += new System.EventHandler(this.m_btnSave_Click);
			// 
			// m_btnLoad
			// 
			this.m_btnLoad.AccessibleDescription = null;
			this.m_btnLoad.AccessibleName = null;
			resources.ApplyResources(this.m_btnLoad, "m_btnLoad");
			this.m_btnLoad.BackgroundImage = null;
			this.m_btnLoad.Font = null;
			this.m_btnLoad.Name = "m_btnLoad";
			this.m_btnLoad.Click += new System.EventHandler(this.m_btnLoad_Click);
			// 
			// m_gpLogger
			// 
			this.m_gpLogger.AccessibleDescription = null;
			this.m_gpLogger.AccessibleName = null;
			resources.ApplyResources(this.m_gpLogger, "m_gpLogger");
			this.m_gpLogger.BackgroundImage = null;
			this.m_gpLogger.Controls.Add(this.m_btnUpload);
			this.m_gpLogger.Controls.Add(this.m_gpDownload);
			this.m_gpLogger.Font = null;
			this.m_gpLogger.Name = "m_gpLogger";
			this.m_gpLogger.TabStop = false;
			// 
			// m_gpDownload
			// 
			this.m_gpDownload.AccessibleDescription = null;
			this.m_gpDownload.AccessibleName = null;
			resources.ApplyResources(this.m_gpDownload, "m_gpDownload");
			this.m_gpDownload.BackgroundImage = null;
			this.m_gpDownload.Controls.Add(this.m_btnDownloadChanges);
			this.m_gpDownload.Controls.Add(this.m_btnDownloadAll);
			this.m_gpDownload.Font = null;
			this.m_gpDownload.Name = "m_gpDownload";
			this.m_gpDownload.TabStop = false;
			// 
			// m_gpSiteMan
			// 
			this.m_gpSiteMan.AccessibleDescription = null;
			this.m_gpSiteMan.AccessibleName = null;
			resources.ApplyResources(this.m_gpSiteMan, "m_gpSiteMan");
			this.m_gpSiteMan.BackgroundImage = null;
			this.m_gpSiteMan.Controls.Add(this.m_btnSave);
			this.m_gpSiteMan.Controls.Add(this.m_btnLoad);
			this.m_gpSiteMan.Font = null;
			this.m_gpSiteMan.Name = "m_gpSiteMan";
			this.m_gpSiteMan.TabStop = false;
			// 
			// m_objDalleRexHeader1
			// 
			this.m_objDalleRexHeader1.AccessibleDescription = null;
			this.m_objDalleRexHeader1.AccessibleName = null;
			resources.ApplyResources(this.m_objDalleRexHeader1, "m_objDalleRexHeader1");
			this.m_objDalleRexHeader1.BackgroundImage = null;
			this.m_objDalleRexHeader1.Font = null;
			this.m_objDalleRexHeader1.LabelText = "";
			this.m_objDalleRexHeader1.Name = "m_objDalleRexHeader1";
			this.m_objDalleRexHeader1.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// m_objPropertiesControl
			// 
			this.m_objPropertiesControl.AccessibleDescription = null;
			this.m_objPropertiesControl.AccessibleName = null;
			resources.ApplyResources(this.m_objPropertiesControl, "m_objPropertiesControl");
			this.m_objPropertiesControl.BackgroundImage = null;
			this.m_objPropertiesControl.DockFillPages = false;
			this.m_objPropertiesControl.Font = null;
			this.m_objPropertiesControl.Name = "m_objPropertiesControl";
			this.m_objPropertiesControl.SelectedPage = null;
			this.m_objPropertiesControl.TreeWidth = 120;
			// 
			// XiLogLoggerSiteProgram
			// 
			this.AccessibleDescription = null;
			this.AccessibleName = null;
			resources.ApplyResources(this, "$this");
			this.BackgroundImage = null;
			this.Controls.Add(this.m_objPropertiesControl);
			this.Controls.Add(this.m_objDalleRexHeader1);
			this.Controls.Add(this.m_gpSiteMan);
			this.Controls.Add(this.m_gpLogger);
			this.Font = null;
			this.Name = "XiLogLoggerSiteProgram";
			this.Load += new System.EventHandler(this.XiLogLoggerSiteProgram_Load);
			this.Closed += new System.EventHandler(this.XiLogLoggerSiteProgram_Closed);
			this.m_gpLogger.ResumeLayout(false);
			this.m_gpDownload.ResumeLayout(false);
			this.m_gpSiteMan.ResumeLayout(false);
			this.ResumeLayout(false);

		}		
		#endregion
        #region IPlugInForms

        /// <summary>
        /// Nothing is applied. The plug-in host's property changes have no effect on this form.
        /// </summary>
        void IPlugInForm.ApplyProperties(object sender, PlugInPropertiesEventArgs e)
		{
        }
        IPlugBI IPlugInForm.SourcePlugIn
        {
            get { return m_objSourcePlugIn; }
        }

        bool IPlugInForm.CloseAfterCreate
        {
            // The form stays open once it has been created.
            get { return false; }
        }

        PWStatusBarPanel[] IPlugInForm.StatusBarPanels
        {
            get { return null; }
        }

        PWToolBar[] IPlugInForm.ToolBars
        {
            get { return null; }
        }

        PWTabPage[] IPlugInForm.PropertyPages
        {
            get { return null; }
        }
        #endregion

        /// <summary>
        /// Only in Local mode is the signal-strength control given the logger. Otherwise the upload
        /// and full-download buttons are turned off. Dirty flags are cleared so the values loaded
        /// so far don't count as changes for a download of changes.
        /// </summary>
        private void XiLogLoggerSiteProgram_Load(object sender, System.EventArgs e)
        {
            if (this.ConnectionMode == XiLogLoggerPlugIn.ConnectionMode.Local) {
                m_objSignalStrength.Logger = this.Logger;
            } else {
                DisableRemoteOperations();
            }
            Properties.ClearDirtyFlags();
            AddXiLogEvents();
        }

        /// <summary>
        /// Subscribes to the current properties object only. Any object assigned later needs this
        /// call again, as the Load button does.
        /// </summary>
        private void AddXiLogEvents()
        {
            m_objLoggerProperties.evtFailed += new FailEvent(m_LoggerProp_evtFailed);
            m_objLoggerProperties.evtUploadStep += new MessageEvent(m_LoggerProp_evtUploadStep);
            m_objLoggerProperties.evtUploadComplete += new UploadEvent(m_LoggerProp_evtUploadComplete);
            m_objLoggerProperties.evtPropertyChanged += new PropertyChanged(m_LoggerProp_evtPropertyChanged);
        }

        private void SetRootName()
        {
            if (m_trnRoot != null) {
                // Labels the root node with the site name followed by the logger type in brackets,
                // and is re-run after a save because a sanity check may have set the name.
                m_trnRoot.Text = string.Format("{0} ({1})", Properties.Name, Properties.LoggerType);
            }
        }

        /// <summary>
        /// Asks the user to pick a stored site. Only when the user confirms are that site's
        /// properties loaded and the pages rebuilt and re-subscribed around the new object.
        /// </summary>
        private void m_btnLoad_Click(object sender, System.EventArgs e)
        {
            try {
                string strSite = "";
                LoadSiteFrm objFrm = new LoadSiteFrm(XiLogConfig.XILOG_LOGGER_FAMILY);
                if (objFrm.GetSite(ref strSite, XiLogLoggerPlugIn.Database.DataBaseLocation)) {
                    Properties = XiLogConfig.Load(XiLogLoggerPlugIn.Database, strSite);
                    LoadPages();
                    AddXiLogEvents();
                }
            } catch (Exception ex) {
                XiLogLoggerPlugIn.LogError(this, ex);
            }
        }

        /// <summary>
        /// When checkValuesFirst is set, a failed phone-number or name check stops the save before
        /// anything is written. Either way the save is skipped unless m_blnCanAutoSave is set.
        /// </summary>
        private void Save(bool checkValuesFirst)
        {
            if (checkValuesFirst) {
                if (!SanityCheckValues()) {
                    return;
                }
            }
            if (!m_blnCanAutoSave) {
                return;
            }
            try {
                bool blnUsedRemote = false;
                if (XiLogLoggerPlugIn.UsingRemoteDatabase()) {
                    // Even with a remote database in use, the local save path is taken unless
                    // SaveRemote returns true.
                    blnUsedRemote = LoggerConfig.SaveRemote();
                }
                if (blnUsedRemote) {
                    XiLogConfig objConfig = new XiLogConfig();
                    // The remote copy is the properties serialised as an XML document. A success
                    // message appears only if SaveSite reports success.
                    System.Xml.XmlDocument strDetails = objConfig.CreateXmlDoc(Properties);
                    //Save the site details to the remote db.
                    if (XiLogLoggerPlugIn.RemoteDatabase.SaveSite(strDetails)) {
                        MessageBox.Show(XiLogRes.GetResourceString("srSavedConfig") + Properties.Name);
                    }
                } else {
                    XiLogConfig.Save(Properties, XiLogLoggerPlugIn.Database);
                    SetRootName();
                    MessageBox.Show(XiLogRes.GetResourceString("srSavedConfig") + Properties.Name);
                }                
            } catch (Exception ex) {
                XiLogLoggerPlugIn.LogError(this, ex);
            }
        }
        
        private void m_btnSave_Click(object sender, System.EventArgs e)
		{
            // Sets the flag first, so a manual save is never blocked by the auto-save gate.
            m_blnCanAutoSave = true;
            Save(true);
        }

        /// <summary>
        /// Hands each page the same properties and logger objects, so all pages edit one shared
        /// settings object.
        /// </summary>
        private void SetupPages()
        {
            foreach (DalleRex.Logger.XiLog.UI.Interfaces.IProgram objC in m_arlPages) {
                objC.ConnectionMode = m_enConnectionMode;
                objC.ParentObject = this;
                objC.Properties = m_objLoggerProperties;
                objC.Logger = m_objLogger;
            }
        }

        private void RefreshPages()
        {
            //redraw if there is a change in screen
            foreach (UserControl objC in m_arlPages) {
                // Only visible pages are cycled. Hiding and showing a page makes it redraw, and
                // hidden pages redraw when they are next shown.
                if (objC.Visible) {
                    objC.Visible = false;
                    objC.Visible = true;
                }
            }
            // Lets outside listeners refresh after the pages have been cycled.
            if (evtRefreshData != null) {
                evtRefreshData();
            }
        }
        
        private void m_btnUpload_Click(object sender, System.EventArgs e)
        {
            Upload(true);
        }

        /// <summary>
        /// Returns true once a Local upload has run to the end, or at once in Remote mode, where
        /// nothing is read from the logger. A failed connect returns false. When the type check
        /// fails and the user declines, it also returns false, with the logger already
        /// disconnected. The logger is disconnected again after every path that reaches the end.
        /// </summary>
        private bool Upload(bool checkType)
        {
            bool objUpload = false;
            try {
                if (m_objPropertiesControl.SelectedPage != null) {
                    //save last selected page at the registry
                    DalleRex.Logger.XiLog.DB.XiLogConfig.SaveRegistyItem("Program", "SelectedPage", m_objPropertiesControl.SelectedPage.Text);
                }
                switch (m_enConnectionMode) {
                    case XiLogLoggerPlugIn.ConnectionMode.Remote:
                        objUpload = true;
                        break;
                    case XiLogLoggerPlugIn.ConnectionMode.Local:
                        if (!XiLogLoggerPlugIn.Connect(Logger, this)) {
                            objUpload = false;
                        } else {
                            if (checkType) {
                                if (!Properties.CheckLoggerType(this.Logger)) {
                                    XiLogLoggerPlugIn.Disconnect(Logger);
                                    // The logger is released while the prompt is open and
                                    // reconnected only if the user chooses to continue.
                                    if (ModelessMessageBox.Show(
                                        XiLogRes.GetResourceString("srDoYouWantToContinue"),
                                        XiLogRes.GetErrorTitle(), MessageBoxButtons.YesNo, MessageBoxIcon.Warning,
                                        MessageBoxDefaultButton.Button1) == DialogResult.Yes) {
                                        XiLogLoggerPlugIn.Connect(Logger, this);
                                    } else {
                                        return false;
                                    }
                                }
                            }
                            // The page tree stays hidden while uploading. The timer shows it again
                            // once the upload is complete.
                            this.m_objPropertiesControl.Visible = false;
                            m_objProgressDialog = new ProgressForm();
                            m_blnUploadComplete = false;
                            m_intUploadCounts = 0;
                            this.m_objProgressDialog.SubTitleOnOff = false;
                            this.m_objProgressDialog.Title = XiLogRes.GetResourceString("srUploading");
                            m_objProgressDialog.evtCancel += new ProgressForm.Cancel(m_ProgressDialog_evtCancel);
                            Properties.Cancel = false;
                            // The timer is started before the upload begins. Its ticks still
                            // arrive while the modal dialog below is open, because the dialog
                            // keeps the message loop running.
                            m_objUploadTimer.Start();
                            int tempBytes = 0;
                            // Returns through tempBytes the size used as the progress dialog's
                            // maximum. ShowDialog then blocks until the complete, failed or cancel
                            // handler closes the dialog.
                            Properties.Upload(Logger, true, ref tempBytes);
                            m_objProgressDialog.MaxItems = tempBytes;
                            m_objProgressDialog.ShowDialog();
                            m_blnCanAutoSave = true;
                            objUpload = true;
                        }
                        break;
                }
            } catch (Exception ex) {
                // Marks the upload as finished, so a timer that is already running still rebuilds
                // the pages and stops.
                m_blnUploadComplete = true;
                XiLogLoggerPlugIn.LogError(this, ex);
            }
            XiLogLoggerPlugIn.Disconnect(Logger);
            return objUpload;
        }

        private void ProgramLoggerEvent(object sender, System.EventArgs e)
        {
            try {
                // The Download All button forces a full download. Any other sender, here Download
                // Changes, sends only changed settings.
                ProgramLogger(sender == m_btnDownloadAll);
            } catch (Exception ex) {
                XiLogLoggerPlugIn.LogError(this, ex);
            } finally {
                XiLogLoggerPlugIn.Disconnect(Logger);
            }
        }

        private void UpdateClock()
        {
            if (m_objClockSerial != null) {
                // Has the clock page write its values into the shared properties before a
                // download.
                m_objClockSerial.SetLoggerProperties();
            }
        }

        private void DisableRemoteOperations()
        {
            if (ConnectionMode == XiLogLoggerPlugIn.ConnectionMode.Remote) {
                m_btnUpload.Enabled = false;
                m_btnDownloadAll.Enabled = false;
                m_objSignalStrength.Visible = false;
            }
        }

        private void XiLogLoggerSiteProgram_Closed(object sender, System.EventArgs e)
        {
            // Turns the status menu back on. In Remote mode it also turns remote SMS processing
            // back on, undoing the constructor.
            XiLogLoggerPlugIn.m_mnuStatus.Enabled = true;
            if (m_enConnectionMode == XiLogLoggerPlugIn.ConnectionMode.Remote) {
                m_objSourcePlugIn.ProcessRemoteSMS = true;
            }
            if (m_objPropertiesControl.SelectedPage != null) {
                //save last selected page at the registry
                DalleRex.Logger.XiLog.DB.XiLogConfig.SaveRegistyItem("Program", "SelectedPage", m_objPropertiesControl.SelectedPage.Text);
            }
        }

        /// <summary>
        /// Sets Cancel on the properties so the running transfer can stop, then closes the dialog
        /// and clears it so later complete or failed events leave it alone.
        /// </summary>
        private void m_ProgressDialog_evtCancel()
        {
            if (m_objProgressDialog != null) {
                Properties.Cancel = true;
                m_objProgressDialog.evtCancel -= new ProgressForm.Cancel(m_ProgressDialog_evtCancel);
                m_objProgressDialog.CloseEx();
                m_objProgressDialog = null;
            }
        }

        /// <summary>
        /// Only changes flagged as internal make the pages redraw.
        /// </summary>
        private void m_LoggerProp_evtPropertyChanged(bool InternalChange)
        {
            if (InternalChange) {
                RefreshPages();
            }
        }
        /// <summary>
        /// Handles a failed upload or download: releases the logger, logs any exception against the
        /// logger, marks the transfer finished and closes the dialog in the finally block, even if
        /// logging throws.
        /// </summary>
        private void m_LoggerProp_evtFailed(Exception ex)
        {
            try {
                XiLogLoggerPlugIn.Disconnect(Logger);
                m_blnUploadComplete = true;
                if (ex != null) {
                    XiLogLoggerPlugIn.LogError(m_objLogger, ex);
                }
            } finally {
                if (m_objProgressDialog != null) {
                    m_objProgressDialog.evtCancel -= new ProgressForm.Cancel(m_ProgressDialog_evtCancel);
                    m_objProgressDialog.CloseEx();
                }
                m_objProgressDialog = null;
            }
        }
        /// <summary>
        /// Each step undoes one timer tick, but never below zero. For example, 12 ticks with 3
        /// steps leaves 9, so cancelling stays off.
        /// </summary>
        private void m_LoggerProp_evtUploadStep(string message)
        {
            try {
                if (m_intUploadCounts > 0) {
                    m_intUploadCounts--;
                }
                if (m_objProgressDialog != null) {
                    m_objProgressDialog.Increment(message);
                }
            } catch (Exception ex) {
                XiLogLoggerPlugIn.LogError(this, ex);
            }
        }
        /// <summary>
        /// The same closing steps as a failure, minus the logging. Closing the dialog returns
        /// control to the ShowDialog call that is waiting.
        /// </summary>
        private void m_LoggerProp_evtUploadComplete()
        {
            try {
                XiLogLoggerPlugIn.Disconnect(Logger);
                m_blnUploadComplete = true;
            } finally {
                if (m_objProgressDialog != null) {
                    m_objProgressDialog.evtCancel -= new ProgressForm.Cancel(m_ProgressDialog_evtCancel);
                    m_objProgressDialog.CloseEx();
                }
                m_objProgressDialog = null;
            }
        }

        /// <summary>
        /// Every 2 seconds: once the upload is marked complete, it rebuilds and redraws the pages
        /// from the uploaded values, stops itself, shows the tree and shows the new signal
        /// strength.
        /// </summary>
        private void m_UploadTimer_Tick(object sender, System.EventArgs e)
        {
            m_intUploadCounts++;
            if (m_blnUploadComplete) {
                LoadPages();
                RefreshPages();
                m_objUploadTimer.Stop();
                m_intUploadCounts = 0;
                m_objPropertiesControl.Visible = true;
                m_objSignalStrength.SignalStrength = Properties.SignalStrengthEx;
            }
            // Cancelling turns on only when ticks outrun progress steps by more than 10. With no
            // steps at all, that is the 11th tick, about 22 seconds in.
            if (m_intUploadCounts > 10) {
                if (m_objProgressDialog != null) {
                    m_objProgressDialog.AllowCancel = true;
                }
            }
        }

        /// <summary>
        /// In Local mode the logger is connected only to check its type and is disconnected in the
        /// finally block before the download starts. A wrong type ends the method there. In Remote
        /// mode the user sees how many SMS messages the dirty settings need and may stop; with zero
        /// messages there is no prompt.
        /// </summary>
        private void ProgramLogger(bool a_blnProgramAll)
        {
            try {
                if (ConnectionMode == XiLogLoggerPlugIn.ConnectionMode.Local) {
                    Logger.Connect();
                    if (!Properties.CheckLoggerType(Logger)) {
                        return;
                    }
                } else {
                    int intTotalMsgs = Properties.TotalDirty;
                    string objMessage = XiLogRes.GetResourceString("srTotalSMSMessages") + " " + intTotalMsgs.ToString() + "\r\n\r\n" +
                        XiLogRes.GetResourceString("srDoYouWantToContinue");
                    if ((intTotalMsgs > 0) && (MessageBox.Show(this, objMessage,
                        XiLogRes.GetTitle(), MessageBoxButtons.YesNo, MessageBoxIcon.Question,
                        MessageBoxDefaultButton.Button1) == DialogResult.No)) {
                        return;
                    }
                }
            } catch (Exception ex) {
                XiLogLoggerPlugIn.LogError(this, ex);
            } finally {
                Logger.Disconnect();
            }
            // Runs for both buttons, so even a full download is refused when nothing has changed.
            if (Properties.IsDirty == false) {
                MessageBox.Show(XiLogRes.GetResourceString("srNoChangesDownload"), XiLogRes.GetErrorTitle());
                return;
            }
            RefreshPages();
            if (SanityCheckValues()) {
                UpdateClock();
                int intBytes = 0;
                m_objProgressDialog = new ProgressForm();
                m_blnUploadComplete = false;
                this.m_objProgressDialog.SubTitleOnOff = false;
                this.m_objProgressDialog.Title = XiLogRes.GetResourceString("srDownloading");
                m_objProgressDialog.evtCancel += new ProgressForm.Cancel(m_ProgressDialog_evtCancel);
                bool blnOk;
                if (a_blnProgramAll) {
                    // The download methods report through intBytes the size used as the progress
                    // maximum. The dialog is shown only if they return true.
                    blnOk = Properties.DownloadAll(Logger, ref intBytes, true);
                } else {
                    blnOk = Properties.DownloadChanges(Logger, ref intBytes, true);
                }
                if (blnOk) {
                    m_objProgressDialog.MaxItems = intBytes;
                    m_objProgressDialog.ShowDialog();
                    // After a successful Local download the settings are saved without checking
                    // again, since SanityCheckValues has already passed. That save still needs
                    // m_blnCanAutoSave.
                    if (Properties.DownloadPassed && (ConnectionMode == XiLogLoggerPlugIn.ConnectionMode.Local)) {
                        Save(false);
                    }
                }
            }
        }

        /// <summary>
        /// Passes only if the phone check passes and the site has a name. If the name is empty and
        /// the user answers Yes, the phone number becomes the name. For example, an empty name with
        /// phone "12345" gives the site the name "12345".
        /// </summary>
        private bool SanityCheckValues()
        {
            bool blnOk = false;
            if (CheckPhonenumber()) {
                if (m_objLoggerProperties.Name.Length == 0) {
                    if (MessageBox.Show(XiLogRes.GetResourceString("srNoSite"),
                            XiLogRes.GetResourceString("srXiLogLogger"), MessageBoxButtons.YesNo, MessageBoxIcon.Question,
                            MessageBoxDefaultButton.Button1) == DialogResult.Yes) {
                        m_objLoggerProperties.Name = m_objLoggerProperties.PhoneNumber;
                        blnOk = true;
                    }                    
                } else {
                    blnOk = true;
                }
            }
            return blnOk;
        }

        /// <summary>
        /// An empty phone number always fails in Remote mode. In Local mode the user may continue
        /// without one. A non-empty number passes with no prompt.
        /// </summary>
        private bool CheckPhonenumber()
        {
            if (m_objLoggerProperties.PhoneNumber.Length == 0) {
                string strTitle = XiLogRes.GetResourceString("srXiLogLogger");
                switch (ConnectionMode) {
                    case XiLogLoggerPlugIn.ConnectionMode.Remote:
                        string strMsg = XiLogRes.GetResourceString("srNoPhoneNumber");
                        MessageBox.Show(strMsg, strTitle, MessageBoxButtons.OK);
                        return false;
                    case XiLogLoggerPlugIn.ConnectionMode.Local:
                        string strMsg2 = XiLogRes.GetResourceString("srNoPhoneNumber2");
                        strMsg2 += "\r\n" + XiLogRes.GetResourceString("srDoYouWantToContinue");
                        if (MessageBox.Show(strMsg2, strTitle, MessageBoxButtons.YesNo) == DialogResult.No) {
                            return false;
                        }
                        break;
                }
            }
            return true;
        }
    }
}
