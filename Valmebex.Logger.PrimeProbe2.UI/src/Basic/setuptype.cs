using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Valmebex.Logger.PrimeProbe2;


namespace Valmebex.Logger.PrimeProbe2.UI.Basic {
    /// <summary>
    /// class to represent a setup type for a PrimeProbe logger
    /// allows the user to choose whether the probe is to be used temporarily (for flow profiling), for a survey, or in a permanent installation.
    /// </summary>
    public class SetupType : UserControl {
        public enum SetupTypes {
            FlowProfiling,
            SurveyMode,
            Permanent
        }



        public delegate void TypeChangedHandler(SetupTypes type);
        
        /// <summary>
        /// delegate to handle a change in the setup type to suit a particular application
        /// </summary>
        public event TypeChangedHandler TypeChanged {
            // Delegate.Combine and Remove build a new delegate, so the lock keeps concurrent add
            // and remove from losing a subscriber.
            add { lock (this) h = (TypeChangedHandler)Delegate.Combine(h, value); }
            remove { lock (this) h = (TypeChangedHandler)Delegate.Remove(h, value); }
        }

        /// <summary>
        /// Must match the designer, which starts with radioPermanent checked, so SelectedType is
        /// right before any click.
        /// </summary>
        private SetupTypes selectedsetuptype = SetupTypes.Permanent;

        /// <summary>
        /// the setup type
        /// </summary>
        public SetupTypes SelectedType { get { return selectedsetuptype; } }
        private TypeChangedHandler h;

        /// <summary>
        /// creates a new setup type control displaying the choice
        /// </summary>
        public SetupType() {
            InitializeComponent();
            this.Dock = DockStyle.Fill;
        }


        /// <summary>
        /// to set the type of the logger to this setup type based upon the selection
        /// This involves setting the time constant, pipe diameter, skip/cut off thresholds and energy saving
        /// The Dirty state of the logger is left unchanged. This provides a starting position 
        /// If the starting position is incorrect, then the user still can change it without repercussions.
        /// </summary>
        /// <param name="primeProbe">the logger to set to the type</param>
        public void SetType(PrimeProbe2Logger primeProbe) {
            // Pipe diameter is cleared only for flow profiling; the other types keep the logger's
            // existing value. Firmware checks pick the defaults, e.g. survey on 3.31 or later gets
            // a time constant of 15, on 3.20 to 3.30 gets 40, and older gets 30.
            switch (selectedsetuptype) {
                case SetupType.SetupTypes.Permanent:
                    if (primeProbe.IsVersion3_20orGreater()) {
                        primeProbe.Properties.TimeConstant = 4;
                        primeProbe.Properties.SkipThreshold = 20;
                    } else {
                        primeProbe.Properties.TimeConstant = 30;
                        primeProbe.Properties.SkipThreshold = 50;
                    }
                    primeProbe.Properties.CutOffThreshold = 0.5;
                    primeProbe.Properties.EnergySaving = true;
                    break;
                case SetupType.SetupTypes.SurveyMode:
                    if (primeProbe.IsVersion3_20orGreater()) {
                        // The 3.31 check is reached only from inside the 3.20 branch, so it splits
                        // 3.20 and later into two ranges.
                        if (primeProbe.IsVersion3_31orGreater()) {
                            primeProbe.Properties.TimeConstant = 15;
                        } else {
                            primeProbe.Properties.TimeConstant = 40;
                        }
                    } else {
                        primeProbe.Properties.TimeConstant = 30;
                    }
                    primeProbe.Properties.SkipThreshold = 125;
                    primeProbe.Properties.CutOffThreshold = 0.5;
                    primeProbe.Properties.EnergySaving = true;
                    break;
                case SetupType.SetupTypes.FlowProfiling:
                    primeProbe.Properties.PipeDiameter = 0;
                    primeProbe.Properties.EnergySaving = false;
                    primeProbe.Properties.SkipThreshold = 125;
                    primeProbe.Properties.CutOffThreshold = 0.5;
                    if (primeProbe.IsVersion3_20orGreater()) {
                        primeProbe.Properties.TimeConstant = 4;
                    } else {
                        primeProbe.Properties.TimeConstant = 30;
                    }
                    break;
                default:
                    break;
            } //switch
        }//SetType
        
        /// <summary>
        /// This also runs when the button is being unchecked; the field is then left as it was, so
        /// subscribers can get the same type more than once for one switch.
        /// </summary>
        private void radioProfiling_CheckedChanged(object sender, EventArgs e) {
            if (radioProfiling.Checked == true) { //set profiling type
                selectedsetuptype = SetupTypes.FlowProfiling;
            }//if

            // Skipped when nobody has subscribed, since invoking a null delegate would throw.
            if (h != null) h(selectedsetuptype);
        }

