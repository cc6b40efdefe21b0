/*
 * Shows the status of one logger in a form. At construction it builds the commissioning and signal
 * strength controls and, by reflection, one status page for each UserControl that implements
 * IStatus, giving each page the logger, properties and connection mode. On a local connection,
 * Upload runs UploadThread on a worker thread behind a modal progress dialog. The worker connects
 * to the logger, reads its details into Properties, may save the site, and lets each page upload.
 * After that, every page gets PostInit and LoadPages binds the text boxes and fills the property
 * tree. The Run and Result buttons act on the selected page, and the registry keeps that page's
 * name between sessions.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Reflection;
using System.Resources;
using System.Threading;
using System.Windows.Forms;
using System.Xml; 

using Microsoft.CSharp;

using DalleRex.Logger.XiLog;
using DalleRex.Logger.XiLog.UI;
using DalleRex.Logger.XiLog.UI.Status;
using DalleRex.Logger.XiLog.UI.Interfaces;
using DalleRex.Logger.XiLog.DB;
using DalleRex.CommonData;
using DalleRex.CommonLib;
using Valmebex.Logger.XiLog.HW;
using Valmebex.Logger.XiLog.HW.Properties;
using Valmebex.Logger.XiLog.HW.Sensors;
using Valmebex.Utilities;
using DalleRex.PlugIn;

namespace DalleRex.Logger.XiLog.UI
{
	public class XiLogLoggerSiteStatus : System.Windows.Forms.Form,IPlugInForm,IXiLogForm
	{
		private System.Windows.Forms.Button m_btnRun;
		private XiLogLogger m_Logger;
		private XiLogProperties m_LoggerProp;
		private XiLogLoggerPlugIn.ConnectionMode m_ConnectionMode;
		/// <summary>
		/// Filled by LoadObjects with every IStatus object that is also a UserControl. When the
		/// connection is not local, serial-only pages are left out.
		/// </summary>
		private ArrayList m_IStatusList =new ArrayList();
		private ProgressForm m_ProgressDialog;
        /// <summary>
        /// Set in UploadThread's finally block. m_UploadTimer_Tick polls it on the UI thread to
        /// close the progress dialog.
        /// </summary>
        private bool m_UploadComplete = false;
        /// <summary>
        /// Set only in PresentToConfiguration, when a remote database is in use. It picks the
        /// remote or the local store in NeedsSaving and SaveToDatabase, and it is copied to every
        /// status page.
        /// </summary>
        private bool m_SaveRemote = false;
        private DalleRex.Logger.XiLog.UI.Status.SignalStrengthCtrl m_signalStrength;

        System.Windows.Forms.Timer m_UploadTimer = new System.Windows.Forms.Timer();
		private System.Windows.Forms.GroupBox m_gbLogger;
		private System.Windows.Forms.Button m_btnResult;
		private System.Windows.Forms.GroupBox m_gbLoggerDetails;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.TextBox m_tbPhoneNumber;
		private System.Windows.Forms.TextBox m_tbNotes;
		private System.Windows.Forms.Label label2;
        private Commissioning m_Commissioning;
        private System.Windows.Forms.GroupBox m_gbCommissioning;
        private DalleRexHeader dalleRexHeader1;
        private PropertiesControl m_propControl;
        XiLogLoggerPlugIn m_SourcePlugIn;
        /// <summary>
        /// True for a new site. A new site takes its name from the logger, and NeedsSaving skips
        /// the name comparison for it.
        /// </summary>
        private bool m_New;
        
       

		public XiLogLoggerSiteStatus(XiLogLoggerPlugIn srcPI,XiLogLoggerPlugIn.ConnectionMode mode,XiLogLogger logger,XiLogProperties props,bool bNew)
		{
            m_New = bNew;
            m_SourcePlugIn = srcPI;
			m_ConnectionMode = mode;
			m_Logger = logger;
            // This form never turns the flag back on.
            m_SourcePlugIn.ProcessRemoteSMS = false;			
			// Properties must be set before LoadMyControls and LoadObjects, because both read
			// m_LoggerProp directly and hand it to the controls and pages.
			if (props == null)
			{
                 Properties = new XiLogProperties();
			}
			else
			{
				Properties = props;
			}
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			// LoadMyControls sizes and places its controls from the group boxes and the Result
			// button that InitializeComponent lays out, so it must run after it.
			LoadMyControls();
			LoadObjects();

			this.Text = XiLogRes.GetResourceString("srXiLogLogger") + " - "+ XiLogRes.GetResourceString("srSiteStatus");
			if (m_ConnectionMode == DalleRex.Logger.XiLog.UI.XiLogLoggerPlugIn.ConnectionMode.Local)
			{
				this.Text= this.Text+" ("+XiLogRes.GetResourceString("srLocal")+")";
			}
			else
			{
				this.Text = this.Text+" ("+XiLogRes.GetResourceString("srRemote")+")";
			}
			// The timer ticks once a second while an upload runs.
			m_UploadTimer.Interval = 1000;
			m_UploadTimer.Tick+=new EventHandler(m_UploadTimer_Tick);
		}

        public  bool SaveRemote
        {
            get
            {
                return m_SaveRemote;
            }
        }

        public IPlugBI SrcPlugIn
        {
            get
            {
                return m_SourcePlugIn;
            }
        }
		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(XiLogLoggerSiteStatus));
			this.m_btnRun = new System.Windows.Forms.Button();
			this.m_gbLogger = new System.Windows.Forms.GroupBox();
			this.m_gbLoggerDetails = new System.Windows.Forms.GroupBox();
            this.m_tbPhoneNumber = new System.Windows.Forms.TextBox();
			this.m_tbNotes = new System.Windows.Forms.TextBox();
			this.label2 = new System.Windows.Forms.Label();
			this.label1 = new System.Windows.Forms.Label();
			this.m_btnResult = new System.Windows.Forms.Button();
			this.m_gbCommissioning = new System.Windows.Forms.GroupBox();
            this.dalleRexHeader1 = new DalleRexHeader();
            this.m_propControl = new PropertiesControl();
			this.m_gbLogger.SuspendLayout();
			this.m_gbLoggerDetails.SuspendLayout();
			this.SuspendLayout();
			// 
			// m_btnRun
			// 
            resources.ApplyResources(this.m_btnRun, "m_btnRun");
            this.m_btnRun.Name = "m_btnRun";
            this.m_btnRun.Click += new System.EventHandler(this.m_btnRun_Click);
			// 
			// m_gbLogger
			// 
            resources.ApplyResources(this.m_gbLogger, "m_gbLogger");
            this.m_gbLogger.Controls.Add(this.m_btnResult);
			this.m_gbLogger.Controls.Add(this.m_btnRun);
            this.m_gbLogger.Name = "m_gbLogger";
            this.m_gbLogger.TabStop = false;
			// 
			// m_gbLoggerDetails
			// 
            resources.ApplyResources(this.m_gbLoggerDetails, "m_gbLoggerDetails");
            this.m_gbLoggerDetails.Controls.Add(this.m_tbPhoneNumber);
			this.m_gbLoggerDetails.Controls.Add(this.m_tbNotes);
			this.m_gbLoggerDetails.Controls.Add(this.label2);
			this.m_gbLoggerDetails.Controls.Add(this.label1);
			this.m_gbLoggerDetails.Controls.Add(this.m_gbCommissioning);
            this.m_gbLoggerDetails.Name = "m_gbLoggerDetails";
            this.m_gbLoggerDetails.TabStop = false;
			// 
			// m_tbPhoneNumber
			// 
            resources.ApplyResources(this.m_tbPhoneNumber, "m_tbPhoneNumber");
            this.m_tbPhoneNumber.Name = "m_tbPhoneNumber";
            this.m_tbPhoneNumber.ReadOnly = true;
            this.m_tbPhoneNumber.TabStop = false;
			// 
			// m_tbNotes
			// 
            resources.ApplyResources(this.m_tbNotes, "m_tbNotes");
            this.m_tbNotes.Name = "m_tbNotes";
            this.m_tbNotes.ReadOnly = true;
            this.m_tbNotes.TabStop = false;
			// 
			// label2
			// 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
			// 
			// label1
			// 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
			// 
			// m_btnResult
			// 
            resources.ApplyResources(this.m_btnResult, "m_btnResult");
            this.m_btnResult.Name = "m_btnResult";
            this.m_btnResult.Click += new System.EventHandler(this.m_btnResult_Click);
			// 
			// m_gbCommissioning
			// 
            resources.ApplyResources(this.m_gbCommissioning, "m_gbCommissioning");
            this.m_gbCommissioning.Name = "m_gbCommissioning";
            this.m_gbCommissioning.TabStop = false;
			// 
			// dalleRexHeader1
			// 
            resources.ApplyResources(this.dalleRexHeader1, "dalleRexHeader1");
            this.dalleRexHeader1.LabelText = "";
            ((System.Windows.Forms.Control)(this.dalleRexHeader1)).Name = "dalleRexHeader1";
            this.dalleRexHeader1.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// m_propControl
			// 
            resources.ApplyResources(this.m_propControl, "m_propControl");
            this.m_propControl.DockFillPages = false;
            ((System.Windows.Forms.Control)(this.m_propControl)).Name = "m_propControl";
            this.m_propControl.SelectedPage = null;
            this.m_propControl.TreeWidth = 150;
			// 
			// XiLogLoggerSiteStatus
			// 
            resources.ApplyResources(this, "$this");
			this.Controls.Add(this.m_propControl);
			this.Controls.Add(this.dalleRexHeader1);
			this.Controls.Add(this.m_gbLoggerDetails);
			this.Controls.Add(this.m_gbLogger);
            this.Name = "XiLogLoggerSiteStatus";
			this.Load += new System.EventHandler(this.XiLogLoggerSiteStatus_Load);
			this.Closed += new System.EventHandler(this.XiLogLoggerSiteStatus_Closed);
			this.m_gbLogger.ResumeLayout(false);
			this.m_gbLoggerDetails.ResumeLayout(false);
			this.m_gbLoggerDetails.PerformLayout();
			this.ResumeLayout(false);

		}
		#endregion

		#region IPlugInForm Members
		void IPlugInForm.ApplyProperties(object sender, PlugInPropertiesEventArgs e)
		{
		}
        /// <summary>
        /// Runs on Load and decides where sites are saved. For a non-local connection it hides the
        /// signal strength control. It then pushes the save target to every status page.
        /// </summary>
        void PresentToConfiguration()
        {
            if (XiLogLoggerPlugIn.UsingRemoteDatabase())
            {
                m_SaveRemote = LoggerConfig.SaveRemote();
            }
            if (ConnectionMode != XiLogLoggerPlugIn.ConnectionMode.Local)
            {
                DisableRemoteOperations();
            }
            foreach (IStatus st in m_IStatusList)
            {
                st.SaveRemote = m_SaveRemote;
            }
        }
		private void XiLogLoggerSiteStatus_Load(object sender, System.EventArgs e)
		{
 
           PresentToConfiguration();
		}

        /// <summary>
        /// Hides only the signal strength display.
        /// </summary>
        void DisableRemoteOperations()
        {
            m_signalStrength.Visible = false;
        }

		IPlugBI IPlugInForm.SourcePlugIn
		{
			get { 
                return m_SourcePlugIn;
            }
		}

		bool IPlugInForm.CloseAfterCreate
		{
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
		#region IXiLogForm Members

		/// <summary>
		/// Never returns null: if no value is set, or null was assigned, the first read creates an
		/// empty XiLogProperties.
		/// </summary>
		public XiLogProperties Properties
		{
			get 
			{
				if (m_LoggerProp == null) m_LoggerProp = new XiLogProperties();
				return m_LoggerProp;
			}
			set 
			{
				m_LoggerProp = value;
			}
		}

		public XiLogLogger Logger
		{
			get { return m_Logger;}
		}

		public XiLogLoggerPlugIn.ConnectionMode ConnectionMode
		{
			get
			{
				return m_ConnectionMode;
			}
			set
			{
				m_ConnectionMode = value;
			}
		}
		#endregion

		/// <summary>
		/// Does nothing until Upload has created a progress dialog.
		/// </summary>
		void Increment(string msg)
		{   
			if (m_ProgressDialog !=null)
			{
				m_ProgressDialog.Increment(msg);
			}
        }
        /// <summary>
        /// Runs on the worker thread started by Upload. On a local connection it connects first and
        /// throws srFailedToConnect if that fails. It then fills Properties from the logger in this
        /// order: info, name check, notes, commissioning mode, channels and signal strength. It
        /// saves the site when NeedsSaving asks for it and has every status page upload. Any
        /// exception goes to LogError. The finally block always disconnects, flags completion and
        /// closes the dialog.
        /// </summary>
        public void UploadThread()
        {
            try
            {
                bool needsSaving = false;
                if (ConnectionMode == XiLogLoggerPlugIn.ConnectionMode.Local)
                {

                    Increment(XiLogRes.GetResourceString("srConnecting"));
                    if (Logger.Connect())
                    {
                        m_signalStrength.Logger = Logger;
                    }
                    else
                    {
                        throw new Exception(XiLogRes.GetResourceString("srFailedToConnect"));
                    }
                }
                Increment(XiLogRes.GetResourceString("srConnected"));
                Properties.UploadLoggerInfo(Logger);
                string loggerName = Logger.GetLoggerName();
                Increment(XiLogRes.GetResourceString("srName") + " : " + loggerName);
                // Must follow the name read, because it compares that name with Properties.Name
                // and settles the site name that SaveToDatabase uses.
                needsSaving = NeedsSaving(needsSaving, loggerName);
                Increment(XiLogRes.GetResourceString("srHostNumber") + " : " + Properties.HostNumber1);
                Properties.GetLoggerNotes(Logger);
                Increment(Properties.Notes);
                if (m_Commissioning.GetMode())
                {
                    Increment(XiLogRes.GetResourceString("srCommissioningModeOn"));
                }
                else
                {
                    Increment(XiLogRes.GetResourceString("srCommissioningModeOff"));
                }
                Properties.UploadChannels(Logger);
                Increment(XiLogRes.GetResourceString("srChannels"));
                m_signalStrength.SignalStrength =  Logger.GetSignalStrength();
                if (needsSaving)
                {
                    SaveToDatabase();
                }
                foreach (IStatus st in m_IStatusList)
                {
                    st.Upload();
                }
                Increment(XiLogRes.GetResourceString("srFinishing"));
            }
            catch (Exception e)
            {
                XiLogLoggerPlugIn.LogError(this, e);
            }
            finally
            {
                // Runs on success and on failure alike, so ShowDialog in Upload always returns.
                XiLogLoggerPlugIn.Disconnect(Logger);
                m_UploadComplete = true;
                m_ProgressDialog.evtCancel -= new ProgressForm.Cancel(m_ProgressDialog_evtCancel) ;
                m_ProgressDialog.CloseEx();
            }
        }

        /// <summary>
        /// For a remote store, Properties is turned into an XML document and saved as a site.
        /// Otherwise Properties is saved to the local database.
        /// </summary>
        private void SaveToDatabase()
        {
            if (SaveRemote)
            {
                XiLogConfig Config = new XiLogConfig();
                XmlDocument xdoc = Config.CreateXmlDoc(Properties);
                XiLogLoggerPlugIn.RemoteDatabase.SaveSite(xdoc);
            }
            else
            {
                XiLogConfig.Save(Properties, XiLogLoggerPlugIn.Database);
            }
        }

        /// <summary>
        /// Reconciles the stored site name with the name read from the logger, then reports whether
        /// the site is missing from the target store. For an existing named site whose name
        /// differs, ignoring case, the user chooses. Yes writes the stored name to the logger, and
        /// No adopts the logger's name. A new or unnamed site simply takes the logger's name. The
        /// needsSaving argument comes back unchanged unless the site is missing.
        /// </summary>
        private bool NeedsSaving(bool needsSaving, string loggerName)
        {
            if ((Properties.Name.Length > 0) && (!m_New))
            {
                if (string.Compare(Properties.Name, loggerName, true) != 0)
                {
                    string msg = string.Format(XiLogRes.GetResourceString("srErrDatabaseNameLoggerName"), Properties.Name, loggerName);
                    DialogResult rslt = (MessageBox.Show(msg, XiLogRes.GetErrorTitle(), MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1));
                    if (rslt == DialogResult.Yes)
                    {
                        Logger.SetLoggerName(Properties.Name);
                    }
                    else
                    {
                        Properties.Name = loggerName;
                    }
                }
            }
            else
            {
                Properties.Name = loggerName;
            }
            if (SaveRemote)
            {
                if (!XiLogLoggerPlugIn.RemoteDatabase.SiteExists(Properties.Name))
                {
                    needsSaving = true;
                }
            }
            else if (!XiLogConfig.Exists(Properties.Name, XiLogLoggerPlugIn.Database))
            {
                if (Properties.HostNumber1.Length > 0)
                {
                    Properties.Name = Properties.HostNumber1;
                }
                else
                {
                    Properties.Name = loggerName;
                }
                needsSaving = true;
            }
            return needsSaving;
        }

		/// <summary>
		/// A remote connection starts no worker thread; it only hides the signal strength control.
		/// In both modes the status pages then get PostInit and the pages are loaded. The method
		/// always returns true.
		/// </summary>
		public bool Upload()
        {
            if (m_ConnectionMode == XiLogLoggerPlugIn.ConnectionMode.Remote)
            {
                DisableRemoteOperations();
            }
            else
            {
                m_ProgressDialog = new ProgressForm();
                m_UploadComplete = false;
                m_ProgressDialog.SubTitleOnOff = false;
                m_ProgressDialog.Title = XiLogRes.GetResourceString("srUploading");
                m_ProgressDialog.evtCancel += new ProgressForm.Cancel(m_ProgressDialog_evtCancel);
                // Clears a cancel left over from an earlier upload.
                Properties.Cancel = false;
                Thread th = new Thread(new ThreadStart(UploadThread));
                // The property pages stay hidden while the worker fills Properties.
                this.m_propControl.Visible = false;
                th.Start();
                // Eight matches the number of Increment calls UploadThread makes on a local
                // connection, from srConnecting through srFinishing.
                m_ProgressDialog.MaxItems = 8;
                m_UploadTimer.Start();
                // Blocks until the dialog is closed by the worker, the timer or a cancel.
                m_ProgressDialog.ShowDialog(); 
                // Wait for the worker thread to finish before the pages are shown and loaded.
                while (!th.Join(100))
                {
                    Application.DoEvents();
                }
                this.m_propControl.Visible = true;
            }
            // On a local connection this runs only after the worker has finished; on a remote one
            // it runs straight away.
            foreach (IStatus st in m_IStatusList)
            {
                st.PostInit();
            }
            LoadPages();
            return true;
        }

		public void DatabaseLoaded()
		{
		}

		public void LoadPages()
		{

            // Bindings are cleared first, so a repeated call rebinds to the current Properties
            // object instead of adding a second Text binding.
            this.m_tbPhoneNumber.DataBindings.Clear();
			this.m_tbPhoneNumber.DataBindings.Add("Text", Properties, "PhoneNumber");
			this.m_tbNotes.DataBindings.Clear();
			this.m_tbNotes.DataBindings.Add("Text", Properties, "Notes");
			try {
				// Pages are added only the first time a category with the site's name appears.
				// Later calls reuse the existing node and add nothing.
				TreeNode nCategory = m_propControl.GetCategoryNode(Properties.Name); 
				if(nCategory==null)
				{
					nCategory=m_propControl.AddCategory(this.Properties.Name);
					foreach(IStatus st in this.m_IStatusList)
					{                        
						if(st is Control)
						{

                            // The pressure auto-calibration page shows only if at least one
                            // analogue channel has a pressure sensor. On a remote connection,
                            // serial-only pages are hidden as well.
                            bool show=true;
                            if(st is PressureAutoCal)
                            {
                                show=false;
                                foreach(AnalogueChannelProperties ch in this.Properties.AnalogueChannels)
                                {
                                    AnalogueSensorType at=  (AnalogueSensorType) ch.Sensor.SensorType;
                                    if(at.SensorType==AnalogueSensorType.AnalogueType.Pressure)
                                    {
                                        show = true;
                                    }
                                }

                            }
                            switch (m_ConnectionMode)
                            {
                                case XiLogLoggerPlugIn.ConnectionMode.Remote:
                                    if (st.IsSerialOnly == true)
                                    {
                                        show = false;
                                    }
                                    break;
                                case XiLogLoggerPlugIn.ConnectionMode.Local:
                                    break;
                            }
                            if (show)
                            {
							    m_propControl.AddPage(nCategory,(Control)st);
                            }
						}
					}
				}
				// The default is the current values page. A page name saved to the registry on
				// close takes its place if that page still exists.
				Control eventPage = m_propControl.GetPageNode(XiLogRes.GetResourceString("srCurrentValues"));
				string name = XiLogConfig.GetRegistyItem("Status","SelectedPage");
				if(name!=null)
				{
					UserControl nsEventPage =  m_propControl.GetPageNode(name) as UserControl;
					if(nsEventPage!=null)
					{
						eventPage =nsEventPage;
					}
				}
				if(eventPage!=null)
				{
                    m_propControl.SelectedPage = eventPage as UserControl;
				}
			}
			catch(Exception e1)
			{
				XiLogLoggerPlugIn.LogError(this,e1);
			}
		}

		/// <summary>
		/// Runs and shows the selected page under en-GB culture. The caller's culture is restored
		/// in finally, even when the page throws.
		/// </summary>
		private void m_btnRun_Click(object sender, System.EventArgs e)
		{
            System.Globalization.CultureInfo cultureInfo = System.Threading.Thread.CurrentThread.CurrentCulture;
            try
            {
                System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("en-GB");
                IStatus IS = m_propControl.SelectedPage as IStatus;
                if (IS != null)
                {
                    IS.Run();
                    IS.ShowResult();
                }
            }
            catch (Exception e1)
            {
                XiLogLoggerPlugIn.LogError(this, e1);
            }
            finally
            {
                System.Threading.Thread.CurrentThread.CurrentCulture = cultureInfo; 
            }
		}

		/// <summary>
		/// Scans every type in the assembly that declares IStatus and creates an instance of each
		/// type that implements it. An instance is kept only if it is a UserControl and, on a
		/// non-local connection, is not serial-only. The kept instances are wired to the logger,
		/// properties and this form.
		/// </summary>
		void LoadObjects()
		{
			Type MyInterface =typeof(IStatus);
			// Define a custom type filter delegate that
			// only displays objects that implement the
			// interface that is specified in the filterCriteria
			TypeFilter  interfaceFilter = new TypeFilter(MyInterfaceFilter);						
			Assembly asm=Assembly.GetAssembly(MyInterface);
			Type[] types = asm.GetTypes();
			foreach(Type type in types)
			{
				// The filter matches by full name, so myIntfs holds at most the single IStatus
				// entry.
				Type[] myIntfs = type.FindInterfaces(interfaceFilter,MyInterface.FullName);
				bool show=true;
				foreach (Type myIntf in myIntfs)
				{
					show = true;
					if(myIntf==MyInterface)
					{
                        object o = Activator.CreateInstance(type);
                        IStatus IS = o as IStatus;
                        if (IS != null)
                        {
                            if (m_ConnectionMode != XiLogLoggerPlugIn.ConnectionMode.Local && IS.IsSerialOnly)
                            {
                                show = false;
                            }
                            if (show)
                            {
                                UserControl UC = o as UserControl;
                                if (UC != null)
                                {
                                    IS.Logger = Logger;
                                    IS.Properties = m_LoggerProp;
                                    IS.ParentObject = this;
                                    IS.ConnectionMode = m_ConnectionMode;
                                    m_IStatusList.Add(IS);
                                }
                            }
                        }
					}
				}
			}
		}
		/// <summary>
		/// Type.ToString gives the full type name, which is compared with the criteria string.
		/// </summary>
		public bool MyInterfaceFilter(Type typeObj,Object criteriaObj)
		{   
			if(typeObj.ToString() == criteriaObj.ToString())
				return true;   
			else
				return false;
		}

		/// <summary>
		/// Re-enables the site program menu item and stores the selected page's Text, which
		/// LoadPages reads back as the preferred page.
		/// </summary>
		private void XiLogLoggerSiteStatus_Closed(object sender, System.EventArgs e)
		{
            ((MenuItem)XiLogLoggerPlugIn.m_mnuSiteProgram).Enabled = true ;
	        if(m_propControl.SelectedPage!=null)
	        {
		        XiLogConfig.SaveRegistyItem("Status","SelectedPage",m_propControl.SelectedPage.Text);
	        }

		}

		private void m_btnResult_Click(object sender, System.EventArgs e)
		{
			try
			{
                IStatus IS = m_propControl.SelectedPage as IStatus;
                if (IS != null)
                {
                    IS.ShowResult();
                }
			}
			catch (Exception e1)
			{
				XiLogLoggerPlugIn.LogError(this,e1);
	
			}
		}

        /// <summary>
        /// Creates the commissioning and signal strength controls and hands the commissioning
        /// control the same logger, properties and connection mode as the status pages.
        /// </summary>
        private void LoadMyControls()
        {
            m_Commissioning = new Commissioning();
            m_signalStrength = new SignalStrengthCtrl();
            this.dalleRexHeader1.LabelText = XiLogRes.GetResourceString("srStatus");
            // 
            // m_commissioning
            // 
            this.m_Commissioning.Enabled = true;
            this.m_Commissioning.Location = new System.Drawing.Point(5, 15);
            this.m_Commissioning.Name = "m_Commissioning";
            // The control is sized to fit inside its group box: 30 pixels narrower and 20 pixels
            // shorter.
            this.m_Commissioning.Size = new System.Drawing.Size(this.m_gbCommissioning.Size.Width - 30, this.m_gbCommissioning.Size.Height - 20);
            this.m_Commissioning.Visible = true;
            this.m_Commissioning.ConnectionMode = m_ConnectionMode;
            this.m_Commissioning.Logger = Logger;
            this.m_Commissioning.Properties = m_LoggerProp;
            this.m_Commissioning.ParentObject = this;            
            // 
            // m_signalStrength
            // 
            this.m_signalStrength.Font = this.Font;
            // The display sits 2 pixels below the Result button and 10 pixels to its left.
            this.m_signalStrength.Location = new System.Drawing.Point(this.m_btnResult.Location.X - 10, this.m_btnResult.Location.Y + m_btnResult.Size.Height + 2);
            this.m_signalStrength.Name = "m_signalStrength";
            this.m_signalStrength.Size = new System.Drawing.Size(100, 200);
            this.m_signalStrength.Visible = true;
            this.m_gbCommissioning.Controls.Add(this.m_Commissioning);
            this.m_gbLogger.Controls.Add(this.m_signalStrength);

            this.Controls.Add(this.m_propControl);
            
        }

        /// <summary>
        /// Passes straight through to the signal strength control.
        /// </summary>
        public int SignalStrength
        {
            get{return this.m_signalStrength.SignalStrength;}
            set{this.m_signalStrength.SignalStrength = value;}
        }

        /// <summary>
        /// Closes the progress dialog on the UI thread once the worker has flagged completion, and
        /// stops polling.
        /// </summary>
        private void m_UploadTimer_Tick(object sender, EventArgs e)
        {
            if (m_UploadComplete)
            {
                m_UploadTimer.Stop();;
                m_ProgressDialog.evtCancel -= new ProgressForm.Cancel(m_ProgressDialog_evtCancel);
                m_ProgressDialog.CloseEx();
            }
        }

        /// <summary>
        /// Acts only while the dialog is visible: it sets Properties.Cancel, unhooks the handler
        /// and closes the dialog.
        /// </summary>
        private void m_ProgressDialog_evtCancel()
        {
            if ((m_ProgressDialog != null) && (m_ProgressDialog.Visible))
            {
                Properties.Cancel = true;
                m_ProgressDialog.evtCancel -= new ProgressForm.Cancel(m_ProgressDialog_evtCancel);
                m_ProgressDialog.CloseEx();
            }
        }
    }
}
