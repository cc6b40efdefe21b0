/*
 * Lets the user edit one ScaleAxis. The constructor copies the axis colour, scaling mode, stored
 * manual limits and threshold into the controls. ApplyChanges writes them back and raises
 * ScaleChanged when the mode or manual limits differ. The two change handlers keep the min, max
 * and threshold fields enabled only while their option is selected. The graph window is read only
 * for its zoom state, when fixed zero is applied.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Threading;
using System.Globalization;

namespace DalleRex.Graph
{
	/// <summary>
	/// Form to control axis properties.
	/// </summary>
	public class AxisControl : System.Windows.Forms.UserControl
	{
		private System.ComponentModel.Container components = null;
		private System.Windows.Forms.TextBox txtThreshold;
		private System.Windows.Forms.TextBox txtMax;
		private System.Windows.Forms.TextBox txtMin;
		private System.Windows.Forms.Label lblMax;
		private System.Windows.Forms.Label lblMin;
		private System.Windows.Forms.RadioButton rbtnManualScaling;
		private System.Windows.Forms.RadioButton rbtnFixedZero;
		private System.Windows.Forms.RadioButton rbtnAutoscale;
		private System.Windows.Forms.CheckBox chkThreshold;
        private Azuria.Controls.ColorPicker.ColorPicker cpAxis;
        private System.Windows.Forms.Label label2;
		/// <summary>
		/// Only ever set to true, by ApplyChanges; nothing here clears it, so after one change it
		/// stays true across later applies.
		/// </summary>
		public bool ScaleChanged;

        /// <summary>
        /// The axis being edited: read when the panel is built and written only by ApplyChanges.
        /// </summary>
        public ScaleAxis ScaleAxis;

		/// <summary>
		/// Consulted only for ZoomInMode, to pick between the two fixed-zero variants.
		/// </summary>
		private GraphWindow m_objGraphWindow;
		public AxisControl(ScaleAxis a_objScaleAxis, GraphWindow a_objGraphWindow)
		{
            // Makes resource lookup for this panel follow the formatting culture; it changes the
            // whole calling thread, not only this control.
            Thread.CurrentThread.CurrentUICulture = CultureInfo.CurrentCulture;

			this.ScaleAxis = a_objScaleAxis;
			m_objGraphWindow = a_objGraphWindow;

			InitializeComponent();
            
            this.cpAxis.Items = new Azuria.Controls.ColorPicker.KnownColorCollection(Azuria.Controls.ColorPicker.KnownColorFilter.System);

			// Must come after InitializeComponent, which leaves the colour list null; the known
			// colour list is filled first so that the current axis colour can be selected.
			this.cpAxis.SelectedColor = this.ScaleAxis.AxisColour;

			// FixedZero and FixedZeroZoom both map to the single fixed-zero button, which
			// ApplyChanges splits again by zoom state.
			this.rbtnAutoscale.Checked = (this.ScaleAxis.AxisScale == AxisScale.Auto);
			this.rbtnFixedZero.Checked = (this.ScaleAxis.AxisScale == AxisScale.FixedZero) || (this.ScaleAxis.AxisScale == AxisScale.FixedZeroZoom);
			this.rbtnManualScaling.Checked = (this.ScaleAxis.AxisScale == AxisScale.Manual);

			// The stored manual limits are shown even when manual scaling is off, so switching to
			// manual starts from the last values used.
			this.txtMin.Text = this.ScaleAxis.RestoreScaleMin.ToString();
			this.txtMax.Text = this.ScaleAxis.RestoreScaleMax.ToString();

			this.chkThreshold.Checked = this.ScaleAxis.ValueThreshold.Visible;
			this.txtThreshold.Text = this.ScaleAxis.ValueThreshold.Value.ToString();
			// The radio and check box handlers only fire on a change, so they are called directly
			// here to set which fields are enabled for the loaded state.
			ScalingChanged(this, null);
			chkThreshold_CheckedChanged(this, null);
		}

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

		/// <summary>
		/// Positions, sizes and texts come from the AxisControl resources through ApplyResources,
		/// keyed by each control's name string, so a renamed control needs matching resource keys.
		/// </summary>
		private void InitializeComponent()
		{
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AxisControl));
            this.txtThreshold = new System.Windows.Forms.TextBox();
            this.txtMax = new System.Windows.Forms.TextBox();
            this.txtMin = new System.Windows.Forms.TextBox();
            this.lblMax = new System.Windows.Forms.Label();
            this.lblMin = new System.Windows.Forms.Label();
            this.rbtnManualScaling = new System.Windows.Forms.RadioButton();
            this.rbtnFixedZero = new System.Windows.Forms.RadioButton();
            this.rbtnAutoscale = new System.Windows.Forms.RadioButton();
            this.chkThreshold = new System.Windows.Forms.CheckBox();
            this.cpAxis = new Azuria.Controls.ColorPicker.ColorPicker();
            this.label2 = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // txtThreshold
            // 
            this.txtThreshold.AccessibleDescription = null;
            this.txtThreshold.AccessibleName = null;
            resources.ApplyResources(this.txtThreshold, "txtThreshold");
            this.txtThreshold.BackgroundImage = null;
            this.txtThreshold.Font = null;
            this.txtThreshold.Name = "txtThreshold";
            // 
            // txtMax
            // 
            this.txtMax.AccessibleDescription = null;
            this.txtMax.AccessibleName = null;
            resources.ApplyResources(this.txtMax, "txtMax");
            this.txtMax.BackgroundImage = null;
            this.txtMax.Font = null;
            this.txtMax.Name = "txtMax";
            // 
            // txtMin
            // 
            this.txtMin.AccessibleDescription = null;
            this.txtMin.AccessibleName = null;
            resources.ApplyResources(this.txtMin, "txtMin");
            this.txtMin.BackgroundImage = null;
            this.txtMin.Font = null;
            this.txtMin.Name = "txtMin";
            // 
            // lblMax
            // 
            this.lblMax.AccessibleDescription = null;
            this.lblMax.AccessibleName = null;
            resources.ApplyResources(this.lblMax, "lblMax");
            this.lblMax.Font = null;
            this.lblMax.Name = "lblMax";
            // 
            // lblMin
            // 
            this.lblMin.AccessibleDescription = null;
            this.lblMin.AccessibleName = null;
            resources.ApplyResources(this.lblMin, "lblMin");
            this.lblMin.Font = null;
            this.lblMin.Name = "lblMin";
            // 
            // rbtnManualScaling
            // 
            this.rbtnManualScaling.AccessibleDescription = null;
            this.rbtnManualScaling.AccessibleName = null;
            resources.ApplyResources(this.rbtnManualScaling, "rbtnManualScaling");
            this.rbtnManualScaling.BackgroundImage = null;
            this.rbtnManualScaling.Font = null;
            this.rbtnManualScaling.Name = "rbtnManualScaling";
            this.rbtnManualScaling.CheckedChanged += new System.EventHandler(this.ScalingChanged);
            // 
            // rbtnFixedZero
            // 
            this.rbtnFixedZero.AccessibleDescription = null;
            this.rbtnFixedZero.AccessibleName = null;
            resources.ApplyResources(this.rbtnFixedZero, "rbtnFixedZero");
            this.rbtnFixedZero.BackgroundImage = null;
            this.rbtnFixedZero.Font = null;
            this.rbtnFixedZero.Name = "rbtnFixedZero";
            this.rbtnFixedZero.CheckedChanged += new System.EventHandler(this.ScalingChanged);
            // 
            // rbtnAutoscale
            // 
            this.rbtnAutoscale.AccessibleDescription = null;
            this.rbtnAutoscale.AccessibleName = null;
            resources.ApplyResources(this.rbtnAutoscale, "rbtnAutoscale");
            this.rbtnAutoscale.BackgroundImage = null;
            this.rbtnAutoscale.Checked = true;
            this.rbtnAutoscale.Font = null;
            this.rbtnAutoscale.Name = "rbtnAutoscale";
            this.rbtnAutoscale.TabStop = true;
            this.rbtnAutoscale.CheckedChanged += new System.EventHandler(this.ScalingChanged);
            // 
            // chkThreshold
            // 
            this.chkThreshold.AccessibleDescription = null;
            this.chkThreshold.AccessibleName = null;
            resources.ApplyResources(this.chkThreshold, "chkThreshold");
            this.chkThreshold.BackgroundImage = null;
            this.chkThreshold.Font = null;
            this.chkThreshold.Name = "chkThreshold";
            this.chkThreshold.CheckedChanged += new System.EventHandler(this.chkThreshold_CheckedChanged);
            // 
            // cpAxis
            // 
            this.cpAxis.AccessibleDescription = null;
            this.cpAxis.AccessibleName = null;
            resources.ApplyResources(this.cpAxis, "cpAxis");
            this.cpAxis.BackgroundImage = null;
            this.cpAxis.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
            this.cpAxis.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cpAxis.Font = null;
            this.cpAxis.Items = null;
            this.cpAxis.Name = "cpAxis";
            // 
            // label2
            // 
            this.label2.AccessibleDescription = null;
            this.label2.AccessibleName = null;
            resources.ApplyResources(this.label2, "label2");
            this.label2.Font = null;
            this.label2.Name = "label2";
            // 
            // AxisControl
            // 
            this.AccessibleDescription = null;
            this.AccessibleName = null;
            resources.ApplyResources(this, "$this");
            this.BackgroundImage = null;
            this.Controls.Add(this.cpAxis);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.txtThreshold);
            this.Controls.Add(this.txtMax);
            this.Controls.Add(this.txtMin);
            this.Controls.Add(this.lblMax);
            this.Controls.Add(this.lblMin);
            this.Controls.Add(this.rbtnManualScaling);
            this.Controls.Add(this.rbtnFixedZero);
            this.Controls.Add(this.rbtnAutoscale);
            this.Controls.Add(this.chkThreshold);
            this.Font = null;
            this.Name = "AxisControl";
            this.Load += new System.EventHandler(this.AxisControl_Load);
            this.ResumeLayout(false);
            this.PerformLayout();

		}

		//===============
		/// <summary>
		/// Applies the values of the controls to the axis
		/// </summary>
		//===============
		public void ApplyChanges()
		{
			//Apply properties

			this.ScaleAxis.AxisColour = this.cpAxis.SelectedColor;

			// True when the chosen button differs from the stored mode, or the stored mode is
			// Manual and a limit box differs. With Manual stored, max 100 and txtMax "120", this
			// is true. The && short-circuits, so the limit boxes are parsed here only when the
			// stored mode is Manual. A parse failure throws after the colour is already assigned.
			if ( (((this.ScaleAxis.AxisScale == AxisScale.Auto) && !this.rbtnAutoscale.Checked) ||
				(((this.ScaleAxis.AxisScale == AxisScale.FixedZero) || (this.ScaleAxis.AxisScale == AxisScale.FixedZeroZoom)) && !this.rbtnFixedZero.Checked) || 
				((this.ScaleAxis.AxisScale == AxisScale.Manual) && !this.rbtnManualScaling.Checked)) ||
				((this.ScaleAxis.AxisScale == AxisScale.Manual) && (this.ScaleAxis.RestoreScaleMax != Convert.ToDouble(this.txtMax.Text)) ||
				((this.ScaleAxis.AxisScale == AxisScale.Manual) && (this.ScaleAxis.RestoreScaleMin != Convert.ToDouble(this.txtMin.Text)))))
				this.ScaleChanged = true;

			// Tested in button order; the first checked button wins.
			if (rbtnAutoscale.Checked)
				this.ScaleAxis.AxisScale = AxisScale.Auto;
			else if (this.rbtnFixedZero.Checked)
			{
				// Fixed zero turns into its zoom variant while the graph window is zoomed in, so
				// the dialog only offers the plain choice.
				if (m_objGraphWindow.ZoomInMode)
					this.ScaleAxis.AxisScale = AxisScale.FixedZeroZoom;
				else
					this.ScaleAxis.AxisScale = AxisScale.FixedZero;
			}
			else if (this.rbtnManualScaling.Checked)
			{
				this.ScaleAxis.AxisScale = AxisScale.Manual;
				// Limits are written only in manual mode; in other modes the stored limits keep
				// their earlier values and edits to the boxes are dropped.
				this.ScaleAxis.RestoreScaleMin = Convert.ToDouble(this.txtMin.Text);
				this.ScaleAxis.RestoreScaleMax = Convert.ToDouble(this.txtMax.Text);
			}

			// The threshold text is parsed even when the threshold is unchecked, so invalid text
			// still throws.
			this.ScaleAxis.ValueThreshold.Visible = this.chkThreshold.Checked;
			this.ScaleAxis.ValueThreshold.Value = Convert.ToDouble(this.txtThreshold.Text);

		}

		/// <summary>
		/// Runs once, when the control first loads; later parent resizes are not followed.
		/// </summary>
		private void AxisControl_Load(object sender, System.EventArgs e)
		{
			// Fills the parent on load; a control with no parent at this point throws.
			this.Width = this.Parent.Width;
			this.Height = this.Parent.Height;
		}

		//===============
		/// <summary>
		/// Enables the minimum and maximum fields when manual scaling is selected
		/// </summary>
		//===============
		private void ScalingChanged(object sender, System.EventArgs e)
		{
			// All four are switched together, so the labels grey out along with their boxes.
			this.lblMin.Enabled = this.rbtnManualScaling.Checked;
			this.txtMin.Enabled = this.rbtnManualScaling.Checked;
			this.lblMax.Enabled = this.rbtnManualScaling.Checked;
			this.txtMax.Enabled = this.rbtnManualScaling.Checked;
		}

		//===============
		/// <summary>
		/// Enables the threshold field when the threshold is checked
		/// </summary>
		//===============
		private void chkThreshold_CheckedChanged(object sender, System.EventArgs e)
		{
			this.txtThreshold.Enabled = this.chkThreshold.Checked;
		}
	}
}
