using System.Drawing;

namespace DalleRex.Graph
{
	/// <summary>
	/// Summary description for LabelArrow.
	/// </summary>
	public class LabelArrow
	{
		/// <summary>
		/// Both points start empty until SetAttatchPoint is called.
		/// </summary>
		private System.Drawing.Point m_AttatchPoint = System.Drawing.Point.Empty;
		private System.Drawing.Point m_LabelPoint = System.Drawing.Point.Empty;
		private LineDock m_CurrentDock;

		//====================
		/// <summary>
		/// Enum for storing the dock that is used from the label to the graph
		/// </summary>
		//====================		
		public enum LineDock
		{
			/// <summary>
			/// The dock names the side of the label the arrow leaves from, not the side of the
			/// label's rectangle.
			/// </summary>
			TopLeft = 0,
			TopRight = 1,
			BottomLeft = 2,
			BottomRight = 3
		}

		/// <summary>
		/// Constructor
		/// </summary>
		public LabelArrow()
		{
		}

		/// <summary>
		/// LabelPoint property
		/// </summary>
		public Point LabelPoint
		{
			get
			{
				return m_LabelPoint;
			}
		}

		/// <summary>
		/// AttatchPoint property
		/// </summary>
		public Point AttatchPoint
		{
			get
			{
				return m_AttatchPoint;
			}
		}

		/// <summary>
		/// Sets the Attatch Point properties member
		/// </summary>
		/// <param name="a_AttatchPoint">Coordinates attatch point</param>
		/// <param name="rcLabel">Current label rect</param>
		public void SetAttatchPoint(Point a_AttatchPoint, Rectangle rcLabel)
		{
			m_AttatchPoint = a_AttatchPoint;
			// The label point depends on the attach point, so it is recomputed every time the
			// attach point moves.
			SetLabelPoint(rcLabel);
		}

		/// <summary>
		/// Sets the label point
		/// </summary>
		/// <param name="rcLabel">Current label rectangle</param>
		public void SetLabelPoint(Rectangle rcLabel)
		{
			// Picks the label corner nearest the attach point by comparing against the label's
			// centre. For a label at (100, 50) sized 40 by 20 the centre is (120, 60); an attach
			// point at (90, 40) is left of and above it, so the top-left corner (100, 50) is used
			// and the dock is BottomRight.
			if (m_AttatchPoint.X < (rcLabel.X + rcLabel.Width / 2))
			{
				if (m_AttatchPoint.Y < (rcLabel.Y + (rcLabel.Height / 2)))
				{
					m_LabelPoint.X = rcLabel.X;
					m_LabelPoint.Y = rcLabel.Y;
					m_CurrentDock = LineDock.BottomRight;
				}
				else
				{
					m_LabelPoint.X = rcLabel.X;
					m_LabelPoint.Y = rcLabel.Y + rcLabel.Height;
					m_CurrentDock = LineDock.TopRight;
				}
			}
			else
			{	
				if (m_AttatchPoint.Y < (rcLabel.Y + (rcLabel.Height / 2)))
				{
					m_LabelPoint.X = rcLabel.X + rcLabel.Width;
					m_LabelPoint.Y = rcLabel.Y;
					m_CurrentDock = LineDock.BottomLeft;
				}
				else
				{
					m_LabelPoint.X = rcLabel.X + rcLabel.Width;
					m_LabelPoint.Y = rcLabel.Y + rcLabel.Height;
					m_CurrentDock = LineDock.TopLeft;
				}
			}
		}

		/// <summary>
		/// Draws arrow for the text object
		/// </summary>
		/// <param name="gfx">Graphics object to draw to</param>
		public void DrawArrow(System.Drawing.Graphics gfx)
		{
			gfx.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;

			// Two lines run from points 5 pixels either side of the label corner to the attach
			// point, drawing a narrow wedge. A dock left unset defaults to TopLeft, since that
			// value is zero.
			switch (m_CurrentDock)
			{
				case LineDock.TopLeft:
				{
					gfx.DrawLine(Pens.Black, new Point(LabelPoint.X,LabelPoint.Y - 5), AttatchPoint);
					gfx.DrawLine(Pens.Black, new Point(LabelPoint.X - 5,LabelPoint.Y), AttatchPoint);
					break;
				}
				case LineDock.TopRight:
				{
					gfx.DrawLine(Pens.Black, new Point(LabelPoint.X,LabelPoint.Y - 5), AttatchPoint);
					gfx.DrawLine(Pens.Black, new Point(LabelPoint.X + 5,LabelPoint.Y), AttatchPoint);
					break;
				}
				case LineDock.BottomLeft:
				{
					gfx.DrawLine(Pens.Black, new Point(LabelPoint.X,LabelPoint.Y + 5), AttatchPoint);
					gfx.DrawLine(Pens.Black, new Point(LabelPoint.X - 5,LabelPoint.Y), AttatchPoint);
					break;
				}
				case LineDock.BottomRight:
				{
					gfx.DrawLine(Pens.Black, new Point(LabelPoint.X + 5,LabelPoint.Y), AttatchPoint);
					gfx.DrawLine(Pens.Black, new Point(LabelPoint.X,LabelPoint.Y + 5), AttatchPoint);
					break;
				}
			}
		}

