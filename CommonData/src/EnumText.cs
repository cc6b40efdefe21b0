using System;
using System.Collections.Generic;
using System.Reflection;
using System.Text;

namespace DalleRex.CommonData
{
	/// <summary>
	/// Names and plain-English descriptions of enum values. An enum that gives other spellings as
	/// equal members is named by the member declared first, so each value has one stable name.
	/// </summary>
	internal static class EnumText
	{
		private static Dictionary<Type, Dictionary<long, string>> m_Names = new Dictionary<Type, Dictionary<long, string>>();

		/// <summary>The first declared name of the value, or its number when it has none.</summary>
		public static string Name(Enum value)
		{
			Dictionary<long, string> names;
			lock (m_Names)
			{
				if (!m_Names.TryGetValue(value.GetType(), out names))
				{
					names = new Dictionary<long, string>();
					foreach (FieldInfo field in value.GetType().GetFields(BindingFlags.Public | BindingFlags.Static))
					{
						long key = Convert.ToInt64(field.GetValue(null));
						if (!names.ContainsKey(key))
							names.Add(key, field.Name);
					}
					m_Names.Add(value.GetType(), names);
				}
			}
			string name;
			return names.TryGetValue(Convert.ToInt64(value), out name) ? name : value.ToString("D");
		}

		/// <summary>The name split into words: "FlowRate" gives "Flow Rate", "LEVEL" gives "Level".</summary>
		public static string Describe(Enum value)
		{
			string name = Name(value).Replace('_', ' ').Trim();
			if (name.ToUpperInvariant() == name)
				return name.Length > 2 ? name.Substring(0, 1) + name.Substring(1).ToLowerInvariant() : name;
			StringBuilder text = new StringBuilder();
			for (int i = 0; i < name.Length; i++)
			{
				if (i > 0 && char.IsUpper(name[i]) && char.IsLower(name[i - 1]))
					text.Append(' ');
				text.Append(name[i]);
			}
			return text.ToString();
		}

		/// <summary>The value named (any spelling, any case) or described by the text; false if none.</summary>
		public static bool TryParse<T>(string text, out T value) where T : struct
		{
			value = default(T);
			if (string.IsNullOrEmpty(text))
				return false;
			text = text.Trim();
			if (Enum.TryParse<T>(text, true, out value) && Enum.IsDefined(typeof(T), value))
				return true;
			foreach (T candidate in Enum.GetValues(typeof(T)))
			{
				if (string.Equals(Describe((Enum)(object)candidate), text, StringComparison.OrdinalIgnoreCase))
				{
					value = candidate;
					return true;
				}
			}
			value = default(T);
			return false;
		}
	}
}
