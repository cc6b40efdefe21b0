/*
 * Draws a fixed-length series of doubles as a line trace against a vertical scale running from Min
 * at the bottom to Max at the top. Each property setter stores its value and calls Invalidate.
 * OnPaint then rebuilds an off-screen bitmap: it reserves a left margin for the scale labels,
 * fills the background, and draws the grid and labels. It overlays two translucent gradients,
 * plots the non-NaN values as a polyline, draws the axes, and copies the bitmap to the screen.
 * AddValue scrolls the series left by one slot, and ClearGraph blanks it with NaN.
 */
namespace Valmebex.Logger.PrimeMag.UI
{
	using System;
	using System.Drawing;
    using System.Collections;
    using System.ComponentModel;
	using System.Windows.Forms;
    using System.Drawing.Drawing2D;

    public class ProfileGraph : System.Windows.Forms.Control
	{
		private System.ComponentModel.Container components;
        /// <summary>
        /// Plot area, recomputed on every paint from the padding and the label width; the grid, the
        /// trace and the axes are all positioned relative to it.
        /// </summary>
        private Rectangle rcGraphClient;
        /// <summary>
        /// Off-screen image the whole graph is drawn into; it is disposed and recreated at the
        /// control's size on each paint.
        /// </summary>
        private Bitmap bmp;
        private Brush brushBack = new SolidBrush(Color.Black);
        private Pen penAxis = new Pen(System.Drawing.Color.Black);
        private Pen penGrid = new Pen(System.Drawing.Color.LightGray);
		private Pen penTrace = new Pen(System.Drawing.Color.LimeGreen, 2);
        /// <summary>
        /// The length of this array sets how many points the trace shows, because AddValue keeps
        /// the length unchanged.
        /// </summary>
        private double[] dblValues = new double[] { 14, 17, 13, 15, 18 };
        private ArrayList alpoints = new ArrayList();
        private bool showAxis = true;
        private bool showGrid = true;
        private bool showAxisValues = true;
        /// <summary>
        /// These initial values bypass the rounding in the Max and Min setters, so Max stays 1
        /// rather than a multiple of 10 until it is assigned.
        /// </summary>
        private double m_dblDataMax = 1;
        private double m_dblDataMin =  -20;

        public ProfileGraph()
        {
            
			penTrace.EndCap = System.Drawing.Drawing2D.LineCap.Round;
			penTrace.StartCap = System.Drawing.Drawing2D.LineCap.Round;
			penTrace.MiterLimit  = 0.001f; // minimum

			InitializeComponent();
			SetStyle(ControlStyles.AllPaintingInWmPaint, true);	// flicker free drawing.
			SetStyle(ControlStyles.DoubleBuffer, true);	// Double Buffering.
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

        protected override void OnPaddingChanged(EventArgs e)
        {
            base.OnPaddingChanged (e);
            this.Invalidate();
        }   

        public override System.Drawing.Color BackColor
        {
            get {return base.BackColor;}
            set
            {
                base.BackColor = value;
                brushBack = new SolidBrush(this.BackColor);
            }
        }

        public Color ColourAxis
        {
            get {return penAxis.Color;}
            set 
            {
                penAxis.Color = value;
                this.Invalidate();
            }
        }

		public Color ColorTrace
		{
			get {return penTrace.Color;}
			set 
			{
				penTrace.Color = value;
				this.Invalidate();
			}
		}

        public Color ColorGrid
        {
            get {return penGrid.Color;}
            set 
            {
                penGrid.Color = value;
                this.Invalidate();
            }
        }

        public double Max
        {
            get {return m_dblDataMax;}
            set 
            {
                // Rounds up to a multiple of 10, e.g. 23 becomes 30 and -15 becomes -10.
                this.m_dblDataMax = System.Math.Ceiling(value / 10.0) * 10.0;
                
                this.Invalidate();
            }
        }

        public double Min
        {
            get {return m_dblDataMin;}
            set 
            {
                // Rounds down to a multiple of 10, e.g. -15 becomes -20 and 23 becomes 20.
                m_dblDataMin = System.Math.Floor(value / 10.0) * 10.0;

                this.Invalidate();
            }
        }

        public double[] Values
        {
            get {return dblValues;}
            // Keeps the caller's array itself, so ClearGraph later writes NaN into that same
            // array.
            set {dblValues = value; this.Invalidate();}
        }

        public bool ShowAxis
        {
            get {return showAxis;}
            set {showAxis = value; this.Invalidate();}
        }

        public bool ShowGrid
        {
            get {return showGrid;}
            set {showGrid = value; this.Invalidate();}
        }

        public bool ShowAxisValues
        {
            get {return showAxisValues;}
            set {showAxisValues = value; this.Invalidate();}
        }

		#region Component Designer generated code
	

		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
		}
		#endregion

