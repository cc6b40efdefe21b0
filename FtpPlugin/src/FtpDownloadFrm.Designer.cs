namespace FtpPlugin
{
    partial class FtpDownloadFrm
    {
        private System.ComponentModel.IContainer components = null;

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FtpDownloadFrm));
            this.splitFolder = new System.Windows.Forms.SplitContainer();
            this.treeLoggerTypes = new System.Windows.Forms.TreeView();
            this.imgLstSmall = new System.Windows.Forms.ImageList(this.components);
            this.lsvFileDetails = new System.Windows.Forms.ListView();
            this.imgLstLarge = new System.Windows.Forms.ImageList(this.components);
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.dtpEnd = new System.Windows.Forms.DateTimePicker();
            this.dtpStart = new System.Windows.Forms.DateTimePicker();
            this.lblStart = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.cmbServer = new System.Windows.Forms.ComboBox();
            this.label2 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.chkReadAll = new System.Windows.Forms.CheckBox();
            this.btnUpdate = new System.Windows.Forms.Button();
            this.btnDownloadNewData = new System.Windows.Forms.Button();
            this.btnRefresh = new System.Windows.Forms.Button();
            this.btnDiagnostics = new System.Windows.Forms.Button();
            this.btnDownload = new System.Windows.Forms.Button();
            this.btnCancelDownload = new System.Windows.Forms.Button();
            this.statusStrip1 = new System.Windows.Forms.StatusStrip();
            this.lblStatus = new System.Windows.Forms.ToolStripStatusLabel();
            this.prgStatus = new System.Windows.Forms.ToolStripProgressBar();
            this.lblStatusCaption = new System.Windows.Forms.ToolStripStatusLabel();
            this.splitFolder.Panel1.SuspendLayout();
            this.splitFolder.Panel2.SuspendLayout();
            this.splitFolder.SuspendLayout();
            this.tableLayoutPanel1.SuspendLayout();
            this.statusStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // splitFolder
            // 
            resources.ApplyResources(this.splitFolder, "splitFolder");
            this.tableLayoutPanel1.SetColumnSpan(this.splitFolder, 5);
            this.splitFolder.Name = "splitFolder";
            // 
            // splitFolder.Panel1
            // 
            resources.ApplyResources(this.splitFolder.Panel1, "splitFolder.Panel1");
            this.splitFolder.Panel1.Controls.Add(this.treeLoggerTypes);
            // 
            // splitFolder.Panel2
            // 
            resources.ApplyResources(this.splitFolder.Panel2, "splitFolder.Panel2");
            this.splitFolder.Panel2.Controls.Add(this.lsvFileDetails);
            // 
            // treeLoggerTypes
            // 
            resources.ApplyResources(this.treeLoggerTypes, "treeLoggerTypes");
            this.treeLoggerTypes.FullRowSelect = true;
            this.treeLoggerTypes.HideSelection = false;
            this.treeLoggerTypes.ImageList = this.imgLstSmall;
            this.treeLoggerTypes.Name = "treeLoggerTypes";
            this.treeLoggerTypes.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.treeLoggerTypes_AfterSelect);
            // 
            // imgLstSmall
            // 
            this.imgLstSmall.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imgLstSmall.ImageStream")));
            this.imgLstSmall.TransparentColor = System.Drawing.Color.Transparent;
            this.imgLstSmall.Images.SetKeyName(0, "Site.ico");
            this.imgLstSmall.Images.SetKeyName(1, "Folder7 Blue.ico");
            this.imgLstSmall.Images.SetKeyName(2, "Folder7.ico");
            // 
            // lsvFileDetails
            // 
            resources.ApplyResources(this.lsvFileDetails, "lsvFileDetails");
            this.lsvFileDetails.HideSelection = false;
            this.lsvFileDetails.LargeImageList = this.imgLstLarge;
            this.lsvFileDetails.Name = "lsvFileDetails";
            this.lsvFileDetails.SmallImageList = this.imgLstSmall;
            this.lsvFileDetails.UseCompatibleStateImageBehavior = false;
            this.lsvFileDetails.View = System.Windows.Forms.View.List;
            this.lsvFileDetails.ItemSelectionChanged += new System.Windows.Forms.ListViewItemSelectionChangedEventHandler(this.lsvFileDetails_ItemSelectionChanged);
            // 
            // imgLstLarge
            // 
            this.imgLstLarge.ColorDepth = System.Windows.Forms.ColorDepth.Depth32Bit;
            resources.ApplyResources(this.imgLstLarge, "imgLstLarge");
            this.imgLstLarge.TransparentColor = System.Drawing.Color.Transparent;
            // 
            // tableLayoutPanel1
            // 
            resources.ApplyResources(this.tableLayoutPanel1, "tableLayoutPanel1");
            this.tableLayoutPanel1.Controls.Add(this.splitFolder, 1, 1);
            this.tableLayoutPanel1.Controls.Add(this.dtpEnd, 3, 3);
            this.tableLayoutPanel1.Controls.Add(this.dtpStart, 1, 3);
            this.tableLayoutPanel1.Controls.Add(this.lblStart, 0, 3);
            this.tableLayoutPanel1.Controls.Add(this.label1, 2, 3);
            this.tableLayoutPanel1.Controls.Add(this.cmbServer, 1, 0);
            this.tableLayoutPanel1.Controls.Add(this.label2, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.label3, 0, 1);
            this.tableLayoutPanel1.Controls.Add(this.chkReadAll, 1, 2);
            this.tableLayoutPanel1.Controls.Add(this.btnUpdate, 4, 3);
            this.tableLayoutPanel1.Controls.Add(this.btnDownloadNewData, 4, 4);
            this.tableLayoutPanel1.Controls.Add(this.btnRefresh, 4, 0);
            this.tableLayoutPanel1.Controls.Add(this.btnDiagnostics, 5, 0);
            this.tableLayoutPanel1.Controls.Add(this.btnDownload, 5, 3);
            this.tableLayoutPanel1.Controls.Add(this.btnCancelDownload, 5, 4);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            // 
            // dtpEnd
            // 
            resources.ApplyResources(this.dtpEnd, "dtpEnd");
            this.dtpEnd.Format = System.Windows.Forms.DateTimePickerFormat.Short;
            this.dtpEnd.Name = "dtpEnd";
            // 
            // dtpStart
            // 
            resources.ApplyResources(this.dtpStart, "dtpStart");
            this.dtpStart.Format = System.Windows.Forms.DateTimePickerFormat.Short;
            this.dtpStart.Name = "dtpStart";
            // 
            // lblStart
            // 
            resources.ApplyResources(this.lblStart, "lblStart");
            this.lblStart.Name = "lblStart";
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // cmbServer
            // 
            resources.ApplyResources(this.cmbServer, "cmbServer");
            this.tableLayoutPanel1.SetColumnSpan(this.cmbServer, 3);
            this.cmbServer.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbServer.FormattingEnabled = true;
            this.cmbServer.Name = "cmbServer";
            this.cmbServer.SelectionChangeCommitted += new System.EventHandler(this.cmbServer_SelectionChangeCommitted);
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // chkReadAll
            // 
            resources.ApplyResources(this.chkReadAll, "chkReadAll");
            this.chkReadAll.Checked = true;
            this.chkReadAll.CheckState = System.Windows.Forms.CheckState.Checked;
            this.chkReadAll.Name = "chkReadAll";
            this.chkReadAll.UseVisualStyleBackColor = true;
            this.chkReadAll.CheckedChanged += new System.EventHandler(this.chkReadAll_CheckedChanged);
            // 
            // btnUpdate
            // 
            resources.ApplyResources(this.btnUpdate, "btnUpdate");
            this.btnUpdate.Name = "btnUpdate";
            this.btnUpdate.UseVisualStyleBackColor = true;
            // 
            // btnDownloadNewData
            // 
            resources.ApplyResources(this.btnDownloadNewData, "btnDownloadNewData");
            this.btnDownloadNewData.Name = "btnDownloadNewData";
            this.btnDownloadNewData.UseVisualStyleBackColor = true;
            this.btnDownloadNewData.Click += new System.EventHandler(this.btnDownloadNewData_Click);
            // 
            // btnRefresh
            // 
            resources.ApplyResources(this.btnRefresh, "btnRefresh");
            this.btnRefresh.Name = "btnRefresh";
            this.btnRefresh.UseVisualStyleBackColor = true;
            this.btnRefresh.Click += new System.EventHandler(this.btnRefresh_Click);
            // 
            // btnDiagnostics
            // 
            resources.ApplyResources(this.btnDiagnostics, "btnDiagnostics");
            this.btnDiagnostics.Name = "btnDiagnostics";
            this.btnDiagnostics.UseVisualStyleBackColor = true;
            this.btnDiagnostics.Click += new System.EventHandler(this.btnDiagnostics_Click);
            // 
            // btnDownload
            // 
            resources.ApplyResources(this.btnDownload, "btnDownload");
            this.btnDownload.Name = "btnDownload";
            this.btnDownload.UseVisualStyleBackColor = true;
            this.btnDownload.Click += new System.EventHandler(this.btnDownload_Click);
            // 
            // btnCancelDownload
            // 
            resources.ApplyResources(this.btnCancelDownload, "btnCancelDownload");
            this.btnCancelDownload.Name = "btnCancelDownload";
            this.btnCancelDownload.UseVisualStyleBackColor = true;
            this.btnCancelDownload.Click += new System.EventHandler(this.btnCancelDownload_Click);
            // 
            // statusStrip1
            // 
            resources.ApplyResources(this.statusStrip1, "statusStrip1");
            this.statusStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.lblStatus,
            this.prgStatus,
            this.lblStatusCaption});
            this.statusStrip1.Name = "statusStrip1";
            // 
            // lblStatus
            // 
            resources.ApplyResources(this.lblStatus, "lblStatus");
            this.lblStatus.Name = "lblStatus";
            // 
            // prgStatus
            // 
            resources.ApplyResources(this.prgStatus, "prgStatus");
            this.prgStatus.Name = "prgStatus";
            // 
            // lblStatusCaption
            // 
            resources.ApplyResources(this.lblStatusCaption, "lblStatusCaption");
            this.lblStatusCaption.Name = "lblStatusCaption";
            // 
            // FtpDownloadFrm
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.statusStrip1);
            this.Controls.Add(this.tableLayoutPanel1);
            this.Name = "FtpDownloadFrm";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.FtpDownloadFrm_FormClosing);
            this.Shown += new System.EventHandler(this.FtpDownloadFrm_Shown);
            this.splitFolder.Panel1.ResumeLayout(false);
            this.splitFolder.Panel2.ResumeLayout(false);
            this.splitFolder.ResumeLayout(false);
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            this.statusStrip1.ResumeLayout(false);
            this.statusStrip1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private System.Windows.Forms.DateTimePicker dtpEnd;
        private System.Windows.Forms.DateTimePicker dtpStart;
        private System.Windows.Forms.Label lblStart;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.ComboBox cmbServer;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.ListView lsvFileDetails;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Button btnUpdate;
        private System.Windows.Forms.Button btnDownload;
        private System.Windows.Forms.TreeView treeLoggerTypes;
        private System.Windows.Forms.SplitContainer splitFolder;
        private System.Windows.Forms.Button btnRefresh;
        private System.Windows.Forms.ImageList imgLstSmall;
        private System.Windows.Forms.ImageList imgLstLarge;
        private System.Windows.Forms.CheckBox chkReadAll;
        private System.Windows.Forms.Button btnDownloadNewData;
        private System.Windows.Forms.Button btnDiagnostics;
        private System.Windows.Forms.Button btnCancelDownload;
        private System.Windows.Forms.StatusStrip statusStrip1;
        private System.Windows.Forms.ToolStripStatusLabel lblStatus;
        private System.Windows.Forms.ToolStripProgressBar prgStatus;
        private System.Windows.Forms.ToolStripStatusLabel lblStatusCaption;
    }
}
