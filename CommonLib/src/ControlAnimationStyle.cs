namespace DalleRex.CommonLib
{
	/// <summary>How a StatusControl's bar moves to a new position (its AnimationStyle values).</summary>
	public static class ControlAnimationStyle
	{
		/// <summary>The bar jumps to the new position.</summary>
		public const int None = 0;
		/// <summary>The bar fills from the left up to the new position.</summary>
		public const int ShiftLeft = 1;
	}
}