        /// <summary>
        /// Left empty so the background is not erased before OnPaint, which covers the whole client
        /// area with its bitmap.
        /// </summary>
        protected override void OnPaintBackground(PaintEventArgs e)
        {
        }

		protected override void OnResize(EventArgs e)
		{
			this.Invalidate();
		}

		#region OnPaint
		protected override void OnPaint(System.Windows.Forms.PaintEventArgs e)
		{
            // Below 20 pixels in either direction nothing is redrawn.
            if (this.Width < 20 || this.Height < 20)
                return;

            int i;
            if (this.bmp != null)
                this.bmp.Dispose();
            this.bmp = new Bitmap(this.Width, this.Height);
            Graphics g = Graphics.FromImage(this.bmp);
            
            double dblRange;

            // The label margin is as wide as Max printed with one decimal; with labels hidden, an
            // empty string is measured instead.
            SizeF strSize = this.showAxisValues ?
                g.MeasureString(this.m_dblDataMax.ToString("F1"), this.Font) : 
                g.MeasureString("", this.Font);

            // Example: with no padding, a 30-pixel label width and a 300x200 control, the plot
            // area is X=30, Y=0, 270 wide and 200 high.
            this.rcGraphClient = 
                new Rectangle(ClientRectangle.X + Padding.Left + (int)strSize.Width, 
                ClientRectangle.Y + Padding.Top, 
                ClientRectangle.Width - (Padding.Right + (ClientRectangle.X + Padding.Left + (int)strSize.Width)),
                ClientRectangle.Height - (Padding.Bottom + ClientRectangle.Y + Padding.Top));

            g.FillRectangle (this.brushBack, this.ClientRectangle);

            if (this.BackgroundImage != null)
            {
                // Offsetting by the control's position draws the image as if it were anchored at
                // the parent's origin.
                g.DrawImage(this.BackgroundImage, -this.Left, -this.Top);
            }

            // draw grid
            dblRange = this.m_dblDataMax - this.m_dblDataMin;

            if (this.showGrid)
            {
                int xText = this.rcGraphClient.X  - (int) strSize.Width;
                StringFormat format = new StringFormat();
                format.Alignment = StringAlignment.Far;
                int nRight = this.rcGraphClient.X + this.rcGraphClient.Width;
                // Eleven horizontal lines split the range into tenths; with Max 0 and Min -20 they
                // are labelled 0, -2, -4 and so on down to -20.
                for (i = 0; i <= 10; i++)
                {
                    double dblStep = dblRange / 10.0;
                    double dblTxt =  this.m_dblDataMax - (i * dblStep);
                    // The top line sits at the top of the plot area; each line starts 4 pixels
                    // left of it as a tick beside its label.
                    if (i == 0)
                    {
                        Rectangle recText = new Rectangle(xText, this.rcGraphClient.Y - (int) (strSize.Height / 2), (int) strSize.Width, (int) strSize.Height);
                        g.DrawLine(this.penGrid, this.rcGraphClient.X - 4, this.rcGraphClient.Y, nRight, this.rcGraphClient.Y);
                        
                        if (this.showAxisValues)
                        {
                            g.DrawString(dblTxt.ToString("F0"), this.Font, new SolidBrush(this.ForeColor), recText, format);
                        }
                    }
                    else
                    {
                        double nOffset = this.rcGraphClient.Height * (i / 10.0);
                        Rectangle recText = new Rectangle(xText, this.rcGraphClient.Y + (int) nOffset - (int) (strSize.Height / 2), (int) strSize.Width, (int) strSize.Height);
                        g.DrawLine(this.penGrid, this.rcGraphClient.X - 4, this.rcGraphClient.Y + (int) nOffset, nRight, this.rcGraphClient.Y + (int) nOffset);
                        
                        if (this.showAxisValues)
                        {
                            g.DrawString(dblTxt.ToString("F0"), this.Font, new SolidBrush(this.ForeColor), recText, format);
                        }
                    }
                }

                // Vertical lines are 5% of the width apart but at least 1 pixel apart; a width of
                // 400 gives a line every 20 pixels.
                int nTstep = Math.Max(1, (int)(this.rcGraphClient.Width * 0.05));
                
                for (i = this.rcGraphClient.X; i < this.rcGraphClient.X + this.rcGraphClient.Width; i+= nTstep)
                    g.DrawLine (this.penGrid, i, this.rcGraphClient.Y, i, this.rcGraphClient.Y + this.rcGraphClient.Height);
            }

            // draw 3D effect
            g.CompositingMode = CompositingMode.SourceOver;
            // Both gradients go over the grid and labels, but under the trace and axes, which are
            // drawn afterwards.
            g.FillRectangle (new LinearGradientBrush(this.ClientRectangle, Color.FromArgb(100, Color.White), Color.FromArgb(100, Color.Navy), LinearGradientMode.Horizontal), this.ClientRectangle);
            
             g.FillRectangle (new LinearGradientBrush(this.ClientRectangle, Color.FromArgb(150, Color.LightBlue), Color.FromArgb(100, Color.DarkBlue), LinearGradientMode.Vertical), this.ClientRectangle);

            if (this.dblValues != null)
            {
                g.SmoothingMode = SmoothingMode.AntiAlias;

                this.alpoints.Clear();
                
                // The first value lands on the left edge and the last on the right edge; 5 values
                // across 400 pixels are 100 pixels apart.
                float dblStep = (float) this.rcGraphClient.Width /
                    (float)(this.dblValues.Length - 1);

                for (i = 0; i < this.dblValues.Length; i++)
                {
					// NaN entries add no point, so the line runs straight between the nearest
					// plotted neighbours.
					if (!double.IsNaN(dblValues[i]))
					{
						double dblValue = dblValues[i];

						// Position as a percentage of the range; with Min -20 and Max 0, the value
						// -5 gives 75.
						double dblPos = ((dblValue - this.m_dblDataMin) / dblRange) * 100;

						int xPos = (int)(i*dblStep);
						xPos += this.rcGraphClient.Left;

						double yDiv = this.rcGraphClient.Height / 100.0;
						int yPos = (int)(yDiv * dblPos);

						// Screen y grows downward, so the height is measured up from the bottom
						// edge; 75% of 200 is 150, which puts the point 50 pixels below the top.
						this.alpoints.Add(new Point(xPos, this.rcGraphClient.Height + this.rcGraphClient.Y - yPos));
					}
                }

				// DrawLines needs at least two points, so a single plotted value draws no trace.
				if (this.alpoints.Count > 1)
				{
					Point [] pts = new Point[alpoints.Count];

					this.alpoints.CopyTo (pts);
					g.DrawLines(this.penTrace, pts);
				}

            }

            if (this.showAxis)
            {
                g.DrawLine(this.penAxis, this.rcGraphClient.X, this.rcGraphClient.Y, this.rcGraphClient.X, this.rcGraphClient.Y + this.rcGraphClient.Height);
                g.DrawLine (this.penAxis, this.rcGraphClient.X, this.rcGraphClient.Y+this.rcGraphClient.Height, this.rcGraphClient.X + this.rcGraphClient.Width, this.rcGraphClient.Y + this.rcGraphClient.Height);
            }

            e.Graphics.DrawImage (this.bmp, this.ClientRectangle.X, this.ClientRectangle.Y);

		} // OnPaint
        #endregion

       
        public void ClearGraph()
        {
            // Writes in place, keeping the length, so the next AddValue scrolls new values into an
            // empty trace.
            if (this.dblValues != null)
            {
                for (int i = 0; i < this.dblValues.Length; i++)
                {
                    this.dblValues[i] = double.NaN;
                }
            }

            this.Invalidate();
        }

        public void AddValue(double dblValue)
        {
            // Values must be non-null and non-empty here. A new array is built, so an array
            // previously passed to or read from Values keeps its old contents.
            double [] dblNewValues = new double[this.dblValues.Length];
            this.dblValues.CopyTo (dblNewValues, 0);

            for (int i = 0; i < (dblNewValues.Length - 1); i++)
            {
                dblNewValues[i] = dblNewValues[i+1];
            }

            // The newest value always goes in the last slot, the right edge of the trace, after
            // the oldest has been dropped off the left.
            dblNewValues[dblNewValues.Length - 1] = dblValue;

            this.dblValues = dblNewValues;
            this.Invalidate();
        }
	}
}
