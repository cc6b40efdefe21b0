/*
 * Shows a modal progress dialog that starts a given worker thread when it loads. It exposes header
 * text, footer text and progress bar limits for the thread's owner to set. The properties pass
 * straight through to the controls, and the header adds leading padding.
 */
using System;
using System.Drawing;
using DalleRex.CommonLib;
using System.Threading;
using System.Windows.Forms;


namespace Valmebex.Logger.PrimeMag.UI
{
    public class Progress : Form
    {
        private System.ComponentModel.IContainer components;
        private PictureBox pictureBox2;
        private PictureBox pictureBox1;
        private ProgressBar progressbar;
        private DalleRexHeader pwhHeader;
        private DalleRexHeader pwhFooter;

        #region Class Properties

        public string HeaderText
        {
            get { return pwhHeader.LabelText; }
            set
            {
                // Two spaces are prefixed, so the getter returns the padded text: setting
                // "Reading" reads back as "  Reading".
                pwhHeader.LabelText = "  " + value;
            }
        }

        public string FooterText
        {
            get { return pwhFooter.LabelText; }
            set
            {
                pwhFooter.LabelText = value;
            }
        }

        public int Min
        {
            get { return progressbar.Minimum; }
            set { progressbar.Minimum = value; }
        }

        public int Max
        {
            get { return progressbar.Maximum; }
            set { progressbar.Maximum = value; }
        }

        public int Value
        {
            get { return progressbar.Value; }
            // Passed straight to ProgressBar, which throws if the value falls outside Min to Max.
            set { progressbar.Value = value; }
        }

        #endregion

        private Thread mainThread;
        /// <summary>
        /// Argument for the thread; null selects the parameterless start.
        /// </summary>
        private object mainValues;

        public Progress(Thread thread)
            : this(thread, null)
        {
        }

        public Progress(Thread thread, object values)
        {
            mainValues = values;
            mainThread = thread;

            #region Windows Form Designer generated code

            InitializeComponent();

            #endregion
        }

        #region Windows Form Designer generated code

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                    components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Progress));
            this.pwhHeader = new DalleRex.CommonLib.DalleRexHeader();
            this.progressbar = new System.Windows.Forms.ProgressBar();
            this.pwhFooter = new DalleRex.CommonLib.DalleRexHeader();
            this.pictureBox2 = new System.Windows.Forms.PictureBox();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox2)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.SuspendLayout();
            // 
            // pwhHeader
            // 
            resources.ApplyResources(this.pwhHeader, "pwhHeader");
            this.pwhHeader.LabelText = "";
            this.pwhHeader.Name = "pwhHeader";
            this.pwhHeader.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // progressbar
            // 
            resources.ApplyResources(this.progressbar, "progressbar");
            this.progressbar.Name = "progressbar";
            // 
            // pwhFooter
            // 
            resources.ApplyResources(this.pwhFooter, "pwhFooter");
            this.pwhFooter.LabelText = "";
            this.pwhFooter.Name = "pwhFooter";
            this.pwhFooter.TextAlign = System.Drawing.ContentAlignment.BottomRight;
            // 
            // pictureBox2
            // 
            resources.ApplyResources(this.pictureBox2, "pictureBox2");
            this.pictureBox2.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(30)))), ((int)(((byte)(114)))), ((int)(((byte)(178)))));
            this.pictureBox2.Name = "pictureBox2";
            this.pictureBox2.TabStop = false;
            // 
            // pictureBox1
            // 
            resources.ApplyResources(this.pictureBox1, "pictureBox1");
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.TabStop = false;
            // 
            // Progress
            // 
            resources.ApplyResources(this, "$this");
            this.Controls.Add(this.progressbar);
            this.Controls.Add(this.pwhHeader);
            this.Controls.Add(this.pwhFooter);
            this.Controls.Add(this.pictureBox2);
            this.Controls.Add(this.pictureBox1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.Name = "Progress";
            this.Load += new System.EventHandler(this.Progress_Load);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox2)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            this.ResumeLayout(false);

        }
        #endregion

        private void Progress_Load(object sender, EventArgs e)
        {
            // Start(object) requires a thread built with ParameterizedThreadStart; the
            // single-argument constructor passes null, so those threads take the plain Start.
            if (mainValues == null)
                mainThread.Start();
            else
                mainThread.Start(mainValues);
        }    
    }
}
