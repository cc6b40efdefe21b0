/*
 * A NumericUpDown that filters keystrokes to digits and a single culture decimal separator, then
 * checks the text against Minimum and Maximum when focus leaves. The Type given to the constructor
 * decides how GetValue parses the text. The two subclasses fix that type to float or short.
 * CompareHighLow works across two controls: it reports a broken high/low pair and resets one of
 * them.
 */
using System;
using System.Windows.Forms;
using Valmebex.Logger;
using Valmebex.Logger.XiLog.HW;
using Valmebex.Logger.XiLog.HW.Properties;
using System.Globalization;

namespace DalleRex.Logger.XiLog.UI.Custom
{
	public class NumberCtrl : NumericUpDown
	{

        /// <summary>
        /// Read by GetValue, SetDefault and the key filter; the four fields below are the types it
        /// is compared against.
        /// </summary>
        private Type m_Type = typeof(int);
        private Type m_typeDouble = typeof(double);
        private Type m_typeFloat = typeof(float);
        private Type m_typeShort = typeof(short);
        private Type m_typeInt = typeof(int);

        private string m_OldValue = "";
        /// <summary>
        /// Text edits raise ValueChanged instead of TextChanged, so ValueChanged listeners see
        /// every edit.
        /// </summary>
        protected override void OnTextChanged(EventArgs e) {
            base.OnValueChanged(e);
        }
        public NumberCtrl() {
            Init();
            m_Type = m_typeInt;
        }
        public NumberCtrl(System.Type t){
            Init();
            m_Type = t;
        }
        /// <summary>
        /// Runs before either constructor assigns m_Type, so SetDefault here sees the int type from
        /// the field initialiser and writes "0".
        /// </summary>
        private void Init(){
            this.Maximum = 999999;
            this.Minimum = 0;
            SetDefault();
            this.KeyPress += new KeyPressEventHandler(NumberCtrl_KeyPress);
            this.LostFocus += new EventHandler(NumberCtrl_LostFocus);
        }
        public void Reset(){
            base.Text = m_OldValue;
        }
        /// <summary>
        /// Swallows a decimal separator unless the type is double or float and the text has none
        /// yet. For example, with "." as separator on a float control, "15" accepts a "." but "1.5"
        /// blocks a second one.
        /// </summary>
        private void NumberCtrl_KeyPress(object sender, KeyPressEventArgs e) {
            char decChar = CultureInfo.CurrentUICulture.NumberFormat.NumberDecimalSeparator[0];
            if (e.KeyChar == decChar){
                if (NumberType == m_typeDouble || NumberType == m_typeFloat) {
                    if (this.Text.IndexOf(decChar) == -1) {
                        return;
                    }
                }
                e.Handled = true;
                return;
            }

            if (!XiLogProperties.IsNumeric(e.KeyChar)){
                e.Handled = true;
                MessageBox.Show(XiLogRes.GetResourceString("srErrNumbersOnly"));
            }
        }
        /// <summary>
        /// Gives true for read-only controls. Gives false for empty, unparsable or out-of-range
        /// text, or on any exception. The range message appears only when message is true.
        /// </summary>
        private bool CheckNumber(string text, bool message){
            try{
                // if this is readonly, doesn't need checking
                if(ReadOnly){
                    return true;
                }

                if (text.Length == 0) {
                    return false;
                }
                // not a blank is it a number?
                if (!IsNumber(text)) {
                    return false;
                }
                // verify min/max
                double dblValue = Double.Parse(text);
                // For example, limits of 0 and 0 accept any number.
                if (Minimum != Maximum) { // min == max == undefined
                    if (dblValue < (double)Minimum || dblValue > (double)Maximum) {
                        if (message){
                            MessageRange();
                        }
                        return false;
                    }
                }
            }catch{return false;}
            
            return true;
        }
        public void DataBind(object dataSource, string srcProperty){
            this.DataBindings.Add("Text", dataSource, srcProperty);
        }
        /// <summary>
        /// Short values go through double and a checked cast, so "2.7" gives 2 and "40000" throws
        /// OverflowException. int.Parse throws on "2.5". Any other type falls back to int parsing.
        /// </summary>
        public object GetValue() {
            if (NumberType == m_typeDouble){
                return Double.Parse(Text);
            }else if (NumberType == m_typeFloat) {
                return float.Parse(Text);
            }else if (NumberType == m_typeShort) {
                return checked((short)Double.Parse(Text));
            } else if (NumberType == m_typeInt) {
                return int.Parse(Text);
            }
            return Int32.Parse(Text);
        }
        private void MessageRange(){
            MessageBox.Show(string.Format(XiLogRes.GetResourceString("srMinMax"), Minimum, Maximum), XiLogRes.GetResourceString("srError"));
        }
        public Type NumberType{
            get { return m_Type; }
        }
        private void SetDefault(){
            if (NumberType == m_typeDouble || NumberType == m_typeFloat) {
                Text = "0.0";
            } else {
                Text = "0";
            }
        }
        private static bool IsNumber(string v){
            try{
                double.Parse(v);
                return true;
            }catch{}
            return false;
        }

        /// <summary>
        /// Both branches test the same condition, low above high; MustBeHigher only picks which
        /// control is reset. For example, with high "5" and low "8", true resets tbHigh and false
        /// resets tbLow. Empty text skips the check.
        /// </summary>
        public static void CompareHighLow(NumberCtrl tbHigh, NumberCtrl tbLow, bool MustBeHigher){
            if (tbHigh.Text.Length > 0 && tbLow.Text.Length > 0) {
                double n0 = double.Parse(tbHigh.Text);
                double n1 = double.Parse(tbLow.Text);
                if (MustBeHigher) {
                    if (n0 < n1) {
                        MessageBox.Show(string.Format(XiLogRes.GetResourceString("srErrHighLow"), n0, n1));
                        tbHigh.Reset();
                    }
                }else {
                    if (n1 > n0) {
                        MessageBox.Show(string.Format(XiLogRes.GetResourceString("srErrLowHigh"), n1, n0));
                        tbLow.Reset();
                    }
                }        
            }
        }

        /// <summary>
        /// Cuts digits past the second decimal place toward zero: 12.349 becomes 12.34 and -1.239
        /// becomes -1.23.
        /// </summary>
        public void TruncateValue() {
            this.Value = Math.Truncate(this.Value * 100) / 100;
        }

        /// <summary>
        /// Only reports; the text stays as typed whatever CheckNumber returns.
        /// </summary>
        private void NumberCtrl_LostFocus(object sender, EventArgs e) {
            this.CheckNumber(this.Text, true);
        }
    }

    public class NumberCtrlFloat : NumberCtrl {
        public NumberCtrlFloat() : base(typeof(float)){
            this.DecimalPlaces = 2;
        }
    }

    /// <summary>
    /// Two decimal places are shown, but GetValue drops the fraction when it casts to short.
    /// </summary>
    public class NumberCtrlShort : NumberCtrl {
        public NumberCtrlShort() : base(typeof(short)) {
            this.DecimalPlaces = 2;
        }
    }
}
