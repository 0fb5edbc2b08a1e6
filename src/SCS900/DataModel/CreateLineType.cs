namespace Brimeto.SCS900.DataModel
{
	/// <summary>
	/// Define line type 
	/// </summary>
	public enum CreateLineType
	{
		/// <summary>
		/// Breakline type
		/// </summary>
		Breakline,
		/// <summary>
		/// Volume boundary line type
		/// </summary>
		VolumeBoundary,
		/// <summary>
		/// Outer Boundary line type
		/// </summary>
		OuterBoundary, 
		/// <summary>
		/// Feature line type
		/// </summary>
		FeatureLine
	}
}
