/*
 * Reads logged data back from a logger and shows it in a Windows Forms dialog. The constructor
 * picks a database connection, which is the remote one when configured, and builds a
 * WmrDataManager on it. It then shows either the local panel (communication cable) or the remote
 * panel (any other comms type). For a cable logger, the button click opens a modal progress dialog
 * while a background thread runs ReadBackWMRLocal; the data manager's progress events are posted
 * to that dialog on the UI thread, and the worker closes it when it ends. For other loggers, the
 * click sends a readback request for today or for a date range synchronously and reports the
 * result in message boxes.
 */
using System;
using System.Drawing;
using System.Threading;
using System.ComponentModel;
using System.Windows.Forms;
using System.Resources;
using System.Reflection;
using System.Globalization;

using Valmebex;
using Valmebex.Logger.SMS.Internet;
using Valmebex.Logger.XiLog.Wmr.DB;
using DalleRex.CommonLib;
using DalleRex.PlugIn;
using DalleRex.CommonData;

namespace Valmebex.Logger.XiLog.Wmr.UI
{
    /// <summary>
    /// Summary description for ReadbackForm.
    /// </summary>
    public class ReadbackForm : Form, DalleRex.PlugIn.IPlugInForm
    {
        #region Variable Declarations
        /// <summary>
        /// Channel_A and Channel_B become the strings "A" and "B" in the click handler;
        /// Channel_UserSelect matches neither case and so is sent as "A".
        /// </summary>
        public enum ReadbackChannel
        {
            Channel_A,
            Channel_B,
            Channel_UserSelect
        }
		/// <summary>
		/// Holds the worker thread for a local readback; a new one is created on each readback and
		/// marked as a background thread.
		/// </summary>
		private System.Threading.Thread objThread;
		/// <summary>
		/// Indicates whether to read back Channel A or Channel B of Remote Logger
		/// </summary>
		private ReadbackChannel m_enReadbackChannel;
		/// <summary>
		/// XiLogHeader
		/// </summary>
		private DalleRexHeader dalleRexHeader1;
		/// <summary>
        /// WmrLogger referenece
		/// </summary>
		private Valmebex.Logger.XiLog.Wmr.WmrLogger m_objWmrLogger;
		/// <summary>
		/// This plug-in instance
		/// </summary>
		internal DalleRex.PlugIn.IPlugBI m_objThis;
		/// <summary>
		/// Host plug-in instance
		/// </summary>
		internal DalleRex.PlugIn.IHostBI m_objHost;
        /// <summary>
        /// Disabled while a readback runs; it is re-enabled by ProgressCloseDelegate for a cable
        /// readback, or at the end of the click handler.
        /// </summary>
        private System.Windows.Forms.Button m_btnReadback;
        
        private System.ComponentModel.Container components;
        private ReadbackLocalControl m_objReadbackLocalControl;
        /// <summary>
        /// The local readback sets this culture on its thread so culture-sensitive formatting and
        /// parsing there does not follow the user's regional settings.
        /// </summary>
        public const string DEFAULT_CULTURE = "en-GB";
        private ReadbackRemoteControl m_objReadbackRemoteControl;

        /// <summary>
        /// Created in the constructor; its ProgressBarUpdate event drives the progress dialog and
        /// its Cancel flag stops a local readback.
        /// </summary>
        private WmrDataManager m_objWmrDataManger;
        private static ResourceManager resourceManager = new ResourceManager("XiLog.Wmr.UI.Languages.Language", Assembly.GetExecutingAssembly());
        /// <summary>
        /// Null until the first cable readback; a new dialog replaces it on each one, and the
        /// progress delegates assume it is set.
        /// </summary>
        private Valmebex.Utilities.ProgressForm m_frmProgress;
        #endregion
        #region Properties
        /// <summary>
        /// True only when a remote database is in use and the logger configuration asks to save
        /// remotely; it selects the connection passed to WmrDataManager.
        /// </summary>
        private bool m_SaveRemote = false;
        #endregion

        #region DELEGATES
        /// <summary>
        /// These delegate types let the progress setters below be run on the UI thread through
        /// Invoke and BeginInvoke.
        /// </summary>
        private delegate void Progress_SetText(string a_strMessage);
        private delegate void Progress_SetValue(int a_intValue);
        private delegate void Progress_SetMax(int a_intMaxValue);
        private delegate void Progress_Increment();
        private delegate void Progress_Clear();
        private delegate void Progress_Close();
        #endregion

