/*
 * A TextBox that rejects any keystroke failing the phone-number character check with a message,
 * and on losing focus warns about an invalid full number and reduces it to digits. KeyDown fires
 * before KeyPress in Windows Forms, so the flag KeyDown sets from the copy/paste helper lets the
 * KeyPress that follows be swallowed.
 */
using System;
using System.Text.RegularExpressions;
using Microsoft.CSharp;
using System.Windows.Forms;

using DalleRex.CommonLib;

using Valmebex.Logger.XiLog.HW.Properties;
using Valmebex.Logger.XiLog.HW;

namespace DalleRex.Logger.XiLog.UI.Custom
{
	public class PhoneNumberCtrl: TextBox
	{
        /// <summary>
        /// Set by KeyDown from the copy/paste helper's result and cleared by the next KeyPress,
        /// which it suppresses.
        /// </summary>
        bool controlEntered = false;
        public PhoneNumberCtrl()
        {
            this.KeyPress += new KeyPressEventHandler(PhoneNumberCtrl_KeyPress);
            this.LostFocus += new EventHandler(PhoneNumberCtrl_LostFocus);
            this.KeyDown+=new KeyEventHandler(PhoneNumberCtrl_KeyDown);
        }
        private void PhoneNumberCtrl_KeyPress(object sender, KeyPressEventArgs e)

        {
            // Enter is swallowed as well, so it never reaches the text or the character check.
            if (controlEntered||e.KeyChar=='\r')
            {
                controlEntered = false;
                e.Handled = true;
                return;
            }
            if (!XiLogProperties.IsPhoneNumber(e.KeyChar))
            {
                MessageBox.Show(XiLogRes.GetResourceString("srErrPhoneNumber"));
                e.Handled = true;   
            }
            else
            {
                m_OldNumber = this.Text;
            }
        }

        string m_OldNumber = "";
        private void PhoneNumberCtrl_LostFocus(object sender, EventArgs e)
        {
            // An empty box is allowed and is left unchecked.
            if ((this.Text.Length > 0 )&& (!XiLogProperties.IsPhoneNumber(this.Text)))
            {
                MessageBox.Show(string.Format(XiLogRes.GetResourceString("srErrPhoneNumber2"),this.Text));
                // A leading plus is kept and every other non-digit is stripped, so "+44 (0) 12-34"
                // becomes "+4401234".
                string s = this.Text.StartsWith("+")?"+":"";
                this.Text = s+Regex.Replace(this.Text,"[^0-9]","");
            }
        }
        private void PhoneNumberCtrl_KeyDown(object sender, KeyEventArgs e)
        {
     
            controlEntered = PWKeyPress.CopyPasteTextBox(sender, e);         

         
        }
	}
}
