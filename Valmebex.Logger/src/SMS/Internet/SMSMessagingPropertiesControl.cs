/*
 * Settings page for SMS messaging. LoadSettings copies a new SMSProperties into the check boxes,
 * radio buttons, text boxes and dialing-code list, and Save copies the controls back into that
 * same object and persists it. The radio and check box handlers enable or disable the dependent
 * panels. The connection radios also write the connection type and the LAN or dial-up flags
 * straight into the properties object as they change. The plugin reads Properties afterwards to
 * decide whether its toolbar is shown.
 */
using System;
using System.Windows.Forms;
using DalleRex.PlugIn;
using System.Drawing;

namespace Valmebex.Logger.SMS.Internet {
	public class SMSMessagingPropertiesControl : UserControl
	{
        /// <summary>
        /// Shared list: AvailableCodes fills the combo, and GetDialingCode maps a stored code name
        /// back to an item.
        /// </summary>
        private DalleRex.CommonLib.DialingCodes m_DialingCodes;
        private System.Windows.Forms.Form m_Traffic;
        /// <summary>
        /// Passed to the Check Messages form and used to reach the host.
        /// </summary>
        private InternetSMSPlugIn plugin;

        #region Properties

        /// <summary>
        /// Replaced by a new instance on each LoadSettings; the radio handlers and the wizard write
        /// into whichever instance is current, and Save persists it.
        /// </summary>
        private DalleRex.CommonLib.SMSProperties m_SMSProperties;
        /// <summary>
        /// Returns the live object, so values can include radio clicks made since the last Save.
        /// </summary>
        public DalleRex.CommonLib.SMSProperties Properties
        {
            get
            {
                return m_SMSProperties;
            }
        }

        #endregion
        #region Windows Forms Controls

        private System.Windows.Forms.RadioButton m_rtnInternet;
        private System.Windows.Forms.RadioButton m_rtnGSM;
        private System.Windows.Forms.CheckBox m_chkEnableSMS;
        private System.Windows.Forms.Button m_btnSettingsWizard;
        private System.Windows.Forms.Label m_lblHostName;
        private System.Windows.Forms.TextBox m_txtHostName;
        private System.Windows.Forms.Label m_lblUsername;
        private System.Windows.Forms.Label m_lblPassword;
        private System.Windows.Forms.TextBox m_txtUsername;
        private System.Windows.Forms.TextBox m_txtPassword;
		private System.Windows.Forms.GroupBox m_grpConnectionSettings;
        private System.Windows.Forms.RadioButton m_rtnLan;
        private System.Windows.Forms.RadioButton m_rtnDialup;
        private System.Windows.Forms.Button m_btnCheckMessages;
		private System.Windows.Forms.Button m_btnSendCommand;
        private System.Windows.Forms.Panel m_pnlSMS;
        private System.Windows.Forms.CheckBox m_cbClosedProxyConnection;
        private System.Windows.Forms.CheckBox m_cbBypassProxy;
        private System.Windows.Forms.CheckBox m_cbUseProxyAuthentication;
        private System.Windows.Forms.CheckBox m_cbDBLoggersOnly;
        private System.Windows.Forms.GroupBox m_grpInternet;
        private System.Windows.Forms.Panel m_pnlLAN;
        private System.Windows.Forms.TextBox txtProxyUserName;
        private System.Windows.Forms.TextBox txtProxyPassword;
        private System.Windows.Forms.Label lblProxyUserName;
        private System.Windows.Forms.Label lblProxyPassword;
        private System.Windows.Forms.Panel pnlProxyInfo;
        private System.Windows.Forms.ImageList imageList1;
        private System.Windows.Forms.ComboBox cmbLanguage;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.TextBox txtNDD;
        private System.Windows.Forms.TextBox txtCountryCode;
        private System.Windows.Forms.GroupBox gbGSM;
        #endregion
        /// <summary>
        /// One wizard instance serves every click for the page's lifetime.
        /// </summary>
        private SettingsWizard m_objSettingsWizard = new SettingsWizard();

        #region Constructors

