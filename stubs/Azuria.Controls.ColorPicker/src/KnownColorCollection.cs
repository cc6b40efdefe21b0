// Stand-in for the third-party Azuria ColorPicker control (no package serves it): only what the graph uses.
using System;
using System.Collections;
using System.Drawing;

namespace Azuria.Controls.ColorPicker
{
	/// <summary>Which known colours a KnownColorCollection holds.</summary>
	public enum KnownColorFilter
	{
		/// <summary>The named colours (Red, Navy, Peru...), without the system colours.</summary>
		BasicColors,
		/// <summary>The system colours (Window, ControlText...) followed by the named colours.</summary>
		System
	}

	/// <summary>The known colours that a ColorPicker offers, in KnownColor order.</summary>
	public class KnownColorCollection : CollectionBase
	{
		public KnownColorCollection(KnownColorFilter filter)
		{
			foreach (KnownColor known in Enum.GetValues(typeof(KnownColor)))
			{
				Color color = Color.FromKnownColor(known);
				if (filter == KnownColorFilter.System || !color.IsSystemColor)
					List.Add(color);
			}
		}

		public Color this[int index] { get { return (Color)List[index]; } }
	}
}
