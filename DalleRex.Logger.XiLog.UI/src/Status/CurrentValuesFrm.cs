/*
 * Shows one logger's identity fields, battery and signal gauges, clock and per-board channel tabs,
 * with groups hidden or shown by a bit mask. Set ShowValues before calling Init, because each tab
 * copies the mask when it is created. Init stores the properties, rebuilds the tabs and then calls
 * UpdateData, which copies the property values into the controls. ResetData blanks them again, and
 * closing the form only hides it, so the same instance can be shown and refreshed later.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using Valmebex.Logger.XiLog.HW;
using Valmebex.Logger.XiLog.HW.Properties;
using DalleRex.CommonLib;
using DalleRex.Logger.XiLog.UI.Interfaces;
using DalleRex.Logger.XiLog.UI;

namespace DalleRex.Logger.XiLog.UI.Status
{
	public class CurrentValuesFrm : System.Windows.Forms.Form, IUpdate
	{
		#region attributes
		/// <summary>
		/// Bit flags OR-ed together into ShowValues; for example 0x01 | 0x04 = 0x05 shows the info
		/// panel and the clock and hides the name, signal and battery controls.
		/// </summary>
		public const int ShowLoggerInfo		= 0x01;
		public const int ShowCurrentValues	= 0x02;
		public const int ShowClock			= 0x04;
		public const int ShowTotalFlow		= 0x08;

		private XiLogProperties		m_Properties;
        private ArrayList			m_ChannelInfo = new ArrayList();
		/// <summary>
		/// Read by ShowHideControls on every UpdateData and copied into each channel tab during
		/// Init.
		/// </summary>
		private int					m_ShowValues;

		private DalleRex.Logger.XiLog.UI.Custom.TabControlEx	m_tabCtrlChannels;

		private System.Windows.Forms.TextBox	m_tbPressureRating;
        private System.Windows.Forms.Label m_lblSigStrength;

		#endregion

		#region Controls
		private System.Windows.Forms.Button		m_btnClose;		
		private System.Windows.Forms.Panel		m_pnlLoggerInfo;
		private System.Windows.Forms.TextBox	m_tbName;
		private System.Windows.Forms.Label		m_lblName;
		private System.Windows.Forms.TextBox	m_tbType;
		private System.Windows.Forms.Label		label2;
		private System.Windows.Forms.Label		label3;
		private System.Windows.Forms.TextBox	m_tbHWVersion;
		private System.Windows.Forms.Label		label4;
		private System.Windows.Forms.Label		label5;
		private System.Windows.Forms.TextBox	m_tbSerialNumber;
		private System.Windows.Forms.Label		label6;
		private System.Windows.Forms.TextBox	m_tbSVersion;
		private System.Windows.Forms.Label		label10;
		private System.Windows.Forms.Label		label11;
		private System.Windows.Forms.Label		label12;
		private StatusControl					m_statusMainBatt;
		private StatusControl					m_statusAuxBatt;
		private StatusControl					m_statusSignalStrength;
		private System.Windows.Forms.GroupBox	m_gpStatus;
		private System.Windows.Forms.GroupBox	m_grpBatteries;
		private System.Windows.Forms.GroupBox	m_gbxLoggerInfo;
		private AnalogClockPW					m_xiLogAnalogClock;
	
		#endregion

		#region Constructor, Dispose
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public CurrentValuesFrm()
		{
			// Required for Windows Form Designer support
			InitializeComponent();
			
			// Replaces the int unit type set in InitializeComponent, so main and auxiliary
			// voltages on their 7.2 and 3.6 scales are treated as fractional values.
			m_statusMainBatt.DataUnitType = typeof(float);
			m_statusAuxBatt.DataUnitType  = typeof(float);

		}

		public XiLogProperties Properties
		{ 
			get{ return m_Properties; }
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
					components.Dispose();

			}
			
			base.Dispose( disposing );
		}

		#endregion

		#region Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CurrentValuesFrm));
			this.m_btnClose = new System.Windows.Forms.Button();
			this.m_gbxLoggerInfo = new System.Windows.Forms.GroupBox();
			this.m_pnlLoggerInfo = new System.Windows.Forms.Panel();
			this.label4 = new System.Windows.Forms.Label();
			this.label3 = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.label6 = new System.Windows.Forms.Label();
			this.label5 = new System.Windows.Forms.Label();
			this.m_tbPressureRating = new System.Windows.Forms.TextBox();
			this.m_tbSVersion = new System.Windows.Forms.TextBox();
			this.m_tbType = new System.Windows.Forms.TextBox();
			this.m_tbHWVersion = new System.Windows.Forms.TextBox();
			this.m_tbSerialNumber = new System.Windows.Forms.TextBox();
			this.m_tbName = new System.Windows.Forms.TextBox();
			this.m_lblName = new System.Windows.Forms.Label();
			this.m_gpStatus = new System.Windows.Forms.GroupBox();
			this.m_tabCtrlChannels = new DalleRex.Logger.XiLog.UI.Custom.TabControlEx();
			this.m_statusSignalStrength = new DalleRex.CommonLib.StatusControl();
			this.m_lblSigStrength = new System.Windows.Forms.Label();
			this.m_grpBatteries = new System.Windows.Forms.GroupBox();
			this.m_statusMainBatt = new DalleRex.CommonLib.StatusControl();
			this.label10 = new System.Windows.Forms.Label();
			this.m_statusAuxBatt = new DalleRex.CommonLib.StatusControl();
			this.label11 = new System.Windows.Forms.Label();
			this.label12 = new System.Windows.Forms.Label();
			this.m_xiLogAnalogClock = new DalleRex.CommonLib.AnalogClockPW();
			this.m_gbxLoggerInfo.SuspendLayout();
			this.m_pnlLoggerInfo.SuspendLayout();
			this.m_gpStatus.SuspendLayout();
			this.m_grpBatteries.SuspendLayout();
			this.SuspendLayout();
			// 
			// m_btnClose
			// 
			resources.ApplyResources(this.m_btnClose, "m_btnClose");
			this.m_btnClose.Name = "m_btnClose";
			this.m_btnClose.Click += new System.EventHandler(this.button1_Click);
			// 
			// m_gbxLoggerInfo
			// 
			this.m_gbxLoggerInfo.Controls.Add(this.m_pnlLoggerInfo);
			this.m_gbxLoggerInfo.Controls.Add(this.m_tbName);
			this.m_gbxLoggerInfo.Controls.Add(this.m_lblName);
			resources.ApplyResources(this.m_gbxLoggerInfo, "m_gbxLoggerInfo");
			this.m_gbxLoggerInfo.Name = "m_gbxLoggerInfo";
			this.m_gbxLoggerInfo.TabStop = false;
			// 
			// m_pnlLoggerInfo
			// 
			this.m_pnlLoggerInfo.Controls.Add(this.label4);
			this.m_pnlLoggerInfo.Controls.Add(this.label3);
			this.m_pnlLoggerInfo.Controls.Add(this.label2);
			this.m_pnlLoggerInfo.Controls.Add(this.label6);
			this.m_pnlLoggerInfo.Controls.Add(this.label5);
			this.m_pnlLoggerInfo.Controls.Add(this.m_tbPressureRating);
			this.m_pnlLoggerInfo.Controls.Add(this.m_tbSVersion);
			this.m_pnlLoggerInfo.Controls.Add(this.m_tbType);
			this.m_pnlLoggerInfo.Controls.Add(this.m_tbHWVersion);
			this.m_pnlLoggerInfo.Controls.Add(this.m_tbSerialNumber);
			resources.ApplyResources(this.m_pnlLoggerInfo, "m_pnlLoggerInfo");
			this.m_pnlLoggerInfo.Name = "m_pnlLoggerInfo";
			// 
			// label4
			// 
			resources.ApplyResources(this.label4, "label4");
			this.label4.Name = "label4";
			// 
			// label3
			// 
			resources.ApplyResources(this.label3, "label3");
			this.label3.Name = "label3";
			// 
			// label2
			// 
			resources.ApplyResources(this.label2, "label2");
			this.label2.Name = "label2";
			// 
			// label6
			// 
			resources.ApplyResources(this.label6, "label6");
			this.label6.Name = "label6";
			// 
			// label5
			// 
			resources.ApplyResources(this.label5, "label5");
			this.label5.Name = "label5";
			// 
			// m_tbPressureRating
			// 
			resources.ApplyResources(this.m_tbPressureRating, "m_tbPressureRating");
			this.m_tbPressureRating.Name = "m_tbPressureRating";
			this.m_tbPressureRating.ReadOnly = true;
			// 
			// m_tbSVersion
			// 
			resources.ApplyResources(this.m_tbSVersion, "m_tbSVersion");
			this.m_tbSVersion.Name = "m_tbSVersion";
			this.m_tbSVersion.ReadOnly = true;
			// 
			// m_tbType
			// 
			resources.ApplyResources(this.m_tbType, "m_tbType");
			this.m_tbType.Name = "m_tbType";
			this.m_tbType.ReadOnly = true;
			// 
			// m_tbHWVersion
			// 
			resources.ApplyResources(this.m_tbHWVersion, "m_tbHWVersion");
			this.m_tbHWVersion.Name = "m_tbHWVersion";
			this.m_tbHWVersion.ReadOnly = true;
			// 
			// m_tbSerialNumber
			// 
			resources.ApplyResources(this.m_tbSerialNumber, "m_tbSerialNumber");
			this.m_tbSerialNumber.Name = "m_tbSerialNumber";
			this.m_tbSerialNumber.ReadOnly = true;
			// 
			// m_tbName
			// 
			resources.ApplyResources(this.m_tbName, "m_tbName");
			this.m_tbName.Name = "m_tbName";
			this.m_tbName.ReadOnly = true;
			// 
			// m_lblName
			// 
			resources.ApplyResources(this.m_lblName, "m_lblName");
			this.m_lblName.Name = "m_lblName";
			// 
			// m_gpStatus
			// 
			this.m_gpStatus.Controls.Add(this.m_tabCtrlChannels);
			this.m_gpStatus.Controls.Add(this.m_statusSignalStrength);
			this.m_gpStatus.Controls.Add(this.m_lblSigStrength);
			this.m_gpStatus.Controls.Add(this.m_grpBatteries);
			resources.ApplyResources(this.m_gpStatus, "m_gpStatus");
			this.m_gpStatus.Name = "m_gpStatus";
			this.m_gpStatus.TabStop = false;
			// 
			// m_tabCtrlChannels
			// 
			resources.ApplyResources(this.m_tabCtrlChannels, "m_tabCtrlChannels");
			this.m_tabCtrlChannels.Name = "m_tabCtrlChannels";
			this.m_tabCtrlChannels.SelectedIndex = 0;
			// 
			// m_statusSignalStrength
			// 
			this.m_statusSignalStrength.AnimationStyle = DalleRex.CommonLib.ControlAnimationStyle.ShiftLeft;
			this.m_statusSignalStrength.Bad = ((long)(20));
			this.m_statusSignalStrength.BadColor = System.Drawing.Color.Red;
			this.m_statusSignalStrength.BorderSize = 8;
			this.m_statusSignalStrength.DataUnit = "%";
			this.m_statusSignalStrength.DataUnitType = typeof(int);
			this.m_statusSignalStrength.DisplayImages = true;
			this.m_statusSignalStrength.EndPoint = 100;
			this.m_statusSignalStrength.ExcellentColor = System.Drawing.Color.LimeGreen;
			this.m_statusSignalStrength.Good = ((long)(25));
			this.m_statusSignalStrength.GoodColor = System.Drawing.Color.Orange;
			this.m_statusSignalStrength.HelpText = "";
			resources.ApplyResources(this.m_statusSignalStrength, "m_statusSignalStrength");
			this.m_statusSignalStrength.Name = "m_statusSignalStrength";
			this.m_statusSignalStrength.ShowBorder = true;
			this.m_statusSignalStrength.ShowMarkers = true;
			this.m_statusSignalStrength.ShowText = true;
			this.m_statusSignalStrength.StartPoint = ((long)(0));
			this.m_statusSignalStrength.StatusBackground = System.Drawing.Color.White;
			this.m_statusSignalStrength.StatusPosition = 0;
			this.m_statusSignalStrength.StepSize = ((long)(1));
			this.m_statusSignalStrength.TextColor = System.Drawing.Color.Black;
			this.m_statusSignalStrength.TextFont = new System.Drawing.Font("Arial", 8F);
			this.m_statusSignalStrength.Title = "";
			this.m_statusSignalStrength.Updating = false;
			// 
			// m_lblSigStrength
			// 
			resources.ApplyResources(this.m_lblSigStrength, "m_lblSigStrength");
			this.m_lblSigStrength.Name = "m_lblSigStrength";
			// 
			// m_grpBatteries
			// 
			this.m_grpBatteries.Controls.Add(this.m_statusMainBatt);
			this.m_grpBatteries.Controls.Add(this.label10);
			this.m_grpBatteries.Controls.Add(this.m_statusAuxBatt);
			this.m_grpBatteries.Controls.Add(this.label11);
			resources.ApplyResources(this.m_grpBatteries, "m_grpBatteries");
			this.m_grpBatteries.Name = "m_grpBatteries";
			this.m_grpBatteries.TabStop = false;
			// 
			// m_statusMainBatt
			// 
			this.m_statusMainBatt.AnimationStyle = DalleRex.CommonLib.ControlAnimationStyle.ShiftLeft;
			this.m_statusMainBatt.Bad = ((long)(0));
			this.m_statusMainBatt.BadColor = System.Drawing.Color.Red;
			this.m_statusMainBatt.BorderSize = 8;
			this.m_statusMainBatt.DataUnit = "v";
			this.m_statusMainBatt.DataUnitType = typeof(int);
			this.m_statusMainBatt.DisplayImages = false;
			this.m_statusMainBatt.EndPoint = 7.2;
			this.m_statusMainBatt.ExcellentColor = System.Drawing.Color.LightSeaGreen;
			this.m_statusMainBatt.Good = ((long)(0));
			this.m_statusMainBatt.GoodColor = System.Drawing.Color.Orange;
			this.m_statusMainBatt.HelpText = "";
			resources.ApplyResources(this.m_statusMainBatt, "m_statusMainBatt");
			this.m_statusMainBatt.Name = "m_statusMainBatt";
			this.m_statusMainBatt.ShowBorder = true;
			this.m_statusMainBatt.ShowMarkers = true;
			this.m_statusMainBatt.ShowText = true;
			this.m_statusMainBatt.StartPoint = ((long)(0));
			this.m_statusMainBatt.StatusBackground = System.Drawing.Color.White;
			this.m_statusMainBatt.StatusPosition = 0;
			this.m_statusMainBatt.StepSize = ((long)(1));
			this.m_statusMainBatt.TextColor = System.Drawing.Color.Black;
			this.m_statusMainBatt.TextFont = new System.Drawing.Font("Arial", 8F);
			this.m_statusMainBatt.Title = "";
			this.m_statusMainBatt.Updating = false;
			// 
			// label10
			// 
			resources.ApplyResources(this.label10, "label10");
			this.label10.Name = "label10";
			// 
			// m_statusAuxBatt
			// 
			this.m_statusAuxBatt.AnimationStyle = DalleRex.CommonLib.ControlAnimationStyle.ShiftLeft;
			this.m_statusAuxBatt.Bad = ((long)(0));
			this.m_statusAuxBatt.BadColor = System.Drawing.Color.Red;
			this.m_statusAuxBatt.BorderSize = 8;
			this.m_statusAuxBatt.DataUnit = "v";
			this.m_statusAuxBatt.DataUnitType = typeof(int);
			this.m_statusAuxBatt.DisplayImages = false;
			this.m_statusAuxBatt.EndPoint = 3.6;
			this.m_statusAuxBatt.ExcellentColor = System.Drawing.Color.LightSeaGreen;
			this.m_statusAuxBatt.Good = ((long)(0));
			this.m_statusAuxBatt.GoodColor = System.Drawing.Color.Orange;
			this.m_statusAuxBatt.HelpText = "";
			resources.ApplyResources(this.m_statusAuxBatt, "m_statusAuxBatt");
			this.m_statusAuxBatt.Name = "m_statusAuxBatt";
			this.m_statusAuxBatt.ShowBorder = true;
			this.m_statusAuxBatt.ShowMarkers = true;
			this.m_statusAuxBatt.ShowText = true;
			this.m_statusAuxBatt.StartPoint = ((long)(0));
			this.m_statusAuxBatt.StatusBackground = System.Drawing.Color.White;
			this.m_statusAuxBatt.StatusPosition = 0;
			this.m_statusAuxBatt.StepSize = ((long)(1));
			this.m_statusAuxBatt.TextColor = System.Drawing.Color.Black;
			this.m_statusAuxBatt.TextFont = new System.Drawing.Font("Arial", 8F);
			this.m_statusAuxBatt.Title = "";
			this.m_statusAuxBatt.Updating = false;
			// 
			// label11
			// 
			resources.ApplyResources(this.label11, "label11");
			this.label11.Name = "label11";
			// 
			// label12
			// 
			resources.ApplyResources(this.label12, "label12");
			this.label12.Name = "label12";
			// 
			// m_xiLogAnalogClock
			// 
			resources.ApplyResources(this.m_xiLogAnalogClock, "m_xiLogAnalogClock");
			this.m_xiLogAnalogClock.Name = "m_xiLogAnalogClock";
			this.m_xiLogAnalogClock.ShowBorder = true;
			this.m_xiLogAnalogClock.Time = new System.DateTime(((long)(0)));
			// 
			// CurrentValuesFrm
			// 
			resources.ApplyResources(this, "$this");
			this.Controls.Add(this.m_xiLogAnalogClock);
			this.Controls.Add(this.m_gbxLoggerInfo);
			this.Controls.Add(this.m_btnClose);
			this.Controls.Add(this.m_gpStatus);
			this.Name = "CurrentValuesFrm";
			this.Closing += new System.ComponentModel.CancelEventHandler(this.CurrentValuesFrm_Closing);
			this.m_gbxLoggerInfo.ResumeLayout(false);
			this.m_gbxLoggerInfo.PerformLayout();
			this.m_pnlLoggerInfo.ResumeLayout(false);
			this.m_pnlLoggerInfo.PerformLayout();
			this.m_gpStatus.ResumeLayout(false);
			this.m_grpBatteries.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Write-only; tabs built by an earlier Init keep the mask they were given, while the
		/// form's own controls pick up a new mask on the next UpdateData.
		/// </summary>
		public int ShowValues
		{
			set { this.m_ShowValues = value; }
		}

		private void button1_Click(object sender, System.EventArgs e)
		{
			Close();
		}

		#region IUpdate members
		public void Init(XiLogProperties loggerProps)
		{
			m_Properties = loggerProps;

			// Clearing existing pages before adding new ones keeps repeated Init calls from
			// stacking a second set of board tabs.
			if (m_tabCtrlChannels.TabCount > 0)
			{
				m_tabCtrlChannels.TabPages.Clear();
			}

			// One ChannelLoggerInfo tab per board, in board order.
			foreach(BoardProperties boardProp in Properties.Boards)
			{
                ChannelLoggerInfo info = new ChannelLoggerInfo(boardProp, loggerProps);
                info.ShowValues = m_ShowValues;
				m_ChannelInfo.Add(info);
				m_tabCtrlChannels.AddTab(info);
			}
			UpdateData();
		}

		public void UpdateData()
		{
			// An exception from any property stops the remaining assignments, so controls after
			// the failing one keep their previous values; the error is logged, not rethrown.
			try
			{
				m_tbName.Text = Properties.Name;
				m_tbType.Text = Properties.LoggerDescription;
				m_tbHWVersion.Text = Properties.HardwareVersion.ToString();
				m_tbSerialNumber.Text = Properties.SerialNumber.ToString();
				m_tbSVersion.Text = Properties.SoftwareVersion.ToString();
				// Only internal loggers show a pressure rating; others show the localized
				// not-available text.
				if (Properties.IsInternal)
				{
					m_tbPressureRating.Text = Properties.PressureRating.ToString();
				}
				else
				{
					m_tbPressureRating.Text = XiLogRes.GetResourceString("srN/A");
				}

				m_statusMainBatt.StatusPosition = Properties.MainBattery;
				m_statusAuxBatt.StatusPosition = Properties.AuxBattery;
				m_statusSignalStrength.StatusPosition = Properties.SignalStrength;
				// With no clock object the analog clock keeps whatever time it last showed.
				if (Properties.Clock != null)
				{
					m_xiLogAnalogClock.Time = Properties.Clock.Time;
				}

				m_tabCtrlChannels.UpdateData();
				ShowHideControls();	
				base.Refresh();
			}
			catch (Exception ex)
			{
				XiLogLoggerPlugIn.LogError(this, ex);
			}
		}

		private void ShowHideControls()
		{ 
			bool		show;
			
			// With mask 0x02, 0x02 & 0x01 = 0 hides the info panel and 0x02 & 0x02 = 2 shows the
			// name, signal and battery controls.
			show = (m_ShowValues & ShowLoggerInfo) > 0;
			m_pnlLoggerInfo.Visible = show;

			show = (m_ShowValues & ShowCurrentValues) > 0;
			m_lblName.Visible = show;
			m_tbName.Visible = show;

			m_statusSignalStrength.Visible = show;
			m_lblSigStrength.Visible = show;
			m_statusSignalStrength.Visible = show;
			
			m_grpBatteries.Visible = show;

			show = (m_ShowValues & ShowClock) > 0;
			m_xiLogAnalogClock.Visible = show;
		}

		public void ResetData()
		{
			m_tbType.Text = "";
			m_tbHWVersion.Text = "";
			m_tbSerialNumber.Text = "";
			m_tbSVersion.Text = "";
			m_tbPressureRating.Text = "";

			m_statusMainBatt.StatusPosition = 0;
			m_statusAuxBatt.StatusPosition = 0;
			m_statusSignalStrength.StatusPosition = 0;
			m_tbName.Text = "";
			DateTime	dt = DateTime.Now;
			// Resets the clock to midnight of the current day rather than to the zero time
			// InitializeComponent sets.
			m_xiLogAnalogClock.Time = new DateTime(dt.Year, dt.Month, dt.Day, 0,0,0,0);
			m_tabCtrlChannels.ResetData();
			base.Refresh();
		}

		private void CurrentValuesFrm_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			// Cancelling the close keeps the form and its controls alive; it is only hidden, so
			// later updates still have controls to write to.
			e.Cancel = true;
			this.Visible = false;
		}


		#endregion

		/// <summary>
		/// Resets the logger's properties first, then blanks the display; Properties is only set
		/// once Init has run.
		/// </summary>
		private void m_btnReset_Click(object sender, System.EventArgs e)
		{
			Properties.Reset();
			ResetData();
		}
	}
}