        public SMSMessagingPropertiesControl( System.Windows.Forms.Form traffic, InternetSMSPlugIn a_plugin )
		{
            this.plugin = a_plugin;
            //
			// Required for Windows Form Designer support
			//
			InitializeComponent();
            //Get Dialing Codes
            m_SMSProperties = new DalleRex.CommonLib.SMSProperties();
            // InitializeComponent must run before this binding; binding the data source can select
            // the first code, and SelectedIndexChanged then fills the country code and NDD boxes.
            m_DialingCodes = DalleRex.CommonLib.PhoneNumber.DialingCodesList;
            this.cmbLanguage.DataSource = this.m_DialingCodes.AvailableCodes;
            this.m_Traffic = traffic;
		}

		#endregion

		#region IDisposable Members

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// Only the designer container is disposed here; the base class disposes the child
			// controls.
			if( disposing && components != null )
				components.Dispose();
			base.Dispose( disposing );
		}

		#endregion

		#region Windows Form Designer generated code

        /// <summary>
        /// Designer container that owns imageList1.
        /// </summary>
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
		private void InitializeComponent() 
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SMSMessagingPropertiesControl));
			this.m_rtnInternet = new System.Windows.Forms.RadioButton();
			this.m_rtnGSM = new System.Windows.Forms.RadioButton();
			this.m_chkEnableSMS = new System.Windows.Forms.CheckBox();
			this.m_btnSettingsWizard = new System.Windows.Forms.Button();
			this.m_lblHostName = new System.Windows.Forms.Label();
			this.m_txtHostName = new System.Windows.Forms.TextBox();
			this.m_cbClosedProxyConnection = new System.Windows.Forms.CheckBox();
			this.m_cbBypassProxy = new System.Windows.Forms.CheckBox();
			this.m_cbUseProxyAuthentication = new System.Windows.Forms.CheckBox();
			this.m_lblUsername = new System.Windows.Forms.Label();
			this.m_lblPassword = new System.Windows.Forms.Label();
			this.m_txtUsername = new System.Windows.Forms.TextBox();
			this.m_txtPassword = new System.Windows.Forms.TextBox();
			this.m_grpConnectionSettings = new System.Windows.Forms.GroupBox();
			this.m_pnlLAN = new System.Windows.Forms.Panel();
			this.pnlProxyInfo = new System.Windows.Forms.Panel();
			this.txtProxyPassword = new System.Windows.Forms.TextBox();
			this.txtProxyUserName = new System.Windows.Forms.TextBox();
			this.lblProxyPassword = new System.Windows.Forms.Label();
			this.lblProxyUserName = new System.Windows.Forms.Label();
			this.m_rtnLan = new System.Windows.Forms.RadioButton();
			this.m_rtnDialup = new System.Windows.Forms.RadioButton();
			this.m_pnlSMS = new System.Windows.Forms.Panel();
			this.gbGSM = new System.Windows.Forms.GroupBox();
			this.txtNDD = new System.Windows.Forms.TextBox();
			this.label3 = new System.Windows.Forms.Label();
			this.txtCountryCode = new System.Windows.Forms.TextBox();
			this.label2 = new System.Windows.Forms.Label();
			this.label1 = new System.Windows.Forms.Label();
			this.cmbLanguage = new System.Windows.Forms.ComboBox();
			this.m_grpInternet = new System.Windows.Forms.GroupBox();
			this.m_btnCheckMessages = new System.Windows.Forms.Button();
			this.m_cbDBLoggersOnly = new System.Windows.Forms.CheckBox();
			this.m_btnSendCommand = new System.Windows.Forms.Button();
			this.imageList1 = new System.Windows.Forms.ImageList(this.components);
			this.m_grpConnectionSettings.SuspendLayout();
			this.m_pnlLAN.SuspendLayout();
			this.pnlProxyInfo.SuspendLayout();
			this.m_pnlSMS.SuspendLayout();
			this.gbGSM.SuspendLayout();
			this.m_grpInternet.SuspendLayout();
			this.SuspendLayout();
			// 
			// m_rtnInternet
			// 
			resources.ApplyResources(this.m_rtnInternet, "m_rtnInternet");
			this.m_rtnInternet.CausesValidation = false;
			this.m_rtnInternet.Name = "m_rtnInternet";
			this.m_rtnInternet.CheckedChanged += new System.EventHandler(this.m_rtnInternet_CheckedChanged);
			// 
			// m_rtnGSM
			// 
			resources.ApplyResources(this.m_rtnGSM, "m_rtnGSM");
			this.m_rtnGSM.CausesValidation = false;
			this.m_rtnGSM.Checked = true;
			this.m_rtnGSM.Name = "m_rtnGSM";
			this.m_rtnGSM.TabStop = true;
			this.m_rtnGSM.CheckedChanged += new System.EventHandler(this.m_rtnGSM_CheckedChanged);
			// 
			// m_chkEnableSMS
			// 
			resources.ApplyResources(this.m_chkEnableSMS, "m_chkEnableSMS");
			this.m_chkEnableSMS.CausesValidation = false;
			this.m_chkEnableSMS.Name = "m_chkEnableSMS";
			this.m_chkEnableSMS.CheckedChanged += new System.EventHandler(this.m_chkEnableSMS_CheckedChanged);
			// 
			// m_btnSettingsWizard
			// 
			resources.ApplyResources(this.m_btnSettingsWizard, "m_btnSettingsWizard");
			this.m_btnSettingsWizard.Name = "m_btnSettingsWizard";
			this.m_btnSettingsWizard.Click += new System.EventHandler(this.m_btnSettingsWizard_Click);
			// 
			// m_lblHostName
			// 
			resources.ApplyResources(this.m_lblHostName, "m_lblHostName");
			this.m_lblHostName.Name = "m_lblHostName";
			// 
			// m_txtHostName
			// 
			resources.ApplyResources(this.m_txtHostName, "m_txtHostName");
			this.m_txtHostName.Name = "m_txtHostName";
			// 
			// m_cbClosedProxyConnection
			// 
			resources.ApplyResources(this.m_cbClosedProxyConnection, "m_cbClosedProxyConnection");
			this.m_cbClosedProxyConnection.Name = "m_cbClosedProxyConnection";
			// 
			// m_cbBypassProxy
			// 
			resources.ApplyResources(this.m_cbBypassProxy, "m_cbBypassProxy");
			this.m_cbBypassProxy.Name = "m_cbBypassProxy";
			// 
			// m_cbUseProxyAuthentication
			// 
			resources.ApplyResources(this.m_cbUseProxyAuthentication, "m_cbUseProxyAuthentication");
			this.m_cbUseProxyAuthentication.Name = "m_cbUseProxyAuthentication";
			this.m_cbUseProxyAuthentication.CheckedChanged += new System.EventHandler(this.m_chkUseProxyAuthentication_CheckedChanged);
			// 
			// m_lblUsername
			// 
			resources.ApplyResources(this.m_lblUsername, "m_lblUsername");
			this.m_lblUsername.Name = "m_lblUsername";
			// 
			// m_lblPassword
			// 
			resources.ApplyResources(this.m_lblPassword, "m_lblPassword");
			this.m_lblPassword.Name = "m_lblPassword";
			// 
			// m_txtUsername
			// 
			resources.ApplyResources(this.m_txtUsername, "m_txtUsername");
			this.m_txtUsername.Name = "m_txtUsername";
			// 
			// m_txtPassword
			// 
			resources.ApplyResources(this.m_txtPassword, "m_txtPassword");
			this.m_txtPassword.Name = "m_txtPassword";
			// 
			// m_grpConnectionSettings
			// 
			resources.ApplyResources(this.m_grpConnectionSettings, "m_grpConnectionSettings");
			this.m_grpConnectionSettings.Controls.Add(this.m_pnlLAN);
			this.m_grpConnectionSettings.Controls.Add(this.m_rtnLan);
			this.m_grpConnectionSettings.Controls.Add(this.m_rtnDialup);
			this.m_grpConnectionSettings.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.m_grpConnectionSettings.Name = "m_grpConnectionSettings";
			this.m_grpConnectionSettings.TabStop = false;
			// 
			// m_pnlLAN
			// 
			resources.ApplyResources(this.m_pnlLAN, "m_pnlLAN");
			this.m_pnlLAN.Controls.Add(this.m_cbUseProxyAuthentication);
			this.m_pnlLAN.Controls.Add(this.m_cbClosedProxyConnection);
			this.m_pnlLAN.Controls.Add(this.m_cbBypassProxy);
			this.m_pnlLAN.Controls.Add(this.pnlProxyInfo);
			this.m_pnlLAN.Name = "m_pnlLAN";
			// 
			// pnlProxyInfo
			// 
			resources.ApplyResources(this.pnlProxyInfo, "pnlProxyInfo");
			this.pnlProxyInfo.Controls.Add(this.txtProxyPassword);
			this.pnlProxyInfo.Controls.Add(this.txtProxyUserName);
			this.pnlProxyInfo.Controls.Add(this.lblProxyPassword);
			this.pnlProxyInfo.Controls.Add(this.lblProxyUserName);
			this.pnlProxyInfo.Name = "pnlProxyInfo";
			// 
			// txtProxyPassword
			// 
			resources.ApplyResources(this.txtProxyPassword, "txtProxyPassword");
			this.txtProxyPassword.Name = "txtProxyPassword";
			// 
			// txtProxyUserName
			// 
			resources.ApplyResources(this.txtProxyUserName, "txtProxyUserName");
			this.txtProxyUserName.Name = "txtProxyUserName";
			// 
			// lblProxyPassword
			// 
			resources.ApplyResources(this.lblProxyPassword, "lblProxyPassword");
			this.lblProxyPassword.Name = "lblProxyPassword";
			// 
			// lblProxyUserName
			// 
			resources.ApplyResources(this.lblProxyUserName, "lblProxyUserName");
			this.lblProxyUserName.Name = "lblProxyUserName";
			// 
			// m_rtnLan
			// 
			resources.ApplyResources(this.m_rtnLan, "m_rtnLan");
			this.m_rtnLan.CausesValidation = false;
			this.m_rtnLan.Checked = true;
			this.m_rtnLan.Name = "m_rtnLan";
			this.m_rtnLan.TabStop = true;
			this.m_rtnLan.CheckedChanged += new System.EventHandler(this.m_rtnLan_CheckedChanged);
			// 
			// m_rtnDialup
			// 
			resources.ApplyResources(this.m_rtnDialup, "m_rtnDialup");
			this.m_rtnDialup.CausesValidation = false;
			this.m_rtnDialup.Name = "m_rtnDialup";
			this.m_rtnDialup.CheckedChanged += new System.EventHandler(this.m_rtnDialup_CheckedChanged);
			// 
			// m_pnlSMS
			// 
			resources.ApplyResources(this.m_pnlSMS, "m_pnlSMS");
			this.m_pnlSMS.BackColor = System.Drawing.SystemColors.Control;
			this.m_pnlSMS.Controls.Add(this.gbGSM);
			this.m_pnlSMS.Controls.Add(this.m_rtnGSM);
			this.m_pnlSMS.Controls.Add(this.m_rtnInternet);
			this.m_pnlSMS.Controls.Add(this.m_grpInternet);
			this.m_pnlSMS.Name = "m_pnlSMS";
			// 
			// gbGSM
			// 
			resources.ApplyResources(this.gbGSM, "gbGSM");
			this.gbGSM.Controls.Add(this.txtNDD);
			this.gbGSM.Controls.Add(this.label3);
			this.gbGSM.Controls.Add(this.txtCountryCode);
			this.gbGSM.Controls.Add(this.label2);
			this.gbGSM.Controls.Add(this.label1);
			this.gbGSM.Controls.Add(this.cmbLanguage);
			this.gbGSM.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.gbGSM.Name = "gbGSM";
			this.gbGSM.TabStop = false;
			// 
			// txtNDD
			// 
			resources.ApplyResources(this.txtNDD, "txtNDD");
			this.txtNDD.Name = "txtNDD";
			this.txtNDD.ReadOnly = true;
			// 
			// label3
			// 
			resources.ApplyResources(this.label3, "label3");
			this.label3.Name = "label3";
			// 
			// txtCountryCode
			// 
			resources.ApplyResources(this.txtCountryCode, "txtCountryCode");
			this.txtCountryCode.Name = "txtCountryCode";
			this.txtCountryCode.ReadOnly = true;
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
			// cmbLanguage
			// 
			resources.ApplyResources(this.cmbLanguage, "cmbLanguage");
			this.cmbLanguage.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cmbLanguage.Name = "cmbLanguage";
			this.cmbLanguage.SelectedIndexChanged += new System.EventHandler(this.cmbLanguage_SelectedIndexChanged);
			// 
			// m_grpInternet
			// 
			resources.ApplyResources(this.m_grpInternet, "m_grpInternet");
			this.m_grpInternet.Controls.Add(this.m_btnCheckMessages);
			this.m_grpInternet.Controls.Add(this.m_lblHostName);
			this.m_grpInternet.Controls.Add(this.m_lblUsername);
			this.m_grpInternet.Controls.Add(this.m_lblPassword);
			this.m_grpInternet.Controls.Add(this.m_txtUsername);
			this.m_grpInternet.Controls.Add(this.m_txtPassword);
			this.m_grpInternet.Controls.Add(this.m_txtHostName);
			this.m_grpInternet.Controls.Add(this.m_btnSettingsWizard);
			this.m_grpInternet.Controls.Add(this.m_cbDBLoggersOnly);
			this.m_grpInternet.Controls.Add(this.m_btnSendCommand);
			this.m_grpInternet.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.m_grpInternet.Name = "m_grpInternet";
			this.m_grpInternet.TabStop = false;
			// 
			// m_btnCheckMessages
			// 
			resources.ApplyResources(this.m_btnCheckMessages, "m_btnCheckMessages");
			this.m_btnCheckMessages.Name = "m_btnCheckMessages";
			this.m_btnCheckMessages.Click += new System.EventHandler(this.m_btnCheckMessages_Click);
			this.m_btnCheckMessages.DragDrop += new System.Windows.Forms.DragEventHandler(this.m_btnCheckMessages_DragDrop);
			// 
			// m_cbDBLoggersOnly
			// 
			resources.ApplyResources(this.m_cbDBLoggersOnly, "m_cbDBLoggersOnly");
			this.m_cbDBLoggersOnly.Name = "m_cbDBLoggersOnly";
			// 
			// m_btnSendCommand
			// 
			resources.ApplyResources(this.m_btnSendCommand, "m_btnSendCommand");
			this.m_btnSendCommand.Name = "m_btnSendCommand";
			this.m_btnSendCommand.Click += new System.EventHandler(this.m_btnSendCommand_Click);
			// 
			// imageList1
			// 
			this.imageList1.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList1.ImageStream")));
			this.imageList1.TransparentColor = System.Drawing.Color.Transparent;
			this.imageList1.Images.SetKeyName(0, "");
			this.imageList1.Images.SetKeyName(1, "");
			// 
			// $this
			// 
			resources.ApplyResources(this, "$this");
			this.Controls.Add(this.m_grpConnectionSettings);
			this.Controls.Add(this.m_chkEnableSMS);
			this.Controls.Add(this.m_pnlSMS);
			this.Name = "SMSMessagingPropertiesControl";
			this.Load += new System.EventHandler(this.SMSMessagingPropertiesControl_Load);
			this.m_grpConnectionSettings.ResumeLayout(false);
			this.m_pnlLAN.ResumeLayout(false);
			this.pnlProxyInfo.ResumeLayout(false);
			this.pnlProxyInfo.PerformLayout();
			this.m_pnlSMS.ResumeLayout(false);
			this.gbGSM.ResumeLayout(false);
			this.gbGSM.PerformLayout();
			this.m_grpInternet.ResumeLayout(false);
			this.m_grpInternet.PerformLayout();
			this.ResumeLayout(false);

		}
		#endregion

        #region Class Methods
        /// <summary>
        /// Switches the proxy options and their credential fields together; the LAN radio passes
        /// true and the dial-up radio false. The authentication check box separately controls
        /// pnlProxyInfo, which holds the credential fields.
        /// </summary>
        private void SetupConnectionOptions( bool a_blnEnable )
        {
            this.m_cbClosedProxyConnection.Enabled = a_blnEnable;
            this.m_cbBypassProxy.Enabled = a_blnEnable;
            this.m_cbUseProxyAuthentication.Enabled = a_blnEnable;
            this.lblProxyUserName.Enabled = a_blnEnable;
            this.lblProxyPassword.Enabled = a_blnEnable;
            this.txtProxyUserName.Enabled = a_blnEnable;
            this.txtProxyPassword.Enabled = a_blnEnable;
        }
        #endregion

        // Event Handlers
        private void cmbLanguage_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            // Update text boxes
            if( this.cmbLanguage.SelectedItem != null ) {
                // Both boxes come from the selected DialingCode; a null selection (an empty list)
                // leaves them unchanged.
                this.txtCountryCode.Text = ((DalleRex.CommonLib.DialingCode)cmbLanguage.SelectedItem).CountryCode;
                this.txtNDD.Text = ((DalleRex.CommonLib.DialingCode)cmbLanguage.SelectedItem).NDD;
            }
        }

        private void m_btnSettingsWizard_Click(object sender, System.EventArgs e)
        {
            // The wizard gets the properties object by reference; this handler does not refresh
            // the controls afterwards.
            this.m_objSettingsWizard.DetermineSettings( ref m_SMSProperties );
        }

		private void m_rtnLan_CheckedChanged(object sender, System.EventArgs e)
		{
            // The radio being unchecked also fires and is ignored. Only the newly checked one
            // acts, setting LAN and DialUp as opposites in the properties object right away.
            if (this.m_rtnLan.Checked) {
                m_SMSProperties.DialUp = false;
                m_SMSProperties.LAN = true;
                SetupConnectionOptions(true);
                this.m_pnlLAN.Enabled = true;
            }
		}

        private void m_rtnDialup_CheckedChanged(object sender, System.EventArgs e)
        {
            if (this.m_rtnDialup.Checked) {
                m_SMSProperties.LAN = false;
                m_SMSProperties.DialUp = true;
                SetupConnectionOptions(false);
                this.m_pnlLAN.Enabled = false;
            }
        }

        private void m_rtnInternet_CheckedChanged(object sender, System.EventArgs e)
        {
            // Internet and GSM share m_pnlSMS, so checking one unchecks the other. The checked one
            // sets Connection, which Save does not read, and enables or disables the Internet and
            // connection groups.
            if (this.m_rtnInternet.Checked) {
                this.m_grpInternet.Enabled = true;
                m_SMSProperties.Connection = DalleRex.CommonLib.SMSProperties.ConnectionType.Internet;
                this.m_grpConnectionSettings.Enabled = true;
            }
        }

        private void m_rtnGSM_CheckedChanged(object sender, System.EventArgs e)
        {
            if (this.m_rtnGSM.Checked) {
                this.m_grpInternet.Enabled = false;
                m_SMSProperties.Connection = DalleRex.CommonLib.SMSProperties.ConnectionType.GSM;
                this.m_grpConnectionSettings.Enabled = false;
            }
        }

        private void m_chkUseProxyAuthentication_CheckedChanged(object sender, System.EventArgs e)
        {
            // The proxy credentials can be edited only while authentication is ticked.
            this.pnlProxyInfo.Enabled = this.m_cbUseProxyAuthentication.Checked;
        }

        private void m_chkEnableSMS_CheckedChanged(object sender, System.EventArgs e)
        {
            // Disabling m_pnlSMS disables every control in it: the GSM and Internet radios, the
            // dialing codes and the Internet group.
            this.m_pnlSMS.Enabled = m_chkEnableSMS.Checked;
        }

        private void SMSMessagingPropertiesControl_Load(object sender, System.EventArgs e)
        {
            // Load fires once, when the control is first shown. It syncs the panels with check
            // marks set earlier, for example by LoadSettings before the page appeared.
            this.m_pnlSMS.Enabled = m_chkEnableSMS.Checked;
            this.m_grpInternet.Enabled = this.m_rtnInternet.Checked;
            this.m_grpConnectionSettings.Enabled = this.m_rtnInternet.Checked;
            // The send-command button stays hidden, so its handler is reachable only if something
            // makes it visible.
            this.m_btnSendCommand.Visible = false;
        }

        private void m_btnCheckMessages_Click(object sender, System.EventArgs e)
        {
            // Modal: the call blocks until the form closes.
            CheckNewMessagesForm f = new CheckNewMessagesForm( this.plugin );
            f.ShowDialog();
        }

        private void m_btnSendCommand_Click(object sender, System.EventArgs e)
        {
            SendCommandFrm f = new SendCommandFrm();
            // Modeless and owned by the form that contains this page.
            f.Show( this.ParentForm );
        }

        #region Public Methods
        /// <summary>
        /// Each Checked assignment that changes state fires its handler. The handlers re-enable
        /// panels and write LAN, DialUp or Connection back into this new object, so loading also
        /// re-derives those fields.
        /// </summary>
        public void LoadSettings()
        {
            m_SMSProperties = new DalleRex.CommonLib.SMSProperties();

            //Load settings
            this.m_chkEnableSMS.Checked = m_SMSProperties.EnableSMS;
            this.m_cbDBLoggersOnly.Checked = m_SMSProperties.DBLoggersOnly;
            this.m_cbBypassProxy.Checked = m_SMSProperties.BypassProxy;
            this.m_cbClosedProxyConnection.Checked = m_SMSProperties.ClosedProxy;
            this.m_cbUseProxyAuthentication.Checked = m_SMSProperties.UseAuthentication;
            this.m_rtnDialup.Checked = m_SMSProperties.DialUp;
            this.m_rtnLan.Checked = m_SMSProperties.LAN;
            this.m_txtHostName.Text = m_SMSProperties.HostName;
            this.m_txtUsername.Text = m_SMSProperties.UserName;
            this.m_txtPassword.Text = m_SMSProperties.Password;
            this.txtProxyUserName.Text = m_SMSProperties.ProxyUserName;
            this.txtProxyPassword.Text = m_SMSProperties.ProxyPassword;
            //Load Selected Dialing Code
            this.cmbLanguage.SelectedItem = m_DialingCodes.GetDialingCode( m_SMSProperties.SelectedDialingCode );
            //Load Connection
            switch (m_SMSProperties.Connection) {
                // A Connection other than GSM or Internet leaves both radios as they were.
                case DalleRex.CommonLib.SMSProperties.ConnectionType.GSM:
                    this.m_rtnGSM.Checked = true;
                    this.m_rtnInternet.Checked = false;
                    break;
                case DalleRex.CommonLib.SMSProperties.ConnectionType.Internet:
                    this.m_rtnGSM.Checked = false;
                    this.m_rtnInternet.Checked = true;
                    break;
            }
        }

        public void Save()
        {
            // Connection is not copied here; it already holds whatever the GSM and Internet radio
            // handlers set.
            m_SMSProperties.EnableSMS = m_chkEnableSMS.Checked;
            m_SMSProperties.DBLoggersOnly = m_cbDBLoggersOnly.Checked;
            m_SMSProperties.BypassProxy = m_cbBypassProxy.Checked;
            m_SMSProperties.ClosedProxy = m_cbClosedProxyConnection.Checked;
            m_SMSProperties.UseAuthentication = m_cbUseProxyAuthentication.Checked;
            m_SMSProperties.DialUp = m_rtnDialup.Checked;
            m_SMSProperties.LAN = m_rtnLan.Checked;
            m_SMSProperties.HostName = m_txtHostName.Text;
            m_SMSProperties.UserName = m_txtUsername.Text;
            m_SMSProperties.Password = m_txtPassword.Text;
            m_SMSProperties.ProxyUserName = this.txtProxyUserName.Text;
            m_SMSProperties.ProxyPassword = this.txtProxyPassword.Text;
            //Save dialing code
            m_SMSProperties.SelectedDialingCode = ((DalleRex.CommonLib.DialingCode)cmbLanguage.SelectedItem).Country.ToString();
            m_SMSProperties.Save();
        }
        #endregion

        private void m_btnCheckMessages_DragDrop(object sender, System.Windows.Forms.DragEventArgs e)
        {
        }

        private void m_btnSMSServiceSettings_Click(object sender, System.EventArgs e)
        {
            if (plugin != null && plugin.Host != null) {
                DalleRex.PlugIn.PlugCmd cmd = new DalleRex.PlugIn.PlugCmd(null, "", "atmodemsmssettings", this);
                plugin.Host.Execute(cmd);
            }
        }
    }
}
