using System;
using System.Drawing;
using System.Windows.Forms;

namespace DalleRex.PlugIn
{
	/// <summary>
	/// A progress bar drawn in a plug-in's status bar panel: the panel becomes owner drawn and
	/// shows Text over a bar filled from Minimum to Value of Maximum. The properties given start
	/// it off; by default it runs from 0 to 100.
	/// </summary>
	public class PWStatusBarProgressBar
	{
		/// <summary>How the bar starts: its text and range.</summary>
		public struct PWStatusBarProgressBarProperties
		{
			public string Text;
			public int Minimum;
			public int Maximum;
			public int Value;
		}

		private PWStatusBarPanel m_Panel;
		private string m_Text;
		private int m_Minimum;
		private int m_Maximum;
		private int m_Value;

		public PWStatusBarProgressBar(PWStatusBarPanel panel, ref PWStatusBarProgressBarProperties properties)
		{
			m_Panel = panel;
			m_Text = properties.Text ?? "";
			m_Minimum = properties.Minimum;
			m_Maximum = properties.Maximum > properties.Minimum ? properties.Maximum : properties.Minimum + 100;
			m_Value = Math.Max(properties.Value, m_Minimum);
			panel.Style = StatusBarPanelStyle.OwnerDraw;
			panel.m_DrawItem = new StatusBarDrawItemEventHandler(DrawItem);
		}

		public string Text { get { return m_Text; } set { m_Text = value ?? ""; Redraw(); } }
		public int Minimum { get { return m_Minimum; } set { m_Minimum = value; Redraw(); } }
		public int Maximum { get { return m_Maximum; } set { m_Maximum = value; Redraw(); } }
		public int Value { get { return m_Value; } set { m_Value = value; Redraw(); } }

		/// <summary>Empties the bar and its text.</summary>
		public void Clear()
		{
			m_Text = "";
			m_Value = m_Minimum;
			Redraw();
		}

		private void Redraw()
		{
			if (m_Panel.Parent != null)
				m_Panel.Parent.Invalidate();
		}

		private void DrawItem(object sender, StatusBarDrawItemEventArgs e)
		{
			if (e.Panel != m_Panel)
				return;
			Rectangle bounds = e.Bounds;
			e.Graphics.FillRectangle(SystemBrushes.Control, bounds);
			if (m_Maximum > m_Minimum && m_Value > m_Minimum)
			{
				Rectangle bar = bounds;
				bar.Width = (int)(bounds.Width * Math.Min(1.0, (double)(m_Value - m_Minimum) / (m_Maximum - m_Minimum)));
				e.Graphics.FillRectangle(SystemBrushes.Highlight, bar);
			}
			TextRenderer.DrawText(e.Graphics, m_Text, e.Font, bounds, SystemColors.ControlText, TextFormatFlags.VerticalCenter | TextFormatFlags.Left);
		}
	}
}
