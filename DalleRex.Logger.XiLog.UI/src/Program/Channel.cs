/*
 * Shows one logger channel's settings as tabs inside a tab control. When the control loads, Setup
 * checks whether the channel properties given to the constructor are digital or analogue. It then
 * adds a matching configuration tab, built with the parent site program form, and an events tab
 * built from the channel's events. Selecting a tab whose first control is the events view reloads
 * that view. Setup reads ParentObject at load time, so a value set after loading never reaches the
 * configuration tab.
 */
using System;
using DalleRex.Logger.XiLog.UI.Custom;
using Valmebex.Logger.XiLog.HW;
using Valmebex.Logger.XiLog.HW.Properties;
using XiLogLoggerPlugIn = DalleRex.Logger.XiLog.UI.XiLogLoggerPlugIn;
using DalleRex.Logger.XiLog.UI.Interfaces;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using DalleRex.Logger.XiLog.UI.Status;

namespace DalleRex.Logger.XiLog.UI.Program
{
    public class Channel:UserControl,IProgram, IManageDevice
    {
        #region class variables
        private ChannelProperties m_Channel;
        private XiLogLoggerPlugIn.ConnectionMode m_ConnectionMode;
        private DalleRex.Logger.XiLog.UI.Custom.TabControlEx m_tabChannel;
        private System.ComponentModel.Container components;
        private XiLogLogger m_Logger;
        private XiLogProperties m_Properties;
        private object m_parentObject;
        #endregion

        /// <summary>
        /// Leaves m_Channel null, so Setup matches neither channel type and adds no tabs.
        /// </summary>
        public Channel()
        {
            InitializeComponent();
        }

        public Channel(ChannelProperties ch)
        {
            InitializeComponent();
            m_Channel = ch;
            this.Text = m_Channel.Text;
        }

        private void Setup()
        {
            // Null when the parent object is not a site program form, and that null is passed on
            // to the configuration tab.
            XiLogLoggerSiteProgram f = ParentObject as XiLogLoggerSiteProgram;
            DigitalChannelProperties cd = m_Channel as DigitalChannelProperties;
            if (cd != null)
            {
                // Once two tabs exist this guard skips adding, so a second Load does not duplicate
                // them; a control already showing a configuration tab and an events tab still has
                // two tabs after loading again.
                if (m_tabChannel.TabCount < 2)
                {
                    DigitalChannelCfg ucCfg = new DigitalChannelCfg(f, cd);
                    ChannelEvents ucEvents = new ChannelEvents(cd.Events);
                    m_tabChannel.AddTab(ucCfg);
                    m_tabChannel.AddTab(ucEvents);
                }
            }
            AnalogueChannelProperties ad = m_Channel as AnalogueChannelProperties;
            if (ad != null)
            {
                if (m_tabChannel.TabCount < 2)
                {
                    AnalogueChannelCfg ucCfg = new AnalogueChannelCfg(f, ad);
                    ChannelEvents ucEvents = new ChannelEvents(ad.Events);
                    m_tabChannel.AddTab(ucCfg);
                    m_tabChannel.AddTab(ucEvents);
                }
            }
        }
        #region Interface Implentation

        public XiLogLogger Logger
        {
            get
            {
                return m_Logger;
            }
            set
            {
                m_Logger = value;
            }
        }

