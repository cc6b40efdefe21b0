using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace Valmebex.GDI
{
	/// <summary>
	/// A rubber band drawn with the mouse over a control: TrackRubberBand starts it where the left
	/// button went down, a dashed rectangle follows the mouse, and when the button is released
	/// TrackFinish reports the selected rectangle (in the control's client coordinates). The
	/// offsets move the tracked point from the mouse position to a cursor's hot spot.
	/// </summary>
	public class TrackerRect
	{
		public delegate void TrackFinishHandler(object sender, TrackRectEventArgs e);

		/// <summary>The argument of TrackFinish: the selected rectangle.</summary>
		public class TrackRectEventArgs : EventArgs
		{
			private Rectangle m_Selection;

			public TrackRectEventArgs(Rectangle selection)
			{
				m_Selection = selection;
			}

			public Rectangle Selection { get { return m_Selection; } }
		}

		public event TrackFinishHandler TrackFinish;

		private int m_OffsetX;
		private int m_OffsetY;
		private Control m_Control;
		private Point m_Start;
		private Rectangle m_Selection = Rectangle.Empty;

		public TrackerRect(int offsetX, int offsetY)
		{
			m_OffsetX = offsetX;
			m_OffsetY = offsetY;
		}

		/// <summary>The rectangle selected, or being selected.</summary>
		public Rectangle Selection { get { return m_Selection; } }

		/// <summary>Starts a rubber band at the client point (x, y) of the control.</summary>
		public void TrackRubberBand(Control control, int x, int y)
		{
			CancelRubberBand();
			m_Control = control;
			m_Start = new Point(x + m_OffsetX, y + m_OffsetY);
			m_Selection = new Rectangle(m_Start, Size.Empty);
			control.Capture = true;
			control.MouseMove += new MouseEventHandler(OnMouseMove);
			control.MouseUp += new MouseEventHandler(OnMouseUp);
		}

		/// <summary>Stops tracking and removes the rubber band from the control.</summary>
		public void CancelRubberBand()
		{
			if (m_Control == null)
				return;
			m_Control.MouseMove -= new MouseEventHandler(OnMouseMove);
			m_Control.MouseUp -= new MouseEventHandler(OnMouseUp);
			m_Control.Capture = false;
			m_Control.Invalidate();
			m_Control = null;
		}

		private void Follow(int x, int y)
		{
			Point end = new Point(x + m_OffsetX, y + m_OffsetY);
			m_Selection = Rectangle.FromLTRB(Math.Min(m_Start.X, end.X), Math.Min(m_Start.Y, end.Y), Math.Max(m_Start.X, end.X), Math.Max(m_Start.Y, end.Y));
		}

		private void OnMouseMove(object sender, MouseEventArgs e)
		{
			Follow(e.X, e.Y);
			m_Control.Refresh();
			using (Graphics graphics = m_Control.CreateGraphics())
			using (Pen pen = new Pen(Color.Black))
			{
				pen.DashStyle = DashStyle.Dash;
				graphics.DrawRectangle(pen, m_Selection);
			}
		}

		/// <summary>Ends the band; a band of some size is reported, a mere click is dropped.</summary>
		private void OnMouseUp(object sender, MouseEventArgs e)
		{
			Follow(e.X, e.Y);
			bool selected = m_Selection.Width > 2 && m_Selection.Height > 2;
			if (selected && TrackFinish != null)
				TrackFinish(this, new TrackRectEventArgs(m_Selection));
			CancelRubberBand();
		}
	}
}
