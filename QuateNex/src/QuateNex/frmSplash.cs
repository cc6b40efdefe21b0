using System;
using System.Windows.Forms;
using System.Reflection;
using System.Drawing;

namespace QuateNex
{
	public class frmSplash : System.Windows.Forms.Form
	{
		#region "//Declarations"

		private Bitmap m_Logo;

		private Timer m_TimerFade = new Timer();

		private bool m_blnFadeIn = true;

		private Brush m_textBrush = new SolidBrush(Color.FromArgb(187,186,193));
		private Brush m_copyBrush = new SolidBrush(Color.FromArgb(31,37,97));
		private Font m_textFont = new Font("Arial",8,FontStyle.Bold);
		private string m_Version = "";
		private string m_Copyright = "";
		private string m_Message = "";
        static private Valmebex.Utilities.ResourceManagerEx resourceManager = new Valmebex.Utilities.ResourceManagerEx("DalleRex.Language", System.Reflection.Assembly.GetExecutingAssembly());

		#endregion

        #region "//Constructors,Destructors,and other Overrides"

        public frmSplash()
        {
            // These styles are set before any painting, so the frequent fade and message redraws
            // are double-buffered.
            this.SetStyle(ControlStyles.UserPaint, true);
            this.SetStyle(ControlStyles.AllPaintingInWmPaint, true);
            this.SetStyle(ControlStyles.DoubleBuffer, true);

            InitializeComponent();

            // The 50 ms timer runs on the UI thread, so ticks begin only once the message loop
            // runs.
            m_TimerFade.Enabled = true;
            m_TimerFade.Interval = 50;
            m_TimerFade.Tick += new EventHandler(m_TimerFade_Tick);
            SetVersionNumber();
            m_TimerFade.Start();

            m_Logo = Valmebex.Utilities.ResourceManagerEx.GetImage("PrimeSplash", System.Reflection.Assembly.GetExecutingAssembly(), false);

            // The form takes the logo's size, replacing the 520 by 456 client size set in
            // InitializeComponent.
            this.Size = m_Logo.Size;

            this.Paint += new PaintEventHandler(frmSplash_Paint); 
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }

        public void FadeOut() 
        {
            m_blnFadeIn = false;
            m_TimerFade.Start();
        }

        public void Message(string message) 
        {
            m_Message = message;
            // Draws straight onto the form rather than invalidating it, with the clip limited to
            // the message lines.
            Graphics graph = this.CreateGraphics();
            Draw(graph,true);
        }
        private void SetVersionNumber()
		{
			m_Version = Singleton.Instance.GetVersion(resourceManager.GetString("srVersion"));
			Assembly assem = Assembly.GetAssembly(typeof(frmTop));
			object[] attribs = assem.GetCustomAttributes(typeof(AssemblyCopyrightAttribute), true);
			if (attribs.Length > 0)
				m_Copyright = string.Format(resourceManager.GetString("srCopyright"), (attribs[0] as AssemblyCopyrightAttribute).Copyright);
			else
				m_Copyright = string.Format(resourceManager.GetString("srCopyright"), DateTime.Now.Year);
		}

		#endregion

		#region Paint

		private void Draw(Graphics graph,bool messageOnly)
		{
			int left = 232;
			int top = 430;
			int lineHeight = (int)graph.MeasureString(m_Copyright,m_textFont).Height;
			if(messageOnly)
				graph.Clip = new Region(
					new RectangleF(left,top + lineHeight*2, 500 ,lineHeight*2));

			graph.DrawImage(
				m_Logo,
				new Rectangle(0,0,this.Width,this.Height),
				0,0,m_Logo.Width,m_Logo.Height,GraphicsUnit.Pixel);

            setADSLogo(graph);

			graph.DrawString(m_Copyright,m_textFont, m_textBrush,left,top);
			top += lineHeight + (int)(lineHeight/2.0);
			graph.DrawString(m_Version,m_textFont, m_copyBrush,left,top);
			top += lineHeight;
			graph.DrawString(m_Message,m_textFont, m_copyBrush,left,top);

		}

		#region ADS

        private void setADSLogo(Graphics graph)
        {
            string sFile = "";
            // Only when IsADSVersion reports a file is its image drawn, 20 px from the right edge
            // at y 355; any load or draw error is ignored.
            if (Valmebex.Utilities.ADSUtilities.IsADSVersion(out sFile))
            {
                try
                {
                    Image imageReader = Image.FromFile(sFile);
                    graph.DrawImage(imageReader, new System.Drawing.Rectangle(this.Width - imageReader.Width - 20, 355, imageReader.Width, imageReader.Height));
                }
                catch
                {
                }
            }

        }

        #endregion

		#endregion

		#region Private Methods

		private void m_TimerFade_Tick(object sender, System.EventArgs e)
		{
			// Opacity rises 0.1 per tick, about ten ticks or half a second. It falls 0.05 per
			// tick, about one second, before Close.
			if(m_blnFadeIn == true) 
			{
				if(this.Opacity < 1)
				{
					this.Opacity += .1;
				} 
				else 
				{
					m_TimerFade.Stop();
				}
			} 
			else 
			{
				if(this.Opacity > 0)
				{
					this.Opacity -= .05;
				} 
				else 
				{
					m_TimerFade.Enabled = false;
					this.Close();
				}
			}
		}

		private void frmSplash_Paint(object sender, PaintEventArgs e)
		{
			Rectangle rect = this.ClientRectangle; 
			// The whole frame is drawn into a client-sized bitmap first, then copied to the screen
			// in one call.
			Bitmap backBuffer = new Bitmap(rect.Width,this.ClientRectangle.Height); 
			// Get the graphic context of the back buffer 

			Graphics backBufferGraph = Graphics.FromImage(backBuffer); // Draw onto the back buffer 
			Draw(backBufferGraph ,false); // Apply back buffer to screen 

			e.Graphics.DrawImage(backBuffer,0,0); 
		}

		protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
		{
			// While fading in, base.OnClosing is skipped, so Closing handlers are not raised;
			// e.Cancel is left unchanged.
			if(m_blnFadeIn== true)
			{
				return ;
			}
			base.OnClosing(e);
		}

		#endregion

		#region "frm STUFF"

		/// <summary>
		/// TransparencyKey equals BackColor, so any uncovered Control-coloured pixels show through.
		/// Opacity starts at 0 so the first tick begins the fade-in.
		/// </summary>
		private void InitializeComponent()
		{
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(frmSplash));
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.BackColor = System.Drawing.SystemColors.Control;
			this.ClientSize = new System.Drawing.Size(520, 456);
			this.ControlBox = false;
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "frmSplash";
			this.Opacity = 0;
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.TransparencyKey = System.Drawing.SystemColors.Control;
		}

		#endregion
	}
}
