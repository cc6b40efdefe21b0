/*
 * A DataGrid that tracks one selected row index itself and moves the grid's row highlight when
 * that index changes. The index can change through the SelectedIndex setter or through a left or
 * right mouse press on a row. Both paths unselect the old row, select the new one, raise
 * SelectedIndexChanged and repaint.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using Valmebex.Utilities;
using DalleRex.CommonLib;

namespace DalleRex.Graph
{
	public class DataGridEx : System.Windows.Forms.DataGrid
	{
		//====== Local Variable Declarations ======//
		private System.ComponentModel.Container components;
		
		public event EventHandler SelectedIndexChanged;

		//====== Local Variables ======//
		int m_intSelectedIndex = -1;

		public int SelectedIndex
		{
			get {return m_intSelectedIndex;}
			set 
			{
				// With no DataSource bound, the assignment is dropped entirely and the stored
				// index stays as it was.
				if(DataSource != null)
				{
					try
					{
						if(m_intSelectedIndex != value)
						{
							// A negative value is not stored, so the grid only repaints; setting
							// -1 while row 3 is tracked keeps 3.
							if(value >= 0)
							{
								try
								{
									if(m_intSelectedIndex >= 0)
									{
										// Any failure unselecting the old row is ignored, so the
										// new row is still selected.
										UnSelect(m_intSelectedIndex);
									}
								}catch{}
								m_intSelectedIndex = value;
								if(m_intSelectedIndex >=0) Select(m_intSelectedIndex);
								if(SelectedIndexChanged != null)
								{
									// Handlers get a null sender and null args, so they must read
									// SelectedIndex themselves.
									SelectedIndexChanged(null,null);
								}
							}
							this.Invalidate();
						}
					}
					catch(System.Exception objException)
					{
						// Other exceptions are shown in a modeless box instead of reaching the
						// caller.
						ModelessMessageBox.Show(objException.Message);
					}
				}
			}
		}

		protected override void OnClick(System.EventArgs e)
		{
			base.OnClick (e);
		}

		public bool IsSelected(int intRow)
		{
			return(intRow == m_intSelectedIndex);
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			DataGrid.HitTestInfo objHitTestInfo = HitTest(e.X, e.Y);
			try
			{
				if(e.Button == MouseButtons.Left || e.Button == MouseButtons.Right)
				{
					// Presses on headers or empty space give a negative Row and leave the
					// selection unchanged.
					if(objHitTestInfo.Row >= 0)
					{
						if(m_intSelectedIndex != objHitTestInfo.Row)
						{
							try
							{
								if(objHitTestInfo.Row >=0 && m_intSelectedIndex >=0)
								{
									UnSelect(m_intSelectedIndex);
								}
							}catch{}
							m_intSelectedIndex = objHitTestInfo.Row;
							Select(objHitTestInfo.Row);
							if(SelectedIndexChanged != null)
							{
								SelectedIndexChanged(null,null);
							}
							this.Invalidate();
						}
					}
				}
				// Because this call sits inside the try, an exception from Select or a handler
				// skips the base handler, and every exception here is swallowed.
				base.OnMouseDown (e);
			}
			catch
			{	
			}
		}

		public DataGridEx(System.ComponentModel.IContainer container) : base()
		{
			// Registering with the container ties this grid's disposal to the container's.
			container.Add(this);
			InitializeComponent();
		}
		public DataGridEx() : base()
		{
			InitializeComponent();
		}
		
		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing && components != null)
				components.Dispose();
			base.Dispose( disposing );
		}
		
		private void InitializeComponent()
		{
			// 
			// DataGridEx
			// 
			this.components = new System.ComponentModel.Container();
		}
	}
}
