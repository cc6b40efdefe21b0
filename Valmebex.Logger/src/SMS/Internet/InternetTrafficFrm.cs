/*
 * A plug-in window that shows SMS gateway traffic in lists for sent rows, received rows, log lines
 * and errors. Sent, Received and Log may be called from any thread and pass their work to the UI
 * thread before touching a list. The form is shown only through a flag that ShowMe raises and the
 * Application.Idle handler acts on. A user's close is turned into a hide, while the owner's
 * Closing event sets m_bAppClosing and really closes it. Context menus show selected rows or hand
 * their number and message to the shared InternetSMSInterface to resend or forward.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Web;

using DalleRex.PlugIn;
using DalleRex.CommonLib;

namespace Valmebex.Logger.SMS.Internet
{
	/// <summary>
	/// Monitoring window for gateway traffic. A user closing it only hides it; it really closes when
	/// the owner passed to OwnerEx (or its MDI parent) closes, or the application exits.
	/// </summary>
	public class InternetTrafficFrm : System.Windows.Forms.Form, DalleRex.PlugIn.IPlugInForm
	{
        /// <summary>
        /// The first two signatures match AddMessage and the public Log, so each method can queue a
        /// call to itself on the thread that owns the lists.
        /// </summary>
        delegate void AddMessageDelegete( ListView lv, DateTime time, string number, string message );
        delegate void LogDelegate( int type, string message );
        delegate void ReceivedDelegate( DateTime time, string number, string message );

        /// <summary>
        /// The tab a Log line goes to.
        /// </summary>
        public enum MessageType { Information = 0, Error = 1 }

        /// <summary>
        /// Both add paths trim at 99 entries by literal index or count, not by this constant.
        /// </summary>
        const int m_nMaxMessages = 100;
        /// <summary>
        /// True once the owner starts closing. From then on, new rows and log lines are dropped and
        /// a close is no longer turned into a hide. The constructor and OwnerEx set it back to
        /// false.
        /// </summary>
        bool      m_bAppClosing;
        /// <summary>
        /// Set by ShowMe, read by the Idle handler, and cleared by the FormClosing handler whether
        /// the window closes or only hides.
        /// </summary>
        bool      m_bShowMe;

        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.GroupBox groupBox2;
        private System.Windows.Forms.ListView m_lvSent;
        private System.Windows.Forms.ListView m_lvReceived;
        private System.Windows.Forms.TabPage m_tpTraffic;
        private System.Windows.Forms.TabPage m_tpErrors;
        private System.Windows.Forms.ListView m_lvErrors;
        private System.Windows.Forms.ColumnHeader m_clSentTime;
        private System.Windows.Forms.ColumnHeader m_clSentNumber;
        private System.Windows.Forms.ColumnHeader m_clSentMessage;
        private System.Windows.Forms.ColumnHeader m_clReceivedTime;
        private System.Windows.Forms.ColumnHeader m_clReceivedNumber;
        private System.Windows.Forms.ColumnHeader m_clReceivedMessage;
        private System.Windows.Forms.ColumnHeader m_clErrorMessage;
        private System.Windows.Forms.TabControl m_tabControl;
        private System.Windows.Forms.ContextMenu m_mnuSent;
        private System.Windows.Forms.MenuItem m_mniViewSent;
        private System.Windows.Forms.MenuItem m_mniSendSent;
        private System.Windows.Forms.ContextMenu m_mnuReceived;
        private System.Windows.Forms.MenuItem m_mniViewReceived;
        private System.Windows.Forms.MenuItem m_mniSendHost;
        private System.Windows.Forms.TabPage m_tpMessages;
        private System.Windows.Forms.ColumnHeader columnHeader1;
        private System.Windows.Forms.ListView m_lvMessages;
        private System.Windows.Forms.ColumnHeader m_clMessages;
        private System.Windows.Forms.Panel pnlTraffic;
        private System.Windows.Forms.Splitter splitter1;
        private System.Windows.Forms.Panel pnlReceived;

        /// <summary>
        /// Required designer variable.
        /// </summary>
		private System.ComponentModel.Container components = null;
        private DalleRexHeader dalleRexHeader1;
        /// <summary>
        /// Used by the resend and forward menu items: the shared interface, whose clients and
        /// send thread do the work.
        /// </summary>
        private InternetSMSInterface m_Internet = InternetSMSInterface.Instance;

        #region IPlugInForm Members
        /// <summary>
        /// Has an empty body, so properties applied by the host leave this window unchanged.
        /// </summary>
        void DalleRex.PlugIn.IPlugInForm.ApplyProperties(object sender, DalleRex.PlugIn.PlugInPropertiesEventArgs e)
        {
        }

        /// <summary>
        /// Set once in the constructor and handed back through SourcePlugIn.
        /// </summary>
        IPlugBI m_objSourcePlugIn = null;
        DalleRex.PlugIn.IPlugBI DalleRex.PlugIn.IPlugInForm.SourcePlugIn
        {
            get
            {
                return m_objSourcePlugIn;
            }
        }

        bool DalleRex.PlugIn.IPlugInForm.CloseAfterCreate
        {
            get
            {
                return false;
            }
        }

        DalleRex.PlugIn.PWStatusBarPanel[] DalleRex.PlugIn.IPlugInForm.StatusBarPanels
        {
            get
            {
                return null;
            }
        }

        DalleRex.PlugIn.PWToolBar[] DalleRex.PlugIn.IPlugInForm.ToolBars
        {
            get
            {
                return null;
            }
        }

        DalleRex.PlugIn.PWTabPage[] DalleRex.PlugIn.IPlugInForm.PropertyPages
        {
            get
            {
                return null;
            }
        }
        #endregion

        /// <summary>
        /// Application.Idle is subscribed here and drives ShowMe.
        /// </summary>
        public InternetTrafficFrm( IPlugBI a_objSourcePlugIn )
		{
            m_objSourcePlugIn = a_objSourcePlugIn;

			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
            // Set before the window can be used, so messages are accepted until the owner starts
            // closing.
            m_bAppClosing = false;
            // The handler runs on every idle pass of the UI message loop. This is how a flag
            // raised by ShowMe becomes a Show call on the UI thread.
            System.Windows.Forms.Application.Idle += new EventHandler( Application_Idle );
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(InternetTrafficFrm));
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.m_lvSent = new System.Windows.Forms.ListView();
            this.m_clSentTime = new System.Windows.Forms.ColumnHeader();
            this.m_clSentNumber = new System.Windows.Forms.ColumnHeader();
            this.m_clSentMessage = new System.Windows.Forms.ColumnHeader();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.m_lvReceived = new System.Windows.Forms.ListView();
            this.m_clReceivedTime = new System.Windows.Forms.ColumnHeader();
            this.m_clReceivedNumber = new System.Windows.Forms.ColumnHeader();
            this.m_clReceivedMessage = new System.Windows.Forms.ColumnHeader();
            this.m_tabControl = new System.Windows.Forms.TabControl();
            this.m_tpTraffic = new System.Windows.Forms.TabPage();
            this.pnlTraffic = new System.Windows.Forms.Panel();
            this.pnlReceived = new System.Windows.Forms.Panel();
            this.splitter1 = new System.Windows.Forms.Splitter();
            this.m_tpMessages = new System.Windows.Forms.TabPage();
            this.m_lvMessages = new System.Windows.Forms.ListView();
            this.m_clMessages = new System.Windows.Forms.ColumnHeader();
            this.m_tpErrors = new System.Windows.Forms.TabPage();
            this.m_lvErrors = new System.Windows.Forms.ListView();
            this.m_clErrorMessage = new System.Windows.Forms.ColumnHeader();
            this.m_mnuSent = new System.Windows.Forms.ContextMenu();
            this.m_mniViewSent = new System.Windows.Forms.MenuItem();
            this.m_mniSendSent = new System.Windows.Forms.MenuItem();
            this.m_mnuReceived = new System.Windows.Forms.ContextMenu();
            this.m_mniViewReceived = new System.Windows.Forms.MenuItem();
            this.m_mniSendHost = new System.Windows.Forms.MenuItem();
            this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
            this.dalleRexHeader1 = new DalleRex.CommonLib.DalleRexHeader();
            this.groupBox1.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.m_tabControl.SuspendLayout();
            this.m_tpTraffic.SuspendLayout();
            this.pnlTraffic.SuspendLayout();
            this.pnlReceived.SuspendLayout();
            this.m_tpMessages.SuspendLayout();
            this.m_tpErrors.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupBox1
            // 
            this.groupBox1.AccessibleDescription = null;
            this.groupBox1.AccessibleName = null;
            resources.ApplyResources(this.groupBox1, "groupBox1");
            this.groupBox1.BackgroundImage = null;
            this.groupBox1.Controls.Add(this.m_lvSent);
            this.groupBox1.Font = null;
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.TabStop = false;
            // 
            // m_lvSent
            // 
            this.m_lvSent.AccessibleDescription = null;
            this.m_lvSent.AccessibleName = null;
            resources.ApplyResources(this.m_lvSent, "m_lvSent");
            this.m_lvSent.BackgroundImage = null;
            this.m_lvSent.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.m_clSentTime,
            this.m_clSentNumber,
            this.m_clSentMessage});
            this.m_lvSent.Font = null;
            this.m_lvSent.Name = "m_lvSent";
            this.m_lvSent.UseCompatibleStateImageBehavior = false;
            this.m_lvSent.View = System.Windows.Forms.View.Details;
            this.m_lvSent.MouseDown += new System.Windows.Forms.MouseEventHandler(this.m_lvSent_MouseDown);
            // 
            // m_clSentTime
            // 
            resources.ApplyResources(this.m_clSentTime, "m_clSentTime");
            // 
            // m_clSentNumber
            // 
            resources.ApplyResources(this.m_clSentNumber, "m_clSentNumber");
            // 
            // m_clSentMessage
            // 
            resources.ApplyResources(this.m_clSentMessage, "m_clSentMessage");
            // 
            // groupBox2
            // 
            this.groupBox2.AccessibleDescription = null;
            this.groupBox2.AccessibleName = null;
            resources.ApplyResources(this.groupBox2, "groupBox2");
            this.groupBox2.BackgroundImage = null;
            this.groupBox2.Controls.Add(this.m_lvReceived);
            this.groupBox2.Font = null;
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.TabStop = false;
            // 
            // m_lvReceived
            // 
            this.m_lvReceived.AccessibleDescription = null;
            this.m_lvReceived.AccessibleName = null;
            resources.ApplyResources(this.m_lvReceived, "m_lvReceived");
            this.m_lvReceived.BackgroundImage = null;
            this.m_lvReceived.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.m_clReceivedTime,
            this.m_clReceivedNumber,
            this.m_clReceivedMessage});
            this.m_lvReceived.Font = null;
            this.m_lvReceived.Name = "m_lvReceived";
            this.m_lvReceived.UseCompatibleStateImageBehavior = false;
            this.m_lvReceived.View = System.Windows.Forms.View.Details;
            this.m_lvReceived.MouseDown += new System.Windows.Forms.MouseEventHandler(this.m_lvReceived_MouseDown);
            // 
            // m_clReceivedTime
            // 
            resources.ApplyResources(this.m_clReceivedTime, "m_clReceivedTime");
            // 
            // m_clReceivedNumber
            // 
            resources.ApplyResources(this.m_clReceivedNumber, "m_clReceivedNumber");
            // 
            // m_clReceivedMessage
            // 
            resources.ApplyResources(this.m_clReceivedMessage, "m_clReceivedMessage");
            // 
            // m_tabControl
            // 
            this.m_tabControl.AccessibleDescription = null;
            this.m_tabControl.AccessibleName = null;
            resources.ApplyResources(this.m_tabControl, "m_tabControl");
            this.m_tabControl.BackgroundImage = null;
            this.m_tabControl.Controls.Add(this.m_tpTraffic);
            this.m_tabControl.Controls.Add(this.m_tpMessages);
            this.m_tabControl.Controls.Add(this.m_tpErrors);
            this.m_tabControl.Font = null;
            this.m_tabControl.Name = "m_tabControl";
            this.m_tabControl.SelectedIndex = 0;
            // 
            // m_tpTraffic
            // 
            this.m_tpTraffic.AccessibleDescription = null;
            this.m_tpTraffic.AccessibleName = null;
            resources.ApplyResources(this.m_tpTraffic, "m_tpTraffic");
            this.m_tpTraffic.BackgroundImage = null;
            this.m_tpTraffic.Controls.Add(this.pnlTraffic);
            this.m_tpTraffic.Font = null;
            this.m_tpTraffic.Name = "m_tpTraffic";
            // 
            // pnlTraffic
            // 
            this.pnlTraffic.AccessibleDescription = null;
            this.pnlTraffic.AccessibleName = null;
            resources.ApplyResources(this.pnlTraffic, "pnlTraffic");
            this.pnlTraffic.BackgroundImage = null;
            this.pnlTraffic.Controls.Add(this.pnlReceived);
            this.pnlTraffic.Controls.Add(this.splitter1);
            this.pnlTraffic.Controls.Add(this.groupBox1);
            this.pnlTraffic.Font = null;
            this.pnlTraffic.Name = "pnlTraffic";
            // 
            // pnlReceived
            // 
            this.pnlReceived.AccessibleDescription = null;
            this.pnlReceived.AccessibleName = null;
            resources.ApplyResources(this.pnlReceived, "pnlReceived");
            this.pnlReceived.BackgroundImage = null;
            this.pnlReceived.Controls.Add(this.groupBox2);
            this.pnlReceived.Font = null;
            this.pnlReceived.Name = "pnlReceived";
            // 
            // splitter1
            // 
            this.splitter1.AccessibleDescription = null;
            this.splitter1.AccessibleName = null;
            resources.ApplyResources(this.splitter1, "splitter1");
            this.splitter1.BackgroundImage = null;
            this.splitter1.Cursor = System.Windows.Forms.Cursors.HSplit;
            this.splitter1.Font = null;
            this.splitter1.Name = "splitter1";
            this.splitter1.TabStop = false;
            // 
            // m_tpMessages
            // 
            this.m_tpMessages.AccessibleDescription = null;
            this.m_tpMessages.AccessibleName = null;
            resources.ApplyResources(this.m_tpMessages, "m_tpMessages");
            this.m_tpMessages.BackgroundImage = null;
            this.m_tpMessages.Controls.Add(this.m_lvMessages);
            this.m_tpMessages.Font = null;
            this.m_tpMessages.Name = "m_tpMessages";
            // 
            // m_lvMessages
            // 
            this.m_lvMessages.AccessibleDescription = null;
            this.m_lvMessages.AccessibleName = null;
            resources.ApplyResources(this.m_lvMessages, "m_lvMessages");
            this.m_lvMessages.BackgroundImage = null;
            this.m_lvMessages.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.m_clMessages});
            this.m_lvMessages.Font = null;
            this.m_lvMessages.Name = "m_lvMessages";
            this.m_lvMessages.UseCompatibleStateImageBehavior = false;
            this.m_lvMessages.View = System.Windows.Forms.View.Details;
            // 
            // m_clMessages
            // 
            resources.ApplyResources(this.m_clMessages, "m_clMessages");
            // 
            // m_tpErrors
            // 
            this.m_tpErrors.AccessibleDescription = null;
            this.m_tpErrors.AccessibleName = null;
            resources.ApplyResources(this.m_tpErrors, "m_tpErrors");
            this.m_tpErrors.BackgroundImage = null;
            this.m_tpErrors.Controls.Add(this.m_lvErrors);
            this.m_tpErrors.Font = null;
            this.m_tpErrors.Name = "m_tpErrors";
            // 
            // m_lvErrors
            // 
            this.m_lvErrors.AccessibleDescription = null;
            this.m_lvErrors.AccessibleName = null;
            resources.ApplyResources(this.m_lvErrors, "m_lvErrors");
            this.m_lvErrors.BackgroundImage = null;
            this.m_lvErrors.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.m_clErrorMessage});
            this.m_lvErrors.Font = null;
            this.m_lvErrors.Name = "m_lvErrors";
            this.m_lvErrors.UseCompatibleStateImageBehavior = false;
            this.m_lvErrors.View = System.Windows.Forms.View.Details;
            // 
            // m_clErrorMessage
            // 
            resources.ApplyResources(this.m_clErrorMessage, "m_clErrorMessage");
            // 
            // m_mnuSent
            // 
            this.m_mnuSent.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.m_mniViewSent,
            this.m_mniSendSent});
            resources.ApplyResources(this.m_mnuSent, "m_mnuSent");
            // 
            // m_mniViewSent
            // 
            resources.ApplyResources(this.m_mniViewSent, "m_mniViewSent");
            this.m_mniViewSent.Index = 0;
            this.m_mniViewSent.Click += new System.EventHandler(this.m_mniViewSent_Click);
            // 
            // m_mniSendSent
            // 
            resources.ApplyResources(this.m_mniSendSent, "m_mniSendSent");
            this.m_mniSendSent.Index = 1;
            this.m_mniSendSent.Click += new System.EventHandler(this.m_mniSendSent_Click);
            // 
            // m_mnuReceived
            // 
            this.m_mnuReceived.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.m_mniViewReceived,
            this.m_mniSendHost});
            resources.ApplyResources(this.m_mnuReceived, "m_mnuReceived");
            // 
            // m_mniViewReceived
            // 
            resources.ApplyResources(this.m_mniViewReceived, "m_mniViewReceived");
            this.m_mniViewReceived.Index = 0;
            this.m_mniViewReceived.Click += new System.EventHandler(this.m_mniViewReceived_Click);
            // 
            // m_mniSendHost
            // 
            resources.ApplyResources(this.m_mniSendHost, "m_mniSendHost");
            this.m_mniSendHost.Index = 1;
            this.m_mniSendHost.Click += new System.EventHandler(this.m_mniSendHost_Click);
            // 
            // columnHeader1
            // 
            resources.ApplyResources(this.columnHeader1, "columnHeader1");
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
            // 
            // InternetTrafficFrm
            // 
            this.AccessibleDescription = null;
            this.AccessibleName = null;
            resources.ApplyResources(this, "$this");
            this.BackgroundImage = null;
            this.Controls.Add(this.dalleRexHeader1);
            this.Controls.Add(this.m_tabControl);
            this.Font = null;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "InternetTrafficFrm";
            this.Load += new System.EventHandler(this.InternetTrafficFrm_Load);
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.InternetTrafficFrm_Closing);
            this.groupBox1.ResumeLayout(false);
            this.groupBox2.ResumeLayout(false);
            this.m_tabControl.ResumeLayout(false);
            this.m_tpTraffic.ResumeLayout(false);
            this.pnlTraffic.ResumeLayout(false);
            this.pnlReceived.ResumeLayout(false);
            this.m_tpMessages.ResumeLayout(false);
            this.m_tpErrors.ResumeLayout(false);
            this.ResumeLayout(false);

        }
		#endregion

        /// <summary>
        /// Adds a row at the top of the sent list, with the time formatted by DateTime.ToString for
        /// the current culture.
        /// </summary>
        public void Sent( DateTime time, string number, string message )
        {
            AddMessage( m_lvSent, time, number, message );
        }

        /// <summary>
        /// Same as Sent, but the row goes to the received list that the forward menu reads.
        /// </summary>
        public void Received( DateTime time, string number, string message )
        {
            AddMessage( m_lvReceived, time, number, message );
        }

        /// <summary>
        /// Invoke is synchronous, so Sent and Received block the calling thread until the row is
        /// added.
        /// </summary>
        private void AddMessage( ListView lv, DateTime time, string number, string message )
        {
            // Off the UI thread, this re-enters AddMessage with the same arguments through the
            // delegate and then returns, so the body below runs once, on the thread that owns the
            // list.
            if( lv.InvokeRequired )
            {
                lv.Invoke( new AddMessageDelegete( AddMessage ), new object[] { lv, time, number, message } );
                return;
            }

            // Checked on the UI thread after marshalling, so rows that arrive once the owner is
            // closing are dropped.
            if( !m_bAppClosing )
            {
                // Locks on the ListView instance itself, the same object the private Log locks for
                // its list.
                lock( lv )
                {
                    // Column 0 holds the time, and the sub items add the number as column 1 and
                    // the message as column 2. DisplayItems and the resend and forward handlers
                    // read these same indexes.
                    ListViewItem lvi = lv.Items.Insert( 0, time.ToString() );
                    lvi.SubItems.Add( number );
                    lvi.SubItems.Add( message );

                    // Newest rows go to the top, so index 99 is the oldest. For example, 99 rows
                    // plus one new one makes 100, then the oldest is removed, leaving 99 after
                    // each add.
                    if( lv.Items.Count >= m_nMaxMessages )
                    {
                        lv.Items.RemoveAt( 99 );
                    }
                }
            }
        }

        /// <summary>
        /// Type 0 goes to the messages tab and type 1 to the errors tab. Any other type is ignored.
        /// </summary>
        public void Log( int type, string message )
        {
            // Only the messages list is tested. Both lists are created together in
            // InitializeComponent, so they share one owning thread.
            if( m_lvMessages.InvokeRequired )
            {
                // BeginInvoke returns at once, unlike AddMessage, so the caller does not wait.
                m_lvMessages.BeginInvoke( new LogDelegate( Log ), new object[] { type, message } );
                return;
            }

            // Checked after marshalling, so a line queued before the owner began closing is still
            // dropped if it runs afterwards.
            if( !m_bAppClosing )
            {
                switch( type )
                {
                    case 0:
                        Log( m_lvMessages, message );
                        break;

                    case 1:
                        Log( m_lvErrors, message );
                        break;
                }
            }
        }

        /// <summary>
        /// Writes a single-column row whose text is the local long time, a space and the message.
        /// </summary>
        private void Log( ListView lv, string message )
        {
            string msg;

            lock( lv )
            {
                // The time stamp is taken when the UI thread runs this, which can be later than
                // the Log call.
                msg = DateTime.Now.ToLongTimeString() + " " + message;
                lv.Items.Insert( 0, msg );

                // Caps the list at 99 rows, dropping the oldest at the bottom.
                if( lv.Items.Count > 99 )
                {
                    // The last row is the oldest because inserts go to index 0. For example, a
                    // 100th insert makes Count 100, so index 99 is removed and 99 rows remain.
                    lv.Items.RemoveAt( lv.Items.Count - 1 );
                }
            }
        }

        /// <summary>
        /// Each call adds one more Closing handler to the given owner.
        /// </summary>
        public void OwnerEx( Form owner )
        {
            // Clears the closing flag, so rows and log lines are accepted again under the new
            // owner.
            m_bAppClosing = false;
            Owner = owner;
            owner.Closing += new CancelEventHandler( owner_Closing );
        }

        /// <summary>
        /// Only raises a flag. The window is shown later from the Idle handler in the message loop.
        /// </summary>
        public void ShowMe()
        {
            m_bShowMe = true;
        }

        /// <summary>
        /// Writes each row as "time (number)", then the remaining columns one per line, with a
        /// dashed line between rows. An empty selection shows an empty box.
        /// </summary>
        private void DisplayItems( ListView.SelectedListViewItemCollection items )
        {
            // str collects the text for every selected row. ii counts the rows written so far, so
            // the separator goes before each row except the first.
            string str = "";
            int    ii = 0;

            foreach( ListViewItem lvi in items )
            {
                if( ii > 0 )
                {
                    str += "----------------------------\r\n\r\n";
                }

                // Rows from AddMessage have three columns. For example, a row with time t, number
                // 123 and message hi gives "t (123)", a blank line, then "hi".
                if( lvi.SubItems.Count > 1 )
                {
                    str += string.Format( "{0} ({1})\r\n\r\n", lvi.SubItems[0].Text, lvi.SubItems[1].Text );
                }

                // Columns from index 2 onward, here just the message, each take their own line.
                for( int j=2; j<lvi.SubItems.Count; j++ )
                {
                    str += lvi.SubItems[j].Text;
                    str += "\r\n";
                }

                ii++;
            }

            // Shown without an owner window, as one plain text box for the whole selection.
            MessageBox.Show( str );
        }

        private void m_lvReceived_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            // Both the view and the menu need a row that is already selected. With no selection,
            // the click does nothing.
            if( m_lvReceived.SelectedItems.Count > 0 )
            {
                switch( e.Button )
                {
                    case MouseButtons.Left:
                        // A double click shows the selected rows.
                        if( e.Clicks > 1 )
                        {
                            DisplayItems( m_lvReceived.SelectedItems );
                        }
                        break;

                    case MouseButtons.Right:
                        // Only a single right click opens the menu, so a fast second right click
                        // does not open it twice.
                        if( e.Clicks == 1 )
                        {
                            // The mouse point is relative to the list but the menu is placed
                            // relative to the form. The received list sits below the sent list, so
                            // the sent list's height is added.
                            Point pt = new Point( e.X + 20, e.Y + m_lvSent.Height + 60 );

                            m_mnuReceived.Show( this, pt );
                        }
                        break;
                }
            }
        }

        private void m_lvSent_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            if( m_lvSent.SelectedItems.Count > 0 )
            {
                switch( e.Button )
                {
                    case MouseButtons.Left:
                        if( e.Clicks > 1 )
                        {
                            DisplayItems( m_lvSent.SelectedItems );
                        }
                        break;

                    case MouseButtons.Right:
                        if( e.Clicks == 1 )
                        {
                            // The sent list is the upper one, so only fixed offsets are added to
                            // the mouse point.
                            Point pt = new Point( e.X + 20, e.Y + 60 );

                            m_mnuSent.Show( this, pt );
                        }
                        break;
                }
            }
        }

        private void m_mniViewSent_Click(object sender, System.EventArgs e)
        {
            DisplayItems( m_lvSent.SelectedItems );
        }

        private void m_mniSendSent_Click(object sender, System.EventArgs e)
        {
            // Each selected row is handed to the shared interface's SendMessage with its number
            // and message, for that interface to send.
            foreach( ListViewItem lvi in m_lvSent.SelectedItems )
            {
                // Only rows with a number and message column are resent. Rows are sent one at a
                // time in selection order.
                if( lvi.SubItems.Count > 2 )
                {
                    string number  = lvi.SubItems[1].Text;
                    string message = lvi.SubItems[2].Text;

                    if( ( message != null ) && ( number != null ) )
                    {
                        m_Internet.SendMessage( number, message );
                    }
                }
            }
        }

        private void m_mniViewReceived_Click(object sender, System.EventArgs e)
        {
            DisplayItems( m_lvReceived.SelectedItems );
        }

        private void m_mniSendHost_Click(object sender, System.EventArgs e)
        {
            // Forwards each selected received row through SendToHost, using the same column 1 and
            // column 2 layout as the resend path.
            foreach( ListViewItem lvi in m_lvReceived.SelectedItems )
            {
                if( lvi.SubItems.Count > 2 )
                {
                    string number   = lvi.SubItems[1].Text;
                    string message  = lvi.SubItems[2].Text;

                    if( ( message != null ) && ( number != null ) )
                    {
                        m_Internet.SendToHost( number, message );
                    }
                }
            }
        }

        private void InternetTrafficFrm_Load(object sender, System.EventArgs e)
        {
            // KeyPreview lets the form see Ctrl key presses before the focused list does.
            KeyPreview     = true;
            // The key handler is attached when the form loads rather than in InitializeComponent.
            this.KeyDown  += new KeyEventHandler( InternetTrafficFrm_KeyDown );
        }

        private void InternetTrafficFrm_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
        {
            // e.Control is true while a Ctrl key is held. The key value test below accepts either
            // of two values.
            if( e.Control )
            {
                // Every match opens a new command window owned by this form.
                if( ( e.KeyValue == 67 ) || ( e.KeyValue == 99 ) )
                {
                    SendCommandFrm frm = new SendCommandFrm();

                    frm.Owner = this;

                    // Shown modeless, so this window keeps taking rows while the command window is
                    // open. As an owned form, it closes when this form closes.
                    frm.Show();
                }
            }
        }

        private void owner_Closing( object sender, System.ComponentModel.CancelEventArgs e )
        {
            // Must be set before Close so the Closing handler does not cancel and hide.
            m_bAppClosing = true;
            // Close raises FormClosing on this form. With the flag already true, that handler
            // skips the cancel, so the window really closes instead of hiding.
            Close();
        }

        private void Application_Idle(object sender, EventArgs e)
        {
            // Runs on each idle pass but only calls Show while hidden and flagged.
            if( m_bShowMe && !Visible )
            {
                // Show on the hidden form makes it visible again. After that, Visible is true, so
                // later idle passes do nothing until the next hide.
                Show();
            }
        }

        private void InternetTrafficFrm_Closing(object sender, FormClosingEventArgs e)
        {
            // A user close only hides the window, so logging continues.
            if( !m_bAppClosing && e.CloseReason == CloseReason.UserClosing )
            {
                // Cancelling keeps the form and its lists alive. Hiding it lets a later ShowMe
                // bring back the same rows.
                e.Cancel = true;
                Visible  = false;
            }

            // Cleared in both cases so the Idle handler does not show the window again.
            m_bShowMe = false;
        }
    }
}
