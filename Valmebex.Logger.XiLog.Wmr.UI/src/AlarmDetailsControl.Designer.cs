namespace Valmebex.Logger.XiLog.Wmr.UI
{
    partial class AlarmDetailsControl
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
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AlarmDetailsControl));
            this.ckbChangeValue = new System.Windows.Forms.CheckBox();
            this.lblCableCutAlarmTriger = new System.Windows.Forms.Label();
            this.rbuttonHigh = new System.Windows.Forms.RadioButton();
            this.rButtonLow = new System.Windows.Forms.RadioButton();
            this.btnSetDefaults = new System.Windows.Forms.Button();
            this.pnlAlarmSettings = new System.Windows.Forms.Panel();
            this.alarmTextControl1 = new Valmebex.Logger.XiLog.Wmr.UI.AlarmTextControl();
            this.pnlAlarmSettings.SuspendLayout();
            this.SuspendLayout();
            // 
            // ckbChangeValue
            // 
            resources.ApplyResources(this.ckbChangeValue, "ckbChangeValue");
            this.ckbChangeValue.Name = "ckbChangeValue";
            this.ckbChangeValue.UseVisualStyleBackColor = true;
            this.ckbChangeValue.CheckedChanged += new System.EventHandler(this.ckbChangeValue_CheckedChanged);
            // 
            // lblCableCutAlarmTriger
            // 
            resources.ApplyResources(this.lblCableCutAlarmTriger, "lblCableCutAlarmTriger");
            this.lblCableCutAlarmTriger.Name = "lblCableCutAlarmTriger";
            // 
            // rbuttonHigh
            // 
            resources.ApplyResources(this.rbuttonHigh, "rbuttonHigh");
            this.rbuttonHigh.Name = "rbuttonHigh";
            this.rbuttonHigh.TabStop = true;
            this.rbuttonHigh.UseVisualStyleBackColor = true;
            this.rbuttonHigh.CheckedChanged += new System.EventHandler(this.rbuttonHigh_CheckedChanged);
            // 
            // rButtonLow
            // 
            resources.ApplyResources(this.rButtonLow, "rButtonLow");
            this.rButtonLow.Name = "rButtonLow";
            this.rButtonLow.TabStop = true;
            this.rButtonLow.UseVisualStyleBackColor = true;
            // 
            // btnSetDefaults
            // 
            resources.ApplyResources(this.btnSetDefaults, "btnSetDefaults");
            this.btnSetDefaults.Name = "btnSetDefaults";
            this.btnSetDefaults.UseVisualStyleBackColor = true;
            this.btnSetDefaults.Click += new System.EventHandler(this.btnSetDefaults_Click);
            // 
            // pnlAlarmSettings
            // 
            this.pnlAlarmSettings.Controls.Add(this.btnSetDefaults);
            this.pnlAlarmSettings.Controls.Add(this.rButtonLow);
            this.pnlAlarmSettings.Controls.Add(this.rbuttonHigh);
            this.pnlAlarmSettings.Controls.Add(this.lblCableCutAlarmTriger);
            this.pnlAlarmSettings.Controls.Add(this.alarmTextControl1);
            resources.ApplyResources(this.pnlAlarmSettings, "pnlAlarmSettings");
            this.pnlAlarmSettings.Name = "pnlAlarmSettings";
            // 
            // alarmTextControl1
            // 
            this.alarmTextControl1.CableCutAlarmText = "";
            this.alarmTextControl1.CommisionModeAlarmText = "";
            this.alarmTextControl1.DoorAlarmText = "";
            resources.ApplyResources(this.alarmTextControl1, "alarmTextControl1");
            this.alarmTextControl1.Name = "alarmTextControl1";
            // 
            // AlarmDetailsControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.pnlAlarmSettings);
            this.Controls.Add(this.ckbChangeValue);
            this.Name = "AlarmDetailsControl";
            this.pnlAlarmSettings.ResumeLayout(false);
            this.pnlAlarmSettings.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.CheckBox ckbChangeValue;
        private System.Windows.Forms.Label lblCableCutAlarmTriger;
        private System.Windows.Forms.RadioButton rbuttonHigh;
        private System.Windows.Forms.RadioButton rButtonLow;
        private System.Windows.Forms.Button btnSetDefaults;
        private System.Windows.Forms.Panel pnlAlarmSettings;
        private Valmebex.Logger.XiLog.Wmr.UI.AlarmTextControl alarmTextControl1;
    }
}
