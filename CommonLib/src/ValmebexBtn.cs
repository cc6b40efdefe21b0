using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace DalleRex.CommonLib
{
	/// <summary>
	/// An image button: it shows MouseUpImage, MouseOverImage while the mouse is over it and
	/// MouseDownImage while it is pressed.
	/// </summary>
	public class ValmebexBtn : Control, ISupportInitialize
	{
		private Image m_DownImage;
		private Image m_OverImage;
		private Image m_UpImage;
		private Image m_Current;

		public ValmebexBtn()
		{
			SetStyle(ControlStyles.SupportsTransparentBackColor | ControlStyles.OptimizedDoubleBuffer | ControlStyles.UserPaint, true);
			BackColor = Color.Transparent;
		}

		public Image MouseDownImage { get { return m_DownImage; } set { m_DownImage = value; } }
		public Image MouseOverImage { get { return m_OverImage; } set { m_OverImage = value; } }

		public Image MouseUpImage
		{
			get { return m_UpImage; }
			set { m_UpImage = value; ShowImage(value); }
		}

		public void BeginInit()
		{
		}

		public void EndInit()
		{
			ShowImage(m_UpImage);
		}

		protected override void OnMouseEnter(EventArgs e) { ShowImage(m_OverImage ?? m_UpImage); base.OnMouseEnter(e); }
		protected override void OnMouseLeave(EventArgs e) { ShowImage(m_UpImage); base.OnMouseLeave(e); }
		protected override void OnMouseDown(MouseEventArgs e) { ShowImage(m_DownImage ?? m_UpImage); base.OnMouseDown(e); }
		protected override void OnMouseUp(MouseEventArgs e) { ShowImage(m_OverImage ?? m_UpImage); base.OnMouseUp(e); }

		protected override void OnPaint(PaintEventArgs e)
		{
			if (m_Current != null)
				e.Graphics.DrawImage(m_Current, ClientRectangle);
			else
				ControlPaint.DrawCaptionButton(e.Graphics, ClientRectangle, CaptionButton.Close, ButtonState.Flat);
			base.OnPaint(e);
		}

		private void ShowImage(Image image)
		{
			m_Current = image;
			Invalidate();
		}
	}
}
