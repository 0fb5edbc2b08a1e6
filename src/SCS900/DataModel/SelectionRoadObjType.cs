namespace Brimeto.SCS900.DataModel
{
	/// <summary>
	/// Selected road object type.
	/// </summary>
	public enum SelectionRoadObjType
	{
		/// <summary>
		/// Selected points.
		/// </summary>
		Point,
		/// <summary>
		/// Selected start point of a segment.
		/// </summary>
		Point_Start, 
		/// <summary>
		/// Select end point of segment.
		/// </summary>
		Point_End, 
		/// <summary>
		/// Selected alignment segments.
		/// </summary>
		Segment, 
		/// <summary>
		/// Selected tie.
		/// </summary>
		Tie
	}

}
