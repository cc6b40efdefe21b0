/*
 * Hosts a page that edits a weekly event window, with two spin-style pickers for the start and end
 * of the window and seven day checkboxes. The caller must set Properties before the control loads.
 * On the first Load event, each picker and checkbox is data-bound to Properties.EventWindow or its
 * Days object. Edits then flow straight into those objects, with no separate save step in this
 * class. Logger, ParentObject and ConnectionMode are only stored and returned here.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using ConnectionMode = DalleRex.Logger.XiLog.UI.XiLogLoggerPlugIn.ConnectionMode;
using Valmebex.Logger.XiLog.HW;

namespace DalleRex.Logger.XiLog.UI.Program
{
	public class Events :UserControl, DalleRex.Logger.XiLog.UI.Interfaces.IProgram, DalleRex.Logger.XiLog.UI.Interfaces.IManageDevice
	{
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.DateTimePicker m_dtStopTime;
		private System.Windows.Forms.DateTimePicker m_dtStartTime;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.GroupBox groupBox2;
		private System.Windows.Forms.CheckBox m_cbTuesday;
		private System.Windows.Forms.CheckBox m_cbMonday;
		private System.Windows.Forms.CheckBox m_cbWednesday;
		/// <summary>
		/// Set after the first Load so the bindings are added only once; adding a second binding to
		/// the same control property would throw.
		/// </summary>
		private bool m_bInitialised;
		private System.Windows.Forms.CheckBox m_cbSunday;
		private System.Windows.Forms.CheckBox m_cbFriday;
		private System.Windows.Forms.CheckBox m_cbThursday;
		private System.Windows.Forms.CheckBox m_cbSaturday;
		
		// Required designer variable.
		private System.ComponentModel.Container components = null;
		private XiLogLogger m_Logger;
		private Valmebex.Logger.XiLog.HW.Properties.XiLogProperties m_Properties;
		private object m_parentObject;
		private ConnectionMode m_ConnectionMode;

		public Events()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
			// The page title is read from the resource table at construction, after the designer
			// has applied its own resources.
			this.Text = Valmebex.Logger.XiLog.HW.XiLogRes.GetResourceString("srEvents");
		}

		#region Public
		public XiLogLogger Logger
		{
			get{ return m_Logger; }
			set{ m_Logger = value; }
		}

		public Valmebex.Logger.XiLog.HW.Properties.XiLogProperties Properties
		{
			get{ return m_Properties; }
			set{ m_Properties = value;}
		}

		#endregion

		/// <summary>
		/// Fixed at false for this page, unlike the pressure auto-calibration page which returns
		/// true.
		/// </summary>
		public bool IsSerialOnly
		{
			get{ return false;	}
		}

		public object ParentObject
		{
			get{ return m_parentObject; }
			set{ m_parentObject = value;}
		}

		public ConnectionMode ConnectionMode
		{
			get
			{
				return m_ConnectionMode;
			}
			set
			{
				m_ConnectionMode = value;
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
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Events));
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.m_dtStopTime = new System.Windows.Forms.DateTimePicker();
			this.m_dtStartTime = new System.Windows.Forms.DateTimePicker();
			this.label2 = new System.Windows.Forms.Label();
			this.label1 = new System.Windows.Forms.Label();
			this.groupBox2 = new System.Windows.Forms.GroupBox();
			this.m_cbSaturday = new System.Windows.Forms.CheckBox();
			this.m_cbSunday = new System.Windows.Forms.CheckBox();
			this.m_cbFriday = new System.Windows.Forms.CheckBox();
			this.m_cbTuesday = new System.Windows.Forms.CheckBox();
			this.m_cbMonday = new System.Windows.Forms.CheckBox();
			this.m_cbWednesday = new System.Windows.Forms.CheckBox();
			this.m_cbThursday = new System.Windows.Forms.CheckBox();
			this.groupBox1.SuspendLayout();
			this.groupBox2.SuspendLayout();
			this.SuspendLayout();
			// 
			// groupBox1
			// 
			this.groupBox1.AccessibleDescription = null;
			this.groupBox1.AccessibleName = null;
			resources.ApplyResources(this.groupBox1, "groupBox1");
			this.groupBox1.BackgroundImage = null;
			this.groupBox1.Controls.Add(this.m_dtStopTime);
			this.groupBox1.Controls.Add(this.m_dtStartTime);
			this.groupBox1.Controls.Add(this.label2);
			this.groupBox1.Controls.Add(this.label1);
			this.groupBox1.Controls.Add(this.groupBox2);
			this.groupBox1.Font = null;
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.TabStop = false;
			// 
			// m_dtStopTime
			// 
			this.m_dtStopTime.AccessibleDescription = null;
			this.m_dtStopTime.AccessibleName = null;
			resources.ApplyResources(this.m_dtStopTime, "m_dtStopTime");
			this.m_dtStopTime.BackgroundImage = null;
			this.m_dtStopTime.CalendarFont = null;
			this.m_dtStopTime.Font = null;
			this.m_dtStopTime.Format = System.Windows.Forms.DateTimePickerFormat.Custom;
			this.m_dtStopTime.Name = "m_dtStopTime";
			this.m_dtStopTime.ShowUpDown = true;
			// 
			// m_dtStartTime
			// 
			this.m_dtStartTime.AccessibleDescription = null;
			this.m_dtStartTime.AccessibleName = null;
			resources.ApplyResources(this.m_dtStartTime, "m_dtStartTime");
			this.m_dtStartTime.BackgroundImage = null;
			this.m_dtStartTime.CalendarFont = null;
			this.m_dtStartTime.Font = null;
			this.m_dtStartTime.Format = System.Windows.Forms.DateTimePickerFormat.Custom;
			this.m_dtStartTime.Name = "m_dtStartTime";
			this.m_dtStartTime.ShowUpDown = true;
			// 
			// label2
			// 
			this.label2.AccessibleDescription = null;
			this.label2.AccessibleName = null;
			resources.ApplyResources(this.label2, "label2");
			this.label2.Font = null;
			this.label2.Name = "label2";
			// 
			// label1
			// 
			this.label1.AccessibleDescription = null;
			this.label1.AccessibleName = null;
			resources.ApplyResources(this.label1, "label1");
			this.label1.Font = null;
			this.label1.Name = "label1";
			// 
			// groupBox2
			// 
			this.groupBox2.AccessibleDescription = null;
			this.groupBox2.AccessibleName = null;
			resources.ApplyResources(this.groupBox2, "groupBox2");
			this.groupBox2.BackgroundImage = null;
			this.groupBox2.Controls.Add(this.m_cbSaturday);
			this.groupBox2.Controls.Add(this.m_cbSunday);
			this.groupBox2.Controls.Add(this.m_cbFriday);
			this.groupBox2.Controls.Add(this.m_cbTuesday);
			this.groupBox2.Controls.Add(this.m_cbMonday);
			this.groupBox2.Controls.Add(this.m_cbWednesday);
			this.groupBox2.Controls.Add(this.m_cbThursday);
			this.groupBox2.Font = null;
			this.groupBox2.Name = "groupBox2";
			this.groupBox2.TabStop = false;
			// 
			// m_cbSaturday
			// 
			this.m_cbSaturday.AccessibleDescription = null;
			this.m_cbSaturday.AccessibleName = null;
			resources.ApplyResources(this.m_cbSaturday, "m_cbSaturday");
			this.m_cbSaturday.BackgroundImage = null;
			this.m_cbSaturday.Font = null;
			this.m_cbSaturday.Name = "m_cbSaturday";
			// 
			// m_cbSunday
			// 
			this.m_cbSunday.AccessibleDescription = null;
			this.m_cbSunday.AccessibleName = null;
			resources.ApplyResources(this.m_cbSunday, "m_cbSunday");
			this.m_cbSunday.BackgroundImage = null;
			this.m_cbSunday.Font = null;
			this.m_cbSunday.Name = "m_cbSunday";
			// 
			// m_cbFriday
			// 
			this.m_cbFriday.AccessibleDescription = null;
			this.m_cbFriday.AccessibleName = null;
			resources.ApplyResources(this.m_cbFriday, "m_cbFriday");
			this.m_cbFriday.BackgroundImage = null;
			this.m_cbFriday.Font = null;
			this.m_cbFriday.Name = "m_cbFriday";
			// 
			// m_cbTuesday
			// 
			this.m_cbTuesday.AccessibleDescription = null;
			this.m_cbTuesday.AccessibleName = null;
			resources.ApplyResources(this.m_cbTuesday, "m_cbTuesday");
			this.m_cbTuesday.BackgroundImage = null;
			this.m_cbTuesday.Font = null;
			this.m_cbTuesday.Name = "m_cbTuesday";
			// 
			// m_cbMonday
			// 
			this.m_cbMonday.AccessibleDescription = null;
			this.m_cbMonday.AccessibleName = null;
			resources.ApplyResources(this.m_cbMonday, "m_cbMonday");
			this.m_cbMonday.BackgroundImage = null;
			this.m_cbMonday.Font = null;
			this.m_cbMonday.Name = "m_cbMonday";
			// 
			// m_cbWednesday
			// 
			this.m_cbWednesday.AccessibleDescription = null;
			this.m_cbWednesday.AccessibleName = null;
			resources.ApplyResources(this.m_cbWednesday, "m_cbWednesday");
			this.m_cbWednesday.BackgroundImage = null;
			this.m_cbWednesday.Font = null;
			this.m_cbWednesday.Name = "m_cbWednesday";
			// 
			// m_cbThursday
			// 
			this.m_cbThursday.AccessibleDescription = null;
			this.m_cbThursday.AccessibleName = null;
			resources.ApplyResources(this.m_cbThursday, "m_cbThursday");
			this.m_cbThursday.BackgroundImage = null;
			this.m_cbThursday.Font = null;
			this.m_cbThursday.Name = "m_cbThursday";
			// 
			// Events
			// 
			this.AccessibleDescription = null;
			this.AccessibleName = null;
			resources.ApplyResources(this, "$this");
			this.BackgroundImage = null;
			this.Controls.Add(this.groupBox1);
			this.Font = null;
			this.Name = "Events";
			this.Load += new System.EventHandler(this.Events_Load);
			this.groupBox1.ResumeLayout(false);
			this.groupBox2.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		private void Events_Load(object sender, System.EventArgs e)
		{
			// The flag limits binding to the first Load. Properties and its EventWindow must be
			// non-null by then or the first Add throws.
			if(!m_bInitialised)
			{
				// Value binds to the window's Start and End members; the designer gives both
				// pickers the Custom format and up-down spinners, with the format string coming
				// from resources.
				m_dtStartTime.DataBindings.Add("Value",Properties.EventWindow ,"Start");
				m_dtStopTime.DataBindings.Add("Value",Properties.EventWindow ,"End");
				// Each checkbox's Checked binds to the same-named member of Days, so these strings
				// must match those member names exactly or binding fails at run time.
				m_cbMonday.DataBindings.Add("Checked",Properties.EventWindow.Days ,"Monday");
				m_cbTuesday.DataBindings.Add("Checked",Properties.EventWindow.Days ,"Tuesday");
				m_cbWednesday.DataBindings.Add("Checked",Properties.EventWindow.Days ,"Wednesday");
				m_cbThursday.DataBindings.Add("Checked",Properties.EventWindow.Days ,"Thursday");
				m_cbFriday.DataBindings.Add("Checked",Properties.EventWindow.Days ,"Friday");
				m_cbSaturday.DataBindings.Add("Checked",Properties.EventWindow.Days ,"Saturday");
				m_cbSunday.DataBindings.Add("Checked",Properties.EventWindow.Days ,"Sunday");

			}
			m_bInitialised = true;
		}
	}
}
