using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace DalleRex.CommonLib
{
	/// <summary>A clock face that shows a given time (a logger's clock) with hour, minute and second hands.</summary>
	public class AnalogClockPW : UserControl
	{
		private DateTime m_Time = DateTime.Now;
		private bool m_ShowBorder;

		public AnalogClockPW()
		{
			SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw | ControlStyles.UserPaint, true);
		}

		public DateTime Time
		{
			get { return m_Time; }
			set { m_Time = value; Invalidate(); }
		}

		public bool ShowBorder
		{
			get { return m_ShowBorder; }
			set { m_ShowBorder = value; Invalidate(); }
		}

		public void RefreshDisplay()
		{
			Invalidate();
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			Graphics g = e.Graphics;
			g.SmoothingMode = SmoothingMode.AntiAlias;
			g.Clear(BackColor);
			int size = Math.Min(Width, Height) - 4;
			if (size <= 0)
				return;
			PointF centre = new PointF(Width / 2f, Height / 2f);
			float radius = size / 2f;
			g.FillEllipse(Brushes.White, centre.X - radius, centre.Y - radius, size, size);
			if (m_ShowBorder)
				g.DrawEllipse(Pens.DimGray, centre.X - radius, centre.Y - radius, size, size);
			for (int i = 0; i < 12; i++)
				g.DrawLine(Pens.Black, Point(centre, radius * 0.85f, i * 30), Point(centre, radius * 0.95f, i * 30));
			using (Pen hour = new Pen(Color.Black, 4), minute = new Pen(Color.Black, 2))
			{
				g.DrawLine(hour, centre, Point(centre, radius * 0.5f, (m_Time.Hour % 12 + m_Time.Minute / 60f) * 30));
				g.DrawLine(minute, centre, Point(centre, radius * 0.75f, (m_Time.Minute + m_Time.Second / 60f) * 6));
			}
			g.DrawLine(Pens.Red, centre, Point(centre, radius * 0.8f, m_Time.Second * 6));
			TextRenderer.DrawText(g, m_Time.ToString("d"), Font, new Rectangle(0, (int)(centre.Y + radius * 0.3f), Width, Font.Height), ForeColor, TextFormatFlags.HorizontalCenter);
		}

		/// <summary>The point at that distance from the centre, the angle in degrees clockwise from twelve.</summary>
		private static PointF Point(PointF centre, float distance, float degrees)
		{
			double radians = degrees * Math.PI / 180;
			return new PointF(centre.X + (float)(distance * Math.Sin(radians)), centre.Y - (float)(distance * Math.Cos(radians)));
		}
	}
}
