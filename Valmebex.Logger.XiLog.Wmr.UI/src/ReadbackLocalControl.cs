/*
 * Presents a choice between reading back all data and reading a date range, with the range held in
 * two date pickers. The constructor seeds the range and the end picker's change handler keeps the
 * start picker's upper limit one day behind the end. The two radio handlers enable or disable the
 * pickers and labels together. Callers read ReadAll first and, when it is false, call
 * GetStartEndDate to get a checked range.
 */
using System;
using System.Drawing;
using System.Reflection;
using System.ComponentModel;
using System.Windows.Forms;
using System.Resources;


namespace Valmebex.Logger.XiLog.Wmr.UI
{
	/// <summary>
	/// Summary description for ReadbackLocalControl.
	/// </summary>
	public class ReadbackLocalControl : System.Windows.Forms.UserControl
	{
		/// <summary>
		/// True when the read-everything option is selected, in which case the date pickers are
		/// disabled and their values are not meant to be used.
		/// </summary>
		public bool ReadAll
		{
			get
			{
				return this.radioReadAll.Checked;
			}
		}


		private static ResourceManager resourceManager = new ResourceManager("XiLog.Wmr.UI.Languages.Language", Assembly.GetExecutingAssembly());

		#region Variables

		private System.ComponentModel.Container components = null;
		private System.Windows.Forms.Label m_lblStartDate;
		private System.Windows.Forms.Label m_lblEndDate;
		private System.Windows.Forms.DateTimePicker m_dtpEndDate;
		private System.Windows.Forms.RadioButton radioReadAll;
		private System.Windows.Forms.RadioButton radioSelectedData;
		private System.Windows.Forms.DateTimePicker m_dtpStartDate;

		#endregion

		#region Init

