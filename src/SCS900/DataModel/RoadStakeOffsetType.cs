namespace Brimeto.SCS900.DataModel
{
	/// <summary>
	/// Define road stake offset type
	/// </summary>
	public enum RoadStakeOffsetType
	{
		/// <summary>
		/// Simple, no offsets applied.
		/// </summary>
		Simple,
		/// <summary>
		/// Stake slope direction 
		/// </summary>
		Slope,
		/// <summary>
		/// Stake tie direction 
		/// </summary>
		Adjacent,
		/// <summary>
		/// Offsets stakes both sides 
		/// </summary>
		Dual,
		/// <summary>
		/// Stake VOffset from slope/tie direction
		/// </summary>
		VOffset,
		/// <summary>
		/// Stake at a grade target, where the feature stays
		/// </summary>
		GradeTarget
	}
}
