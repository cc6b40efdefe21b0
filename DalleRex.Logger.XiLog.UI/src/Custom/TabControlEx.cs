/*
 * Wraps user controls in new tab pages and grows the tab control, and then its parent, so that
 * each added control fits. It also passes UpdateData and ResetData on to every IUpdate control on
 * its pages. Callers use the public AddTab, which hands off to a static helper that works on any
 * TabControl.
 */
using System.Windows.Forms;
using System.Drawing;
using DalleRex.Logger.XiLog.UI.Interfaces;

namespace DalleRex.Logger.XiLog.UI.Custom
{
    public class TabControlEx : TabControl, IUpdate
    {
        public TabControlEx()
        {
        }

        public void AddTab(UserControl ctrl)
        {
            TabControlEx.AddTab(this, ctrl);
        }

        private static void AddTab(TabControl tabCtrl, UserControl ctrl)
        {
            // Margin in pixels added when growing a size; the tab control's height gets twice this
            // margin.
            int extra = 10;
            TabPage page = new TabPage();
            page.SuspendLayout();
            page.Location = new System.Drawing.Point(0, 0);
            page.Name = ctrl.Text;
            page.Size = new System.Drawing.Size(ctrl.Width, ctrl.Height);
            page.TabIndex = 1;
            page.Text = ctrl.Text;

            // The control goes on the page first: Mono selects the first page added, raising
            // SelectedIndexChanged, whose handlers read the page's control.
            page.Controls.Add(ctrl);
            tabCtrl.TabPages.Add(page);

            ctrl.Location = new System.Drawing.Point(4, 4);
            page.ResumeLayout(false);

            // make sure all controls are visible
            if (tabCtrl.Size.Width < ctrl.Width)
            {
                // Example: a 300-wide control in a 250-wide tab control makes it 310 wide, with
                // its height unchanged.
                tabCtrl.Size = new Size(ctrl.Width + extra, tabCtrl.Size.Height);
            }

            if (tabCtrl.Size.Height < ctrl.Height)
            {
                // This check reads the width already set above, so only the height changes; for
                // example, a control 200 high gives a height of 220.
                tabCtrl.Size = new Size(tabCtrl.Size.Width, ctrl.Height + (extra * 2));
            }

            // The parent is resized after the tab control so it compares against the tab control's
            // new size; without a parent, only the tab control grows.
            if (tabCtrl.Parent != null)
            {
                if (tabCtrl.Parent.Size.Width < tabCtrl.Size.Width)
                {
                    tabCtrl.Parent.Size = new Size(tabCtrl.Size.Width + extra, tabCtrl.Parent.Size.Height);
                }

                if (tabCtrl.Parent.Size.Height < tabCtrl.Size.Height)
                {
                    tabCtrl.Parent.Size = new Size(tabCtrl.Parent.Size.Width, tabCtrl.Size.Height + extra);
                }
            }

        }

        #region IUpdate Members

        public void UpdateData()
        {
            // Only direct children of each page are reached, and controls that do not implement
            // IUpdate are skipped.
            foreach (TabPage page in this.TabPages)
            {
                foreach (Control c in page.Controls)
                {
                    IUpdate ctrl = c as IUpdate;
                    if (ctrl != null)
                    {
                        ctrl.UpdateData();
                    }
                }
            }
        }

        public void ResetData()
        {

            // Walks the pages in the same order as UpdateData, and reaches the same direct
            // children.
            foreach (TabPage page in this.TabPages)
            {
                foreach (Control c in page.Controls)
                {
                    IUpdate ctrl = c as IUpdate;
                    if (ctrl != null)
                    {
                        ctrl.ResetData();
                    }
                }
            }
        }

        #endregion
    }
}
