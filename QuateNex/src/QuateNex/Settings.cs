/*
 * Serializable window placement shared by the settings classes: visibility, position and size,
 * starting visible at 0,0 with a size of 600 by 300.
 */
using System;
using System.Windows.Forms;

namespace QuateNex
{
	/// <summary>
	/// Each derived class needs its own [Serializable] as well, because the attribute is not
	/// inherited.
	/// </summary>
	[Serializable]
	internal class Settings
	{
		#region Data

		private bool m_Visible = true;
		private int m_Left;
		private int m_Top;
		private int m_Width = 600;
		private int m_Height = 300;

		#endregion

		#region Constructors

		public Settings()
		{
		}

		#endregion

		#region Properties

		public bool Visible
		{
			get {return m_Visible;}
			set {m_Visible = value;}
		}

		public int Left
		{
			get {return m_Left;}
			set {m_Left = value;}
		}

		public int Top
		{
			get {return m_Top;}
			set {m_Top = value;}
		}

		public int Width
		{
			get {return m_Width;}
			set {m_Width = value;}
		}

		public int Height
		{
			get {return m_Height;}
			set {m_Height = value;}
		}

		#endregion
	}
}
