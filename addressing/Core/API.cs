namespace addressing.Core
{
	/// <summary>
	/// The addressing engines.
	/// </summary>
	public enum API
	{
		Unknown,
		UK,
		US,
		International
	}
}