		/// <summary>
		/// This function draws the arrow depending the given end points from LabelPoint member which are given
		/// in real screen coordinates and the AttatchPoint which is given in logical coordinates.
		/// </summary>
		/// <param name="gfx">Graphics Object</param>
		/// <param name="rcBounds">Graph size in logical units(pixels)</param>
		/// <param name="a_intGraphWidth">Width of the Graph in logical units(pixels)</param>
		/// <param name="a_intGraphHeight">Height of the Graph in logical units(pixels)</param>
		public void DrawPrintArrow(System.Drawing.Graphics gfx, Rectangle rcBounds, int a_intGraphWidth, int a_intGraphHeight)
		{
			// Screen points are mapped linearly from the graph's 0 to width and 0 to height onto
			// rcBounds. With a graph 500 pixels wide and bounds spanning x 100 to 1100, x 250 maps
			// to 600.
			gfx.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
			Point ptAnchor; 
			ptAnchor = new Point(Axis.Interpolate(AttatchPoint.X, 0, a_intGraphWidth, rcBounds.X, rcBounds.Right),
				Axis.Interpolate(AttatchPoint.Y, 0, a_intGraphHeight, rcBounds.Y, rcBounds.Bottom));
			
			// Both points are overwritten in every case below; these start values are only kept if
			// the dock matches no case.
			Point ptPoint1 = new Point(LabelPoint.X,LabelPoint.Y);
			Point ptPoint2 =  new Point(LabelPoint.X,LabelPoint.Y);
			switch (m_CurrentDock)
			{
				case LineDock.TopLeft:
				{
					ptPoint1.X = Axis.Interpolate(LabelPoint.X, 0, a_intGraphWidth, rcBounds.X, rcBounds.Right);
					// The 5 pixel offset is applied before scaling, so on paper the wedge widens
					// with the scale factor.
					ptPoint1.Y = Axis.Interpolate(LabelPoint.Y - 5, 0, a_intGraphHeight, rcBounds.Y, rcBounds.Bottom);
					ptPoint2.X = Axis.Interpolate(LabelPoint.X - 5, 0, a_intGraphWidth, rcBounds.X, rcBounds.Right);
					ptPoint2.Y = Axis.Interpolate(LabelPoint.Y, 0, a_intGraphHeight, rcBounds.Y, rcBounds.Bottom);
					
					gfx.DrawLine(Pens.Black, ptPoint1, ptAnchor);
					gfx.DrawLine(Pens.Black, ptPoint2, ptAnchor);
					break;
				}
				case LineDock.TopRight:
				{
					ptPoint1.X = Axis.Interpolate(LabelPoint.X, 0, a_intGraphWidth, rcBounds.X, rcBounds.Right);
					ptPoint1.Y = Axis.Interpolate(LabelPoint.Y - 5, 0, a_intGraphHeight, rcBounds.Y, rcBounds.Bottom);
					ptPoint2.X = Axis.Interpolate(LabelPoint.X + 5, 0, a_intGraphWidth, rcBounds.X, rcBounds.Right);
					ptPoint2.Y = Axis.Interpolate(LabelPoint.Y, 0, a_intGraphHeight, rcBounds.Y, rcBounds.Bottom);

					gfx.DrawLine(Pens.Black, ptPoint1, ptAnchor);
					gfx.DrawLine(Pens.Black, ptPoint2, ptAnchor);
					break;
				}
				case LineDock.BottomLeft:
				{
					ptPoint1.X = Axis.Interpolate(LabelPoint.X, 0, a_intGraphWidth, rcBounds.X, rcBounds.Right);
					ptPoint1.Y = Axis.Interpolate(LabelPoint.Y + 5, 0, a_intGraphHeight, rcBounds.Y, rcBounds.Bottom);
					ptPoint2.X = Axis.Interpolate(LabelPoint.X - 5, 0, a_intGraphWidth, rcBounds.X, rcBounds.Right);
					ptPoint2.Y = Axis.Interpolate(LabelPoint.Y, 0, a_intGraphHeight, rcBounds.Y, rcBounds.Bottom);
					
					gfx.DrawLine(Pens.Black, ptPoint1, ptAnchor);
					gfx.DrawLine(Pens.Black, ptPoint2, ptAnchor);
					break;
				}
				case LineDock.BottomRight:
				{
					ptPoint1.X = Axis.Interpolate(LabelPoint.X + 5, 0, a_intGraphWidth, rcBounds.X, rcBounds.Right);
					ptPoint1.Y = Axis.Interpolate(LabelPoint.Y, 0, a_intGraphHeight, rcBounds.Y, rcBounds.Bottom);
					ptPoint2.X = Axis.Interpolate(LabelPoint.X, 0, a_intGraphWidth, rcBounds.X, rcBounds.Right);
					ptPoint2.Y = Axis.Interpolate(LabelPoint.Y + 5, 0, a_intGraphHeight, rcBounds.Y, rcBounds.Bottom);
					
					gfx.DrawLine(Pens.Black, ptPoint1, ptAnchor);
					gfx.DrawLine(Pens.Black, ptPoint2, ptAnchor);
					break;
				}
			}
		}
	}
}
