namespace DalleRex.PrimePlant
{
	/// <summary>The kinds of plant PrimePlant holds: reservoirs (with their tanks and level profiles) and pumps.</summary>
	public enum PlantType
	{
		Reservoir = 0,
		Pump = 1
	}

	/// <summary>How the surface area of a reservoir level is found: from its dimensions for a shape, or as entered.</summary>
	public enum ReservoirSurfaceArea
	{
		Rectangular,
		Circular,
		Conical,
		User_Defined
	}
}
