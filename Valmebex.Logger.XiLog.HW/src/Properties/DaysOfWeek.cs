using System;
using System.Text;

namespace Valmebex.Logger.XiLog.HW.Properties
{
	/// <summary>
	/// The days of the week a daily window applies on. Mask is the logger's form of them: seven
	/// characters from Monday, '1' for a day that is on (such as "1111100" for weekdays).
	/// </summary>
	public class DaysOfWeek
	{
		private bool[] m_Days = new bool[7];

		/// <summary>Raised when a day is switched.</summary>
		public event EventHandler Changed;

		public bool Monday { get { return m_Days[0]; } set { Set(0, value); } }
		public bool Tuesday { get { return m_Days[1]; } set { Set(1, value); } }
		public bool Wednesday { get { return m_Days[2]; } set { Set(2, value); } }
		public bool Thursday { get { return m_Days[3]; } set { Set(3, value); } }
		public bool Friday { get { return m_Days[4]; } set { Set(4, value); } }
		public bool Saturday { get { return m_Days[5]; } set { Set(5, value); } }
		public bool Sunday { get { return m_Days[6]; } set { Set(6, value); } }

		public string Mask
		{
			get
			{
				StringBuilder mask = new StringBuilder();
				foreach (bool day in m_Days)
					mask.Append(day ? '1' : '0');
				return mask.ToString();
			}
			set
			{
				for (int i = 0; i < 7; i++)
					Set(i, value != null && i < value.Length && value[i] == '1');
			}
		}

		private void Set(int day, bool on)
		{
			if (m_Days[day] == on)
				return;
			m_Days[day] = on;
			if (Changed != null)
				Changed(this, EventArgs.Empty);
		}

		/// <summary>The days that are on, such as "Mon Tue".</summary>
		public override string ToString()
		{
			StringBuilder text = new StringBuilder();
			for (int i = 0; i < 7; i++)
			{
				if (m_Days[i])
					text.Append(text.Length > 0 ? " " : "").Append(((DayOfWeek)((i + 1) % 7)).ToString().Substring(0, 3));
			}
			return text.ToString();
		}
	}
}
