using System;
using System.Drawing;
using System.Reflection;
using System.Resources;
using System.Windows.Forms;

namespace DalleRex.Graph
{
	/// <summary>
	/// A text label placed on a graph for one of its traces. The user moves and resizes it,
	/// edits its text with a double click, and from its context menu attaches it to the trace
	/// (an arrow then points from the label to the reading at the label's centre time, and the
	/// label follows that reading when the graph is zoomed or panned), detaches or deletes it.
	/// The Delete key deletes it too.
	/// </summary>
	public class ResizeableTextControl : ResizeableControl
	{
		/// <summary>Whether the label points at a reading of its trace.</summary>
		public enum LabelState
		{
			Unattatched,
			Attatched
		}

		private static ResourceManager resourceManager = new ResourceManager("GraphControl.Language", Assembly.GetExecutingAssembly());

		private GraphTrace m_LabelTrace;
		private GraphWindow m_GraphWindow;
		private LabelArrow m_Arrow = new LabelArrow();
		private LabelState m_CurrentState = LabelState.Unattatched;
		private DateTime m_PointDateTime = DateTime.MinValue;
		private TextBox m_Editor;

		public ResizeableTextControl(GraphTrace a_gtTrace, GraphWindow a_objGraphWindow, ref RectTracker a_RectTracker, Rectangle a_rcBounds, string a_strText)
			: base(ref a_RectTracker, a_rcBounds)
		{
			m_LabelTrace = a_gtTrace;
			m_GraphWindow = a_objGraphWindow;
			Text = a_strText;
			BackColor = Color.White;
			Font = Axis.AxisFont;
			ContextMenu = new ContextMenu(new MenuItem[] {
				new MenuItem(resourceManager.GetString("srAttach"), delegate { Attatch(); }),
				new MenuItem(resourceManager.GetString("srDetach"), delegate { Detatch(); }),
				new MenuItem("-"),
				new MenuItem(resourceManager.GetString("srDelete"), delegate { Delete(); }) });
		}

		public LabelState CurrentState { get { return m_CurrentState; } }
		public GraphTrace LabelTrace { get { return m_LabelTrace; } }
		/// <summary>The graph point the arrow points at; Point.Empty while unattached.</summary>
		public Point AttatchPoint { get { return m_Arrow.AttatchPoint; } }
		/// <summary>The time of the reading the label is attached to.</summary>
		public DateTime PointDateTime { get { return m_PointDateTime; } set { m_PointDateTime = value; } }

		public string LabelText
		{
			get { return Text; }
			set { Text = value; Invalidate(); }
		}

		public void SetAttatchPoint(Point a_ptAttatch, Rectangle a_rcLabel)
		{
			m_Arrow.SetAttatchPoint(a_ptAttatch, a_rcLabel);
		}

		/// <summary>Attaches the label to the graph point of the reading at the time.</summary>
		public void UpdateAttatchedState(Point a_ptAttatch, DateTime a_dtPoint)
		{
			m_CurrentState = LabelState.Attatched;
			m_PointDateTime = a_dtPoint;
			SetAttatchPoint(a_ptAttatch, Bounds);
		}

		public void DrawArrow(Graphics gfx)
		{
			m_Arrow.DrawArrow(gfx);
		}

		public void DrawPrintArrow(Graphics gfx, Rectangle rcBounds, int a_intGraphWidth, int a_intGraphHeight)
		{
			m_Arrow.DrawPrintArrow(gfx, rcBounds, a_intGraphWidth, a_intGraphHeight);
		}

		/// <summary>Takes the label off its graph and disposes of it.</summary>
		public void Delete()
		{
			m_GraphWindow.ResizeableTextControlList.Remove(this);
			m_GraphWindow.Controls.Remove(this);
			m_GraphWindow.Invalidate();
			Dispose();
		}

		/// <summary>Attaches the label to its trace's reading at the time under the label's centre.</summary>
		private void Attatch()
		{
			AttatchData objAttatchData = m_GraphWindow.GetAttatchPoint(new Point(Left + Width / 2, Top + Height / 2), m_LabelTrace);
			UpdateAttatchedState(objAttatchData.AttatchPoint, objAttatchData.AttatchTime);
			m_GraphWindow.Invalidate();
		}

		private void Detatch()
		{
			m_CurrentState = LabelState.Unattatched;
			m_Arrow = new LabelArrow();
			m_PointDateTime = DateTime.MinValue;
			Visible = true;
			m_GraphWindow.Invalidate();
		}

		/// <summary>After a move the arrow leaves from the corner nearest its point.</summary>
		protected override void OnTracked()
		{
			if (m_CurrentState == LabelState.Attatched)
				m_Arrow.SetLabelPoint(Bounds);
			m_GraphWindow.Invalidate();
		}

		protected override void OnDoubleClick(EventArgs e)
		{
			m_Editor = new TextBox();
			m_Editor.Multiline = true;
			m_Editor.Bounds = new Rectangle(2, 2, Width - 4, Height - 4);
			m_Editor.Text = Text;
			m_Editor.LostFocus += delegate { EndEdit(); };
			Controls.Add(m_Editor);
			m_Editor.Focus();
			base.OnDoubleClick(e);
		}

		private void EndEdit()
		{
			if (m_Editor == null)
				return;
			LabelText = m_Editor.Text;
			Controls.Remove(m_Editor);
			m_Editor.Dispose();
			m_Editor = null;
		}

		protected override void OnKeyDown(KeyEventArgs e)
		{
			if (e.KeyCode == Keys.Delete)
				Delete();
			else
				base.OnKeyDown(e);
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			e.Graphics.Clear(BackColor);
			GraphWindow.DrawCenteredString(e.Graphics, Text, Font, Brushes.Black, new RectangleF(0, 0, Width, Height));
			base.OnPaint(e);
		}
	}
}
