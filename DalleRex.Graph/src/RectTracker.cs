using System.Drawing;
using System.Windows.Forms;

namespace DalleRex.Graph
{
	/// <summary>
	/// Moves or resizes a control with the mouse. The labels of a graph share one tracker: a
	/// drag starts at a mouse-down on a label, follows the mouse in screen coordinates and ends
	/// at mouse-up. A drag that starts in the label's grip (its bottom right corner) resizes it,
	/// any other drag moves it; the control is kept at least MIN_SIZE square.
	/// </summary>
	public class RectTracker
	{
		public const int GRIP_SIZE = 8;
		private const int MIN_SIZE = 16;

		private Control m_Control;
		private Point m_StartMouse;
		private Rectangle m_StartBounds;
		private bool m_Resizing;

		public RectTracker()
		{
		}

		/// <summary>True while a control is being dragged.</summary>
		public bool Tracking { get { return m_Control != null; } }

		/// <summary>True when the client point is in the control's resize grip.</summary>
		public static bool InGrip(Control control, Point ptClient)
		{
			return ptClient.X >= control.Width - GRIP_SIZE && ptClient.Y >= control.Height - GRIP_SIZE;
		}

		/// <summary>Starts dragging the control from the client point.</summary>
		public void Start(Control control, Point ptClient)
		{
			m_Control = control;
			m_StartMouse = control.PointToScreen(ptClient);
			m_StartBounds = control.Bounds;
			m_Resizing = InGrip(control, ptClient);
		}

		/// <summary>Moves or resizes the control after the mouse moved to the client point.</summary>
		public void Track(Point ptClient)
		{
			if (m_Control == null)
				return;
			Point ptScreen = m_Control.PointToScreen(ptClient);
			int dx = ptScreen.X - m_StartMouse.X;
			int dy = ptScreen.Y - m_StartMouse.Y;
			if (m_Resizing)
				m_Control.Size = new Size(System.Math.Max(MIN_SIZE, m_StartBounds.Width + dx), System.Math.Max(MIN_SIZE, m_StartBounds.Height + dy));
			else
				m_Control.Location = new Point(m_StartBounds.X + dx, m_StartBounds.Y + dy);
		}

		/// <summary>Ends the drag; true when the control was moved or resized.</summary>
		public bool End()
		{
			bool changed = m_Control != null && m_Control.Bounds != m_StartBounds;
			m_Control = null;
			return changed;
		}
	}
}
