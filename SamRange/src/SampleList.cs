using System.Collections;
using DalleRex.CommonData;

namespace SamRange
{
	/// <summary>
	/// The objects listed in a SampleGridControl, each with the span of its data and the span
	/// selected. The grid binds to it: its table style is mapped by this class's name, and its
	/// columns by the properties of the objects (BasePWObject).
	/// </summary>
	public class SampleList : CollectionBase
	{
		/// <summary>The list of the grid given.</summary>
		public SampleList(SampleGridControl owner)
		{
		}

		public BasePWObject this[int index]
		{
			get { return (BasePWObject)List[index]; }
		}

		public int Add(BasePWObject item)
		{
			return List.Add(item);
		}
	}
}