		public ReadbackLocalControl()
		{
			InitializeComponent();
			// Example: if now is day D at 14:00, the end is day D-1 at 14:00 and is also its own
			// maximum, the start is one calendar month earlier, and the start cannot go past day
			// D-2. InitializeComponent must run first because it creates both pickers.
			this.m_dtpEndDate.Value = System.DateTime.Now.AddDays(-1);
			this.m_dtpEndDate.MaxDate = this.m_dtpEndDate.Value;
			this.m_dtpStartDate.Value = this.m_dtpEndDate.Value.AddMonths(-1);		
			this.m_dtpStartDate.MaxDate = this.m_dtpEndDate.Value.AddDays(-1);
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

		#endregion

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ReadbackLocalControl));
            this.m_lblStartDate = new System.Windows.Forms.Label();
            this.m_lblEndDate = new System.Windows.Forms.Label();
            this.m_dtpStartDate = new System.Windows.Forms.DateTimePicker();
            this.m_dtpEndDate = new System.Windows.Forms.DateTimePicker();
            this.radioReadAll = new System.Windows.Forms.RadioButton();
            this.radioSelectedData = new System.Windows.Forms.RadioButton();
            this.SuspendLayout();
            // 
            // m_lblStartDate
            // 
            this.m_lblStartDate.AccessibleDescription = null;
            this.m_lblStartDate.AccessibleName = null;
            resources.ApplyResources(this.m_lblStartDate, "m_lblStartDate");
            this.m_lblStartDate.Font = null;
            this.m_lblStartDate.Name = "m_lblStartDate";
            // 
            // m_lblEndDate
            // 
            this.m_lblEndDate.AccessibleDescription = null;
            this.m_lblEndDate.AccessibleName = null;
            resources.ApplyResources(this.m_lblEndDate, "m_lblEndDate");
            this.m_lblEndDate.Font = null;
            this.m_lblEndDate.Name = "m_lblEndDate";
            // 
            // m_dtpStartDate
            // 
            this.m_dtpStartDate.AccessibleDescription = null;
            this.m_dtpStartDate.AccessibleName = null;
            resources.ApplyResources(this.m_dtpStartDate, "m_dtpStartDate");
            this.m_dtpStartDate.BackgroundImage = null;
            this.m_dtpStartDate.CalendarFont = null;
            this.m_dtpStartDate.CustomFormat = null;
            this.m_dtpStartDate.Font = null;
            this.m_dtpStartDate.Format = System.Windows.Forms.DateTimePickerFormat.Short;
            this.m_dtpStartDate.Name = "m_dtpStartDate";
            // 
            // m_dtpEndDate
            // 
            this.m_dtpEndDate.AccessibleDescription = null;
            this.m_dtpEndDate.AccessibleName = null;
            resources.ApplyResources(this.m_dtpEndDate, "m_dtpEndDate");
            this.m_dtpEndDate.BackgroundImage = null;
            this.m_dtpEndDate.CalendarFont = null;
            this.m_dtpEndDate.CustomFormat = null;
            this.m_dtpEndDate.Font = null;
            this.m_dtpEndDate.Format = System.Windows.Forms.DateTimePickerFormat.Short;
            this.m_dtpEndDate.Name = "m_dtpEndDate";
            this.m_dtpEndDate.ValueChanged += new System.EventHandler(this.m_dtpEndDate_ValueChanged);
            // 
            // radioReadAll
            // 
            this.radioReadAll.AccessibleDescription = null;
            this.radioReadAll.AccessibleName = null;
            resources.ApplyResources(this.radioReadAll, "radioReadAll");
            this.radioReadAll.BackgroundImage = null;
            this.radioReadAll.Checked = true;
            this.radioReadAll.Font = null;
            this.radioReadAll.Name = "radioReadAll";
            this.radioReadAll.TabStop = true;
            this.radioReadAll.CheckedChanged += new System.EventHandler(this.radioReadAll_CheckedChanged);
            // 
            // radioSelectedData
            // 
            this.radioSelectedData.AccessibleDescription = null;
            this.radioSelectedData.AccessibleName = null;
            resources.ApplyResources(this.radioSelectedData, "radioSelectedData");
            this.radioSelectedData.BackgroundImage = null;
            this.radioSelectedData.Font = null;
            this.radioSelectedData.Name = "radioSelectedData";
            this.radioSelectedData.CheckedChanged += new System.EventHandler(this.radioSelectedData_CheckedChanged);
            // 
            // ReadbackLocalControl
            // 
            this.AccessibleDescription = null;
            this.AccessibleName = null;
            resources.ApplyResources(this, "$this");
            this.BackgroundImage = null;
            this.Controls.Add(this.radioSelectedData);
            this.Controls.Add(this.radioReadAll);
            this.Controls.Add(this.m_dtpStartDate);
            this.Controls.Add(this.m_dtpEndDate);
            this.Controls.Add(this.m_lblEndDate);
            this.Controls.Add(this.m_lblStartDate);
            this.Font = null;
            this.Name = "ReadbackLocalControl";
            this.ResumeLayout(false);

		}
		#endregion

		#region Checkers

		/// <summary>
		/// Fills both ref arguments and returns true only when start is not after end; otherwise
		/// returns false and leaves the caller's values unchanged. Equal dates pass.
		/// </summary>
		public bool GetStartEndDate(ref System.DateTime a_dtStartDate, ref System.DateTime a_dtEndDate)
		{
			bool FillResult = false;
			if(m_dtpStartDate.Value <= m_dtpEndDate.Value)
			{
				a_dtStartDate = m_dtpStartDate.Value;
				a_dtEndDate = m_dtpEndDate.Value;
				FillResult = true;
			}
			else
			{
                String ErrorSrtartTime = resourceManager.GetString("srStartTimeError");
			}
			return FillResult;
		}

		#endregion


		#region Events

		private void m_dtpEndDate_ValueChanged(object sender, System.EventArgs e)
		{
			this.m_dtpStartDate.MaxDate = this.m_dtpEndDate.Value.AddDays(-1);
		}


		private void radioReadAll_CheckedChanged(object sender, System.EventArgs e)
		{
			// Only the button that became checked acts, so unchecking one button does not undo
			// what the other button's handler set.
			if(this.radioReadAll.Checked)
				m_dtpEndDate.Enabled = m_dtpStartDate.Enabled = m_lblEndDate.Enabled = m_lblStartDate.Enabled = !this.radioReadAll.Checked;
		}

		private void radioSelectedData_CheckedChanged(object sender, System.EventArgs e)
		{
			if(this.radioSelectedData.Checked)
				m_dtpEndDate.Enabled = m_dtpStartDate.Enabled = m_lblEndDate.Enabled = m_lblStartDate.Enabled = this.radioSelectedData.Checked;
		}

		#endregion




	}
}
