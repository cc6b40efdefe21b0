using System;
using System.Drawing;
using System.Windows.Forms;

namespace DalleRex.CommonLib
{
	/// <summary>
	/// A level gauge (battery voltage, signal strength): a bar from StartPoint to EndPoint filled up
	/// to StatusPosition, red below Bad, orange below Good and green above, with markers every
	/// StepSize and the value with its unit written on it.
	/// </summary>
	public class StatusControl : UserControl
	{
		private double m_StatusPosition;
		private double m_Shown;
		private long m_StartPoint;
		private double m_EndPoint = 100;
		private long m_StepSize = 10;
		private long m_Bad;
		private long m_Good;
		private Color m_BadColor = Color.Red;
		private Color m_GoodColor = Color.Orange;
		private Color m_ExcellentColor = Color.LimeGreen;
		private Color m_StatusBackground = Color.White;
		private Color m_TextColor = Color.Black;
		private Font m_TextFont = SystemFonts.DefaultFont;
		private int m_BorderSize = 8;
		private int m_AnimationStyle;
		private bool m_ShowBorder = true;
		private bool m_ShowMarkers = true;
		private bool m_ShowText = true;
		private bool m_DisplayImages;
		private bool m_Updating;
		private string m_DataUnit = "";
		private Type m_DataUnitType = typeof(int);
		private string m_Title = "";
		private ToolTip m_ToolTip = new ToolTip();
		private Timer m_Timer = new Timer();

		public StatusControl()
		{
			SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw | ControlStyles.UserPaint, true);
			m_Timer.Interval = 30;
			m_Timer.Tick += new EventHandler(m_Timer_Tick);
		}

		/// <summary>The value shown; with the ShiftLeft style the bar grows to it step by step.</summary>
		public double StatusPosition
		{
			get { return m_StatusPosition; }
			set
			{
				m_StatusPosition = value;
				if (m_AnimationStyle == ControlAnimationStyle.ShiftLeft && IsHandleCreated)
				{
					m_Shown = m_StartPoint;
					m_Timer.Start();
				}
				else
					m_Shown = value;
				Invalidate();
			}
		}

		public int AnimationStyle { get { return m_AnimationStyle; } set { m_AnimationStyle = value; } }
		/// <summary>While true the gauge says it is being read.</summary>
		public bool Updating { get { return m_Updating; } set { m_Updating = value; Invalidate(); } }
		public long StartPoint { get { return m_StartPoint; } set { m_StartPoint = value; Invalidate(); } }
		public double EndPoint { get { return m_EndPoint; } set { m_EndPoint = value; Invalidate(); } }
		public long StepSize { get { return m_StepSize; } set { m_StepSize = value; Invalidate(); } }
		public long Bad { get { return m_Bad; } set { m_Bad = value; Invalidate(); } }
		public long Good { get { return m_Good; } set { m_Good = value; Invalidate(); } }
		public Color BadColor { get { return m_BadColor; } set { m_BadColor = value; Invalidate(); } }
		public Color GoodColor { get { return m_GoodColor; } set { m_GoodColor = value; Invalidate(); } }
		public Color ExcellentColor { get { return m_ExcellentColor; } set { m_ExcellentColor = value; Invalidate(); } }
		public Color StatusBackground { get { return m_StatusBackground; } set { m_StatusBackground = value; Invalidate(); } }
		public Color TextColor { get { return m_TextColor; } set { m_TextColor = value; Invalidate(); } }
		public Font TextFont { get { return m_TextFont; } set { m_TextFont = value ?? SystemFonts.DefaultFont; Invalidate(); } }
		public int BorderSize { get { return m_BorderSize; } set { m_BorderSize = value; Invalidate(); } }
		public bool ShowBorder { get { return m_ShowBorder; } set { m_ShowBorder = value; Invalidate(); } }
		public bool ShowMarkers { get { return m_ShowMarkers; } set { m_ShowMarkers = value; Invalidate(); } }
		public bool ShowText { get { return m_ShowText; } set { m_ShowText = value; Invalidate(); } }
		/// <summary>Draws a signal symbol before the value.</summary>
		public bool DisplayImages { get { return m_DisplayImages; } set { m_DisplayImages = value; Invalidate(); } }
		public string DataUnit { get { return m_DataUnit; } set { m_DataUnit = value ?? ""; Invalidate(); } }
		/// <summary>The value's type: whole numbers for int, two decimals for float or double.</summary>
		public Type DataUnitType { get { return m_DataUnitType; } set { m_DataUnitType = value ?? typeof(int); Invalidate(); } }
		public string Title { get { return m_Title; } set { m_Title = value ?? ""; Invalidate(); } }
		public string HelpText { get { return m_ToolTip.GetToolTip(this); } set { m_ToolTip.SetToolTip(this, value); } }

		private void m_Timer_Tick(object sender, EventArgs e)
		{
			double step = Math.Max(Math.Abs(m_EndPoint - m_StartPoint) / 20, 0.01);
			m_Shown = Math.Min(m_StatusPosition, m_Shown + step);
			if (m_Shown >= m_StatusPosition)
				m_Timer.Stop();
			Invalidate();
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			Graphics g = e.Graphics;
			g.Clear(BackColor);
			int border = m_ShowBorder ? Math.Max(1, m_BorderSize / 2) : 0;
			Rectangle bar = new Rectangle(border, border, Math.Max(1, Width - 2 * border - 1), Math.Max(1, Height - 2 * border - 1));
			using (Brush back = new SolidBrush(m_StatusBackground))
				g.FillRectangle(back, bar);
			double range = m_EndPoint - m_StartPoint;
			double fraction = range <= 0 ? 0 : Math.Max(0, Math.Min(1, (m_Shown - m_StartPoint) / range));
			Color colour = m_StatusPosition < m_Bad ? m_BadColor : m_StatusPosition < m_Good ? m_GoodColor : m_ExcellentColor;
			using (Brush fill = new SolidBrush(colour))
				g.FillRectangle(fill, bar.X, bar.Y, (int)(bar.Width * fraction), bar.Height);
			if (m_ShowMarkers && m_StepSize > 0 && range > 0)
			{
				for (double v = m_StartPoint + m_StepSize; v < m_EndPoint; v += m_StepSize)
				{
					int x = bar.X + (int)(bar.Width * (v - m_StartPoint) / range);
					g.DrawLine(Pens.Gray, x, bar.Bottom - bar.Height / 4, x, bar.Bottom);
				}
			}
			if (m_ShowBorder)
				g.DrawRectangle(Pens.DimGray, bar);
			if (m_ShowText)
			{
				string value = m_Updating ? "..." : (m_DataUnitType == typeof(int) ? ((long)Math.Round(m_StatusPosition)).ToString() : m_StatusPosition.ToString("F2")) + m_DataUnit;
				string text = (m_Title.Length > 0 ? m_Title + " " : "") + (m_DisplayImages ? "\u25AE " : "") + value;
				TextRenderer.DrawText(g, text, m_TextFont, bar, m_TextColor, TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter);
			}
		}
	}
}
