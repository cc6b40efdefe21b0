namespace Valmebex.Logger.DeltaSeries.UI
{
  partial class DeltaPropertiesPage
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

    #region Component Designer generated code

    /// <summary>
    /// Required method for Designer support.
    /// </summary>
    private void InitializeComponent()
    {
      this.components = new System.ComponentModel.Container();
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DeltaPropertiesPage));
      this.checkBox_ExportXiLogHostFormat = new System.Windows.Forms.CheckBox();
      this.textBox_ExportLocation = new System.Windows.Forms.TextBox();
      this.label_ExportLocation = new System.Windows.Forms.Label();
      this.button_Browse = new System.Windows.Forms.Button();
      this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
      this.checkBox_ExportAlarms = new System.Windows.Forms.CheckBox();
      this.textBox_AlarmLocation = new System.Windows.Forms.TextBox();
      this.checkBox_ExportCustomChannelNames = new System.Windows.Forms.CheckBox();
      this.label_AlarmLocation = new System.Windows.Forms.Label();
      this.button_BrowseAlarmLoc = new System.Windows.Forms.Button();
      this.button_OpenExportLocation = new System.Windows.Forms.Button();
      this.button_OpenAlarmLocation = new System.Windows.Forms.Button();
      this.tableLayoutPanel2 = new System.Windows.Forms.TableLayoutPanel();
      this.textBox_AlarmType = new System.Windows.Forms.TextBox();
      this.textBox_HighState = new System.Windows.Forms.TextBox();
      this.textBox_LowState = new System.Windows.Forms.TextBox();
      this.label_StateLow = new System.Windows.Forms.Label();
      this.label_StateHigh = new System.Windows.Forms.Label();
      this.label_DataType = new System.Windows.Forms.Label();
      this.comboBox_AlarmType = new System.Windows.Forms.ComboBox();
      this.label_AlarmType = new System.Windows.Forms.Label();
      this.button_ResetAlarmStrings = new System.Windows.Forms.Button();
      this.tableLayoutPanel3 = new System.Windows.Forms.TableLayoutPanel();
      this.groupBox1 = new System.Windows.Forms.GroupBox();
      this.groupBox2 = new System.Windows.Forms.GroupBox();
      this.errorProvider1 = new System.Windows.Forms.ErrorProvider(this.components);
      this.tableLayoutPanel1.SuspendLayout();
      this.tableLayoutPanel2.SuspendLayout();
      this.tableLayoutPanel3.SuspendLayout();
      this.groupBox1.SuspendLayout();
      this.groupBox2.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)(this.errorProvider1)).BeginInit();
      this.SuspendLayout();
      // 
      // checkBox_ExportXiLogHostFormat
      // 
      resources.ApplyResources(this.checkBox_ExportXiLogHostFormat, "checkBox_ExportXiLogHostFormat");
      this.checkBox_ExportXiLogHostFormat.Name = "checkBox_ExportXiLogHostFormat";
      this.checkBox_ExportXiLogHostFormat.UseVisualStyleBackColor = true;
      this.checkBox_ExportXiLogHostFormat.CheckedChanged += new System.EventHandler(this.checkBox_ExportXiLogHostFormat_CheckedChanged);
      // 
      // textBox_ExportLocation
      // 
      resources.ApplyResources(this.textBox_ExportLocation, "textBox_ExportLocation");
      this.textBox_ExportLocation.Name = "textBox_ExportLocation";
      this.textBox_ExportLocation.ReadOnly = true;
      // 
      // label_ExportLocation
      // 
      resources.ApplyResources(this.label_ExportLocation, "label_ExportLocation");
      this.label_ExportLocation.Name = "label_ExportLocation";
      // 
      // button_Browse
      // 
      resources.ApplyResources(this.button_Browse, "button_Browse");
      this.button_Browse.Name = "button_Browse";
      this.button_Browse.UseVisualStyleBackColor = true;
      this.button_Browse.Click += new System.EventHandler(this.button_Browse_Click);
      // 
      // tableLayoutPanel1
      // 
      resources.ApplyResources(this.tableLayoutPanel1, "tableLayoutPanel1");
      this.tableLayoutPanel1.Controls.Add(this.checkBox_ExportAlarms, 0, 2);
      this.tableLayoutPanel1.Controls.Add(this.textBox_AlarmLocation, 1, 3);
      this.tableLayoutPanel1.Controls.Add(this.button_Browse, 2, 0);
      this.tableLayoutPanel1.Controls.Add(this.textBox_ExportLocation, 1, 0);
      this.tableLayoutPanel1.Controls.Add(this.label_ExportLocation, 0, 0);
      this.tableLayoutPanel1.Controls.Add(this.checkBox_ExportCustomChannelNames, 0, 1);
      this.tableLayoutPanel1.Controls.Add(this.label_AlarmLocation, 0, 3);
      this.tableLayoutPanel1.Controls.Add(this.button_BrowseAlarmLoc, 2, 3);
      this.tableLayoutPanel1.Controls.Add(this.button_OpenExportLocation, 3, 0);
      this.tableLayoutPanel1.Controls.Add(this.button_OpenAlarmLocation, 3, 3);
      this.tableLayoutPanel1.Name = "tableLayoutPanel1";
      // 
      // checkBox_ExportAlarms
      // 
      resources.ApplyResources(this.checkBox_ExportAlarms, "checkBox_ExportAlarms");
      this.tableLayoutPanel1.SetColumnSpan(this.checkBox_ExportAlarms, 3);
      this.checkBox_ExportAlarms.Name = "checkBox_ExportAlarms";
      this.checkBox_ExportAlarms.UseVisualStyleBackColor = true;
      this.checkBox_ExportAlarms.CheckedChanged += new System.EventHandler(this.checkBox_ExportAlarms_CheckedChanged);
      // 
      // textBox_AlarmLocation
      // 
      resources.ApplyResources(this.textBox_AlarmLocation, "textBox_AlarmLocation");
      this.textBox_AlarmLocation.Name = "textBox_AlarmLocation";
      this.textBox_AlarmLocation.ReadOnly = true;
      // 
      // checkBox_ExportCustomChannelNames
      // 
      resources.ApplyResources(this.checkBox_ExportCustomChannelNames, "checkBox_ExportCustomChannelNames");
      this.tableLayoutPanel1.SetColumnSpan(this.checkBox_ExportCustomChannelNames, 3);
      this.checkBox_ExportCustomChannelNames.Name = "checkBox_ExportCustomChannelNames";
      this.checkBox_ExportCustomChannelNames.UseVisualStyleBackColor = true;
      // 
      // label_AlarmLocation
      // 
      resources.ApplyResources(this.label_AlarmLocation, "label_AlarmLocation");
      this.label_AlarmLocation.Name = "label_AlarmLocation";
      // 
      // button_BrowseAlarmLoc
      // 
      resources.ApplyResources(this.button_BrowseAlarmLoc, "button_BrowseAlarmLoc");
      this.button_BrowseAlarmLoc.Name = "button_BrowseAlarmLoc";
      this.button_BrowseAlarmLoc.UseVisualStyleBackColor = true;
      this.button_BrowseAlarmLoc.Click += new System.EventHandler(this.button_BrowseAlarmLoc_Click);
      // 
      // button_OpenExportLocation
      // 
      resources.ApplyResources(this.button_OpenExportLocation, "button_OpenExportLocation");
      this.button_OpenExportLocation.Name = "button_OpenExportLocation";
      this.button_OpenExportLocation.UseVisualStyleBackColor = true;
      this.button_OpenExportLocation.Click += new System.EventHandler(this.button_OpenExportLocation_Click);
      // 
      // button_OpenAlarmLocation
      // 
      resources.ApplyResources(this.button_OpenAlarmLocation, "button_OpenAlarmLocation");
      this.button_OpenAlarmLocation.Name = "button_OpenAlarmLocation";
      this.button_OpenAlarmLocation.UseVisualStyleBackColor = true;
      this.button_OpenAlarmLocation.Click += new System.EventHandler(this.button_OpenAlarmLocation_Click);
      // 
      // tableLayoutPanel2
      // 
      resources.ApplyResources(this.tableLayoutPanel2, "tableLayoutPanel2");
      this.tableLayoutPanel2.Controls.Add(this.textBox_AlarmType, 1, 0);
      this.tableLayoutPanel2.Controls.Add(this.textBox_HighState, 1, 1);
      this.tableLayoutPanel2.Controls.Add(this.textBox_LowState, 1, 2);
      this.tableLayoutPanel2.Controls.Add(this.label_StateLow, 0, 1);
      this.tableLayoutPanel2.Controls.Add(this.label_StateHigh, 0, 2);
      this.tableLayoutPanel2.Controls.Add(this.label_DataType, 0, 0);
      this.tableLayoutPanel2.Name = "tableLayoutPanel2";
      // 
      // textBox_AlarmType
      // 
      resources.ApplyResources(this.textBox_AlarmType, "textBox_AlarmType");
      this.textBox_AlarmType.Name = "textBox_AlarmType";
      this.textBox_AlarmType.TextChanged += new System.EventHandler(this.textBox_AlarmType_TextChanged);
      // 
      // textBox_HighState
      // 
      resources.ApplyResources(this.textBox_HighState, "textBox_HighState");
      this.textBox_HighState.Name = "textBox_HighState";
      this.textBox_HighState.TextChanged += new System.EventHandler(this.textBox_HighState_TextChanged);
      // 
      // textBox_LowState
      // 
      resources.ApplyResources(this.textBox_LowState, "textBox_LowState");
      this.textBox_LowState.Name = "textBox_LowState";
      this.textBox_LowState.TextChanged += new System.EventHandler(this.textBox_LowState_TextChanged);
      // 
      // label_StateLow
      // 
      resources.ApplyResources(this.label_StateLow, "label_StateLow");
      this.label_StateLow.Name = "label_StateLow";
      // 
      // label_StateHigh
      // 
      resources.ApplyResources(this.label_StateHigh, "label_StateHigh");
      this.label_StateHigh.Name = "label_StateHigh";
      // 
      // label_DataType
      // 
      resources.ApplyResources(this.label_DataType, "label_DataType");
      this.label_DataType.Name = "label_DataType";
      // 
      // comboBox_AlarmType
      // 
      resources.ApplyResources(this.comboBox_AlarmType, "comboBox_AlarmType");
      this.comboBox_AlarmType.DisplayMember = "DefaultAlarmTypeText";
      this.comboBox_AlarmType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      this.comboBox_AlarmType.FormattingEnabled = true;
      this.comboBox_AlarmType.Name = "comboBox_AlarmType";
      this.comboBox_AlarmType.SelectedIndexChanged += new System.EventHandler(this.comboBox_AlarmType_SelectedIndexChanged);
      // 
      // label_AlarmType
      // 
      resources.ApplyResources(this.label_AlarmType, "label_AlarmType");
      this.label_AlarmType.Name = "label_AlarmType";
      // 
      // button_ResetAlarmStrings
      // 
      resources.ApplyResources(this.button_ResetAlarmStrings, "button_ResetAlarmStrings");
      this.button_ResetAlarmStrings.Name = "button_ResetAlarmStrings";
      this.button_ResetAlarmStrings.UseVisualStyleBackColor = true;
      this.button_ResetAlarmStrings.Click += new System.EventHandler(this.button_ResetAlarmStrings_Click);
      // 
      // tableLayoutPanel3
      // 
      resources.ApplyResources(this.tableLayoutPanel3, "tableLayoutPanel3");
      this.tableLayoutPanel3.Controls.Add(this.label_AlarmType, 0, 0);
      this.tableLayoutPanel3.Controls.Add(this.comboBox_AlarmType, 1, 0);
      this.tableLayoutPanel3.Name = "tableLayoutPanel3";
      // 
      // groupBox1
      // 
      resources.ApplyResources(this.groupBox1, "groupBox1");
      this.groupBox1.Controls.Add(this.checkBox_ExportXiLogHostFormat);
      this.groupBox1.Controls.Add(this.tableLayoutPanel1);
      this.groupBox1.Name = "groupBox1";
      this.groupBox1.TabStop = false;
      // 
      // groupBox2
      // 
      resources.ApplyResources(this.groupBox2, "groupBox2");
      this.groupBox2.Controls.Add(this.tableLayoutPanel3);
      this.groupBox2.Controls.Add(this.tableLayoutPanel2);
      this.groupBox2.Controls.Add(this.button_ResetAlarmStrings);
      this.groupBox2.Name = "groupBox2";
      this.groupBox2.TabStop = false;
      // 
      // errorProvider1
      // 
      this.errorProvider1.ContainerControl = this;
      // 
      // DeltaPropertiesPage
      // 
      resources.ApplyResources(this, "$this");
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.Controls.Add(this.groupBox2);
      this.Controls.Add(this.groupBox1);
      this.Name = "DeltaPropertiesPage";
      this.Load += new System.EventHandler(this.DeltaPropertiesPage_Load);
      this.tableLayoutPanel1.ResumeLayout(false);
      this.tableLayoutPanel1.PerformLayout();
      this.tableLayoutPanel2.ResumeLayout(false);
      this.tableLayoutPanel2.PerformLayout();
      this.tableLayoutPanel3.ResumeLayout(false);
      this.tableLayoutPanel3.PerformLayout();
      this.groupBox1.ResumeLayout(false);
      this.groupBox1.PerformLayout();
      this.groupBox2.ResumeLayout(false);
      ((System.ComponentModel.ISupportInitialize)(this.errorProvider1)).EndInit();
      this.ResumeLayout(false);
    }

    #endregion

    private System.Windows.Forms.CheckBox checkBox_ExportXiLogHostFormat;
    private System.Windows.Forms.TextBox textBox_ExportLocation;
    private System.Windows.Forms.Label label_ExportLocation;
    private System.Windows.Forms.Button button_Browse;
    private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
    private System.Windows.Forms.CheckBox checkBox_ExportCustomChannelNames;
    private System.Windows.Forms.Label label_AlarmLocation;
    private System.Windows.Forms.TextBox textBox_AlarmLocation;
    private System.Windows.Forms.Button button_BrowseAlarmLoc;
    private System.Windows.Forms.CheckBox checkBox_ExportAlarms;
    private System.Windows.Forms.Button button_OpenExportLocation;
    private System.Windows.Forms.Button button_OpenAlarmLocation;
    private System.Windows.Forms.TableLayoutPanel tableLayoutPanel2;
    private System.Windows.Forms.TextBox textBox_AlarmType;
    private System.Windows.Forms.TextBox textBox_HighState;
    private System.Windows.Forms.TextBox textBox_LowState;
    private System.Windows.Forms.Label label_StateLow;
    private System.Windows.Forms.Label label_StateHigh;
    private System.Windows.Forms.Label label_DataType;
    private System.Windows.Forms.ComboBox comboBox_AlarmType;
    private System.Windows.Forms.Label label_AlarmType;
    private System.Windows.Forms.Button button_ResetAlarmStrings;
    private System.Windows.Forms.TableLayoutPanel tableLayoutPanel3;
    private System.Windows.Forms.GroupBox groupBox1;
    private System.Windows.Forms.GroupBox groupBox2;
    private System.Windows.Forms.ErrorProvider errorProvider1;
  }
}
