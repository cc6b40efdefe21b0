using System.Windows.Forms;
using Valmebex.Logger.XiLog.HW;

namespace DalleRex.Logger.XiLog.UI.Custom
{
    /// <summary>
    /// Tab page that takes its caption from the page it hosts and places that page at a fixed
    /// position and size.
    /// </summary>
    public class TabPageEx  : TabPage
    {
        UserControl m_Ctrl;
        public TabPageEx()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The hosted control's Text must already be set, as the page classes do in their
        /// constructors. The control is sized here but not added to Controls, so the caller must
        /// add it.
        /// </summary>
        public TabPageEx(UserControl ctrl)
        {
            InitializeComponent();
            m_Ctrl = ctrl;
            this.Text = m_Ctrl.Text;
            m_Ctrl.Location = new System.Drawing.Point(17, 17);
            m_Ctrl.Size = new System.Drawing.Size(384, 360);
            m_Ctrl.TabIndex = 0;
        }
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            // 
            // TabPageEx
            // 
            this.Location = new System.Drawing.Point(4, 22);
            this.Size = new System.Drawing.Size(376, 238);
            this.Text = XiLogRes.GetResourceString("srChannels");
        }
    }
}
