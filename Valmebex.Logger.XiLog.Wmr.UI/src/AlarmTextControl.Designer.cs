namespace Valmebex.Logger.XiLog.Wmr.UI
{
    partial class AlarmTextControl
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AlarmTextControl));
            this.tbCommisModeAlarmText = new System.Windows.Forms.TextBox();
            this.label3 = new System.Windows.Forms.Label();
            this.tbDoorAlarmText = new System.Windows.Forms.TextBox();
            this.label2 = new System.Windows.Forms.Label();
            this.tbCableCutAlarmText = new System.Windows.Forms.TextBox();
            this.label1 = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // tbCommisModeAlarmText
            // 
            resources.ApplyResources(this.tbCommisModeAlarmText, "tbCommisModeAlarmText");
            this.tbCommisModeAlarmText.Name = "tbCommisModeAlarmText";
            this.tbCommisModeAlarmText.TextChanged += new System.EventHandler(this.tbCommisModeAlarmText_TextChanged);
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // tbDoorAlarmText
            // 
            resources.ApplyResources(this.tbDoorAlarmText, "tbDoorAlarmText");
            this.tbDoorAlarmText.Name = "tbDoorAlarmText";
            this.tbDoorAlarmText.TextChanged += new System.EventHandler(this.tbDoorAlarmText_TextChanged);
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // tbCableCutAlarmText
            // 
            resources.ApplyResources(this.tbCableCutAlarmText, "tbCableCutAlarmText");
            this.tbCableCutAlarmText.Name = "tbCableCutAlarmText";
            this.tbCableCutAlarmText.TextChanged += new System.EventHandler(this.tbCableCutAlarmText_TextChanged);
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // AlarmTextControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.tbCommisModeAlarmText);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.tbDoorAlarmText);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.tbCableCutAlarmText);
            this.Controls.Add(this.label1);
            this.Name = "AlarmTextControl";
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.TextBox tbCommisModeAlarmText;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.TextBox tbDoorAlarmText;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.TextBox tbCableCutAlarmText;
        private System.Windows.Forms.Label label1;
    }
}
