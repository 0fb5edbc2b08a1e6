namespace Brimeto.SCS900.DataModel
{
	/// <summary>
	/// Define volume computation type
	/// </summary>
	public enum VOLCOMP_TYPE
	{
		/// <summary>
		/// stockpile
		/// </summary>
		VC_STOCKPILE,
		/// <summary>
		/// Measured elevation
		/// </summary>
		VC_MEASURED_ELEVATION,
		/// <summary>
		/// Measured design
		/// </summary>
		VC_MEASURED_DESIGN,
		/// <summary>
		/// Design design
		/// </summary>
		VC_DESIGN_DESIGN
	}
}
