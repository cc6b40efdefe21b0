/*
 * A WinForms user control that shows one board's flow total, flow and pressure as two-decimal text
 * with units. Each group is hidden or shown by a bit mask and by the logger's channel counts. The
 * constructor that takes board and logger properties fills the labels at once. UpdateData reads
 * the board and then applies visibility, so ShowValues must be set before an update for the mask
 * to matter. ResetData resets the board and redraws.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DalleRex.Logger.XiLog.UI.Interfaces;
using Valmebex.Logger.XiLog.HW.Properties;
using Valmebex.Logger.XiLog.HW;

namespace DalleRex.Logger.XiLog.UI.Status
{
	/// <summary>
	/// Summary description for ChannelLoggerInfo.
	/// </summary>
	public class ChannelLoggerInfo : UserControl, IUpdate
	{
        /// <summary>
        /// "F2" gives two decimal places, so 12.3456 shows as 12.35.
        /// </summary>
        private const string DECIMAL_FORMAT = "F2";

		private BoardProperties m_Board;
		private XiLogProperties m_XiLog;

		private Label m_lblFT;
		private Label m_lblFlowTotalValue;
		private Label m_lblPressureValue;
        private Label m_lblPressureUnits;
		private Label m_lblFlowValue;
		private Label m_lblFlowUnits;
		private Label m_lblPressure;
		private Label m_lblFlow;
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public BoardProperties Board
		{
			get{return m_Board;}
		}

        public XiLogProperties XiLog
        {
            get { return m_XiLog; }
            set { m_XiLog = value; }
        }

    	/// <summary>
    	/// Chains to the parameterless constructor so the labels exist before UpdateData fills
    	/// them; the mask is still 0 here, so every group starts hidden.
    	/// </summary>
    	public ChannelLoggerInfo(BoardProperties board, XiLogProperties xiLog) : this()
		{
			m_Board = board;
		    m_XiLog = xiLog;
            UpdateData();
		}

        public ChannelLoggerInfo()
        {
            InitializeComponent();

            // Clears the unit text so nothing shows before data arrives.
            m_lblFlowUnits.Text = "";
            m_lblPressureUnits.Text = "";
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ChannelLoggerInfo));
            this.m_lblPressure = new System.Windows.Forms.Label();
            this.m_lblFlow = new System.Windows.Forms.Label();
            this.m_lblFT = new System.Windows.Forms.Label();
            this.m_lblFlowTotalValue = new System.Windows.Forms.Label();
            this.m_lblPressureValue = new System.Windows.Forms.Label();
            this.m_lblPressureUnits = new System.Windows.Forms.Label();
            this.m_lblFlowValue = new System.Windows.Forms.Label();
            this.m_lblFlowUnits = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // m_lblPressure
            // 
            this.m_lblPressure.AccessibleDescription = null;
            this.m_lblPressure.AccessibleName = null;
            resources.ApplyResources(this.m_lblPressure, "m_lblPressure");
            this.m_lblPressure.Font = null;
            this.m_lblPressure.Name = "m_lblPressure";
            // 
            // m_lblFlow
            // 
            this.m_lblFlow.AccessibleDescription = null;
            this.m_lblFlow.AccessibleName = null;
            resources.ApplyResources(this.m_lblFlow, "m_lblFlow");
            this.m_lblFlow.Font = null;
            this.m_lblFlow.Name = "m_lblFlow";
            // 
            // m_lblFT
            // 
            this.m_lblFT.AccessibleDescription = null;
            this.m_lblFT.AccessibleName = null;
            resources.ApplyResources(this.m_lblFT, "m_lblFT");
            this.m_lblFT.Font = null;
            this.m_lblFT.Name = "m_lblFT";
            // 
            // m_lblFlowTotalValue
            // 
            this.m_lblFlowTotalValue.AccessibleDescription = null;
            this.m_lblFlowTotalValue.AccessibleName = null;
            resources.ApplyResources(this.m_lblFlowTotalValue, "m_lblFlowTotalValue");
            this.m_lblFlowTotalValue.Font = null;
            this.m_lblFlowTotalValue.Name = "m_lblFlowTotalValue";
            // 
            // m_lblPressureValue
            // 
            this.m_lblPressureValue.AccessibleDescription = null;
            this.m_lblPressureValue.AccessibleName = null;
            resources.ApplyResources(this.m_lblPressureValue, "m_lblPressureValue");
            this.m_lblPressureValue.Font = null;
            this.m_lblPressureValue.Name = "m_lblPressureValue";
            // 
            // m_lblPressureUnits
            // 
            this.m_lblPressureUnits.AccessibleDescription = null;
            this.m_lblPressureUnits.AccessibleName = null;
            resources.ApplyResources(this.m_lblPressureUnits, "m_lblPressureUnits");
            this.m_lblPressureUnits.Font = null;
            this.m_lblPressureUnits.Name = "m_lblPressureUnits";
            // 
            // m_lblFlowValue
            // 
            this.m_lblFlowValue.AccessibleDescription = null;
            this.m_lblFlowValue.AccessibleName = null;
            resources.ApplyResources(this.m_lblFlowValue, "m_lblFlowValue");
            this.m_lblFlowValue.Font = null;
            this.m_lblFlowValue.Name = "m_lblFlowValue";
            // 
            // m_lblFlowUnits
            // 
            this.m_lblFlowUnits.AccessibleDescription = null;
            this.m_lblFlowUnits.AccessibleName = null;
            resources.ApplyResources(this.m_lblFlowUnits, "m_lblFlowUnits");
            this.m_lblFlowUnits.Font = null;
            this.m_lblFlowUnits.Name = "m_lblFlowUnits";
            // 
            // ChannelLoggerInfo
            // 
            this.AccessibleDescription = null;
            this.AccessibleName = null;
            resources.ApplyResources(this, "$this");
            this.BackgroundImage = null;
            this.Controls.Add(this.m_lblFlowTotalValue);
            this.Controls.Add(this.m_lblFlowUnits);
            this.Controls.Add(this.m_lblFlowValue);
            this.Controls.Add(this.m_lblPressureUnits);
            this.Controls.Add(this.m_lblPressureValue);
            this.Controls.Add(this.m_lblFT);
            this.Controls.Add(this.m_lblPressure);
            this.Controls.Add(this.m_lblFlow);
            this.Font = null;
            this.Name = "ChannelLoggerInfo";
            this.ResumeLayout(false);
		}
		#endregion

		/// <summary>
		/// Any board type other than Slave, including unlisted values, gives the master caption;
		/// with no board the base text is returned.
		/// </summary>
		public override string ToString()
		{
			string	_return = "";
			if (m_Board != null)
			{
				switch (m_Board.Board)
				{
					case BoardProperties.BoardType.Slave:
						_return = XiLogRes.GetResourceString("srSlave"); 
						break;
					case BoardProperties.BoardType.Master:
						_return = XiLogRes.GetResourceString("srMaster"); 
						break;
					default:
						_return = XiLogRes.GetResourceString("srMaster");
						break;
				}
				return _return;
			}
			else
				return base.ToString();
		}

		/// <summary>
		/// Read-only and always mirrors ToString, so the caption follows the board type.
		/// </summary>
		public override string Text
		{
			get { return this.ToString(); }
		}

        /// <summary>
        /// Reports whether the flow group is shown, going by the unit label's visibility from the
        /// last update.
        /// </summary>
        public bool GetTotalFlow()
        {
            return m_lblFlowUnits.Visible;
        }

        /// <summary>
        /// Any exception while reading the board or setting labels is passed to the plug-in's error
        /// log instead of propagating.
        /// </summary>
        public void UpdateData()
        {
            try
            {
                this.m_lblFlowTotalValue.Text = m_Board.FlowTotal.ToString(DECIMAL_FORMAT);
                this.m_lblFlowValue.Text = m_Board.Flow.ToString(DECIMAL_FORMAT);
                this.m_lblFlowUnits.Text = m_Board.FlowDataUnit; ;
                // The resource key is "sr" plus the board's description, so "Depth" gives
                // "srDepth".
                this.m_lblPressure.Text = XiLogRes.GetResourceString("sr" + this.m_Board.PressureDepthDescription);
                this.m_lblPressureValue.Text = m_Board.Pressure.ToString(DECIMAL_FORMAT);
                this.m_lblPressureUnits.Text = m_Board.PressureDataUnit; ;
                // Visibility is recomputed on every update, so a new mask only takes effect here.
                this.ShowHideControls();
            }
            catch (Exception ex)
            {
                XiLogLoggerPlugIn.LogError(this, ex);
            }
        }

        /// <summary>
        /// Write-only mask of FlowValues bits; setting it does not redraw.
        /// </summary>
        public int ShowValues
        {
            set 
            { 
                m_ShowValues = value; 
            }
        }


        private void ShowHideControls()
        {
            // Pressure needs its mask bit and at least one analogue channel.
            bool bShow = ((m_ShowValues & (int)XiLogProperties.FlowValues.Pressure) > 0) ? true : false;
            if (this.XiLog.LoggerType.NumberAnalogueChannels == 0)
            {
                bShow = false;
            }
            this.m_lblPressure.Visible = bShow;
            this.m_lblPressureValue.Visible = bShow;
            this.m_lblPressureUnits.Visible = bShow;


            // Flow needs its mask bit and at least one digital channel.
            bShow = ((m_ShowValues & (int)XiLogProperties.FlowValues.Flow) > 0) ? true : false;
            if (this.XiLog.LoggerType.NumberDigitalChannels == 0)
            {
                bShow = false;
            }
            this.m_lblFlow.Visible = bShow;
            this.m_lblFlowValue.Visible = bShow;
            this.m_lblFlowUnits.Visible = bShow;

            // Flow total depends only on its mask bit.
            bShow = ((m_ShowValues & (int)XiLogProperties.FlowValues.FlowTotal) > 0) ? true : false;
            this.m_lblFT.Visible = bShow;
            this.m_lblFlowTotalValue.Visible = bShow;
        }

        int m_ShowValues = 0;

        public void ResetData()
        {
            // The board is reset before the update so the labels show the cleared values.
            m_Board.Reset();
            UpdateData();
            Refresh();
        }
    }
}
