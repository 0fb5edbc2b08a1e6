namespace Brimeto.SCS900.DataModel
{
	/// <summary>
	/// Define search radius interface
	/// </summary>
	public interface ISearchRadius
	{
		/// <summary>
		/// Search radius
		/// </summary>
		double SearchRadius
		{get;}
	}
}