        public XiLogProperties Properties
        {
            get
            {
                return m_Properties;
            }
            set
            {
                m_Properties = value;
            }
        }
        public bool IsSerialOnly
        {
            get
            {
                return false;
            }

        }
        public object ParentObject
        {
            get
            {
                return m_parentObject;
            }
            set
            {
                m_parentObject = value;
            }
        }
        public XiLogLoggerPlugIn.ConnectionMode ConnectionMode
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
        #endregion Interface Implentation
        #region Component Designer generated code
        protected override void Dispose(bool disposing)
        {
            if (disposing)
                if (components != null)
                    components.Dispose();
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(Channel));
            this.m_tabChannel = new DalleRex.Logger.XiLog.UI.Custom.TabControlEx();
            this.SuspendLayout();
            // 
            // m_tabChannel
            // 
            this.m_tabChannel.AccessibleDescription = resources.GetString("m_tabChannel.AccessibleDescription");
            this.m_tabChannel.AccessibleName = resources.GetString("m_tabChannel.AccessibleName");
            this.m_tabChannel.Alignment = ((System.Windows.Forms.TabAlignment)(resources.GetObject("m_tabChannel.Alignment")));
            this.m_tabChannel.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("m_tabChannel.Anchor")));
            this.m_tabChannel.Appearance = ((System.Windows.Forms.TabAppearance)(resources.GetObject("m_tabChannel.Appearance")));
            this.m_tabChannel.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("m_tabChannel.BackgroundImage")));
            this.m_tabChannel.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("m_tabChannel.Dock")));
            this.m_tabChannel.Enabled = ((bool)(resources.GetObject("m_tabChannel.Enabled")));
            this.m_tabChannel.Font = ((System.Drawing.Font)(resources.GetObject("m_tabChannel.Font")));
            this.m_tabChannel.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("m_tabChannel.ImeMode")));
            this.m_tabChannel.ItemSize = ((System.Drawing.Size)(resources.GetObject("m_tabChannel.ItemSize")));
            this.m_tabChannel.Location = ((System.Drawing.Point)(resources.GetObject("m_tabChannel.Location")));
            this.m_tabChannel.Name = "m_tabChannel";
            this.m_tabChannel.Padding = ((System.Drawing.Point)(resources.GetObject("m_tabChannel.Padding")));
            this.m_tabChannel.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("m_tabChannel.RightToLeft")));
            this.m_tabChannel.SelectedIndex = 0;
            this.m_tabChannel.ShowToolTips = ((bool)(resources.GetObject("m_tabChannel.ShowToolTips")));
            this.m_tabChannel.Size = ((System.Drawing.Size)(resources.GetObject("m_tabChannel.Size")));
            this.m_tabChannel.TabIndex = ((int)(resources.GetObject("m_tabChannel.TabIndex")));
            this.m_tabChannel.Text = resources.GetString("m_tabChannel.Text");
            this.m_tabChannel.Visible = ((bool)(resources.GetObject("m_tabChannel.Visible")));
            this.m_tabChannel.SelectedIndexChanged += new System.EventHandler(this.m_tabChannel_SelectedIndexChanged);
            // 
            // Channel
            // 
            this.AccessibleDescription = resources.GetString("$this.AccessibleDescription");
            this.AccessibleName = resources.GetString("$this.AccessibleName");
            this.AutoScroll = ((bool)(resources.GetObject("$this.AutoScroll")));
            this.AutoScrollMargin = ((System.Drawing.Size)(resources.GetObject("$this.AutoScrollMargin")));
            this.AutoScrollMinSize = ((System.Drawing.Size)(resources.GetObject("$this.AutoScrollMinSize")));
            this.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("$this.BackgroundImage")));
            this.Controls.Add(this.m_tabChannel);
            this.Enabled = ((bool)(resources.GetObject("$this.Enabled")));
            this.Font = ((System.Drawing.Font)(resources.GetObject("$this.Font")));
            this.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("$this.ImeMode")));
            this.Location = ((System.Drawing.Point)(resources.GetObject("$this.Location")));
            this.Name = "Channel";
            this.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("$this.RightToLeft")));
            this.Size = ((System.Drawing.Size)(resources.GetObject("$this.Size")));
            this.Load += new System.EventHandler(this.Channel_Load);
            this.ResumeLayout(false);

        }
        #endregion
        private void Channel_Load(object sender, System.EventArgs e)
        {
            Setup();
        }

        /// <summary>
        /// Reloads the events view each time its tab is selected, so its content is refreshed on
        /// every visit rather than kept from when the tab was built; only the first control on the
        /// selected page is tested.
        /// </summary>
        private void m_tabChannel_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            if (m_tabChannel.SelectedTab != null)
            {
                if (m_tabChannel.SelectedTab.Controls[0] is ChannelEvents)
                {
                    ((ChannelEvents)m_tabChannel.SelectedTab.Controls[0]).Reload();
                }
            }
        }
    }
}
