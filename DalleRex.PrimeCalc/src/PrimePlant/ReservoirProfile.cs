/*
 * Draws a to-scale sketch of a reservoir's surface area on a Windows Forms user control. The Shape
 * string is compared with ReservoirSurfaceArea member names to choose the sketch. Rectangular
 * draws a filled rectangle with "a" and "b" dimension arrows, while Circular and Conical draw an
 * elliptical top and bottom with an "a" arrow; any other name draws nothing. Every setter stores
 * its value and calls Refresh to repaint, and each paint recomputes the pixel sizes through Scale
 * first, so Dimension1, Dimension2 and Shape can be set in any order.
 */
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Globalization; 
using System.Resources;
using System.Threading; 

namespace DalleRex.PrimePlant
{
	public class ReservoirProfile : System.Windows.Forms.UserControl
	{
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components=null;
		/// <summary>
		/// These hold the real sizes set by callers; dim1 and dim2 below hold the same sizes
		/// converted to pixels by Scale.
		/// </summary>
		private double dimension1;
		private double dimension2;
		private double dim1;
		private double dim2;
		/// <summary>
		/// This is the left x offset in pixels for every sketch.
		/// </summary>
		private int margin;
		private double scale;
		private Font font;
		private string shape;

		public string Shape
		{
			get
			{
				return shape;
			}
			set
			{
				shape=value;
				// Choosing User_Defined drops any earlier dimensions and restores the 400 by 300
				// defaults that the constructor also uses.
				if(shape==ReservoirSurfaceArea.User_Defined.ToString())
				{
					dimension1=400;
					dimension2=300;
				}
				this.Refresh();
			}
		}

		public double Dimension1
		{
			get
			{
				return dimension1;
			}
			set
			{
				dimension1=value;
				this.Refresh();
			}
		}

		public double Dimension2
		{
			get
			{
				return dimension2;
			}
			set
			{
				dimension2=value;
				this.Refresh();
			}
		}
		

