namespace Valmebex.ATSMSServicePlugIn
{
	partial class SMSMessagesFrm
	{
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SMSMessagesFrm));
			m_Status = new System.Windows.Forms.StatusStrip();
			m_Network = new System.Windows.Forms.ToolStripStatusLabel();
			m_Network2 = new System.Windows.Forms.ToolStripStatusLabel();
			m_RegStatus = new System.Windows.Forms.ToolStripStatusLabel();
			m_RegStatus2 = new System.Windows.Forms.ToolStripStatusLabel();
			m_SignalStrength = new System.Windows.Forms.ToolStripStatusLabel();
			m_SignalStrength2 = new System.Windows.Forms.ToolStripStatusLabel();
			m_Tools = new System.Windows.Forms.ToolStrip();
			this.btnSettings = new System.Windows.Forms.ToolStripButton();
			this.btnStart = new System.Windows.Forms.ToolStripButton();
			this.btnStop = new System.Windows.Forms.ToolStripButton();
			this.smsMessagesCtrl = new Valmebex.ATSMS.Remote.Common.SMSMessagesCtrl();
			m_Status.SuspendLayout();
			m_Tools.SuspendLayout();
			this.SuspendLayout();
			// 
			// m_Status
			// 
			m_Status.AccessibleDescription = null;
			m_Status.AccessibleName = null;
			resources.ApplyResources(m_Status, "m_Status");
			m_Status.BackgroundImage = null;
			m_Status.Font = null;
			m_Status.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            m_Network,
            m_Network2,
            m_RegStatus,
            m_RegStatus2,
            m_SignalStrength,
            m_SignalStrength2});
			m_Status.Name = "m_Status";
			// 
			// m_Network
			// 
			m_Network.AccessibleDescription = null;
			m_Network.AccessibleName = null;
			resources.ApplyResources(m_Network, "m_Network");
			m_Network.BackgroundImage = null;
			m_Network.Name = "m_Network";
			// 
			// m_Network2
			// 
			m_Network2.AccessibleDescription = null;
			m_Network2.AccessibleName = null;
			resources.ApplyResources(m_Network2, "m_Network2");
			m_Network2.BackgroundImage = null;
			m_Network2.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(192)))), ((int)(((byte)(0)))), ((int)(((byte)(0)))));
			m_Network2.Name = "m_Network2";
			// 
			// m_RegStatus
			// 
			m_RegStatus.AccessibleDescription = null;
			m_RegStatus.AccessibleName = null;
			resources.ApplyResources(m_RegStatus, "m_RegStatus");
			m_RegStatus.BackgroundImage = null;
			m_RegStatus.Name = "m_RegStatus";
			// 
			// m_RegStatus2
			// 
			m_RegStatus2.AccessibleDescription = null;
			m_RegStatus2.AccessibleName = null;
			resources.ApplyResources(m_RegStatus2, "m_RegStatus2");
			m_RegStatus2.BackgroundImage = null;
			m_RegStatus2.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(192)))), ((int)(((byte)(0)))), ((int)(((byte)(0)))));
			m_RegStatus2.Name = "m_RegStatus2";
			// 
			// m_SignalStrength
			// 
			m_SignalStrength.AccessibleDescription = null;
			m_SignalStrength.AccessibleName = null;
			resources.ApplyResources(m_SignalStrength, "m_SignalStrength");
			m_SignalStrength.BackgroundImage = null;
			m_SignalStrength.Name = "m_SignalStrength";
			// 
			// m_SignalStrength2
			// 
			m_SignalStrength2.AccessibleDescription = null;
			m_SignalStrength2.AccessibleName = null;
			resources.ApplyResources(m_SignalStrength2, "m_SignalStrength2");
			m_SignalStrength2.BackgroundImage = null;
			m_SignalStrength2.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(192)))), ((int)(((byte)(0)))), ((int)(((byte)(0)))));
			m_SignalStrength2.Name = "m_SignalStrength2";
			// 
			// m_Tools
			// 
			m_Tools.AccessibleDescription = null;
			m_Tools.AccessibleName = null;
			resources.ApplyResources(m_Tools, "m_Tools");
			m_Tools.BackgroundImage = null;
			m_Tools.Font = null;
			m_Tools.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.btnSettings,
            this.btnStart,
            this.btnStop});
			m_Tools.Name = "m_Tools";
			// 
			// btnSettings
			// 
			this.btnSettings.AccessibleDescription = null;
			this.btnSettings.AccessibleName = null;
			resources.ApplyResources(this.btnSettings, "btnSettings");
			this.btnSettings.BackgroundImage = null;
			this.btnSettings.Image = global::Valmebex.ATSMSServicePlugIn.Images.Settings;
			this.btnSettings.Margin = new System.Windows.Forms.Padding(0);
			this.btnSettings.Name = "btnSettings";
			this.btnSettings.Click += new System.EventHandler(this.btnSettings_Click);
			// 
			// btnStart
			// 
			this.btnStart.AccessibleDescription = null;
			this.btnStart.AccessibleName = null;
			resources.ApplyResources(this.btnStart, "btnStart");
			this.btnStart.BackgroundImage = null;
			this.btnStart.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.btnStart.Image = global::Valmebex.ATSMSServicePlugIn.Images.PlayHS;
			this.btnStart.Margin = new System.Windows.Forms.Padding(0, 2, 0, 1);
			this.btnStart.Name = "btnStart";
			this.btnStart.Click += new System.EventHandler(this.btnStart_Click);
			// 
			// btnStop
			// 
			this.btnStop.AccessibleDescription = null;
			this.btnStop.AccessibleName = null;
			resources.ApplyResources(this.btnStop, "btnStop");
			this.btnStop.BackgroundImage = null;
			this.btnStop.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.btnStop.Image = global::Valmebex.ATSMSServicePlugIn.Images.StopHS;
			this.btnStop.Name = "btnStop";
			this.btnStop.Click += new System.EventHandler(this.btnStop_Click);
			// 
			// smsMessagesCtrl
			// 
			this.smsMessagesCtrl.AccessibleDescription = null;
			this.smsMessagesCtrl.AccessibleName = null;
			resources.ApplyResources(this.smsMessagesCtrl, "smsMessagesCtrl");
			this.smsMessagesCtrl.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(153)))), ((int)(((byte)(180)))), ((int)(((byte)(209)))));
			this.smsMessagesCtrl.BackgroundImage = null;
			this.smsMessagesCtrl.Client = null;
			this.smsMessagesCtrl.Font = null;
			this.smsMessagesCtrl.Name = "smsMessagesCtrl";
			this.smsMessagesCtrl.ShowArchiveOption = false;
			// 
			// SMSMessagesFrm
			// 
			this.AccessibleDescription = null;
			this.AccessibleName = null;
			resources.ApplyResources(this, "$this");
			this.BackgroundImage = null;
			this.Controls.Add(this.smsMessagesCtrl);
			this.Controls.Add(m_Tools);
			this.Controls.Add(m_Status);
			this.Font = null;
			this.Name = "SMSMessagesFrm";
			m_Status.ResumeLayout(false);
			m_Status.PerformLayout();
			m_Tools.ResumeLayout(false);
			m_Tools.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();

		}

		#endregion

		private System.Windows.Forms.StatusStrip m_Status;
		private System.Windows.Forms.ToolStripStatusLabel m_Network;
		private System.Windows.Forms.ToolStripStatusLabel m_Network2;
		private System.Windows.Forms.ToolStripStatusLabel m_RegStatus;
		private System.Windows.Forms.ToolStripStatusLabel m_RegStatus2;
		private System.Windows.Forms.ToolStripStatusLabel m_SignalStrength;
		private System.Windows.Forms.ToolStripStatusLabel m_SignalStrength2;
		private System.Windows.Forms.ToolStrip m_Tools;
		private System.Windows.Forms.ToolStripButton btnSettings;
		private System.Windows.Forms.ToolStripButton btnStart;
		private System.Windows.Forms.ToolStripButton btnStop;
		private Valmebex.ATSMS.Remote.Common.SMSMessagesCtrl smsMessagesCtrl;
	}

}