        #region IPlugInForm Members
        /// <summary>
        /// No properties are applied; the body is empty.
        /// </summary>
        void DalleRex.PlugIn.IPlugInForm.ApplyProperties(object sender, DalleRex.PlugIn.PlugInPropertiesEventArgs e)
        {
        }

        private DalleRex.PlugIn.IPlugBI m_objSourcePlugIn;
		DalleRex.PlugIn.IPlugBI DalleRex.PlugIn.IPlugInForm.SourcePlugIn
        {
            get { return m_objSourcePlugIn; }
        }

        /// <summary>
        /// Returns false, so the form is not closed right after it is created.
        /// </summary>
        bool DalleRex.PlugIn.IPlugInForm.CloseAfterCreate
        {
            get { return false; }
        }

		DalleRex.PlugIn.PWStatusBarPanel[] DalleRex.PlugIn.IPlugInForm.StatusBarPanels
        {
            get { return null; }
        }

		DalleRex.PlugIn.PWToolBar[] DalleRex.PlugIn.IPlugInForm.ToolBars
        {
            get { return null; }
        }

        DalleRex.PlugIn.PWTabPage[] DalleRex.PlugIn.IPlugInForm.PropertyPages
        {
            get { return null; }
        }
        #endregion

        #region CONSTRUCTORS

        /// <summary>
        /// InitializeComponent has to run first, because it creates the child controls used by
        /// SetChannel, PopulateControl and the header text. m_objWmrLogger is not set until
        /// PopulateControl runs.
        /// </summary>
        public ReadbackForm(IPlugBI a_objSourcePlugIn, IHostBI a_objHost, WmrLogger a_objWmrLogger, string a_strSiteName, ReadbackChannel a_enReadChannel)
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
            
            if (WmrPlugIn.UsingRemoteDatabase())
            {
                m_SaveRemote = DalleRex.CommonData.LoggerConfig.SaveRemote();
            }
			
            Object Connection = WmrPlugIn.GetDatabase(a_objSourcePlugIn, m_SaveRemote);

            this.m_objWmrDataManger = new WmrDataManager(a_objSourcePlugIn, a_objHost,Connection);
            this.m_enReadbackChannel = a_enReadChannel;

            m_objReadbackRemoteControl.SetChannel(m_enReadbackChannel);

            this.PopulateControl(a_objSourcePlugIn, a_objHost, a_objWmrLogger);
            // Produces a header such as "Readback : SiteName", taking the first part from the
            // resources.
            dalleRexHeader1.LabelText = string.Format("{0} : {1}", resourceManager.GetString("srReadback"), a_strSiteName);
            // The subscription is made last, once the data manager and the form's controls all
            // exist.
            m_objWmrDataManger.ProgressBarUpdate += new WmrDataManager.ProgressBarUpdateEventHandler(objWmrProcess_ProgressBarUpdate);
        }

        #endregion

