using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Valmebex.Logger.DeltaSeries.Fields;

namespace Valmebex.Logger.DeltaSeries.Commands
{
	/// <summary>How a command is written out.</summary>
	public enum CommandFormat
	{
		/// <summary>The command with all its values: "#DAT=05/03/24,14:30:00". Fields without a value are left empty, which the logger reads as "keep".</summary>
		CommandAndValues,
		/// <summary>The command alone, which asks the logger for its values: "#DAT".</summary>
		Upper,
		/// <summary>The command with only the values changed since last read or written: "#ACC=,,,1.5".</summary>
		Middle,
		/// <summary>The command with all its values, as sent on to a remote logger by SMS or FTP.</summary>
		Binary
	}

	/// <summary>
	/// A command of the Delta logger's text protocol. The PC writes the transmit prefix, the
	/// command's code and, after "=", its fields separated by commas; the logger answers with the
	/// receive prefix, the code and all its fields ("dDAT=05/03/24,14:30:00"), or with "ERR" in
	/// place of the fields when it refuses the command.
	/// </summary>
	public abstract class DeltaCommand
	{
		/// <summary>The text a refusing logger puts in place of the fields.</summary>
		public const string ErrorText = "ERR";

		private FieldCollection m_Fields = new FieldCollection();

		protected DeltaCommand(string commandPrefix, string transmitPrefix, string receivePrefix)
		{
			CommandPrefix = commandPrefix;
			TransmitPrefix = transmitPrefix;
			ReceivePrefix = receivePrefix;
		}

		/// <summary>The command's code, e.g. "DAT".</summary>
		public string CommandPrefix { get; private set; }

		/// <summary>What the PC puts in front of a command ("#").</summary>
		public string TransmitPrefix { get; private set; }

		/// <summary>What the logger puts in front of its reply ("d").</summary>
		public string ReceivePrefix { get; private set; }

		public FieldCollection Fields
		{
			get { return m_Fields; }
		}

		/// <summary>True when a field differs from what the logger holds.</summary>
		public bool HasChanges
		{
			get { return m_Fields.Any(f => f.IsChanged); }
		}

		/// <summary>Adds a field at the end of the command and gives it back.</summary>
		protected TField Add<TField>(TField field) where TField : FieldBase
		{
			m_Fields.Add(field);
			return field;
		}

		/// <summary>Takes the values as the logger's.</summary>
		public void AcceptChanges()
		{
			m_Fields.ForEach(f => f.AcceptChanges());
		}

		/// <summary>Puts back the logger's values.</summary>
		public void RejectChanges()
		{
			m_Fields.ForEach(f => f.RejectChanges());
		}

		public string ToString(CommandFormat format)
		{
			StringBuilder text = new StringBuilder(TransmitPrefix + CommandPrefix);
			if (format == CommandFormat.Upper)
				return text.ToString();
			text.Append('=');
			text.Append(string.Join(",", m_Fields.Select(f => format == CommandFormat.Middle && !f.IsChanged ? string.Empty : f.Text).ToArray()));
			return text.ToString();
		}

		public override string ToString()
		{
			return ToString(CommandFormat.CommandAndValues);
		}

		/// <summary>The logger's reply text for this command's present values.</summary>
		public string ToReplyString()
		{
			return ReceivePrefix + CommandPrefix + "=" + string.Join(",", m_Fields.Select(f => f.Text).ToArray());
		}

		/// <summary>True when the line is this command's reply (receive prefix and code).</summary>
		public bool IsReply(string line)
		{
			return line != null && (line.StartsWith(ReceivePrefix + CommandPrefix + "=", StringComparison.Ordinal) || line == ReceivePrefix + CommandPrefix);
		}

		/// <summary>True when the line is this command's reply saying the logger refused it.</summary>
		public bool IsErrorReply(string line)
		{
			return line == ReceivePrefix + CommandPrefix + "=" + ErrorText;
		}

		/// <summary>
		/// Takes the values of the logger's reply ("dDAT=05/03/24,14:30:00") as the logger's own;
		/// false when the line is not this command's reply or holds an error.
		/// </summary>
		public virtual bool Parse(string line)
		{
			if (!IsReply(line) || IsErrorReply(line))
				return false;
			int equals = line.IndexOf('=');
			string[] values = equals < 0 ? new string[0] : line.Substring(equals + 1).Split(',');
			for (int i = 0; i < m_Fields.Count && i < values.Length; i++)
				m_Fields[i].Parse(values[i].Trim());
			AcceptChanges();
			return true;
		}

		/// <summary>
		/// Takes the values of the PC's command line ("#DAT=05/03/24,14:30:00") the way the logger
		/// does: empty values are kept.
		/// </summary>
		public bool Apply(string line)
		{
			string start = TransmitPrefix + CommandPrefix;
			if (line == null || !line.StartsWith(start, StringComparison.Ordinal))
				return false;
			if (line.Length > start.Length && line[start.Length] == '=')
			{
				string[] values = line.Substring(start.Length + 1).Split(',');
				for (int i = 0; i < m_Fields.Count && i < values.Length; i++)
					m_Fields[i].Parse(values[i].Trim());
			}
			else if (line.Length != start.Length)
				return false;
			AcceptChanges();
			return true;
		}
	}
}
