#region Namespaces

using System;
using System.Windows.Forms;

using DalleRex.CommonData;
using DalleRex.CommonLib;
using DalleRex.PlugIn;

#endregion Namespaces

namespace Valmebex.Logger.SMS.Internet
{
	public partial class SMSMessagingPropertiesControl : System.Windows.Forms.UserControl
	{
		#region Construction

		public SMSMessagingPropertiesControl(InternetTrafficFrm traffic,InternetSMSPlugIn plugin)
		{
			InitializeComponent();
			m_Traffic=traffic;
			m_Plugin=plugin;

		}

		#endregion Construction

		#region Implementation - Event Handlers

		private void ConnectionTypecomboBox_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			switch ((SMSProperties.ConnectionType)ConnectionTypecomboBox.SelectedIndex)
			{
				default:
				case SMSProperties.ConnectionType.FileSystem:
					m_Properties.Connection = SMSProperties.ConnectionType.FileSystem;
					FilesystemLoggerPropertiesGroupBox.Enabled = true;
					SMTPSMSPropertiesGroupBox.Enabled = false;
					SMTPSMSPropertiesGroupBox.Hide();
					FilesystemLoggerPropertiesGroupBox.Show();
					break;

				case SMSProperties.ConnectionType.SMTP:
					m_Properties.Connection = SMSProperties.ConnectionType.SMTP;
					SMTPSMSPropertiesGroupBox.Enabled = true;
					FilesystemLoggerPropertiesGroupBox.Enabled = false;
					FilesystemLoggerPropertiesGroupBox.Hide();
					SMTPSMSPropertiesGroupBox.Show();
					break;
			}
		}

		private void OutgoingBrowsebutton_Click(object sender, System.EventArgs e)
		{
			FolderBrowserDialog dlg = new FolderBrowserDialog();
			if (dlg.ShowDialog() == DialogResult.OK)
				emailSendingPathTextBox.Text = dlg.SelectedPath;
		}

		private void IncomingBrowsebutton_Click(object sender, System.EventArgs e)
		{
			FolderBrowserDialog dlg = new FolderBrowserDialog();
			if (dlg.ShowDialog() == DialogResult.OK)
				emailReceivingPathTextBox.Text = dlg.SelectedPath;
		}

		#endregion Implementation - Event Handlers

		#region Implementation - Methods

		public void LoadSettings()
		{
			m_Properties.Read();

			EnableSMSSupportcheckBox.Checked = m_Properties.EnableSMS;
			ConnectionTypecomboBox.SelectedIndex = (int)m_Properties.Connection;
			InternetPasswordTextBox.Text = m_Properties.InternetPassword;
			ZippedAttachmentscheckBox.Checked = m_Properties.ZippedAttachments;
			DatalggersOnlyZippedAttachHeadercheckBox.Checked = m_Properties.DBLoggersOnly;

			DistributioncheckBox.Checked = m_Properties.EnableSMSDistribution;
			DeleteOldDistributionFilescheckBox.Checked = m_Properties.DeleteOldDistributionFiles;
			NumDayscomboBox.Text = m_Properties.NumberOfDaysToKeepDistributionFiles.ToString();
			emailSendingPathTextBox.Text = m_Properties.SMSOutgoingFolder;
			SMSPluginRRcheckBox.Checked = m_Properties.EnableRoundRobin;   
		}

		public void Save()
		{
			m_Properties.EnableSMS = EnableSMSSupportcheckBox.Checked;

			m_Properties.Connection = (SMSProperties.ConnectionType)ConnectionTypecomboBox.SelectedIndex;
			m_Properties.InternetPassword = InternetPasswordTextBox.Text;
			m_Properties.ZippedAttachments = ZippedAttachmentscheckBox.Checked;
			m_Properties.DBLoggersOnly = DatalggersOnlyZippedAttachHeadercheckBox.Checked;

			if (m_Properties.Connection==SMSProperties.ConnectionType.SMTP)
			{
				if (SMTPFromAddressTextBox.Text=="")
				{
					MessageBox.Show(ResMan.GetString("srFromAddressEmpty"),Application.ProductName,MessageBoxButtons.OK,MessageBoxIcon.Information);
					return;
				}
			}
			m_Properties.EnableSMSDistribution = DistributioncheckBox.Checked;
			m_Properties.DeleteOldDistributionFiles = DeleteOldDistributionFilescheckBox.Checked;
			m_Properties.NumberOfDaysToKeepDistributionFiles = int.Parse(NumDayscomboBox.Text);
			m_Properties.SMSOutgoingFolder = emailSendingPathTextBox.Text;
			m_Properties.EnableRoundRobin = SMSPluginRRcheckBox.Checked;

			m_Properties.Save();

			SMSMobile.SMTPServerSettings settings=new SMSMobile.SMTPServerSettings();
			settings.Read();
			settings.FromAddress=SMTPFromAddressTextBox.Text;
			settings.InboundPath=emailReceivingPathTextBox.Text;
			settings.OutboundPath=emailSendingPathTextBox.Text;
			settings.OutboundServer=SMTPServerTextBox.Text;
			settings.ReceivingPort=int.Parse(SMTPReceivingPortTextBox.Text);
			settings.SendingPort=int.Parse(SMTPSendingPortTextBox.Text);
			settings.ReceivingServer=IMAPServerTextBox.Text;
			settings.Username=SMTPUserNameTxtBox.Text;
			settings.Password=SMTPPassWordTxtBox.Text;
			settings.AuthenticationType=(SMSMobile.SMTPServerSettings.Authentication)SMTPAuthenticationcomboBox.SelectedIndex;
			settings.ConnectionInboundType=(SMSMobile.SMTPServerSettings.ConnectionType)SMTPReceivingSecurityComboBox.SelectedIndex;
			settings.ConnectionOutboundType=(SMSMobile.SMTPServerSettings.ConnectionType)SMTPSendingSecurityComboBox.SelectedIndex;
			settings.Save();
		}
		#endregion Implementation - Methods

		#region Properties

		public SMSProperties Properties
		{
			get
			{
				return m_Properties;
			}
		} // end Properties

		#endregion Properties

		#region Data Members

		InternetTrafficFrm m_Traffic;
		InternetSMSPlugIn m_Plugin;
		SMSProperties m_Properties = new SMSProperties();

		#endregion Data Members
	}
}
