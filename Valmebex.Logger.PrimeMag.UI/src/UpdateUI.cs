/*
 * Lets code on any thread change WinForms controls. Off the UI thread, each method wraps itself in
 * a matching private delegate and queues it with BeginInvoke on the control's owning thread, where
 * the repeated call finds InvokeRequired false and applies the change. The caller returns at once,
 * so the change happens later.
 */
using System.Windows.Forms;

namespace Valmebex.Logger.PrimeMag.UI {
    public class UpdateUI {
        public void Close(Form form) {
            if( form.InvokeRequired )
            {
                // The delegate points back at this same method, so the queued call takes the
                // direct branch below.
                CloseForm del = new CloseForm(this.Close);
                // BeginInvoke does not wait, so Close may return before the form has closed.
                form.BeginInvoke(del, new object[] { form });
                return;
            }
            form.Close();
        }

        public void SetText(Control ctrl, string strText) {
            if( ctrl.InvokeRequired)
            {
                SetControlText del = new SetControlText(this.SetText);
                ctrl.BeginInvoke(del, new object[] { ctrl, strText });
                return;
            }
            ctrl.Text = strText;
        }

        public void EnableControl(Control ctrl, bool blnEnabled) {
            if( ctrl.InvokeRequired)
            {
                SetEnabled del = new SetEnabled(this.EnableControl);
                ctrl.BeginInvoke(del, new object[] { ctrl, blnEnabled });
                return;
            }
            ctrl.Enabled = blnEnabled;
        }

        public void ShowMessageBox(Form owner, string strText) {
            if(owner.InvokeRequired)
            {
                ShowMessageBoxForm del = new ShowMessageBoxForm(this.ShowMessageBox);
                owner.BeginInvoke(del, new object[] { owner, strText });
                return;
            }
            // This runs modally on the UI thread, so a background caller is not held up until the
            // user dismisses the box.
            MessageBox.Show(owner, strText);
        }

        public void SetComboBoxValue(ComboBox cmb, object value) {
            if (cmb.InvokeRequired)
            {
                SetComboBox del = new SetComboBox(this.SetComboBoxValue);
                cmb.BeginInvoke(del, new object[] { cmb, value });
                return;
            }
            cmb.SelectedValue = value;
        }

        public void SetChecked(CheckBox chk, bool blnChecked) {
            if (chk.InvokeRequired)
            {
                SetCheckBox del = new SetCheckBox(this.SetChecked);
                chk.BeginInvoke(del, new object[] { chk, blnChecked });
                return;
            }
            chk.Checked = blnChecked;
        }

        /// <summary>
        /// Each delegate's signature mirrors its public method, so the method group converts to it
        /// directly.
        /// </summary>
        private delegate void CloseForm(Form form);
        private delegate void ShowMessageBoxForm(Form owner, string strText);
        private delegate void SetControlText(Control ctrl, string strText);
        private delegate void SetEnabled(Control ctrl, bool blnEnabled);
        private delegate void SetComboBox(ComboBox cmb, object value);
        private delegate void SetCheckBox(CheckBox chk, bool blnChecked);
    }
}
