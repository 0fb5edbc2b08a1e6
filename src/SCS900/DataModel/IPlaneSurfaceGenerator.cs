using Brimeto.Notelib;



namespace Brimeto.SCS900.DataModel
{
	/// <summary>
	/// Define plane surface generator interface.
	/// </summary>
	public interface IPlaneSurfaceGenerator
	{
		/// <summary>
		/// Set center coordinate
		/// </summary>
		/// <param name="northing">Northing</param>
		/// <param name="easting">Easting</param>
		void SetCenterCoordinate(double northing, double easting);
		/// <summary>
		/// Is center coordinate valid
		/// </summary>
		bool IsCenterLocValid
		{get;}
		/// <summary>
		/// Save surface to TTM file
		/// </summary>
		/// <param name="sTTMFilePath">File path</param>
		/// <param name="cancelEvent">Cancel event</param>
		/// <param name="errorMsg">Error message</param>
		/// <returns>Whether the surface was saved</returns>
		bool SaveSurfaceToTTM(string sTTMFilePath, IPlaneSurfaceGenerationCancelEvent cancelEvent, out NLSmartString errorMsg);
	}
}
