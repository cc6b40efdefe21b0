namespace Valmebex.ATSMSServicePlugIn
{
	public partial class ServiceSettingsFrm : System.Windows.Forms.Form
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
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ServiceSettingsFrm));
			label1 = new System.Windows.Forms.Label();
			label2 = new System.Windows.Forms.Label();
			m_btnOK = new System.Windows.Forms.Button();
			m_btnCancel = new System.Windows.Forms.Button();
			m_tbServer = new System.Windows.Forms.TextBox();
			m_tbPort = new System.Windows.Forms.TextBox();
			label3 = new System.Windows.Forms.Label();
			m_cmbPorts = new System.Windows.Forms.ComboBox();
			this.SuspendLayout();
			// 
			// label1
			// 
			resources.ApplyResources(label1, "label1");
			label1.Name = "label1";
			// 
			// label2
			// 
			resources.ApplyResources(label2, "label2");
			label2.Name = "label2";
			// 
			// m_btnOK
			// 
			resources.ApplyResources(m_btnOK, "m_btnOK");
			m_btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			m_btnOK.Name = "m_btnOK";
			m_btnOK.UseVisualStyleBackColor = true;
			// 
			// m_btnCancel
			// 
			resources.ApplyResources(m_btnCancel, "m_btnCancel");
			m_btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			m_btnCancel.Name = "m_btnCancel";
			m_btnCancel.UseVisualStyleBackColor = true;
			// 
			// m_tbServer
			// 
			resources.ApplyResources(m_tbServer, "m_tbServer");
			m_tbServer.Name = "m_tbServer";
			// 
			// m_tbPort
			// 
			resources.ApplyResources(m_tbPort, "m_tbPort");
			m_tbPort.Name = "m_tbPort";
			// 
			// label3
			// 
			resources.ApplyResources(label3, "label3");
			label3.Name = "label3";
			// 
			// m_cmbPorts
			// 
			resources.ApplyResources(m_cmbPorts, "m_cmbPorts");
			m_cmbPorts.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			m_cmbPorts.FormattingEnabled = true;
			m_cmbPorts.Items.AddRange(new object[] {
            resources.GetString("m_cmbPorts.Items"),
            resources.GetString("m_cmbPorts.Items1"),
            resources.GetString("m_cmbPorts.Items2"),
            resources.GetString("m_cmbPorts.Items3"),
            resources.GetString("m_cmbPorts.Items4"),
            resources.GetString("m_cmbPorts.Items5"),
            resources.GetString("m_cmbPorts.Items6"),
            resources.GetString("m_cmbPorts.Items7"),
            resources.GetString("m_cmbPorts.Items8")});
			m_cmbPorts.Name = "m_cmbPorts";
			// 
			// ServiceSettingsFrm
			// 
			this.AcceptButton = m_btnOK;
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(m_cmbPorts);
			this.Controls.Add(label3);
			this.Controls.Add(m_tbPort);
			this.Controls.Add(m_tbServer);
			this.Controls.Add(m_btnCancel);
			this.Controls.Add(m_btnOK);
			this.Controls.Add(label2);
			this.Controls.Add(label1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "ServiceSettingsFrm";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.ResumeLayout(false);
			this.PerformLayout();

		}

		#endregion

		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Button m_btnOK;
		private System.Windows.Forms.Button m_btnCancel;
		private System.Windows.Forms.TextBox m_tbServer;
		private System.Windows.Forms.TextBox m_tbPort;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.ComboBox m_cmbPorts;
	}
}
