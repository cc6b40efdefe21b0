/*
 * Shows one event configuration as read-only report fields. The constructor fills the
 * designer-built boxes with the event type, the thresholds and deadband (two decimals) and the
 * alarm flag. It then asks the event for extra label/value pairs and adds one row per pair through
 * AddCustomTextBox. Custom rows are stacked below the designer rows, and two lists keep them in
 * the order added.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Valmebex.Utilities;

using DalleRex.CommonData;
using DalleRex.DataBaseLibrary;
using DalleRex.PlugIn;

namespace DalleRex.Reporting
{
	/// <summary>
	/// Displays information from an EventConfig object in a manner suitable for a report.
	/// </summary>
	public class EventDetailsControl : System.Windows.Forms.UserControl
	{
		public static Valmebex.Utilities.ResourceManagerEx		resourceManager = new ResourceManagerEx("DalleRex.Reporting.Language", System.Reflection.Assembly.GetExecutingAssembly());

		public System.Windows.Forms.GroupBox grpEventDetails;
		public System.Windows.Forms.TextBox txtLowThreshold;
		public System.Windows.Forms.Label lblLowThreshold;
		public System.Windows.Forms.TextBox txtHighThreshold;
		public System.Windows.Forms.Label lblHighThreshold;
		public System.Windows.Forms.TextBox txtType;
		public System.Windows.Forms.Label lblType;
		public System.Windows.Forms.TextBox txtDeadband;
		public System.Windows.Forms.CheckBox chkAlarm;
		public System.Windows.Forms.Label lblDeadband;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// Custom labels and text boxes, in creation order. After each add, their counts set the
		/// new row's vertical position.
		/// </summary>
		public ArrayList m_arCustomLabels = new ArrayList();
		public ArrayList m_arCustomTextBoxes = new ArrayList();

		public EventDetailsControl(IPlugBI objSourcePlugIn, EventConfig objEventConfig)
			: base()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();

			// This sets the user control's own caption from the language resources, not the group
			// box's caption.
			Text = resourceManager.GetString("srEventDetails");
			this.txtType.Text = objEventConfig.EventType.ToString();
			this.txtHighThreshold.Text = objEventConfig.HighThreshold.ToString("F2");
			this.txtLowThreshold.Text = objEventConfig.LowThreshold.ToString("F2");
			this.txtDeadband.Text = objEventConfig.Deadband.ToString("F2");
			this.chkAlarm.Checked = objEventConfig.Alarm;

			ArrayList arInput = new ArrayList();
			// The entries are read only when the call returns true. They are taken as pairs: the
			// even index is the label text and the next index is its value.
			if (objEventConfig.GetCustomEventInfo("getreportcontrols", ref arInput))
			{
				for (int arIdex = 0; arIdex < arInput.Count; arIdex += 2)
				{
					string strName = "";
					// Control names keep only the letters of the label. For example, "Max Rate
					// (2)" gives "MaxRate", so the controls are named "lblMaxRate" and
					// "txtMaxRate".
					for (int strIndex = 0; strIndex < ((string)arInput[arIdex]).Length; strIndex++)
					{
						if (Char.IsLetter((string)arInput[arIdex], strIndex))
							strName += ((string)arInput[arIdex])[strIndex];
					}

					AddCustomTextBox(
						"lbl" + strName,
						(string)arInput[arIdex],
						"txt" + strName,
						(string)arInput[arIdex + 1]);
				}
			}
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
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

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(EventDetailsControl));
			this.grpEventDetails = new System.Windows.Forms.GroupBox();
			this.chkAlarm = new System.Windows.Forms.CheckBox();
			this.txtDeadband = new System.Windows.Forms.TextBox();
			this.lblDeadband = new System.Windows.Forms.Label();
			this.txtLowThreshold = new System.Windows.Forms.TextBox();
			this.lblLowThreshold = new System.Windows.Forms.Label();
			this.txtHighThreshold = new System.Windows.Forms.TextBox();
			this.lblHighThreshold = new System.Windows.Forms.Label();
			this.txtType = new System.Windows.Forms.TextBox();
			this.lblType = new System.Windows.Forms.Label();
			this.grpEventDetails.SuspendLayout();
			this.SuspendLayout();
			// 
			// grpEventDetails
			// 
			this.grpEventDetails.AccessibleDescription = null;
			this.grpEventDetails.AccessibleName = null;
			resources.ApplyResources(this.grpEventDetails, "grpEventDetails");
			this.grpEventDetails.BackgroundImage = null;
			this.grpEventDetails.Controls.Add(this.chkAlarm);
			this.grpEventDetails.Controls.Add(this.txtDeadband);
			this.grpEventDetails.Controls.Add(this.lblDeadband);
			this.grpEventDetails.Controls.Add(this.txtLowThreshold);
			this.grpEventDetails.Controls.Add(this.lblLowThreshold);
			this.grpEventDetails.Controls.Add(this.txtHighThreshold);
			this.grpEventDetails.Controls.Add(this.lblHighThreshold);
			this.grpEventDetails.Controls.Add(this.txtType);
			this.grpEventDetails.Controls.Add(this.lblType);
			this.grpEventDetails.Font = null;
			this.grpEventDetails.Name = "grpEventDetails";
			this.grpEventDetails.TabStop = false;
			// 
			// chkAlarm
			// 
			this.chkAlarm.AccessibleDescription = null;
			this.chkAlarm.AccessibleName = null;
			resources.ApplyResources(this.chkAlarm, "chkAlarm");
			this.chkAlarm.BackgroundImage = null;
			this.chkAlarm.Font = null;
			this.chkAlarm.Name = "chkAlarm";
			// 
			// txtDeadband
			// 
			this.txtDeadband.AccessibleDescription = null;
			this.txtDeadband.AccessibleName = null;
			resources.ApplyResources(this.txtDeadband, "txtDeadband");
			this.txtDeadband.BackgroundImage = null;
			this.txtDeadband.Font = null;
			this.txtDeadband.Name = "txtDeadband";
			this.txtDeadband.ReadOnly = true;
			// 
			// lblDeadband
			// 
			this.lblDeadband.AccessibleDescription = null;
			this.lblDeadband.AccessibleName = null;
			resources.ApplyResources(this.lblDeadband, "lblDeadband");
			this.lblDeadband.Font = null;
			this.lblDeadband.Name = "lblDeadband";
			// 
			// txtLowThreshold
			// 
			this.txtLowThreshold.AccessibleDescription = null;
			this.txtLowThreshold.AccessibleName = null;
			resources.ApplyResources(this.txtLowThreshold, "txtLowThreshold");
			this.txtLowThreshold.BackgroundImage = null;
			this.txtLowThreshold.Font = null;
			this.txtLowThreshold.Name = "txtLowThreshold";
			this.txtLowThreshold.ReadOnly = true;
			// 
			// lblLowThreshold
			// 
			this.lblLowThreshold.AccessibleDescription = null;
			this.lblLowThreshold.AccessibleName = null;
			resources.ApplyResources(this.lblLowThreshold, "lblLowThreshold");
			this.lblLowThreshold.Font = null;
			this.lblLowThreshold.Name = "lblLowThreshold";
			// 
			// txtHighThreshold
			// 
			this.txtHighThreshold.AccessibleDescription = null;
			this.txtHighThreshold.AccessibleName = null;
			resources.ApplyResources(this.txtHighThreshold, "txtHighThreshold");
			this.txtHighThreshold.BackgroundImage = null;
			this.txtHighThreshold.Font = null;
			this.txtHighThreshold.Name = "txtHighThreshold";
			this.txtHighThreshold.ReadOnly = true;
			// 
			// lblHighThreshold
			// 
			this.lblHighThreshold.AccessibleDescription = null;
			this.lblHighThreshold.AccessibleName = null;
			resources.ApplyResources(this.lblHighThreshold, "lblHighThreshold");
			this.lblHighThreshold.Font = null;
			this.lblHighThreshold.Name = "lblHighThreshold";
			// 
			// txtType
			// 
			this.txtType.AccessibleDescription = null;
			this.txtType.AccessibleName = null;
			resources.ApplyResources(this.txtType, "txtType");
			this.txtType.BackgroundImage = null;
			this.txtType.Font = null;
			this.txtType.Name = "txtType";
			this.txtType.ReadOnly = true;
			// 
			// lblType
			// 
			this.lblType.AccessibleDescription = null;
			this.lblType.AccessibleName = null;
			resources.ApplyResources(this.lblType, "lblType");
			this.lblType.Font = null;
			this.lblType.Name = "lblType";
			// 
			// EventDetailsControl
			// 
			this.AccessibleDescription = null;
			this.AccessibleName = null;
			resources.ApplyResources(this, "$this");
			this.BackgroundImage = null;
			this.Controls.Add(this.grpEventDetails);
			this.Font = null;
			this.Name = "EventDetailsControl";
			this.grpEventDetails.ResumeLayout(false);
			this.grpEventDetails.PerformLayout();
			this.ResumeLayout(false);
		}
		#endregion

		public void AddCustomTextBox(string strLabelID, string strLabel, string strTextBoxID, string strValue)
		{
			TextBox txtSource = this.txtDeadband;
			Label lblSource = this.lblDeadband;
			// This is the distance from the deadband box's bottom to the alarm checkbox's bottom.
			// It is added to every custom row's top, so all rows are shifted down by that gap.
			int iBottom = this.chkAlarm.Bottom - this.txtDeadband.Bottom;

			TextBox txtCustom = new TextBox();
			m_arCustomTextBoxes.Add(txtCustom);

			this.grpEventDetails.Controls.Add(txtCustom);
			txtCustom.Anchor = ((System.Windows.Forms.AnchorStyles) (AnchorStyles.Left | AnchorStyles.Right | AnchorStyles.Top));
			// The count is read after the Add, so it is 1-based. With a 20-pixel box, the first
			// row sits 24 pixels plus iBottom below the deadband box's top, and the second sits 48
			// pixels plus iBottom below it.
			txtCustom.Location =
				new System.Drawing.Point(
					txtSource.Left,
					txtSource.Top + (txtSource.Height + 4) * m_arCustomTextBoxes.Count + iBottom);
			txtCustom.Name = strTextBoxID;
			txtCustom.ReadOnly = true;
			txtCustom.Size = txtSource.Size;
			// Each new custom box takes the next tab stop after the deadband box.
			txtCustom.TabIndex = txtSource.TabIndex + this.m_arCustomTextBoxes.Count;
			txtCustom.Text = strValue;

			Label lblCustom = new Label();
			this.grpEventDetails.Controls.Add(lblCustom);
			m_arCustomLabels.Add(lblCustom);
			// Labels step by the text boxes' row step, with the same 1-based count.
			lblCustom.Location =
				new System.Drawing.Point(
					lblSource.Left,
					lblSource.Top + (txtSource.Height + 4) * this.m_arCustomLabels.Count + iBottom);
			lblCustom.Name = strLabelID;
			lblCustom.Size = lblSource.Size;
			lblCustom.Width += 50;
			lblCustom.TabIndex = 3;
			lblCustom.Text = strLabel;
		}
	}
}
