namespace Brimeto.SCS900.DataModel
{
	/// <summary>
	/// Define cancel interface
	/// </summary>
	public interface IPlaneSurfaceGenerationCancelEvent
	{
		/// <summary>
		/// Is cancelled or not
		/// </summary>
		bool IsCancelled
		{get;}
	}
}
