/*
 * Shows a signal strength reading from the logger on a status gauge scaled from 0 to 100 percent,
 * with an update button centred horizontally. GetSignalStrength opens a connection when the serial
 * port is not already connected, reads the value and pushes it to the gauge through RunOnUi. It
 * then disconnects in every case. It runs on the UI thread from the button, or on a worker thread
 * from UpdateStrength. SignalStrength offers a separate path that posts a value to the gauge
 * without touching the device.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using ConnectionMode = DalleRex.Logger.XiLog.UI.XiLogLoggerPlugIn.ConnectionMode;
using DalleRex.Logger.XiLog.UI.Interfaces;
using Valmebex.Logger.XiLog.HW;

namespace DalleRex.Logger.XiLog.UI.Status
{
	public class SignalStrengthCtrl : UserControl
	{
		private XiLogLogger m_Logger;
		private DalleRex.CommonLib.StatusControl m_statusControl;
		private System.Windows.Forms.Button m_btnUpdate;
		private System.Windows.Forms.Label m_lblSigStrength;
		private System.ComponentModel.Container components = null;
		
		public SignalStrengthCtrl()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();

			// Reasserts the designer's gauge values after InitializeComponent has run.
			m_statusControl.AnimationStyle = 1;
			m_statusControl.StatusPosition = 0;
			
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
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SignalStrengthCtrl));
			this.m_statusControl = new DalleRex.CommonLib.StatusControl();
			this.m_btnUpdate = new System.Windows.Forms.Button();
			this.m_lblSigStrength = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// m_statusControl
			// 
			this.m_statusControl.AccessibleDescription = null;
			this.m_statusControl.AccessibleName = null;
			resources.ApplyResources(this.m_statusControl, "m_statusControl");
			this.m_statusControl.AnimationStyle = 1;
			this.m_statusControl.BackgroundImage = null;
			this.m_statusControl.Bad = 20;
			this.m_statusControl.BadColor = System.Drawing.Color.Red;
			this.m_statusControl.BorderSize = 8;
			this.m_statusControl.DataUnit = "%";
			this.m_statusControl.DataUnitType = typeof(int);
			this.m_statusControl.DisplayImages = true;
			this.m_statusControl.EndPoint = 100;
			this.m_statusControl.ExcellentColor = System.Drawing.Color.LimeGreen;
			this.m_statusControl.Font = null;
			this.m_statusControl.Good = 25;
			this.m_statusControl.GoodColor = System.Drawing.Color.Orange;
			this.m_statusControl.HelpText = "";
			this.m_statusControl.Name = "m_statusControl";
			this.m_statusControl.ShowBorder = true;
			this.m_statusControl.ShowMarkers = true;
			this.m_statusControl.ShowText = true;
			this.m_statusControl.StartPoint = 0;
			this.m_statusControl.StatusBackground = System.Drawing.Color.White;
			this.m_statusControl.StatusPosition = 0;
			this.m_statusControl.StepSize = 10;
			this.m_statusControl.TextColor = System.Drawing.Color.Black;
			this.m_statusControl.TextFont = new System.Drawing.Font("Arial", 8F);
			this.m_statusControl.Title = "";
			this.m_statusControl.Updating = false;
			// 
			// m_btnUpdate
			// 
			this.m_btnUpdate.AccessibleDescription = null;
			this.m_btnUpdate.AccessibleName = null;
			resources.ApplyResources(this.m_btnUpdate, "m_btnUpdate");
			this.m_btnUpdate.BackgroundImage = null;
			this.m_btnUpdate.Font = null;
			this.m_btnUpdate.Name = "m_btnUpdate";
			this.m_btnUpdate.Click += new System.EventHandler(this.m_btnUpdate_Click);
			// 
			// m_lblSigStrength
			// 
			this.m_lblSigStrength.AccessibleDescription = null;
			this.m_lblSigStrength.AccessibleName = null;
			resources.ApplyResources(this.m_lblSigStrength, "m_lblSigStrength");
			this.m_lblSigStrength.Font = null;
			this.m_lblSigStrength.MaximumSize = new System.Drawing.Size(70, 30);
			this.m_lblSigStrength.MinimumSize = new System.Drawing.Size(0, 30);
			this.m_lblSigStrength.Name = "m_lblSigStrength";
			this.m_lblSigStrength.Click += new System.EventHandler(this.m_lblSigStrength_Click);
			// 
			// SignalStrengthCtrl
			// 
			this.AccessibleDescription = null;
			this.AccessibleName = null;
			resources.ApplyResources(this, "$this");
			this.BackgroundImage = null;
			this.Controls.Add(this.m_lblSigStrength);
			this.Controls.Add(this.m_btnUpdate);
			this.Controls.Add(this.m_statusControl);
			this.Font = null;
			this.Name = "SignalStrengthCtrl";
			this.Load += new System.EventHandler(this.SignalStrengthCtrl_Load);
			this.Resize += new System.EventHandler(this.SignalStrengthCtrl_Resize);
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion

		private void SignalStrengthCtrl_Load(object sender, System.EventArgs e)
		{
		
		}

		#region Public
		public XiLogLogger Logger
		{
			get
			{ 
				return m_Logger;
			}
			set
			{
				try
				{
					m_Logger = value;
				}
				catch(Exception exc)
				{
					XiLogLoggerPlugIn.LogError(this,exc);
				}

			}
		}		

		public int AnimationStyle
		{
			// The getter assumes the gauge exists; only the setter checks for null.
			get 
			{
				return m_statusControl.AnimationStyle;
			}
			set
			{
				if(m_statusControl != null)
				{
					m_statusControl.AnimationStyle = value; 
				}
			}
		}
	
		/// <summary>
		/// Starts the read on a new thread, then blocks the calling thread for two seconds under a
		/// wait cursor. The read may still be running when this returns, and its gauge updates
		/// arrive later.
		/// </summary>
		public void UpdateStrength()
		{
			Cursor.Current = Cursors.WaitCursor;
			try
			{	
				System.Threading.Thread thrUpdate = new System.Threading.Thread(new System.Threading.ThreadStart(GetSignalStrengthEx));
			
				thrUpdate.Start();
				System.Threading.Thread.Sleep(2000);
			}
			finally
			{
				Cursor.Current = Cursors.Default;			
			}
		}

		private void GetSignalStrengthEx()
		{
			GetSignalStrength();
		}	

		/// <summary>
		/// Off the UI thread, the action is posted with BeginInvoke and not awaited, so the caller
		/// continues before the gauge changes; on the UI thread it runs at once.
		/// </summary>
		private void RunOnUi(MethodInvoker action)
		{
			if(this.InvokeRequired)
				this.BeginInvoke(action);
			else
				action();
		}

		public void GetSignalStrength()
		{
			try
			{
				if(this.Logger != null && this.Logger.SerialPort != null)
				{
					// Opens its own connection only when none is open. If Connect returns false,
					// nothing is read and the gauge only gets the final Updating reset.
					if(!this.Logger.SerialPort.IsConnected)
					{
						if(XiLogLoggerPlugIn.Connect(this.Logger,this))
						{
							RunOnUi(delegate { m_statusControl.Updating = true; });
							var strength = this.Logger.GetSignalStrength();
							RunOnUi(delegate { m_statusControl.StatusPosition = strength; });
						}
					}
					else
					{
						var current = this.Logger.GetSignalStrength();
						RunOnUi(delegate { m_statusControl.StatusPosition = current; });
						RunOnUi(delegate { m_statusControl.Updating = false; });
						// The return still runs the finally block, so this path also disconnects.
						return;
					}
				}
			}
			catch(Exception exc)
			{
				XiLogLoggerPlugIn.LogError(this,exc);
			}
			finally
			{
				if(this.Logger != null)
				{
					XiLogLoggerPlugIn.Disconnect(this.Logger);
				}
			}


			// Reached after a fresh-connection read, a failed connect, a null Logger or port, or a
			// logged error.
			RunOnUi(delegate { m_statusControl.Updating = false; });


		}
		#endregion

		private void m_btnUpdate_Click(object sender, System.EventArgs e)
		{
			GetSignalStrength();
		}

		private void SignalStrengthCtrl_Resize(object sender, System.EventArgs e)
		{
			// Centres the button horizontally: a 300-pixel control with an 80-pixel button gives
			// Left = 150 - 40 = 110.
			m_btnUpdate.Left = (this.Width/2) - (m_btnUpdate.Width/2);
		}

		public int SignalStrength
		{
			get
			{
				return ((int)m_statusControl.StatusPosition);
			}
			set
			{
				// Negative readings are clamped to 0; values above the gauge's end point of 100
				// pass through unchanged.
				if(value < 0)
				{
					value = 0;
				}
				// Always posts, even from the UI thread, so the value appears after the current
				// message is handled, and it needs the control's handle to exist.
				this.BeginInvoke(new delSetSigStrength(SetSigStrength),new object[]{value});
			}
		}

		private void SetSigStrength(int v)
		{
			m_statusControl.StatusPosition = v;

		}

		private delegate void delSetSigStrength(int v);

		private void m_lblSigStrength_Click(object sender, System.EventArgs e)
		{
		
		}
	}
}
