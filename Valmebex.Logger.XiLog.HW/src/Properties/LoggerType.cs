using System;

namespace Valmebex.Logger.XiLog.HW.Properties
{
	/// <summary>
	/// A model of XiLog logger: its name (as the logger reports it), its boards and how many digital
	/// and analogue channels it has (at most one of each per board, in board order).
	/// </summary>
	public class LoggerType
	{
		private string m_Name;
		private int m_Digital;
		private int m_Analogue;

		public static readonly LoggerType[] Types = new LoggerType[]
		{
			new LoggerType("XiLog 1D", 1, 0),
			new LoggerType("XiLog 1A", 0, 1),
			new LoggerType("XiLog 1D1A", 1, 1),
			new LoggerType("XiLog 2D", 2, 0),
			new LoggerType("XiLog 2A", 0, 2),
			new LoggerType("XiLog 2D2A", 2, 2),
		};

		private LoggerType(string name, int digital, int analogue)
		{
			m_Name = name;
			m_Digital = digital;
			m_Analogue = analogue;
		}

		public string Name { get { return m_Name; } }
		public int NumberDigitalChannels { get { return m_Digital; } }
		public int NumberAnalogueChannels { get { return m_Analogue; } }

		/// <summary>The boards: the comms board, and a slave board when there is a second channel of a kind.</summary>
		public BoardProperties.BoardType[] Boards
		{
			get
			{
				return Math.Max(m_Digital, m_Analogue) > 1
					? new BoardProperties.BoardType[] { BoardProperties.BoardType.CommsExpansionBoard, BoardProperties.BoardType.Slave }
					: new BoardProperties.BoardType[] { BoardProperties.BoardType.CommsExpansionBoard };
			}
		}

		/// <summary>The type of that name (any case); null for one not known.</summary>
		public static LoggerType LookUp(string name)
		{
			foreach (LoggerType type in Types)
			{
				if (string.Equals(type.Name, (name ?? "").Trim(), StringComparison.OrdinalIgnoreCase))
					return type;
			}
			return null;
		}

		public override string ToString()
		{
			return m_Name;
		}
	}
}
