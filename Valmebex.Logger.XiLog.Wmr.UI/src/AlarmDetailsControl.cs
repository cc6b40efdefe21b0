/*
 * A user control for editing a logger's alarm settings. A checkbox enables or locks the settings
 * panel, the High and Low radio buttons set a cable-cut trigger byte, and an embedded
 * AlarmTextControl holds three alarm texts. PopulateVisual loads the trigger and texts from a
 * config into the controls, and PopulateLoggerConfig copies the checkbox, trigger and texts back
 * into a config. The defaults button refills the texts from a WmrProperties object that the
 * constructor creates.
 */
using Valmebex.Logger.XiLog.Wmr.DB;
using System;
using System.Reflection;
using System.Resources;
using System.Windows.Forms;

namespace Valmebex.Logger.XiLog.Wmr.UI
{
    public partial class AlarmDetailsControl : UserControl
    {
        private static ResourceManager resourceManager = new ResourceManager("XiLog.Wmr.UI.Languages.Language", Assembly.GetExecutingAssembly());
        private WmrProperties m_WmrProperties;
        private byte m_CableCutAlarmTrigger;

        public AlarmDetailsControl()
        {
            this.InitializeComponent();
            this.PopulateControl();
        }

        private void PopulateControl()
        {
            this.Text = resourceManager.GetString("srAlarmDetails");
            // The panel follows the checkbox, so the trigger and texts stay read-only until the
            // box is checked; the CheckedChanged handler keeps this in step afterwards.
            this.pnlAlarmSettings.Enabled = ckbChangeValue.Checked;
            this.rbuttonHigh.Select();

            //get WMR properties
            Byte Parameter = 0x01;
            // This object supplies the default texts used by btnSetDefaults_Click.
            m_WmrProperties = new WmrProperties(ref Parameter);
        }

        public void PopulateLoggerConfig(ref XiLogWMRLoggerConfig a_objWmrLoggerConfig)
        {
            a_objWmrLoggerConfig.ChangeAlarmValue = this.ckbChangeValue.Checked;
            // Holds the byte last written by rbuttonHigh_CheckedChanged: 1 when High was checked,
            // 0 otherwise.
            a_objWmrLoggerConfig.CableCutAlarmTrigger = this.m_CableCutAlarmTrigger;
            a_objWmrLoggerConfig.CableCutAlarmText = this.alarmTextControl1.CableCutAlarmText;
            a_objWmrLoggerConfig.DoorAlarmText = this.alarmTextControl1.DoorAlarmText;
            a_objWmrLoggerConfig.CommisionModeAlarmText = this.alarmTextControl1.CommisionModeAlarmText;
        }

        private void ckbChangeValue_CheckedChanged(object sender, EventArgs e)
        {
            this.pnlAlarmSettings.Enabled = ckbChangeValue.Checked;
        }

        private void btnSetDefaults_Click(object sender, EventArgs e)
        {
            // If the properties object is absent, the button leaves the current texts unchanged.
            if (m_WmrProperties != null)
            {
                this.alarmTextControl1.CableCutAlarmText = m_WmrProperties.CableCutAlarmText;
                this.alarmTextControl1.DoorAlarmText = m_WmrProperties.DoorAlarmText;
                this.alarmTextControl1.CommisionModeAlarmText = m_WmrProperties.CommisionModeAlarmText;
            }            
        }

        private void rbuttonHigh_CheckedChanged(object sender, EventArgs e)
        {
            // Convert.ToByte turns true into 1 and false into 0. Only High has a handler, but the
            // two buttons share a panel, so checking Low unchecks High and this stores 0.
            m_CableCutAlarmTrigger = Convert.ToByte(rbuttonHigh.Checked);
        }

        internal void PopulateVisual(XiLogWMRLoggerConfig m_objWmrLoggerConfig)
        {
            if (m_objWmrLoggerConfig != null)
            {
                // Any nonzero trigger selects High (for example 1 gives High, 0 gives Low).
                // Setting Checked raises rbuttonHigh_CheckedChanged when the state changes, which
                // updates the stored byte.
                if (Convert.ToBoolean(m_objWmrLoggerConfig.CableCutAlarmTrigger))
                {
                    this.rbuttonHigh.Checked = true;
                }
                else
                {
                    this.rButtonLow.Checked = true;
                }

                this.alarmTextControl1.CableCutAlarmText = m_objWmrLoggerConfig.CableCutAlarmText;
                this.alarmTextControl1.DoorAlarmText = m_objWmrLoggerConfig.DoorAlarmText;
                this.alarmTextControl1.CommisionModeAlarmText = m_objWmrLoggerConfig.CommisionModeAlarmText;
            }
        }
    }
}
