/*
 * Lists the logger's analogue channels and runs an automatic pressure calibration on the ones the
 * user leaves ticked. Upload fills the list from Properties and tags each row with its channel
 * object. Run then asks the user to confirm, connects, and calls SetAutoCalibration for each
 * checked row's board. It writes each returned value into the third column and shows all results
 * in one message box. Upload must run before Run, because Run reads only the list rows, and Run
 * closes the connection it opened.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using ConnectionMode = DalleRex.Logger.XiLog.UI.XiLogLoggerPlugIn.ConnectionMode;
using Valmebex.Logger.XiLog.HW;
using DalleRex.Logger.XiLog.UI.Interfaces;
using Valmebex.Logger.XiLog.HW.Properties;

namespace DalleRex.Logger.XiLog.UI.Status
{
	public class PressureAutoCal : UserControl, IStatus,IManageDevice
	{
		/// <summary>
		/// Only stored and returned here; nothing in this class reads it.
		/// </summary>
		private bool		  m_SaveRemote;
		private XiLogLogger   m_Logger;
		private Valmebex.Logger.XiLog.HW.Properties.XiLogProperties m_Properties;
		private object m_parentObject;
		private System.Windows.Forms.ListView m_lvChannels;
		private System.Windows.Forms.ColumnHeader m_clID;
		private System.Windows.Forms.ColumnHeader m_clSensor;
		private System.Windows.Forms.ColumnHeader m_clAD;
		private ConnectionMode m_ConnectionMode;
		private System.ComponentModel.Container components = null;

		public PressureAutoCal()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
			this.Text = Valmebex.Logger.XiLog.HW.XiLogRes.GetResourceString("srPressureAutoCal");
		}

		public bool SaveRemote
		{
			get{ return m_SaveRemote; }
			set{ m_SaveRemote = value; }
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

		public bool IsSerialOnly
		{
			// Fixed at true, unlike the Events page.
			get{ return true;	}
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

		#region IStatus
		/// <summary>
		/// Rows are appended without clearing the list, so a second call adds another row per
		/// channel. Each row holds the channel's text, its sensor name and an empty cell for the
		/// calibration result, and starts checked.
		/// </summary>
		public void Upload()
		{
			ListViewItem item;
			foreach(AnalogueChannelProperties prop in Properties.AnalogueChannels)
			{
				item = this.m_lvChannels.Items.Add(prop.ToString());
				item.SubItems.Add(prop.SensorName);
				item.SubItems.Add("");
				// The tag carries the channel object so Run can reach its Board straight from the
				// row.
				item.Tag = prop;
				item.Checked = true;

			}

		}

		public void PostInit()
		{	
		}

		public void Run()
		{
			try
			{
				// Choosing Cancel skips every device call, but the Disconnect after the catch
				// still runs.
				if(MessageBox.Show(this,Valmebex.Logger.XiLog.HW.XiLogRes.GetResourceString("srTranducerOpenAir"),
					Valmebex.Logger.XiLog.HW.XiLogRes.GetResourceString("XiLog"),MessageBoxButtons.OKCancel,
					MessageBoxIcon.Warning,MessageBoxDefaultButton.Button1) == DialogResult.OK)
				{
					if(XiLogLoggerPlugIn.Connect(this.Logger,this))
					{
						string message = Valmebex.Logger.XiLog.HW.XiLogRes.GetResourceString("srAutoCalValues");
						int result;
						foreach(ListViewItem item in this.m_lvChannels.Items)
						{
							if(item.Checked)
							{
								// SubItems[2] is the empty cell added by Upload. For example, a
								// result of 512 for a channel whose text is Ch1 appends a
								// tab-indented line "Ch1: 512" to the summary.
								result = this.Logger.SetAutoCalibration(((ChannelProperties)item.Tag).Board);
								item.SubItems[2].Text = result.ToString();
								message = message + "\r\n\t" + ((ChannelProperties)item.Tag).ToString() + ": " + item.SubItems[2].Text;

							}
						}
						MessageBox.Show(this,message);
					}
				}


			}
			catch(Exception exc)
			{
				XiLogLoggerPlugIn.LogError(this,exc);
			}
			// Placed after the try/catch so it runs on success, cancel, failed connect and logged
			// error alike.
			XiLogLoggerPlugIn.Disconnect(this.Logger);
		}

		public void ShowResult()
		{

		}

		#endregion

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
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PressureAutoCal));
			this.m_lvChannels = new System.Windows.Forms.ListView();
			this.m_clID = new System.Windows.Forms.ColumnHeader();
			this.m_clSensor = new System.Windows.Forms.ColumnHeader();
			this.m_clAD = new System.Windows.Forms.ColumnHeader();
			this.SuspendLayout();
			// 
			// m_lvChannels
			// 
			this.m_lvChannels.AccessibleDescription = null;
			this.m_lvChannels.AccessibleName = null;
			resources.ApplyResources(this.m_lvChannels, "m_lvChannels");
			this.m_lvChannels.BackgroundImage = null;
			this.m_lvChannels.CheckBoxes = true;
			this.m_lvChannels.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
																							this.m_clID,
																							this.m_clSensor,
																							this.m_clAD});
			this.m_lvChannels.Font = null;
			this.m_lvChannels.Name = "m_lvChannels";
			this.m_lvChannels.UseCompatibleStateImageBehavior = false;
			this.m_lvChannels.View = System.Windows.Forms.View.Details;
			// 
			// m_clID
			// 
			resources.ApplyResources(this.m_clID, "m_clID");
			// 
			// m_clSensor
			// 
			resources.ApplyResources(this.m_clSensor, "m_clSensor");
			// 
			// m_clAD
			// 
			resources.ApplyResources(this.m_clAD, "m_clAD");
			// 
			// PressureAutoCal
			// 
			this.AccessibleDescription = null;
			this.AccessibleName = null;
			resources.ApplyResources(this, "$this");
			this.BackgroundImage = null;
			this.Controls.Add(this.m_lvChannels);
			this.Font = null;
			this.Name = "PressureAutoCal";
			this.ResumeLayout(false);

		}
		#endregion
	}
}
