using System;
using System.Resources;

namespace Valmebex.UILibrary
{
	/// <summary>
	/// An enum value with its display text, read from a resource manager under the key prefix + the
	/// value's name (the name itself when there is no such key); Tag carries anything the list needs.
	/// </summary>
	public class EnumUIObject
	{
		public EnumUIObject(Enum value, ResourceManager resources, string prefix)
		{
			Value = value;
			string text = resources == null ? null : resources.GetString(prefix + value.ToString());
			DisplayString = string.IsNullOrEmpty(text) ? value.ToString() : text;
		}

		public Enum Value { get; private set; }

		public string DisplayString { get; private set; }

		public object Tag { get; set; }

		public override string ToString()
		{
			return DisplayString;
		}
	}
}