        private void radioSurvey_CheckedChanged(object sender, EventArgs e) {
            if (radioSurvey.Checked == true) { //set survey type
                selectedsetuptype = SetupTypes.SurveyMode;
            }//if

            if (h != null) h(selectedsetuptype);
        }

        private void radioPermanent_CheckedChanged(object sender, EventArgs e) {
            if (radioPermanent.Checked == true) { //set permanent type
                selectedsetuptype = SetupTypes.Permanent;
            }//if

            if (h != null) h(selectedsetuptype);
        }


        #region Windows Form Designer generated code
        /// <summary>
        /// dispose of any resources
        /// </summary>
        protected override void Dispose(bool disposing) {
            if (disposing) {
                if (components != null) {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// initialise the components on the user control
        /// </summary>
        private void InitializeComponent() {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SetupType));
            this.radioProfiling = new System.Windows.Forms.RadioButton();
            this.radioSurvey = new System.Windows.Forms.RadioButton();
            this.radioPermanent = new System.Windows.Forms.RadioButton();
            this.pnlSetupType = new System.Windows.Forms.Panel();
            this.pnlSetupType.SuspendLayout();
            this.SuspendLayout();
            // 
            // radioProfiling
            // 
            this.radioProfiling.AccessibleDescription = null;
            this.radioProfiling.AccessibleName = null;
            resources.ApplyResources(this.radioProfiling, "radioProfiling");
            this.radioProfiling.BackgroundImage = null;
            this.radioProfiling.Font = null;
            this.radioProfiling.Name = "radioProfiling";
            this.radioProfiling.UseVisualStyleBackColor = true;
            this.radioProfiling.CheckedChanged += new System.EventHandler(this.radioProfiling_CheckedChanged);
            // 
            // radioSurvey
            // 
            this.radioSurvey.AccessibleDescription = null;
            this.radioSurvey.AccessibleName = null;
            resources.ApplyResources(this.radioSurvey, "radioSurvey");
            this.radioSurvey.BackgroundImage = null;
            this.radioSurvey.Font = null;
            this.radioSurvey.Name = "radioSurvey";
            this.radioSurvey.UseVisualStyleBackColor = true;
            this.radioSurvey.CheckedChanged += new System.EventHandler(this.radioSurvey_CheckedChanged);
            // 
            // radioPermanent
            // 
            this.radioPermanent.AccessibleDescription = null;
            this.radioPermanent.AccessibleName = null;
            resources.ApplyResources(this.radioPermanent, "radioPermanent");
            this.radioPermanent.BackgroundImage = null;
            this.radioPermanent.Checked = true;
            this.radioPermanent.Font = null;
            this.radioPermanent.Name = "radioPermanent";
            this.radioPermanent.TabStop = true;
            this.radioPermanent.UseVisualStyleBackColor = true;
            this.radioPermanent.CheckedChanged += new System.EventHandler(this.radioPermanent_CheckedChanged);
            // 
            // pnlSetupType
            // 
            this.pnlSetupType.AccessibleDescription = null;
            this.pnlSetupType.AccessibleName = null;
            resources.ApplyResources(this.pnlSetupType, "pnlSetupType");
            this.pnlSetupType.BackgroundImage = null;
            this.pnlSetupType.Controls.Add(this.radioProfiling);
            this.pnlSetupType.Controls.Add(this.radioPermanent);
            this.pnlSetupType.Controls.Add(this.radioSurvey);
            this.pnlSetupType.Font = null;
            this.pnlSetupType.Name = "pnlSetupType";
            // 
            // SetupType
            // 
            this.AccessibleDescription = null;
            this.AccessibleName = null;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackgroundImage = null;
            this.Controls.Add(this.pnlSetupType);
            this.Font = null;
            this.Name = "SetupType";
            this.pnlSetupType.ResumeLayout(false);
            this.pnlSetupType.PerformLayout();
            this.ResumeLayout(false);

        }
        private System.Windows.Forms.RadioButton radioProfiling;
        private System.Windows.Forms.RadioButton radioSurvey;
        private System.Windows.Forms.RadioButton radioPermanent;
        private System.Windows.Forms.Panel pnlSetupType;
        private IContainer components;
        #endregion
    }//SetupType
}//namespace Valmebex.Logger.PrimeProbe2.UI.Basic
