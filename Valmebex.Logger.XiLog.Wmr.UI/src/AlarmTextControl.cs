/*
 * Exposes three text boxes as string properties for cable-cut, door and commissioning-mode alarm
 * texts. Each box's TextChanged is forwarded as its own parameterless event, so a parent can react
 * to edits in one box.
 */
using System;
using System.Windows.Forms;

namespace Valmebex.Logger.XiLog.Wmr.UI
{
    public partial class AlarmTextControl : UserControl
    {
        /// <summary>
        /// The delegate carries no arguments, so handlers read the new value back through the
        /// matching property.
        /// </summary>
        public delegate void SettingsChanged();

        public event SettingsChanged OnCableCutAlarmTextChanged;
        public event SettingsChanged OnDoorAlarmTextChanged;
        public event SettingsChanged OnCommisModeAlarmTextChanged;

        public AlarmTextControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Reads and writes the text box directly; no separate copy of the string is kept.
        /// </summary>
        public string CableCutAlarmText
        {
            get
            {
                return this.tbCableCutAlarmText.Text;
            }
            set
            {
                this.tbCableCutAlarmText.Text = value;
            }
        }

        public string DoorAlarmText
        {
            get
            {
                return this.tbDoorAlarmText.Text;
            }
            set
            {
                this.tbDoorAlarmText.Text = value;
            }
        }

        public string CommisionModeAlarmText
        {
            get
            {
                return this.tbCommisModeAlarmText.Text;
            }
            set
            {
                this.tbCommisModeAlarmText.Text = value;
            }
        }

        private void tbCableCutAlarmText_TextChanged(object sender, EventArgs e)
        {
            // The null check skips raising the event when nothing is subscribed. Assigning the
            // property from code also changes Text, so programmatic updates raise the event as
            // well.
            if (OnCableCutAlarmTextChanged != null)
            {
                OnCableCutAlarmTextChanged();
            }
        }

        private void tbDoorAlarmText_TextChanged(object sender, EventArgs e)
        {
            if (OnDoorAlarmTextChanged != null)
            {
                OnDoorAlarmTextChanged();
            }
        }

        private void tbCommisModeAlarmText_TextChanged(object sender, EventArgs e)
        {
            if (OnCommisModeAlarmTextChanged != null)
            {
                OnCommisModeAlarmTextChanged();
            }
        }
    }
}
