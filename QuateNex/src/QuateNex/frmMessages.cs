/*
 * Shows a log of application messages in a list view, newest first, keeping at most 100 of them.
 * The queue m_Messages holds messages oldest first, and the list view shows them in reverse order.
 * RefreshMessages rebuilds the view from the queue, while AddMessage updates both step by step.
 * Both move to the form's thread with BeginInvoke when called from another thread. Each row is
 * coloured, given an icon and grouped by message type; column widths can be copied to and from a
 * settings object, and double-clicking a row opens its details.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using DalleRex.CommonLib;
using System.Drawing;

namespace QuateNex
{
    internal class frmMessages : Form
    {
        /// <summary>
        /// Both the queue and the list view are trimmed to this many entries.
        /// </summary>
        private const int m_nMaxMessages = 100;
        private const int m_nDefaultColumnWidth = 25;
        private System.Windows.Forms.ListView listView;
        private System.Windows.Forms.ColumnHeader columnHeaderDate;
        private System.Windows.Forms.ColumnHeader columnHeaderType;
        private System.Windows.Forms.ColumnHeader columnHeaderMessage;
        private System.Windows.Forms.ToolTip toolTips;
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.CheckBox checkBoxGroup;
        private System.Windows.Forms.ImageList imageListMessages;
        private DalleRex.CommonLib.DalleRexHeader dalleRexHeader1;
        Queue<PWMessage> m_Messages = new Queue<PWMessage>();

        public frmMessages(IEnumerable<PWMessage> a_Messages)
        {
            InitializeComponent();
            foreach (PWMessage currMessage in a_Messages)
            {
                m_Messages.Enqueue(currMessage);
            }
            RefreshMessages();
        }

        public void RefreshMessages()
        {
            if (InvokeRequired)
            {
                // BeginInvoke queues the call on the UI thread and returns at once, so callers on
                // other threads do not wait for the redraw.
                BeginInvoke(new Action(RefreshMessages));
                return;
            }

            while (m_Messages.Count > m_nMaxMessages)
            {
                m_Messages.Dequeue();
            }

            listView.Items.Clear();
            foreach (PWMessage currMessage in m_Messages.ToList().Reverse<PWMessage>())
            {
                listView.Items.Add(GetNewListItem(currMessage));
            }
        }

        public void AddMessage(PWMessage newMessage)
        {
            if (InvokeRequired) // so the add is being done on the same thread as form, so we won't lockup
            {
                this.BeginInvoke(new Action<PWMessage>(AddMessage), newMessage);
                return;
            }

            m_Messages.Enqueue(newMessage);
            // New messages go to the top; with 100 shown, adding one makes 101, and the oldest,
            // which is the last row, is removed along with the queue's head.
            listView.Items.Insert(0, GetNewListItem(newMessage));
            while (m_Messages.Count > m_nMaxMessages)
            {
                m_Messages.Dequeue();
            }
            while (listView.Items.Count > m_nMaxMessages)
            {
                listView.Items.RemoveAt(listView.Items.Count - 1);
            }
        }

        private ListViewItem GetNewListItem(PWMessage currentMessage)
        {
            ListViewItem listItem = currentMessage.GetListViewItem();
            // The message type's numeric value is used as the group index, so enum values must
            // line up with the five groups added in InitializeComponent; the image indexes below
            // follow the image list order in the same way.
            listItem.Group = listView.Groups[(Int32)currentMessage.Type];
            switch (currentMessage.Type)
            {
                case MessageType.MessageEnum.Debug:
                    listItem.ImageIndex = 0;
                    break;
                case MessageType.MessageEnum.Error:
                    listItem.ForeColor = Color.DarkRed;
                    listItem.ImageIndex = 1;
                    break;
                case MessageType.MessageEnum.InternetMessage:
                    listItem.ForeColor = Color.DarkBlue;
                    listItem.ImageIndex = 2;
                    break;
                case MessageType.MessageEnum.Message:
                    listItem.ForeColor = Color.DarkGreen;
                    listItem.ImageIndex = 3;
                    break;
                case MessageType.MessageEnum.Warning:
                    listItem.ForeColor = Color.DarkOrange;
                    listItem.ImageIndex = 4;
                    break;
            }

            return listItem;
        }


        public void setColumnWidth(MessagesCtrlSettings messagesSetting)
        {
            columnHeaderDate.Width = messagesSetting.ColumnHeaderDateWidth;
            columnHeaderMessage.Width = messagesSetting.ColumnHeaderMessageWidth;
            columnHeaderType.Width = messagesSetting.ColumnHeaderTypeWidth;
        }

        public void getColumnWidth(MessagesCtrlSettings messagesSetting)
        {
            messagesSetting.ColumnHeaderDateWidth = columnHeaderDate.Width;
            messagesSetting.ColumnHeaderMessageWidth = columnHeaderMessage.Width;
            messagesSetting.ColumnHeaderTypeWidth = columnHeaderType.Width;
        }

        /// <summary>
        /// GetNewListItem's indexes rely on the group order and image list order set here; groups
        /// stay hidden until checkBoxGroup is ticked.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmMessages));
            this.dalleRexHeader1 = new DalleRex.CommonLib.DalleRexHeader();
            this.listView = new System.Windows.Forms.ListView();
            this.columnHeaderDate = new System.Windows.Forms.ColumnHeader();
            this.columnHeaderType = new System.Windows.Forms.ColumnHeader();
            this.columnHeaderMessage = new System.Windows.Forms.ColumnHeader();
            this.imageListMessages = new System.Windows.Forms.ImageList(this.components);
            this.toolTips = new System.Windows.Forms.ToolTip(this.components);
            this.checkBoxGroup = new System.Windows.Forms.CheckBox();
            this.SuspendLayout();
            // 
            // dalleRexHeader1
            // 
            this.dalleRexHeader1.AccessibleDescription = null;
            this.dalleRexHeader1.AccessibleName = null;
            resources.ApplyResources(this.dalleRexHeader1, "dalleRexHeader1");
            this.dalleRexHeader1.BackgroundImage = null;
            this.dalleRexHeader1.Font = null;
            this.dalleRexHeader1.LabelText = "";
            this.dalleRexHeader1.Name = "dalleRexHeader1";
            this.dalleRexHeader1.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.toolTips.SetToolTip(this.dalleRexHeader1, resources.GetString("dalleRexHeader1.ToolTip"));
            // 
            // listView
            // 
            this.listView.AccessibleDescription = null;
            this.listView.AccessibleName = null;
            resources.ApplyResources(this.listView, "listView");
            this.listView.BackgroundImage = null;
            this.listView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeaderDate,
            this.columnHeaderType,
            this.columnHeaderMessage});
            this.listView.Font = null;
            this.listView.FullRowSelect = true;
            this.listView.Groups.AddRange(new System.Windows.Forms.ListViewGroup[] {
            new System.Windows.Forms.ListViewGroup(resources.GetString("listView.Groups")),
            new System.Windows.Forms.ListViewGroup(resources.GetString("listView.Groups1")),
            new System.Windows.Forms.ListViewGroup(resources.GetString("listView.Groups2")),
            new System.Windows.Forms.ListViewGroup(resources.GetString("listView.Groups3")),
            new System.Windows.Forms.ListViewGroup(resources.GetString("listView.Groups4"))});
            this.listView.Name = "listView";
            this.listView.ShowGroups = false;
            this.listView.ShowItemToolTips = true;
            this.listView.SmallImageList = this.imageListMessages;
            this.toolTips.SetToolTip(this.listView, resources.GetString("listView.ToolTip"));
            this.listView.UseCompatibleStateImageBehavior = false;
            this.listView.View = System.Windows.Forms.View.Details;
            this.listView.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.listView_MouseDoubleClick);
            this.listView.ColumnWidthChanged += new System.Windows.Forms.ColumnWidthChangedEventHandler(this.listView_ColumnWidthChanged);
            // 
            // columnHeaderDate
            // 
            this.columnHeaderDate.Tag = "";
            resources.ApplyResources(this.columnHeaderDate, "columnHeaderDate");
            // 
            // columnHeaderType
            // 
            resources.ApplyResources(this.columnHeaderType, "columnHeaderType");
            // 
            // columnHeaderMessage
            // 
            resources.ApplyResources(this.columnHeaderMessage, "columnHeaderMessage");
            // 
            // imageListMessages
            // 
            this.imageListMessages.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageListMessages.ImageStream")));
            this.imageListMessages.TransparentColor = System.Drawing.Color.Transparent;
            this.imageListMessages.Images.SetKeyName(0, "DebugGreen.ico");
            this.imageListMessages.Images.SetKeyName(1, "CloseIcon_Small.png");
            this.imageListMessages.Images.SetKeyName(2, "Message.ico");
            this.imageListMessages.Images.SetKeyName(3, "Site.ico");
            this.imageListMessages.Images.SetKeyName(4, "Warning.ico");
            // 
            // checkBoxGroup
            // 
            this.checkBoxGroup.AccessibleDescription = null;
            this.checkBoxGroup.AccessibleName = null;
            resources.ApplyResources(this.checkBoxGroup, "checkBoxGroup");
            this.checkBoxGroup.BackColor = System.Drawing.Color.Transparent;
            this.checkBoxGroup.BackgroundImage = null;
            this.checkBoxGroup.Font = null;
            this.checkBoxGroup.Name = "checkBoxGroup";
            this.toolTips.SetToolTip(this.checkBoxGroup, resources.GetString("checkBoxGroup.ToolTip"));
            this.checkBoxGroup.UseVisualStyleBackColor = false;
            this.checkBoxGroup.CheckedChanged += new System.EventHandler(this.checkBoxGroup_CheckedChanged);
            // 
            // frmMessages
            // 
            this.AccessibleDescription = null;
            this.AccessibleName = null;
            resources.ApplyResources(this, "$this");
            this.BackgroundImage = null;
            this.Controls.Add(this.checkBoxGroup);
            this.Controls.Add(this.listView);
            this.Controls.Add(this.dalleRexHeader1);
            this.Font = null;
            this.Name = "frmMessages";
            this.toolTips.SetToolTip(this, resources.GetString("$this.ToolTip"));
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private void checkBoxGroup_CheckedChanged(object sender, EventArgs e)
        {
            listView.ShowGroups = checkBoxGroup.Checked;
        }

        private void listView_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                var q = listView.HitTest(e.X, e.Y);
                if (q.Item != null)
                {
                    // The row's Tag is cast with as, so a row whose Tag is not a PWMessage passes
                    // null to the details form.
                    frmMessageDetails messageDetails = new frmMessageDetails(q.Item.Tag as PWMessage);
                    messageDetails.ShowDialog(this);
                }
            }
        }

        private void listView_ColumnWidthChanged(object sender, ColumnWidthChangedEventArgs e)
        {
            // The user can widen or decrease the width by using the Column divider.
            int iCurrentWidth = listView.Columns[e.ColumnIndex].Width;
            // Example: dragging a column to 10 pixels snaps it back to 25.
            if (iCurrentWidth < m_nDefaultColumnWidth)  // the user cannot reduce the width below the minimum
            {
                listView.Columns[e.ColumnIndex].Width = m_nDefaultColumnWidth;  // we reset the width to the minimum.
            }
        }
    }
}
