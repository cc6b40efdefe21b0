/*
 * A user control that lets the user choose between reading back only the current day or a date
 * range, and which channel (A or B) to read. The constructor limits the date pickers so that the
 * end is yesterday or earlier and the start is at least one day before the end. Each change of the
 * end date moves that start limit. The channel is kept in a field that the radio-button handlers
 * and SetChannel update and GetChannel reads. Choosing "today" disables the date and channel
 * controls, and choosing "between" enables them again.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Resources;
using System.Text;
using System.Windows.Forms;

namespace Valmebex.Logger.XiLog.Wmr.UI
{
    /// <summary>
    /// Lets the user choose the readback period and channel.
    /// </summary>
    public class ReadbackRemoteControl : System.Windows.Forms.UserControl
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
		private System.ComponentModel.Container components;
        private System.Windows.Forms.RadioButton m_rnSendToday;
        private System.Windows.Forms.RadioButton m_rbnSendBetween;
        private System.Windows.Forms.Label lblChannelReadback;
        private System.Windows.Forms.RadioButton radioChannelB;
        private System.Windows.Forms.RadioButton radioChannelA;
        private System.Windows.Forms.DateTimePicker dtpEndDate;
        private System.Windows.Forms.Label lblEndDate;
        private System.Windows.Forms.DateTimePicker dtpStartDate;
        private System.Windows.Forms.Panel pnlChooseChannel;
        private System.Windows.Forms.Label m_lblStartDate;
               
        /// <summary>
        /// Language resource file.
        /// </summary>
        static private ResourceManager resourceManager = new ResourceManager("XiLog.Wmr.UI.Languages.Language", System.Reflection.Assembly.GetExecutingAssembly());

        /// <summary>
        /// Readback channel A or B: selected in the readback channel panel or set via SetChannel.
        /// </summary>
	    private ReadbackForm.ReadbackChannel m_enChannel;
        /// <summary>
        /// True if the readback data of this day only have to be sent, false if there are selected two dates
        /// for the period.
        /// </summary>
        public bool SendToday
        {
            get
            {
                // The two period radio buttons form a pair, so false here means the date range
                // applies.
                return m_rnSendToday.Checked;
            }
        }
        /// <summary>
        /// Primary constructor.
        /// </summary>
		public ReadbackRemoteControl()
		{
            //
			// The InitializeComponent() call is required for Windows Forms designer support.
			//
			InitializeComponent();
            //read data always for the day before day of the user´s local time
            dtpEndDate.Value = DateTime.Now.AddDays(-1);
            // The end picker cannot go past yesterday, so a range never includes today. For
            // example, at any time on 10 March the end is 9 March.
            dtpEndDate.MaxDate = dtpEndDate.Value;
            dtpStartDate.Value = dtpEndDate.Value.AddMonths(-1);
            // This keeps the start at least one day before the end. Continuing the example, the
            // start defaults to 9 February and may go up to 8 March.
            dtpStartDate.MaxDate = dtpEndDate.Value.AddDays(-1);
            // The channel handlers are already attached by InitializeComponent, so this line also
            // sets m_enChannel to Channel_A.
            radioChannelA.Checked = true;
		}
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
            {
                components.Dispose();
            }
			base.Dispose(disposing);
		}
        /// <summary>
        /// This method is required for Windows Forms designer support.
        /// Do not change the method contents inside the source code editor. The Forms designer might
        /// not be able to load this method if it was changed manually.
        /// </summary>
		private void InitializeComponent()
		{
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ReadbackRemoteControl));
            this.m_rnSendToday = new System.Windows.Forms.RadioButton();
            this.m_rbnSendBetween = new System.Windows.Forms.RadioButton();
            this.m_lblStartDate = new System.Windows.Forms.Label();
            this.dtpStartDate = new System.Windows.Forms.DateTimePicker();
            this.lblChannelReadback = new System.Windows.Forms.Label();
            this.radioChannelB = new System.Windows.Forms.RadioButton();
            this.radioChannelA = new System.Windows.Forms.RadioButton();
            this.dtpEndDate = new System.Windows.Forms.DateTimePicker();
            this.lblEndDate = new System.Windows.Forms.Label();
            this.pnlChooseChannel = new System.Windows.Forms.Panel();
            this.pnlChooseChannel.SuspendLayout();
            this.SuspendLayout();
            // 
            // m_rnSendToday
            // 
            this.m_rnSendToday.AccessibleDescription = null;
            this.m_rnSendToday.AccessibleName = null;
            resources.ApplyResources(this.m_rnSendToday, "m_rnSendToday");
            this.m_rnSendToday.BackgroundImage = null;
            this.m_rnSendToday.Checked = true;
            this.m_rnSendToday.Font = null;
            this.m_rnSendToday.Name = "m_rnSendToday";
            this.m_rnSendToday.TabStop = true;
            this.m_rnSendToday.CheckedChanged += new System.EventHandler(this.m_rnSendToday_CheckedChanged);
            // 
            // m_rbnSendBetween
            // 
            this.m_rbnSendBetween.AccessibleDescription = null;
            this.m_rbnSendBetween.AccessibleName = null;
            resources.ApplyResources(this.m_rbnSendBetween, "m_rbnSendBetween");
            this.m_rbnSendBetween.BackgroundImage = null;
            this.m_rbnSendBetween.Font = null;
            this.m_rbnSendBetween.Name = "m_rbnSendBetween";
            this.m_rbnSendBetween.CheckedChanged += new System.EventHandler(this.m_rbnSendBetween_CheckedChanged);
            // 
            // m_lblStartDate
            // 
            this.m_lblStartDate.AccessibleDescription = null;
            this.m_lblStartDate.AccessibleName = null;
            resources.ApplyResources(this.m_lblStartDate, "m_lblStartDate");
            this.m_lblStartDate.Font = null;
            this.m_lblStartDate.Name = "m_lblStartDate";
            // 
            // dtpStartDate
            // 
            this.dtpStartDate.AccessibleDescription = null;
            this.dtpStartDate.AccessibleName = null;
            resources.ApplyResources(this.dtpStartDate, "dtpStartDate");
            this.dtpStartDate.BackgroundImage = null;
            this.dtpStartDate.CalendarFont = null;
            this.dtpStartDate.CustomFormat = null;
            this.dtpStartDate.Font = null;
            this.dtpStartDate.Format = System.Windows.Forms.DateTimePickerFormat.Short;
            this.dtpStartDate.Name = "dtpStartDate";
            // 
            // lblChannelReadback
            // 
            this.lblChannelReadback.AccessibleDescription = null;
            this.lblChannelReadback.AccessibleName = null;
            resources.ApplyResources(this.lblChannelReadback, "lblChannelReadback");
            this.lblChannelReadback.Font = null;
            this.lblChannelReadback.Name = "lblChannelReadback";
            // 
            // radioChannelB
            // 
            this.radioChannelB.AccessibleDescription = null;
            this.radioChannelB.AccessibleName = null;
            resources.ApplyResources(this.radioChannelB, "radioChannelB");
            this.radioChannelB.BackgroundImage = null;
            this.radioChannelB.Font = null;
            this.radioChannelB.Name = "radioChannelB";
            this.radioChannelB.CheckedChanged += new System.EventHandler(this.radioChannelB_CheckedChanged);
            // 
            // radioChannelA
            // 
            this.radioChannelA.AccessibleDescription = null;
            this.radioChannelA.AccessibleName = null;
            resources.ApplyResources(this.radioChannelA, "radioChannelA");
            this.radioChannelA.BackgroundImage = null;
            this.radioChannelA.Font = null;
            this.radioChannelA.Name = "radioChannelA";
            this.radioChannelA.CheckedChanged += new System.EventHandler(this.radioChannelA_CheckedChanged);
            // 
            // dtpEndDate
            // 
            this.dtpEndDate.AccessibleDescription = null;
            this.dtpEndDate.AccessibleName = null;
            resources.ApplyResources(this.dtpEndDate, "dtpEndDate");
            this.dtpEndDate.BackgroundImage = null;
            this.dtpEndDate.CalendarFont = null;
            this.dtpEndDate.CustomFormat = null;
            this.dtpEndDate.Font = null;
            this.dtpEndDate.Format = System.Windows.Forms.DateTimePickerFormat.Short;
            this.dtpEndDate.Name = "dtpEndDate";
            this.dtpEndDate.ValueChanged += new System.EventHandler(this.dtpEndDate_ValueChanged);
            // 
            // lblEndDate
            // 
            this.lblEndDate.AccessibleDescription = null;
            this.lblEndDate.AccessibleName = null;
            resources.ApplyResources(this.lblEndDate, "lblEndDate");
            this.lblEndDate.Font = null;
            this.lblEndDate.Name = "lblEndDate";
            // 
            // pnlChooseChannel
            // 
            this.pnlChooseChannel.AccessibleDescription = null;
            this.pnlChooseChannel.AccessibleName = null;
            resources.ApplyResources(this.pnlChooseChannel, "pnlChooseChannel");
            this.pnlChooseChannel.BackgroundImage = null;
            this.pnlChooseChannel.Controls.Add(this.radioChannelA);
            this.pnlChooseChannel.Controls.Add(this.lblChannelReadback);
            this.pnlChooseChannel.Controls.Add(this.radioChannelB);
            this.pnlChooseChannel.Font = null;
            this.pnlChooseChannel.Name = "pnlChooseChannel";
            // 
            // ReadbackRemoteControl
            // 
            this.AccessibleDescription = null;
            this.AccessibleName = null;
            resources.ApplyResources(this, "$this");
            this.BackgroundImage = null;
            this.Controls.Add(this.pnlChooseChannel);
            this.Controls.Add(this.lblEndDate);
            this.Controls.Add(this.dtpEndDate);
            this.Controls.Add(this.dtpStartDate);
            this.Controls.Add(this.m_lblStartDate);
            this.Controls.Add(this.m_rbnSendBetween);
            this.Controls.Add(this.m_rnSendToday);
            this.Font = null;
            this.Name = "ReadbackRemoteControl";
            this.pnlChooseChannel.ResumeLayout(false);
            this.ResumeLayout(false);

		}
        
        /// <summary>
        /// Returns the two selected dates if the start date is not after the end date.
        /// </summary>
        /// <returns>True if the dates were returned.</returns>
        public bool GetStartEndDate(ref DateTime a_dtStartDate, ref DateTime a_dtEndDate)
        {
            bool bOk = false;
            // Only the date parts are compared, so the time of day on either picker cannot reject
            // a valid range.
            if (dtpStartDate.Value.Date <= dtpEndDate.Value.Date)
            {
                // The full picker values, including their time of day, are written only on
                // success. On failure the caller's variables stay unchanged.
                a_dtStartDate = dtpStartDate.Value;
                a_dtEndDate = dtpEndDate.Value;
                bOk = true;
               
            }
            else // error
            {
                resourceManager.GetString("srStartTimeError");
            }
            return bOk;
        }

        public ReadbackForm.ReadbackChannel GetChannel()
        {
            return m_enChannel;
        }

        public void SetChannel(ReadbackForm.ReadbackChannel a_enChannel)
        {
            m_enChannel = a_enChannel;
            // With Channel_UserSelect the radio buttons keep their state, and the field holds
            // UserSelect until the user clicks a channel.
            if (a_enChannel != ReadbackForm.ReadbackChannel.Channel_UserSelect)
                (a_enChannel == ReadbackForm.ReadbackChannel.Channel_B ? radioChannelB : radioChannelA).Checked = true;
        }

        private void radioChannelA_CheckedChanged(object sender, EventArgs e)
        {
            // CheckedChanged also fires when the button is unchecked, so only the newly checked
            // button updates the field.
            if (radioChannelA.Checked == true)
            {
                m_enChannel = ReadbackForm.ReadbackChannel.Channel_A;
            }
        }

        private void radioChannelB_CheckedChanged(object sender, EventArgs e)
        {
            if (radioChannelB.Checked == true)
            {
                m_enChannel = ReadbackForm.ReadbackChannel.Channel_B;
            }
        }

        private void m_rnSendToday_CheckedChanged(object sender, EventArgs e)
        {
            if (m_rnSendToday.Checked == true)
            {
                // The channel panel is disabled together with the dates, so the channel can only
                // be picked for a range readback.
                m_lblStartDate.Enabled = lblEndDate.Enabled = dtpEndDate.Enabled = dtpStartDate.Enabled = pnlChooseChannel.Enabled = false;
            }
        }

        private void m_rbnSendBetween_CheckedChanged(object sender, EventArgs e)
        {
            if (m_rbnSendBetween.Checked == true)
            {
                m_lblStartDate.Enabled = lblEndDate.Enabled = dtpEndDate.Enabled = dtpStartDate.Enabled = pnlChooseChannel.Enabled = true;
            }
        }

        private void dtpEndDate_ValueChanged(object sender, EventArgs e)
        {
            // The start limit follows the end so the start stays at least one day before the end.
            dtpStartDate.MaxDate = dtpEndDate.Value.AddDays(-1);
        }
    }
}
