namespace Brimeto.SCS900.DataModel.Scanning
{
	/// <summary>
	/// Define map grid row type.
	/// </summary>
	public enum MAPGRIDROWTYPE
	{
		/// <summary>
		/// Horizontal row type
		/// </summary>
		HORIZONTALROWTYPE,
		/// <summary>
		/// Vertical row type
		/// </summary>
		VERTICALROWTYPE
	}
}
