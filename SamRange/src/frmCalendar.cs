/*
 * Edits one DateTime property of a BasePWObject through reflection, with a month calendar for the
 * date and a time-only up/down picker for the time of day. The constructor looks up the property
 * by name and seeds both controls from its value. Edits are written back only once a Controller
 * has been assigned, and each write is followed by ShowSourceChange; closing the form calls
 * DeRegister on that controller. Two clicks on a date inside the item's DataStart–DataEnd range,
 * 300 ms or less apart, close the window.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Reflection;
using DalleRex.CommonData;

namespace SamRange
{
	/// <summary>
	/// Summary description for frmCalendar.
	/// </summary>
	public class frmCalendar : System.Windows.Forms.Form
	{
		private System.ComponentModel.Container components = null;

		private int		mintCol;

		private SampleGridControl mobjController = null;
		private BasePWObject mobjItem = null;
		private String mstrMember = "";
		private System.Windows.Forms.DateTimePicker dtpSel;
		private System.Windows.Forms.GroupBox grpCal;
		private System.Windows.Forms.MonthCalendar calSel;
		/// <summary>
		/// Resolved once in the constructor from the member name; ItemData reads and writes through
		/// it.
		/// </summary>
		private System.Reflection.PropertyInfo mobjProp = null;
		/// <summary>
		/// Set after the first in-range date click, so the first click can never close the form.
		/// </summary>
		private bool mbolHaveLast = false;
		private DateTime mdtmLast = new DateTime(1, 1, 1);

		/// <summary>
		/// Initializes a new instance of the frmCalendar class.
		/// </summary>
		public frmCalendar(String astrTitle, BasePWObject objPWObject, String astrMember)
		{
			InitializeComponent();

			try
			{
				this.mobjItem = objPWObject;
				this.mstrMember = astrMember;
				this.mobjProp = this.mobjItem.GetType().GetProperty(this.mstrMember);
				// Values before the calendar's MinDate cannot be selected, so the controls show
				// MinDate instead; the property itself is left unchanged.
				if (this.ItemData < this.calSel.MinDate)
				{
					this.calSel.SelectionStart = this.calSel.MinDate;
					this.calSel.SelectionEnd = this.calSel.MinDate;
					this.dtpSel.Value = this.calSel.MinDate;
				}
				else
				{
					this.calSel.SelectionStart = this.ItemData;
					this.calSel.SelectionEnd = this.ItemData;
					this.dtpSel.Value = this.ItemData;
				}
				this.Text = astrTitle;
				this.grpCal.Text = String.Format("  {0}  -  {1}", mobjItem.DataStart.ToString("dd MMM yyyy"),
					mobjItem.DataEnd.ToString("dd MMM yyyy"));
			}
			catch (Exception ex)
			{
				// Any failure is wrapped, including a member name that GetProperty does not find,
				// which leaves mobjProp null.
				throw new FormCalendarException("Ctor error", ex);
			}
		}
		public int ColIndex { get { return this.mintCol; } set { this.mintCol = value; } }
		public SampleGridControl Controller { get { return this.mobjController; } set { this.mobjController = value; } }
		public BasePWObject Item { get { return this.mobjItem; } }
		public string DataMember { get { return this.mstrMember; } }
		/// <summary>
		/// Goes through reflection on every access, so the value always reflects the object's
		/// current state; a failed cast or set surfaces as FormCalendarException.
		/// </summary>
		private DateTime ItemData
		{
			get
			{
				try
				{
					DateTime dtmData = (DateTime)this.mobjProp.GetValue(this.mobjItem, null);
					return dtmData;
				}
				catch (Exception ex)
				{
					throw new FormCalendarException("ItemData: get", ex);
				}
			}
			set
			{
				try
				{
					this.mobjProp.SetValue(mobjItem, value, null);
				}
				catch (Exception ex)
				{
					throw new FormCalendarException("ItemData: set", ex);
				}
			}
		}


		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		private void InitializeComponent()
		{
			this.grpCal = new System.Windows.Forms.GroupBox();
			this.calSel = new System.Windows.Forms.MonthCalendar();
			this.dtpSel = new System.Windows.Forms.DateTimePicker();
			this.grpCal.SuspendLayout();
			this.SuspendLayout();
			// 
			// grpCal
			// 
			this.grpCal.Controls.Add(this.calSel);
			this.grpCal.Controls.Add(this.dtpSel);
			this.grpCal.Dock = System.Windows.Forms.DockStyle.Fill;
			this.grpCal.ForeColor = System.Drawing.SystemColors.ControlDarkDark;
			this.grpCal.Location = new System.Drawing.Point(0, 0);
			this.grpCal.Name = "grpCal";
			this.grpCal.Size = new System.Drawing.Size(260, 208);
			this.grpCal.TabIndex = 5;
			this.grpCal.TabStop = false;
			// 
			// calSel
			// 
			this.calSel.Location = new System.Drawing.Point(8, 16);
			this.calSel.MaxSelectionCount = 1;
			this.calSel.Name = "calSel";
			this.calSel.TabIndex = 7;
			this.calSel.MouseDown += new System.Windows.Forms.MouseEventHandler(this.calSel_MouseDown);
			this.calSel.DateChanged += new System.Windows.Forms.DateRangeEventHandler(this.calSel_DateChanged);
			// 
			// dtpSel
			// 
			this.dtpSel.CustomFormat = "HH:mm:ss";
			this.dtpSel.Format = System.Windows.Forms.DateTimePickerFormat.Custom;
			this.dtpSel.Location = new System.Drawing.Point(8, 179);
			this.dtpSel.Name = "dtpSel";
			this.dtpSel.ShowUpDown = true;
			this.dtpSel.Size = new System.Drawing.Size(80, 20);
			this.dtpSel.TabIndex = 5;
			this.dtpSel.ValueChanged += new System.EventHandler(this.dtpSel_ValueChanged);
			// 
			// frmCalendar
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(260, 208);
			this.Controls.Add(this.grpCal);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
			this.Location = new System.Drawing.Point(4, 8);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "frmCalendar";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
			this.TopMost = true;
			this.Closing += new System.ComponentModel.CancelEventHandler(this.frmCalendar_Closing);
			this.grpCal.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		private void calSel_DateChanged(object sender, System.Windows.Forms.DateRangeEventArgs e)
		{
			if (this.mobjController != null)
			{
				// Takes only the picked date and keeps the stored time of day: a stored 3 Feb
				// 10:15:30 with 9 Feb picked becomes 9 Feb 10:15:30.
				this.ItemData = new DateTime(e.Start.Year, e.Start.Month, e.Start.Day, ItemData.Hour,
					ItemData.Minute, ItemData.Second);
				this.mobjController.ShowSourceChange();
			}
		}

		private void frmCalendar_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			if (this.mobjController != null)
			{
				// Lets the controller drop this form from whatever it tracks.
				this.mobjController.DeRegister(this);
			}
		}

		/// <summary>
		/// Double-click detection by hand: only clicks on a date cell inside DataStart–DataEnd
		/// count, and only they update the last-click time.
		/// </summary>
		private void calSel_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			MonthCalendar.HitTestInfo hit = this.calSel.HitTest(e.X, e.Y);
			if (hit.HitArea == MonthCalendar.HitArea.Date)
			{
				if (hit.Time.CompareTo(this.mobjItem.DataStart) >= 0)
				{
					if (hit.Time.CompareTo(this.mobjItem.DataEnd) <= 0)
					{
						DateTime dtmNow = DateTime.Now;
						if (this.mbolHaveLast)
						{
							TimeSpan objSpan = dtmNow.Subtract(this.mdtmLast);
							double dblMs = objSpan.TotalMilliseconds;
							// Clicks at 12:00:00.100 and 12:00:00.350 are 250 ms apart and close
							// the form; a gap of 0 ms or less, e.g. after a clock change, does
							// not.
							if ((dblMs > 0) && (dblMs <= 300))
							{
								Close();
							}
						}
						this.mdtmLast = dtmNow;
						this.mbolHaveLast = true;
					}
				}
			}
		}

		private void dtpSel_ValueChanged(object sender, System.EventArgs e)
		{
			if (this.mobjController != null)
			{
				DateTime dateTime = this.dtpSel.Value;
				// Mirror of calSel_DateChanged: keeps the stored date and replaces only hours,
				// minutes and seconds.
				this.ItemData = new DateTime(this.ItemData.Year, this.ItemData.Month, this.ItemData.Day,
					dateTime.Hour, dateTime.Minute, dateTime.Second);
				this.mobjController.ShowSourceChange();
			}
		}
	}

	#region "Exception "

		/// <summary>
		/// The exception that is thrown when a calendar form error occurs.
		/// </summary>
		public class FormCalendarException : ApplicationException
		{
			/// <summary>
			/// Initializes a new instance of the FormCalendarException class with a specified error message.
			/// </summary>
			/// <param name="astrMessage">The error message.</param>
			public FormCalendarException(String astrMessage) : base(astrMessage)
			{}

			/// <summary>
			/// Initializes a new instance of the FormCalendarException class with a specified error message and
			/// a reference to the inner exception that is the cause of this exception.
			/// </summary>
			/// <param name="astrMessage">The error message.</param>
			/// <param name="ainnerException">The inner exception.</param>
			public FormCalendarException(String astrMessage, Exception ainnerException)
				: base(astrMessage, ainnerException)
			{}
		}

	#endregion "Exception "
}