        #region Dispose

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }
        #endregion

        #region FORM DESIGNER CODE
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(ReadbackForm));
            this.m_btnReadback = new System.Windows.Forms.Button();
            this.m_objReadbackLocalControl = new ReadbackLocalControl();
            this.dalleRexHeader1 = new DalleRexHeader();
            this.m_objReadbackRemoteControl = new ReadbackRemoteControl();
            this.SuspendLayout();
            // 
            // m_btnReadback
            // 
            this.m_btnReadback.AccessibleDescription = null;
            this.m_btnReadback.AccessibleName = null;
            resources.ApplyResources(this.m_btnReadback, "m_btnReadback");
            this.m_btnReadback.BackgroundImage = null;
            this.m_btnReadback.Font = null;
            this.m_btnReadback.Name = "m_btnReadback";
            this.m_btnReadback.Click += new System.EventHandler(this.m_btnReadback_Click);
            // 
            // m_objReadbackLocalControl
            // 
            this.m_objReadbackLocalControl.AccessibleDescription = null;
            this.m_objReadbackLocalControl.AccessibleName = null;
            resources.ApplyResources(this.m_objReadbackLocalControl, "m_objReadbackLocalControl");
            this.m_objReadbackLocalControl.BackColor = System.Drawing.SystemColors.Control;
            this.m_objReadbackLocalControl.BackgroundImage = null;
            this.m_objReadbackLocalControl.Font = null;
            this.m_objReadbackLocalControl.Name = "m_objReadbackLocalControl";
            // 
            // dalleRexHeader1
            // 
            this.dalleRexHeader1.AccessibleDescription = null;
            this.dalleRexHeader1.AccessibleName = null;
            resources.ApplyResources(this.dalleRexHeader1, "dalleRexHeader1");
            this.dalleRexHeader1.BackgroundImage = null;
            this.dalleRexHeader1.Font = null;
            this.dalleRexHeader1.LabelText = "Readback";
            this.dalleRexHeader1.Name = "dalleRexHeader1";
            this.dalleRexHeader1.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // m_objReadbackRemoteControl
            // 
            this.m_objReadbackRemoteControl.AccessibleDescription = null;
            this.m_objReadbackRemoteControl.AccessibleName = null;
            resources.ApplyResources(this.m_objReadbackRemoteControl, "m_objReadbackRemoteControl");
            this.m_objReadbackRemoteControl.BackgroundImage = null;
            this.m_objReadbackRemoteControl.Font = null;
            this.m_objReadbackRemoteControl.Name = "m_objReadbackRemoteControl";
            // 
            // ReadbackForm
            // 
            this.AccessibleDescription = null;
            this.AccessibleName = null;
            resources.ApplyResources(this, "$this");
            this.BackgroundImage = null;
            this.Controls.Add(this.m_btnReadback);
            this.Controls.Add(this.m_objReadbackLocalControl);
            this.Controls.Add(this.m_objReadbackRemoteControl);
            this.Controls.Add(this.dalleRexHeader1);
            this.Font = null;
            this.MaximizeBox = false;
            this.Name = "ReadbackForm";
            this.Closing += new System.ComponentModel.CancelEventHandler(this.ReadbackForm_Closing);
            this.ResumeLayout(false);
        }
        #endregion

        #region ReadbackLogger
        /// <summary>
        /// Runs on the worker thread, or on the calling thread when ReadbackLogger is passed false.
        /// The date pickers belong to the UI thread, so they are read through Invoke.
        /// </summary>
        private void ReadBackLocal()
        {
            // Saved so the culture can be restored in finally; this matters when the method runs
            // on the UI thread.
            CultureInfo oldci = Thread.CurrentThread.CurrentCulture;
            try
            {
                Thread.CurrentThread.CurrentCulture = new CultureInfo(ReadbackForm.DEFAULT_CULTURE);
                // These are only starting values; GetStartEndDate overwrites both through ref.
                DateTime StartTime = DateTime.Now;
                DateTime EndTime = DateTime.Now;
                // Invoke waits for the delegate to finish, so both dates are filled in before
                // ReadBackWMRLocal is called.
                this.Invoke((MethodInvoker)delegate
                {
                    m_btnReadback.Enabled = false;
                    m_objReadbackLocalControl.GetStartEndDate(ref StartTime, ref EndTime);
                });

                m_objWmrDataManger.ReadBackWMRLocal(this,m_objWmrLogger, m_objReadbackLocalControl.ReadAll, StartTime, EndTime);
            }
            catch (Exception)
            {
                // Any exception from the readback is reported as the no-logged-data message.
                MessageBox.Show(resourceManager.GetString("srNoLoggedData"), resourceManager.GetString("srReadback"), MessageBoxButtons.OK, MessageBoxIcon.Stop);
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = oldci;
                // Invoke waits until the dialog is closed and the button re-enabled, which also
                // unblocks ShowDialog in the click handler.
                if (m_frmProgress != null)
                {
                    Progress_Close Progress_CloseDelegate = new Progress_Close(ProgressCloseDelegate);
                    this.Invoke(Progress_CloseDelegate);
                }
            }
        }

        /// <summary>
        /// The click handler passes true; false runs the readback on the calling thread.
        /// </summary>
        private void ReadbackLogger(bool bUseSeparateThread )		
		{
			if( bUseSeparateThread )
			{
				this.objThread = new Thread(new ThreadStart(ReadBackLocal));
				objThread.IsBackground = true;
                objThread.Name = "ReadBack Local";
				this.objThread.Start();
			}
			else
			{
				this.ReadBackLocal();
			}
		}

        #endregion

        #region PopulateControl
        private void PopulateControl(DalleRex.PlugIn.IPlugBI a_objSourcePlugIn, DalleRex.PlugIn.IHostBI a_objHost, WmrLogger a_objWmrLogger)
		{
			// The same plug-in is stored both as this instance and as the SourcePlugIn reported
			// through IPlugInForm.
			this.m_objThis = m_objSourcePlugIn = a_objSourcePlugIn;
			this.m_objHost = a_objHost;

            this.m_objWmrLogger = a_objWmrLogger;
            // Only a cable connection shows the local panel; every other comms type shows the
            // remote panel.
            if (m_objWmrLogger.CommsType == CommsType.ptCommunicationCable)
			{
				this.m_objReadbackRemoteControl.Visible = false;
				this.m_objReadbackLocalControl.Visible = true;
			}
			else
			{
				this.m_objReadbackLocalControl.Visible = false;
				this.m_objReadbackRemoteControl.Visible = true;
			}
		}
        #endregion
        #region Progress Delegates

        /// <summary>
        /// These setters run on the UI thread through Invoke or BeginInvoke and dereference
        /// m_frmProgress without a null check.
        /// </summary>
        private void SetTextDelegate(string a_strMessage)
        {
            m_frmProgress.Message = a_strMessage;
        }

        private void SetValueDelegate(int a_intValue)
        {
            m_frmProgress.NoOfItems = a_intValue;
        }

        private void SetMaxValueDelegate(int a_intMaxValue)
        {
            m_frmProgress.ProgressBarMaximum = a_intMaxValue;
        }

        private void ClearDelegate()
        {
            m_frmProgress.NoOfItems = 0;
        }

        private void IncrementDelegate()
        {
            m_frmProgress.Increment();
        }
        /// <summary>
        /// Runs last for a cable readback: it re-enables the button and closes the dialog, which
        /// returns control to the click handler.
        /// </summary>
        private void ProgressCloseDelegate()
        {
            m_btnReadback.Enabled = true;
            m_frmProgress.CloseEx();
        }
       
        #endregion

        #region Event Handler
    

        /// <summary>
        /// A cable logger is read back on a worker thread behind a modal progress dialog; other
        /// loggers send a request synchronously on this thread.
        /// </summary>
        private void m_btnReadback_Click(object sender, System.EventArgs e)
		{
			try
			{
				Cursor m_OldCursor = Cursor.Current;
				Cursor.Current = Cursors.WaitCursor;
				m_btnReadback.Enabled = false;

				if(m_objWmrLogger.CommsType == CommsType.ptCommunicationCable)
				{
					// A new dialog is made for each readback; it is cancellable, and its cancel
					// event only raises the data manager's Cancel flag.
					m_frmProgress = new Valmebex.Utilities.ProgressForm(0);
                    m_frmProgress.FormBorderStyle = FormBorderStyle.FixedDialog;
					m_frmProgress.AllowCancel = true;
					m_frmProgress.ControlBox = true;
					m_frmProgress.MinimizeBox = false;
					m_frmProgress.MaximizeBox = false;
					m_frmProgress.evtCancel += new Valmebex.Utilities.ProgressForm.Cancel(m_frmProgress_evtCancel);

					m_frmProgress.SubTitleOnOff = false;
					m_frmProgress.AllowClose = true;
					m_frmProgress.Title = resourceManager.GetString("srReadback");
                    
					// The worker must be started before ShowDialog, because ShowDialog blocks this
					// handler until ProgressCloseDelegate closes the dialog as the worker ends
					// (after a cancel too).
					this.ReadbackLogger(true);					
					
					m_frmProgress.ShowDialog(this);
				}
				else
				{
					if (m_objReadbackRemoteControl.SendToday)
					{
						// Channel_B sends "B"; any other selection, Channel_UserSelect included,
						// sends "A".
						if (!m_objWmrDataManger.ReabackWmrImmediate(m_objWmrLogger, m_objReadbackRemoteControl.GetChannel() == ReadbackChannel.Channel_B ? "B" : "A"))
						{
							MessageBox.Show(this,resourceManager.GetString("srFailedToSend"), resourceManager.GetString("srReadback"), MessageBoxButtons.OK, MessageBoxIcon.Stop);
						}
						else
						{
                            MessageBox.Show(this, resourceManager.GetString("srMessagesSentSuccess"), resourceManager.GetString("srReadback"), MessageBoxButtons.OK, MessageBoxIcon.Information);
                            
						}
					}
						
					else
					{
						DateTime StartTime = DateTime.Now;
						DateTime EndTime = DateTime.Now;
						m_objReadbackRemoteControl.GetStartEndDate(ref StartTime,ref EndTime);
						// Default used when the panel returns Channel_UserSelect, which no case
						// matches.
						string strChannel = "A";
						switch( m_objReadbackRemoteControl.GetChannel() )
						{
							case 	ReadbackChannel.Channel_A:
									strChannel = "A";
									break;
							case	ReadbackChannel.Channel_B:
									strChannel = "B";
									break;
						}	
						// Counts one message per calendar day, both ends included. For a start on
						// the 3rd and an end on the 5th, the loop moves to the 4th and then the
						// 5th, giving 3. The same day, or an end before the start, gives 1.
						int Messages = 1;
						DateTime ReadbackDay = StartTime;												
						while( ReadbackDay.Date < EndTime.Date )
						{
							ReadbackDay = ReadbackDay.AddDays(1);
							Messages++;
						}
						// have to adjust the date at this point by 1 day. The UI user-end regards the date as 
						// inclusive of start date to end date. The logger/GPRS code regards EndDate as exclusive.
						if (MessageBox.Show(this, string.Format("{0} {1}",Messages,resourceManager.GetString("srMessagesSent")), 
							resourceManager.GetString("srReadback"), MessageBoxButtons.OKCancel, MessageBoxIcon.Information) == DialogResult.OK)
						{
								// The start is passed as picked and the end one day later than the
								// date the user picked, to match the exclusive end date described
								// above.
								if (!m_objWmrDataManger.ReabackWmrRemote(m_objWmrLogger, strChannel, StartTime, EndTime.AddDays(1)))
								{
								MessageBox.Show( this, resourceManager.GetString("srFailedToSend"), resourceManager.GetString("srReadback"), MessageBoxButtons.OK, MessageBoxIcon.Stop);
								}
								else
								{
                                    MessageBox.Show( this, string.Format("{0} {1}",Messages, resourceManager.GetString("srMessagesSentSuccess")), resourceManager.GetString("srReadback"), MessageBoxButtons.OK, MessageBoxIcon.Information);
								}                            
						}
					}
				}	
				// For a cable readback these lines run only after ShowDialog returns, that is,
				// once the worker has closed the dialog.
				Cursor.Current = m_OldCursor;
				m_btnReadback.Enabled = true;                
			}
			catch( Exception ex)
			{
				// Shows the exception message in a box with no owner window.
				MessageBox.Show(ex.Message.ToString(), resourceManager.GetString("srReadback"), MessageBoxButtons.OK, MessageBoxIcon.Stop);
			}
		}

        /// <summary>
        /// Re-enables two static menu items on WmrPlugIn; the close itself is never cancelled.
        /// </summary>
        private void ReadbackForm_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            WmrPlugIn.m_mniProgram.Enabled = true;
            WmrPlugIn.m_mniSignalStrengthTest.Enabled = true;
        }

        /// <summary>
        /// Can be raised from the worker thread. BeginInvoke posts each update without waiting, so
        /// the readback is not held up by the UI. Updates are dropped while no dialog exists.
        /// </summary>
        private void objWmrProcess_ProgressBarUpdate(object sender, ProgressBarUpdateEventArgs e)
        {
            if (m_frmProgress != null)
            {
                switch (e.ProgressType)
                {
                    case enProgressType.SET_TEXT:
                        Progress_SetText Progress_SetTextDelegate = new Progress_SetText(SetTextDelegate);
                        this.BeginInvoke(Progress_SetTextDelegate, new object[] { e.ProgressValue });
                        break;
                    case enProgressType.SET_VALUE:
                        Progress_SetValue Progress_SetValueDelegate = new Progress_SetValue(SetValueDelegate);
                        // ProgressValue is converted to int for the value and maximum updates;
                        // other progress types are ignored.
                        this.BeginInvoke(Progress_SetValueDelegate, new object[] { Convert.ToInt32(e.ProgressValue) });
                        break;
                    case enProgressType.SET_MAXVALUE:
                        Progress_SetMax Progress_SetMaxDelegate = new Progress_SetMax(SetMaxValueDelegate);
                        this.BeginInvoke(Progress_SetMaxDelegate, new object[] { Convert.ToInt32(e.ProgressValue) });
                        break;
                    case enProgressType.INCREMENT:
                        Progress_Increment Progress_IncrementDelegate = new Progress_Increment(IncrementDelegate);
                        this.BeginInvoke(Progress_IncrementDelegate);
                        break;
                    case enProgressType.ITEMS_CLEAR:
                        Progress_Clear Progress_ClearDelegate = new Progress_Clear(ClearDelegate);
                        this.BeginInvoke(Progress_ClearDelegate);
                        break;
                }

            }
        }

        /// <summary>
        /// Stops the readback after the day it is reading; the worker then closes the dialog, so
        /// the form and its button wait for it.
        /// </summary>
        private void m_frmProgress_evtCancel()
        {
            // Only sets the flag; the dialog stays open until the worker's finally block closes
            // it.
            m_objWmrDataManger.Cancel = true;
        }
#endregion
    }
}
