using System;
using System.Drawing;
using System.Windows.Forms;

namespace DalleRex.Graph
{
	/// <summary>
	/// A control that the user moves by dragging it and resizes by dragging its bottom right
	/// grip, through a RectTracker shared with the others on the same window. The one that has
	/// the focus is FocusedResizeableControl.
	/// </summary>
	public class ResizeableControl : Control
	{
		private static ResizeableControl m_FocusedResizeableControl;
		protected RectTracker m_RectTracker;

		public ResizeableControl(ref RectTracker a_RectTracker, Rectangle a_rcBounds)
		{
			if (a_RectTracker == null)
				a_RectTracker = new RectTracker();
			m_RectTracker = a_RectTracker;
			SetStyle(ControlStyles.Selectable | ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw, true);
			Bounds = a_rcBounds;
		}

		/// <summary>The resizeable control that has the focus, or null.</summary>
		public static ResizeableControl FocusedResizeableControl { get { return m_FocusedResizeableControl; } }

		protected override void OnGotFocus(EventArgs e)
		{
			m_FocusedResizeableControl = this;
			Invalidate();
			base.OnGotFocus(e);
		}

		protected override void OnLostFocus(EventArgs e)
		{
			if (m_FocusedResizeableControl == this)
				m_FocusedResizeableControl = null;
			Invalidate();
			base.OnLostFocus(e);
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			Focus();
			if (e.Button == MouseButtons.Left)
			{
				Capture = true;
				m_RectTracker.Start(this, e.Location);
			}
			base.OnMouseDown(e);
		}

		protected override void OnMouseMove(MouseEventArgs e)
		{
			if (m_RectTracker.Tracking)
				m_RectTracker.Track(e.Location);
			else
				Cursor = RectTracker.InGrip(this, e.Location) ? Cursors.SizeNWSE : Cursors.SizeAll;
			base.OnMouseMove(e);
		}

		protected override void OnMouseUp(MouseEventArgs e)
		{
			Capture = false;
			if (m_RectTracker.End())
				OnTracked();
			base.OnMouseUp(e);
		}

		/// <summary>Called after the user moved or resized the control.</summary>
		protected virtual void OnTracked()
		{
		}

		/// <summary>Draws the border (thicker with the focus) and the resize grip.</summary>
		protected override void OnPaint(PaintEventArgs e)
		{
			e.Graphics.DrawRectangle(Focused ? new Pen(Color.Black, 2) : Pens.Black, 0, 0, Width - 1, Height - 1);
			ControlPaint.DrawSizeGrip(e.Graphics, BackColor, Width - RectTracker.GRIP_SIZE - 1, Height - RectTracker.GRIP_SIZE - 1, RectTracker.GRIP_SIZE, RectTracker.GRIP_SIZE);
			base.OnPaint(e);
		}

		protected override void Dispose(bool disposing)
		{
			if (m_FocusedResizeableControl == this)
				m_FocusedResizeableControl = null;
			base.Dispose(disposing);
		}
	}
}
