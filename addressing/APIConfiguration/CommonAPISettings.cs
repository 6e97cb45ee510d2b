using addressing.Core;

namespace addressing.APIConfiguration
{
	/// <summary>
	/// Settings shared by every engine.
	/// </summary>
	public class CommonAPISettings
	{
		public API DefaultAPI { get; set; }
		public string AddressLineDelimiter { get; set; }
		public int ThreadCount { get; set; } = 1;
	}
}
