namespace BarModel
{
	/// <summary>
	/// Left or right side of a bar, used for side labels and cuts.
	/// </summary>
	public enum BMSide
	{
		Left, Right
	}
}
