/*
 * A status page that pulls logged readings from a logger, either by direct serial upload or by
 * asking the logger to send them over SMS. PostInit lists the channels, and without a serial link
 * it switches the page to SMS only. On serial, Upload reads the logger's available range and
 * limits the From/To pickers to it. Run checks the range, turns it into one date per day, then
 * either sends an SMS data request after the user confirms the message count or starts a serial
 * upload behind a modal progress dialog. Events from m_SerialData drive that dialog; completion
 * closes it and saves the data locally or remotely.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using Valmebex.Logger;
using Valmebex.Logger.XiLog.HW;
using DalleRex.Logger.XiLog.UI.Custom;
using Valmebex.Logger.XiLog.HW.Properties;
using DalleRex.Logger.XiLog.DB;
using Valmebex.Utilities;
using PlugInDev=DalleRex.Logger.XiLog.UI;

namespace DalleRex.Logger.XiLog.UI.Status
{
	public class XiLogData : System.Windows.Forms.UserControl, PlugInDev.Interfaces.IStatus, PlugInDev.Interfaces.IManageDevice
	{

        /// <summary>
        /// Signatures used with BeginInvoke so that upload progress reaches the progress dialog on
        /// the control's thread.
        /// </summary>
        private delegate void delUpdateDateProgress(string message, DateTime dt);
        private delegate void delUpdateProgress(string message);

        /// <summary>
        /// Created by UploadData only on a serial connection and set back to null if that fails;
        /// the serial path and Save do nothing while it is null.
        /// </summary>
        private SerialLogDataProperties m_SerialData;
        private ProgressForm m_ProgressDialog;
        /// <summary>
        /// Step count filled by SerialLogDataProperties.Upload through ref and used as the dialog's
        /// maximum.
        /// </summary>
        private int m_Steps;

        private bool m_SaveRemote;
        private Valmebex.Logger.XiLog.HW.XiLogLogger m_Logger;
        private Valmebex.Logger.XiLog.HW.Properties.XiLogProperties m_Properties;
        private object  m_parentObject;
        private XiLogLoggerPlugIn.ConnectionMode m_ConnectionMode;
        private System.Windows.Forms.GroupBox m_gbAvailable;
        private System.Windows.Forms.GroupBox m_gbGetData;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.DateTimePicker m_dtpEnd;
        private System.Windows.Forms.DateTimePicker m_dtpStart;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.GroupBox m_gbChannels;
        private System.Windows.Forms.CheckedListBox m_lbChannels;
        private System.Windows.Forms.CheckBox m_cbUseSMS;
        private System.Windows.Forms.DateTimePicker m_dtpFrom;
        private System.Windows.Forms.DateTimePicker m_dtpTo;
        private System.Windows.Forms.Label m_lblTotalSMS;
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components = null;

		public XiLogData()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
            this.Text = XiLogRes.GetResourceString("srXiLogData");
		}

        #region "Public Properties"
        
        
        public bool SaveRemote{
            get{ return m_SaveRemote;}
            set{m_SaveRemote = value;}
        }
        
        public XiLogLogger Logger{
            get{ return m_Logger; }
            set{ m_Logger = value; }
        }
        public XiLogProperties Properties{
            get{ return m_Properties; }
            set{ m_Properties = value; }
        }
        public bool IsSerialOnly{
            get{ return false; }
        }

        public object ParentObject {
            get { return m_parentObject; }
            set { m_parentObject = value; }
        }

        public void PostInit() {
            this.AddChannels();
            // The site form calls Upload only on a serial connection; without one the page is
            // set up for SMS requests here.
            if (ConnectionMode != XiLogLoggerPlugIn.ConnectionMode.Serial) {
                this.UploadData();
            }
        }

        #endregion

        #region "Get Site Status ManageDevice Events"
        public void Upload(){
            this.UploadData();
        }
        /// <summary>
        /// Clears first so repeated calls don't duplicate entries. Every channel starts checked, so
        /// by default all channels are requested.
        /// </summary>
        private void AddChannels() {
            m_lbChannels.Items.Clear();
            foreach (ChannelProperties p in Properties.Channels) {
                m_lbChannels.Items.Add(p,true);
            }            
        }

        /// <summary>
        /// Returns ParentObject only when it is an XiLogLoggerSiteStatus, and null otherwise,
        /// including when ParentObject is null.
        /// </summary>
        private XiLogLoggerSiteStatus ParentFormEx {
            get {
                if (ParentObject != null) {
                    XiLogLoggerSiteStatus frm = ParentObject as XiLogLoggerSiteStatus;
                    if (frm != null) {
                        return frm;
                    }
                }
                return null;   
            }
        }

        public XiLogLoggerPlugIn.ConnectionMode ConnectionMode {
            get { return m_ConnectionMode; }
            set { m_ConnectionMode = value; }
        }

        /// <summary>
        /// Validates the picked range, builds the list of days and chooses the SMS or serial path
        /// from the checkbox; validation errors reach the caller as exceptions.
        /// </summary>
        public void Run(){
            // The two checks test the same condition, so only the first can throw; the pickers'
            // handlers normally keep From at or before To. Whole days are compared: both pickers
            // start at the moment they were created, so From can be a few ticks after To.
            if(this.m_dtpFrom.Value.Date > this.m_dtpTo.Value.Date){
                throw new Exception(string.Format(XiLogRes.GetResourceString("srErrLowHigh"),this.m_dtpFrom.Value.ToShortDateString(), this.m_dtpTo.Value.ToShortDateString()));
            }
            if(this.m_dtpTo.Value.Date < this.m_dtpFrom.Value.Date){
                throw new Exception(string.Format(XiLogRes.GetResourceString("srErrHighLow"), this.m_dtpTo.Value.ToShortDateString(), this.m_dtpFrom.Value.ToShortDateString()));
            }
            DateTime[] dates = GetDates();
            if(this.m_cbUseSMS.Checked){ // send data request via SMS
                this.GetSMSData(dates);
            }else{ // download via serial
                this.GetSerialData(dates);
            }
        }
        /// <summary>
        /// Returns without action outside serial mode, when UploadData left no serial data, or when
        /// no channel is checked.
        /// </summary>
        private void GetSerialData(DateTime[] dates){
            try{
                if (ConnectionMode != XiLogLoggerPlugIn.ConnectionMode.Serial) { return; }
                this.m_Steps = 0;
                this.m_ProgressDialog = null;
                if (this.m_SerialData != null) {
                    ChannelProperties[] channels = GetSelectedChannels();
                    if (channels.Length > 0) {
                        this.m_ProgressDialog = new ProgressForm(10);
                        this.m_ProgressDialog.AllowCancel = true;
                        this.m_ProgressDialog.SubTitleOnOff = false;
                        this.m_ProgressDialog.Title = XiLogRes.GetResourceString("srUploading");
                        this.m_ProgressDialog.evtCancel += new ProgressForm.Cancel(m_ProgressDialog_evtCancel);
                        // Upload fills m_Steps by reference, so the dialog's maximum can only be
                        // set after it returns.
                        this.m_SerialData.Upload(dates, channels, ref this.m_Steps, true);
                        this.m_ProgressDialog.MaxItems = this.m_Steps;
                        this.Properties.Cancel = false;
                        // Modal; the completion, failure and cancel handlers each close the dialog
                        // through CloseEx, which lets this call return.
                        this.m_ProgressDialog.ShowDialog();
                    }
                } 
            }catch(Exception ex){
                // The dialog is unhooked and closed before the rethrow; throw; keeps the original
                // stack trace.
                XiLogLoggerPlugIn.LogError(this,ex);
                if (this.m_ProgressDialog != null) {
                    this.m_ProgressDialog.evtCancel -= new ProgressForm.Cancel(m_ProgressDialog_evtCancel);
                    this.m_ProgressDialog.CloseEx();
                    this.m_ProgressDialog = null;
                }    
                throw;
            }
        }
        /// <summary>
        /// Over MaxRequestDataReportSMS it throws before anything is sent, with the limit in the
        /// text. Answering No, or SendRDR returning -1, gives an empty string. Otherwise the
        /// sent-count message is shown, logged and returned.
        /// </summary>
        private string GetSMSData(DateTime[] dates){
            if (GetTotalSMS() > XiLogProperties.MaxRequestDataReportSMS) {
                throw new Exception(string.Format(XiLogRes.GetResourceString("srMaxSMS"), XiLogProperties.MaxRequestDataReportSMS));
            }            
            int total = GetTotalSMS();
            string msg = string.Format("{0}{1}", XiLogRes.GetResourceString("srTotalSMSMessages"), total);
            string strmsg = msg + "\r\n\r\n" + XiLogRes.GetResourceString("srDoYouWantToContinue");
            if (MessageBox.Show(this, strmsg, XiLogRes.GetTitle(), MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1) == DialogResult.Yes) {
                XiLogLoggerPlugIn.LogMessage(msg);
                ChannelProperties[] logger = GetSelectedChannels();
                int Smscount = this.Properties.SendRDR(Logger, dates, logger);
                if(Smscount != -1){
                    msg = Smscount + " " + XiLogRes.GetResourceString("srRequestSent");
                    MessageBox.Show(this,msg); 
                    XiLogLoggerPlugIn.LogMessage(msg); 
                    return msg; 
                }
            }
            return "";
        }    
        #endregion
		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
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

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(XiLogData));
            this.m_gbAvailable = new System.Windows.Forms.GroupBox();
            this.m_dtpStart = new System.Windows.Forms.DateTimePicker();
            this.m_dtpEnd = new System.Windows.Forms.DateTimePicker();
            this.label2 = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.m_gbGetData = new System.Windows.Forms.GroupBox();
            this.m_lblTotalSMS = new System.Windows.Forms.Label();
            this.m_cbUseSMS = new System.Windows.Forms.CheckBox();
            this.label3 = new System.Windows.Forms.Label();
            this.m_dtpTo = new System.Windows.Forms.DateTimePicker();
            this.m_dtpFrom = new System.Windows.Forms.DateTimePicker();
            this.label4 = new System.Windows.Forms.Label();
            this.m_gbChannels = new System.Windows.Forms.GroupBox();
            this.m_lbChannels = new System.Windows.Forms.CheckedListBox();
            this.m_gbAvailable.SuspendLayout();
            this.m_gbGetData.SuspendLayout();
            this.m_gbChannels.SuspendLayout();
            this.SuspendLayout();
            // 
            // m_gbAvailable
            // 
            this.m_gbAvailable.Controls.Add(this.m_dtpStart);
            this.m_gbAvailable.Controls.Add(this.m_dtpEnd);
            this.m_gbAvailable.Controls.Add(this.label2);
            this.m_gbAvailable.Controls.Add(this.label1);
            resources.ApplyResources(this.m_gbAvailable, "m_gbAvailable");
            this.m_gbAvailable.Name = "m_gbAvailable";
            this.m_gbAvailable.TabStop = false;
            this.m_gbAvailable.Enter += new System.EventHandler(this.m_gbAvailable_Enter);
            // 
            // m_dtpStart
            // 
            resources.ApplyResources(this.m_dtpStart, "m_dtpStart");
            this.m_dtpStart.Format = System.Windows.Forms.DateTimePickerFormat.Short;
            this.m_dtpStart.Name = "m_dtpStart";
            // 
            // m_dtpEnd
            // 
            resources.ApplyResources(this.m_dtpEnd, "m_dtpEnd");
            this.m_dtpEnd.Format = System.Windows.Forms.DateTimePickerFormat.Short;
            this.m_dtpEnd.Name = "m_dtpEnd";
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
            this.label1.Click += new System.EventHandler(this.label1_Click);
            // 
            // m_gbGetData
            // 
            this.m_gbGetData.Controls.Add(this.m_lblTotalSMS);
            this.m_gbGetData.Controls.Add(this.m_cbUseSMS);
            this.m_gbGetData.Controls.Add(this.label3);
            this.m_gbGetData.Controls.Add(this.m_dtpTo);
            this.m_gbGetData.Controls.Add(this.m_dtpFrom);
            this.m_gbGetData.Controls.Add(this.label4);
            resources.ApplyResources(this.m_gbGetData, "m_gbGetData");
            this.m_gbGetData.Name = "m_gbGetData";
            this.m_gbGetData.TabStop = false;
            // 
            // m_lblTotalSMS
            // 
            resources.ApplyResources(this.m_lblTotalSMS, "m_lblTotalSMS");
            this.m_lblTotalSMS.Name = "m_lblTotalSMS";
            // 
            // m_cbUseSMS
            // 
            resources.ApplyResources(this.m_cbUseSMS, "m_cbUseSMS");
            this.m_cbUseSMS.Name = "m_cbUseSMS";
            this.m_cbUseSMS.CheckedChanged += new System.EventHandler(this.m_cbUseSMS_CheckedChanged);
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // m_dtpTo
            // 
            this.m_dtpTo.Format = System.Windows.Forms.DateTimePickerFormat.Short;
            resources.ApplyResources(this.m_dtpTo, "m_dtpTo");
            this.m_dtpTo.Name = "m_dtpTo";
            this.m_dtpTo.ValueChanged += new System.EventHandler(this.m_dtpTo_ValueChanged);
            // 
            // m_dtpFrom
            // 
            this.m_dtpFrom.Format = System.Windows.Forms.DateTimePickerFormat.Short;
            resources.ApplyResources(this.m_dtpFrom, "m_dtpFrom");
            this.m_dtpFrom.Name = "m_dtpFrom";
            this.m_dtpFrom.ValueChanged += new System.EventHandler(this.m_dtpFrom_ValueChanged);
            // 
            // label4
            // 
            resources.ApplyResources(this.label4, "label4");
            this.label4.Name = "label4";
            // 
            // m_gbChannels
            // 
            this.m_gbChannels.Controls.Add(this.m_lbChannels);
            resources.ApplyResources(this.m_gbChannels, "m_gbChannels");
            this.m_gbChannels.Name = "m_gbChannels";
            this.m_gbChannels.TabStop = false;
            // 
            // m_lbChannels
            // 
            resources.ApplyResources(this.m_lbChannels, "m_lbChannels");
            this.m_lbChannels.Name = "m_lbChannels";
            this.m_lbChannels.SelectedValueChanged += new System.EventHandler(this.m_lbChannels_SelectedValueChanged);
            // 
            // XiLogData
            // 
            this.Controls.Add(this.m_gbChannels);
            this.Controls.Add(this.m_gbAvailable);
            this.Controls.Add(this.m_gbGetData);
            this.Name = "XiLogData";
            resources.ApplyResources(this, "$this");
            this.m_gbAvailable.ResumeLayout(false);
            this.m_gbGetData.ResumeLayout(false);
            this.m_gbChannels.ResumeLayout(false);
            this.ResumeLayout(false);

        }
		#endregion

        public void ShowResult() {
            
        }

        /// <summary>
        /// Reads the logger's Start and End, shows them, and limits both pickers to that range,
        /// with From preset to a week before End. For example, Start 1 Mar and End 20 Mar give From
        /// 13 Mar and To 20 Mar; with Start 15 Mar, From becomes 15 Mar.
        /// </summary>
        private void UploadData(){
            try{
                if (ConnectionMode == XiLogLoggerPlugIn.ConnectionMode.Serial) {
                    this.m_SerialData = new SerialLogDataProperties();
                    this.m_SerialData.Init(this.Logger);
                    this.m_dtpStart.Value = this.m_SerialData.Start;
                    this.m_dtpEnd.Value = this.m_SerialData.End;
                    DateTime dtEnd = m_SerialData.End;
                    DateTime dtFrom = m_SerialData.End.Subtract(new System.TimeSpan(7, 0, 0, 0));
                    // Clear the limits left from an earlier upload before setting the new values.
                    this.m_dtpFrom.MinDate = DateTimePicker.MinimumDateTime;
                    this.m_dtpFrom.MaxDate = DateTimePicker.MaximumDateTime;
                    this.m_dtpTo.MinDate = DateTimePicker.MinimumDateTime;
                    this.m_dtpTo.MaxDate = DateTimePicker.MaximumDateTime;
                    // make sure the from date is not before the start date
                    if (dtFrom > m_SerialData.Start) {
                        this.m_dtpFrom.Value = dtFrom;
                    } else {
                        this.m_dtpFrom.Value = m_SerialData.Start;
                    }

                    this.m_dtpTo.Value = dtEnd;
                    // Limits are set after the values, which already lie within Start..End.
                    this.m_dtpFrom.MinDate = m_SerialData.Start;
                    this.m_dtpFrom.MaxDate = m_SerialData.End;
                    this.m_dtpTo.MinDate = m_SerialData.Start;
                    this.m_dtpTo.MaxDate = m_SerialData.End;
                    // subscribe      
                    this.m_SerialData.evtUploadComplete +=new UploadEvent(this.m_SerialData_evtUploadComplete);
                    this.m_SerialData.evtUploadStep += new MessageEvent(this.m_SerialData_evtUploadStep);
                    this.m_SerialData.evtFailed +=new FailEvent(this.m_SerialData_evtFailed);
                    this.m_SerialData.evtUploadDate +=new UploadDate(this.m_SerialData_evtUploadDate);
                }else {
                    // no serial connection: hide the available range and force the SMS request
                    this.m_gbAvailable.Visible = false;
                    this.m_cbUseSMS.Checked = true;
                    this.m_cbUseSMS.Enabled = false;
                }
                UpdateTotalSMSMessages();
            }catch(Exception ex){
                XiLogLoggerPlugIn.LogError(this,ex);
                // With m_SerialData cleared, the serial upload path and Save are skipped.
                this.m_SerialData = null;
            }    
        }

        private void m_cbUseSMS_CheckedChanged(object sender, System.EventArgs e) {
            if (this.m_cbUseSMS.Checked == false) {
                this.m_lblTotalSMS.Visible = false;
            }else {
                // The count is refreshed before the label appears, so it never shows a stale
                // total.
                UpdateTotalSMSMessages();
                this.m_lblTotalSMS.Visible = true;
            }        
        }
        /// <summary>
        /// Does nothing while SMS is unchecked. Above MaxRequestDataReportSMS it adds a line with
        /// the limit; GetSMSData refuses the same case with an exception.
        /// </summary>
        private void UpdateTotalSMSMessages() {
            if (this.m_cbUseSMS.Checked) {
                int total = GetTotalSMS();
                string msg = string.Format("{0}{1}", XiLogRes.GetResourceString("srTotalSMSMessages"), total);
                if (total> XiLogProperties.MaxRequestDataReportSMS) {
                    msg += "\r\n" + string.Format(XiLogRes.GetResourceString("srMaxSMS"), XiLogProperties.MaxRequestDataReportSMS);
                }
                this.m_lblTotalSMS.Text = msg;
            }        
        }
        private int GetTotalSMS() {
            return XiLogProperties.GetTotalReportSMS(m_dtpFrom.Value, m_dtpTo.Value, GetSelectedChannels());                    
        }
        /// <summary>
        /// Each checked item is a ChannelProperties added by AddChannels. Returns an empty array,
        /// never null, when none are checked.
        /// </summary>
        private ChannelProperties[] GetSelectedChannels() {
            System.Windows.Forms.CheckedListBox.CheckedItemCollection colChannels = m_lbChannels.CheckedItems ;
            if (colChannels != null && colChannels.Count > 0) {
                ChannelProperties[] chan = new ChannelProperties[colChannels.Count];
                int i = 0;
                foreach (ChannelProperties p in colChannels) {
                    chan[i] = p;
                    i++;
                }
                return chan;
            }
            return new ChannelProperties[0];
        }
        /// <summary>
        /// Pulls From back to To when it passes it; that assignment re-enters this handler once,
        /// where the condition is false. For example, with To at 10 Mar, setting From to 12 Mar
        /// leaves From at 10 Mar.
        /// </summary>
        private void m_dtpFrom_ValueChanged(object sender, System.EventArgs e) {
            if(this.m_dtpFrom.Value > this.m_dtpTo.Value){
                this.m_dtpFrom.Value = this.m_dtpTo.Value;
            }
            UpdateTotalSMSMessages();
        }

        /// <summary>
        /// Mirror of the From handler: a To moved below From is raised to From.
        /// </summary>
        private void m_dtpTo_ValueChanged(object sender, System.EventArgs e) {
            if(this.m_dtpTo.Value < this.m_dtpFrom.Value){
                this.m_dtpTo.Value = this.m_dtpFrom.Value;
            }
            UpdateTotalSMSMessages();
        }

        private void m_lbChannels_SelectedValueChanged(object sender, System.EventArgs e) {
            UpdateTotalSMSMessages();
        }

        private DateTime[] GetDates(){
            System.TimeSpan s = this.m_dtpTo.Value.Date.Subtract(this.m_dtpFrom.Value.Date);
            // Inclusive count of whole days: 1 Mar to 3 Mar gives 2 days + 1 = 3 dates, whatever
            // the pickers' times of day.
            int days = (int)s.TotalDays + 1; // first day to the log off day
            DateTime[] dates = new DateTime[days];
            for(int i = 0;i < dates.Length;i++){
                dates[i] = this.m_dtpFrom.Value.Date.AddDays(i);
            }
            return dates;
        }
        /// <summary>
        /// Turns the uploaded data into logging functions and stores each one in the remote
        /// database when SaveRemote is set, otherwise in the local one. If a fresh XiLogSettings
        /// has WINS export enabled, that export receives the full list after all are stored.
        /// </summary>
        private void Save(){
            if (m_SerialData != null) {
                XiLogLoggerPlugIn.LogMessage(XiLogRes.GetResourceString("srSavingLogData") + this.Properties.Name);
                SerialLoggingData DBData = new SerialLoggingData(m_SerialData);
                ArrayList laLF = DBData.GetLoggingFunctions();
                foreach (DalleRex.CommonData.LoggingFunction lf in laLF) {
                    if(this.SaveRemote){
                        XiLogLoggerPlugIn.RemoteDatabase.SaveLogData(this.Properties.Name, lf); 
                    }else{
                        XiLogLoggerPlugIn.Database.AddLoggingFunction(lf);
                    }

                }  
                XiLogSettings s = new XiLogSettings();
                if (s.WINSExportEnabled) {
                    SMSListener.ExportWINS(laLF, s.WINSExportPath, this.m_Properties);
                }        
            }
        }
        /// <summary>
        /// Closes the dialog first, which lets ShowDialog in GetSerialData return, then saves.
        /// </summary>
        private void m_SerialData_evtUploadComplete() {
            if (this.m_ProgressDialog != null) {
                this.m_ProgressDialog.evtCancel -= new ProgressForm.Cancel(m_ProgressDialog_evtCancel);
                this.m_ProgressDialog.CloseEx();
                this.m_ProgressDialog = null;
            }            
            Save();
        }
        /// <summary>
        /// BeginInvoke posts the update and returns at once. AddStepDateMsg runs later on the
        /// control's thread, where the dialog may already be closed, hence its null check.
        /// </summary>
        private void AddStepDate(string message, DateTime dt) {
            delUpdateDateProgress updateDel = new delUpdateDateProgress(AddStepDateMsg);
            this.BeginInvoke(updateDel, new object[]{message,dt});            
        }
        private void AddStepDateMsg(string message, DateTime dt) {
            if (this.m_ProgressDialog != null) {
                m_ProgressDialog.Increment(string.Format("{0} {1}",XiLogLogger.GetResourceString(message), dt.ToShortDateString()));
            }
        }
        /// <summary>
        /// Same posting as AddStepDate, for steps without a date.
        /// </summary>
        private void AddStep(string message) {
            delUpdateProgress updateDel = new delUpdateProgress(AddStepMsg);
            this.BeginInvoke(updateDel, new object[]{message});             
        }
        private void AddStepMsg(string message) {
            if (this.m_ProgressDialog != null) {
                m_ProgressDialog.Increment(XiLogLogger.GetResourceString(message));
            }   
        }
        private void m_SerialData_evtUploadStep(string message) {
            AddStep(message);
        }
        /// <summary>
        /// Closes the dialog, sets Cancel on the serial data and logs the error when one is given;
        /// a null exception only closes and cancels.
        /// </summary>
        private void m_SerialData_evtFailed(Exception ex) {
            if (this.m_ProgressDialog != null) {
                this.m_ProgressDialog.evtCancel -= new ProgressForm.Cancel(m_ProgressDialog_evtCancel);
                this.m_ProgressDialog.CloseEx();
                this.m_ProgressDialog = null;
            }  
            if (this.m_SerialData != null){
                 this.m_SerialData.Cancel = true;
            }
            if(ex != null){
                XiLogLoggerPlugIn.LogError(this.m_SerialData, ex);
            }          
        }
        /// <summary>
        /// Unhooks and closes the dialog, then sets Cancel on the serial data so the upload can
        /// stop.
        /// </summary>
        private void m_ProgressDialog_evtCancel() {
            if (this.m_ProgressDialog != null) {
                this.m_ProgressDialog.evtCancel -= new ProgressForm.Cancel(m_ProgressDialog_evtCancel);
                this.m_ProgressDialog.CloseEx();
                this.m_ProgressDialog = null;
            }   
            if(this.m_SerialData != null){
                this.m_SerialData.Cancel = true;
            }
        }
        private void m_SerialData_evtUploadDate(string message, DateTime dt) {
            AddStepDate(message, dt);
        }

        private void m_gbAvailable_Enter(object sender, System.EventArgs e) {
		
        }

        private void label1_Click(object sender, System.EventArgs e) {
		
        }
    }
}
