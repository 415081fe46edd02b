namespace LanlaVel.U4N.Forms
{
	#region Enums
	/// <summary>
	/// The arrow drawn on the sorted column's header.
	/// </summary>
	public enum SortArrowType
	{
		None,
		Auto,
		Standard,
		Flat,
	}

	/// <summary>
	/// How the values of a column are compared.
	/// </summary>
	public enum ColumnSortMode
	{
		TextCaseSensitive,
		TextCaseInsensitive,
		DateTime,
		Number,
		IPAddress,
		IPv6Address,
		CustomWay,
	}

	/// <summary>
	/// Why ItemCompare is raised.
	/// </summary>
	public enum ItemCompareCause
	{
		/// <summary>
		/// A value of the column could not be compared in the column's mode.
		/// </summary>
		ComparingError,

		/// <summary>
		/// The sorted column is compared in CustomWay.
		/// </summary>
		SortOrderChanged,

		/// <summary>
		/// Another column is compared in CustomWay to break a tie.
		/// </summary>
		SortColumnChanged,
	}
	#endregion

	public delegate void ItemCompareEventHandler(object sender, ItemCompareEventArgs e);

	public delegate void SortingEventHandler(object sender, SortingEventArgs e);
}