		public ReservoirProfile()
		{
			// This runs before InitializeComponent, whose ResourceManager lookups use the thread's
			// UI culture, so the designer resources follow the current regional culture.
			System.Threading.Thread.CurrentThread.CurrentUICulture =CultureInfo.CurrentCulture; 			
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
			font = new Font("Tahoma", 9);
			margin=30;
			dimension1=400;
			dimension2=300;
			shape=ReservoirSurfaceArea.User_Defined.ToString();

			// Computes the starting pixel sizes; with 400 by 300, the longer side of 400 maps to
			// about 180 pixels.
			Scale();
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

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(ReservoirProfile));
			this.AccessibleDescription = ((string)(resources.GetObject("$this.AccessibleDescription")));
			this.AccessibleName = ((string)(resources.GetObject("$this.AccessibleName")));
			this.AutoScroll = ((bool)(resources.GetObject("$this.AutoScroll")));
			this.AutoScrollMargin = ((System.Drawing.Size)(resources.GetObject("$this.AutoScrollMargin")));
			this.AutoScrollMinSize = ((System.Drawing.Size)(resources.GetObject("$this.AutoScrollMinSize")));
			this.BackColor = System.Drawing.SystemColors.Control;
			this.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("$this.BackgroundImage")));
			this.Enabled = ((bool)(resources.GetObject("$this.Enabled")));
			this.Font = ((System.Drawing.Font)(resources.GetObject("$this.Font")));
			this.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("$this.ImeMode")));
			this.Location = ((System.Drawing.Point)(resources.GetObject("$this.Location")));
			this.Name = "ReservoirProfile";
			this.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("$this.RightToLeft")));
			this.Size = ((System.Drawing.Size)(resources.GetObject("$this.Size")));
		}
		#endregion

		protected override void OnPaint(PaintEventArgs pevent)
		{
			Graphics g = pevent.Graphics;
			// The outline is drawn before base.OnPaint raises the Paint event, so any Paint
			// handlers draw on top of it.
			DrawSurfaceAreaOutline(g);
			base.OnPaint(pevent);
		}

		/// <summary>
		/// Draws black left and bottom axes and a red top line around the scaled area, starting 20
		/// pixels from the top of the control.
		/// </summary>
		private void DrawVolumeProfile(Graphics g)
		{
			Scale();
			Pen wPen1 = new Pen(Color.Black,1);
			Pen wPen2 = new Pen(Color.Black,2);
			Pen wArea = new Pen(Color.Red);
			int y1 = 20; //margin after the scale length
			int x1 = margin;
			int x2 = margin+(int)(dim1);
			int y2 = y1+(int)(dim2);
			int ya = y1+(int)(dim2/2);
			int xa =ya;
			int dimn = (int)dim1;
			int dimn1 = (int)dim2;
			int dimn2 =dimn/2;
			int dimn3 =dimn1/2;
			SolidBrush bluebrush=new SolidBrush(Color.RoyalBlue);
			SolidBrush blackbrush=new SolidBrush(Color.Black);
			StringFormat sf=new StringFormat();

			g.DrawLine(wPen1,x1,y1,x1,y2);
			g.DrawLine(wPen1,x1,y2,x2,y2);
			g.DrawLine(wArea,x1,y1,x2,y1);
		}

		private void DrawSurfaceAreaOutline(Graphics g)
		{
			Scale();
			Pen wPen1 = new Pen(Color.Black,1);
			// Rectangular sketches start 340 pixels down; the circular branch resets these locals
			// to start at 300.
			int y1 = 340;
			int x1 = margin;
			int ya = y1+(int)(dim2/2);
			int x2 = margin+(int)(dim1);
			int dimn = (int)dim1;
			int dimn1 = (int)dim2;
			int y2 =y1+(int)(dim2);
			int ym =x1+(dimn/2);
			int ye =ya;
			SolidBrush graybrush=new SolidBrush(Color.LightGray);
			SolidBrush bluebrush=new SolidBrush(Color.RoyalBlue);
			SolidBrush blackbrush=new SolidBrush(Color.Black);
			StringFormat sf=new StringFormat();

			if(shape==ReservoirSurfaceArea.Rectangular.ToString())
			{
				// With 400 by 300, dim1 is about 180 and dim2 about 135, so the rectangle spans x
				// 30 to about 210 and y 340 to about 475, and the "a" arrow runs along y 407 with
				// its label near x 120.
				g.FillRectangle(bluebrush,margin,y1,dimn,dimn1);
				g.DrawRectangle(wPen1,margin,y1,dimn,dimn1);
				g.DrawLine(wPen1,x1,ya,x2,ya);
				g.DrawLine(wPen1,x1,ya,x1+5,ya-3);
				g.DrawLine(wPen1,x1,ya,x1+5,ya+3);
				g.DrawLine(wPen1,x2,ya,x2-5,ya-3);
				g.DrawLine(wPen1,x2,ya,x2-5,ya+3);
				sf.LineAlignment = StringAlignment.Far;
				g.DrawString("a",font,new SolidBrush(Color.Black),ym,ye,sf);

				int yd = y1; 
				// The "b" arrow stands three quarters of the way across, about x 165 in the 400 by
				// 300 case, and spans the full height.
				int xd = ym+dimn/4; 
				int yd1 =y2;
				g.DrawLine(wPen1,xd,yd,xd,yd1); 
				g.DrawLine(wPen1,xd,yd,xd+3,yd+5);	
				g.DrawLine(wPen1,xd,yd,xd-3,yd+5);	
				g.DrawLine(wPen1,xd,yd1,xd+3,yd1-5);	
				g.DrawLine(wPen1,xd,yd1,xd-3,yd1-5);	
				sf.LineAlignment = StringAlignment.Near; 
				sf.Alignment = StringAlignment.Near; 
				g.DrawString("b",font,new SolidBrush(Color.Black),xd,ye-dimn1/4,sf);
			}

			// Circular and conical share one sketch: a gray bottom ellipse, then a blue top
			// ellipse drawn over it, joined by side lines between the ends of their widths.
			if(shape==ReservoirSurfaceArea.Circular.ToString()||shape==ReservoirSurfaceArea.Conical.ToString())
			{
				y1 = 300;
				x1 = margin;
				ya = y1+(int)(dim2/2);
				x2 = margin+(int)(dim1);
				dimn = (int)dim1;
				dimn1 = (int)dim2;
				y2 =y1+(int)(dim2);
				ym =x1+(dimn/2);
				ye =ya;

				ya = y1+(int)(dim2/2);
				// Here dimn is about 180 for any positive Dimension1. The top ellipse is then 180
				// by 90 at y 345 with its centre at y 390. The bottom one starts at y 390 with its
				// centre at y 435, and the side lines at x 30 and x 210 run from 390 to 435.
				g.FillEllipse(graybrush,margin,y1+dimn/2,dimn,dimn/2);
				g.DrawEllipse(wPen1,margin,y1+dimn/2,dimn,dimn/2);

				g.DrawLine(wPen1,x1,ya,x1,ya+dimn/4);
				g.DrawLine(wPen1,x2,ya,x2,ya+dimn/4);
				g.FillEllipse(bluebrush,margin,y1+dimn/4,dimn,dimn/2);
				g.DrawEllipse(wPen1,margin,y1+dimn/4,dimn,dimn/2);
				g.DrawLine(wPen1,x1,ya,x2,ya);
				g.DrawLine(wPen1,x1,ya,x1+5,ya-3);
				g.DrawLine(wPen1,x1,ya,x1+5,ya+3);
				g.DrawLine(wPen1,x2,ya,x2-5,ya-3);
				g.DrawLine(wPen1,x2,ya,x2-5,ya+3);
				
				sf.LineAlignment = StringAlignment.Far; 
				g.DrawString("a",font,new SolidBrush(Color.Black),ym,ye,sf);
			}
		}
		
		/// <summary>
		/// Fits the sketch into about 180 pixels. For rectangular and user-defined shapes, the
		/// longer of the two dimensions sets the scale so the other side keeps its proportion.
		/// Circular and conical shapes use only Dimension1, and dim2 copies dim1. A shape matching
		/// neither branch leaves scale, dim1 and dim2 at their previous values.
		/// </summary>
		private void Scale()
		{
			if(shape==ReservoirSurfaceArea.Rectangular.ToString()||shape==ReservoirSurfaceArea.User_Defined.ToString())
			{
				if(dimension1>dimension2)
				{
					scale=dimension1/180;  
				}
				else
				{
					scale=dimension2/180; 
				}
			
				// For 300 by 600, scale is 600/180, about 3.33, which gives dim1 about 90 and dim2
				// about 180.
				dim1=(dimension1/scale);
				dim2=(dimension2/scale);
			}
			else if(shape==ReservoirSurfaceArea.Circular.ToString()||shape==ReservoirSurfaceArea.Conical.ToString())
			{
				scale=dimension1/180;
				dim1=(dimension1/scale);
				dim2=dim1;
			}
		}
	}
}
