namespace Brimeto.SCS900.DataModel
{
	/// <summary>
	/// Define tie selection type
	/// </summary>
	public enum TieSelectionType
	{
		/// <summary>
		/// Use original tie
		/// </summary>
		UseOriginalTie,
		/// <summary>
		/// User tie key in manually
		/// </summary>
		KeyInTie,
		/// <summary>
		/// No tie slope
		/// </summary>
		NoTieSlope
	}
}
